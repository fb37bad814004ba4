using System;
using System.Text;
using System.Xml;
using Dorsara.Xml;
using System.Globalization;

namespace Dorsara.Gps
{
    /// <summary>
    /// Route
    /// </summary>
    public class Route : DataObjectBase
    {
        /// <summary>
        /// A cached hash of -1 or 0 means not yet computed.
        /// </summary>
        private int m_hashCode = -1;
        private const string XML_ROOT = "gpsroute";
        private const string XML_NUMBER = "number";
        private const string XML_IDENTIFIER = "identifier";
        private const string XML_COMMENT = "comment";
        private const string XML_WAYPOINTS = "gpswaypoints";
        private const string XML_WAYPOINT = "gpswaypoint";

        /// <summary>
        /// Gets or sets the route number.
        /// </summary>
        /// <value>The route number.

        /// </value>
        public short Number
        {
            get
            {
                return m_number;
            }
            set
            {
                m_number = value;
                m_hashCode = -1;
            }
        }

        /// <summary>
        /// Gets or sets the route identifier.
        /// </summary>
        /// <value>The route identifier.

        /// </value>
        public string Identifier
        {
            get
            {
                return m_identifier;
            }
            set
            {
                m_identifier = value;
                m_hashCode = -1;
            }
        }

        /// <summary>
        /// Gets or sets the route comment.
        /// </summary>
        /// <value>The route comment.

        /// </value>
        public string Comment
        {
            get
            {
                return m_comment;
            }
            set
            {
                m_comment = value;
            }
        }

        /// <summary>
        /// Gets or sets the route waypoints.
        /// </summary>
        /// <value>The route waypoints.

        /// </value>
        public WaypointCollection Waypoints
        {
            get
            {
                return m_waypoints;
            }
            set
            {
                m_waypoints = value;
            }
        }
        
        #region "Variables"

        private short m_number = 0;
        private string m_identifier = "";
        private string m_comment = "";
        private WaypointCollection m_waypoints;

        #endregion

        #region "Methods"

        #region "Public"

        /// <summary>
        /// Constructor.
        /// </summary>
        public Route()
        {
            // The constructor always creates an empty collection, so Waypoints is never null until
            // a caller assigns null.
            Waypoints = new WaypointCollection();
        }

        /// <summary>
        /// Creates an XML string representation of the instance of the class.
        /// </summary>
        /// <returns>The XML string representation of the instance of the class</returns>
        public string ToXml()
        {
            XmlDocument objDoc = new XmlDocument();
            XmlElement objXmlRoot = null;
            XmlElement objXmlWaypoints = null;
            StringBuilder sbXML = new StringBuilder(""); 

            try
            {
                objXmlRoot = objDoc.CreateElement(XML_ROOT);
                objDoc.AppendChild(objXmlRoot);

                AddXMLNode(objXmlRoot, XML_NUMBER, Number.ToString(CultureInfo.InvariantCulture), false);
                // Identifier and comment are added with the flag set to true, unlike the number.
                AddXMLNode(objXmlRoot, XML_IDENTIFIER, Identifier, true);
                AddXMLNode(objXmlRoot, XML_COMMENT, Comment, true);

                objXmlWaypoints = AddXMLNode(objXmlRoot, XML_WAYPOINTS, "", false);

                foreach (Waypoint objWaypoint in Waypoints)
                {
                    sbXML.Append(objWaypoint.ToXml());
                }

                // The waypoint XML strings are joined and parsed as inner XML, so each one must be
                // a well formed element.
                objXmlWaypoints.InnerXml = sbXML.ToString();
                objXmlRoot.AppendChild(objXmlWaypoints);

            }
            catch (NullReferenceException ex)
            {
                throw new XmlException(ex.Message, ex);
            }
            return objDoc.OuterXml;

        }

        /// <summary>
        /// Loads an instance of the class with data from an XML string representation.
        /// </summary>
        /// <param name="xml">XML representation of the class instance.

        /// </param>
        public void XmlLoad(string xml)
        {
            String xPath = "";

            XmlDocument objDoc = new XmlDocument();

            try
            {
                objDoc.LoadXml(xml);
                // Only a document whose root element is the route root is read. Anything else
                // loads nothing and does not throw.
                if (objDoc.DocumentElement.Name == XML_ROOT)
                {
                    xPath = "//" + XML_ROOT + "/";
                    Number = ReadXMLNodeAsShort(objDoc, xPath + XML_NUMBER);
                    Identifier = ReadXMLNodeAsString(objDoc, xPath + XML_IDENTIFIER);
                    Comment = ReadXMLNodeAsString(objDoc, xPath + XML_COMMENT);

                    try
                    {
                        // A missing waypoints element makes SelectSingleNode return null, and the
                        // NullReferenceException caught below means the route has no waypoints.
                        foreach (XmlNode objNode in objDoc.SelectSingleNode(xPath + XML_WAYPOINTS).ChildNodes)
                        {
                            switch (objNode.Name)
                            {
                                case XML_WAYPOINT:
                                    {
                                        Waypoint objWaypoint = new Waypoint();
                                        objWaypoint.XmlLoad(objNode.OuterXml);
                                        // Loaded waypoints are appended to the existing list, so
                                        // loading twice into the same route doubles them.
                                        Waypoints.Add(objWaypoint);
                                        break;
                                    }
                            }
                        }

                    }
                    catch (NullReferenceException)
                    {
                        // Trapped exception just tells us the file does not contain waypoints.
                    }
                }
            }
            catch (Exception ex)
            {
                // Malformed XML and parse failures from any field reach the caller as
                // XmlException.
                throw new XmlException(ex.Message, ex);
            }
        }
        /// <summary>
        /// Determines whether the specified object is equal to the current object.
        /// </summary>
        /// <param name="obj">The object to compare with the current object. </param>
        /// <returns>true if the specified object is equal to the current object; otherwise, false.</returns>
       
        public override bool Equals(object obj)
        {

            try
            {
                if (obj == null || obj.GetType() != this.GetType())
                {
                    return false;
                }

                Route curRoute = (Route)obj;

                // Comment does not take part in equality, nor in the hash.
                if (curRoute.Identifier.ToString(CultureInfo.InvariantCulture) != this.Identifier.ToString(CultureInfo.InvariantCulture))
                {
                    return false;
                }
                if (curRoute.Number != this.Number)
                {
                    return false;
                }

                if (!this.Waypoints.Equals(curRoute.Waypoints, true))
                {
                    return false;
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
        /// Serves as a hash function for a particular type, suitable for use in hashing algorithms and data structures like a hash table.
        /// </summary>
        /// <returns>A hash code for the current System.Object.</returns>
        public override int GetHashCode()
        {
            if (m_hashCode <= 0)
            {
                // The hash uses Identifier and Number, which Equals compares; Identifier starts as
                // an empty string, so a null assigned to it makes this throw.
                m_hashCode = this.Identifier.GetHashCode() ^ this.Number.GetHashCode();
            }
            return m_hashCode;
        }

        #endregion
        #endregion
    }
}
