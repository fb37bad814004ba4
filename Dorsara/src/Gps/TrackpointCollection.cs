/*
 * Keeps the ordered list of Trackpoint objects used by Tracklog and converts it to or from a
 * gpstrackpoints XML fragment, or to a one-table DataSet. ToXml concatenates each Trackpoint.ToXml
 * inside a gpstrackpoints root and can apply an XSLT file. XmlLoad parses that shape and appends
 * one Trackpoint per gpstrackpoint child. Tracklog.Equals relies on Equals here, which compares
 * points by position, and GetHashCode caches a hash of the full XML in m_hashCode until Add or
 * XmlLoad resets it.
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
    public class TrackpointCollection : IEnumerable
    {
        #region Private Variables

        /// <summary>
        /// This is an untyped list; the indexer, ToXml and ToDataSet cast each entry to Trackpoint.
        /// </summary>
        private ArrayList mcTrackpoints;

        /// <summary>
        /// -1 means no cached hash; editing a Trackpoint already in the list leaves the cached
        /// value in place.
        /// </summary>
        private int m_hashCode = -1;

        #endregion

        #region Const

        private const string XML_ROOT = "gpstrackpoints";
        private const string XML_TRACKPOINT = "gpstrackpoint";

        #endregion

        #region Constructors

        public TrackpointCollection()
        {
            mcTrackpoints = new ArrayList();
        }

        #endregion

        #region Public Methods

        public IEnumerator GetEnumerator()
        {
            // This returns the ArrayList enumerator, which throws if points are added while a
            // foreach is running.
            return mcTrackpoints.GetEnumerator();
        }

        /// <summary>
        /// Points are appended in call order, and failures from the list surface as
        /// InvalidDataException.
        /// </summary>
        public void Add(Trackpoint trackPoint)
        {
            try
            {
                mcTrackpoints.Add(trackPoint);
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
                    return mcTrackpoints.Count;
                }
                catch (Exception exErr)
                {
                    throw new Dorsara.Gps.InvalidDataException(exErr.Message, exErr);
                }
            }
        }

        public Trackpoint this[int index]
        {
            get
            {
                try
                {
                    // Out-of-range indexes and non-Trackpoint entries surface as
                    // InvalidDataException.
                    return (Trackpoint)mcTrackpoints[index];
                }
                catch (Exception exErr)
                {
                    throw new Dorsara.Gps.InvalidDataException(exErr.Message, exErr);
                }
            }
        }

        #endregion

        #region Public Methods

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
                // An empty collection gives <gpstrackpoints></gpstrackpoints>. Tracklog.ToXml
                // builds its own gpstrackpoints element and does not call this method.
                csStringBuilder.Append("<");
                csStringBuilder.Append(XML_ROOT);
                csStringBuilder.Append(">");

                foreach (Trackpoint trackPoint in mcTrackpoints)
                {
                    csStringBuilder.Append(trackPoint.ToXml());
                }

                csStringBuilder.Append("</");
                csStringBuilder.Append(XML_ROOT);
                csStringBuilder.Append(">");

                strResult = csStringBuilder.ToString();
                // A non-empty file name replaces the raw XML with the XSLT result; a null name
                // throws and is reported as XmlException.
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
                // Parse errors from LoadXml are not caught here and reach the caller unchanged.
                nDocument.LoadXml(xml);
                // Only a root named gpstrackpoints is read, and other child elements are skipped.
                // A declaration or comment may come before the root.
                if (nDocument.DocumentElement.Name == XML_ROOT)
                {
                    // Points are added after any already in the list.
                    foreach (XmlNode xNode in nDocument.DocumentElement.ChildNodes)
                    {
                        try
                        {
                            String strNodeName = xNode.Name;
                            switch (strNodeName)
                            {
                                case (XML_TRACKPOINT):
                                    Trackpoint nTrackpoint = new Trackpoint();
                                    // Each point parses its own element's OuterXml. A
                                    // NullReferenceException in this step skips that child, and
                                    // the loop goes on.
                                    nTrackpoint.XmlLoad(xNode.OuterXml);
                                    mcTrackpoints.Add(nTrackpoint);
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

        #region Dataset Methods

        /// <summary>
        /// Builds a single Trackpoints table with one row per point in list order and no tracklog
        /// key column.
        /// </summary>
        public DataSet ToDataSet()
        {
            DataSet csResult = new DataSet("Trackpoints");
            csResult.Locale = System.Globalization.CultureInfo.InvariantCulture; ;

            DataTable csParentTable = new DataTable("Trackpoints");
            csParentTable.Locale = System.Globalization.CultureInfo.InvariantCulture;

            csParentTable.Columns.Add("Latitude", Type.GetType("System.Double"));
            csParentTable.Columns.Add("Longitude", Type.GetType("System.Double"));
            csParentTable.Columns.Add("New Track", Type.GetType("System.Boolean"));
            csParentTable.Columns.Add("Time", Type.GetType("System.Int32"));
            csParentTable.Columns.Add("Altitude", Type.GetType("System.Single"));
            csParentTable.Columns.Add("Depth", Type.GetType("System.Single"));
            csParentTable.Columns.Add("Temperature", Type.GetType("System.Single"));
            // Because this column is typed DateTime, each FixDateTime value must convert to
            // DateTime when its row is added, or Rows.Add throws.
            csParentTable.Columns.Add("Fix Date and Time", Type.GetType("System.DateTime"));

            foreach (Trackpoint trackPoint in mcTrackpoints)
            {
                // Values are positional and must match the eight columns above.
                object[] aData = { trackPoint.Latitude, trackPoint.Longitude, trackPoint.NewTrack, trackPoint.Time, trackPoint.Altitude, trackPoint.Depth, trackPoint.Temperature, trackPoint.FixDateTime };
                csParentTable.Rows.Add(aData);
            }

            csResult.Tables.Add(csParentTable);
            return csResult;
        }

        #endregion

        #region Object Methods

        public override bool Equals(Object obj)
        {
            TrackpointCollection csCollection2;
            try
            {
                csCollection2 = null;

                // This needs the exact same type and count, then compares point by point in order
                // using the two-argument Trackpoint.Equals with true.
                if (obj == null || obj.GetType() != GetType())
                    return false;

                csCollection2 = (TrackpointCollection)obj;
                int nCount1 = mcTrackpoints.Count;
                int nCount2 = csCollection2.Count;

                if (nCount1 != nCount2)
                    return false;

                for (int i = 0; i < nCount1; i++)
                {
                    // The other collection's point is the receiver; an indexer failure propagates
                    // as InvalidDataException.
                    if (!csCollection2[i].Equals(mcTrackpoints[i],true))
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
        /// Hashing the whole XML makes the first call as costly as ToXml. A result of zero or below
        /// is not kept, so it is recomputed on each call.
        /// </summary>
        public override int GetHashCode()
        {
            if (m_hashCode <= 0)
            {
                // The hash is taken from the full serialised XML and cached until points are added.
                m_hashCode = ToXml().GetHashCode();
            }
            return m_hashCode;
        }

        #endregion
    }
}
