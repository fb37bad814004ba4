/*
 * Keeps an ordered list of Almanac objects and converts it as a whole to XML, back from XML, and
 * to a DataSet with one row per almanac. ToXml places each almanac's own gpsalmanac element inside
 * a gpsalmanacs root and can pass the result through an XSLT file. XmlLoad does the reverse,
 * building one Almanac per child element and appending it. Equals compares the lists item by item.
 * GetHashCode hashes the XML text, cached in m_hashCode until Add or XmlLoad clears it.
 */
using System;
using System.Text;
using System.Xml;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using Dorsara.Xml;
using System.Globalization;

namespace Dorsara.Gps
{
    public class AlmanacCollection : System.Collections.IEnumerable
    {

        /// <summary>
        /// Names both the DataSet and its single DataTable in ToDataSet.
        /// </summary>
        private const string VB_MODULE = "Almanacs";

        private const string XML_ROOT = "gpsalmanacs";
        private const string XML_ALMANAC = "gpsalmanac";


        /// <summary>
        /// Untyped list. Add and XmlLoad insert only Almanac references, so the casts in the
        /// indexer and the foreach loops hold, though Add also stores a null as given.
        /// </summary>
        private System.Collections.ArrayList mcAlmanacs;

        public void Add(Almanac almanac)
        {
            try
            {
                mcAlmanacs.Add(almanac);
                // Clearing the cache makes the next GetHashCode serialize the list again, now
                // including the new item.
                m_hashCode = -1;
            }
            catch (Exception ex)
            {
                throw new InvalidDataException(ex.Message, ex);
            }
        }

        public int Count
        {
            get
            {
                try
                {
                    return mcAlmanacs.Count;
                }
                catch (Exception ex)
                {
                    throw new InvalidDataException(ex.Message, ex);
                }
            }
        }

        public Almanac this[int index]
        {
            // An index outside 0 to Count - 1 throws ArgumentOutOfRangeException from the
            // ArrayList.
            get { return (Almanac)mcAlmanacs[index]; }
        }

        public System.Collections.IEnumerator GetEnumerator()
        {
            // The ArrayList enumerator throws InvalidOperationException on its next step if the
            // list is added to during enumeration.
            return mcAlmanacs.GetEnumerator();
        }

        public AlmanacCollection()
        {
            mcAlmanacs = new System.Collections.ArrayList();
        }

        #region "Xml types"

        public string ToXml()
        {
            return ToXml(string.Empty);
        }

        public string ToXml(string xsltFilename)
        {
            // Built as text, relying on each Almanac.ToXml returning a bare element; an empty list
            // gives <gpsalmanacs></gpsalmanacs>.
            StringBuilder ls = new StringBuilder();
            string lsReturn = string.Empty;

            try
            {
                ls.Append("<");
                ls.Append(XML_ROOT);
                ls.Append(">");
                foreach (Almanac l in mcAlmanacs)
                {
                    ls.Append(l.ToXml());
                }
                ls.Append("</");
                ls.Append(XML_ROOT);
                ls.Append(">");

                lsReturn = ls.ToString();

                // A null file name fails here with NullReferenceException, which the catch turns
                // into XmlException; an empty name skips the transform.
                if (xsltFilename.Length > 0)
                {
                    lsReturn = Dorsara.Xml.Transform.XsltTransform(lsReturn, xsltFilename);
                }
            }
            catch (NullReferenceException ex)
            {
                throw new XmlException(ex.Message, ex);
            }
            return lsReturn;
        }

        /// <summary>
        /// Appends to the current items without clearing them, so loading the same text twice
        /// leaves each almanac in the list twice.
        /// </summary>
        public void XmlLoad(string xml)
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;

