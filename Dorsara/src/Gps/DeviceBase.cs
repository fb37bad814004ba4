#region Import Directives

using System;
using System.IO;
using System.Text;
using System.Xml.Xsl;
using Microsoft.VisualBasic;
using Dorsara.Gis;
using Dorsara.Gis.Coordinates;
using Dorsara.Gis.Ellipsoids;
using Dorsara.Gis.Projections;
using Dorsara.Gis.Shape;
using Dorsara.Security;
using Attribute = Dorsara.Gis.Shape.Attribute;
using Point = Dorsara.Gis.Shape.Point;

#endregion

namespace Dorsara.Gps {

    #region Class Directives

    /// <summary>
    ///   A Gps product.
    /// </summary>
    public abstract class DeviceBase {

        #region Messages

        /// <summary>
        /// Fixed lengths and identifiers used by the product; only EMBEDDED_KML_XSLT_FILE and the
        /// ERR_MSG/MSG_ texts are read in this file.
        /// </summary>
        private const double TRIAL_EXPIRY_DAYS = 30;

        private const string PRODUCT_NAME = "GPS Library .Net";

        private const string PRODUCT_VERSION = "3.2";

        private const string EMBEDDED_KML_XSLT_FILE = "Gps.kml.xslt";

        // Warning Messages (3001 to 4999)
        private const string ERR_MSG_3010 = "The argument must be greater than zero.";

        private const string ERR_MSG_3011 = "The argument length must be greater than zero.";

        private const string ERR_MSG_3012 = "The file name must be between one and eight characters in length.";

        private const string ERR_MSG_3013 = "The folder name must be specified.";

        private const string ERR_MSG_3014 = "The argument is of range.";

        // Misc Messages (9001 to 9999)
        private const string ERR_MSG_LIC_NONEXISTENT = "The licence for this product is invalid or missing.";

        private const string ERR_MSG_LIC_EXPIRED = "The licence for this product has expired.";

        private const string MSG_PROPERTY_NOT_SUPPORTED = "The Property is not supported in by this device.";

        private const string MSG_METHOD_NOT_SUPPORTED = "The Method is not supported in by this device.";

        private const string MSG_METHOD_NOT_SUPPORTED_IN_PE = "The Method is not supported by this version of the product.";

        // HTTP Send Constants
        private const string HTTPSEND_WEBMETHOD = "PostGPSData";

        private const string HTTPSEND_PARAMETER_DATA = "strXMLData";

        private const string HTTPSEND_PARAMETER_DEVICEID = "strDeviceID";

        private const string HTTPSEND_NAMESPACE = "http://gpslib.example/namespace/gps";

        #endregion

        #region Constants

        /// <summary>
        /// Pi to 13 decimal places, used by DegreesToRadians and RadiansToDegrees; results differ
        /// from Math.PI in the last digits.
        /// </summary>
        private const double PI = 3.1415926535898;

        #endregion

        // Event declaration

        /// <summary>
        ///   An event for a download progress.
        /// </summary>
        public virtual event EventHandler<ProgressEventArgs> Progress;

        // The product's licence info 
        private LicenceStatus m_licenceStatus = LicenceStatus.licenceValid;

        /// <summary>
        /// Constructor
        /// </summary>
        public DeviceBase() {
            // Create the product's licence
            m_licenceStatus = LicenceStatus.licenceValid;
        }

        /// <summary>
        /// Returns a collection of waypoints from a receiver.
        /// </summary>
        /// <returns></returns>
        public virtual WaypointCollection GetWaypoints() {
            // Each receiver-specific operation throws NotSupportedException here, so a subclass
            // exposes only the transfers its device can do.
            throw new NotSupportedException(MSG_METHOD_NOT_SUPPORTED);
        }

        /// <summary>
        /// Returns a collection routes from a receiver.
        /// </summary>
        /// <returns></returns>
        public virtual RouteCollection GetRoutes() {
            throw new NotSupportedException(MSG_METHOD_NOT_SUPPORTED);
        }

        /// <summary>
        /// Returns a collection of trackpoints from a receiver.
        /// </summary>
        /// <returns></returns>
        public virtual TracklogCollection GetTracklogs() {
            throw new NotSupportedException(MSG_METHOD_NOT_SUPPORTED);
        }

        /// <summary>
        /// Gets the tracklogs from the receiver.
        /// </summary>
        /// <param name="splitTracklog"></param>
        /// <returns></returns>
        public virtual TracklogCollection GetTracklogs(bool splitTracklog) {
            // The split flag is ignored at this level and every tracklog comes back unsplit.
            return GetTracklogs();
        }

        /// <summary>
        /// Returns information about the connected device.
        /// </summary>
        /// <returns>Returns a ProductInfo object</returns>
        public virtual ProductInfo GetProductInfo() {
            throw new NotSupportedException(MSG_METHOD_NOT_SUPPORTED);
        }

        /// <summary>
        /// Returns an almanac from a receiver.
        /// </summary>
        /// <returns></returns>
        public virtual AlmanacCollection GetAlmanacs() {
            throw new NotSupportedException(MSG_PROPERTY_NOT_SUPPORTED);
        }

        /// <summary>
        /// Used to specify the serial communications port to use with the DeviceBase class. The port specified must correspond to the physical serial port that the receiver is connected to.
        /// </summary>
        [Obsolete("Property depreciated. Use the OpenPort() and ClosePort() methods to set a communication port.")]
        public virtual Port CommunicationsPort {
            get {
                throw new NotSupportedException(MSG_PROPERTY_NOT_SUPPORTED);
            }
            set {
                throw new NotSupportedException(MSG_PROPERTY_NOT_SUPPORTED);
            }
        }

        // Serial port and receiver methods


        /// <summary>
        /// Opens up a serial communications port at the specified speed to communicate with the receiver.
        /// </summary>
        public virtual void OpenPort(int port) {
            throw new NotSupportedException(MSG_METHOD_NOT_SUPPORTED);
        }

