/*
 * A polygon shape as ShapeFile's bounding-box update reads it: only its extent. Nothing in the
 * library builds one, so the extent stays 0.
 */
using System;

namespace Dorsara.Gis.Shape
{
    internal class Polygon : ShapeBase
    {
        #region -= INTERNALS =-

        private double m_dblMinValueX;
        private double m_dblMinValueY;
        private double m_dblMaxValueX;
        private double m_dblMaxValueY;

        #endregion

        #region -= EXTERNALS =-

        public double MinValueX
        { get { return m_dblMinValueX; } }

        public double MinValueY
        { get { return m_dblMinValueY; } }

        public double MaxValueX
        { get { return m_dblMaxValueX; } }

        public double MaxValueY
        { get { return m_dblMaxValueY; } }

        #endregion
    }
}
