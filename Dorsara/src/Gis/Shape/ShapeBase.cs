/*
 * Base for shapes written to the geometry file, holding the shape type, shared error messages and
 * byte helpers. ShapeFile reads Type to fix the file's shape type and bounding box rule, and calls
 * each shape's ToByte for the record content. It then uses ConvertToByte and ByteConcat to
 * assemble the headers field by field in big- or little-endian order. The base ToByte returns
 * null, so a shape that does not override it cannot be written.
 */
using System;
using System.Text;

namespace Dorsara.Gis.Shape
{
    internal abstract class ShapeBase
    {
        #region -= INTERNALS =-

        internal bool m_blnValid;
        internal const double NO_DATA = -1E+40;
                
        /// <summary>
        /// Messages for exceptions raised here and in ShapeFile: 1000 for a non-positive array
        /// size, 1001 and 1002 for a shape whose type or attributes differ from the first, and 1003
        /// for a file name over 8 characters.
        /// </summary>
        internal const string ERR_MSG_1000 = "Error occurred during array creation.";
        internal const string ERR_MSG_1001 = "Invalid Shape Type.";
        internal const string ERR_MSG_1002 = "Invalid Attribute Collection. Attribute collections added to a ShapeFile object must contain the same list of attribute names and data types.";
        internal const string ERR_MSG_1003 = "Invalid Filename. Filenames must consist of 8 characters or less, and file extensions should not be specified.";

        #endregion

        #region -= EXTERNALS =-

        public ShapeType Type
        { get { return m_enuType; } }

        #endregion

        #region -= INTERNALS =-

        /// <summary>
        /// Stays ShapeTypeNone unless a derived shape assigns it.
        /// </summary>
        internal ShapeType m_enuType = ShapeType.ShapeTypeNone;

        public ShapeBase() { }

        /// <summary>
        /// Selects whether ConvertToByte reverses BitConverter's bytes, since the file headers mix
        /// both orders.
        /// </summary>
        internal enum ByteOrder
        {
            ByteOrderBigEndian,
            ByteOrderLittleEndian
        }

        /// <summary>
        /// These values are written as the header's shape type code, so they must keep these
        /// numbers; ShapeTypeNone is only a marker for an unset shape.
        /// </summary>
        public enum ShapeType
        {
            ShapeTypeNull = 0,
            ShapeTypePoint = 1,
            ShapeTypePolyLine = 3,
            ShapeTypePolygon = 5,
            ShapeTypeMultiPoint = 8,
            ShapeTypePointZ = 11,
            ShapeTypePolyLineZ = 13,
            ShapeTypePolygonZ = 15,
            ShapeTypeMultiPointZ = 18,
            ShapeTypePointM = 21,
            ShapeTypePolyLineM = 23,
            ShapeTypePolygonM = 25,
            ShapeTypeMultiPointM = 28,
            ShapeTypeMultiPatch = 31,
            ShapeTypeNone = -1
        }

        /// <summary>
        /// Must return the record content without its 8-byte record header, with an even length,
        /// since ShapeFile halves it to get 16-bit words.
        /// </summary>
        internal virtual byte[] ToByte()
        {
            return null;
        }

        #region -= SUPPORT METHODS =-

        /// <summary>
        /// Compares X and Y only, with exact floating-point equality, so 1.0 and 1.0000001 count as
        /// different points.
        /// </summary>
        internal bool ComparePoints(Point Point1, Point Point2)
        {
            return (Point1.ValueX == Point2.ValueX && Point1.ValueY == Point2.ValueY);
        }

        /// <summary>
        /// The big-endian loop moves byte i to position Upper - i. On a little-endian machine, 9994
        /// comes from BitConverter as 0A 27 00 00 and leaves as 00 00 27 0A. A little-endian
        /// request returns BitConverter's bytes unchanged, in machine order.
        /// </summary>
        internal byte[] ConvertToByte(Int32 intValue, ByteOrder enumEndian)
        {
            byte[] bytByte = null;
            byte[] bytNew = null;
            try
            {
                var Upper = 0;
                bytNew = BitConverter.GetBytes(intValue);
                bytByte = new byte[bytNew.Length];
                if (enumEndian == ByteOrder.ByteOrderBigEndian)
                {
                    Upper = bytNew.GetUpperBound(0);
                    if (Upper >= 0)
                    {
                        for (var i = 0; i <= Upper; i++)
                            bytByte[Upper - i] = bytNew[i];
                        bytNew = bytByte;
                    }
                }
            }
            catch (Exception ex)
            {
                throw new ShapeException(ex.Message, ex);
            }
            return bytNew;
        }

        /// <summary>
        /// Same reversal, over the 8 bytes of a double.
        /// </summary>
        internal byte[] ConvertToByte(double dblValue, ByteOrder enumEndian)
        {

            byte[] bytByte = null;
            byte[] bytNew = null;
            try
            {
                var Upper = 0;
                bytNew = BitConverter.GetBytes(dblValue);
                bytByte = new byte[bytNew.Length];
                if (enumEndian == ByteOrder.ByteOrderBigEndian)
                {
                    Upper = bytNew.GetUpperBound(0);
                    if (Upper >= 0)
                    {
                        for (var i = 0; i <= Upper; i++)
                            bytByte[Upper - i] = bytNew[i];
                        bytNew = bytByte;
                    }
                }
            }
            catch (Exception ex)
            {
                throw new ShapeException(ex.Message, ex);
            }
            return bytNew;
        }

        /// <summary>
        /// Returns a new array of the given size, with the old contents at its start and zeros
        /// after them; a null source gives an all-zero array. A size of 0 or less, or one smaller
        /// than the old array, raises ShapeException.
        /// </summary>
        internal static byte[] ReDimPreserve(byte[] bytArray, int intNewDimension)
        {
            byte[] bytNew = null;
            try
            {
                if (intNewDimension <= 0 || intNewDimension == 0)
                    throw new ArgumentException(ERR_MSG_1000);
                bytNew = new byte[intNewDimension];
                if (bytArray != null)
                    Array.Copy(bytArray, bytNew, bytArray.Length);
            }
            catch (Exception ex)
            {
                throw new ShapeException(ex.Message, ex);
            }
            return bytNew;
        }

        /// <summary>
        /// String version of ReDimPreserve; the new slots are null.
        /// </summary>
        internal static string[] ReDimPreserveS(string[] strArray, int intNewDimension)
        {
            string[] strNew = null;
            try
            {
                if (intNewDimension <= 0 || intNewDimension == 0)
                    throw new ArgumentException(ERR_MSG_1000);
                strNew = new string[intNewDimension];
                if (strArray != null)
                    Array.Copy(strArray, strNew, strArray.Length);
            }
            catch (Exception ex)
            {
                throw new ShapeException(ex.Message,ex);
            }
            return strNew;
        }

        /// <summary>
        /// Treats null as empty, so two nulls give an empty array rather than null; each call
        /// copies both inputs into a fresh array.
        /// </summary>
        internal byte[] ByteConcat(byte[] array1, byte[] array2)
        {
            byte[] bytNew = null;
            var intDim1 = 0;
            var intDim2 = 0;
            try
            {
                if (array1 != null)
                    intDim1 = array1.Length;
                if (array2 != null)
                    intDim2 = array2.Length;
                bytNew = new byte[intDim1 + intDim2];
                if (intDim1 > 0)
                    Array.Copy(array1, 0, bytNew, 0, intDim1);
                if (intDim2 > 0)
                    Array.Copy(array2, 0, bytNew, intDim1, intDim2);
            }
            catch
            {
                throw;
            }
            return bytNew;
        }

        #endregion

        #endregion

    }
}