        /// <summary>
        /// Opens up a serial communications port at the specified speed to communicate with the receiver.
        /// </summary>
        public virtual void OpenPort(int port, int speed) {
            throw new NotSupportedException(MSG_METHOD_NOT_SUPPORTED);
        }

        /// <summary>
        ///   Opens up a serial communications port at the specified speed to communicate with the receiver.
        /// </summary>
        public virtual void OpenPort() {
            throw new NotSupportedException(MSG_METHOD_NOT_SUPPORTED);
        }

        /// <summary>
        /// Closes up the port opened up by the OpenPort() method. 
        /// </summary>
        public virtual void ClosePort() {
            throw new NotSupportedException(MSG_METHOD_NOT_SUPPORTED);
        }


        /// <summary>
        /// Used to specify the baud rate used to communicate with the receiver. This value must match the value used by the receiver.
        /// </summary>
        [Obsolete("Property depreciated. Use the OpenPort() and ClosePort() methods to set a communication port.")]
        public virtual BaudRate BaudRate {
            get {
                throw new NotSupportedException(MSG_PROPERTY_NOT_SUPPORTED);
            }

            set {
                throw new NotSupportedException(MSG_PROPERTY_NOT_SUPPORTED);
            }
        }

        // Send waypoint, track log, route data to a device.

        /// <summary>
        /// Sends a waypoint to the connected device.
        /// </summary>
        public virtual bool SetWaypoint(Waypoint waypoint) {
            throw new NotSupportedException(MSG_PROPERTY_NOT_SUPPORTED);
        }

        /// <summary>
        /// Sends a collection of waypoints to the connected device.
        /// </summary>
        public virtual bool SetWaypoints(WaypointCollection waypoints) {
            throw new NotSupportedException(MSG_PROPERTY_NOT_SUPPORTED);
        }

        /// <summary>
        /// Sends a route to the connected device.
        /// </summary>
        public virtual bool SetRoute(Route route) {
            throw new NotSupportedException(MSG_PROPERTY_NOT_SUPPORTED);
        }

        /// <summary>
        /// Sends a collection of routes to the connected device.
        /// </summary>
        public virtual bool SetRoutes(RouteCollection routes) {
            throw new NotSupportedException(MSG_PROPERTY_NOT_SUPPORTED);
        }

        /// <summary>
        /// Sends a tracklog to the connected device.
        /// </summary>
        public virtual bool SetTrackLog(Tracklog tracklog) {
            throw new NotSupportedException(MSG_PROPERTY_NOT_SUPPORTED);
        }

        /// <summary>
        /// Sends a tracklog to the connected device.
        /// </summary>
        public virtual bool SetTrackLog(Tracklog tracklog, bool splitTracklog) {
            throw new NotSupportedException(MSG_PROPERTY_NOT_SUPPORTED);
        }

        /// <summary>
        /// Saves a collection of routes to a ESRI Shape file. The projection parameter allows you to save the shape file as UTM or Geographic.
        /// </summary>
        /// <param name="routes">The routes to save to the shape file.</param> 
        /// <param name="folder">The folder to save the shapefile in.</param>
        /// <param name="fileName">The required filename.</param>
        /// <param name="projection">The projection format to use.</param>
        [Obsolete("This method is obsolete please use the following method instead: " + "public void SaveToShape(RouteCollection routes, string folder, string fileName, Dorsara.Gis.Shape.Projection projection)")]
        public void SaveToShape(RouteCollection routes, string folder, string fileName, Dorsara.Gis.Projection projection) {
            // Maps the legacy Gis projection enum to the Shape one; any value other than Utm is
            // written as Geographic.
            try {
                if (projection == Dorsara.Gis.Projection.Utm) {
                    SaveToShape(routes, folder, fileName, Dorsara.Gis.Shape.Projection.Utm);
                }
                else {
                    SaveToShape(routes, folder, fileName, Dorsara.Gis.Shape.Projection.Geographic);
                }
            }
            catch (Exception) {
                throw;
            }
        }

        /// <summary>
        /// Saves a collection of routes to an Esri Shape file. The projection parameter allows you to save the shape file as UTM or Geographic.
        /// </summary> 
        /// <param name="routes">The routes to save to the shape file.</param> 
        /// <param name="folder">The folder to save the shapefile in.</param>
        /// <param name="fileName">The required filename.</param>
        /// <param name="projection">The projection format to use.</param>
        public void SaveToShape(RouteCollection routes, string folder, string fileName, Dorsara.Gis.Shape.Projection projection) {
            try {
                if (projection == Dorsara.Gis.Shape.Projection.Utm) {
                    // Each point is projected with a UtmProjection built from its own latitude and
                    // longitude. Points far apart can therefore fall in different UTM zones within
                    // one file.
                    foreach (Route route in routes) {
                        foreach (Waypoint waypoint in route.Waypoints) {

                            LatitudeLongitudeCoordinates latLong = new LatitudeLongitudeCoordinates(waypoint.Latitude, waypoint.Longitude);
                            EastingNorthingCoordinates eastNorth = Dorsara.Gis.Convert.ToEastingNorthing(new Wgs84Ellipsoid(), new UtmProjection(waypoint.Latitude, waypoint.Longitude), latLong);

                            // Store the projected easting/northing on the waypoint
                            waypoint.X = eastNorth.Easting;
                            // The route's own waypoints are changed in place, so the caller's
                            // collection keeps the easting/northing and the Transformed flag after
                            // this call.
                            waypoint.Y = eastNorth.Northing;

                            // Mark the waypoint as transformed
                            waypoint.Transformed = true;
                        }
                    }
                }

                // The private writer reads Transformed on each point to choose between X/Y and
                // longitude/latitude, so the projection must be applied before this call.
                SaveToShape(routes, folder, fileName);
            }
            catch (Exception ex) {
                throw ex;
            }
        }

