/*
 * Base for the reference ellipsoids: holds the semi-major and semi-minor axis lengths, in metres,
 * that each derived ellipsoid passes in, and gives them to Convert as read-only properties.
 */
using System;

namespace Dorsara.Gis.Ellipsoids
{
    public abstract class Ellipsoid
    {
        #region -= INTERNALS =-

        private double m_dblSemiMajorAxis;
        private double m_dblSemiMinorAxis;

        /// <summary>
        /// Takes the equatorial (a) and polar (b) semi-axes in metres.
        /// </summary>
        protected Ellipsoid(double semiMajorAxis, double semiMinorAxis)
        {
            m_dblSemiMajorAxis = semiMajorAxis;
            m_dblSemiMinorAxis = semiMinorAxis;
        }

        #endregion

        #region -= EXTERNALS =-

        /// <summary>
        /// The equatorial semi-axis a, in metres.
        /// </summary>
        public double SemiMajorAxis
        { get { return m_dblSemiMajorAxis; } }

        /// <summary>
        /// The polar semi-axis b, in metres.
        /// </summary>
        public double SemiMinorAxis
        { get { return m_dblSemiMinorAxis; } }

        #endregion
    }
}
