using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using SpectrumAnalyzerControl;
using SpectrumAnalyzerControl.Tests;
using Xunit;

// The windows of one process share Mono's message queue, the settings and the static folders.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class MainWindowTests
{
    internal static T field<T>(object o, string name)
    {
        return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
    }

    internal static void click(Control c)
    {
        typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { EventArgs.Empty });
        Application.DoEvents();
    }

    internal static void mouseClick(Control c)
    {
        MouseEventArgs e = new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0);
        typeof(Control).GetMethod("OnMouseClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { e });
        Application.DoEvents();
    }

    /// <summary>
    /// Clicks the main button, then the buttons of its level 2 and level 3 panels at these positions.
    /// </summary>
    internal static void menu(SAMainWnd w, int main, int level2, int level3 = -1)
    {
        click(field<Panel>(w, "pMainMenu").Controls[main]);
        click(field<Panel[]>(w, "_level2Menu")[main].Controls[level2]);
        if (level3 >= 0) click(field<Panel[][]>(w, "_level3Menu")[main][level2].Controls[level3]);
    }

    /// <summary>
    /// Types the value on the numpad and applies it with Enter.
    /// </summary>
    internal static void type(SAMainWnd w, string value)
    {
        foreach (char c in value)
        {
            mouseClick(field<Control>(w, c == '.' ? "btn_dec_point" : "btn_" + c));
        }
        click(field<Control>(w, "_bEnter"));
    }

    /// <summary>
    /// Pumps the window's messages until the condition holds; false after 20 s.
    /// </summary>
    internal static bool waitFor(Func<bool> condition)
    {
        DateTime end = DateTime.Now.AddSeconds(20);
        while (!condition())
        {
            if (DateTime.Now > end) return false;
            Application.DoEvents();
            Thread.Sleep(20);
        }
        return true;
    }

    internal static SA_Display display(SAMainWnd w)
    {
        return field<SA_Display>(w, "_spectrumPanel");
    }

    internal static string AppName = (string)typeof(SAMainWnd).Assembly.GetType("SpectrumAnalyzerControl.AppRes").GetField("AppName").GetValue(null);

    /// <summary>
    /// Answers for the window's next modal dialogs, in turn; one no test expects is cancelled.
    /// </summary>
    internal static readonly Queue<Action<Form>> Answers = new Queue<Action<Form>>();

    /// <summary>
    /// Answers a file dialog with the path.
    /// </summary>
    internal static Action<Form> file(string path)
    {
        return f =>
        {
            f.Controls.OfType<ComboBox>().First(c => c.GetType() == typeof(ComboBox) && !c.Text.Contains("(")).Text = path;
            f.Controls.OfType<Button>().First(b => b.Text == "Save" || b.Text == "Open").PerformClick();
        };
    }

    /// <summary>
    /// The window as Program.Main opens it on this argument. The settings file it may write is
    /// put back when it is disposed.
    /// </summary>
    private static SAMainWnd open(string loadFile)
    {
        string settingsFile = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\" + AppName + "\\app_settings.txt";
        byte[] settings = File.Exists(settingsFile) ? File.ReadAllBytes(settingsFile) : null;
        List<Form> seen = new List<Form>();
        System.Windows.Forms.Timer dialogs = new System.Windows.Forms.Timer() { Interval = 50 };
        dialogs.Tick += delegate
        {
            foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal && !seen.Contains(f)).ToList())
            {
                seen.Add(f);
                if (Answers.Count > 0) Answers.Dequeue()(f);
                else f.DialogResult = DialogResult.Cancel;
            }
        };
        dialogs.Start();
        SAMainWnd w = new SAMainWnd(loadFile);
        w.Disposed += delegate
        {
            dialogs.Dispose();
            Answers.Clear();
            w.SA.close();
            try
            {
                if (settings != null) File.WriteAllBytes(settingsFile, settings);
                else File.Delete(settingsFile);
            }
            catch { }
        };
        w.Show();
        Application.DoEvents();
        return w;
    }

    /// <summary>
    /// The window on these files; without any, on a file that does not exist: no device is opened.
    /// </summary>
    internal static SAMainWnd openWindow(params string[] files)
    {
        if (files.Length == 0) files = new[] { Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".scc") };
        return open("\"" + string.Join("\"\"", files) + "\"");
    }

    /// <summary>
    /// The window on a server connection to the stand-in, started without files or on one.
    /// </summary>
    internal static SAMainWnd openLive(StandIn device, string file = null)
    {
        SimpleSettings.AppSettings.ActiveConnection = 1;
        SimpleSettings.AppSettings.SCServerAddress = "127.0.0.1";
        SimpleSettings.AppSettings.TelnetPort = device.Port;
        SimpleSettings.AppSettings.RemoteServerType = COMServerType.Mikrotik.ToString();
        return open(file == null ? null : "\"" + file + "\"");
    }

    internal static Panel[][] level3(SAMainWnd w)
    {
        return field<Panel[][]>(w, "_level3Menu");
    }

    /// <summary>
    /// Whether the stand-in took a "set" with this key=value after the first mark characters of its log.
    /// </summary>
    private static bool sent(StandIn device, int mark, string setting)
    {
        return device.Log.Substring(mark).Split('\n').Any(l => l.StartsWith("> set") && (l + " ").Contains(" " + setting + " "));
    }

    [Fact]
    public void EachMainButtonOpensItsMenuBesideTheMainColumn()
    {
        SAMainWnd w = openWindow();
        try
        {
            Panel main = field<Panel>(w, "pMainMenu");
            Panel[] level2 = field<Panel[]>(w, "_level2Menu");
            for (int i = 0; i < main.Controls.Count; i++)
            {
                click(main.Controls[i]);
                for (int j = 0; j < level2.Length; j++)
                {
                    Assert.Equal(i == j, level2[j].Visible);
                }
                // The column shows in the control panel, its right edge at the main column (the
                // panel was narrowed while the menus were hidden).
                Assert.True(level2[i].Left >= 0, "menu " + i + " at " + level2[i].Left);
                Assert.InRange(level2[i].Right, main.Left - 1, main.Left + 1);

                click(main.Controls[i]);
                Assert.False(level2[i].Visible);
            }
        }
        finally
        {
            w.Dispose();
        }
    }

    [Fact]
    public void NumpadTypesTheCenterFrequencyAndEnterOrTheUnitAppliesIt()
    {
        SAMainWnd w = openWindow();
        try
        {
            Panel main = field<Panel>(w, "pMainMenu");
            Panel numpad = field<Panel>(w, "pNumPad");
            click(main.Controls[SAMainWnd.FREQ_ID]);
            click(field<Panel[]>(w, "_level2Menu")[SAMainWnd.FREQ_ID].Controls[0]);
            Assert.True(numpad.Visible);
            Assert.True(numpad.Left >= 0 && numpad.Right <= main.Left + 1);

            foreach (string key in new string[] { "btn_1", "btn_2", "btn_0", "btn_0" })
            {
                mouseClick(field<Control>(w, key));
            }
            click(field<Control>(w, "_bEnter"));
            Assert.Equal(1200000f, w.SA.CenterFrequency);

            // the unit button applies the typed value as well
            foreach (string key in new string[] { "btn_1", "btn_3", "btn_0", "btn_0" })
            {
                mouseClick(field<Control>(w, key));
            }
            click(field<Control>(w, "btn_mhz"));
            Assert.Equal(1300000f, w.SA.CenterFrequency);
        }
        finally
        {
            w.Dispose();
        }
    }

    // The window opens offline on the Sub3 0.3-3 GHz range. With AUTO the span presets take the
    // RBW and VBW of the span; the wheel steps the center by a twentieth of the span.
    [Fact]
    public void SpanPresetsRbwVbwAutoAndTheWheelStepTheRange()
    {
        SAMainWnd w = openWindow();
        try
        {
            menu(w, SAMainWnd.FREQ_ID, SAMainWnd.RBW_ID, SAMainWnd.RBW10);
            Assert.Equal(10, w.SA.ResolutionBandwidth);
            Assert.Equal(500f, w.SA.MinimumSpan);
            menu(w, SAMainWnd.FREQ_ID, SAMainWnd.RBW_ID, SAMainWnd.RBWAUTO);
            Assert.Equal(300, w.SA.ResolutionBandwidth);
            menu(w, SAMainWnd.FREQ_ID, SAMainWnd.VBW_ID, SAMainWnd.VBWAUTO);
            Assert.Equal(30, w.SA.VideoBandwidth);

            menu(w, SAMainWnd.FREQ_ID, SAMainWnd.SPAN_ID, SAMainWnd.MIN_SPAN_ID);
            Assert.Equal(500f, w.SA.Span);
            Assert.Equal(new[] { 10, 1 }, new[] { w.SA.ResolutionBandwidth, w.SA.VideoBandwidth });
            click(field<Panel[][]>(w, "_level3Menu")[SAMainWnd.FREQ_ID][SAMainWnd.SPAN_ID].Controls[SAMainWnd.MAX_SPAN_ID]);
            Assert.Equal(new[] { 300000f, 3000000f }, new[] { w.SA.StartFrequency, w.SA.EndFrequency });
            Assert.Equal(new[] { 300, 30 }, new[] { w.SA.ResolutionBandwidth, w.SA.VideoBandwidth });

            menu(w, SAMainWnd.FREQ_ID, 0);
            type(w, "1000");
            typeof(Control).GetMethod("OnMouseWheel", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(w, new object[] { new MouseEventArgs(MouseButtons.None, 0, 0, 0, 120) });
            Assert.Equal(1000000f + w.SA.Span / 20, w.SA.CenterFrequency);
        }
        finally
        {
            w.Dispose();
        }
    }

    // The Trace menu on live sweeps: AVG 4 averages four sweeps; MAX HOLD replaces the average
    // and holds each point's maximum; the detector and the STOP sweep mode reach the device.
    [Fact]
    public void TraceMenuAveragesHoldsAndSetsDetectorAndSweepModeOnTheDevice()
    {
        using (StandIn device = new StandIn("--family Sub3 --min 300000 --max 3000000 --carrier 1000000:-40"))
        {
            SAMainWnd w = openLive(device);
            try
            {
                menu(w, SAMainWnd.TRACE_ID, SAMainWnd.AVG_ID, 1);
                Assert.True(waitFor(() => w.SA.avgStack.Count == 4), "no average of 4 sweeps");
                menu(w, SAMainWnd.TRACE_ID, SAMainWnd.HOLD_ID, (int)ValueHoldMode.MaxHold);
                Assert.Equal(1, w.SA.SampleCount);
                menu(w, SAMainWnd.TRACE_ID, SAMainWnd.DETECT_ID, (int)Detector.MIN);
                Assert.True(waitFor(() => sent(device, 0, "det=1") && w.SA.HoldSampleCount > 3), "no MIN detector or hold");
                menu(w, SAMainWnd.TRACE_ID, SAMainWnd.SWEEP_ID, (int)SweepMode.Stop);
                Assert.True(waitFor(() => sent(device, 0, "mode=2")), "the device sweeps on");
                Assert.All(w.SA.maxHoldSpectrumPoints.Zip(w.SA.spectrumPoints, (max, p) => max.Y - p.Y), d => Assert.True(d >= 0));
                Assert.Contains(w.SA.maxHoldSpectrumPoints.Zip(w.SA.spectrumPoints, (max, p) => max.Y - p.Y), d => d > 0);
            }
            finally
            {
                w.Dispose();
            }
        }
    }

    // SYSTEM: offset, LNA, attenuation and REF reach the device, PRESET (confirmed) takes them back;
    // OFFLINE imports a file (the dialog asks which) and REALTIME returns to the device.
    [Fact]
    public void LevelsPresetAndOfflineRealtimeToggleThroughTheSystemMenu()
    {
        string scc = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".scc");
        ImportTests.writeScc(scc, SpectrumFamily.Sub3, ImportTests.trace(433000, 100, 51, -80));
        using (StandIn device = new StandIn("--family Sub3 --min 300000 --max 3000000"))
        {
            SAMainWnd w = openLive(device);
            try
            {
                Panel levels = level3(w)[SAMainWnd.SYSTEM_ID][SAMainWnd.LEVEL_SETTINGS_ID];
                menu(w, SAMainWnd.SYSTEM_ID, SAMainWnd.LEVEL_SETTINGS_ID, SAMainWnd.LEVEL_OFFSET_ID);
                type(w, "5");
                click(levels.Controls[SAMainWnd.LNA_ID]);
                click(levels.Controls[SAMainWnd.ATTENUATION_ID]);
                type(w, "10");
                menu(w, SAMainWnd.SYSTEM_ID, SAMainWnd.REF_ID, SAMainWnd.REF_PLUS_6);
                Assert.True(waitFor(() => new[] { "offset=5", "lna=1", "att=10", "gain=-6" }.All(x => sent(device, 0, x))), device.Log);

                int mark = device.Log.Length;
                Answers.Enqueue(f => f.DialogResult = DialogResult.Yes);
                menu(w, SAMainWnd.SYSTEM_ID, SAMainWnd.PRESET_ID);
                Assert.True(waitFor(() => new[] { "lna=0", "att=0", "gain=0" }.All(x => sent(device, mark, x))), device.Log.Substring(mark));

                Control realtime = field<Panel[]>(w, "_level2Menu")[SAMainWnd.SYSTEM_ID].Controls[SAMainWnd.REALTIME_ID];
                Answers.Enqueue(file(scc));
                click(realtime);
                Assert.True(w.SA.ImportedMode);
                Assert.Equal(433000f, w.SA.StartFrequency);
                Assert.Equal("REALTIME", realtime.Text);
                click(realtime);
                Assert.True(w.SA.Realtime && !w.SA.ImportedMode);
                Assert.Equal("OFFLINE", realtime.Text);
            }
            finally
            {
                w.Dispose();
                File.Delete(scc);
            }
        }
    }

    // POWER IN BAND on a flat -60 dBm import (RBW 300 kHz): ON, 2 MHz typed as its bandwidth, gives
    // -60 + 10 log(2000 / 300) = -52 dBm.
    [Fact]
    public void PowerInBandToolMeasuresTheBandTyped()
    {
        string scc = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".scc");
        ImportTests.writeScc(scc, SpectrumFamily.Sub3, ImportTests.trace(430000, 100, 101, 0).Select(p => new Point(p.X, -60)).ToArray());
        SAMainWnd w = openWindow(scc);
        try
        {
            menu(w, SAMainWnd.TOOLS_ID, SAMainWnd.PIB_ID, 0);
            type(w, "2");
            Assert.Equal(2000, display(w).PMBw);
            Assert.True(waitFor(() => display(w).PiBValue == -52), "PiB " + display(w).PiBValue);
        }
        finally
        {
            w.Dispose();
            File.Delete(scc);
        }
    }
}
