/*
 * A single X, Y position written as a point record. ToByte gives the record content of the ESRI
 * shapefile layout for a point: the shape type, then X and Y, all little-endian, 20 bytes.
 */
using System;

namespace Dorsara.Gis.Shape
{
    internal class Point : ShapeBase
    {
        #region -= INTERNALS =-

        private double m_dblValueX;
        private double m_dblValueY;

        public Point()
        {
            m_enuType = ShapeType.ShapeTypePoint;
        }

        /// <summary>
        /// Type (4 bytes), X (8 bytes) and Y (8 bytes), little-endian.
        /// </summary>
        internal override byte[] ToByte()
        {
            byte[] bytRecord = null;
            bytRecord = ByteConcat(bytRecord, ConvertToByte((int)m_enuType, ByteOrder.ByteOrderLittleEndian));
            bytRecord = ByteConcat(bytRecord, ConvertToByte(m_dblValueX, ByteOrder.ByteOrderLittleEndian));
            bytRecord = ByteConcat(bytRecord, ConvertToByte(m_dblValueY, ByteOrder.ByteOrderLittleEndian));
            return bytRecord;
        }

        #endregion

        #region -= EXTERNALS =-

        /// <summary>
        /// Longitude or easting.
        /// </summary>
        public double ValueX
        {
            get { return m_dblValueX; }
            set { m_dblValueX = value; }
        }

        /// <summary>
        /// Latitude or northing.
        /// </summary>
        public double ValueY
        {
            get { return m_dblValueY; }
            set { m_dblValueY = value; }
        }

        #endregion
    }
}
