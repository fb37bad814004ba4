// Downloading over the Garmin serial protocol: Dorsara.Gps.GarminDevice over the serial
// Link against the stand-in unit stubs/garmin-unit/garmin_unit.py, which links a pseudo-terminal as
// COM1 in a temp folder made the working directory (Mono opens SerialPort "COM1" as ./COM1).
// The add-in's protocol path runs through ZennoMex.RetrieveGPSData in the stand-in host.
// Needs stubs/bin/libptyshim.so in LD_PRELOAD of the test process (Mono's modem-line ioctls on a
// pty) and an X display (xvfb-run).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;
using Dorsara.Gps;
using ESRI.ArcGISExplorer.Geometry;
using ESRI.ArcGISExplorer.Mapping;
using Xunit;
using Host = ESRI.ArcGISExplorer.Application.Application;

namespace Dorsara.Tests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so each test gets its own temp folder and working
    /// directory. StartUnit starts the python unit process per test, and Dispose stops it even when
    /// a test fails part-way.
    /// </summary>
    public class GarminDeviceTests : IDisposable
    {
        /// <summary>
        /// Linux signal numbers for libc kill. SIGSTOP freezes the unit process so the serial link
        /// gets no replies, SIGCONT resumes it, and SIGTERM ends it.
        /// </summary>
        private const int SIGTERM = 15, SIGCONT = 18, SIGSTOP = 19;

        /// <summary>
        /// Written to unit.gpx before each test. Tests that need other data overwrite the file
        /// before StartUnit, since the script reads the path it is given on its command line. One
        /// waypoint has a southern latitude and the second trackpoint has a western longitude, so
        /// signs are checked on both axes.
        /// </summary>
        private const string UnitGpx =
            "<gpx xmlns='http://www.topografix.com/GPX/1/1' version='1.1'>" +
            "<wpt lat='46.505123' lon='7.255987'><ele>1520.5</ele><time>2024-05-01T12:00:00Z</time><name>HUT</name><cmt>Mountain hut</cmt></wpt>" +
            "<wpt lat='-33.856784' lon='151.215297'><ele>4</ele><name>OPERA</name><cmt>Harbour</cmt></wpt>" +
            "<trk><name>Ridge walk</name><trkseg>" +
            "<trkpt lat='46.5' lon='7.25'><ele>1500</ele><time>2024-05-01T12:00:00Z</time></trkpt>" +
            "<trkpt lat='46.51' lon='-7.26'><ele>1550.25</ele><time>2024-05-01T13:00:00Z</time></trkpt></trkseg></trk></gpx>";

        /// <summary>
        /// Format "N" gives 32 hex digits without dashes, so each instance gets its own folder
        /// under the temp path.
        /// </summary>
        private readonly string m_dir = Path.Combine(Path.GetTempPath(), "garmin-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Kept so Dispose can restore the process-wide working directory.
        /// </summary>
        private readonly string m_oldDir = Environment.CurrentDirectory;
        /// <summary>
        /// Null until StartUnit runs and again after StopUnit, so Dispose can call StopUnit whether
        /// or not a unit was started.
        /// </summary>
        private Process m_unit;

        public GarminDeviceTests()
        {
            Directory.CreateDirectory(m_dir);
            File.WriteAllText(Path.Combine(m_dir, "unit.gpx"), UnitGpx);
            // This is a process-wide change: the relative port name COM1 now resolves inside
            // m_dir, where the unit makes its link.
            Environment.CurrentDirectory = m_dir;
        }

        public void Dispose()
        {
            // Restored before m_dir is deleted, so the process is not left working in a removed
            // folder.
            Environment.CurrentDirectory = m_oldDir;
            // The unit process is ended before its folder is removed.
            StopUnit();
            Directory.Delete(m_dir, true);
        }

        [Fact]
        public void ProductInfoWaypointsAndTrackComeFromTheUnit()
        {
            StartUnit();
            GarminDevice device = new GarminDevice();

            ProductInfo info = device.GetProductInfo();
            WaypointCollection waypoints = device.GetWaypoints();
            TracklogCollection tracklogs = device.GetTracklogs();

            // The first three values match the arguments StartUnit passes on the script's command
            // line.
            Assert.Equal(new object[] { 321, "270", "Test unit 2.70", "P000 L001 A010 A100 D110 A301 D310 D301" },
                new object[] { info.ProductId, info.SoftwareVersion, info.ProductDescription, info.ProtocolTable });
            Assert.Equal(2, waypoints.Count);
            AssertWaypoint(waypoints[0], "HUT", "Mountain hut", 46.505123, 7.255987, 1520.5f);
            AssertWaypoint(waypoints[1], "OPERA", "Harbour", -33.856784, 151.215297, 4f);
            Tracklog track = tracklogs[0];
            Assert.Equal(1, tracklogs.Count);
            Assert.Equal("Ridge walk", track.Identifier);
            Assert.Equal(2, track.Trackpoints.Count);
            // Seconds since 1989-12-31 00:00 UTC: 2024-05-01 12:00 and 13:00 UTC.
            AssertTrackpoint(track.Trackpoints[0], 46.5, 7.25, 1500f, 1083499200);
            AssertTrackpoint(track.Trackpoints[1], 46.51, -7.26, 1550.25f, 1083502800);
        }

        [Fact]
        public void AddInShowsTheUnitsWaypointsAndTrackUnderGpsLogsAndSavesThem()
        {
            XNamespace gpx = "http://www.topografix.com/GPX/1/1";
            string saved = Path.Combine(m_dir, "unit-log.gpx");
            StartUnit();
            // A fresh, empty map display, so the single-child checks below see only what the
            // add-in added.
            Host.ActiveMapDisplay = new MapDisplay();

            // SaveAs is given the saved path, and the assertions below read the GPX file back from
            // it.
            AddInTests.Click(form => AddInTests.SaveAs(form, saved), new List<string>());

            XDocument file = XDocument.Load(saved);
            Assert.Equal(new[] { "HUT", "OPERA" }, file.Descendants(gpx + "wpt").Select(w => (string)w.Element(gpx + "name")));
            Assert.Equal("Ridge walk", (string)file.Descendants(gpx + "trk").Single().Element(gpx + "name"));
            Assert.Equal(2, file.Descendants(gpx + "trkpt").Count());
            // The map holds one top-level folder named GPS Logs. It holds one folder, whose notes
            // are the waypoints in unit order followed by the track.
            Folder logs = (Folder)Host.ActiveMapDisplay.Map.ChildItems.Single();
            Assert.Equal("GPS Logs", logs.Name);
            Note[] notes = ((Folder)logs.ChildItems.Single()).ChildItems.Cast<Note>().ToArray();
            Assert.Equal(new[] { "HUT", "OPERA", "Ridge walk" }, notes.Select(n => n.Name));
            Assert.Equal(new[] { "Marker.Flag.Green", "Marker.Flag.Green", "Line.Solid.Orange" }, notes.Select(n => n.Graphic.Symbol.Name));
            // Point.Y carries latitude and X carries longitude, so the check that line[1].X is
            // -7.26 shows that a western longitude keeps its sign.
            Point hut = (Point)notes[0].Graphic.Geometry;
            Assert.InRange(hut.Y, 46.505123 - 1e-6, 46.505123 + 1e-6);
            Point[] line = ((Polyline)notes[2].Graphic.Geometry).Points.ToArray();
            Assert.Equal(2, line.Length);
            Assert.InRange(line[1].X, -7.26 - 1e-6, -7.26 + 1e-6);
        }

        [Fact]
        public void AddInWritesGpxThatLoadsBackUnderADecimalCommaCulture()
        {
            XNamespace gpx = "http://www.topografix.com/GPX/1/1";
            string saved = Path.Combine(m_dir, "unit-log.gpx");
            // In the GPX source, &amp; and &lt;/&gt; are escapes, so the unit sends FISH&CHIP and
            // Ridge <walk>. The saved file loads and reads back these names only if the writer
            // escapes them again.
            File.WriteAllText(Path.Combine(m_dir, "unit.gpx"), UnitGpx.Replace(">HUT<", ">FISH&amp;CHIP<").Replace("Ridge walk", "Ridge &lt;walk&gt;"));
            StartUnit();
            Host.ActiveMapDisplay = new MapDisplay();
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // Under de-DE, 1520.5 formats as 1520,5. The culture is restored in finally, so a
            // failing click does not leave it changed for later tests on this thread.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                AddInTests.Click(form => AddInTests.SaveAs(form, saved), new List<string>());
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }

            XDocument file = XDocument.Load(saved);
            XElement fish = file.Descendants(gpx + "wpt").First();
            Assert.Equal("FISH&CHIP", (string)fish.Element(gpx + "name"));
            // XmlConvert parses only the invariant XML number format, so a comma-formatted value
            // throws here instead of being read as a wrong number.
            Assert.InRange(XmlConvert.ToDouble((string)fish.Attribute("lat")), 46.505123 - 1e-6, 46.505123 + 1e-6);
            Assert.Equal(1520.5, XmlConvert.ToDouble((string)fish.Element(gpx + "ele")));
            Assert.Equal("Ridge <walk>", (string)file.Descendants(gpx + "trk").Single().Element(gpx + "name"));
            // The return value is unused: the call throws unless the metadata time is a valid xsd
            // dateTime.
            XmlConvert.ToDateTime((string)file.Root.Element(gpx + "metadata").Element(gpx + "time"), XmlDateTimeSerializationMode.Utc);
            // The times must come out in UTC with a Z suffix, exactly as in the unit's file, and
            // not shifted to local time.
            Assert.Equal(new[] { "2024-05-01T12:00:00Z", "2024-05-01T13:00:00Z" }, file.Descendants(gpx + "trkpt").Select(t => (string)t.Element(gpx + "time")));
            Note[] notes = ((Folder)((Folder)Host.ActiveMapDisplay.Map.ChildItems.Single()).ChildItems.Single()).ChildItems.Cast<Note>().ToArray();
            Assert.Equal(new[] { "FISH&CHIP", "OPERA", "Ridge <walk>" }, notes.Select(n => n.Name));
            Assert.InRange(((Polyline)notes[2].Graphic.Geometry).Points[1].Y, 46.51 - 1e-6, 46.51 + 1e-6);
        }

        [Fact]
        public void AddInSavesAndFilesTheWaypointsOfAUnitWithoutTracks()
        {
            XNamespace gpx = "http://www.topografix.com/GPX/1/1";
            string saved = Path.Combine(m_dir, "unit-log.gpx");
            // Cuts UnitGpx at its <trk> element and closes the root again, leaving the two
            // waypoints and no track.
            File.WriteAllText(Path.Combine(m_dir, "unit.gpx"), UnitGpx.Substring(0, UnitGpx.IndexOf("<trk>")) + "</gpx>");
            StartUnit();
            Host.ActiveMapDisplay = new MapDisplay();

            AddInTests.Click(form => AddInTests.SaveAs(form, saved), new List<string>());

            Assert.Equal(new[] { "HUT", "OPERA" }, XDocument.Load(saved).Descendants(gpx + "wpt").Select(w => (string)w.Element(gpx + "name")));
            Note[] notes = ((Folder)((Folder)Host.ActiveMapDisplay.Map.ChildItems.Single()).ChildItems.Single()).ChildItems.Cast<Note>().ToArray();
            // Only the first two notes are checked; the number of notes is not asserted.
            Assert.Equal(new[] { "HUT", "OPERA" }, notes.Take(2).Select(n => n.Name));
        }

        [Fact]
        public void NoUnitAnsweringEndsEachCallInTheLibrarysErrorWithThePortClosed()
        {
            // One device is used for all three phases, so the last phase shows that the same
            // instance works again after the earlier failures.
            GarminDevice device = new GarminDevice();
            Action[] calls = { () => device.GetProductInfo(), () => device.GetWaypoints(), () => device.GetTracklogs() };

            // No COM1.
            foreach (Action call in calls)
            {
                // With no COM1 in the working directory, each call must throw
                // DataTransferException within 2 s.
                AssertFailsWithin(call, 2);
            }

            // COM1 there, the unit stopped: no ACK comes within the link's 2 s.
            StartUnit();
            // COM1 is a symlink. Its target is the pty device path that DescriptorsOn compares
            // each open descriptor against.
            string tty = ReadLink("COM1");
            kill(m_unit.Id, SIGSTOP);
            foreach (Action call in calls)
            {
                AssertFailsWithin(call, 4);
                // After each failed call this process must hold no descriptor on the pty, which
                // shows the port is closed on the error path.
                Assert.Equal(0, DescriptorsOn(tty));
            }

            // The unit going on: the next call works.
            kill(m_unit.Id, SIGCONT);
            // This succeeds only if the earlier failures left nothing that stops COM1 from being
            // opened again.
            Assert.Equal(321, device.GetProductInfo().ProductId);
            Assert.Equal(2, device.GetWaypoints().Count);
        }

        /// <summary>
        /// Latitude and longitude are compared within 1e-6 degrees. Altitude is a float compared
        /// exactly, which holds for the values used here, such as 1520.5, that a float stores
        /// exactly.
        /// </summary>
        private static void AssertWaypoint(Waypoint waypoint, string identifier, string comment, double latitude, double longitude, float altitude)
        {
            Assert.Equal(identifier, waypoint.Identifier);
            Assert.Equal(comment, waypoint.Comment);
            Assert.InRange(waypoint.Latitude, latitude - 1e-6, latitude + 1e-6);
            Assert.InRange(waypoint.Longitude, longitude - 1e-6, longitude + 1e-6);
            Assert.Equal(altitude, waypoint.Altitude);
        }

        /// <summary>
        /// time is compared exactly with the trackpoint's Time, an integer count of seconds.
        /// </summary>
        private static void AssertTrackpoint(Trackpoint point, double latitude, double longitude, float altitude, int time)
        {
            Assert.InRange(point.Latitude, latitude - 1e-6, latitude + 1e-6);
            Assert.InRange(point.Longitude, longitude - 1e-6, longitude + 1e-6);
            Assert.Equal(altitude, point.Altitude);
            Assert.Equal(time, point.Time);
        }

        /// <summary>
        /// The elapsed time covers the whole call, so a call that throws only after hanging past
        /// the limit still fails the test.
        /// </summary>
        private static void AssertFailsWithin(Action call, double seconds)
        {
            Stopwatch watch = Stopwatch.StartNew();
            Assert.Throws<DataTransferException>(call);
            Assert.InRange(watch.Elapsed.TotalSeconds, 0, seconds);
        }

        /// <summary>
        /// Starts the stand-in unit on m_dir/unit.gpx and waits for its COM1.
        /// </summary>
        private void StartUnit([CallerFilePath] string thisFile = "")
        {
            // CallerFilePath gives this source file's compile-time path, so the script is found
            // relative to the source tree rather than the build output.
            string script = Path.Combine(Path.GetDirectoryName(thisFile), "..", "..", "stubs", "garmin-unit", "garmin_unit.py");
            // The script and file paths are quoted so a temp path with spaces stays one argument.
            // The last three options set the product info that the first test expects back.
            m_unit = Process.Start(new ProcessStartInfo("python3",
                "\"" + script + "\" \"" + m_dir + "\" \"" + Path.Combine(m_dir, "unit.gpx") + "\" --product-id 321 --software-version 270 --description \"Test unit 2.70\"")
                { UseShellExecute = false });
            Stopwatch watch = Stopwatch.StartNew();
            // Polls every 50 ms until the unit has made COM1, failing the test after 10 s. m_unit
            // is already set, so Dispose still stops the process.
            while (!File.Exists(Path.Combine(m_dir, "COM1")))
            {
                Assert.True(watch.Elapsed.TotalSeconds < 10, "the stand-in unit made no COM1");
                System.Threading.Thread.Sleep(50);
            }
        }

        private void StopUnit()
        {
            if (m_unit != null)
            {
                // A stopped process keeps SIGTERM pending, so it is continued first. Otherwise
                // WaitForExit would sit out its full timeout after a test that sent SIGSTOP.
                kill(m_unit.Id, SIGCONT);
                kill(m_unit.Id, SIGTERM);
                // Returns after 5 s even if the process is still running; the handle is released
                // either way.
                m_unit.WaitForExit(5000);
                m_unit.Dispose();
                m_unit = null;
            }
        }

        /// <summary>
        /// How many of this process's file descriptors are open on device.
        /// </summary>
        private static int DescriptorsOn(string device)
        {
            int count = 0;
            // On Linux each entry in /proc/self/fd is a symlink from an open descriptor to the
            // file or device it refers to.
            foreach (string fd in Directory.GetFiles("/proc/self/fd"))
            {
                if (ReadLink(fd) == device)
                {
                    count++;
                }
            }
            return count;
        }

        private static string ReadLink(string path)
        {
            byte[] buffer = new byte[4096];
            // readlink returns a byte count without a terminating NUL and -1 on error, so only
            // that many bytes are decoded, and an error gives null.
            int length = readlink(path, buffer, buffer.Length);
            return length < 0 ? null : Encoding.UTF8.GetString(buffer, 0, length);
        }

        [DllImport("libc", SetLastError = true)]
        private static extern int kill(int pid, int sig);

        [DllImport("libc", SetLastError = true)]
        private static extern int readlink(string path, byte[] buffer, int size);
    }
}
