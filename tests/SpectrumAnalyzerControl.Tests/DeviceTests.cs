using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using SpectrumAnalyzerControl;
using Xunit;

namespace SpectrumAnalyzerControl.Tests
{
    /// <summary>
    /// The stand-in device (stubs/sa_device.py) on a free TCP port of 127.0.0.1 (with -v, so Log
    /// holds the commands it was sent), its drive in a folder of its own; with pty also on the
    /// serial line Tty.
    /// </summary>
    internal sealed class StandIn : IDisposable
    {
        public readonly string Drive = Path.Combine(Path.GetTempPath(), "standin_" + Guid.NewGuid().ToString("N"));
        public readonly int Port;
        public readonly string Tty;
        readonly Process _p;
        readonly StringBuilder _log = new StringBuilder();

        public static string Root
        {
            get
            {
                DirectoryInfo d = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
                while (!File.Exists(Path.Combine(d.FullName, "stubs", "sa_device.py")))
                    d = d.Parent;
                return d.FullName;
            }
        }

        public StandIn(string args, bool pty = false)
        {
            if (pty)
            {
                int n = 50;
                while (File.Exists("/dev/ttyUSB" + n)) n++;
                Tty = "/dev/ttyUSB" + n;
                args += " --pty " + n;
            }
            _p = Process.Start(new ProcessStartInfo("python3", "stubs/sa_device.py -v --tcp 0 --print-port --drive " + Drive + " " + args)
                { WorkingDirectory = Root, UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
            _p.ErrorDataReceived += (s, e) => { lock (_log) _log.AppendLine(e.Data); };
            _p.BeginErrorReadLine();
            Port = int.Parse(_p.StandardOutput.ReadLine());
        }

        public string Log
        {
            get { lock (_log) return _log.ToString(); }
        }

        public void Dispose()
        {
            // SIGTERM first, so the stand-in removes its /dev/ttyUSB link.
            DeviceTests.Stop(_p);
            try { Directory.Delete(Drive, true); }
            catch { }
        }
    }

    /// <summary>
    /// The analyzer class against the stand-in device over TCP; the program's own windows on the
    /// stand-in's pty, and the developer menu, in a child mono process as the program runs.
    /// </summary>
    public class DeviceTests : IDisposable
    {
        readonly List<IDisposable> _owned = new List<IDisposable>();
        readonly string _dir = Path.Combine(Path.GetTempPath(), "device_tests_" + Guid.NewGuid().ToString("N"));

        StandIn Device(string args, bool pty = false)
        {
            StandIn d = new StandIn(args, pty);
            _owned.Add(d);
            return d;
        }

        internal static void Stop(Process p)
        {
            try
            {
                Run("kill", p.Id.ToString());
                if (!p.WaitForExit(2000)) p.Kill();
            }
            catch { }
        }

        public void Dispose()
        {
            foreach (IDisposable d in _owned) d.Dispose();
            try { Directory.Delete(_dir, true); }
            catch { }
        }

        /// <summary>
        /// Compiles code against the program and runs it as the program runs (mono, MONO_IOMAP=all)
        /// with the pty shim, HOME in the test folder; returns what it printed.
        /// </summary>
        string Child(string code, string args)
        {
            string bin = AppDomain.CurrentDomain.BaseDirectory;
            Directory.CreateDirectory(Path.Combine(_dir, "home"));
            File.WriteAllText(Path.Combine(_dir, "child.cs"), code);
            string shim = Path.Combine(_dir, "pty_shim.so");
            Assert.Equal(0, Run("gcc", "-shared -fPIC -o " + shim + " " + Path.Combine(StandIn.Root, "stubs", "pty_shim.c") + " -ldl"));
            Assert.Equal(0, Run("mcs", "-out:" + Path.Combine(_dir, "child.exe") + " -r:" + Path.Combine(bin, "SpectrumAnalyzerControl.exe") + " -r:System.Windows.Forms.dll -r:System.Drawing.dll " + Path.Combine(_dir, "child.cs")));
            File.Copy(Path.Combine(bin, "SpectrumAnalyzerControl.exe"), Path.Combine(_dir, "SpectrumAnalyzerControl.exe"), true);

            ProcessStartInfo si = new ProcessStartInfo("mono", "child.exe " + args) { WorkingDirectory = _dir, UseShellExecute = false, RedirectStandardOutput = true };
            si.EnvironmentVariables["LD_PRELOAD"] = shim;
            si.EnvironmentVariables["MONO_IOMAP"] = "all";
            si.EnvironmentVariables["HOME"] = Path.Combine(_dir, "home");
            Process child = Process.Start(si);
            bool exited = child.WaitForExit(60000);
            Stop(child);
            string output = child.StandardOutput.ReadToEnd();
            Assert.True(exited, output);
            return output;
        }

        static Point[] NextSweep(GarverenSpectrumAnalyzer sa, Func<Point[], bool> wanted)
        {
            Point[] got = null;
            ManualResetEventSlim done = new ManualResetEventSlim();
            PropertyChangedEventHandler h = (s, e) =>
            {
                Point[] p = sa.spectrumPoints;
                if (e.PropertyName == "Points" && got == null && wanted(p)) { got = p; done.Set(); }
            };
            sa.PropertyChanged += h;
            try
            {
                Assert.True(done.Wait(20000), "no sweep came");
                return got;
            }
            finally { sa.PropertyChanged -= h; }
        }

        static Point Strongest(Point[] points)
        {
            return points.OrderByDescending(p => p.Y).First();
        }

        [Fact]
        public void MikrotikBridge_DetectsStreamsAndSendsTheRange()
        {
            StandIn device = Device("--mode mikrotik --carrier 8000000:-40 --carrier 10000000:-60");
            GarverenSpectrumAnalyzer sa = new GarverenSpectrumAnalyzer(null, "127.0.0.1", "admin", "admin", COMServerType.Mikrotik, device.Port);

            sa.openDetect();
            Assert.True(sa.IsDetected);
            Assert.Equal("V1", sa.Family);
            Assert.Equal(6000000f, sa.StartFrequency);
            Assert.Equal(12000000f, sa.EndFrequency);
            // The device's drive is not on this machine.
            Assert.Null(sa.Drive);

            sa.open();
            Assert.True(sa.Realtime);
            Assert.Equal(8000000, Strongest(NextSweep(sa, p => true)).X);

            sa.setStartToEndAndAdjust(9900000, 10100000);
            Point[] narrow = NextSweep(sa, p => p[0].X == 9900000);
            Assert.Equal(10100000, narrow.Last().X);
            Assert.Equal(10000000, Strongest(narrow).X);
            Assert.InRange(Strongest(narrow).Y, -63, -57);

            sa.close();
            Assert.False(sa.Realtime);
        }

        // Restarted behind the server, the device sweeps its own range until it is given the
        // settings again; then the live sweeps of the analyzer's range go on.
        [Fact]
        public void DeviceRestartedBehindTheServerIsGivenTheSettingsAgain()
        {
            StandIn device = Device("--mode mikrotik");
            GarverenSpectrumAnalyzer sa = new GarverenSpectrumAnalyzer(null, "127.0.0.1", "admin", "admin", COMServerType.Mikrotik, device.Port);
            sa.open();
            sa.setStartToEndAndAdjust(9900000, 10100000);
            NextSweep(sa, p => p[0].X == 9900000);

            device.Dispose();
            Device("--mode mikrotik --tcp " + device.Port);
            Assert.Equal(10100000, NextSweep(sa, p => true).Last().X);
            sa.close();
        }

        [Fact]
        public void OlimexServer_LogsInThroughMinicomAndSweeps()
        {
            StandIn device = Device("--mode olimex --user op --password secret --min 100000 --max 200000");
            GarverenSpectrumAnalyzer sa = new GarverenSpectrumAnalyzer(null, "127.0.0.1", "op", "secret", COMServerType.Olimex, device.Port);

            sa.open();
            Assert.True(sa.IsDetected);
            NextSweep(sa, p => true);
            Assert.Equal("", sa.SAError);
            Assert.True(sa.server.latency > 0);
            Assert.Contains("OK", sa.sendCmd("stop\r\n"));
            // minicom's screen codes (ESC [H ESC [2J) are filtered out of what was read.
            Assert.DoesNotContain("[H", sa.server.readLog.ToString());
            sa.close();
        }

        // A session that is logged in at once opens; a server that never names the device (a raw
        // bridge set as Olimex), or whose shell has no minicom, fails and is closed, so that a
        // retry logs in again.
        [Fact]
        public void OlimexServer_OpensALoggedInSessionAndClosesAFailedOne()
        {
            ComServer auto = new GarverenSpectrumAnalyzer(null, "127.0.0.1", "admin", "admin", COMServerType.Olimex, Device("--mode olimex --autologin").Port).server;
            ComServer bridge = new GarverenSpectrumAnalyzer(null, "127.0.0.1", "admin", "admin", COMServerType.Olimex, Device("--mode mikrotik").Port).server;
            ComServer shell = new GarverenSpectrumAnalyzer(null, "127.0.0.1", "admin", "admin", COMServerType.Olimex, Device("--mode olimex --no-minicom").Port).server;
            bool noName = true;
            Thread t = new Thread(() => noName = bridge.open());
            t.Start();
            Assert.True(auto.open());
            Assert.False(shell.open());
            Assert.Null(shell.stream);
            t.Join();
            Assert.False(noName);
            Assert.Null(bridge.stream);
            auto.close();
        }

        [Fact]
        public void NoDevice_OpenShowsAnErrorAndThrowsNothing()
        {
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int refused = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();

            GarverenSpectrumAnalyzer server = new GarverenSpectrumAnalyzer(null, "127.0.0.1", "admin", "admin", COMServerType.Mikrotik, refused);
            GarverenSpectrumAnalyzer serial = new GarverenSpectrumAnalyzer("/dev/ttyUSB_missing", null, null, null, COMServerType.Olimex, 23);
            serial.AutoDetect = false;
            foreach (GarverenSpectrumAnalyzer sa in new[] { server, serial })
            {
                sa.open();
                Assert.False(sa.IsDetected);
                Assert.False(sa.Realtime);
                Assert.NotEqual("", sa.SAError);
                Assert.Equal("", sa.sendCmd("stop\r\n"));
            }
        }

        /// <summary>
        /// The child runs FWUpgradeDialog on the pty until its progress bar counts the 20 dots of
        /// the upgrade (the dialog's 60 s restart wait that follows is not waited for), or until
        /// it shows a message box. Given a file name, it upgrades that file with a 2 s timeout.
        /// </summary>
        const string FW_CHILD = @"
using System; using System.Reflection; using System.Windows.Forms; using SpectrumAnalyzerControl;
class Child {
    static FieldInfo I(object o, string n) { return o.GetType().GetField(n, BindingFlags.NonPublic | BindingFlags.Instance); }
    static object F(object o, string n) { return I(o, n).GetValue(o); }
    [STAThread] static void Main(string[] a) {
        var sa = new GarverenSpectrumAnalyzer(a[0], null, null, null, COMServerType.Olimex, 23);
        sa.openDetect();
        var files = sa.getFwFiles();
        Console.WriteLine(""FILES "" + string.Join("","", files));
        if (a.Length > 1) files = new System.Collections.Generic.List<string> { a[1] };
        var dlg = new FWUpgradeDialog(files, sa);
        if (a.Length > 1) I(dlg, ""_upgradeTimeout"").SetValue(dlg, 2000);
        var t = new Timer() { Interval = 50 };
        DateTime end = DateTime.Now.AddSeconds(30);
        t.Tick += delegate {
            foreach (Form f in Application.OpenForms) if (f.Modal) { Console.WriteLine(""BOX "" + f.Text); Environment.Exit(0); }
            int v = ((ProgressBar)F(dlg, ""_pbProgress"")).Value;
            if (v >= 20 || DateTime.Now > end) { Console.WriteLine(""PROGRESS "" + v); Environment.Exit(0); }
        };
        dlg.Shown += delegate { ((ListBox)F(dlg, ""_lbFiles"")).SelectedIndex = 0; ((Button)F(dlg, ""_bStartStopUpgrade"")).PerformClick(); t.Start(); };
        Application.Run(dlg);
    }
}";

        [Fact]
        public void FirmwareDialog_CountsTheUpgradeProgressOnThePty()
        {
            StandIn device = Device("", true);
            File.WriteAllText(Path.Combine(device.Drive, "FIRMWARE", "fw_v2.0.1.fw"), "stand-in firmware");

            string output = Child(FW_CHILD, device.Tty);
            Assert.Contains("FILES fw_v2.0.1.fw", output);
            Assert.Contains("PROGRESS 20", output);

            // The stand-in took the file: the next identification reports its version.
            GarverenSpectrumAnalyzer sa = new GarverenSpectrumAnalyzer(null, "127.0.0.1", "admin", "admin", COMServerType.Mikrotik, device.Port);
            sa.openDetect();
            Assert.Equal("2.0.1", sa.Version);
            sa.close();

            // A file that is not on the device's drive: no dots come, and the upgrade fails.
            Assert.Contains("BOX Software Update Failed", Child(FW_CHILD, device.Tty + " fw_v9.9.9.fw"));
        }

        /// <summary>
        /// The startup dialog until its detection ends, when it prints the devices found; then
        /// Import Local New (button 2) and Import Local All (3) each print the files of the main
        /// window they open. Given a server type, it detects on a server of that type and ends.
        /// </summary>
        const string STARTUP_CHILD = @"
using System; using System.Linq; using System.Reflection; using System.Windows.Forms; using SpectrumAnalyzerControl;
class Child {
    static object F(object o, string n) { return o.GetType().GetField(n, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o); }
    static void Import(StartupDialog d, int button) {
        typeof(Control).GetMethod(""OnClick"", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(((Control)F(d, ""_buttonPanel"")).Controls[button], new object[] { EventArgs.Empty });
        SAMainWnd w = Application.OpenForms.OfType<SAMainWnd>().Last();
        Console.WriteLine(button + "" "" + string.Join("","", w.SA.ImportedFiles.Select(f => f.FileName).OrderBy(n => n)));
        w.Dispose();
    }
    [STAThread] static void Main(string[] a) {
        if (a.Length > 0) {
            SimpleSettings.AppSettings.ActiveConnection = 1;
            SimpleSettings.AppSettings.SCServerAddress = ""127.0.0.1"";
            SimpleSettings.AppSettings.RemoteServerType = a[0];
        }
        var d = new StartupDialog();
        var t = new Timer() { Interval = 100 };
        t.Tick += delegate {
            if (((System.Threading.Thread)F(d, ""_detectThread"")).IsAlive) return;
            t.Stop();
            Console.WriteLine(""DEVICES "" + ((System.Collections.IList)F(d, ""_devices"")).Count);
            if (a.Length > 0) Environment.Exit(0);
            Import(d, 2);
            Import(d, 3);
            Environment.Exit(0);
        };
        d.Shown += delegate { t.Start(); };
        Application.Run(d);
    }
}";

        // The local cache of the device (SA_<serial>_<product> in the program's folder) holds a
        // file; the device's CURVES two others, which detection copies in as new.
        [Fact]
        public void StartupDialog_DetectsTheDeviceAndImportsTheNewOrAllFilesOfItsCurves()
        {
            StandIn device = Device("--serial 42 --product SC-X", true);
            string cache = Path.Combine(_dir, "home", MainWindowTests.AppName, "SA_42_SC-X");
            Directory.CreateDirectory(cache);
            ImportTests.writeScc(Path.Combine(cache, "old.scc"), SpectrumFamily.V1, ImportTests.trace(6000000, 500, 41, -70));
            ImportTests.writeScc(Path.Combine(device.Drive, "CURVES", "a.scc"), SpectrumFamily.V1, ImportTests.trace(6000000, 500, 41, -60));
            ImportTests.writeScc(Path.Combine(device.Drive, "CURVES", "b.scc"), SpectrumFamily.V1, ImportTests.trace(7000000, 500, 41, -60));

            string output = Child(STARTUP_CHILD, "");
            Assert.Contains("2 a.scc,b.scc\n", output);
            Assert.Contains("3 a.scc,b.scc,old.scc\n", output);

            // A server type the settings do not know finds no device.
            Assert.Contains("DEVICES 0", Child(STARTUP_CHILD, "Other"));
        }

        /// <summary>
        /// The main window on the serial port of the settings; prints the strongest point of the
        /// display once a sweep shows the carrier (or after 30 s).
        /// </summary>
        const string SERIAL_CHILD = @"
using System; using System.Drawing; using System.Linq; using System.Reflection; using System.Windows.Forms; using SpectrumAnalyzerControl;
class Child {
    [STAThread] static void Main(string[] a) {
        SimpleSettings.AppSettings.ActiveConnection = 0;
        SimpleSettings.AppSettings.Port = a[0];
        SimpleSettings.AppSettings.AutoDetect = false;
        var w = new SAMainWnd(null);
        var display = (SA_Display)typeof(SAMainWnd).GetField(""_spectrumPanel"", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(w);
        var t = new Timer() { Interval = 100 };
        DateTime end = DateTime.Now.AddSeconds(30);
        t.Tick += delegate {
            Point top = display.Buffer == null ? Point.Empty : display.Buffer.Points.OrderByDescending(p => p.Y).First();
            if (top.Y < -60 && DateTime.Now < end) return;
            Console.WriteLine(""PEAK "" + top.X + "" "" + top.Y);
            Environment.Exit(0);
        };
        w.Shown += delegate { t.Start(); };
        Application.Run(w);
    }
}";

        [Fact]
        public void SerialLine_LiveSweepsReachTheDisplay()
        {
            StandIn device = Device("--carrier 8000000:-40", true);
            string output = Child(SERIAL_CHILD, device.Tty);
            Assert.Matches(@"PEAK 8000000 -(39|4[0-3])\b", output);
        }

        // OPTIONS: the server saved in the dialog differs from the window's (another user and
        // port), so the window connects to it and shows that device's range.
        [Fact]
        public void Options_SavesTheConnectionAndReconnectsWhenItDiffers()
        {
            StandIn first = Device("--carrier 8000000:-40"), other = Device("--family Sub3 --min 300000 --max 3000000");
            SAMainWnd w = MainWindowTests.openLive(first);
            try
            {
                Assert.Equal(12000000f, w.SA.MaximumFrequency);
                MainWindowTests.Answers.Enqueue(f =>
                {
                    MainWindowTests.field<NumericUpDown>(f, "_nTelnetPort").Value = other.Port;
                    MainWindowTests.field<TextBox>(f, "_tbUser").Text = "other";
                    f.Controls.OfType<Button>().First(b => b.Text == "Save").PerformClick();
                });
                MainWindowTests.menu(w, SAMainWnd.SYSTEM_ID, SAMainWnd.OPTIONS_ID);
                Assert.Equal(other.Port, SimpleSettings.AppSettings.TelnetPort);
                Assert.True(MainWindowTests.waitFor(() => w.SA.IsDetected && w.SA.MaximumFrequency == 3000000f), "the window stayed on the old server");
            }
            finally
            {
                w.Dispose();
            }
        }

        // The settings file held open by another program: one that others may read is read, one
        // that is locked is not overwritten with defaults.
        [Fact]
        public void Options_SettingsFileHeldOpenIsReadOrLeftAsItIs()
        {
            string file = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\" + MainWindowTests.AppName + "\\app_settings.txt";
            byte[] settings = File.Exists(file) ? File.ReadAllBytes(file) : null;
            try
            {
                File.WriteAllText(file, "Port=COM7\r\n");
                using (new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    SimpleSettings.AppSettings.Refresh();
                    Assert.Equal("COM7", SimpleSettings.AppSettings.Port);
                }
                using (new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.None))
                    SimpleSettings.AppSettings.Refresh();
                SimpleSettings.AppSettings.TelnetPort = 2424;
                SimpleSettings.AppSettings.Save();
                Assert.Equal("Port=COM7\r\n", File.ReadAllText(file));
            }
            finally
            {
                if (settings != null) File.WriteAllBytes(file, settings);
                else File.Delete(file);
                SimpleSettings.AppSettings.Refresh();
            }
        }

        /// <summary>
        /// The main window on a file that does not exist; prints whether the DEV button shows and,
        /// when it does, whether the event log it opens takes a line the analyzer logs.
        /// </summary>
        const string DEV_CHILD = @"
using System; using System.Reflection; using System.Windows.Forms; using SpectrumAnalyzerControl;
class Child {
    static object F(object o, string n) { return o.GetType().GetField(n, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o); }
    [STAThread] static void Main() {
        var w = new SAMainWnd(""\""none.scc\"""");
        w.Shown += delegate {
            var dev = (Button)F(w, ""_bDevMenu"");
            Console.WriteLine(""DEV "" + dev.Visible);
            if (dev.Visible) {
                typeof(Control).GetMethod(""OnClick"", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(dev, new object[] { EventArgs.Empty });
                w.SA.log(""probe line"");
                for (int i = 0; i < 20; i++) { Application.DoEvents(); System.Threading.Thread.Sleep(50); }
                Console.WriteLine(""LOG "" + ((TextBox)F(GarverenSpectrumAnalyzer.EventLog, ""_tbLog"")).Text.Contains(""probe line""));
            }
            Environment.Exit(0);
        };
        Application.Run(w);
    }
}";

        // In its own process: in one, windows left by other tests would flood the event log with
        // the errors of their display threads.
        [Fact]
        public void DevButtonOnlyWithDevCfgOpensTheEventLogOfTheAnalyzersLines()
        {
            Directory.CreateDirectory(Path.Combine(_dir, "home", MainWindowTests.AppName));
            Assert.Contains("DEV False", Child(DEV_CHILD, ""));
            File.WriteAllText(Path.Combine(_dir, "home", MainWindowTests.AppName, SAMainWnd.DEV_CFG_FILE), "");
            string output = Child(DEV_CHILD, "");
            Assert.Contains("DEV True", output);
            Assert.Contains("LOG True", output);
        }

        internal static int Run(string file, string args)
        {
            Process p = Process.Start(new ProcessStartInfo(file, args) { UseShellExecute = false });
            p.WaitForExit();
            return p.ExitCode;
        }
    }
}
