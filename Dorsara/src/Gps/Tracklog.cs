/*
 * Holds one GPS track log (colour, display flag, identifier, index and an ordered collection of
 * trackpoints) and converts it to and from a gpstracklog XML element. ToXml writes the four scalar
 * fields as child elements, then nests each trackpoint's own XML inside a gpstrackpoints element.
 * XmlLoad reads the same shape back and hands each gpstrackpoint element to Trackpoint.XmlLoad.
 * Equals compares all five parts, while GetHashCode uses only Identifier and Colour and caches the
 * result in m_hashCode, which the setters of those two properties reset.
 */
using Dorsara;
using Dorsara.Xml;

using System;
using System.Xml;
using System.Text;
using System.Globalization;
using System.Windows.Forms;

namespace Dorsara.Gps
{
    /// <summary>
    /// AddXMLNode and the ReadXMLNodeAs helpers used below are inherited from DataObjectBase and do
    /// the per-field XML writing and reading.
    /// </summary>
    public class Tracklog : DataObjectBase
    {
        #region Private Variables

        private short m_colour;
        private bool m_display = true;
        private string m_identifier = "";
        private short m_index;
        /// <summary>
        /// -1 marks the hash as not yet computed; GetHashCode treats any value of zero or below as
        /// unset.
        /// </summary>
        private int m_hashCode = -1;
        /// <summary>
        /// The constructor fills this with an empty collection, so serialising and loading can
        /// iterate it unless the setter later assigns null.
        /// </summary>
        private TrackpointCollection m_trackPoints;

        #endregion

        #region Const

        private const string XML_ROOT = "gpstracklog";
        private const string XML_TRACKPOINTS = "gpstrackpoints";
        private const string XML_DISPLAY = "display";
        private const string XML_COLOUR = "colour";
        private const string XML_IDENTIFIER = "identifier";
        private const string XML_INDEX = "index";
        private const string XML_TRACKPOINT = "gpstrackpoint";

        #endregion

        #region Properties

        public Int16 Colour
        {
            get
            {
                return m_colour;
            }
            set
            {
                m_colour = value;
                // Colour feeds GetHashCode, so the cached value is discarded.
                m_hashCode = -1;
            }
        }

        public Boolean Display
        {
            get
            {
                return m_display;
            }
            set
            {
                // Display is not part of the hash, so the cache is left alone.
                m_display = value;
            }
        }

        public Int16 Index
        {
            get
            {
                return m_index;
            }
            set
            {
                m_index = value;
            }
        }

        public string Identifier
        {
            get
            {
                return m_identifier;
            }
            set
            {
                m_identifier = value;
                // Identifier feeds GetHashCode, so the cached value is discarded.
                m_hashCode = -1;
            }
        }

        public TrackpointCollection Trackpoints
        {
            get
            {
                return m_trackPoints;
            }
            set
            {
                // Replacing the collection leaves the cached hash in place, since the hash ignores
                // trackpoints.
                m_trackPoints = value;
            }
        }

        #endregion

        #region Constructors

        public Tracklog()
        {
            Trackpoints = new TrackpointCollection();
        }

        #endregion

        #region Public Methods

        public string ToXml()
        {
            XmlDocument cTrackLogDocument = new XmlDocument();
            XmlElement nTrackLogNode = null;
            XmlElement nTracklogpointsNode = null;
            String strTracklogpoints = "";
            StringBuilder csTracklogpoints = new StringBuilder("");

            try
            {
                nTrackLogNode = cTrackLogDocument.CreateElement(XML_ROOT);
                cTrackLogDocument.AppendChild(nTrackLogNode);

                // Numbers and the boolean are written with the invariant culture so the text reads
                // back the same under any machine locale; Display becomes True or False.
                AddXMLNode(nTrackLogNode, XML_COLOUR, Colour.ToString(CultureInfo.InvariantCulture), false);
                AddXMLNode(nTrackLogNode, XML_DISPLAY, Display.ToString(CultureInfo.InvariantCulture), false);
                AddXMLNode(nTrackLogNode, XML_IDENTIFIER, Identifier, true);
                AddXMLNode(nTrackLogNode, XML_INDEX, Index.ToString(CultureInfo.InvariantCulture), true);

                // The gpstrackpoints element is created empty here and filled below.
                nTracklogpointsNode = AddXMLNode(nTrackLogNode, XML_TRACKPOINTS, "", false);

                foreach (Trackpoint trackPoint in Trackpoints)
                {
                    csTracklogpoints.Append(trackPoint.ToXml());
                }
                strTracklogpoints = csTracklogpoints.ToString();
                // Assigning InnerXml parses the concatenated trackpoint strings into child nodes,
                // so each Trackpoint.ToXml must return well-formed element text; with no
                // trackpoints the element stays empty.
                nTracklogpointsNode.InnerXml = strTracklogpoints;
                nTrackLogNode.AppendChild(nTracklogpointsNode);
            }
            catch (NullReferenceException exRef)
            {
                // A null reached during serialising surfaces as XmlException, with the original
                // kept as the inner exception.
                throw new XmlException(exRef.Message, exRef);
            }
            // The document has no XML declaration, so OuterXml is just the gpstracklog element,
            // which lets TracklogCollection concatenate several of them into one document.
            return cTrackLogDocument.OuterXml;
        }

