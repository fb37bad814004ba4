/*
 * Gathers shapes, each paired with one attribute row, and writes them as a geometry file, an index
 * file and an attribute table that share one base name. AppendShape takes the shape type and
 * attribute schema from the first shape, rejects later shapes that differ, and widens the bounding
 * box as shapes arrive. Save then runs CreateBinaryFiles, which assembles both binary files in
 * memory from each shape's ToByte output. It next runs CreateDataFile, which creates the table
 * through the dBase ODBC driver and inserts the rows. Both walk the two parallel lists in append
 * order, so record n and table row n describe the same feature.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.Odbc;
using System.Globalization;
using System.IO;

namespace Dorsara.Gis.Shape
{
    internal class ShapeFile : ShapeBase
    {
        #region -= INTERNALS =-

        #region -= CONSTANTS =-

        const string C_MAIN_FILE_EXT = ".shp";
        const string C_INDEX_FILE_EXT = ".shx";
        const string C_DATA_FILE_EXT = ".dbf";

        #endregion

        #region -= ATTRIBUTES =-

        /// <summary>
        /// Parallel lists filled together by AppendShape: index i of each holds one feature's
        /// geometry and its attribute row, and both file writers rely on that pairing.
        /// </summary>
        private ArrayList m_colShapes;
        private ArrayList m_colAttributeCollections;
        /// <summary>
        /// Bounding box copied into both file headers. UpdateBoundingBox sets only the X and Y
        /// values, so the Z and M bounds keep their default and are written as 0.
        /// </summary>
        private double m_dblXmin;
        private double m_dblYmin;
        private double m_dblXmax;
        private double m_dblYmax;
        private double m_dblZmin;
        private double m_dblZmax;
        private double m_dblMmin;
        private double m_dblMmax;
        /// <summary>
        /// Header constants; the file code goes out big-endian and the version little-endian, as
        /// the header layout below requires.
        /// </summary>
        private int m_intFileCode = 9994;
        private int m_intVersion = 1000;
        /// <summary>
        /// Shape type code of the first appended shape, written into both headers; it stays 0 until
        /// a shape is appended.
        /// </summary>
        private int m_intShapeType;
        /// <summary>
        /// Never assigned, so they fill the five reserved header fields with big-endian zeros.
        /// </summary>
        private int m_intUnused1;
        private int m_intUnused2;
        private int m_intUnused3;
        private int m_intUnused4;
        private int m_intUnused5;
        /// <summary>
        /// Length in 16-bit words. CreateBinaryFiles stores the main file length here, then
        /// overwrites it with the index file length.
        /// </summary>
        private int m_intFileLength;
        /// <summary>
        /// The first appended shape's Attributes object, which is also kept in the row list. Its
        /// names and types become the table columns and the schema that later rows are checked
        /// against.
        /// </summary>
        private Attributes m_objAttributesDefinition;

        #endregion

        #region -= CONSTRUCTOR =-

        public ShapeFile()
        {
            m_colShapes = new ArrayList();
            m_colAttributeCollections = new ArrayList();
        }

        #endregion

        #region -= METHODS =-

        /// <summary>
        /// Builds each file completely in memory, then writes it in one call. It needs at least one
        /// shape, because the length calculations read bytRecords and bytIndexRecords, which stay
        /// null for an empty list; Save checks this before calling.
        /// </summary>
        private void CreateBinaryFiles(string p_strFolder, string p_strFilename)
        {
            byte[] bytFile = null;
            byte[] bytRecords = null;
            byte[] bytHeader = null;
            byte[] bytIndex = null;
            byte[] bytIndexHeader = null;
            byte[] bytIndexRecords = null;

            // Offsets count 16-bit words. The header is 100 bytes, that is 50 words, so the first
            // record starts at word 50.
            var intOffset = 50;
            var intContentLength = 0;

            var strShpFilename = "";
            var strShxFilename = "";
            var strShpFullFilename = "";
            var strShxFullFilename = "";

            try
            {
                strShpFilename = p_strFilename + C_MAIN_FILE_EXT;
                strShxFilename = p_strFilename + C_INDEX_FILE_EXT;

                // Joins folder and name with a backslash unless the folder already ends in one; an
                // empty folder string makes Substring throw.
                if (p_strFolder.Substring(p_strFolder.Length - 1, 1) == "\\")
                {
                    strShpFullFilename = p_strFolder + strShpFilename;
                    strShxFullFilename = p_strFolder + strShxFilename;
                }
                else
                {
                    strShpFullFilename = p_strFolder + "\\" + strShpFilename;
                    strShxFullFilename = p_strFolder + "\\" + strShxFilename;
                }

                // File.OpenWrite does not truncate an existing file, so deleting first keeps a
                // shorter new file from ending in bytes of the old one.
                if (File.Exists(strShpFullFilename))
                    File.Delete(strShpFullFilename);
                if (File.Exists(strShxFullFilename))
                    File.Delete(strShxFullFilename);

                int intReclen = 0;
                int intReccount = 0;
                // Read Shape Records
                foreach (ShapeBase ThisShape in m_colShapes)
                {
                    // Record numbers start at 1 and follow append order.
                    intReccount += 1;
                    // Must run before intReclen is reassigned: the next offset is the previous
                    // offset plus the previous record's content length plus its 4-word record
                    // header. For content lengths 10 and 12, the offsets are 50, 64 and 80.
                    if (bytRecords != null)
                        intOffset = intOffset + intReclen + 4;
                    // Content length in words, from halving ToByte's byte count. ToByte is called
                    // again when the record is appended, so both calls must return the same bytes.
                    intReclen = (ThisShape.ToByte().Length / 2);
                    intContentLength = intReclen;
                    // Concatenate main file record
                    bytRecords = ByteConcat(bytRecords, ConvertToByte(intReccount, ByteOrder.ByteOrderBigEndian));
                    bytRecords = ByteConcat(bytRecords, ConvertToByte(intReclen, ByteOrder.ByteOrderBigEndian));
                    bytRecords = ByteConcat(bytRecords, ThisShape.ToByte());
                    // Concatenate index file record
                    bytIndexRecords = ByteConcat(bytIndexRecords, ConvertToByte(intOffset, ByteOrder.ByteOrderBigEndian));
                    bytIndexRecords = ByteConcat(bytIndexRecords, ConvertToByte(intContentLength, ByteOrder.ByteOrderBigEndian));
                }

                // Create Main File Header

                m_intFileLength = (bytRecords.Length / 2) + 50;

                // The main file length counts the 50 header words plus every record; two records
                // of 10 content words give 50 + 2 × (4 + 10) = 78 words. The header begins with
                // the file code, five unused fields and the length, all big-endian, then the
                // version and shape type, little-endian: 36 bytes.
                bytHeader = ByteConcat(bytHeader, ConvertToByte(m_intFileCode, ByteOrder.ByteOrderBigEndian));
                bytHeader = ByteConcat(bytHeader, ConvertToByte(m_intUnused1, ByteOrder.ByteOrderBigEndian));
                bytHeader = ByteConcat(bytHeader, ConvertToByte(m_intUnused2, ByteOrder.ByteOrderBigEndian));
                bytHeader = ByteConcat(bytHeader, ConvertToByte(m_intUnused3, ByteOrder.ByteOrderBigEndian));
                bytHeader = ByteConcat(bytHeader, ConvertToByte(m_intUnused4, ByteOrder.ByteOrderBigEndian));
                bytHeader = ByteConcat(bytHeader, ConvertToByte(m_intUnused5, ByteOrder.ByteOrderBigEndian));
                bytHeader = ByteConcat(bytHeader, ConvertToByte(m_intFileLength, ByteOrder.ByteOrderBigEndian));
                bytHeader = ByteConcat(bytHeader, ConvertToByte(m_intVersion, ByteOrder.ByteOrderLittleEndian));
                bytHeader = ByteConcat(bytHeader, ConvertToByte(m_intShapeType, ByteOrder.ByteOrderLittleEndian));

                // Eight little-endian doubles, 64 bytes, bring the header to 100 bytes.
                bytHeader = ByteConcat(bytHeader, ConvertToByte(m_dblXmin, ByteOrder.ByteOrderLittleEndian));
                bytHeader = ByteConcat(bytHeader, ConvertToByte(m_dblYmin, ByteOrder.ByteOrderLittleEndian));
                bytHeader = ByteConcat(bytHeader, ConvertToByte(m_dblXmax, ByteOrder.ByteOrderLittleEndian));
                bytHeader = ByteConcat(bytHeader, ConvertToByte(m_dblYmax, ByteOrder.ByteOrderLittleEndian));
                bytHeader = ByteConcat(bytHeader, ConvertToByte(m_dblZmin, ByteOrder.ByteOrderLittleEndian));
                bytHeader = ByteConcat(bytHeader, ConvertToByte(m_dblZmax, ByteOrder.ByteOrderLittleEndian));
                bytHeader = ByteConcat(bytHeader, ConvertToByte(m_dblMmin, ByteOrder.ByteOrderLittleEndian));
                bytHeader = ByteConcat(bytHeader, ConvertToByte(m_dblMmax, ByteOrder.ByteOrderLittleEndian));

                // Create Main File content
                bytFile = ByteConcat(bytHeader, bytRecords);

                // Write File
                var objFs = File.OpenWrite(strShpFullFilename);
                objFs.Write(bytFile, 0, bytFile.Length);
                objFs.Close();

                // Create Index File Header

                m_intFileLength = (bytIndexRecords.Length / 2) + 50;

                // The index header repeats the main header except for its length, which is 50
                // words plus 4 per record, so 3 shapes give 62 words or 124 bytes. This value
                // replaces the main file length in m_intFileLength.
                bytIndexHeader = ByteConcat(bytIndexHeader, ConvertToByte(m_intFileCode, ByteOrder.ByteOrderBigEndian));
                bytIndexHeader = ByteConcat(bytIndexHeader, ConvertToByte(m_intUnused1, ByteOrder.ByteOrderBigEndian));
                bytIndexHeader = ByteConcat(bytIndexHeader, ConvertToByte(m_intUnused2, ByteOrder.ByteOrderBigEndian));
                bytIndexHeader = ByteConcat(bytIndexHeader, ConvertToByte(m_intUnused3, ByteOrder.ByteOrderBigEndian));
                bytIndexHeader = ByteConcat(bytIndexHeader, ConvertToByte(m_intUnused4, ByteOrder.ByteOrderBigEndian));
                bytIndexHeader = ByteConcat(bytIndexHeader, ConvertToByte(m_intUnused5, ByteOrder.ByteOrderBigEndian));
                bytIndexHeader = ByteConcat(bytIndexHeader, ConvertToByte(m_intFileLength, ByteOrder.ByteOrderBigEndian));
                bytIndexHeader = ByteConcat(bytIndexHeader, ConvertToByte(m_intVersion, ByteOrder.ByteOrderLittleEndian));
                bytIndexHeader = ByteConcat(bytIndexHeader, ConvertToByte(m_intShapeType, ByteOrder.ByteOrderLittleEndian));

                bytIndexHeader = ByteConcat(bytIndexHeader, ConvertToByte(m_dblXmin, ByteOrder.ByteOrderLittleEndian));
                bytIndexHeader = ByteConcat(bytIndexHeader, ConvertToByte(m_dblYmin, ByteOrder.ByteOrderLittleEndian));
                bytIndexHeader = ByteConcat(bytIndexHeader, ConvertToByte(m_dblXmax, ByteOrder.ByteOrderLittleEndian));
                bytIndexHeader = ByteConcat(bytIndexHeader, ConvertToByte(m_dblYmax, ByteOrder.ByteOrderLittleEndian));
                bytIndexHeader = ByteConcat(bytIndexHeader, ConvertToByte(m_dblZmin, ByteOrder.ByteOrderLittleEndian));
                bytIndexHeader = ByteConcat(bytIndexHeader, ConvertToByte(m_dblZmax, ByteOrder.ByteOrderLittleEndian));
                bytIndexHeader = ByteConcat(bytIndexHeader, ConvertToByte(m_dblMmin, ByteOrder.ByteOrderLittleEndian));
                bytIndexHeader = ByteConcat(bytIndexHeader, ConvertToByte(m_dblMmax, ByteOrder.ByteOrderLittleEndian));

                // Create Index File Content

                bytIndex = ByteConcat(bytIndexHeader, bytIndexRecords);


                // Write File
                var objShxFs = File.OpenWrite(strShxFullFilename);
                objShxFs.Write(bytIndex, 0, bytIndex.Length);
                objShxFs.Close();

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        
        /// <summary>
        /// Creates the attribute table with one column per attribute of the first shape, then
        /// inserts one row per appended attribute collection over a single ODBC connection. Any
        /// existing file of that name is deleted first.
        /// </summary>
        private void CreateDataFile(string p_strFolder, string p_strFilename)
        {
            // Create string variables
            var strProvider = "";
            var strQuery = "";
            var strDataType = "";
            var strValue = "";
            var strDataFilename = "";
            var strDataFolder = "";

            try
            {
                // Default Filename
                strDataFilename = p_strFilename + C_DATA_FILE_EXT;

                // Get Folder
                if (p_strFolder.Substring(p_strFolder.Length - 1, 1) != "\\")
                    strDataFolder = p_strFolder + "\\";
                else
                    strDataFolder = p_strFolder;

                // The later File.Exists and File.Delete use the bare file name, so they act on
                // this folder only because of this call. It changes the current directory of the
                // whole process.
                Directory.SetCurrentDirectory(strDataFolder);


                // Delete Data File if it Exists Already
                if (File.Exists(strDataFilename))
                    File.Delete(strDataFilename);

                // Create the ODBC Connection String
                strProvider = "DRIVER={Microsoft dBase Driver (*.dbf)};DBQ=" + strDataFolder + ";DefaultDir=" + strDataFolder + ";DriverId=533;MaxBufferSize=2048;PageTimeout=5";

                // Start Create Table Query String
                strQuery = "CREATE TABLE " + strDataFilename + " (";

                // String attributes become text columns; every other data type becomes numeric.
                foreach (Attribute ThisAttribute in m_objAttributesDefinition)
                {
                    // Get field type definition
                    if (ThisAttribute.Type == Attribute.DataType.String)
                        strDataType = "text";
                    else
                        strDataType = "numeric";
                    // Attribute names go into the SQL text verbatim as column names.
                    strQuery = strQuery + ThisAttribute.Name + " " + strDataType + ",";
                }

                // Complete Create Table Query String
                strQuery = strQuery.Substring(0, strQuery.Length - 1);
                // With the trailing comma cut, this closes the column list, giving for example
                // CREATE TABLE track.dbf (name text,speed numeric).
                strQuery += ")";

                // Fill the Dbf file
                using (var objCn = new OdbcConnection(strProvider))
                {
                    // Open the ODBC Connection
                    if (objCn.State != ConnectionState.Open)
                        objCn.Open();

                    // Create a new Database file
                    using (var objCreate = new OdbcCommand(strQuery, objCn))
                        objCreate.ExecuteNonQuery();

                    // Rows are inserted in append order, so row n matches record n of the geometry
                    // file.
                    foreach (Attributes ThisAttributeCollection in m_colAttributeCollections)
                    {
                        // A new command per row keeps the parameter list empty at the start of
                        // each insert.
                        var objCmd = new OdbcCommand();

                        // Start Insert Query String
                        strQuery = "INSERT INTO " + strDataFilename + " (";
                        // Column names come from this row's own attributes; AppendShape has
                        // checked that they match the table's names in the same order.
                        foreach (Attribute ThisAttribute in ThisAttributeCollection)
                        {
                            strQuery = strQuery + ThisAttribute.Name + ",";
                        }

                        // Complete Field List
                        strQuery = strQuery.Substring(0, strQuery.Length - 1);
                        strQuery += ") VALUES(";

                        foreach (Attribute ThisAttribute in ThisAttributeCollection)
                        {
                            // Strings are bound as parameters, and each placeholder is matched by
                            // position to the parameter added in the same pass, so this loop must
                            // keep the column loop's order. Other types are written into the SQL
                            // text through ToString.
                            if (ThisAttribute.Type == Attribute.DataType.String)
                            {
                                strValue = "?";
                                objCmd.Parameters.AddWithValue("@p" + objCmd.Parameters.Count, ThisAttribute.ToString());
                            }
                            else
                                strValue = ThisAttribute.ToString();
                            strQuery = strQuery + strValue + ",";
                        }

                        // Complete Insert Query String
                        strQuery = strQuery.Substring(0, strQuery.Length - 1);
                        strQuery += ")";

                        // Write Features to DBF File
                        objCmd.CommandText = strQuery;
                        objCmd.Connection = objCn;
                        objCmd.ExecuteNonQuery();
                        objCmd.Dispose();
                    }
                    objCn.Close();
                }
            }
            catch (Exception ex)
            {
                // Any failure, including ODBC errors, reaches the caller as ShapeException, with
                // the original as inner exception.
                throw new ShapeException(ex.Message, ex);
            }
        }
        
        #region -= PUBLIC INTERFACE METHODS =-

        /// <summary>
        /// Writes the geometry and index files, then the table, each named Filename plus its
        /// extension in Folder, creating the folder if needed.
        /// </summary>
        public void Save(string Folder, string Filename)
        {
            // Only the length is checked: a name over 8 characters is rejected, but an extension
            // is not detected.
            if (Filename.Length > 8)
                throw new FileNotFoundException(ERR_MSG_1003);
            if (!Directory.Exists(Folder))
                Directory.CreateDirectory(Folder);
            // With no shapes appended, nothing is written and any existing files of that name are
            // left as they are.
            if (m_colShapes.Count > 0) //make sure something has been added to the collection first
            {
                // If writing the binary files fails, the exception leaves Save before the table is
                // created.
                CreateBinaryFiles(Folder, Filename);
                CreateDataFile(Folder, Filename);
            }
        }

        /// <summary>
        /// The first call fixes the file's shape type and attribute schema, and every later call
        /// must match both. Errors, including ShapeTypeException and AttributeException, reach the
        /// caller wrapped in ShapeException.
        /// </summary>
        public void AppendShape(ShapeBase Shape, Attributes Attributes)
        {
            try
            {

                if (m_colShapes.Count > 0)
                {
                    // check Shape type compatibility
                    if (Shape.Type != (ShapeType)m_intShapeType && Shape.Type != ShapeType.ShapeTypeNull)
                        throw new ShapeTypeException(ERR_MSG_1001);
                    // check attribute compatibility
                    if (!CompareAttributes(m_objAttributesDefinition, Attributes))
                        throw new AttributeException(ERR_MSG_1002);
                }
                else
                {
                    m_intShapeType = (int)Shape.Type;
                    m_objAttributesDefinition = Attributes;
                    // Seeds the box from the first shape; the widening call after it then leaves
                    // the box unchanged.
                    UpdateBoundingBox(Shape, true);
                }
                // Append the Shape and Attributes
                m_colShapes.Add(Shape);
                m_colAttributeCollections.Add(Attributes);
                UpdateBoundingBox(Shape, false);
            }
            catch (Exception ex)
            {
                throw new ShapeException(ex.Message, ex);
            }
        }

        /// <summary>
        /// Grows the box to include a point, or a polyline's or polygon's own extent, taken from
        /// its MinValue and MaxValue properties. Other shape types, including null, leave the box
        /// unchanged, so a file of such types keeps a 0 box. With blnInitialise the box is replaced
        /// rather than grown.
        /// </summary>
        private void UpdateBoundingBox(ShapeBase objShape, bool blnInitialise)
        {
            switch (objShape.Type)
            {
                case ShapeType.ShapeTypePoint:
                    var PointObject = (Point)objShape;
                    if (blnInitialise)
                    {
                        m_dblXmin = PointObject.ValueX;
                        m_dblYmin = PointObject.ValueY;
                        m_dblXmax = PointObject.ValueX;
                        m_dblYmax = PointObject.ValueY;
                    }
                    else
                    {
                        // Example: a box of X 0 to 10 and Y 0 to 5, with a point at (12, -1),
                        // becomes X 0 to 12 and Y -1 to 5.
                        if (m_dblXmin > PointObject.ValueX)
                            m_dblXmin = PointObject.ValueX;
                        if (m_dblYmin > PointObject.ValueY)
                            m_dblYmin = PointObject.ValueY;
                        if (m_dblXmax < PointObject.ValueX)
                            m_dblXmax = PointObject.ValueX;
                        if (m_dblYmax < PointObject.ValueY)
                            m_dblYmax = PointObject.ValueY;
                    }
                    break;
                case ShapeType.ShapeTypePolyLine:
                    var PolyLineObject = (PolyLine)objShape;
                    if (blnInitialise)
                    {
                        m_dblXmin = PolyLineObject.MinValueX;
                        m_dblYmin = PolyLineObject.MinValueY;
                        m_dblXmax = PolyLineObject.MaxValueX;
                        m_dblYmax = PolyLineObject.MaxValueY;
                    }
                    else
                    {
                        if (m_dblXmin > PolyLineObject.MinValueX)
                            m_dblXmin = PolyLineObject.MinValueX;
                        if (m_dblYmin > PolyLineObject.MinValueY)
                            m_dblYmin = PolyLineObject.MinValueY;
                        if (m_dblXmax < PolyLineObject.MaxValueX)
                            m_dblXmax = PolyLineObject.MaxValueX;
                        if (m_dblYmax < PolyLineObject.MaxValueY)
                            m_dblYmax = PolyLineObject.MaxValueY;
                    }
                    break;
                case ShapeType.ShapeTypePolygon:
                    var PolygonObject = (Polygon)objShape;
                    if (blnInitialise)
                    {
                        m_dblXmin = PolygonObject.MinValueX;
                        m_dblYmin = PolygonObject.MinValueY;
                        m_dblXmax = PolygonObject.MaxValueX;
                        m_dblYmax = PolygonObject.MaxValueY;
                    }
                    else
                    {
                        if (m_dblXmin > PolygonObject.MinValueX)
                            m_dblXmin = PolygonObject.MinValueX;
                        if (m_dblYmin > PolygonObject.MinValueY)
                            m_dblYmin = PolygonObject.MinValueY;
                        if (m_dblXmax < PolygonObject.MaxValueX)
                            m_dblXmax = PolygonObject.MaxValueX;
                        if (m_dblYmax < PolygonObject.MaxValueY)
                            m_dblYmax = PolygonObject.MaxValueY;
                    }
                    break;
                default:
                    break;
            }
        }
        
        /// <summary>
        /// Compares name and type position by position, so the same attributes in another order do
        /// not match: (name, speed) against (speed, name) fails on the first pair. Different counts
        /// fail at once.
        /// </summary>
        private bool CompareAttributes(Attributes Attributes1, Attributes Attributes2)
        {
            if (Attributes1.Count == Attributes2.Count)
            {
                for (var i = 0; i < Attributes1.Count; i++)
                {
                    if (Attributes1[i].Name != Attributes2[i].Name || Attributes1[i].Type != Attributes2[i].Type)
                    {
                        return false;
                    }
                }
            }
            else
                return false;
            return true;
        }

        /// <summary>
        /// Formats each byte as two uppercase hex digits separated by spaces, so 0x0A, 0xFF gives
        /// 0A FF; null gives an empty string.
        /// </summary>
        private static string ByteToHex(byte[] ByteData)
        {
            var strHex = "";
            var strHexStr = "";
            if (ByteData != null)
            {
                for (var intLoop = 0; intLoop <= ByteData.GetUpperBound(0); intLoop++)
                {
                    strHex = ByteData[intLoop].ToString("X");
                    if (strHex.Length < 2)
                        strHex = "0" + strHex;
                    strHexStr = strHexStr + " " + strHex;
                }
                return strHexStr.Trim();
            }
            return "";
        }

        /// <summary>
        /// Renders bytes 32 to 127 as characters and all others as dots, so 0x41, 0x00 gives A. and
        /// Trim then drops spaces from either end.
        /// </summary>
        private static string ByteToAsc(byte[] ByteData)
        {
            const char cNullChar = '.';
            char cChar = cNullChar;
            var strAscStr = "";
            if (ByteData != null)
            {
                for (var intLoop = 0; intLoop <= ByteData.GetUpperBound(0); intLoop++)
                {
                    if (ByteData[intLoop] >= 32 && ByteData[intLoop] <= 127)
                        cChar = System.Convert.ToChar(ByteData[intLoop], CultureInfo.InvariantCulture);
                    else
                        cChar = cNullChar;
                    strAscStr += cChar.ToString(CultureInfo.InvariantCulture);
                }
            }
            return strAscStr.Trim();
        }

        #endregion

        #endregion

        #endregion

        #region -= EXTERNALS =-

        public int FileCode
        { get { return m_intFileCode; } }

        public int Version
        { get { return m_intVersion; } }

        /// <summary>
        /// After Save this holds the index file length rather than the main file's, since that is
        /// computed last; before Save it is 0.
        /// </summary>
        public int FileLength
        { get { return m_intFileLength; } }

        #endregion

    }
}