        /// <summary>
        /// Saves a collection of routes to an Esri Shape file.
        /// </summary>
        /// <param name="routes">The routes to save to the shape file.</param> 
        /// <param name="folder">The folder to save the shapefile in.</param>
        /// <param name="fileName">The required filename.</param>
        private void SaveToShape(RouteCollection routes, string folder, string fileName) {
            try {
                // The base name must be 1 to 8 characters, e.g. "ROUTES01"; a null name throws
                // NullReferenceException before this check can report it.
                if (fileName.Length < 1 || fileName.Length > 8) {
                    throw new InvalidFileName(ERR_MSG_3012);
                }

                if (folder.Length == 0) {
                    throw new InvalidFileName(ERR_MSG_3013);
                }

                // Create the shape file object
                ShapeFile objShp = new ShapeFile();
                // Each route becomes one polyline record holding its number, identifier and
                // comment. Text attributes pass through CharacterSetTrimForShape, so lowercase and
                // punctuation are dropped.
                foreach (Route route in routes) {
                    PolyLine routeLineString = new PolyLine();

                    // Create the attributes for the line string
                    Attributes routeAttributes = new Attributes();

                    // Add the attributes to the linestring.
                    routeAttributes.Append(new Attribute("NMBR", (int)route.Number));
                    routeAttributes.Append(new Attribute("IDENTIFIER", CharacterSetTrimForShape(route.Identifier)));
                    routeAttributes.Append(new Attribute("COMMENT", CharacterSetTrimForShape(route.Comment)));

                    foreach (Waypoint waypoint in route.Waypoints) {
                        Point point = new Point();

                        // Use the x & y values if the waypoint is transformed
                        if (waypoint.Transformed) {
                            // Projected coordinates are written as X = easting, Y = northing.
                            point.ValueX = waypoint.X;
                            point.ValueY = waypoint.Y;
                        }
                        else {
                            // Otherwise use the long, lat values.
                            point.ValueX = waypoint.Longitude;
                            // Unprojected points follow the shapefile X/Y convention: X =
                            // longitude, Y = latitude.
                            point.ValueY = waypoint.Latitude;
                        }

                        // Add the points to the linestring
                        routeLineString.AddPoint(point, false);
                    }

                    // Add the shape to the shapefile object 
                    objShp.AppendShape(routeLineString, routeAttributes);
                }

                // Save the shape file 
                objShp.Save(folder, fileName);
            }
            catch (Exception ex) {
                throw ex;
            }
        }

        /// <summary>
        /// Saves a collection of tracklogs to an Esri shape file.
        /// </summary>
        /// <param name="tracklogs">The tracklog collection to export.</param>
        /// <param name="folder">The folder to save the shapefile in.</param>
        /// <param name="fileName">The filename to use.</param>
        private void SaveToShape(TracklogCollection tracklogs, string folder, string fileName) {
            try {
                if (fileName.Length < 1 || fileName.Length > 8) {
                    throw new InvalidFileName(ERR_MSG_3012);
                }

                if (folder.Length == 0) {
                    throw new InvalidFileName(ERR_MSG_3013);
                }

                // Create the shape file object
                ShapeFile objShp = new ShapeFile();
                // One polyline per tracklog; an empty collection still produces a shapefile with
                // no records.
                foreach (Tracklog tracklog in tracklogs) {

                    PolyLine tracklogLineString = new PolyLine();

                    // Create the attributes for the line string
                    Attributes tracklogAttributes = new Attributes();

                    // Add the attributes to the linestring.
                    if (!(tracklog.Identifier == null)) {
                        // A null identifier is written as an empty attribute, which keeps the
                        // attribute set identical across records.
                        tracklogAttributes.Append(new Attribute("IDENTIFIER", CharacterSetTrimForShape(tracklog.Identifier)));
                    }
                    else {
                        tracklogAttributes.Append(new Attribute("IDENTIFIER", ""));
                    }

                    // The invariant culture keeps the DISPLAY text independent of the machine's
                    // locale.
                    tracklogAttributes
                        .Append(
                            new Attribute("DISPLAY", tracklog.Display.ToString(
                                System.Globalization.CultureInfo.InvariantCulture)));
                    tracklogAttributes.Append(new Attribute("COLOUR", (int)tracklog.Colour));

                    foreach (Trackpoint trackpoint in tracklog.Trackpoints) {
                        Point point = new Point();

                        // Use the x & y values if the trackpoint is transformed
                        if (trackpoint.Transformed) {
                            point.ValueX = trackpoint.X;
                            point.ValueY = trackpoint.Y;
                        }
                        else {
                            // Otherwise use the long, lat values.
                            point.ValueX = trackpoint.Longitude;
                            point.ValueY = trackpoint.Latitude;
                        }

                        // Add the points to the linestring
                        tracklogLineString.AddPoint(point, false);
                    }

                    // Add the shape to the shapefile object 
                    objShp.AppendShape(tracklogLineString, tracklogAttributes);
                }

                // Save the shape file 
                objShp.Save(folder, fileName);
            }
            catch (Exception ex) {
                throw ex;
            }
        }

        /// <summary>
        /// Saves a collection of tracklogs to an Esri Shape file. The projection parameter allows you to save the shape file as UTM or Geographic.
        /// </summary>
        /// <param name="tracklogs">The tracklog collection to export.</param>
        /// <param name="folder">The folder to save the shapefile in.</param>
        /// <param name="fileName">The filename to use.</param>
        /// <param name="projection">The projection format to use.</param>
        [Obsolete(
            "This method is obsolete please use the following method instead: <code>public void SaveToShape(TracklogCollection tracklogs, string folder, string fileName, Dorsara.Gis.Shape.Projection projection)")]
        public void SaveToShape(TracklogCollection tracklogs, string folder, string fileName, Dorsara.Gis.Projection projection) {
            try {
                if (projection == Dorsara.Gis.Projection.Utm) {
                    SaveToShape(tracklogs, folder, fileName, Dorsara.Gis.Shape.Projection.Utm);
                }
                else {
                    SaveToShape(tracklogs, folder, fileName, Dorsara.Gis.Shape.Projection.Geographic);
                }
            }
            catch (Exception) {
                throw;
            }
        }

