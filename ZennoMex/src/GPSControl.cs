/*
 * Moves GPS data between a handheld device, GPX text and map notes. GetTypeofGPS first decides
 * whether the device answers over its protocol or shows up as a USB disk. For a USB disk, it reads
 * the disk's descriptor XML to find the GPX file the device writes and the folder it reads.
 * BuildGPXFile turns a tracklog and waypoints into GPX 1.1 text, which SaveGPXFile writes to a
 * path the user picks. DownloadGPXWaypoints and DownloadGPXTracks parse GPX back into library
 * objects, and GPXWaypointsToNotes and GPXTracksToLine turn those into map notes. In both
 * directions, track times are whole seconds counted from the fixed epoch used by
 * ConvertGarminTime.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using System.Xml;
using System.IO;
using System.Collections.Generic;
using System.Globalization;
using System.Security;
using System.Text;
using System.Windows.Forms;

using Dorsara.Gps;
using ESRI.ArcGISExplorer.Geometry;
using ESRI.ArcGISExplorer.Mapping;
using ESRI.ArcGISExplorer.Application;
using USBNames;

namespace ZennoMex
{
    /// <summary>
    /// Holds no fields; every method works only on its arguments, the files it names and the active
    /// map.
    /// </summary>
    public class GPSControl
    {
        /// <summary>
        /// Loads the whole file at once; a missing or malformed file makes XDocument.Load throw.
        /// </summary>
        public XDocument GetGpxDoc(string sFile)
        {
            return XDocument.Load(sFile);
        }
        /// <summary>
        /// The parsing methods combine this namespace with each local name, so elements in any
        /// other namespace are not matched.
        /// </summary>
        private XNamespace GetGpxNameSpace()
        {
            return XNamespace.Get("http://www.topografix.com/GPX/1/1");
        }
        /// <summary>
        /// Returns four strings. Slot 0 is the access mode: "protocol", "USB", or empty when
        /// neither works. Slot 1 is the descriptor XML path, slot 2 the full path of the GPX file
        /// the device writes, and slot 3 the folder it reads input from. Slots 2 and 3 are filled
        /// only in USB mode.
        /// </summary>
        public string[] GetTypeofGPS(DeviceBase gd)
        {
            string[] s = { "", "", "", "" };
            string sUSB = "";
            try
            {
                // Any exception from the product query is taken to mean the protocol route is
                // unavailable.
                gd.GetProductInfo();
                s[0] = "protocol";
            }
            catch
            {
                s[0] = "";
            }

            // USB disks are scanned only when the protocol query failed.
            if (s[0] == "")
            { 
                UsbManager UM = new UsbManager();
                UsbDiskCollection UDisk = UM.GetAvailableDisks();
                foreach (UsbDisk UD in UDisk)
                {
                    // The mode check stops later disks from replacing the first disk whose
                    // descriptor loaded. A matching disk whose descriptor fails to load or parse
                    // leaves the mode empty, so the next matching disk is tried.
                    if ((UD.Model.Contains("Garmin")) && (s[0] == ""))
                        {
                        sUSB = UD.Name;
                        // The descriptor sits at a fixed path under the disk's Name, and both GPX
                        // paths below are prefixed with the same Name.
                        s[1] = sUSB + "\\Garmin\\GarminDevice.xml";
                        try
                        {
                            XmlDocument xgd = new XmlDocument();
                            xgd.Load(s[1]);
                            s[2] = sUSB + GetGPXNameFromUSB(xgd);
                            s[3] = sUSB + GetGPXInputPath(xgd);
                            s[0] = "USB";
                        }
                        catch
                        {
                            s[0] = "";
                        }
                    }
                }
            }
            return s;
        }

        /// <summary>
        /// Finds the mass-storage DataType named GPSData and its child whose TransferDirection is
        /// OutputFromUnit, then builds a path from that child's Location. For example, Path
        /// "GPX/Current", BaseName "Current" and FileExtension "gpx" give
        /// "\GPX\Current\Current.gpx". When several entries match, the last one wins; with none,
        /// the result is empty. A missing Name or Location part throws, and the try block in
        /// GetTypeofGPS catches it.
        /// </summary>
        private string GetGPXNameFromUSB(XmlDocument xd)
        {
            string sGPXNameFull = "";

            XmlNamespaceManager nsmgr = new XmlNamespaceManager(xd.NameTable);
            nsmgr.AddNamespace("ns", "http://www.garmin.com/xmlschemas/GarminDevice/v2");


            XmlNodeList nodelist = xd.DocumentElement.SelectNodes("//ns:Device/ns:MassStorageMode/ns:DataType", nsmgr);

            foreach (XmlNode node in nodelist)
                {
                    XmlNode typenode = node.SelectSingleNode("ns:Name", nsmgr);
                    if (typenode.InnerText == "GPSData")
                    {

                        XmlNodeList folderList = node.ChildNodes;

                        foreach (XmlNode folderNode in folderList)
                        {

                            // Children without a TransferDirection, such as the Name node itself,
                            // fail the null check and are skipped.
                            XmlNode tdnode = folderNode.SelectSingleNode("ns:TransferDirection", nsmgr);
                            
                            {
                                if (tdnode != null)
                                    if (tdnode.InnerText == "OutputFromUnit")
                                    {
                                        XmlNode locnode = folderNode.SelectSingleNode("ns:Location", nsmgr);
                                        XmlNode pathnode = locnode.SelectSingleNode("ns:Path", nsmgr);
                                        // Descriptor paths use forward slashes; they are switched
                                        // to backslashes so the result can be appended to the disk
                                        // name.
                                        string sPath = pathnode.InnerText.Replace("/", "\\");
                                        XmlNode baseNode = locnode.SelectSingleNode("ns:BaseName", nsmgr);
                                        string sBaseNode = baseNode.InnerText;
                                        XmlNode extNode = locnode.SelectSingleNode("ns:FileExtension", nsmgr);
                                        string sExtNode = extNode.InnerText;
                                        sGPXNameFull = "\\" + sPath + "\\" + sBaseNode + "." + sExtNode;
                                    }
                            }
                        }
                    }
                }
            return sGPXNameFull;
        }

        /// <summary>
        /// Uses the same search as GetGPXNameFromUSB but for the InputToUnit entry, and returns
        /// only its folder: Path "GPX/Import" becomes "\GPX\Import". OnClick lists this folder for
        /// waypoint files. The result is empty when no entry matches.
        /// </summary>
        private string GetGPXInputPath(XmlDocument xd)
        {
            string sGPXOutputPath = "";

            XmlNamespaceManager nsmgr = new XmlNamespaceManager(xd.NameTable);
            nsmgr.AddNamespace("ns", "http://www.garmin.com/xmlschemas/GarminDevice/v2");

            XmlNodeList nodelist = xd.DocumentElement.SelectNodes("//ns:Device/ns:MassStorageMode/ns:DataType", nsmgr);

            foreach (XmlNode node in nodelist)
            {
                XmlNode typenode = node.SelectSingleNode("ns:Name", nsmgr);
                if (typenode.InnerText == "GPSData")
                {

                    XmlNodeList folderList = node.ChildNodes;

                    foreach (XmlNode folderNode in folderList)
                    {

                        XmlNode tdnode = folderNode.SelectSingleNode("ns:TransferDirection", nsmgr);
                        
                        {
                            if (tdnode != null)
                                if (tdnode.InnerText == "InputToUnit")
                                {
                                    XmlNode locnode = folderNode.SelectSingleNode("ns:Location", nsmgr);

                                    XmlNode pathnode = locnode.SelectSingleNode("ns:Path", nsmgr);
                                    string sPath = pathnode.InnerText.Replace("/", "\\");

                                    sGPXOutputPath = "\\" + sPath;
                                }
                        }
                    }
                }
            }
            return sGPXOutputPath;
        }

        /// <summary>
        /// Builds GPX 1.1 text by string concatenation. The metadata is stamped with the current
        /// UTC time, then every waypoint becomes a wpt element, then the whole tracklog becomes one
        /// trk with a single trkseg. Numbers are written in the invariant culture and names are
        /// escaped for XML. Track times go through ConvertGarminTime, while waypoint times are the
        /// raw Timestamp integer, in cmt, where DownloadGPXWaypoints reads it.
        /// </summary>
        public string BuildGPXFile(Tracklog firsttrack, WaypointCollection GarWpts)
        {
            StringBuilder sbdoc = new StringBuilder(@"<?xml version=""1.0"" encoding=""UTF-8"" standalone=""no"" ?>").AppendLine();
            sbdoc.Append(@"<gpx xmlns=""http://www.topografix.com/GPX/1/1"" creator=""ArcGIS Desktop Explorer 2500"" version=""1.1"" xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xsi:schemaLocation=""http://www.garmin.com/xmlschemas/GpxExtensions/v3 http://www.garmin.com/xmlschemas/GpxExtensions/v3/GpxExtensionsv3.xsd http://www.topografix.com/GPX/1/1 http://www.topografix.com/GPX/1/1/gpx.xsd"">");
            sbdoc.Append(@"<metadata>").AppendLine();
            sbdoc.Append(@"<link href=""http://www.garmin.com"">").AppendLine();
            sbdoc.Append(@"<text>Garmin International</text>").AppendLine();
            sbdoc.Append(@"</link>").AppendLine();
            sbdoc.Append(@"<time>");
            sbdoc.Append(System.DateTime.UtcNow.ToString("s") + "Z");
            sbdoc.Append(@"</time>").AppendLine();
            sbdoc.Append(@"</metadata>").AppendLine();

            foreach (Waypoint wpt in GarWpts)
            {
                sbdoc.Append(@"<wpt lat=" + @"""" + wpt.Latitude.ToString(CultureInfo.InvariantCulture) + @"""" + @" lon=" + @"""" + wpt.Longitude.ToString(CultureInfo.InvariantCulture) + @"""" + @">").AppendLine();
                sbdoc.Append(@"<ele>" + wpt.Altitude.ToString(CultureInfo.InvariantCulture) + "</ele>").AppendLine();
                sbdoc.Append(@"<name>" + SecurityElement.Escape(wpt.Identifier) + @"</name>").AppendLine();
                sbdoc.Append(@"<cmt>" + wpt.Timestamp.ToString() + @"</cmt>").AppendLine();
                sbdoc.Append(@"</wpt>").AppendLine();
            }

            sbdoc.Append(@"<trk>").AppendLine();
            sbdoc.Append(@"<name>" + SecurityElement.Escape(firsttrack.Identifier) + @"</name>").AppendLine();
            sbdoc.Append(@"<trkseg>").AppendLine();
            foreach (Trackpoint trkp in firsttrack.Trackpoints)
            {
                sbdoc.Append(@"<trkpt lat=" + @"""" + trkp.Latitude.ToString(CultureInfo.InvariantCulture) + @"""" + @" lon=" + @"""" + trkp.Longitude.ToString(CultureInfo.InvariantCulture) + @"""" + @">").AppendLine();
                sbdoc.Append(@"<ele>" + trkp.Altitude.ToString(CultureInfo.InvariantCulture) + @"</ele>").AppendLine();
                // Trackpoint Time holds seconds from the epoch, so it is turned into an xsd:dateTime
                // here.
                sbdoc.Append(@"<time>" + ConvertGarminTime(trkp.Time) + @"</time>").AppendLine();
                sbdoc.Append(@"</trkpt>").AppendLine();
            }
            sbdoc.Append(@"</trkseg>").AppendLine();
            sbdoc.Append(@"</trk>").AppendLine();
            sbdoc.Append(@"</gpx>").AppendLine();

            return sbdoc.ToString();
        }

        /// <summary>
        /// Adds the timestamp as seconds to the fixed epoch and formats the result as an xsd:dateTime
        /// in UTC; 86400 gives "1990-01-01T00:00:00Z". OnClick parses this string back with
        /// Convert.ToDateTime.
        /// </summary>
        public string ConvertGarminTime(int timestamp)
        {
            DateTime gt=new DateTime(1989,12,31,0,0,0,0);
            gt=gt.AddSeconds(timestamp);
            return gt.ToString("s") + "Z";

        }

        /// <summary>
        /// Asks the user for a target file and writes gpsData there, replacing an existing file
        /// once the overwrite prompt is accepted. Returns the chosen path. Returns an empty string,
        /// and writes nothing, when the dialog is cancelled, no name is given or gType is empty.
        /// </summary>
        public string SaveGPXFile(string gpsData, string gType)
        {
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.AddExtension = false;
            sfd.DefaultExt = "gpx";
            sfd.Filter = "GPX Files (*.gpx)|*.gpx";
            sfd.FilterIndex = 1;
            sfd.InitialDirectory = "C:\\";
            sfd.OverwritePrompt = true;
            sfd.Title = "Save gpx file";
            sfd.ValidateNames = true;
            if (sfd.ShowDialog() == DialogResult.OK)
            {
               if (sfd.FileName != "")
                    {
                        string fn = sfd.FileName;
                        if (gType != "")
                        {
                            System.IO.File.WriteAllText(fn, gpsData);
                            return fn;
                        }
                    }
            }
            return "";
        }


        /// <summary>
        /// Reads every wpt element in the GPX namespace anywhere in the document, numbers in the
        /// invariant culture. The lat and lon attributes are required, since a missing one throws. An absent ele, name or cmt becomes
        /// null, which Convert turns into 0 for altitude and timestamp. The timestamp comes from
        /// cmt as an integer, so a cmt that is not a whole number throws.
        /// </summary>
        public WaypointCollection DownloadGPXWaypoints(XDocument gpxDoc)
        {
            XNamespace gpx = GetGpxNameSpace();

            WaypointCollection gpxWPs = new WaypointCollection();

            var waypoints =
            from waypoint in gpxDoc.Descendants(gpx + "wpt")

            select new
            {
                Latitude = waypoint.Attribute("lat").Value,
                Longitude = waypoint.Attribute("lon").Value,
                Elevation = (waypoint.Element(gpx + "ele") != null) ?
                                     waypoint.Element(gpx + "ele").Value : null,
                Name = (waypoint.Element(gpx + "name") != null) ?
                                     waypoint.Element(gpx + "name").Value : null,
                Dt = (waypoint.Element(gpx + "cmt") != null) ?
                                     waypoint.Element(gpx + "cmt").Value : null
            };
            //Create a collection of Garmin Waypoints
            foreach (var bp in waypoints)
            {
                Waypoint builtWP = new Waypoint();

                builtWP.Latitude = Convert.ToDouble(bp.Latitude, CultureInfo.InvariantCulture);
                builtWP.Longitude = Convert.ToDouble(bp.Longitude, CultureInfo.InvariantCulture);
                builtWP.Altitude = (float)Convert.ToDouble(bp.Elevation, CultureInfo.InvariantCulture);
                builtWP.Identifier = bp.Name;
                builtWP.Timestamp = Convert.ToInt32(bp.Dt);

                gpxWPs.Add(builtWP);
            }
            return gpxWPs;
        }

        /// <summary>
        /// Makes one green flag note per waypoint at its WGS84 position, with altitude as Z. The
        /// popup shows the raw timestamp, and the identifier serves as both title and label. The
        /// notes are returned, not added to the map.
        /// </summary>
        public List<ESRI.ArcGISExplorer.Mapping.MapItem> GPXWaypointsToNotes(Dorsara.Gps.WaypointCollection waypoints)
        {
            List<MapItem> notes = new List<MapItem>();

            foreach (Waypoint wpt in waypoints)
            {

                Point pt = ESRI.ArcGISExplorer.Geometry.Point.CreateFromLatitudeLongitude(wpt.Latitude, wpt.Longitude, ESRI.ArcGISExplorer.Geometry.CoordinateSystem.GeographicCoordinateSystems.World.WGS1984);
                pt.Z = wpt.Altitude;
                // Create a note
                Note ptnote = new Note(wpt.Identifier, pt,ESRI.ArcGISExplorer.Mapping.Symbol.Marker.Flag.Green);
                ptnote.Popup.Content = wpt.Timestamp.ToString();
                ptnote.Graphic.Label = wpt.Identifier;
                ptnote.Graphic.LabelVisibility = ESRI.ArcGISExplorer.Mapping.LabelVisibility.HasLabel;
                ptnote.Graphic.Symbol.Size = 16;

                notes.Add(ptnote);
            }
            return notes;
        }


        /// <summary>
        /// Rebuilds a Tracklog from the first trk element only; a document with no track gives an
        /// empty Tracklog. Trackpoints from all of that track's segments are joined in document
        /// order, each keeping only position and time.
        /// </summary>
        public Tracklog DownloadGPXTracks(XDocument gpxDoc)
        {
            XNamespace gpx = GetGpxNameSpace();

            Tracklog gpxTracks = new Tracklog();

            var trackpts =
            from track in gpxDoc.Descendants(gpx + "trk")

            select new
            {
                Name = (track.Element(gpx + "name") != null) ?
                track.Element(gpx + "name").Value : null,
                Segs =
                    from trackpoint in track.Descendants(gpx + "trkpt")

                    select new
                    {
                        Latitude = trackpoint.Attribute("lat").Value,

                        Longitude = trackpoint.Attribute("lon").Value,

                        Elevation = (trackpoint.Element(gpx + "ele") != null) ?

                         trackpoint.Element(gpx + "ele").Value : null,

                        Time = (trackpoint.Element(gpx + "time") != null) ?

                        trackpoint.Element(gpx + "time").Value : null
                    }
            };
           //Just use the first track in the gpx file
            var pts = trackpts.FirstOrDefault();
            if (pts == null)
            {
                return gpxTracks;
            }

            //Garmin times are seconds since the Garmin epoch (31 December 1989 00:00:00)
            long curLongTime;
            Trackpoint gpxTrkPt;
            long iGarminTime;
            DateTime dtGarminStart= Convert.ToDateTime("31 December 1989 00:00:00", CultureInfo.InvariantCulture);
            // Both instants are reduced to whole seconds since DateTime's zero point, so their
            // difference is the seconds-from-epoch value; a point one day after the epoch yields
            // 86400.
            curLongTime = dtGarminStart.Ticks / TimeSpan.TicksPerSecond;

            //Using the first  tracklogfrom the file
            foreach (var trkpt in pts.Segs)
            {
                gpxTrkPt= new Trackpoint();
                gpxTrkPt.Latitude = Convert.ToDouble(trkpt.Latitude, CultureInfo.InvariantCulture);
                gpxTrkPt.Longitude = Convert.ToDouble(trkpt.Longitude, CultureInfo.InvariantCulture);
                // GPX times are UTC, so they are read as UTC and strings written by BuildGPXFile
                // round-trip; a trackpoint without a time gets 0, the epoch itself.
                iGarminTime = trkpt.Time == null ? 0 : DateTime.Parse(trkpt.Time, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal).Ticks / TimeSpan.TicksPerSecond - curLongTime;
                // The int cast holds while a time lies within about 68 years of the epoch, since
                // int tops out at 2,147,483,647 seconds.
                gpxTrkPt.Time =(int) iGarminTime;
                gpxTracks.Trackpoints.Add(gpxTrkPt);
            }

            gpxTracks.Identifier = pts.Name;
            return gpxTracks;

        }

        /// <summary>
        /// Joins all trackpoints, in order, into one WGS84 polyline with altitude as Z. It wraps
        /// the line in an orange line note named after the track, so the returned list always holds
        /// exactly one note.
        /// </summary>
        public List<Note> GPXTracksToLine(Dorsara.Gps.Tracklog trk)
        {
            List<ESRI.ArcGISExplorer.Mapping.Note> notes = new List<Note>();

            TrackpointCollection tpts = trk.Trackpoints;

            Polyline gpsRoute = new Polyline();

            foreach (Trackpoint trkp in tpts)
            {

                Point routePt = Point.CreateFromLatitudeLongitude(trkp.Latitude, trkp.Longitude, CoordinateSystem.GeographicCoordinateSystems.World.WGS1984);
                routePt.Z = trkp.Altitude;
                gpsRoute.AddPoint(routePt);
            }
            // Create new note using the track information
            Note gpsNote = new Note(trk.Identifier, gpsRoute, ESRI.ArcGISExplorer.Mapping.Symbol.Line.Solid.Orange);
              notes.Add(gpsNote);
            return notes;
        }

    }
}
