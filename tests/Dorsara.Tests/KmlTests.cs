/*
 * Checks the KML that the device base class writes for waypoints, a route and a tracklog, and that
 * an empty file name is refused. Each test builds its collections in memory, so no unit or serial
 * port is involved. Files go to a temp folder with a unique name, which is removed afterwards. The
 * written files are loaded back with LINQ to XML and compared element by element in the KML 2.2
 * namespace.
 */
using System;
using System.IO;
using System.Linq;
using System.Drawing;
using System.Xml.Linq;
using Dorsara.Gps;
using Xunit;

namespace Dorsara.Tests
{
    /// <summary>
    /// DeviceBase.SaveToKml through GarminDevice, with the stylesheet embedded in the
    /// library. Needs MONO_IOMAP=all: the file path is built with a backslash.
    /// </summary>
    public class KmlTests
    {
        /// <summary>
        /// Every element lookup uses this namespace, so an element written without it is not found
        /// and its assertion sees an empty array.
        /// </summary>
        static readonly XNamespace Kml = "http://www.opengis.net/kml/2.2";

        /// <summary>
        /// Comment is built from the identifier, so the description assertions expect "At "
        /// followed by each name.
        /// </summary>
        static Waypoint NewWaypoint(string identifier, double latitude, double longitude, float altitude)
        {
            return new Waypoint { Identifier = identifier, Comment = "At " + identifier, Latitude = latitude, Longitude = longitude, Altitude = altitude };
        }

        /// <summary>
        /// Trim removes whitespace around each element's text, so only the values themselves are
        /// compared.
        /// </summary>
        static string[] Values(XDocument kml, string element)
        {
            return kml.Descendants(Kml + element).Select(e => e.Value.Trim()).ToArray();
        }

        [Fact]
        public void WaypointsRouteAndTracklogAreSavedAsKml()
        {
            DeviceBase device = new GarminDevice();
            string folder = Path.Combine(Path.GetTempPath(), "dorsara-kml-" + Guid.NewGuid().ToString("N"));
            // ARGB 0x80, 0x12, 0x34, 0x56. KML writes colour as aabbggrr hex, so the expected
            // string is 80, then 56, 34, 12: "80563412".
            Color colour = Color.FromArgb(0x80, 0x12, 0x34, 0x56);

            WaypointCollection waypoints = new WaypointCollection();
            waypoints.Add(NewWaypoint("HOME", 53.5, -1.25, 101.5f));
            waypoints.Add(NewWaypoint("PUB", 53.625, -1.375, 99f));

            Route route = new Route { Identifier = "TO TOWN", Comment = "Walk" };
            route.Waypoints.Add(NewWaypoint("HOME", 53.5, -1.25, 101.5f));
            route.Waypoints.Add(NewWaypoint("BRIDGE", 53.75, -1.5, 80f));
            route.Waypoints.Add(NewWaypoint("TOWN", 53.875, -1.625, 60.5f));
            RouteCollection routes = new RouteCollection();
            routes.Add(route);

            Tracklog tracklog = new Tracklog { Identifier = "ACTIVE LOG" };
            // For i from 0 to 3 this gives latitudes 53.5, 53.625, 53.75 and 53.875, longitudes
            // -1.25, -1.5, -1.75 and -2, and altitudes 100 to 103: the four tuples expected in
            // tracklogs.kml.
            for (int i = 0; i < 4; i++)
                tracklog.Trackpoints.Add(new Trackpoint { Latitude = 53.5 + i / 8.0, Longitude = -1.25 - i / 4.0, Altitude = 100 + i });
            TracklogCollection tracklogs = new TracklogCollection();
            tracklogs.Add(tracklog);

            try
            {
                device.SaveToKml(waypoints, folder, "waypoints.kml", colour);
                // The last argument is the line width, which comes back as the width element: 3
                // for the route here and 4 for the tracklog.
                device.SaveToKml(routes, folder, "routes.kml", colour, 3);
                device.SaveToKml(tracklogs, folder, "tracklogs.kml", colour, 4);

                XDocument kml = XDocument.Load(Path.Combine(folder, "waypoints.kml"));
                Assert.Equal(Kml + "kml", kml.Root.Name);
                Assert.Equal(new[] { "HOME", "PUB" }, Values(kml, "name"));
                Assert.Equal(new[] { "At HOME", "At PUB" }, Values(kml, "description"));
                // KML coordinates put longitude first, then latitude, then altitude, so HOME at
                // 53.5, -1.25 becomes "-1.25,53.5,101.5".
                Assert.Equal(new[] { "-1.25,53.5,101.5", "-1.375,53.625,99" }, Values(kml, "coordinates"));
                Assert.Equal(new[] { "80563412", "80563412" }, Values(kml, "color"));

                kml = XDocument.Load(Path.Combine(folder, "routes.kml"));
                Assert.Equal(new[] { "TO TOWN" }, Values(kml, "name"));
                // A route is written as one LineString whose points are joined by single spaces,
                // in the order they were added.
                Assert.Equal(new[] { "-1.25,53.5,101.5 -1.5,53.75,80 -1.625,53.875,60.5" },
                    kml.Descendants(Kml + "LineString").Select(e => e.Element(Kml + "coordinates").Value));
                Assert.Equal(new[] { "80563412", "80563412" }, Values(kml, "color"));
                Assert.Equal(new[] { "3" }, Values(kml, "width"));

                kml = XDocument.Load(Path.Combine(folder, "tracklogs.kml"));
                Assert.Equal(new[] { "ACTIVE LOG" }, Values(kml, "name"));
                Assert.Equal(new[] { "-1.25,53.5,100 -1.5,53.625,101 -1.75,53.75,102 -2,53.875,103" },
                    kml.Descendants(Kml + "LineString").Select(e => e.Element(Kml + "coordinates").Value));
                Assert.Equal(new[] { "4" }, Values(kml, "width"));
            }
            finally
            {
                // The folder may not exist if a save threw before creating it.
                if (Directory.Exists(folder))
                    Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void EmptyFileNameIsRefusedAndNothingWritten()
        {
            DeviceBase device = new GarminDevice();
            string folder = Path.Combine(Path.GetTempPath(), "dorsara-kml-" + Guid.NewGuid().ToString("N"));
            WaypointCollection waypoints = new WaypointCollection();
            waypoints.Add(NewWaypoint("HOME", 53.5, -1.25, 101.5f));

            // The refusal must come before the folder is created, because the next line checks
            // that no folder was made.
            Assert.Throws<InvalidFileName>(() => device.SaveToKml(waypoints, folder, "", Color.Red));
            Assert.False(Directory.Exists(folder));
        }
    }
}
