// Saving waypoints, routes and tracklogs as an Esri shapefile, through GarminDevice as the
// program's DeviceBase. The .dbf is written through the stand-in dBase ODBC driver
// (stubs/dbase-odbc, registered by stubs/bin/odbcinst.ini); the runner sets MONO_IOMAP=all.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using Dorsara.Gis.Coordinates;
using Dorsara.Gis.Ellipsoids;
using Dorsara.Gis.Projections;
using Dorsara.Gps;
using Xunit;

namespace Dorsara.Tests
{
    /// <summary>
    /// Each test writes into its own temporary folder and changes thread-wide and process-wide
    /// settings; Dispose puts the culture and current directory back and removes the folder.
    /// </summary>
    public class ShapeFileTests : IDisposable
    {
        /// <summary>
        /// A fresh GUID per instance keeps runs apart; the folder is not created here, which the
        /// refusal test relies on when it checks that no folder exists.
        /// </summary>
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "dorsara-shp-" + Guid.NewGuid().ToString("N"));
        private readonly string m_cwd = Directory.GetCurrentDirectory();
        private readonly CultureInfo m_culture = Thread.CurrentThread.CurrentCulture;

        public ShapeFileTests()
        {
            // unixODBC reads ODBCSYSINI when the first connection is made.
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the test binary's folder until stubs/bin/odbcinst.ini is found;
            // GetDirectoryName of a path ending in a separator returns that same folder, so the
            // TrimEnd is what makes each pass move one level up.
            while (!File.Exists(Path.Combine(dir, "stubs", "bin", "odbcinst.ini")))
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            // Set before SaveToShape opens any connection, so the driver configuration is picked
            // up on the first one.
            Environment.SetEnvironmentVariable("ODBCSYSINI", Path.Combine(dir, "stubs", "bin"));
            // Numbers go into the SQL text with '.' under a decimal-comma culture too.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
        }

        public void Dispose()
        {
            // The refusal test makes m_folder the current directory, so that is undone before the
            // folder is deleted.
            Directory.SetCurrentDirectory(m_cwd);
            // The culture belongs to the thread and would otherwise carry de-DE into whatever runs
            // next on it.
            Thread.CurrentThread.CurrentCulture = m_culture;
            if (Directory.Exists(m_folder))
                Directory.Delete(m_folder, true);
        }

        [Fact]
        public void WaypointsSavedGeographicAsPointsWithTable()
        {
            var waypoints = new WaypointCollection();
            waypoints.Add(new Waypoint { Identifier = "Home-1", Comment = "Oak TREE 2", Symbol = 18, Altitude = 12.5f, Latitude = 52.5, Longitude = -1.25 });
            waypoints.Add(new Waypoint { Identifier = "CAMP", Comment = "", Symbol = 151, Altitude = 300f, Depth = 1.0e25f, Latitude = 53.75, Longitude = -2.5 });
            waypoints.Add(new Waypoint { Identifier = "PEAK 3", Comment = "Summit", Symbol = 7, Altitude = -4f, Latitude = 51.0, Longitude = 0.5 });

            new GarminDevice().SaveToShape(waypoints, m_folder, "WPTS", Dorsara.Gis.Shape.Projection.Geographic);

            Assert.True(File.Exists(Path.Combine(m_folder, "WPTS.shx")));
            byte[] shp = File.ReadAllBytes(Path.Combine(m_folder, "WPTS.shp"));
            // Shape type sits at byte 32 of the 100-byte header, and 1 is Point; the box at 36 is
            // Xmin, Ymin, Xmax, Ymax with longitude as X, so -2.5 and 0.5 are the extreme
            // longitudes.
            Assert.Equal(1, BitConverter.ToInt32(shp, 32));
            Assert.Equal(new[] { -2.5, 51.0, 0.5, 53.75 }, Box(shp, 36));
            // Each point record is an 8-byte record header, a 4-byte shape type and two doubles,
            // 28 bytes, so 100 + 3 * 28 = 184; record i has its type at 108 + 28i and X, Y at 112
            // and 120.
            Assert.Equal(100 + 3 * 28, shp.Length);
            for (int i = 0; i < 3; i++)
            {
                Assert.Equal(1, BitConverter.ToInt32(shp, 108 + 28 * i));
                Assert.Equal(waypoints[i].Longitude, BitConverter.ToDouble(shp, 112 + 28 * i));
                Assert.Equal(waypoints[i].Latitude, BitConverter.ToDouble(shp, 120 + 28 * i));
            }

            List<Dictionary<string, string>> rows;
            string columns = ReadDbf(Path.Combine(m_folder, "WPTS.dbf"), out rows);
            Assert.Equal("NMBR C,Y N,X N,COMMENT C,SYMBOL N,ICON C,COLOUR N,DISPLAY N,PROX_DIST N,PROX_INDEX N,ALTITUDE N,DEPTH N,CLASS N,ATTRIBUTES N,"
                + "LINK C,STATE C,COUNTRY C,CITY C,ADDRESS C,FACILITY C,ROAD C,PKT_TYPE N,TIME_ENRTE N", columns);
            Assert.Equal(3, rows.Count);
            // The expected texts show lower-case letters dropped and everything else kept: Home-1
            // becomes H-1, Oak TREE 2 becomes O TREE 2, Summit becomes S.
            Assert.Equal(new[] { "H-1", "CAMP", "PEAK 3" }, rows.ConvertAll(r => r["NMBR"]));
            Assert.Equal(new[] { "O TREE 2", "", "S" }, rows.ConvertAll(r => r["COMMENT"]));
            // Numeric columns carry eight decimals with a '.' separator even under the de-DE
            // culture.
            Assert.Equal(new[] { "18.00000000", "151.00000000", "7.00000000" }, rows.ConvertAll(r => r["SYMBOL"]));
            Assert.Equal(new[] { "12.50000000", "300.00000000", "-4.00000000" }, rows.ConvertAll(r => r["ALTITUDE"]));
            Assert.Equal(new[] { "52.50000000", "53.75000000", "51.00000000" }, rows.ConvertAll(r => r["Y"]));
            // 1.0e25, the link protocol's "not valid", is too wide for N(19,8) in fixed notation.
            Assert.Equal(new[] { 0f, 1.0e25f, 0f }, rows.ConvertAll(r => (float)double.Parse(r["DEPTH"], CultureInfo.InvariantCulture)));
            Assert.Equal(new[] { "-1.25000000", "-2.50000000", "0.50000000" }, rows.ConvertAll(r => r["X"]));
        }

