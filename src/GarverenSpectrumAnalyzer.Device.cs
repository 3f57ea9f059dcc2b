using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.IO.Ports;
using System.Text;
using System.Threading;

namespace SpectrumAnalyzerControl
{
    /// <summary>
    /// The device connection: one text command set (stop, info, set, sweep, DN_RUN; each reply
    /// ends with the prompt "->") over a serial port or the remote COM server.
    /// </summary>
    public partial class GarverenSpectrumAnalyzer
    {
        private const int COMMAND_TIMEOUT = 2000;
        private const int DETECT_TIMEOUT = 1000;

        public SerialPort Port;
        public ComServer server;
        public bool AutoDetect = true;
        public string Drive, Version, ProductCode, SerialNumber;
        public string SAError = "";
        public DateTime successfulRead = DateTime.Now;

        private bool _isDetected;
        private bool _realtime;
        private volatile bool _upgrading;
        /// <summary>
        /// The running realtime thread; a thread that is no longer this one ends.
        /// </summary>
        private volatile Thread _realtimeThread;
        private object _ioLock = new object();
        /// <summary>
        /// The settings the device was last given, by "set" key.
        /// </summary>
        private Dictionary<string, int> _sentSettings = new Dictionary<string, int>();

        public GarverenSpectrumAnalyzer(string port, string host, string user, string password, COMServerType type, int tcpPort)
        {
            setPort(port);
            if (host != null)
                server = new ComServer(host, this, user, password, type, tcpPort);
        }

        public bool UseServer
        {
            get { return server != null; }
        }

        public bool IsDetected
        {
            get { return _isDetected; }
        }

        public bool Realtime
        {
            get { return _realtime; }
        }

        private void setRealtime(bool value)
        {
            if (_realtime == value) return;
            _realtime = value;
            NotifyPropertyChanged(TITLE_REALTIME);
        }

        public static void TelnetEvent(string msg)
        {
            log("Telnet: " + msg, true);
        }

        public void setPort(string port)
        {
            if (Port != null)
            {
                try { Port.Close(); }
                catch { }
            }
            Port = null;
            if (port != null)
            {
                Port = new SerialPort(port, 115200, Parity.None, 8, StopBits.One);
                Port.ReadTimeout = DETECT_TIMEOUT;
                Port.WriteTimeout = DETECT_TIMEOUT;
            }
        }

        /// <summary>
        /// Sends one command and returns the device's reply up to the prompt ("" when nothing
        /// answered).
        /// </summary>
        private string command(string cmd, int timeout)
        {
            lock (_ioLock)
            {
                DateTime t0 = DateTime.Now;
                if (UseServer)
                {
                    string r = server.processCmd(cmd, timeout);
                    server.latency = (long)(DateTime.Now - t0).TotalMilliseconds;
                    return r;
                }
                if (Port == null) return "";
                try
                {
                    if (!Port.IsOpen) Port.Open();
                    Port.DiscardInBuffer();
                    Port.Write(cmd + "\r\n");
                    StringBuilder sb = new StringBuilder();
                    while ((DateTime.Now - t0).TotalMilliseconds < timeout)
                    {
                        string s = Port.ReadExisting();
                        if (s.Length == 0)
                        {
                            Thread.Sleep(5);
                            continue;
                        }
                        sb.Append(s);
                        if (sb.ToString().Contains("->"))
                            return sb.ToString();
                    }
                    log("Command <" + cmd + "> timed out, read: " + sb.ToString());
                }
                catch (Exception e)
                {
                    log("Command <" + cmd + "> failed on " + Port.PortName + " : " + e.Message);
                }
                return "";
            }
        }

        public string sendCmd(string cmd)
        {
            string reply = command(cmd.Trim(), COMMAND_TIMEOUT);
            // A device that isn't streaming leaves no connection banner (over imported traces).
            if (!_realtime)
                SAError = "";
            return reply;
        }

