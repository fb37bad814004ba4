using System;
using System.Collections.Generic;
using System.Text;
using System.Collections;
using System.Xml;
using Dorsara.Xml;
using System.Data;
using System.Globalization;
using Dorsara.Diagnostics;
using Dorsara.Security;

namespace Dorsara.Gps
{
    /// <summary>
    /// Routes collection.
    /// </summary>
    public class RouteCollection : System.Collections.IEnumerable
    {
        private const string ERR_MSG_4000 = "Function not available in Evaluation Version.";
        private ArrayList mcRoutes;
        private const string XML_ROOT = "gpsroutes";
        private const string XML_ROUTE = "gpsroute";
        private int m_hashCode = -1;

        /// <summary>
        /// Initializes a new instance of the RouteCollection class.
        /// </summary>
        public RouteCollection()
        {
            // The list is untyped, so Add and the indexer cast to Route, and a null route can be
            // stored.
            mcRoutes = new ArrayList();
        }

        /// <summary>
        /// Adds a new element to the end of the RouteCollection.
        /// </summary>
        /// <param name="route">Route object.<p class="note">Use the Dorsara.Gps.Route class as a Route object.</p></param>
        public void Add(Route route)
        {
            try
            {
                mcRoutes.Add(route);
                m_hashCode = -1;
            }
            catch (Exception ex)
            {
                // Adding to an ArrayList only throws if the list is read-only or fixed size, and
                // this one is neither.
                throw new InvalidDataException(ex.Message, ex);
            }
        }

        /// <summary>
        /// Gets the number of elements actually contained in the RouteCollection.
        /// </summary>
        /// <value>The number of elements actually contained in the RouteCollection.

        /// </value>
        public int Count
        {
            get
            {
                try
                {
                    return mcRoutes.Count;
                }
                catch (Exception ex)
                {
                    throw new InvalidDataException(ex.Message, ex);
                }
            }
        }

        #region IEnumerable Members

        /// <summary>
        /// Returns an enumerator that can iterate through the RouteCollection instance.
        /// </summary>
        /// <returns>An IEnumerator for the entire RouteCollection instance.</returns>
        public IEnumerator GetEnumerator()
        {
            return mcRoutes.GetEnumerator();
        }
        #endregion

        /// <summary>
        /// Gets or sets the element at the specified index.
        /// </summary>
        /// <value>The element at the specified index.<p class="note">Use the Dorsara.Gps.Route class as a Route object.</p>

        /// </value>
        public Route this[int index]
        {
            get
            {
                // An index outside 0 to Count - 1 throws ArgumentOutOfRangeException.
                return ((Route)mcRoutes[index]);
            }

        }
        
        #region "Methods"

        #region "Public"

        /// <summary>
        /// Creates an XML string representation of the instance of the class.
        /// </summary>
        /// <returns>The XML string representation of the instance of the class</returns>
        public string ToXml()
        {
            return ToXml(string.Empty);
        }
            
        /// <summary>
        /// Creates an XML string representation of the instance of the class.
        /// </summary>
        /// <param name="xsltFilename">The filename to XSLT transform the output by.

        /// <p class="note">Use an empty string for no transform, otherwise the fully qualified XSLT file name.</p>
        /// </param>
        /// <returns>The XML string representation of the instance of the class</returns>
        public string ToXml(string xsltFilename)
        {
            // The root element is written as text around each route's XML, so the result is not
            // parsed or checked before any XSLT transform runs.
            StringBuilder sbXML = new StringBuilder("");
            string sXML = string.Empty;

            try
            {
                sbXML.Append("<");
                sbXML.Append(XML_ROOT);
                sbXML.Append(">");

                foreach (Route route in mcRoutes)
                {
                    sbXML.Append(route.ToXml());
                }
                sbXML.Append("</");
                sbXML.Append(XML_ROOT);
                sbXML.Append(">");
                sXML = sbXML.ToString();

                // See if transform required.
                if (xsltFilename.Length > 0)
                {
                    sXML = Transform.XsltTransform(sXML, xsltFilename);
                }
            }
            catch (NullReferenceException ex)
            {
                throw new XmlException(ex.Message, ex);
            }
            return sXML;
        }
        
        /// <summary>
        /// Loads an instance of the class with data from an XML string representation.
        /// </summary>
        /// <param name="xml">XML representation of the instance of the class.

