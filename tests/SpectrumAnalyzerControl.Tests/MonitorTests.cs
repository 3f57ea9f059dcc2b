using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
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

        // A configuration that stops on an error box shows it once, however many sweeps come
        // while it is open, and is then no longer applied.
        [Fact]
        public void ConfigurationWithABadValueShowsOneErrorBoxAndIsDropped()
        {
            string smmc = Path.Combine(_dir, "bad.smmc");
            File.WriteAllText(smmc, "start=1000\nstop=1100\nminlevel=-120\nmaxlevel=-20\nsavemode=mask\nrbw=77\ndet=max\n");
            SAMainWnd w = new SAMainWnd("\"" + Path.Combine(_dir, "none.scc") + "\"");
            w.Show();
            SA_Display panel = (SA_Display)typeof(SAMainWnd).GetField("_spectrumPanel", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(w);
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
                SpectrumMonitor.FromFile(w.SA, smmc, null).applyToSA(panel);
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