        [Fact]
        public void RouteAndTracklogSavedUtmAsPolylines()
        {
            double[][] points = { new[] { 48.8583701, 2.2944813 }, new[] { 48.8606111, 2.3376440 }, new[] { 48.8529682, 2.3499021 } };
            var route = new Route { Number = 4, Identifier = "PARIS", Comment = "Walk" };
            var tracklog = new Tracklog { Identifier = "TRK 1", Colour = 2 };
            foreach (double[] p in points)
            {
                route.Waypoints.Add(new Waypoint { Latitude = p[0], Longitude = p[1] });
                tracklog.Trackpoints.Add(new Trackpoint { Latitude = p[0], Longitude = p[1] });
            }
            var routes = new RouteCollection();
            routes.Add(route);
            var tracklogs = new TracklogCollection();
            tracklogs.Add(tracklog);

            var device = new GarminDevice();
            device.SaveToShape(routes, m_folder, "RTE", Dorsara.Gis.Shape.Projection.Utm);
            device.SaveToShape(tracklogs, m_folder, "TRK", Dorsara.Gis.Shape.Projection.Utm);

            foreach (string name in new[] { "RTE", "TRK" })
            {
                byte[] shp = File.ReadAllBytes(Path.Combine(m_folder, name + ".shp"));
                // 3 is PolyLine. The single record's type is at 108 and its box at 112 (equal to
                // the file box), then part count 1 at 144, point count 3 at 148, the one part
                // index at 152 and 16-byte X, Y pairs from 156.
                Assert.Equal(3, BitConverter.ToInt32(shp, 32));
                Assert.Equal(3, BitConverter.ToInt32(shp, 108));
                Assert.Equal(1, BitConverter.ToInt32(shp, 144));
                Assert.Equal(3, BitConverter.ToInt32(shp, 148));
                Assert.Equal(Box(shp, 36), Box(shp, 112));
                for (int i = 0; i < 3; i++)
                {
                    // The expected values come from the same conversion, using a UTM projection
                    // built from each point's own latitude and longitude.
                    EastingNorthingCoordinates en = Dorsara.Gis.Convert.ToEastingNorthing(new Wgs84Ellipsoid(),
                        new UtmProjection(points[i][0], points[i][1]), new LatitudeLongitudeCoordinates(points[i][0], points[i][1]));
                    Assert.Equal(en.Easting, BitConverter.ToDouble(shp, 156 + 16 * i));
                    Assert.Equal(en.Northing, BitConverter.ToDouble(shp, 164 + 16 * i));
                    // Saving with a projection writes the projected values back into the objects,
                    // marking them Transformed and setting X and Y.
                    Assert.True(route.Waypoints[i].Transformed && tracklog.Trackpoints[i].Transformed);
                    Assert.Equal(new[] { en.Easting, en.Northing }, new[] { route.Waypoints[i].X, route.Waypoints[i].Y });
                    Assert.Equal(new[] { en.Easting, en.Northing }, new[] { tracklog.Trackpoints[i].X, tracklog.Trackpoints[i].Y });
                }
            }

            List<Dictionary<string, string>> rows;
            Assert.Equal("NMBR N,IDENTIFIER C,COMMENT C", ReadDbf(Path.Combine(m_folder, "RTE.dbf"), out rows));
            Assert.Equal("PARIS", Assert.Single(rows)["IDENTIFIER"]);
            Assert.Equal("IDENTIFIER C,DISPLAY C,COLOUR N", ReadDbf(Path.Combine(m_folder, "TRK.dbf"), out rows));
            Assert.Equal("TRK 1", Assert.Single(rows)["IDENTIFIER"]);
        }