        /// <summary>
        /// Saves a collection of tracklogs to an Esri Shape file.
        /// </summary>
        /// <param name="tracklogs">The tracklog collection to export.</param>
        /// <param name="folder">The folder to save the shapefile in.</param>
        /// <param name="fileName">The filename to use.</param>
        /// <param name="projection">The projection format to use.</param>
        public void SaveToShape(TracklogCollection tracklogs, string folder, string fileName, Dorsara.Gis.Shape.Projection projection) {
            try {
                if (projection == Dorsara.Gis.Shape.Projection.Utm) {
                    foreach (Tracklog tracklog in tracklogs) {
                        foreach (Trackpoint trackpoint in tracklog.Trackpoints) {

                            // Transform the trackpoint
                            LatitudeLongitudeCoordinates latLong = new LatitudeLongitudeCoordinates(trackpoint.Latitude,
                                trackpoint.Longitude);
                            // As for waypoints, the zone comes from each trackpoint's own
                            // position, and the trackpoint is updated in place.
                            EastingNorthingCoordinates eastNorth =
                                Dorsara.Gis.Convert.ToEastingNorthing(new Wgs84Ellipsoid(),
                                    new UtmProjection(trackpoint.Latitude, trackpoint.Longitude), latLong);

                            // Store the projected easting/northing on the trackpoint
                            trackpoint.X = eastNorth.Easting;
                            trackpoint.Y = eastNorth.Northing;

                            // Mark the trackpoint as transformed
                            trackpoint.Transformed = true;
                        }
                    }
                }

                // Relies on Transformed being set by the loop above when UTM was requested.
                SaveToShape(tracklogs, folder, fileName);
            }
            catch (Exception ex) {
                throw ex;
            }
        }

        /// <summary>
        /// Saves a collection of waypoints to an Esri Shape file.
        /// </summary>
        /// <param name="waypoints">The waypoint collection to export.</param>
        /// <param name="folder">The folder to save the shapefile in.</param>
        /// <param name="fileName">The filename to use.</param>
        /// <param name="projection">The projection format to use.</param>
        [Obsolete("This method is obsolete please use the following method instead: <code>public void SaveToShape(WaypointCollection waypoints, string folder, string fileName, Dorsara.Gis.Shape.Projection projection)")]
        public void SaveToShape(WaypointCollection waypoints, string folder, string fileName, Dorsara.Gis.Projection projection) {
            try {
                if (projection == Dorsara.Gis.Projection.Utm) {
                    SaveToShape(waypoints, folder, fileName, Dorsara.Gis.Shape.Projection.Utm);
                }
                else {
                    SaveToShape(waypoints, folder, fileName, Dorsara.Gis.Shape.Projection.Geographic);
                }
            }
            catch (Exception) {
                throw;
            }
        }

        /// <summary>
        /// Saves a collection of waypoints to an Esri Shape file.
        /// </summary>
        /// <param name="waypoints">The waypoint collection to export.</param>
        /// <param name="folder">The folder to save the shapefile in.</param>
        /// <param name="fileName">The filename to use.</param>
        /// <param name="projection">The projection format to use.</param>
        public void SaveToShape(WaypointCollection waypoints, string folder, string fileName, Dorsara.Gis.Shape.Projection projection) {
            try {
                if (projection == Dorsara.Gis.Shape.Projection.Utm) {
                    foreach (Waypoint waypoint in waypoints) {

                        // Transform the waypoint
                        LatitudeLongitudeCoordinates latLong = new LatitudeLongitudeCoordinates(waypoint.Latitude, waypoint.Longitude);
                        // Waypoint X/Y and Transformed are overwritten on the caller's objects.
                        EastingNorthingCoordinates eastNorth = Dorsara.Gis.Convert.ToEastingNorthing(new Wgs84Ellipsoid(), new UtmProjection(waypoint.Latitude, waypoint.Longitude), latLong);

                        // Store the projected easting/northing on the waypoint
                        waypoint.X = eastNorth.Easting;
                        waypoint.Y = eastNorth.Northing;

                        // Mark the waypoint as transformed
                        waypoint.Transformed = true;
                    }
                }

                SaveToShape(waypoints, folder, fileName);
            }
            catch (Exception) {
                throw;
            }
        }

