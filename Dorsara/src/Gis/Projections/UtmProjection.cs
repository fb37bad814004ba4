/*
 * Picks the Universal Transverse Mercator zone for a position and hands the Projection base that
 * zone's constants: scale factor 0.9996, false easting 500000, false northing 0 in the northern
 * hemisphere and 10000000 in the southern, origin on the equator at the zone's central meridian.
 */
using System;

namespace Dorsara.Gis.Projections
{
    public class UtmProjection : Projection
    {
        private const double SCALE_FACTOR = 0.9996;
        private const double E = 500000;
        private const double N_NH = 0;
        private const double N_SH = 10000000;
        private const double TO_LAT = 0;

        /// <summary>
        /// Zones are 6 degrees wide, numbered from 1 at 180°W, so longitude 2.29 lies in zone 31,
        /// whose central meridian is 3°E. A latitude below 0 takes the southern false northing.
        /// </summary>
        public UtmProjection(double latitude, double longitude)
            : base(SCALE_FACTOR, E, (latitude < 0) ? N_SH : N_NH, TO_LAT, CentralMeridian(longitude))
        {
        }

        private static double CentralMeridian(double longitude)
        {
            int zone = (int)Math.Floor((longitude + 180) / 6) + 1;
            return zone * 6 - 183;
        }
    }
}