        /// <summary>
        /// Asks the device who it is; fills the identification and the device's own range.
        /// </summary>
        private bool identify(int timeout)
        {
            if (command("stop", timeout).Length == 0)
            {
                _isDetected = false;
                return false;
            }
            string reply = command("info", timeout);
            Dictionary<string, string> info = new Dictionary<string, string>();
            foreach (string line in reply.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = line.IndexOf('=');
                if (eq > 0)
                    info[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
            }
            if (!info.ContainsKey("ProductCode") || !info.ContainsKey("MinFrequency") || !info.ContainsKey("MaxFrequency"))
            {
                _isDetected = false;
                return false;
            }

            bool newDevice = ProductCode != info["ProductCode"] || !info.ContainsKey("SerialNumber") || SerialNumber != info["SerialNumber"];
            ProductCode = info["ProductCode"];
            SerialNumber = info.ContainsKey("SerialNumber") ? info["SerialNumber"] : null;
            Version = info.ContainsKey("Version") ? info["Version"] : null;
            // A drive the device reports through the server is not on this machine.
            Drive = info.ContainsKey("Drive") && !UseServer ? info["Drive"] : null;
            int min = Convert.ToInt32(info["MinFrequency"], CultureInfo.InvariantCulture);
            int max = Convert.ToInt32(info["MaxFrequency"], CultureInfo.InvariantCulture);
            parameters[SAParam.MinFrequency] = min;
            parameters[SAParam.MaxFrequency] = max;
            if (info.ContainsKey("Family"))
                parameters[SAParam.Family] = info["Family"];

            // A new device, or a range the device can't sweep, starts from its full range.
            if (newDevice || StartFrequency < min || EndFrequency > max)
                setStartToEndAndAdjust(min, max);
            if (newDevice)
                ResolutionBandwidth = defaultRbw();
            _sentSettings = new Dictionary<string, int>();
            _isDetected = true;
            successfulRead = DateTime.Now;
            log("Detected " + ProductCode + " " + SerialNumber + " v" + Version + " on " + (UseServer ? server.ToString() : Port.PortName));
            return true;
        }

        /// <summary>
        /// Identifies the device and leaves the serial port closed.
        /// </summary>
        public void openDetect()
        {
            try
            {
                if (identify(DETECT_TIMEOUT))
                    SAError = "";
            }
            catch (Exception e)
            {
                _isDetected = false;
                log("Detection failed: " + e.Message);
            }
            if (Port != null)
            {
                try { Port.Close(); }
                catch { }
            }
        }

        /// <summary>
        /// Connects, identifies the device and starts the realtime sweeps. Without a device it
        /// only sets SAError.
        /// </summary>
        public void open()
        {
            _upgrading = false;
            try
            {
                bool found = (UseServer || Port != null) && identify(COMMAND_TIMEOUT);
                if (!found && !UseServer && AutoDetect)
                {
                    string tried = Port == null ? null : Port.PortName;
                    foreach (string name in SerialPort.GetPortNames())
                    {
                        if (name == tried) continue;
                        setPort(name);
                        if (identify(DETECT_TIMEOUT)) { found = true; break; }
                    }
                    if (!found) setPort(tried);
                }
                if (!found)
                {
                    SAError = ComServer.MSG_NOT_RESPONDING;
                    setRealtime(false);
                    return;
                }
                SAError = "";
                startSCRealtimeThread();
            }
            catch (Exception e)
            {
                _isDetected = false;
                SAError = ComServer.MSG_NOT_RESPONDING;
                log("Open failed: " + e.Message);
            }
        }

        public void close()
        {
            lock (_ioLock)
            {
                // Not joined: the thread may be waiting on the window's thread, which may be this one.
                _realtimeThread = null;
                if (Port != null)
                {
                    try { Port.Close(); }
                    catch { }
                }
                if (server != null)
                    server.close();
            }
            _isDetected = false;
            setRealtime(false);
        }

        /// <summary>
        /// Returns to the default sweep settings and/or the device's full range; the realtime
        /// thread then sends them.
        /// </summary>
        public void reset(bool defaults, bool fullRange)
        {
            if (fullRange)
                setStartToEndAndAdjust(Convert.ToInt32(parameters[SAParam.MinFrequency]), Convert.ToInt32(parameters[SAParam.MaxFrequency]));
            if (defaults)
            {
                RbwAuto = true;
                ResolutionBandwidth = defaultRbw();
                VbwAuto = true;
                Attenuation = 0;
                Gain = 0;
                Lna = 0;
                SignID = 0;
                Detect_mode = Detector.MAX;
                HoldMode = ValueHoldMode.None;
                SweepMode = SweepMode.Continuous;
            }
        }

        /// <summary>
        /// The RBW the menu selects for the device (setDefaultGuiState): 300 for a 0.3-3 GHz Sub3, else 1000.
        /// </summary>
        private int defaultRbw()
        {
            return Family == SpectrumFamily.Sub3.ToString() && MinimalFrequency >= 300000 && MaximumFrequency <= 3000000 ? 300 : 1000;
        }

        public void startSCRealtimeThread()
        {
            if (_realtimeThread == null || !_realtimeThread.IsAlive)
            {
                Thread t = new Thread(realtimeProcess);
                t.IsBackground = true;
                _realtimeThread = t;
                t.Start();
            }
            setRealtime(true);
        }

        private Dictionary<string, int> deviceSettings()
        {
            Dictionary<string, int> s = new Dictionary<string, int>();
            s["start"] = (int)StartFrequency;
            s["stop"] = (int)EndFrequency;
            s["step"] = (int)FrequencyStep;
            s["rbw"] = ResolutionBandwidth;
            s["vbw"] = VideoBandwidth;
            s["att"] = Attenuation;
            s["gain"] = Gain;
            s["lna"] = Lna;
            s["det"] = (int)Detect_mode;
            s["mode"] = (int)SweepMode;
            s["sid"] = SignID;
            s["offset"] = RefOffset;
            return s;
        }

        /// <summary>
        /// Sends the settings that changed since the device was last given them.
        /// </summary>
        private void sendSettings()
        {
            StringBuilder cmd = new StringBuilder();
            Dictionary<string, int> now = deviceSettings();
            foreach (KeyValuePair<string, int> kv in now)
            {
                int old;
                if (!_sentSettings.TryGetValue(kv.Key, out old) || old != kv.Value)
                    cmd.Append(" " + kv.Key + "=" + kv.Value.ToString(CultureInfo.InvariantCulture));
            }
            if (cmd.Length == 0) return;
            string reply = realtimeCommand("set" + cmd.ToString());
            if (reply.Contains("ERR"))
                log("Device refused <set" + cmd + "> : " + reply);
            if (reply.Length > 0)
                _sentSettings = now;
        }

        /// <summary>
        /// Parses "DATA start step count v1,v2,..." into points (X kHz, Y dBm).
        /// </summary>
        private static Point[] parseSweep(string reply)
        {
            int i = reply.IndexOf("DATA ");
            if (i < 0) return null;
            string line = reply.Substring(i + 5);
            int end = line.IndexOfAny(new char[] { '\r', '\n' });
            if (end >= 0) line = line.Substring(0, end);
            string[] parts = line.Trim().Split(' ');
            if (parts.Length < 4) return null;
            int start = int.Parse(parts[0], CultureInfo.InvariantCulture);
            int step = int.Parse(parts[1], CultureInfo.InvariantCulture);
            int count = int.Parse(parts[2], CultureInfo.InvariantCulture);
            string[] values = parts[3].Split(',');
            if (values.Length != count) return null;
            Point[] points = new Point[count];
            for (int j = 0; j < count; j++)
                points[j] = new Point(start + j * step, int.Parse(values[j], CultureInfo.InvariantCulture));
            return points;
        }

        /// <summary>
        /// A command of the realtime thread; none once close() has let the thread go.
        /// </summary>
        private string realtimeCommand(string cmd)
        {
            lock (_ioLock)
            {
                if (_realtimeThread != Thread.CurrentThread) return "";
                return command(cmd, COMMAND_TIMEOUT);
            }
        }

        private void realtimeProcess()
        {
            SweepMode lastMode = SweepMode;
            bool singleDone = false;
            while (_realtimeThread == Thread.CurrentThread)
            {
                try
                {
                    // No connection banner of the device stays over imported traces.
                    if (ImportedMode)
                        SAError = "";
                    if (ImportedMode || _upgrading || !_isDetected)
                    {
                        Thread.Sleep(100);
                        continue;
                    }
                    sendSettings();
                    if (SweepMode != lastMode)
                    {
                        lastMode = SweepMode;
                        singleDone = false;
                    }
                    if (SweepMode == SweepMode.Stop || (SweepMode == SweepMode.Single && singleDone))
                    {
                        Thread.Sleep(100);
                        continue;
                    }

                    DateTime t0 = DateTime.Now;
                    Point[] points = parseSweep(realtimeCommand("sweep"));
                    if (_realtimeThread != Thread.CurrentThread) break;
                    if (points == null)
                    {
                        SAError = ComServer.MSG_NOT_RESPONDING;
                        Thread.Sleep(500);
                        continue;
                    }
                    if (ImportedMode) continue;
                    // A sweep taken before a range change is dropped; a device that sweeps
                    // another range (restarted behind the server) is given the settings again.
                    if (points.Length != PointsCount || points[0].X != (int)StartFrequency)
                    {
                        _sentSettings = new Dictionary<string, int>();
                        continue;
                    }
                    SweepTime = (DateTime.Now - t0).TotalSeconds;
                    Position = points.Length;
                    successfulRead = DateTime.Now;
                    SAError = "";
                    singleDone = SweepMode == SweepMode.Single;
                    processSweep(points);
                }
                catch (Exception e)
                {
                    log("Realtime sweep failed: " + e.Message);
                    Thread.Sleep(500);
                }
            }
        }

        /// <summary>
        /// The firmware files (names) in the device's FIRMWARE folder.
        /// </summary>
        public List<string> getFwFiles()
        {
            List<string> files = new List<string>();
            if (Drive != null && Directory.Exists(Drive + "FIRMWARE"))
                foreach (string f in Directory.GetFiles(Drive + "FIRMWARE", "*.fw"))
                    files.Add(Path.GetFileName(f));
            return files;
        }

        /// <summary>
        /// Sends "DN_RUN file" and leaves the reply on the open serial port for FWUpgradeDialog
        /// to read; the realtime thread stays off the port until the next open().
        /// </summary>
        public void startUpgrade(string file)
        {
            lock (_ioLock)
            {
                _upgrading = true;
                try
                {
                    if (!Port.IsOpen) Port.Open();
                    Port.DiscardInBuffer();
                    Port.Write("DN_RUN " + file + "\r\n");
                }
                catch (Exception e)
                {
                    log("Firmware upgrade start failed: " + e.Message);
                }
            }
        }
    }
}