        public void XmlLoad(string xml)
        {
            String strPrefix = "";
            XmlDocument nDocument = new XmlDocument();
            // With no resolver, external DTDs and entities are not fetched while parsing.
            nDocument.XmlResolver = null;
            try
            {
                nDocument.LoadXml(xml);
                // Input whose root element is not gpstracklog is ignored and leaves this object
                // unchanged.
                if (nDocument.DocumentElement.Name == Tracklog.XML_ROOT)
                {
                    // Each XPath is built as, for example, //gpstracklog/colour; with gpstracklog
                    // as the root this matches the root's own children.
                    strPrefix = "//" + Tracklog.XML_ROOT + "/";
                    // Fields are assigned one at a time, so a read that throws part way leaves the
                    // earlier fields already changed.
                    Colour = ReadXMLNodeAsShort(nDocument, strPrefix + XML_COLOUR);
                    Display = ReadXMLNodeAsBoolean(nDocument, strPrefix + XML_DISPLAY);
                    Identifier = ReadXMLNodeAsString(nDocument, strPrefix + XML_IDENTIFIER);
                    Index = ReadXMLNodeAsShort(nDocument, strPrefix + XML_INDEX);
                    try
                    {
                        // Points are appended to the existing collection rather than replacing it,
                        // so loading twice into one object doubles them. A missing gpstrackpoints
                        // element makes SelectSingleNode return null, and any
                        // NullReferenceException in this loop is swallowed below, keeping the
                        // points already added.
                        foreach (XmlNode xNode in nDocument.SelectSingleNode(strPrefix + XML_TRACKPOINTS).ChildNodes)
                        {
                            String strNodeName = xNode.Name;
                            // Only gpstrackpoint children are loaded; whitespace, comments and
                            // other elements fall through the switch.
                            switch (strNodeName)
                            {
                                case (XML_TRACKPOINT):
                                    Trackpoint nTrackPoint = new Trackpoint();
                                    nTrackPoint.XmlLoad(xNode.OuterXml);
                                    Trackpoints.Add(nTrackPoint);
                                    break;
                            }
                        }
                    }
                    catch (NullReferenceException) { }
                }
            }
            catch (Exception ex)
            {
                // Every failure, including malformed XML, leaves as XmlException with the cause as
                // the inner exception.
                throw new XmlException(ex.Message, ex);
            }
        }

        #endregion

        #region Object Methods

        public override bool Equals(Object obj)
        {
            try
            {
                // A null obj throws here and is caught below as false; an instance of a subclass
                // is never equal.
                if (obj.GetType() != GetType())
                    return false;

                Tracklog csTracklog = (Tracklog)obj;

                if (csTracklog.Colour != Colour)
                    return false;

                if (csTracklog.Display != Display)
                    return false;

                if (csTracklog.Identifier != Identifier)
                    return false;

                if (csTracklog.Index != Index)
                    return false;

                // This delegates to TrackpointCollection.Equals, which compares the count and then
                // each point in order.
                if (!Trackpoints.Equals(csTracklog.Trackpoints))
                    return false;
            }
            catch (NullReferenceException) { return false; }
            finally { }

            return true;
        }

        /// <summary>
        /// Equal tracklogs share Identifier and Colour and so get equal hashes. A computed value of
        /// zero or below is not kept, so it is recomputed on each call.
        /// </summary>
        public override int GetHashCode()
        {
            if (m_hashCode <= 0)
            {
                // The hash is computed once and then cached until Identifier or Colour is set.
                m_hashCode = Identifier.GetHashCode() ^ Colour.GetHashCode();
            }

            return m_hashCode;
        }

        #endregion
    }
}