        /// <summary>
        /// Saves a collection of waypoints to an Esri Shape file.
        /// </summary>
        /// <param name="waypoints">The waypoint collection to export.</param>
        /// <param name="folder">The folder to save the shapefile in.</param>
        /// <param name="fileName">The filename to use.</param>
        private void SaveToShape(WaypointCollection waypoints, string folder, string fileName) {
            try {
                if (fileName.Length < 1 || fileName.Length > 8) {
                    throw new InvalidFileName(ERR_MSG_3012);
                }

                if (folder.Length == 0) {
                    throw new InvalidFileName(ERR_MSG_3013);
                }

                // Create the shape file object
                ShapeFile objShp = new ShapeFile();
                // Each waypoint becomes a point record. Its attributes are appended in a fixed
                // sequence, and every record must carry the same set.
                foreach (Waypoint waypoint in waypoints) {
                    // Create the attributes for the point
                    Attributes waypointAttributes = new Attributes();

                    // Add the attributes to the point record.
                    waypointAttributes.Append(new Attribute("NMBR", CharacterSetTrimForShape(waypoint.Identifier)));

                    // Add the x, y attributes.
                    if (waypoint.Transformed) {
                        // Y/X hold northing/easting for projected waypoints and latitude/longitude
                        // otherwise, matching the point geometry below.
                        waypointAttributes.Append(new Attribute("Y", waypoint.Y));
                        waypointAttributes.Append(new Attribute("X", waypoint.X));
                    }
                    else {
                        waypointAttributes.Append(new Attribute("Y", waypoint.Latitude));
                        waypointAttributes.Append(new Attribute("X", waypoint.Longitude));
                    }

                    waypointAttributes.Append(new Attribute("COMMENT", CharacterSetTrimForShape(waypoint.Comment)));
                    waypointAttributes.Append(new Attribute("SYMBOL", (int)waypoint.Symbol));
                    waypointAttributes.Append(new Attribute("ICON", CharacterSetTrimForShape(waypoint.Icon)));
                    waypointAttributes.Append(new Attribute("COLOUR", waypoint.Colour));
                    waypointAttributes.Append(new Attribute("DISPLAY", (int)waypoint.Display));
                    waypointAttributes.Append(new Attribute("PROX_DIST", waypoint.ProximityDistance));
                    waypointAttributes.Append(new Attribute("PROX_INDEX", (int)waypoint.ProximityIndex));
                    waypointAttributes.Append(new Attribute("ALTITUDE", waypoint.Altitude));
                    waypointAttributes.Append(new Attribute("DEPTH", waypoint.Depth));
                    waypointAttributes.Append(new Attribute("CLASS", (int)waypoint.Class));
                    waypointAttributes.Append(new Attribute("ATTRIBUTES", (int)waypoint.Attributes));
                    waypointAttributes.Append(new Attribute("LINK", CharacterSetTrimForShape(waypoint.Link)));
                    waypointAttributes.Append(new Attribute("STATE", CharacterSetTrimForShape(waypoint.State)));
                    waypointAttributes.Append(new Attribute("COUNTRY", CharacterSetTrimForShape(waypoint.Country)));
                    waypointAttributes.Append(new Attribute("CITY", CharacterSetTrimForShape(waypoint.City)));
                    waypointAttributes.Append(new Attribute("ADDRESS", CharacterSetTrimForShape(waypoint.Address)));
                    waypointAttributes.Append(new Attribute("FACILITY", CharacterSetTrimForShape(waypoint.Facility)));
                    waypointAttributes.Append(new Attribute("ROAD", CharacterSetTrimForShape(waypoint.Crossroad)));
                    waypointAttributes.Append(new Attribute("PKT_TYPE", (int)waypoint.PacketType));
                    waypointAttributes.Append(new Attribute("TIME_ENRTE", waypoint.TimeENRoute));

                    Point point = new Point();

                    // Use the x & y values if the waypoint is transformed
                    if (waypoint.Transformed) {
                        point.ValueX = waypoint.X;
                        point.ValueY = waypoint.Y;
                    }
                    else {
                        // Otherwise use the long, lat values.
                        point.ValueX = waypoint.Longitude;
                        point.ValueY = waypoint.Latitude;
                    }

                    // Add the waypoint to the shape file
                    objShp.AppendShape(point, waypointAttributes);
                }

                // Save the shape file 
                objShp.Save(folder, fileName);
            }
            catch (Exception) {
                throw;
            }
        }

        /// <summary>
        /// Saves a collection of waypoints to a KML file.
        /// </summary>
        /// <param name="waypoints"></param>
        public void SaveToKml(WaypointCollection waypoints, string folder, string filename, System.Drawing.Color color) {
          string strWaypointsXml = waypoints.ToXml();
          // Builds the colour as alpha, blue, green, red in two hex digits each (KML's aabbggrr),
          // e.g. opaque pure red gives "FF0000FF".
          string KMLColor = color.A.ToString("X2") + color.B.ToString("X2") + color.G.ToString("X2") + color.R.ToString("X2");
          XsltArgumentList parameters = new XsltArgumentList();
          parameters.AddParam("lineColor", "", KMLColor);
          parameters.AddParam("polyColor", "", KMLColor);

          // The same embedded stylesheet serves waypoints, routes and tracklogs. Only the XML from
          // ToXml and the parameters differ.
          using (Stream xsltStream = Dorsara.Resources.ResourceManager.GetEmbeddedResource(EMBEDDED_KML_XSLT_FILE)) {
            string newData = Dorsara.Xml.Transform.XsltTransform(strWaypointsXml, xsltStream, parameters, Dorsara.Xml.Transform.OutputType.Xml);
            // The folder is created here if needed, and an existing file of that name is
            // overwritten.
            string filePath = CreateValidFilename(folder, filename);

            // Save the generated xml to a file.
            System.IO.File.WriteAllText(filePath, newData);
          }
        }

        /// <summary>
        /// Saves a collection of routes to a KML file.
        /// </summary>
        /// <param name="routes"></param>
        public void SaveToKml(RouteCollection routes, string folder, string filename, System.Drawing.Color color, int width) {
            string strRoutesXml = routes.ToXml();
            string KMLColor = color.A.ToString("X2") + color.B.ToString("X2") + color.G.ToString("X2") + color.R.ToString("X2");
            XsltArgumentList parameters = new XsltArgumentList();
            parameters.AddParam("lineColor", "", KMLColor);
            parameters.AddParam("polyColor", "", KMLColor);
            // Line width goes to the stylesheet as an int; the waypoint overload does not pass
            // one.
            parameters.AddParam("lineWidth", "", width);

            using (Stream xsltStream = Dorsara.Resources.ResourceManager.GetEmbeddedResource(EMBEDDED_KML_XSLT_FILE)) {
                string newData = Dorsara.Xml.Transform.XsltTransform(strRoutesXml, xsltStream, parameters, Dorsara.Xml.Transform.OutputType.Xml);
                string filePath = CreateValidFilename(folder, filename);

                // Save the generated xml to a file.
                System.IO.File.WriteAllText(filePath, newData);
            }
        }

        /// <summary>
        /// Saves a collection of tracklogs to a KML file.
        /// </summary>
        /// <param name="tracklogs"></param>
        public void SaveToKml(TracklogCollection tracklogs, string folder, string filename, System.Drawing.Color color, int width) {
            string strTracklogsXml = tracklogs.ToXml();
            string KMLColor = color.A.ToString("X2") + color.B.ToString("X2") + color.G.ToString("X2") + color.R.ToString("X2");
            XsltArgumentList parameters = new XsltArgumentList();
            parameters.AddParam("lineColor", "", KMLColor);
            parameters.AddParam("polyColor", "", KMLColor);
            parameters.AddParam("lineWidth", "", width);

            using (Stream xsltStream = Dorsara.Resources.ResourceManager.GetEmbeddedResource(EMBEDDED_KML_XSLT_FILE)) {
                string newData = Dorsara.Xml.Transform.XsltTransform(strTracklogsXml, xsltStream, parameters, Dorsara.Xml.Transform.OutputType.Xml);
                string filePath = CreateValidFilename(folder, filename);

                // Save the generated xml to a file.
                System.IO.File.WriteAllText(filePath, newData);
            }
        }

