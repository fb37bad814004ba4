/*
 * Base for the Transverse Mercator projections: holds the central meridian scale factor, the false
 * easting and northing in metres, and the latitude and longitude of the true origin in degrees,
 * as each derived projection passes them in, and gives them to Convert as read-only properties.
 */
using System;

namespace Dorsara.Gis.Projections
{
    public abstract class Projection
    {
        #region -= INTERNALS =-

        private double m_dblScaleFactor;
        private double m_dblFalseEasting;
        private double m_dblFalseNorthing;
        private double m_dblTrueOriginLatitude;
        private double m_dblTrueOriginLongitude;

        /// <summary>
        /// Takes the scale factor on the central meridian, the grid coordinates of the true origin
        /// in metres, and the true origin's latitude and longitude in degrees (east positive).
        /// </summary>
        protected Projection(double scaleFactor, double falseEasting, double falseNorthing, double trueOriginLatitude, double trueOriginLongitude)
        {
            m_dblScaleFactor = scaleFactor;
            m_dblFalseEasting = falseEasting;
            m_dblFalseNorthing = falseNorthing;
            m_dblTrueOriginLatitude = trueOriginLatitude;
            m_dblTrueOriginLongitude = trueOriginLongitude;
        }

        #endregion

        #region -= EXTERNALS =-

        /// <summary>
        /// Scale factor on the central meridian (F0).
        /// </summary>
        public double ScaleFactor
        { get { return m_dblScaleFactor; } }

        /// <summary>
        /// Easting of the true origin, in metres (E0).
        /// </summary>
        public double FalseEasting
        { get { return m_dblFalseEasting; } }

        /// <summary>
        /// Northing of the true origin, in metres (N0).
        /// </summary>
        public double FalseNorthing
        { get { return m_dblFalseNorthing; } }

        /// <summary>
        /// Latitude of the true origin, in degrees.
        /// </summary>
        public double TrueOriginLatitude
        { get { return m_dblTrueOriginLatitude; } }

        /// <summary>
        /// Longitude of the true origin, the central meridian, in degrees east.
        /// </summary>
        public double TrueOriginLongitude
        { get { return m_dblTrueOriginLongitude; } }

        #endregion
    }
}
