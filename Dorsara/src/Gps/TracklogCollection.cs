/*
 * Keeps an ordered list of Tracklog objects and presents it as a gpstracklogs XML document, as a
 * DataSet of two related tables, or through enumeration and an indexer. ToXml wraps the
 * concatenated output of each Tracklog.ToXml in a gpstracklogs element and can pass the result
 * through an XSLT file. XmlLoad parses such a document and appends one Tracklog per gpstracklog
 * child. Add, the indexer and Count report failures as InvalidDataException. Equality is by
 * position, and the hash is built from the whole XML text and cached in m_hashCode until Add or
 * XmlLoad changes the list.
 */
using Dorsara;
using Dorsara.Xml;

using System;
using System.Xml;
using System.Text;
using System.Data;
using System.Globalization;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Dorsara.Gps
{
    public class TracklogCollection : IEnumerable
    {
        #region Private Variables

        /// <summary>
        /// This is an untyped list; ToXml, ToDataSet and the indexer cast every entry to Tracklog.
        /// </summary>
        private System.Collections.ArrayList mcTrackLogs;

        /// <summary>
        /// -1 means no cached hash; Add and XmlLoad set it back, but changing a Tracklog already in
        /// the list does not.
        /// </summary>
        private int m_hashCode = -1;

        #endregion

        #region Const

        private const string XML_ROOT = "gpstracklogs";
        private const string XML_TRACKLOG = "gpstracklog";

        #endregion

        #region Constructors

        public TracklogCollection()
        {
            mcTrackLogs = new ArrayList();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Tracklogs are appended in call order. ArrayList accepts null, but a null entry later
        /// makes ToXml throw a NullReferenceException, which is reported as XmlException.
        /// </summary>
        public void Add(Tracklog trackLog)
        {
            try
            {
                mcTrackLogs.Add(trackLog);
                m_hashCode = -1;
            }
            catch (Exception exErr)
            {
                throw new Dorsara.Gps.InvalidDataException(exErr.Message, exErr);
            }
        }

        #endregion

        #region Read-only Public Properties

        public int Count
        {
            get
            {
                try
                {
                    return mcTrackLogs.Count;
                }
                catch (Exception exErr)
                {
                    throw new Dorsara.Gps.InvalidDataException(exErr.Message, exErr);
                }
            }
        }

        public Tracklog this[int index]
        {
            get
            {
                try
                {
                    // An out-of-range index or a non-Tracklog entry comes back as
                    // InvalidDataException instead of the framework exception.
                    return (Tracklog)mcTrackLogs[index];
                }
                catch (Exception exErr)
                {
                    throw new Dorsara.Gps.InvalidDataException(exErr.Message, exErr);
                }
            }
        }

        #endregion

        #region Public Methods

        public IEnumerator GetEnumerator()
        {
            // This returns the ArrayList enumerator, which throws if the list is changed while a
            // foreach is running.
            return mcTrackLogs.GetEnumerator();
        }

        /// <summary>
        /// Plain serialisation; no stylesheet is applied.
        /// </summary>
        public string ToXml()
        {
            return ToXml(string.Empty);
        }

        public string ToXml(string xsltFilename)
        {
            StringBuilder csStringBuilder = new StringBuilder("");
            string strResult = String.Empty;
            try
            {
                // The root tags are written by hand around each tracklog's string; with no
                // tracklogs the result is <gpstracklogs></gpstracklogs>.
                csStringBuilder.Append("<");
                csStringBuilder.Append(XML_ROOT);
                csStringBuilder.Append(">");

                foreach (Tracklog trackLog in mcTrackLogs)
                {
                    csStringBuilder.Append(trackLog.ToXml());
                }

                csStringBuilder.Append("</");
                csStringBuilder.Append(XML_ROOT);
                csStringBuilder.Append(">");

                strResult = csStringBuilder.ToString();

                // Only a non-empty file name triggers the XSLT step, whose output replaces the raw
                // XML. A null name throws NullReferenceException, which is reported as
                // XmlException.
                if (xsltFilename.Length > 0)
                    strResult = Dorsara.Xml.Transform.XsltTransform(strResult, xsltFilename);
            }
            catch (NullReferenceException exRef)
            {
                throw new XmlException(exRef.Message, exRef);
            }
            return strResult;
        }

        public void XmlLoad(string xml)
        {
            XmlDocument nDocument = new XmlDocument();
            nDocument.XmlResolver = null;

            try
            {
                // Only NullReferenceException is handled in this method, so a parse error from
                // LoadXml reaches the caller as the parser's own XmlException.
                nDocument.LoadXml(xml);
                // Only root elements named gpstracklogs are read, and any other child elements are
                // skipped. A declaration or comment may come before the root.
                if (nDocument.DocumentElement.Name == XML_ROOT)
                {
                    // Tracklogs are appended after any already present; the list is not cleared
                    // first.
                    foreach (XmlNode xNode in nDocument.DocumentElement.ChildNodes)
                    {
                        try
                        {
                            String strNodeName = xNode.Name;
                            switch (strNodeName)
                            {
                                case (XML_TRACKLOG):
                                    Tracklog nTracklog = new Tracklog();
                                    // Tracklog.XmlLoad reports its own failures as XmlException,
                                    // which neither handler here catches. Such a failure ends the
                                    // whole load, keeping the tracklogs added before it.
                                    nTracklog.XmlLoad(xNode.OuterXml);
                                    mcTrackLogs.Add(nTracklog);
                                    m_hashCode = -1;
                                    break;
                            }
                        }
                        catch (NullReferenceException) { }
                    }
                }
            }
            catch (NullReferenceException exRef)
            {
                throw new XmlException(exRef.Message, exRef);
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Each byte is formatted as two upper-case hex digits, with single spaces between them;
        /// for example {0x0A, 0xFF} gives 0A FF. A null or empty array gives an empty string.
        /// </summary>
        private static String ByteToHex(byte[] ByteData)
        {
            string strHex = "";
            string strResult = "";

            if (ByteData != null)
            {
                for (int nPos = 0; nPos < ByteData.Length; nPos++)
                {
                    // Format X gives one digit for values below 16, so a leading zero is added.
                    strHex = ByteData[nPos].ToString("X");
                    if (strHex.Length < 2)
                    {
                        strHex = "0" + strHex;
                    }
                    strResult = strResult + " " + strHex;
                }

                return strResult.Trim();
            }
            else
            {
                return "";
            }
        }

        #endregion

        #region Dataset Methods

        /// <summary>
        /// Builds a Tracklogs table with one row per tracklog and a Trackpoints table with one row
        /// per point, linked by a generated Tracklog ID.
        /// </summary>
        public DataSet ToDataSet()
        {
            DataSet csResult = new DataSet("Tracklogs");
            csResult.Locale = System.Globalization.CultureInfo.InvariantCulture;

            DataTable csParentTable = new DataTable("Tracklogs");
            DataTable csChildTable = new DataTable("Trackpoints");

            csParentTable.Locale = System.Globalization.CultureInfo.InvariantCulture;
            csChildTable.Locale = System.Globalization.CultureInfo.InvariantCulture;

            csParentTable.Columns.Add("Tracklog ID", Type.GetType("System.Int32"));
            csParentTable.Columns.Add("Colour", Type.GetType("System.Int16"));
            csParentTable.Columns.Add("Display", Type.GetType("System.Boolean"));
            // The column is Int32 while the property is Int16; the DataTable converts the value
            // when the row is added.
            csParentTable.Columns.Add("Index", Type.GetType("System.Int32"));
            csParentTable.Columns.Add("Identifier", Type.GetType("System.String"));

            csChildTable.Columns.Add("Tracklog ID", Type.GetType("System.Int32"));
            csChildTable.Columns.Add("Latitude", Type.GetType("System.Double"));
            csChildTable.Columns.Add("Longitude", Type.GetType("System.Double"));
            csChildTable.Columns.Add("New Track", Type.GetType("System.Boolean"));
            csChildTable.Columns.Add("Time", Type.GetType("System.Int32"));
            csChildTable.Columns.Add("Altitude", Type.GetType("System.Single"));
            csChildTable.Columns.Add("Depth", Type.GetType("System.Single"));
            csChildTable.Columns.Add("Temperature", Type.GetType("System.Single"));
            // This is a string column here, whereas TrackpointCollection.ToDataSet types the same
            // column as DateTime.
            csChildTable.Columns.Add("Fix Date and Time", Type.GetType("System.String"));

            int nIndexID = 0;

            foreach (Tracklog trackLog in mcTrackLogs)
            {
                // IDs are positions counted from 1 and are not Tracklog.Index. For example, the
                // third tracklog gets ID 3, and every one of its points carries 3.
                nIndexID++;
                object[] aData = { nIndexID, trackLog.Colour, trackLog.Display, trackLog.Index, trackLog.Identifier };
                csParentTable.Rows.Add(aData);

                foreach (Trackpoint trackPoint in trackLog.Trackpoints)
                {
                    // Rows.Add matches values by position, so this order must follow the nine
                    // child columns above.
                    aData = new object[9] { nIndexID, trackPoint.Latitude, trackPoint.Longitude, trackPoint.NewTrack, trackPoint.Time, trackPoint.Altitude, trackPoint.Depth, trackPoint.Temperature, trackPoint.FixDateTime };
                    csChildTable.Rows.Add(aData);
                }
            }

            csResult.Tables.Add(csParentTable);
            csResult.Tables.Add(csChildTable);

            DataColumn csKeyColumn = null;
            DataColumn csRefColumn = null;

            csKeyColumn = csResult.Tables["Tracklogs"].Columns["Tracklog ID"];
            csRefColumn = csResult.Tables["Trackpoints"].Columns["Tracklog ID"];

            // This constructor creates constraints by default, so Tracklog ID must be unique in
            // the parent table and every child ID must exist there; the generated IDs satisfy
            // both.
            DataRelation csDataRelation = new DataRelation("Trackpoints", csKeyColumn, csRefColumn);
            csResult.Relations.Add(csDataRelation);

            return csResult;
        }

        #endregion

        #region Object Methods

        public override bool Equals(Object obj)
        {
            TracklogCollection csCollection2;
            try
            {
                csCollection2 = null;

                // A collection is equal only to another of exactly this type with the same count
                // and, position by position, tracklogs that Tracklog.Equals accepts, so order
                // matters.
                if (obj == null || obj.GetType() != GetType())
                    return false;

                csCollection2 = (TracklogCollection)obj;
                int nCount1 = mcTrackLogs.Count;
                int nCount2 = csCollection2.Count;

                if (nCount1 != nCount2)
                    return false;

                for (int i = 0; i < nCount1; i++)
                {
                    // Equals is called on the other collection's tracklog, with this one's as the
                    // argument; an indexer failure propagates as InvalidDataException.
                    if (!csCollection2[i].Equals(mcTrackLogs[i]))
                    {
                        return false;
                    }
                }
            }
            catch
            {
                throw;
            }
            finally
            {
            }

            return true;
        }

        /// <summary>
        /// Serialising the whole collection makes the first call cost as much as ToXml. A value of
        /// zero or below is not kept, so it is recomputed on each call.
        /// </summary>
        public override int GetHashCode()
        {
            if (m_hashCode <= 0)
            {
                // The hash is taken from the full serialised XML and cached until logs are added.
                m_hashCode = ToXml().GetHashCode();
            }

            return m_hashCode;
        }

        #endregion
    }
}