        /// </param>
        public void XmlLoad(string xml)
        {
            XmlDocument objDoc = new XmlDocument();

            try
            {
                objDoc.LoadXml(xml);
                // Only children of the root element are read; a leading XML declaration or
                // comment is passed over.
                if (objDoc.DocumentElement.Name == XML_ROOT)
                {
                    foreach (XmlNode objXmlThisNode in objDoc.DocumentElement.ChildNodes)
                    {
                        try
                        {
                            switch (objXmlThisNode.Name)
                            {
                                //Dorsara 3.0.1.6 NULL when no XML_ROUTE node
                                case XML_ROUTE:
                                    {
                                        Route objRoute = new Route();
                                        objRoute.XmlLoad(objXmlThisNode.OuterXml);
                                        // Routes are appended to what the collection already
                                        // holds, so loading twice duplicates them.
                                        mcRoutes.Add(objRoute);
                                        m_hashCode = -1;
                                        break;
                                    }
                            }
                        }
                        catch (NullReferenceException)
                        { 
                            //Trapped exception. Just tells us file does not contain Routes.
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new XmlException(ex.Message, ex);
            }
        }

        #endregion
        #endregion

        /// <summary>
        /// Each byte becomes two uppercase hex digits, separated by spaces. Example: bytes 10 and
        /// 255 give "0A FF". Null gives an empty string.
        /// </summary>
        private static string ByteToHex(byte[] ByteData)
        {
            string BHex = "";
            string Hex = "";


            if (!(ByteData == null))
            {
                for (int I = 0; I <= ByteData.Length - 1; I++)
                {
                    BHex = ByteData[I].ToString("X");

                    if (BHex.Length < 2)
                    {
                        BHex = "0" + BHex;
                    }
                    Hex = Hex + " " + BHex;
                }
                return Hex.Trim();
            }
            else
            {
                return "";
            }
        }
        
        /// <summary>
        /// Converts Route collection to a System.Data.DataSet format.
        /// </summary>
        /// <returns>A System.Data.DataSet object.</returns>
        /// 
        public DataSet ToDataSet()
        {
            DataSet routeDataset = new DataSet("Routes");
            // The invariant culture here and on each table keeps sorting and formatting the same
            // on every machine.
            routeDataset.Locale = CultureInfo.InvariantCulture;

            DataTable routeDataTable = new DataTable("Routes");
            DataTable waypointDataTable = new DataTable("Waypoints");

            routeDataTable.Locale = CultureInfo.InvariantCulture;
            waypointDataTable.Locale = CultureInfo.InvariantCulture;

            routeDataTable.Columns.Add("Route ID", System.Type.GetType("System.Int32"));
            routeDataTable.Columns.Add("Number", System.Type.GetType("System.Int16"));
            routeDataTable.Columns.Add("Identifier", System.Type.GetType("System.String"));
            routeDataTable.Columns.Add("Comment", System.Type.GetType("System.String"));

            waypointDataTable.Columns.Add("Route ID", System.Type.GetType("System.Int32"));
            waypointDataTable.Columns.Add("Identifier", System.Type.GetType("System.String"));
            waypointDataTable.Columns.Add("Latitude", System.Type.GetType("System.Double"));
            waypointDataTable.Columns.Add("Longitude", System.Type.GetType("System.Double"));
            waypointDataTable.Columns.Add("Comment", System.Type.GetType("System.String"));
            waypointDataTable.Columns.Add("Symbol", System.Type.GetType("System.Int16"));
            waypointDataTable.Columns.Add("Colour", System.Type.GetType("System.Int32"));
            waypointDataTable.Columns.Add("Display", System.Type.GetType("System.Int16"));
            waypointDataTable.Columns.Add("Proximity Distance", System.Type.GetType("System.Single"));
            waypointDataTable.Columns.Add("Proximity Index", System.Type.GetType("System.Int16"));
            waypointDataTable.Columns.Add("Altitude", System.Type.GetType("System.Single"));
            waypointDataTable.Columns.Add("Depth", System.Type.GetType("System.Single"));
            waypointDataTable.Columns.Add("Class", System.Type.GetType("System.Int16"));
            waypointDataTable.Columns.Add("Sub Class", System.Type.GetType("System.String"));
            waypointDataTable.Columns.Add("Attributes", System.Type.GetType("System.Int16"));
            waypointDataTable.Columns.Add("Link", System.Type.GetType("System.String"));
            waypointDataTable.Columns.Add("State", System.Type.GetType("System.String"));
            waypointDataTable.Columns.Add("Country", System.Type.GetType("System.String"));
            waypointDataTable.Columns.Add("City", System.Type.GetType("System.String"));
            waypointDataTable.Columns.Add("Address", System.Type.GetType("System.String"));
            waypointDataTable.Columns.Add("Facility", System.Type.GetType("System.String"));
            waypointDataTable.Columns.Add("Cross Road", System.Type.GetType("System.String"));
            waypointDataTable.Columns.Add("Unused 1", System.Type.GetType("System.Int32"));
            waypointDataTable.Columns.Add("Unused 2", System.Type.GetType("System.Int32"));
            waypointDataTable.Columns.Add("Packet Type", System.Type.GetType("System.Int16"));
            waypointDataTable.Columns.Add("Time En Route", System.Type.GetType("System.Int32"));
            waypointDataTable.Columns.Add("Temperature", System.Type.GetType("System.Single"));
            waypointDataTable.Columns.Add("Category", System.Type.GetType("System.Int16"));
            waypointDataTable.Columns.Add("Time Stamp", System.Type.GetType("System.Int32"));
            waypointDataTable.Columns.Add("Route Link Identifier", System.Type.GetType("System.String"));
            waypointDataTable.Columns.Add("Route Link Class", System.Type.GetType("System.Int16"));
            waypointDataTable.Columns.Add("Route Link Sub Class", System.Type.GetType("System.String"));


            // Route IDs are numbered 1, 2, 3 in collection order and are rebuilt on every call, so
            // they only link rows within this one DataSet.
            int rowId = 0;
            foreach (Route r in this.mcRoutes)
            {
                rowId = rowId + 1;
                object[] row = new object[] { 
                        rowId,
                        r.Number,
                        r.Identifier,
                        r.Comment,
                    };
                routeDataTable.Rows.Add(row);
                foreach (Waypoint w in r.Waypoints)
                {
                    // The values must stay in the same order as the waypoint columns added above,
                    // because Rows.Add matches array items to columns by position.
                    row = new object[] { 
                        rowId,
                        w.Identifier,
                        w.Latitude,
                        w.Longitude,
                        w.Comment,
                        w.Symbol,
                        w.Colour,
                        w.Display,
                        w.ProximityDistance,
                        w.ProximityIndex,
                        w.Altitude,
                        w.Depth,
                        w.Class,
                        w.Subclass.ToString(),
                        w.Attributes,
                        w.Link,
                        w.State,
                        w.Country,
                        w.City,
                        w.Address,
                        w.Facility,
                        w.Crossroad,
                        w.Unused1,
                        w.Unused2,
                        w.PacketType,
                        w.TimeENRoute,
                        w.Temperature,
                        w.Category,
                        w.Timestamp,
                        w.RouteLinkIdentifier,
                        w.RouteLinkClass,
                        w.RouteLinkSubclass.ToString(),
                        };
                    waypointDataTable.Rows.Add(row);
                }
            }
            // Both tables must be in the DataSet before the relation is built, because the
            // relation looks up its columns through the DataSet's tables.
            routeDataset.Tables.Add(routeDataTable);
            routeDataset.Tables.Add(waypointDataTable);

            // Now add a relation between waypoint and route
            DataColumn parentColumn = null;
            DataColumn childColumn = null;

            parentColumn = routeDataset.Tables["Routes"].Columns["Route ID"];
            childColumn = routeDataset.Tables["Waypoints"].Columns["Route ID"];
            // The relation sets up a unique constraint on the parent Route ID, which holds because
            // IDs are numbered one after another.
            DataRelation relation = new DataRelation("Waypoints", parentColumn, childColumn);
            routeDataset.Relations.Add(relation);

            return routeDataset;

        }
        /// <summary>
        /// Routes are compared pairwise in order, so the same routes in a different order are not
        /// equal. A null argument gives false.
        /// </summary>
        public override bool Equals(object obj)
        {

            try
            {
                RouteCollection curRoutes = null;
                if (obj == null || obj.GetType() != this.GetType())
                {
                    return false;
                }

                curRoutes = (RouteCollection)obj;

                int iMax = this.mcRoutes.Count;
                int iCurMax = curRoutes.Count;

                if (iMax != iCurMax)
                {
                    return false;
                }

                for (int i = 0; i < iMax; i++)
                {
                    // The argument's route is compared with this one, so Route.Equals defines when
                    // two entries match, and Comment is not compared.
                    if (!curRoutes[i].Equals(mcRoutes[i]))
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
        /// Serves as a hash function for a particular type, suitable for use in hashing algorithms and data structures like a hash table.
        /// </summary>
        /// <returns>A hash code for the current System.Object.</returns>
        public override int GetHashCode()
        {
            if (m_hashCode <= 0)
            {
                // The hash comes from the full XML and is cached until routes are added. A cached
                // value of -1 or 0 means not yet computed.
                m_hashCode = this.ToXml().GetHashCode();
            }
            return m_hashCode;
        }

    }

}
