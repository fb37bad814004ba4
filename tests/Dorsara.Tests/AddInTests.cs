// The add-in's button in the stand-in host: ZennoMex.RetrieveGPSData.OnClick with no unit
// on COM1, a folder presented as a Garmin USB disk through the USBNames stand-in
// (stubs/USBNames/present-disk.sh), and the save dialog and message box answered in-process.
// Needs MONO_IOMAP=all (the add-in builds paths with backslashes) and an X display (xvfb-run).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Xml.Linq;
using ESRI.ArcGISExplorer.Geometry;
using ESRI.ArcGISExplorer.Mapping;
using Xunit;
using Host = ESRI.ArcGISExplorer.Application.Application;

// The tests share the process's working directory (SaveToShape and the COM1 tests change it), its
// environment and the host's one map, so they all run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Dorsara.Tests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so the constructor and Dispose bracket every
    /// test. Each test gets its own temporary folder and an empty map, and leaves no root variable
    /// set.
    /// </summary>
    public class AddInTests : IDisposable
    {
        /// <summary>
        /// The saved file is searched in the GPX 1.1 namespace. Elements written under any other
        /// namespace would match nothing, and the names and counts below would come out empty.
        /// </summary>
        private static readonly XNamespace Gpx = "http://www.topografix.com/GPX/1/1";
        /// <summary>
        /// The "N" format writes the GUID as 32 hex digits with no hyphens, so each instance works
        /// in a folder of its own under the temp path.
        /// </summary>
        private readonly string m_dir = Path.Combine(Path.GetTempPath(), "addin-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Click adds one entry per window the button opens. Tests compare the whole list, so an
        /// unexpected extra window fails them.
        /// </summary>
        private readonly List<string> m_shown = new List<string>();

        public AddInTests()
        {
            Directory.CreateDirectory(Path.Combine(m_dir, "out"));
            // Replacing the host's display starts each test with an empty map, so the ChildItems
            // checks see only what this test's click filed.
            Host.ActiveMapDisplay = new MapDisplay();
        }

        public void Dispose()
        {
            // With the variable cleared, UsbManager goes back to looking under "/".
            Environment.SetEnvironmentVariable("USBNAMES_ROOT", null);
            Directory.Delete(m_dir, true);
        }

        [Fact]
        public void UsbDiskTrackAndInRangeWaypointsAreSavedAndFiledOnTheMap()
        {
            // The disk holds a three-point track over 1-2 May, plus waypoint files last written on
            // 1 May, 2 May and 5 May.
            PresentGarminDisk();
            string saved = Path.Combine(m_dir, "out", "x.gpx");

            Click(form => SaveAs(form, saved), m_shown);

            // Only one window is expected: the save dialog with this caption, with no message box
            // after it.
            Assert.Equal(new[] { "Save gpx file" }, m_shown);
            XDocument gpx = XDocument.Load(saved);
            // Hut and Lake are expected, in that order; Old, written three days after the track's
            // last point, is not.
            Assert.Equal(new[] { "Hut", "Lake" }, gpx.Descendants(Gpx + "wpt").Select(w => (string)w.Element(Gpx + "name")));
            Assert.Equal("Ridge walk", (string)gpx.Descendants(Gpx + "trk").Single().Element(Gpx + "name"));
            Assert.Equal(3, gpx.Descendants(Gpx + "trkpt").Count());

            // The map should hold one folder, "GPS Logs", which holds one folder named after the
            // saved file without its extension ("x" from x.gpx).
            Folder logs = (Folder)Host.ActiveMapDisplay.Map.ChildItems.Single();
            Folder x = (Folder)logs.ChildItems.Single();
            Assert.Equal("GPS Logs", logs.Name);
            Assert.Equal("x", x.Name);
            Note[] notes = x.ChildItems.Cast<Note>().ToArray();
            Assert.Equal(new[] { "Hut", "Lake", "Ridge walk" }, notes.Select(n => n.Name));
            Point hut = (Point)notes[0].Graphic.Geometry;
            // Y, X and Z carry the latitude, longitude and elevation that WaypointFile wrote as
            // text. Exact comparison holds because each value parses from the same digits as these
            // literals.
            Assert.Equal(new[] { 46.505, 7.255, 1520 }, new[] { hut.Y, hut.X, hut.Z });
            // Each waypoint's popup should carry the cmt number from its file.
            Assert.Equal(new[] { "1083412800", "1083499200" }, notes.Take(2).Select(n => n.Popup.Content));
            // Symbols are compared by name, because each stock symbol read gives a new Symbol.
            Assert.All(notes.Take(2), n => Assert.Equal("Marker.Flag.Green", n.Graphic.Symbol.Name));
            Assert.Equal("Line.Solid.Orange", notes[2].Graphic.Symbol.Name);
            // The polyline's X values are the three trkpt longitudes, in file order.
            Assert.Equal(new[] { 7.25, 7.26, 7.27 }, ((Polyline)notes[2].Graphic.Geometry).Points.Select(p => p.X));
        }

        [Fact]
        public void UsbDiskTrackWithoutPointsIsSavedAndFiledWithNoWaypoints()
        {
            PresentGarminDisk();
            // This runs after the disk is presented and replaces the track with a named one whose
            // only segment is empty.
            File.WriteAllText(Path.Combine(m_dir, "disk", "Garmin", "GPX", "Current", "Current.gpx"),
                "<gpx xmlns='http://www.topografix.com/GPX/1/1' version='1.1'><trk><name>Rest day</name><trkseg></trkseg></trk></gpx>");
            string saved = Path.Combine(m_dir, "out", "x.gpx");

            Click(form => SaveAs(form, saved), m_shown);

            XDocument gpx = XDocument.Load(saved);
            // No wpt elements are expected, though all three waypoint files are still on the disk.
            Assert.Empty(gpx.Descendants(Gpx + "wpt"));
            Assert.Equal("Rest day", (string)gpx.Descendants(Gpx + "trk").Single().Element(Gpx + "name"));
            Folder x = (Folder)((Folder)Host.ActiveMapDisplay.Map.ChildItems.Single()).ChildItems.Single();
            Assert.Equal(new[] { "Rest day" }, x.ChildItems.Select(n => n.Name));
        }

        [Fact]
        public void NoUnitAndNoGarminDiskShowsTheErrorAndLeavesMapAndDiskAlone()
        {
            Directory.CreateDirectory(Path.Combine(m_dir, "root", "proc"));
            Directory.CreateDirectory(Path.Combine(m_dir, "root", "sys", "block"));
            // An empty mount table: UsbManager reads no lines and returns no disks.
            File.WriteAllText(Path.Combine(m_dir, "root", "proc", "mounts"), "");
            Environment.SetEnvironmentVariable("USBNAMES_ROOT", Path.Combine(m_dir, "root"));

            // The only window expected is the message box, which Close dismisses.
            Click(form => form.Close(), m_shown);

            // The entry is in Click's "caption: text" form.
            Assert.Equal(new[] { "ERROR: No compatible USB device found." }, m_shown);
            Assert.Empty(Host.ActiveMapDisplay.Map.ChildItems);
        }

        [Fact]
        public void SaveWithEmptyNameThenCancelWritesNothingAndLeavesTheMap()
        {
            PresentGarminDisk();

            // Save is clicked with the name box empty. The dialog is expected to stay open, so
            // Cancel can then close it.
            Click(form => { DialogButton(form, "Save").PerformClick(); DialogButton(form, "Cancel").PerformClick(); }, m_shown);

            Assert.Equal(new[] { "Save gpx file" }, m_shown);
            Assert.Empty(Directory.GetFiles(Path.Combine(m_dir, "out")));
            Assert.Empty(Host.ActiveMapDisplay.Map.ChildItems);
        }

        /// <summary>
        /// Clicks the button; each window it opens is noted in shown (a message box as
        /// "caption: text") and handed to answer. A window opened over another one is not
        /// expected: both are closed, so that the test fails instead of waiting.
        /// </summary>
        internal static void Click(Action<Form> answer, List<string> shown)
        {
            // A Windows Forms timer ticks on the thread running the message loop. OnClick's modal
            // dialogs pump messages while they wait, so these ticks arrive while OnClick is
            // blocked in them.
            Timer timer = new Timer { Interval = 200 };
            // Each form is noted and answered once; a dialog still open on a later tick is passed
            // over.
            HashSet<Form> answered = new HashSet<Form>();
            timer.Tick += (sender, e) =>
            {
                Form[] open = Application.OpenForms.Cast<Form>().Where(f => f.Visible).ToArray();
                // The last form not yet answered, which is the newest one.
                Form form = open.LastOrDefault(f => !answered.Contains(f));
                if (form == null)
                {
                    return;
                }
                answered.Add(form);
                // A form with a non-public instance field msgbox_text is taken to be a message
                // box, and its text is read by reflection. For other forms the null-conditional
                // call leaves text null.
                object text = form.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)?.GetValue(form);
                shown.Add(text == null ? form.Text : form.Text + ": " + text);
                // With one open form this loop does nothing. Otherwise every form but the first is
                // closed, newest first, each through BeginInvoke, so the close runs after this
                // tick returns.
                foreach (Form over in open.Reverse().Where(f => f != open[0]))
                {
                    over.BeginInvoke(new Action(over.Close));
                }
                // With one open form, the answer is queued on it. Otherwise the first form closes
                // too, so every modal loop ends, OnClick returns, and the test fails on m_shown
                // instead of hanging.
                open[0].BeginInvoke(open.Length == 1 ? (Action)(() => answer(form)) : open[0].Close);
            };
            timer.Start();
            try
            {
                new ZennoMex.RetrieveGPSData().OnClick();
            }
            finally
            {
                // The timer is stopped in finally, so a click that throws leaves nothing ticking
                // into the next test.
                timer.Stop();
            }
        }

        /// <summary>
        /// Types the file's full path into the save dialog and clicks Save.
        /// </summary>
        internal static void SaveAs(Form dialog, string file)
        {
            // The file name box is the one combo box the user can type into; the file type box is
            // a drop-down list. Single throws unless exactly one matches. A full path makes the
            // dialog's current folder irrelevant.
            dialog.Controls.OfType<ComboBox>().Single(c => c.DropDownStyle != ComboBoxStyle.DropDownList).Text = file;
            DialogButton(dialog, "Save").PerformClick();
        }

        private static Button DialogButton(Form dialog, string text)
        {
            // Single throws if the dialog has no button with this text or more than one.
            return dialog.Controls.OfType<Button>().Single(b => b.Text == text);
        }

        /// <summary>
        /// Lays out m_dir/disk as a Garmin unit's disk (a track over 1-2 May 2024 in its output
        /// file, waypoint files in its input folder written on 1 May, 2 May and 5 May) and presents
        /// it as mounted through the USBNames stand-in.
        /// </summary>
        private void PresentGarminDisk([CallerFilePath] string thisFile = "")
        {
            string disk = Path.Combine(m_dir, "disk");
            Directory.CreateDirectory(Path.Combine(disk, "Garmin", "GPX", "Current"));
            // The device description names two GPX locations: Current.gpx, marked OutputFromUnit,
            // and the .gpx files of its parent folder, marked InputToUnit.
            File.WriteAllText(Path.Combine(disk, "Garmin", "GarminDevice.xml"),
                "<Device xmlns='http://www.garmin.com/xmlschemas/GarminDevice/v2'><MassStorageMode><DataType><Name>GPSData</Name>" +
                "<File><Location><Path>Garmin/GPX/Current</Path><BaseName>Current</BaseName><FileExtension>gpx</FileExtension></Location><TransferDirection>OutputFromUnit</TransferDirection></File>" +
                "<File><Location><Path>Garmin/GPX</Path><FileExtension>gpx</FileExtension></Location><TransferDirection>InputToUnit</TransferDirection></File>" +
                "</DataType></MassStorageMode></Device>");
            // Points at 12:00 and 13:00 UTC on 1 May and 12:00 UTC on 2 May, with elevations 1500,
            // 1550 and 1600.
            File.WriteAllText(Path.Combine(disk, "Garmin", "GPX", "Current", "Current.gpx"),
                "<gpx xmlns='http://www.topografix.com/GPX/1/1' version='1.1'><trk><name>Ridge walk</name><trkseg>" +
                "<trkpt lat='46.5' lon='7.25'><ele>1500</ele><time>2024-05-01T12:00:00Z</time></trkpt>" +
                "<trkpt lat='46.51' lon='7.26'><ele>1550</ele><time>2024-05-01T13:00:00Z</time></trkpt>" +
                "<trkpt lat='46.52' lon='7.27'><ele>1600</ele><time>2024-05-02T12:00:00Z</time></trkpt></trkseg></trk></gpx>");
            // The last argument becomes the file's last-write time. Since the DateTime has no
            // kind, it is taken as local time.
            WaypointFile(disk, "Hut", "46.505", "7.255", "1520", 1083412800, new DateTime(2024, 5, 1, 15, 0, 0));
            WaypointFile(disk, "Lake", "46.515", "7.265", "1580", 1083499200, new DateTime(2024, 5, 2, 9, 0, 0));
            WaypointFile(disk, "Old", "45", "7", "400", 1083844800, new DateTime(2024, 5, 5, 12, 0, 0));

            // CallerFilePath fills thisFile with this source file's build-time path, so the script
            // is found two folders up in the source tree, not beside the test assembly.
            string script = Path.Combine(Path.GetDirectoryName(thisFile), "..", "..", "stubs", "USBNames", "present-disk.sh");
            // The script gets the root folder to build and the disk folder to present, each quoted
            // so paths with spaces still work.
            using (Process run = Process.Start(new ProcessStartInfo("sh", "\"" + script + "\" \"" + Path.Combine(m_dir, "root") + "\" \"" + disk + "\"") { UseShellExecute = false }))
            {
                run.WaitForExit();
                // A failing script stops the test here, before any click.
                Assert.Equal(0, run.ExitCode);
            }
            // This is set only after the script has built the root, so UsbManager reads that
            // folder's mount table and sysfs tree in place of "/".
            Environment.SetEnvironmentVariable("USBNAMES_ROOT", Path.Combine(m_dir, "root"));
        }

        private static void WaypointFile(string disk, string name, string lat, string lon, string ele, int timestamp, DateTime written)
        {
            string file = Path.Combine(disk, "Garmin", "GPX", name + ".gpx");
            // Each file holds one wpt whose cmt is the timestamp.
            File.WriteAllText(file, "<gpx xmlns='http://www.topografix.com/GPX/1/1' version='1.1'><wpt lat='" + lat + "' lon='" + lon + "'><ele>" + ele +
                "</ele><name>" + name + "</name><cmt>" + timestamp + "</cmt></wpt></gpx>");
            // The time is set after writing, because writing the file sets its last-write time to
            // the present.
            File.SetLastWriteTime(file, written);
        }
    }
}
