/*
 * An ordered list of points written as a polyline record of one part. The extent properties give
 * the box ShapeFile merges into the file header. ToByte gives the record content of the ESRI
 * shapefile layout for a polyline: the shape type, the box, the number of parts and of points, the
 * part start indexes, then each point's X and Y, all little-endian.
 */
using System;
using System.Collections;

namespace Dorsara.Gis.Shape
{
    internal class PolyLine : ShapeBase
    {
        #region -= INTERNALS =-

        /// <summary>
        /// The points in the order they were added.
        /// </summary>
        private ArrayList m_colPoints;

        /// <summary>
        /// Extent of the points added so far; all 0 while there are none.
        /// </summary>
        private double m_dblMinValueX;
        private double m_dblMinValueY;
        private double m_dblMaxValueX;
        private double m_dblMaxValueY;

        public PolyLine()
        {
            m_enuType = ShapeType.ShapeTypePolyLine;
            m_colPoints = new ArrayList();
        }

        /// <summary>
        /// Type (4), Xmin, Ymin, Xmax, Ymax (32), NumParts (4), NumPoints (4), the single part's
        /// start index 0 (4), then 16 bytes per point: 48 + 16 × points, always even.
        /// </summary>
        internal override byte[] ToByte()
        {
            byte[] bytRecord = null;
            bytRecord = ByteConcat(bytRecord, ConvertToByte((int)m_enuType, ByteOrder.ByteOrderLittleEndian));
            bytRecord = ByteConcat(bytRecord, ConvertToByte(m_dblMinValueX, ByteOrder.ByteOrderLittleEndian));
            bytRecord = ByteConcat(bytRecord, ConvertToByte(m_dblMinValueY, ByteOrder.ByteOrderLittleEndian));
            bytRecord = ByteConcat(bytRecord, ConvertToByte(m_dblMaxValueX, ByteOrder.ByteOrderLittleEndian));
            bytRecord = ByteConcat(bytRecord, ConvertToByte(m_dblMaxValueY, ByteOrder.ByteOrderLittleEndian));
            bytRecord = ByteConcat(bytRecord, ConvertToByte(1, ByteOrder.ByteOrderLittleEndian));
            bytRecord = ByteConcat(bytRecord, ConvertToByte(m_colPoints.Count, ByteOrder.ByteOrderLittleEndian));
            bytRecord = ByteConcat(bytRecord, ConvertToByte(0, ByteOrder.ByteOrderLittleEndian));
            foreach (Point ThisPoint in m_colPoints)
            {
                bytRecord = ByteConcat(bytRecord, ConvertToByte(ThisPoint.ValueX, ByteOrder.ByteOrderLittleEndian));
                bytRecord = ByteConcat(bytRecord, ConvertToByte(ThisPoint.ValueY, ByteOrder.ByteOrderLittleEndian));
            }
            return bytRecord;
        }

        #endregion

        #region -= METHODS =-

        /// <summary>
        /// Appends a point and widens the extent to include it. With p_blnSkipDuplicate set, a
        /// point equal to the last one added (ComparePoints) is left out.
        /// </summary>
        public void AddPoint(Point p_objPoint, bool p_blnSkipDuplicate)
        {
            if (p_blnSkipDuplicate && m_colPoints.Count > 0 && ComparePoints((Point)m_colPoints[m_colPoints.Count - 1], p_objPoint))
                return;
            if (m_colPoints.Count == 0)
            {
                m_dblMinValueX = p_objPoint.ValueX;
                m_dblMinValueY = p_objPoint.ValueY;
                m_dblMaxValueX = p_objPoint.ValueX;
                m_dblMaxValueY = p_objPoint.ValueY;
            }
            else
            {
                if (m_dblMinValueX > p_objPoint.ValueX)
                    m_dblMinValueX = p_objPoint.ValueX;
                if (m_dblMinValueY > p_objPoint.ValueY)
                    m_dblMinValueY = p_objPoint.ValueY;
                if (m_dblMaxValueX < p_objPoint.ValueX)
                    m_dblMaxValueX = p_objPoint.ValueX;
                if (m_dblMaxValueY < p_objPoint.ValueY)
                    m_dblMaxValueY = p_objPoint.ValueY;
            }
            m_colPoints.Add(p_objPoint);
        }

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