        /// <summary>
        /// Gets the status of the product's licence. This is used by the internal product managment system. It's not exposed to the user.
        /// </summary>
        internal LicenceStatus Licence {
            get {
                return m_licenceStatus;
            }
        }

        private string CreateValidFilename(string folder, string fileName) {
            // Only an empty name is rejected here; the 8-character limit of the shapefile writers
            // does not apply to KML names.
            if (fileName.Length < 1) {
                throw new InvalidFileName(ERR_MSG_3012);
            }

            if (folder.Length == 0) {
                throw new InvalidFileName(ERR_MSG_3013);
            }

            // Create the folder, if missing.

            if (!System.IO.Directory.Exists(folder)) {
                // CreateDirectory also creates any missing parent folders.
                System.IO.Directory.CreateDirectory(folder);
            }

            if (!folder.EndsWith(@"\\")) {
                folder += "\\";
            }

            return folder + fileName;
        }

        /// <summary>
        /// Keeps only uppercase A-Z, digits, space and hyphen, and drops everything else. E.g.
        /// "Camp-2b, N" becomes "C-2 N". Null is treated as empty and gives "".
        /// </summary>
        private string CharacterSetTrimForShape(string sData) {
            int ascii = 0;
            string strTrimmed = "";

            try {
                if (sData == null) {
                    sData = "";
                }

                if (sData.Length > 0) {
                    for (int i = 1; i <= sData.Length; i++) {
                        ascii = Strings.Asc(sData.Substring(i - 1, 1));
                        // 65-90 are 'A'-'Z', 48-57 are '0'-'9', 32 is space, 45 is hyphen.
                        if ((ascii >= 65 && ascii <= 90) || ((ascii >= 48 && ascii <= 57) || (ascii == 32 || ascii == 45))) {
                            strTrimmed = strTrimmed + Strings.Chr(ascii);
                        }
                    }
                }
            }
            catch (Exception ex) {
                throw ex;
            }

            return strTrimmed;
        }

        /// <summary>
        /// Multiplies Value by itself until the count reaches Power, so it suits whole powers of at
        /// least 1. E.g. RaiseToPower(2, 31) = 2147483648. A Power below 1 returns Value unchanged.
        /// </summary>
        internal double RaiseToPower(double Value, double Power) {
            double RaiseToPower = Value;

            for (int i = 0; i < Power - 1; i++) {
                RaiseToPower *= Value;
            }

            return RaiseToPower;
        }

        internal double SemicircleToDegrees(int Semicircle) {
            double SemicircleToDegrees = 0;

            try {
                // 2^31 semicircles equal 180 degrees. E.g. 1073741824 gives 90.0 and -536870912
                // gives -45.0.
                SemicircleToDegrees = Semicircle * (180.0 / RaiseToPower(2, 31));
            }
            catch (Exception ex) {
                throw ex;
            }

            return SemicircleToDegrees;
        }

        internal int DegreesToSemicircles(double Degrees) {
            try {
                // Inverse of SemicircleToDegrees; the cast truncates toward zero. E.g. 45.0 gives
                // 536870912.
                return (int)(Degrees * (RaiseToPower(2, 31) / 180.0));
            }
            catch (Exception ex) {
                throw ex;
            }
        }

        internal static double DegreesToRadians(double Degrees) {
            try {
                return Degrees * (PI / 180.0);
            }
            catch (Exception ex) {

                throw ex;
            }
        }

        internal static double RadiansToDegrees(double Radians) {
            try {
                return Radians * (180.0 / PI);
            }
            catch (Exception ex) {

                throw ex;
            }
        }

        #region ' Method Limit &  Pad

        /// <summary>
        /// Clamps to 0-100 by default.
        /// </summary>
        internal int Limit(int Value) {
            return Limit(Value, 0, 100);
        }

        internal int Limit(int Value, int LowerLimit) {
            return Limit(Value, LowerLimit, 100);
        }

        /// <summary>
        /// A non-positive UpperLimit means no upper bound. E.g. Limit(250, 0, 0) returns 250, while
        /// Limit(-5, 0, 0) returns 0.
        /// </summary>
        internal int Limit(int Value, int LowerLimit, int UpperLimit) {
            try {
                if (Value < LowerLimit) {
                    Value = LowerLimit;
                }

                if (UpperLimit > 0) {
                    if (Value > UpperLimit) {
                        Value = UpperLimit;
                    }
                }
            }
            catch (Exception ex) {

                throw ex;
            }
            return Value;
        }

        /// <summary>
        /// Returns exactly Chars characters, padded with spaces or cut from the right. E.g.
        /// Pad("AB", 4) = "AB  " and Pad("ABCDE", 3) = "ABC". A null string throws.
        /// </summary>
        internal string Pad(string String, int Chars) {
            int StringLength = 0;
            string sPad = "";
            try {
                StringLength = String.Length;

                if (StringLength < Chars) {
                    sPad = String + new string(' ', Chars - StringLength);
                }
                else if (StringLength > Chars) {
                    sPad = String.Substring(0, Chars);
                }
                else {
                    sPad = String;
                }
            }
            catch (Exception ex) {

                throw ex;
            }
            return sPad;
        }

        /// <summary>
        /// Returns exactly Bytes bytes. Missing bytes stay zero and extra source bytes are dropped.
        /// E.g. {1,2} padded to 4 gives {1,2,0,0}.
        /// </summary>
        internal byte[] PadByte(byte[] ByteArray, int Bytes) {
            byte[] PadByte = new byte[Bytes];
            try {
                for (int i = 0; i < Bytes; i++) {
                    if (i < ByteArray.Length) {
                        PadByte[i] = ByteArray[i];
                    }
                }
            }
            catch (Exception ex) {

                throw ex;
            }
            return PadByte;
        }

