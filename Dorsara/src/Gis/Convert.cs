/*
 * Projects a latitude and longitude onto a Transverse Mercator grid, using the series published
 * by the Ordnance Survey for the projection on an ellipsoid (meridional arc, then the terms I to VI
 * in powers of the longitude difference from the central meridian). The ellipsoid supplies the
 * axes, the projection its scale factor, false origin and true origin. The projection is named
 * with its namespace, since the obsolete enum Dorsara.Gis.Projection has the same name here.
 */
using System;
using Dorsara.Gis.Coordinates;
using Dorsara.Gis.Ellipsoids;
using Dorsara.Gis.Projections;

namespace Dorsara.Gis
{
    public static class Convert
    {
        #region -= METHODS =-

        /// <summary>
        /// Returns the grid easting and northing, in metres, of a position given in degrees, north
        /// and east positive. The series holds to about a millimetre within a few degrees of the
        /// central meridian: 52°39'27.2531"N 1°43'4.5177"E on Airy 1830 with the British national
        /// grid gives E 651409.903, N 313177.270.
        /// </summary>
        public static EastingNorthingCoordinates ToEastingNorthing(Ellipsoid ellipsoid, Projections.Projection projection, LatitudeLongitudeCoordinates coordinates)
        {
            double a = ellipsoid.SemiMajorAxis;
            double b = ellipsoid.SemiMinorAxis;
            double f0 = projection.ScaleFactor;
            double e0 = projection.FalseEasting;
            double n0 = projection.FalseNorthing;
            double phi0 = DegreesToRadians(projection.TrueOriginLatitude);
            double lambda0 = DegreesToRadians(projection.TrueOriginLongitude);
            double phi = DegreesToRadians(coordinates.Latitude);
            double lambda = DegreesToRadians(coordinates.Longitude);

            // Eccentricity squared and the third flattening n.
            double e2 = (a * a - b * b) / (a * a);
            double n = (a - b) / (a + b);

            double sinPhi = Math.Sin(phi);
            double cosPhi = Math.Cos(phi);
            double tanPhi = Math.Tan(phi);
            double tan2 = tanPhi * tanPhi;
            double tan4 = tan2 * tan2;

            // Radii of curvature in the prime vertical (nu) and the meridian (rho), scaled by F0.
            double nu = a * f0 / Math.Sqrt(1 - e2 * sinPhi * sinPhi);
            double rho = a * f0 * (1 - e2) * Math.Pow(1 - e2 * sinPhi * sinPhi, -1.5);
            double eta2 = nu / rho - 1;

            // Meridional arc from the true origin's latitude to phi.
            double dPhi = phi - phi0;
            double sPhi = phi + phi0;
            double m = b * f0 * (
                (1 + n + 5.0 / 4 * n * n + 5.0 / 4 * n * n * n) * dPhi
                - (3 * n + 3 * n * n + 21.0 / 8 * n * n * n) * Math.Sin(dPhi) * Math.Cos(sPhi)
                + (15.0 / 8 * n * n + 15.0 / 8 * n * n * n) * Math.Sin(2 * dPhi) * Math.Cos(2 * sPhi)
                - 35.0 / 24 * n * n * n * Math.Sin(3 * dPhi) * Math.Cos(3 * sPhi));

            double cos3 = cosPhi * cosPhi * cosPhi;
            double cos5 = cos3 * cosPhi * cosPhi;

            double i = m + n0;
            double ii = nu / 2 * sinPhi * cosPhi;
            double iii = nu / 24 * sinPhi * cos3 * (5 - tan2 + 9 * eta2);
            double iiiA = nu / 720 * sinPhi * cos5 * (61 - 58 * tan2 + tan4);
            double iv = nu * cosPhi;
            double v = nu / 6 * cos3 * (nu / rho - tan2);
            double vi = nu / 120 * cos5 * (5 - 18 * tan2 + tan4 + 14 * eta2 - 58 * tan2 * eta2);

            double dLambda = lambda - lambda0;
            double dLambda2 = dLambda * dLambda;

            double northing = i + ii * dLambda2 + iii * dLambda2 * dLambda2 + iiiA * dLambda2 * dLambda2 * dLambda2;
            double easting = e0 + iv * dLambda + v * dLambda2 * dLambda + vi * dLambda2 * dLambda2 * dLambda;

            return new EastingNorthingCoordinates(easting, northing);
        }

        private static double DegreesToRadians(double degrees)
        {
            return degrees * Math.PI / 180;
        }

        #endregion
    }
}
