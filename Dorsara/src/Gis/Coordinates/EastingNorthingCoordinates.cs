/*
 * A projected grid position in metres, as Convert returns it.
 */
using System;

namespace Dorsara.Gis.Coordinates
{
    /// <summary>
    /// The constructor sets both values and nothing changes them afterwards.
    /// </summary>
    public class EastingNorthingCoordinates
    {
        #region -= INTERNALS =-

        private double m_dblEasting;
        private double m_dblNorthing;

        #endregion

        #region -= CONSTRUCTOR =-

        /// <summary>
        /// Easting comes first, the order Convert.ToEastingNorthing passes them in.
        /// </summary>
        public EastingNorthingCoordinates(double easting, double northing)
        {
            m_dblEasting = easting;
            m_dblNorthing = northing;
        }

        #endregion

        #region -= EXTERNALS =-

        /// <summary>
        /// DeviceBase stores this as a waypoint's or trackpoint's X.
        /// </summary>
        public double Easting
        { get { return m_dblEasting; } }

        /// <summary>
        /// Stored as Y; for a southern-hemisphere UTM point it includes the 10000000 false
        /// northing.
        /// </summary>
        public double Northing
        { get { return m_dblNorthing; } }

        #endregion
    }
}
