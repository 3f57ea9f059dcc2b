/*
 * Checks that captures written by the project's own exporters read back through importFromFile,
 * layout by layout, with points, holds, mask, markers and settings intact. Other tests check bad
 * data, zoom, import stepping and removal, the overlay mean and GPX geotagging with its cache. The
 * window tests open SAMainWnd through MainWindowTests helpers. These helpers answer dialogs from a
 * queue, click private controls and invoke protected event methods by reflection. Each test works
 * in its own temp folder, removed by Dispose, and builds its own analyzer, so no state carries
 * from one test to the next.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using SpectrumAnalyzerControl;
using Xunit;

namespace SpectrumAnalyzerControl.Tests
{
    /// <summary>
    /// The .scc reader (importFromFile) against the project's own writers, and GPX geotagging.
    /// </summary>
    public class ImportTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own uniquely named
        /// folder.
        /// </summary>
        readonly string _dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "import_tests_" + Guid.NewGuid().ToString("N"))).FullName;

        public void Dispose()
        {
            // The folder is deleted recursively, taking with it every .scc, .csv, .gpx and helper
            // file the test wrote.
            Directory.Delete(_dir, true);
        }

        static GarverenSpectrumAnalyzer newSA()
        {
            // Every test builds a fresh analyzer, so imports, tracks and overlays never leak
            // between tests.
            return new GarverenSpectrumAnalyzer(null, null, null, null, COMServerType.Olimex, 23);
        }

        internal static Point[] trace(int start, int step, int count, int level)
        {
            Point[] p = new Point[count];
            // Frequencies rise by step from start. Levels drop from level by (i*7)%23, so they
            // stay between level-22 and level and vary from point to point: with level -60, i = 4
            // gives -65.
            for (int i = 0; i < count; i++) p[i] = new Point(start + i * step, level - (i * 7) % 23);
            return p;
        }

        /// <summary>
        /// Writes the points as a .scc of the family with the project's own writer (which stamps the
        /// time of writing).
        /// </summary>
        internal static void writeScc(string path, SpectrumFamily family, Point[] points)
        {
            DateTime time = DateTime.Now;
            // The device is picked from the family so the exported header matches the layout under
            // test.
            SC_Device device = family == SpectrumFamily.V1 ? SC_Device.SC_6_12 : family == SpectrumFamily.V2 ? SC_Device.SC_2_8_V2 : SC_Device.SC_0_3_3;
            // The frequency step is taken from the first two points, so points needs at least two
            // entries with even spacing.
            SCC_IMPORT s = new SCC_IMPORT(Path.GetFileName(path), family, points[1].X - points[0].X, RBW.RBW_300, VBW.VBW_100, 0, 0, 0, "", time,
                points, 0, -1, 1, 0, time, null, float.NaN, float.NaN, SCCImportTrace.Normal, device, Detector.MAX, -110, -30);
            // The last argument is the frequency of the last point, the end of the sweep.
            File.WriteAllBytes(path, s.exportToFile(float.NaN, float.NaN, float.NaN, points[points.Length - 1].X));
        }

        static SCC_IMPORT read(byte[] data)
        {
            // Every read goes through a fresh analyzer, so nothing earlier in the test can affect
            // how the bytes are parsed.
            return newSA().importFromFile("t.scc", data, DateTime.Now, "t.scc", false);
        }

        // Imports hold the level without the file's offset; the analyzer adds it back on screen.
        static void assertLevels(Point[] written, int offset, Point[] read)
        {
            // For example, a written level of -60 with offset 3 must read back as -63, with the
            // frequency unchanged.
            Assert.Equal(written.Length, read.Length);
            for (int i = 0; i < written.Length; i++)
                Assert.Equal(new Point(written[i].X, written[i].Y - offset), read[i]);
        }

        [Fact]
        public void V1LayoutReadsBack()
        {
            Point[] p = trace(24000000, 500, 41, -60);
            SCC_IMPORT w = new SCC_IMPORT("a", SpectrumFamily.V1, 500, RBW.RBW_300, VBW.VBW_100, 0, 0, 0, "", DateTime.Now,
                p, 3, -1, 1, 0, DateTime.Now, null, float.NaN, float.NaN, SCCImportTrace.Normal, SC_Device.SC_24_40, Detector.MAX, -110, -30);
            // Marker, PiB frequency and PiB bandwidth are written as distinct values, so a field
            // read from the wrong place would fail its own assertion.
            SCC_IMPORT r = read(w.exportToFile(24003000, 24010000, 2000, 24020000));

            Assert.Equal(SpectrumFamily.V1, r.Family);
            Assert.Equal(SCCImportTrace.Normal, r.TraceType);
            assertLevels(p, 3, r.Points);
            Assert.Equal(3, r.Offset);
            Assert.Equal(24003000, r.MarkerFrequency);
            Assert.Equal(24010000, r.PiBFreq);
            Assert.Equal(2000, r.PiBBw);
            Assert.Equal(-110, r.MinL);
            Assert.Equal(-30, r.MaxL);
            // The capture time is compared loosely against now, since it was stamped when the test
            // ran.
            Assert.True(Math.Abs((r.SccTime - DateTime.Now).TotalMinutes) < 2);
        }

        [Fact]
        public void EbandLayoutReadsBackMaxHold()
        {
            Point[] p = trace(71000000, 2500, 21, -70);
            SCC_IMPORT w = new SCC_IMPORT("b", SpectrumFamily.Eband, 2500, RBW.RBW_300, VBW.VBW_100, 0, 0, 0, "", DateTime.Now,
                p, p, p, -2, 57, 0, DateTime.Now, null, float.NaN, float.NaN, SC_Device.SC_70_87, Detector.MAX, SCCImportTrace.MaxHold, -120, -20);
            // This layout has its own exporter, which takes only marker, PiB frequency and PiB
            // bandwidth; the hold trace and draw number come from the constructor.
            SCC_IMPORT r = read(w.exportToFileEband(float.NaN, 71020000, 10000));

            Assert.Equal(SpectrumFamily.Eband, r.Family);
            Assert.Equal(SCCImportTrace.MaxHold, r.TraceType);
            Assert.Equal(57, r.DrawNumber);
            // A negative offset is used here, so levels read back 2 higher than written.
            assertLevels(p, -2, r.MaxHoldPoints);
            Assert.Equal(71020000, r.PiBFreq);
            Assert.Equal(10000, r.PiBBw);
        }

        [Fact]
        public void Sub3LayoutReadsBackEveryPointAndSettings()
        {
            Point[] p = trace(433000, 100, 51, -80);
            SCC_IMPORT w = new SCC_IMPORT("c", SpectrumFamily.Sub3, 100, RBW.RBW_30, VBW.VBW_10, 9, 4, 1, "", DateTime.Now,
                p, 2, -1, 1, 0, DateTime.Now, null, float.NaN, float.NaN, SCCImportTrace.Normal, SC_Device.SC_0_3_3, Detector.MIN, -110, -30);
            // Attenuation, gain, LNA, RBW, VBW and detector are all set to values other than the
            // defaults used elsewhere, so each can be seen reading back.
            SCC_IMPORT r = read(w.exportToFileSub3(433500, float.NaN, float.NaN, 438000));

            Assert.Equal(SpectrumFamily.Sub3, r.Family);
            assertLevels(p, 2, r.Points);
            Assert.Equal(100, r.FreqStep);
            Assert.Equal(RBW.RBW_30, r.RBW);
            Assert.Equal(VBW.VBW_10, r.VBW);
            Assert.Equal(9, r.Attenuation);
            Assert.Equal(4, r.Gain);
            Assert.Equal(1, r.Lna);
            Assert.Equal(Detector.MIN, r.Det);
            Assert.Equal(433500, r.MarkerFrequency);
            // A PiB frequency written as NaN must stay NaN and not come back as a number.
            Assert.True(float.IsNaN(r.PiBFreq));
        }

        // The mask follows the hold traces in both 128-byte layouts.
        [Theory]
        [InlineData(SpectrumFamily.V2, RBW.RBW_1000)]
        [InlineData(SpectrumFamily.Sub3, RBW.RBW_100)]
        public void HoldsAndMaskReadBack(SpectrumFamily family, RBW rbw)
        {
            Point[] p = trace(2400000, 200, 31, -75);
            // Current, max-hold and min-hold traces have distinct levels, so a swap between them
            // would fail.
            Point[] max = trace(2400000, 200, 31, -60), min = trace(2400000, 200, 31, -95);
            // The mask starts 1000 higher and has only 10 points, so a mask read from the trace's
            // place would not match.
            Point[] mask = trace(2401000, 200, 10, -40);
            SCC_IMPORT w = new SCC_IMPORT("d", family, 200, rbw, VBW.VBW_3, 0, 0, 0, "", DateTime.Now,
                p, max, min, 0, 12, 0, DateTime.Now, mask, float.NaN, float.NaN, SC_Device.SC_2_8_V2, Detector.AVG, SCCImportTrace.MinMaxHold, -120, -20);
            SCC_IMPORT r = read(w.exportToFile(float.NaN, float.NaN, float.NaN, 2406000));

            Assert.Equal(family, r.Family);
            Assert.Equal(SCCImportTrace.MinMaxHold, r.TraceType);
            assertLevels(p, 0, r.Points);
            assertLevels(max, 0, r.MaxHoldPoints);
            assertLevels(min, 0, r.MinHoldPoints);
            Assert.Equal(rbw, r.RBW);
            // The mask is compared without any offset taken away, unlike the traces.
            Assert.Equal(mask, r.MaskPoints);
            Assert.NotNull(r.RefLine);
        }

        // A zoom on an import shows the file's points inside the range only.
        [Fact]
        public void ZoomOnAnImportShowsItsPointsInRange()
        {
            Point[] p = trace(5800000, 500, 201, -70);
            SCC_IMPORT w = new SCC_IMPORT("f", SpectrumFamily.V2, 500, RBW.RBW_1000, VBW.VBW_100, 0, 0, 0, "", DateTime.Now,
                p, 0, -1, 1, 0, DateTime.Now, null, float.NaN, float.NaN, SCCImportTrace.Normal, SC_Device.SC_2_8_V2, Detector.AVG, -120, -20);
            GarverenSpectrumAnalyzer sa = newSA();
            // The file is imported in batch mode, and changeActiveFile(1) then makes it the shown
            // file.
            sa.importFromFile("f.scc", w.exportToFileV2(float.NaN, float.NaN, float.NaN, 5900000), DateTime.Now, "f.scc", true);
            sa.changeActiveFile(1);

            sa.setStartToEndAndAdjust(5840000, 5860000);
            // The zoom 5840000 to 5860000 with a step of 500 holds (20000 / 500) + 1 = 41 points.
            // The first one is p[(5840000 - 5800000) / 500] = p[80].
            Assert.Equal(41, sa.spectrumPoints.Length);
            Assert.Equal(p[80], sa.spectrumPoints[0]);
            // The max-hold array spans the same range, and its last point falls exactly on the new
            // end.
            Assert.Equal(5860000, sa.maxHoldSpectrumPoints[40].X);
        }

        // OVERLAY puts every point of a trace finer than the step into its own step; a step that
        // no trace reaches stays at the floor.
        [Fact]
        public void OverlayTakesEveryPointOfItsStepAndTheFloorWhereNone()
        {
            GarverenSpectrumAnalyzer sa = newSA();
            // Each row is start, step, count, level. Traces one and two both cover 433000 to
            // 435000, at steps of 200 and 100. Trace three covers 436000 to 437000.
            foreach (int[] t in new[] { new[] { 433000, 200, 11, -80 }, new[] { 433000, 100, 21, -40 }, new[] { 436000, 200, 6, -60 } })
                sa.ImportedFiles.Add(new SCC_IMPORT("o", SpectrumFamily.Sub3, t[1], RBW.RBW_300, VBW.VBW_100, 0, 0, 0, "", DateTime.Now,
                    trace(t[0], t[1], t[2], 0).Select(p => new Point(p.X, t[3])).ToArray(), 0, -1, 1, 0, DateTime.Now, null, float.NaN, float.NaN, SCCImportTrace.Normal, SC_Device.SC_0_3_3, Detector.MAX, -110, -30));
            sa.calculateOverlay(SCCCompilerType.Overlay);

            Func<int, SCC_CompilerPoint> step = f => sa.Overlay.Overlay.Single(p => p.Freq == f);
            // The step at 434800 takes -80 from the coarse trace and two points at -40 (434800 and
            // 434900) from the fine one. Their mean, (-80 - 40 - 40) / 3 = -53.3, is checked as
            // -53 below.
            Assert.Equal(new[] { -80, -40, -40 }, step(434800).Points.Select(p => p.Y));
            Assert.Equal(-53, step(434800).Point.Y);
            // 435400 lies after the first two traces end and before the third starts, so its step
            // has no points.
            Assert.Empty(step(435400).Points);
            Assert.Equal(-120, step(435400).Point.Y);
        }

        [Fact]
        public void DataThatIsNoSccOrFailsItsCrcGivesNull()
        {
            Point[] p = trace(2400000, 200, 31, -75);
            SCC_IMPORT w = new SCC_IMPORT("e", SpectrumFamily.V2, 200, RBW.RBW_300, VBW.VBW_100, 0, 0, 0, "", DateTime.Now,
                p, 0, -1, 1, 0, DateTime.Now, null, float.NaN, float.NaN, SCCImportTrace.Normal, SC_Device.SC_2_8_V2, Detector.AVG, -120, -20);
            byte[] data = w.exportToFileV2(float.NaN, float.NaN, float.NaN, 2406000);
            Assert.NotNull(read(data));
            // Flipping one bit of a byte inside the file body makes its check fail, and the reader
            // returns null instead of a half-read import.
            data[20] ^= 1;
            Assert.Null(read(data));
            // An all-zero buffer of 300 bytes is not accepted as a capture.
            Assert.Null(read(new byte[300]));

            GarverenSpectrumAnalyzer sa = newSA();
            Assert.Null(sa.importFromFile("x.scc", new byte[] { 1, 2, 3 }, DateTime.Now, "x.scc", true));
            // A rejected import does not count toward TotalImportCount.
            Assert.Equal(0, sa.TotalImportCount);
        }

        [Fact]
        public void ImportsStepWrapAndRemove()
        {
            GarverenSpectrumAnalyzer sa = newSA();
            foreach (int start in new[] { 433000, 868000, 2400000 })
            {
                SCC_IMPORT w = new SCC_IMPORT("f", SpectrumFamily.Sub3, 100, RBW.RBW_300, VBW.VBW_100, 0, 0, 0, "", DateTime.Now,
                    trace(start, 100, 51, -80), 5, -1, 1, 0, DateTime.Now, null, float.NaN, float.NaN, SCCImportTrace.Normal, SC_Device.SC_0_3_3, Detector.MAX, -110, -30);
                Assert.NotNull(sa.importFromFile(start + ".scc", w.exportToFileSub3(float.NaN, float.NaN, float.NaN, start + 5000), DateTime.Now, "", true));
            }
            Assert.True(sa.ImportedMode);
            // Batch imports leave no file active until the first step.
            Assert.Equal(-1, sa.ActiveImportId);
            sa.changeActiveFile(1);
            // Stepping by count minus the current id minus one moves to the last file, id 2.
            sa.changeActiveFile(sa.ImportedFiles.Count - sa.ActiveImportId - 1);
            Assert.Equal(2, sa.ActiveImportId);
            // The analyzer shows the active file with its offset back on the levels.
            Assert.Equal(2400000, sa.StartFrequency);
            Assert.Equal(sa.ActiveImport.Points[3].Y + 5, sa.spectrumPoints[3].Y);
            Assert.Equal(5, sa.RefOffset);
            // One step past the last file wraps around to id 0.
            sa.changeActiveFile(1);
            Assert.Equal(0, sa.ActiveImportId);
            sa.removeActiveImport();
            // After file 0 is removed, one step back wraps to the last of the two files left.
            sa.changeActiveFile(-1);
            Assert.Equal(2, sa.TotalImportCount);
            Assert.Equal("2400000.scc", sa.ActiveImport.FileName);
        }

        [Fact]
        public void GeotagTakesTheTrackPositionAtCaptureTimePlusOffset()
        {
            string gpx = Path.GetTempFileName();
            // The track has two points ten minutes apart, moving from 45,14 at altitude 100 to
            // 46,15 at altitude 200.
            File.WriteAllText(gpx, "<?xml version=\"1.0\"?><gpx version=\"1.1\" xmlns=\"http://www.topografix.com/GPX/1/1\"><trk><trkseg>" +
                "<trkpt lat=\"45.0\" lon=\"14.0\"><ele>100</ele><time>2024-05-01T10:00:00Z</time></trkpt>" +
                "<trkpt lat=\"46.0\" lon=\"15.0\"><ele>200</ele><time>2024-05-01T10:10:00Z</time></trkpt></trkseg></trk></gpx>");
            GarverenSpectrumAnalyzer sa = newSA();
            Assert.Equal(2, sa.loadGpx(gpx));
            File.Delete(gpx);

            // The capture time lies halfway between the two track points. It is converted to local
            // time, and the geotag must match it against the track's UTC times.
            DateTime t = new DateTime(2024, 5, 1, 10, 5, 0, DateTimeKind.Utc).ToLocalTime();
            SCC_IMPORT[] s = new SCC_IMPORT[3];
            for (int i = 0; i < 3; i++)
            {
                s[i] = new SCC_IMPORT("g" + i + t.Ticks, SpectrumFamily.Sub3, 100, RBW.RBW_300, VBW.VBW_100, 0, 0, 0, "", t, trace(433000, 100, 5, -80),
                    0, -1, 1, 0, i == 2 ? t.AddHours(1) : t, null, float.NaN, float.NaN, SCCImportTrace.Normal, SC_Device.SC_0_3_3, Detector.MAX, -110, -30);
                sa.ImportedFiles.Add(s[i]);
            }
            // Captures marked this way are skipped by geotagImports.
            s[1].DontUpdateGeotag = true;

            sa.geotagImports(TimeSpan.Zero);
            // Halfway in time gives the halfway position: 45.5, 14.5 and altitude 150.
            Assert.Equal(45.5, s[0].Latitude, 6);
            Assert.Equal(14.5, s[0].Longitude, 6);
            Assert.Equal(150, s[0].Altitude, 6);
            Assert.False(s[1].IsGeotagged);
            Assert.False(s[2].IsGeotagged);

            // An offset of 5 minutes moves the lookup to the second track point, so the capture
            // takes 46 and 200.
            sa.geotagImports(new TimeSpan(0, 5, 0));
            Assert.Equal(46, s[0].Latitude, 6);
            Assert.Equal(200, s[0].Altitude, 6);
        }

        // A position edited in the report form is cached and wins over the track on the file's
        // next import; one the track gave is not cached.
        [Fact]
        public void EditedPositionComesBackOnTheNextImport()
        {
            string dir = Path.Combine(Path.GetTempPath(), "gpscache" + Guid.NewGuid().ToString("N"));
            string oldDir = SAMainWnd.WORKING_DIR;
            string gpx = Path.GetTempFileName();
            File.WriteAllText(gpx, "<gpx><trk><trkseg><trkpt lat=\"45\" lon=\"14\"><time>2024-05-01T10:00:00Z</time></trkpt>" +
                "<trkpt lat=\"46\" lon=\"15\"><time>2024-05-01T10:10:00Z</time></trkpt></trkseg></trk></gpx>");
            DateTime t = new DateTime(2024, 5, 1, 10, 5, 0, DateTimeKind.Utc).ToLocalTime();
            Func<string, SCC_IMPORT> capture = name => new SCC_IMPORT(name, SpectrumFamily.Sub3, 100, RBW.RBW_300, VBW.VBW_100, 0, 0, 0, "", t,
                trace(433000, 100, 5, -80), 0, -1, 1, 0, t, null, float.NaN, float.NaN, SCCImportTrace.Normal, SC_Device.SC_0_3_3, Detector.MAX, -110, -30);
            // The GPS cache is kept under WORKING_DIR, so the test points it at a fresh folder and
            // restores it in finally.
            SAMainWnd.WORKING_DIR = dir;
            try
            {
                GarverenSpectrumAnalyzer sa = newSA();
                sa.loadGpx(gpx);
                SCC_IMPORT edited = capture("edited.scc"), tracked = capture("tracked.scc");
                sa.ImportedFiles.Add(edited);
                sa.ImportedFiles.Add(tracked);
                sa.geotagImports(TimeSpan.Zero);
                edited.Latitude = 10;
                // Only the hand-edited position is cached at this point.
                sa.updateGPSCache();

                GarverenSpectrumAnalyzer next = newSA();
                SCC_IMPORT again = capture("edited.scc"), other = capture("tracked.scc");
                next.ImportedFiles.Add(again);
                next.ImportedFiles.Add(other);
                // The second analyzer loads no track, so a position can come only from the cache,
                // and the offset has no effect on it.
                next.geotagImports(new TimeSpan(0, 5, 0));
                Assert.Equal(10, again.Latitude, 6);
                // The position that came from the track was not cached, so on its own this file
                // gets none.
                Assert.False(other.IsGeotagged);
            }
            finally
            {
                SAMainWnd.WORKING_DIR = oldDir;
                File.Delete(gpx);
                // Without MONO_IOMAP the backslash path names a file beside the folder.
                File.Delete(dir + "\\gps_cache.txt");
                if (Directory.Exists(dir)) Directory.Delete(dir, true);
            }
        }
    
        // Opened on a file that is no capture and three files (loadScc each, the first capture shown); the import bar steps through
        // them, wrapping, and removes the one shown; OVERLAY then folds the two left into their mean.
        [Fact]
        public void ImportBarStepsRemovesAndOverlaysTheImports()
        {
            string[] files = new[] { -80, -70, -60 }.Select((level, i) =>
            {
                string f = Path.Combine(_dir, "f" + i + ".scc");
                // Three flat traces at -80, -70 and -60, so the shown level identifies the file
                // and the overlay mean can be checked.
                writeScc(f, SpectrumFamily.Sub3, trace(433000, 500, 11, 0).Select(p => new Point(p.X, level)).ToArray());
                return f;
            }).ToArray();
            File.WriteAllText(Path.Combine(_dir, "bad.scc"), "no capture");
            // bad.scc is opened first but is not a capture, so the counter shows only the three
            // real files.
            SAMainWnd w = MainWindowTests.openWindow(new[] { Path.Combine(_dir, "bad.scc") }.Concat(files).ToArray());
            try
            {
                Func<string> shown = () => MainWindowTests.field<Label>(w, "_lImportedFileCounter").Text + " " + w.SA.ActiveImport.FileName + " " + w.SA.spectrumPoints[0].Y;
                Assert.Equal("File 1 of 3 f0.scc -80", shown());
                MainWindowTests.click(MainWindowTests.field<Control>(w, "_bPreviousFile"));
                // Previous from the first file wraps to the third.
                Assert.Equal("File 3 of 3 f2.scc -60", shown());
                MainWindowTests.click(MainWindowTests.field<Control>(w, "_bNextFile"));
                MainWindowTests.click(MainWindowTests.field<Control>(w, "_bNextFile"));
                // Next from the third wraps to the first, and a second Next gives the second.
                Assert.Equal("File 2 of 3 f1.scc -70", shown());
                MainWindowTests.click(MainWindowTests.field<Control>(w, "_bRemoveImport"));
                // Removing the shown f1 leaves two files, and the display moves to f0.
                Assert.Equal("File 1 of 2 f0.scc -80", shown());

                MainWindowTests.menu(w, SAMainWnd.TOOLS_ID, SAMainWnd.OVERLAY_ID);
                Assert.Equal(2, w.SA.Overlay.CurveCount);
                Assert.Equal(11, w.SA.Overlay.Overlay.Count);
                // The two files left are at -80 and -60, and every point of the overlay is their
                // mean, -70.
                Assert.All(w.SA.Overlay.Overlay, p => Assert.Equal(-70, p.Point.Y));

                // The display holds the overlay image only once its worker has drawn it: the first
                // one it holds is drawn, and is the one it shows when the worker is done (11 points
                // are widened over many pixels, so the worker draws long enough to be caught).
                SA_Display d = MainWindowTests.display(w);
                Func<Bitmap> held = () => MainWindowTests.field<Bitmap>(d, "_overlay");
                Func<Bitmap, byte[]> pixels = b =>
                {
                    var data = b.LockBits(new Rectangle(Point.Empty, b.Size), System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                    byte[] bytes = new byte[data.Stride * data.Height];
                    System.Runtime.InteropServices.Marshal.Copy(data.Scan0, bytes, 0, bytes.Length);
                    b.UnlockBits(data);
                    return bytes;
                };
                DateTime end = DateTime.Now.AddSeconds(20);
                // Busy-wait of up to 20 seconds for the worker's first image. If none arrives,
                // held() returns null and the following line fails.
                while (held() == null && DateTime.Now < end) { }
                byte[] first = pixels(held());
                Assert.True(MainWindowTests.waitFor(() => held() != null && MainWindowTests.field<int>(d, "_activeOverlayThreads") == 0));
                // The image first held must match the final one, so only complete drawings are
                // ever stored in _overlay.
                Assert.Equal(first, pixels(held()));
                // At least one nonzero byte shows that something was actually drawn.
                Assert.Contains(first, b => b != 0);
            }
            finally
            {
                w.Dispose();
            }
        }

        // EXPORT: SAVE SCC writes the import shown as a file that reads back with the same points;
        // a .csv name writes its frequencies (MHz) and levels.
        [Theory]
        [InlineData(SpectrumFamily.V1, 6000000, 500)]
        [InlineData(SpectrumFamily.V2, 5800000, 500)]
        public void ExportMenuSavesSccThatReadsBackAndCsv(SpectrumFamily family, int start, int step)
        {
            Point[] points = trace(start, step, 41, -60);
            writeScc(Path.Combine(_dir, "in.scc"), family, points);
            SAMainWnd w = MainWindowTests.openWindow(Path.Combine(_dir, "in.scc"));
            try
            {
                // Queued answers fill the save file dialogs in order: first the .scc name, then
                // the .csv name, both through the same menu entry.
                MainWindowTests.Answers.Enqueue(MainWindowTests.file(Path.Combine(_dir, "out.scc")));
                MainWindowTests.menu(w, SAMainWnd.TOOLS_ID, SAMainWnd.EXPORT_ID, SAMainWnd.SAVESCC_ID);
                MainWindowTests.Answers.Enqueue(MainWindowTests.file(Path.Combine(_dir, "out.csv")));
                MainWindowTests.menu(w, SAMainWnd.TOOLS_ID, SAMainWnd.EXPORT_ID, SAMainWnd.SAVESCC_ID);

                SCC_IMPORT back = read(File.ReadAllBytes(Path.Combine(_dir, "out.scc")));
                Assert.NotNull(back);
                // The exported file keeps the file's original levels, with no offset taken away.
                Assert.Equal(points, back.Points);
                string[] csv = File.ReadAllLines(Path.Combine(_dir, "out.csv"));
                // Row 1 of the CSV ends with the frequencies divided by 1000 with one decimal. Row
                // 2 starts with the quoted source name and ends with the trace type and the
                // levels.
                Assert.EndsWith(string.Join(",", points.Select(p => (p.X / 1000f).ToString("0.0", System.Globalization.CultureInfo.InvariantCulture))), csv[1]);
                Assert.StartsWith("\"in.scc\"", csv[2]);
                Assert.EndsWith("\"normal\"," + string.Join(",", points.Select(p => p.Y)), csv[2]);
            }
            finally
            {
                w.Dispose();
            }
        }

        // With min hold, the CSV of the imports holds each file's min-hold trace.
        [Fact]
        public void CsvOfImportsInMinHoldHoldsTheMinHoldTrace()
        {
            // Min hold is 30 lower than the current trace, so a row holding the wrong trace would
            // not match.
            Point[] p = trace(5800000, 500, 41, -60), min = trace(5800000, 500, 41, -90);
            SCC_IMPORT s = new SCC_IMPORT("m", SpectrumFamily.V2, 500, RBW.RBW_1000, VBW.VBW_100, 0, 0, 0, "", DateTime.Now,
                p, p, min, 0, 1, 0, DateTime.Now, null, float.NaN, float.NaN, SC_Device.SC_2_8_V2, Detector.AVG, SCCImportTrace.MinMaxHold, -120, -20);
            File.WriteAllBytes(Path.Combine(_dir, "m.scc"), s.exportToFile(float.NaN, float.NaN, float.NaN, 5820000));
            SAMainWnd w = MainWindowTests.openWindow(Path.Combine(_dir, "m.scc"));
            try
            {
                // The hold mode chooses which trace the CSV row carries and which label is written
                // before it.
                w.SA.HoldMode = ValueHoldMode.MinHold;
                MainWindowTests.Answers.Enqueue(MainWindowTests.file(Path.Combine(_dir, "m.csv")));
                MainWindowTests.menu(w, SAMainWnd.TOOLS_ID, SAMainWnd.EXPORT_ID, SAMainWnd.SAVESCC_ID);
                Assert.EndsWith("\"minhold\"," + string.Join(",", min.Select(q => q.Y)), File.ReadAllLines(Path.Combine(_dir, "m.csv"))[2]);
            }
            finally
            {
                w.Dispose();
            }
        }

        // Opened on a V1 file, then a Sub3 one: the analyzer holds the family of the file shown, so
        // NEW REPORT is enabled and SAVE SCC writes each file in its own layout. A file's family
        // does not follow the files before it: a Sub3 file after a V2 one reads as Sub3.
        [Fact]
        public void BatchHoldsTheShownFilesFamily()
        {
            string a = Path.Combine(_dir, "a.scc"), c = Path.Combine(_dir, "c.scc"), d = Path.Combine(_dir, "d.scc");
            writeScc(a, SpectrumFamily.V1, trace(6000000, 500, 41, -60));
            writeScc(c, SpectrumFamily.V2, trace(5800000, 500, 41, -60));
            writeScc(d, SpectrumFamily.Sub3, trace(433000, 100, 51, -80));
            // The V1 file is shown first. The Sub3 file is reached with Next inside the loop.
            SAMainWnd w = MainWindowTests.openWindow(a, d);
            try
            {
                Assert.True(MainWindowTests.level3(w)[SAMainWnd.TOOLS_ID][SAMainWnd.EXPORT_ID].Controls[SAMainWnd.NEW_REPORT_ID].Enabled);
                foreach (SpectrumFamily shown in new[] { SpectrumFamily.V1, SpectrumFamily.Sub3 })
                {
                    string o = Path.Combine(_dir, shown + ".scc");
                    MainWindowTests.Answers.Enqueue(MainWindowTests.file(o));
                    MainWindowTests.menu(w, SAMainWnd.TOOLS_ID, SAMainWnd.EXPORT_ID, SAMainWnd.SAVESCC_ID);
                    // Each saved file must read back with the family of the file shown when it was
                    // saved.
                    Assert.Equal(shown, read(File.ReadAllBytes(o)).Family);
                    MainWindowTests.click(MainWindowTests.field<Control>(w, "_bNextFile"));
                }
            }
            finally
            {
                w.Dispose();
            }
            w = MainWindowTests.openWindow(c, d);
            // The window is closed at once; only the families read at open time are checked.
            w.Dispose();
            // The Sub3 file keeps its own family even though it was opened after a V2 file.
            Assert.Equal(new[] { SpectrumFamily.V2, SpectrumFamily.Sub3 }, w.SA.ImportedFiles.Select(f => f.Family).ToArray());
        }

        // A GPX track (at one place while the file was written) dropped on the window geotags the
        // import through the GPS dialog it opens; the GPS badge then opens the map at that position.
        // Mono runs a URL that names an executable file on PATH, so the test puts one at the
        // address the badge must open.
        [Fact]
        public void GpsBadgeOpensTheMapAtTheTrackPositionOfTheImport()
        {
            writeScc(Path.Combine(_dir, "g.scc"), SpectrumFamily.Sub3, trace(433000, 100, 51, -80));
            // Track points 10 minutes before and after now at the same place, so the capture,
            // written just now, falls between them and lands at 45.5, 14.5 whatever offset the
            // dialog starts with.
            Func<int, string> point = minutes => "<trkpt lat=\"45.5\" lon=\"14.5\"><time>" + DateTime.UtcNow.AddMinutes(minutes).ToString("yyyy-MM-ddTHH:mm:ssZ") + "</time></trkpt>";
            File.WriteAllText(Path.Combine(_dir, "t.gpx"), "<gpx><trk><trkseg>" + point(-10) + point(10) + "</trkseg></trk></gpx>");
            // The map URL is split into path pieces under bin. When the map address is run, the
            // program found on PATH is this script, which touches the file "opened".
            string map = Path.Combine(_dir, "bin", "http:", "maps.google.com", "maps?q=45.5,14.5");
            Directory.CreateDirectory(Path.GetDirectoryName(map));
            File.WriteAllText(map, "#!/bin/sh\ntouch " + _dir + "/opened\n");
            DeviceTests.Run("chmod", "+x " + map);
            string path = Environment.GetEnvironmentVariable("PATH");
            // bin goes first on PATH and the old value is restored in finally.
            Environment.SetEnvironmentVariable("PATH", Path.Combine(_dir, "bin") + ":" + path);
            SAMainWnd w = MainWindowTests.openWindow(Path.Combine(_dir, "g.scc"));
            try
            {
                // The queued answer closes the GPS dialog with OK as soon as it opens.
                MainWindowTests.Answers.Enqueue(f => f.DialogResult = DialogResult.OK);
                DragEventArgs drop = new DragEventArgs(new DataObject(DataFormats.FileDrop, new[] { Path.Combine(_dir, "t.gpx") }), 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy);
                // OnDragDrop is invoked by reflection to stand in for a real drop of the GPX file
                // on the main window.
                typeof(Form).GetMethod("OnDragDrop", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(w, new object[] { drop });
                Assert.Equal(45.5, w.SA.ActiveImport.Latitude, 6);

                SA_Display d = MainWindowTests.display(w);
                Assert.True(MainWindowTests.waitFor(() => d.Buffer != null && !d.Buffer.SpectrumArea.IsEmpty));
                Rectangle r = d.Buffer.SpectrumArea;
                // Repeats the display's layout sums for the badge position from the spectrum area
                // and the frequency info width. A change in how the display places the badge must
                // be mirrored here.
                int x = r.X + r.Width / 2 + 80;
                x += (r.X + r.Width - x - 10 - MainWindowTests.field<int>(d, "_freqInfoRectWidth") - 60) / 2;
                MouseEventArgs badge = new MouseEventArgs(MouseButtons.Left, 1, x + 30, r.Y - 27, 0);
                // Both down and up are sent on the badge, which the display treats as a click.
                typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(d, new object[] { badge });
                typeof(Control).GetMethod("OnMouseUp", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(d, new object[] { badge });
                // The test passes only once the script has created the file, proving the map was
                // opened at 45.5,14.5.
                Assert.True(MainWindowTests.waitFor(() => File.Exists(Path.Combine(_dir, "opened"))), "no map opened at 45.5,14.5");
            }
            finally
            {
                Environment.SetEnvironmentVariable("PATH", path);
                w.Dispose();
            }
        }
    }
}