            try
            {
                doc.LoadXml(xml);

                // The root element must be gpsalmanacs; an XML declaration or comment may come
                // before it.
                if (doc.DocumentElement.Name == XML_ROOT)
                {
                    // Only direct children are scanned. Any node whose name is not gpsalmanac,
                    // such as whitespace text or a comment, falls through the switch.
                    foreach (XmlNode q in doc.DocumentElement.ChildNodes)
                    {
                        try
                        {
                            switch (q.Name)
                            {
                                case XML_ALMANAC:
                                    Almanac l = new Almanac();
                                    // The child is re-parsed as its own document, so
                                    // Almanac.XmlLoad sees gpsalmanac as the root it expects.
                                    // Exceptions other than NullReferenceException, such as a
                                    // FormatException from a bad number, end the whole load and
                                    // keep the items added before it.
                                    l.XmlLoad(q.OuterXml);
                                    mcAlmanacs.Add(l);
                                    m_hashCode = -1;
                                    break;
                            }
                        }
                        catch (NullReferenceException)
                        {
                            // do nothing
                        }
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        #endregion

        #region "Data - dataset, datatable, datacolumn types"

        public DataSet ToDataSet()
        {
            DataSet ds = new DataSet(VB_MODULE);

            // set locale
            ds.Locale = CultureInfo.InvariantCulture;

            DataTable dt = new DataTable(VB_MODULE);

            // set locale
            dt.Locale = CultureInfo.InvariantCulture;

            // Column order differs from the property order. The row array below lists values in
            // this same order, so both lists must change together.
            dt.Columns.Add("Week Number", Type.GetType("System.Int16"));
            dt.Columns.Add("Reference Time", Type.GetType("System.Single"));
            dt.Columns.Add("Clock Correction af0", Type.GetType("System.Single"));
            dt.Columns.Add("Clock Correction af1", Type.GetType("System.Single"));
            dt.Columns.Add("Eccentricity", Type.GetType("System.Single"));
            dt.Columns.Add("SqrRoot SMAxis", Type.GetType("System.Single"));
            dt.Columns.Add("Mean Anomoly", Type.GetType("System.Single"));
            dt.Columns.Add("Perigee", Type.GetType("System.Single"));
            dt.Columns.Add("Right Ascension", Type.GetType("System.Single"));
            dt.Columns.Add("Right Ascension Rate", Type.GetType("System.Single"));
            dt.Columns.Add("Inclination", Type.GetType("System.Single"));
            dt.Columns.Add("Health", Type.GetType("System.Int16"));
            dt.Columns.Add("Satellite ID", Type.GetType("System.Int16"));

            foreach (Almanac l in mcAlmanacs)
            {
                dt.Rows.Add(new object[] { 
                        l.WeekNumber,
                        l.ReferenceTime,
                        l.ClockCorrectionAF0,
                        l.ClockCorrectionAF1,
                        l.Eccentricity,
                        l.SqrRootSemiMajorAxis,
                        l.MeanAnomaly,
                        l.Perigee,
                        l.RightAscension,
                        l.RightAscensionRate,
                        l.Inclination,
                        l.Health,
                        l.SatelliteId
                });
            }

            ds.Tables.Add(dt);

            return ds;
        }

        #endregion

        #region "Equals method"

        /// <summary>
        /// Order matters: items are compared index by index with Almanac.Equals, so the same
        /// almanacs in another order are not equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            try
            {
                AlmanacCollection l = null;

                if (obj == null || obj.GetType() != this.GetType())
                {
                    return false;
                }

                l = (AlmanacCollection)obj;

                int thisLen = this.mcAlmanacs.Count;
                int classLen = l.Count;

                if (thisLen != classLen)
                {
                    return false;
                }

                for (int i = 0; i < thisLen; i++)
                {
                    if (!(l[i].Equals(this.mcAlmanacs[i])))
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

        #endregion

        #region "Hash methods"

        /// <summary>
        /// A value of -1 marks "not yet computed"; Add and XmlLoad clear it.
        /// </summary>
        private int m_hashCode = -1;

        public override int GetHashCode()
        {
            if (m_hashCode <= 0)
            {
                // Hashes the full XML text, so the cost grows with the list. A string hash of zero
                // or below is not kept, and the list is then serialized again on every call.
                m_hashCode = ToXml().GetHashCode();
            }
            return m_hashCode;
        }

        #endregion

    }
}
