/*
 * A geographic position in decimal degrees, north and east positive, as Convert projects it. The
 * ellipsoidal height is read by OSTN02Record; this class gives no way to set it, so it is 0.
 */
using System;

namespace Dorsara.Gis.Coordinates
{
    public class LatitudeLongitudeCoordinates
    {
        #region -= INTERNALS =-

        private double m_dblLatitude;
        private double m_dblLongitude;
        private double m_dblElipsoidalHeight;

        #endregion

        #region -= CONSTRUCTOR =-

        public LatitudeLongitudeCoordinates(double latitude, double longitude)
        {
            m_dblLatitude = latitude;
            m_dblLongitude = longitude;
        }

        #endregion

        #region -= EXTERNALS =-

        public double Latitude
        { get { return m_dblLatitude; } }

        public double Longitude
        { get { return m_dblLongitude; } }

        /// <summary>
        /// Height above the ellipsoid, in metres.
        /// </summary>
        public double ElipsoidalHeight
        { get { return m_dblElipsoidalHeight; } }

        #endregion
    }
}
