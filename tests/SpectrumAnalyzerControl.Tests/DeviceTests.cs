using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using SpectrumAnalyzerControl;
using Xunit;

namespace SpectrumAnalyzerControl.Tests
{
    /// <summary>
    /// The analyzer class against the stand-in device (stubs/sa_device.py) over TCP, and the
    /// firmware dialog over the stand-in's pty in a child mono process with the pty shim.
    /// </summary>
    public class DeviceTests : IDisposable
    {
        readonly List<Process> _processes = new List<Process>();
        readonly string _dir = Path.Combine(Path.GetTempPath(), "device_tests_" + Guid.NewGuid().ToString("N"));

        static string Root
        {
            get
            {
                DirectoryInfo d = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
                while (!File.Exists(Path.Combine(d.FullName, "stubs", "sa_device.py")))
                    d = d.Parent;
                return d.FullName;
            }
        }

        Process Start(string file, string args, string dir)
        {
            ProcessStartInfo si = new ProcessStartInfo(file, args) { WorkingDirectory = dir, UseShellExecute = false, RedirectStandardOutput = true };
            Process p = Process.Start(si);
            _processes.Add(p);
            return p;
        }

        /// <summary>
        /// Starts the stand-in on a free TCP port (its drive in the test folder) and returns the port.
        /// </summary>
        int StandIn(string args)
        {
            Process p = Start("python3", "stubs/sa_device.py --tcp 0 --print-port --drive " + Path.Combine(_dir, "drive") + " " + args, Root);
            return int.Parse(p.StandardOutput.ReadLine());
        }

        public void Dispose()
        {
            // SIGTERM first, so the stand-in removes its /dev/ttyUSB link.
            foreach (Process p in _processes)
            {
                try
                {
                    Run("kill", p.Id.ToString());
                    if (!p.WaitForExit(2000)) p.Kill();
                }
                catch { }
            }
            try { Directory.Delete(_dir, true); }
            catch { }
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
            int port = StandIn("--mode mikrotik --carrier 8000000:-40 --carrier 10000000:-60");
            GarverenSpectrumAnalyzer sa = new GarverenSpectrumAnalyzer(null, "127.0.0.1", "admin", "admin", COMServerType.Mikrotik, port);

            sa.openDetect();
            Assert.True(sa.IsDetected);
            Assert.Equal("SC-6-12", sa.ProductCode);
            Assert.Equal("10000001", sa.SerialNumber);
            Assert.Equal("V1", sa.Family);
            Assert.Equal(6000000f, sa.StartFrequency);
            Assert.Equal(12000000f, sa.EndFrequency);
            Assert.Equal(Path.Combine(_dir, "drive") + "/", sa.Drive);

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

        [Fact]
        public void OlimexServer_LogsInThroughMinicomAndSweeps()
        {
            int port = StandIn("--mode olimex --user op --password secret --min 100000 --max 200000");
            GarverenSpectrumAnalyzer sa = new GarverenSpectrumAnalyzer(null, "127.0.0.1", "op", "secret", COMServerType.Olimex, port);

            sa.open();
            Assert.True(sa.IsDetected);
            NextSweep(sa, p => true);
            Assert.Equal("", sa.SAError);
            Assert.True(sa.server.latency > 0);
            Assert.Contains("OK", sa.sendCmd("stop\r\n"));
            sa.close();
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
        /// the upgrade (the dialog's 60 s restart wait that follows is not waited for).
        /// </summary>
        const string FW_CHILD = @"
using System; using System.Reflection; using System.Windows.Forms; using SpectrumAnalyzerControl;
class Child {
    static object F(object o, string n) { return o.GetType().GetField(n, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o); }
    [STAThread] static void Main(string[] a) {
        var sa = new GarverenSpectrumAnalyzer(a[0], null, null, null, COMServerType.Olimex, 23);
        sa.openDetect();
        var files = sa.getFwFiles();
        Console.WriteLine(""FILES "" + string.Join("","", files));
        var dlg = new FWUpgradeDialog(files, sa);
        var t = new Timer() { Interval = 50 };
        DateTime end = DateTime.Now.AddSeconds(30);
        t.Tick += delegate {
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
            string bin = AppDomain.CurrentDomain.BaseDirectory;
            Directory.CreateDirectory(Path.Combine(_dir, "drive", "FIRMWARE"));
            File.WriteAllText(Path.Combine(_dir, "drive", "FIRMWARE", "fw_v2.0.1.fw"), "stand-in firmware");
            File.WriteAllText(Path.Combine(_dir, "child.cs"), FW_CHILD);
            string shim = Path.Combine(_dir, "pty_shim.so");
            Assert.Equal(0, Run("gcc", "-shared -fPIC -o " + shim + " " + Path.Combine(Root, "stubs", "pty_shim.c") + " -ldl"));
            Assert.Equal(0, Run("mcs", "-out:" + Path.Combine(_dir, "child.exe") + " -r:" + Path.Combine(bin, "SpectrumAnalyzerControl.exe") + " -r:System.Windows.Forms.dll -r:System.Drawing.dll " + Path.Combine(_dir, "child.cs")));
            File.Copy(Path.Combine(bin, "SpectrumAnalyzerControl.exe"), Path.Combine(_dir, "SpectrumAnalyzerControl.exe"));

            int n = 50;
            while (File.Exists("/dev/ttyUSB" + n)) n++;
            int port = StandIn("--pty " + n);

            ProcessStartInfo si = new ProcessStartInfo("mono", "child.exe /dev/ttyUSB" + n) { WorkingDirectory = _dir, UseShellExecute = false, RedirectStandardOutput = true };
            si.EnvironmentVariables["LD_PRELOAD"] = shim;
            Process child = Process.Start(si);
            _processes.Add(child);
            string output = child.StandardOutput.ReadToEnd();
            Assert.True(child.WaitForExit(40000));
            Assert.Contains("FILES fw_v2.0.1.fw", output);
            Assert.Contains("PROGRESS 20", output);

            // The stand-in took the file: the next identification reports its version.
            GarverenSpectrumAnalyzer sa = new GarverenSpectrumAnalyzer(null, "127.0.0.1", "admin", "admin", COMServerType.Mikrotik, port);
            sa.openDetect();
            Assert.Equal("2.0.1", sa.Version);
            sa.close();
        }

        static int Run(string file, string args)
        {
            Process p = Process.Start(new ProcessStartInfo(file, args) { UseShellExecute = false });
            p.WaitForExit();
            return p.ExitCode;
        }
    }
}