        [Fact]
        public void LongFileNameOrEmptyFolderRefusedAndNothingWritten()
        {
            var waypoints = new WaypointCollection();
            waypoints.Add(new Waypoint { Identifier = "A", Latitude = 1, Longitude = 2 });
            var device = new GarminDevice();

            // A nine-character name is refused, and the folder still does not exist afterwards, so
            // the check happens before anything is created.
            Assert.Throws<InvalidFileName>(() => device.SaveToShape(waypoints, m_folder, "WAYPOINTS", Dorsara.Gis.Shape.Projection.Geographic));
            Assert.False(Directory.Exists(m_folder));

            Directory.CreateDirectory(m_folder);
            // With m_folder as current directory, any file that an empty folder argument placed
            // relative to it would land there and fail Assert.Empty.
            Directory.SetCurrentDirectory(m_folder);
            Assert.Throws<InvalidFileName>(() => device.SaveToShape(waypoints, "", "WPTS", Dorsara.Gis.Shape.Projection.Geographic));
            Assert.Empty(Directory.GetFileSystemEntries(m_folder));
        }

        /// <summary>
        /// Reads four consecutive little-endian doubles from offset, in shapefile box order Xmin,
        /// Ymin, Xmax, Ymax.
        /// </summary>
        private static double[] Box(byte[] bytes, int offset)
        {
            var box = new double[4];
            for (int i = 0; i < 4; i++)
                box[i] = BitConverter.ToDouble(bytes, offset + 8 * i);
            return box;
        }

        /// <summary>
        /// Reads a dBase III file: returns "NAME TYPE,..." and each row as trimmed texts by column.
        /// </summary>
        private static string ReadDbf(string path, out List<Dictionary<string, string>> rows)
        {
            byte[] dbf = File.ReadAllBytes(path);
            // dBase III header: record count at byte 4, header length at 8, record length at 10.
            int count = BitConverter.ToInt32(dbf, 4), headerLength = BitConverter.ToUInt16(dbf, 8), recordLength = BitConverter.ToUInt16(dbf, 10);
            var fields = new List<string>();
            var widths = new List<int>();
            // Field descriptors are 32 bytes each from byte 32 up to the 0x0D terminator, holding
            // an 11-byte NUL-padded name, the type letter at byte 11 and the width at byte 16.
            for (int d = 32; dbf[d] != 0x0D; d += 32)
            {
                fields.Add(Encoding.ASCII.GetString(dbf, d, 11).TrimEnd('\0') + " " + (char)dbf[d + 11]);
                widths.Add(dbf[d + 16]);
            }
            rows = new List<Dictionary<string, string>>();
            for (int r = 0; r < count; r++)
            {
                var row = new Dictionary<string, string>();
                // Records start at headerLength; the first byte of each is the deletion flag,
                // hence the + 1, and fields follow back to back in descriptor order.
                int offset = headerLength + r * recordLength + 1;
                for (int f = 0; f < fields.Count; offset += widths[f], f++)
                    row[fields[f].Split(' ')[0]] = Encoding.ASCII.GetString(dbf, offset, widths[f]).Trim();
                rows.Add(row);
            }
            return string.Join(",", fields);
        }
    }
}