        internal string PadString(string sData) {
            return PadString(sData, "0");
        }

        /// <summary>
        /// Prefixes one pad character only when Data has at most one character. E.g. "7" becomes
        /// "07", "" becomes "0", and "12" is unchanged. Only the first character of Pad is used,
        /// and an empty Pad throws.
        /// </summary>
        internal static string PadString(string Data, string Pad) {
            try {
                Pad = Pad.Substring(0, 1);
                if (Data.Length <= 1) {
                    Data = Pad + Data;
                }
                return Data;
            }
            catch (Exception ex) {
                throw ex;
            }
        }
        #endregion

        #region ' Method ByteConcat ReDim ReDim Preserve

        //*************************************************
        // Byte array methods
        //*************************************************

        internal byte[] ByteConcat(byte[] array1, byte[] array2) {
            byte[] byteArray = null;
            int intDim1 = 0;
            int intDim2 = 0;

            try {
                // Get the length of array1
                if (array1 != null) {
                    intDim1 = array1.Length;
                }

                // Get the length of array2
                if (array2 != null) {
                    intDim2 = array2.Length;
                }

                // Length of new array
                byteArray = new byte[intDim1 + intDim2];
                if (intDim1 > 0) {
                    Array.Copy(array1, 0, byteArray, 0, intDim1);
                }
                if (intDim2 > 0) {
                    Array.Copy(array2, 0, byteArray, intDim1, intDim2);
                }
            }

            catch {
                throw;
            }

            return byteArray;
        }

        internal static byte[] ReDimPreserve(byte[] Array, int NewDimension) {
            
            // NewDimension must be positive and at least the old length, or Array.Copy throws. Old
            // bytes keep their positions and new slots are zero.
            if (NewDimension <= 0 || NewDimension == 0) {
                throw new ArgumentException(ERR_MSG_3010);
            }

            byte[] newArray = new byte[NewDimension];
            if (Array != null) {
                System.Array.Copy(Array, 0, newArray, 0, Array.Length);
            }
            return newArray;
        }

        /// <summary>
        /// String version of ReDimPreserve; new slots are null.
        /// </summary>
        internal static string[] ReDimPreserveS(string[] Array, int NewDimension) {
            if (NewDimension <= 0 || NewDimension == 0) {
                throw new ArgumentException(ERR_MSG_3011);
            }
            
            string[] newArray = new string[NewDimension];
            if (Array != null) {
                System.Array.Copy(Array, 0, newArray, 0, Array.Length);
            }
            return newArray;
        }

        #endregion

        #region ' Method FeetToMeters

        internal float FeetToMeters(float Feet) {
            return FeetToMeters(Feet, 0);
        }

        internal float FeetToMeters(float Feet, float Inches) {
            // Uses 0.3048 m per foot and 0.0254 m per inch. E.g. 10 ft 6 in gives 3.048 + 0.1524 =
            // 3.2004 m.
            return (0.3048f * Feet) + (0.0254f * Inches);
        }

        #endregion

        #region ' Method CalculateTime Timer

        //*********************************************
        // Time Methods
        //*********************************************

        internal static double Timer() {

            // 10,000,000 ticks make a second and 864,000,000,000 make a day, so this gives seconds
            // since local midnight. E.g. 06:00:00.5 gives 21600.5, and the value wraps to 0 at
            // midnight.
            return (double)(DateTime.Now.Ticks % (24L * 60 * 60 * 10000000)) / 10000000.0;

        }

        #endregion

        #region ' Method GetInfo

        //*************************************************************
        // Get Info Methods 
        //*************************************************************

        internal byte[] ByteToByte(byte Data) {

            byte[] ByteData = new byte[1];

            try {
                ByteData[0] = Data;
                return ByteData;
            }

            catch (Exception ex) {

                throw ex;

            }

        }

        #endregion

        #region ' Method UnPack

        //*************************************************************
        // UnPack Methods 
        //*************************************************************

        //*************************************************************
        // Change Data Type
        // Change from one datatype to another.
        // Some data needs to be massaged before it can be used. eg trimmed
        //*************************************************************

        // convert Short to Byte
        internal static byte[] ShortToByte(short Data) {
            return ShortToByte(Data, false);
        }

        // convert Short to Byte
        internal static byte[] ShortToByte(short Data, bool SingleByte) {

            byte[] arr;

            try {

                if (SingleByte) {


                    arr = new byte[1];
                    // Keeps the low byte, e.g. 300 gives 44.
                    arr[0] = (byte)(Data % 256);

                }
                else {
                    // BitConverter uses the machine's byte order, which is little-endian on
                    // x86/x64. E.g. 0x0102 gives {0x02, 0x01}.
                    arr = BitConverter.GetBytes(Data);
                }

            }

            catch (Exception ex) {

                throw ex;

            }

            return arr;
        }

        // Short String Terminate
        internal string TrimNull(string String) {

            try {

                // Trims first, then appends a NUL so IndexOf always finds one. The result is the
                // text before the first NUL, e.g. "AB\0xyz " gives "AB".
                String = String.Trim();
                String = String + "\0";

                return Strings.Left(String, String.IndexOf('\0'));


            }

            catch (Exception ex) {

                throw ex;

            }

        }

        // Convert Int to Byte
        internal byte[] IntToByte(int Data) {

            return IntToByte(Data, false);

        }

        // Convert Int to Byte
        internal byte[] IntToByte(int Data, bool SingleByte) {

            byte[] arr;

            try {

                if (SingleByte) {


                    arr = new byte[1];
                    // Low byte only, e.g. 513 gives 1.
                    arr[0] = (byte)(Data % 256);

                }
                else {
                    arr = BitConverter.GetBytes(Data);
                }

            }

            catch (Exception ex) {

                throw ex;

            }

            return arr;
        }

        // Convert Byte to String
        internal string ByteToString(byte[] Data, int Position, int Length) {

            return ByteToString(Data, Position, Length, true, true, false);

        }

        // Convert Byte to String
        internal string ByteToString(byte[] Data, int Position, int Length, bool ReplaceNull, bool Trim) {

            return ByteToString(Data, Position, Length, ReplaceNull, Trim, false);

        }

