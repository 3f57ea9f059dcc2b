using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using SpectrumAnalyzerControl;
using Xunit;

namespace SpectrumAnalyzerControl.Tests
{
    public class MonitorTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "monitor_" + Guid.NewGuid().ToString("N"));
        private readonly GarverenSpectrumAnalyzer _sa = MaskTests.WithMask();
        private readonly SpectrumMonitor _mon;

        // A session as applyToSA leaves it, without a window: mask checked, results in _dir.
        public MonitorTests()
        {
            Directory.CreateDirectory(_dir);
            _mon = new SpectrumMonitor(_sa);
            _mon.CheckMask = true;
            _mon.SaveMode = "mask";
            _mon.SaveAtAlertEnd = true;
            _mon.ResultsDir = Path.Combine(_dir, "res");
            _mon.StartTime = DateTime.Now;
            _mon.initResults();
            _sa.monitor = _mon;
        }

        public void Dispose()
        {
            Directory.Delete(_dir, true);
        }

        private void sweep(bool overMask)
        {
            _sa.processSweep(MaskTests.Sweep(_sa, 1000000, overMask ? -40 : -60));
        }

        private int stat(string name)
        {
            return (int)_mon.Statistics[name];
        }

        // Files land under ResultsDir whichever way the backslashes of its paths resolve.
        private int files(string pattern)
        {
            return Directory.GetFiles(_dir, pattern, SearchOption.AllDirectories).Length;
        }

        // An alert is a failure of the rule savemode names: the mask failure is counted under
        // "pib" but saves nothing; under "mask" it saves the trace, and so does its end.
        [Fact]
        public void MaskFailureAlertsPerSaveModeAndItsEndSavesToo()
        {
            _mon.SaveMode = "pib";
            sweep(true);
            sweep(false);
            Assert.Equal(1, stat("Mask Fails"));
            Assert.Equal(0, stat("Files Saved"));

            _mon.SaveMode = "mask";
            sweep(false);
            Assert.Equal(0, stat("Files Saved"));
            sweep(true);
            Assert.True(_mon.LastSweepFailed);
            sweep(false);
            Assert.False(_mon.LastSweepFailed);
            Assert.Equal(new object[] { 5, 2, 2 }, new object[] { stat("Sweeps"), stat("Mask Fails"), stat("Files Saved") });
            Assert.InRange(files("*.scc"), 1, 2);   // names are to the second

            string details = File.ReadAllText(Directory.GetFiles(_dir, "*_details.html", SearchOption.AllDirectories)[0]);
            Assert.Contains(">FAIL<", details);
            Assert.Contains(">OK<", details);
            Assert.Contains("1000.000", details);   // the violation's frequency, MHz
            Assert.Equal(2, files("*MONITORING_*.html"));   // the summary beside the details
        }

        // minsaveinterval: within it neither a second alert sweep nor the alert's end saves; the
        // end is saved by the first sweep after it, once.
        [Fact]
        public void SavesNoMoreOftenThanTheInterval()
        {
            _mon.SaveInterval = 60;
            sweep(true);
            sweep(true);
            sweep(false);
            sweep(false);
            Assert.Equal(2, stat("Mask Fails"));
            Assert.Equal(1, stat("Files Saved"));

            _mon.LastSave = DateTime.Now.AddSeconds(-61);
            sweep(false);
            sweep(false);
            Assert.Equal(2, stat("Files Saved"));
        }

        // A .smmc as the program's argument: the window opens the device, and FromFile and
        // applyToSA set the range, RBW, markers and the mask of its maskfile (beside the .smmc).
        [Fact]
        public void SmmcArgumentSetsRangeRbwMarkersAndMask()
        {
            string smmc = Path.Combine(_dir, "m.smmc"), mask = _dir + "\\mask.txt";
            MaskTests.Relative().saveReferenceLine(mask);
            File.WriteAllText(smmc, "start=900 MHz\nstop=1100 MHz\nsavemode=pib\nminlevel=-110\nmaxlevel=-10\nsaveimage=0\n" +
                "rbw=100\nvbw=10\natt=0\ngain=0\nlna=0\ndet=max\nM1=1000 MHz\nM2=Max\nmaskfile=mask.txt\nmaskfreq=1000 MHz\nmasklevel=-50\n");
            using (StandIn device = new StandIn("--family Sub3 --min 300000 --max 3000000"))
            {
                SAMainWnd w = MainWindowTests.openLive(device, smmc);
                try
                {
                    Assert.Equal(new[] { 900000f, 1100000f }, new[] { w.SA.StartFrequency, w.SA.EndFrequency });
                    Assert.Equal(100, w.SA.ResolutionBandwidth);
                    List<SA_Marker> m = MainWindowTests.display(w).Markers;
                    Assert.Equal(new[] { Marker.FREQ, Marker.MAX, Marker.None }, m.Take(3).Select(x => x.Type).ToArray());
                    Assert.Equal(1000000, m[0].LocationOnSpectrum.X);
                    Assert.True(w.SA.RefLine.Visible);
                    Assert.Equal(MaskTests.Relative().BasePoints, w.SA.RefLine.BasePoints);
                    Assert.Equal(-50, w.SA.RefLine.CompiledPoints.Max(p => p.Y));
                    Assert.True(w.SA.monitor.CheckMask);
                }
                finally
                {
                    w.Dispose();
                    File.Delete(mask);
                }
            }
        }

        // A configuration without a maskfile line saves; one with a host but no servertype
        // connects to an Olimex server.
        [Fact]
        public void ConfigurationWithoutMaskfileSavesAndHostWithoutServertypeIsOlimex()
        {
            string smmc = Path.Combine(_dir, "s.smmc"), cfg = "start=1000\nstop=1100\nsavemode=mask\nminlevel=-120\nmaxlevel=-20\n";
            SpectrumMonitor.FromFile(_sa, null, cfg).saveConfig(smmc);
            Assert.EndsWith("maxlevel=-20\r\n", File.ReadAllText(smmc));

            System.Net.Sockets.TcpListener l = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            l.Start();
            int refused = ((System.Net.IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            SpectrumMonitor.FromFile(_sa, null, cfg + "host=127.0.0.1\nuser=u\npassword=p\nserverport=" + refused).applyToSA(null);
            Assert.Equal(COMServerType.Olimex, _sa.server.type);
        }

        // A configuration that stops on an error box shows it once, however many sweeps come
        // while it is open, and is then no longer applied.
        [Fact]
        public void ConfigurationWithABadValueShowsOneErrorBoxAndIsDropped()
        {
            string smmc = Path.Combine(_dir, "bad.smmc");
            File.WriteAllText(smmc, "start=1000\nstop=1100\nminlevel=-120\nmaxlevel=-20\nsavemode=mask\nrbw=77\ndet=max\n");
            SAMainWnd w = new SAMainWnd("\"" + Path.Combine(_dir, "none.scc") + "\"");
            w.Show();
            HashSet<Form> boxes = new HashSet<Form>();
            int ticks = 0;
            Timer t = new Timer { Interval = 50 };
            t.Tick += delegate
            {
                boxes.UnionWith(Application.OpenForms.Cast<Form>().Where(f => f.Text == "Monitoring Configuration Error"));
                if (++ticks <= 5)
                    w.SA.processSweep(w.SA.spectrumPoints);
                else
                    foreach (Form f in boxes) f.Close();
            };
            try
            {
                t.Start();
                SpectrumMonitor.FromFile(w.SA, smmc, null).applyToSA(MainWindowTests.display(w));
            }
            finally
            {
                t.Stop();
                w.Dispose();
            }
            Assert.Single(boxes);
            Assert.Null(w.SA.monitor);
        }
    }
}