        // Convert Byte to String
        internal string ByteToString(byte[] Data, int Position, int Length, bool ReplaceNull, bool Trim, bool UniCode) {

            byte[] Trim00 = null;

            string sTrim00 = "";
            string sReplace00 = " ";

            try {

                // Throws if Position + Length runs past the end of Data.
                Trim00 = CopyByteArray(Data, Position, Length);

                if (UniCode) {
                    sTrim00 = UnicodeEncoding.Unicode.GetString(Trim00);
                }
                else {
                    // ASCII decoding turns bytes above 127 into '?'.
                    sTrim00 = ASCIIEncoding.ASCII.GetString(Trim00);
                }

                if (ReplaceNull) {
                    // NULs become spaces so that the Trim step can remove fixed-field padding,
                    // e.g. "AB\0\0" becomes "AB".
                    sTrim00 = sTrim00.Replace(((char)00).ToString(), sReplace00);
                }

                if (Trim) {
                    sTrim00 = sTrim00.Trim();
                }

            }

            catch (Exception ex) {

                throw ex;

            }

            return sTrim00;

        }


        // Convert Byte to Double
        internal double ByteToDouble(byte[] Data, int Position) {

            double Value = 0;

            try {
                // Needs 8 bytes from Position; with fewer it returns 0 instead of throwing.
                if (Position <= Data.GetUpperBound(0) - 7) {

                    Value = BitConverter.ToDouble(Data, Position);
                }
            }

            catch (Exception ex) {
                throw ex;
            }

            return Value;

        }

        // Convert Byte to Short
        internal short ByteToShort(byte[] Data, int Position) {

            int Value = 0;

            try {

                // Needs 2 bytes from Position; with fewer it returns 0.
                if (Position <= Data.GetUpperBound(0) - 1) {

                    Value = BitConverter.ToInt16(Data, Position);
                }

                if (Value <= 32767) {

                    return (short)Value;
                }
                else {
                    return (short)(Value - 65536);
                }

            }

            catch (Exception ex) {
                throw ex;
            }



        }

        // Convert Byte to Integer
        internal uint ByteToUInt(byte[] Data, int Position) {

            uint Value = 0;

            try {

                // Needs 4 bytes from Position, else 0 is returned. The same rule applies to
                // ByteToInt and ByteToSingle.
                if (Position <= Data.GetUpperBound(0) - 3) {
                    Value = BitConverter.ToUInt32(Data, Position);
                }

            }
            catch (Exception ex) {

                throw ex;

            }

            return Value;

        }

        // Convert Byte to Integer
        internal int ByteToInt(byte[] Data, int Position) {

            int Value = 0;

            try {

                if (Position <= Data.GetUpperBound(0) - 3) {

                    Value = BitConverter.ToInt32(Data, Position);

                }

            }

            catch (Exception ex) {
                throw ex;
            }

            return Value;

        }

        // Convert Byte to Float
        internal float ByteToSingle(byte[] Data, int Position) {

            float Value = 0;

            try {

                if (Position <= Data.GetUpperBound(0) - 3) {

                    Value = BitConverter.ToSingle(Data, Position);

                }

            }

            catch (Exception ex) {
                throw ex;
            }

            return Value;

        }

        #endregion

        #region ' Method Pack

        //*************************************************************
        // Pack Methods 
        //*************************************************************

        // Convert String to Byte
        internal byte[] StringToByte(string Data) {

            return StringToByte(Data, false);

        }

        // Convert String to Byte
        internal byte[] StringToByte(string Data, bool NullTerminate) {

            int pos = 0;

            int ArrayLength = 0;

            byte[] arr = null;

            try {

                // A null string throws here. An empty string returns null unless NullTerminate is
                // set, in which case it returns a single zero byte.
                ArrayLength = Data.Length;

                if (ArrayLength > 0) {

                    if (NullTerminate) {


                        // One extra byte holds the terminating zero, e.g. "AB" gives {65, 66, 0}.
                        arr = new byte[ArrayLength + 1];

                        pos = 0;
                        while (pos < arr.Length - 1) {
                            // Each character is reduced to one byte, so each character yields
                            // exactly one byte.
                            arr[pos] = (byte)Strings.Asc(Strings.Mid(Data, pos + 1, 1));
                            pos = pos + 1;
                        }
                        arr[ArrayLength] = 0;
                    }

                    else {

                        arr = new byte[ArrayLength];

                        pos = 0;
                        while (pos < arr.Length) {
                            arr[pos] = (byte)Strings.Asc(Strings.Mid(Data, pos + 1, 1));
                            pos = pos + 1;
                        }

                    }
                }
                else {

                    if (NullTerminate) {

                        arr = new byte[1];
                        arr[0] = 0;
                    }
                }


            }

            catch (Exception ex) {
                throw ex;
            }

            return arr;

        }

        // Convert Single to Byte
        internal byte[] SingleToByte(float Data) {

            try {

                return System.BitConverter.GetBytes(Data);
            }

            catch (Exception ex) {

                throw ex;

            }

        }

        // Convert Double to Byte
        internal byte[] DoubleToByte(double Data) {

            try {

                return System.BitConverter.GetBytes(Data);
            }

            catch (Exception ex) {

                throw ex;

            }

        }

        #endregion

        #region ' Method CopyByteArray

        // Copy ByteArray
        internal byte[] CopyByteArray(byte[] Source, int StartPosition, int NoOfBytes) {

            int I = 0;
            byte[] ByteArray = new byte[NoOfBytes];

            try {
                for (I = 0; I < NoOfBytes; I++) {
                    // Throws IndexOutOfRangeException when StartPosition + NoOfBytes exceeds
                    // Source.Length; the error is traced before it is rethrown.
                    ByteArray[I] = Source[StartPosition + I];
                }

            }
            catch (Exception ex) {
                Dorsara.Diagnostics.TraceLog.WriteError(ex);
                throw ex;
            }

            return ByteArray;

        }

        #endregion
    }

    #endregion
}
