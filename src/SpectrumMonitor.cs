/*
 * Holds a monitoring session's key=value configuration and turns it into analyzer settings and
 * HTML reports. A configuration comes either from text through FromFile, which parses the lines
 * and checks the mandatory keys, or from the analyzer's current state through FromSM. saveConfig
 * writes it back with explanatory comment lines. applyToSA reconnects the device if the port or
 * server changed, validates the per-family settings, and configures markers, power-in-band and
 * mask; it then resets statistics, StartTime and the result tables through initResults. While
 * running, pushResult adds one row per call to the current day's details table and rewrites that
 * day's details HTML, and pushSummary rewrites the session summary HTML; both do nothing until
 * initResults has given ResultSummary its columns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Globalization;
using System.IO;

namespace SpectrumAnalyzerControl
{
    public class SpectrumMonitor
    {
        public static String FILE_EXTENSION = "smmc";
        /// <summary>
        /// Names each day's results subfolder and the matching details table. pushResult and
        /// pushSummary compare the last table's name with today's date in this format to detect a
        /// change of day.
        /// </summary>
        public static String DIR_FORMAT = "yyyy_MM_dd";

        /// <summary>
        /// Key of the ResultSummary rows. pushResult finds a day's row by selecting on the Date
        /// column formatted this way, and both reports show their dates in it.
        /// </summary>
        public static String SUMMARY_DATE_FORMAT = "dd-MMM-yyyy";
        /// <summary>
        /// Stamps report file names with the session StartTime. Every details and summary file
        /// written in one session therefore shares one suffix, and each push overwrites the
        /// previous file.
        /// </summary>
        public static String SCC_FORMAT = "yyyy_MM_dd_HH_mm_ss";

        /// <summary>
        /// FromFile throws if any of these keys is absent or was read back as null. Keys are
        /// case-sensitive, so a line such as Start=... does not satisfy start.
        /// </summary>
        private static string[] MANDATORY_PARAMS = new String[] { "start", "stop", "savemode", "minlevel", "maxlevel" };

        private GarverenSpectrumAnalyzer SA;
        public SA_Display SAPanel;
        public String fromFile = null;

        /// <summary>
        /// Number of frequency/delta column pairs in each details table. pushResult expects its
        /// violations list to hold at most twice this many entries.
        /// </summary>
        public int MaxViolations = 5;
        /// <summary>
        /// Raw configuration values. Values parsed from a file are strings or null, while FromSM
        /// also stores the analyzer's own property values, so readers convert through ToString.
        /// </summary>
        private Dictionary<String, object> _params = new Dictionary<string, object>();
        /// <summary>
        /// One details table per day of the session, named in DIR_FORMAT. Only the last table keeps
        /// its rows; pushResult empties the previous one when a new day starts.
        /// </summary>
        public List<DataTable> Results = new List<DataTable>();
        /// <summary>
        /// Per-day totals. initResults gives it the columns Date, Files, Failed and Directory, and
        /// the report code reads them by position 0 to 3. Counts are held as strings.
        /// </summary>
        public DataTable ResultSummary = new DataTable();


        /// <summary>
        /// Lines that saveConfig writes just above the matching key. Keys without an entry here are
        /// written with no comment line.
        /// </summary>
        private Dictionary<String, String> _comments = new Dictionary<string, string>
        {
            {"host","# " + AppRes.DevicePrefix + " Server ip address or hostname"},
            {"serverport","# " + AppRes.DevicePrefix + " Server tcpip port"},
            {"servertype","# " + AppRes.DevicePrefix + " Server type Olimex, Mikrotik"},

            {"tracemode","# minhold, maxhold, minmaxhold, avg2, avg4, avg8, avg16"},
            {"maskfile","# mask file should be located in the same directory as the .smmc file"},
            {"savemode","# determines when scc files are saved - pib (pib out of range), mask (spectrum exceeds mask), all (every sweep is saved)"},
            {"minsaveinterval","# scc file saves will not occur more often than this value (seconds) (Leave empty to disable interval)"},
            {"saveonalertend","# save scc file when spectrum returns to normal conditions (mask/pib passes)"},
            {"resultsdir","# Directory path were monitoring results will be saved (Leave empty to use .smmc file directory)"},

            {"saveimage","# save "+AppRes.AppName+" image file in addition to .scc file"},


            {"lcdon","# keep "+AppRes.DevicePrefix+" LCD screen on during monitoring session"},

            {"rbw","#  10 / 30 / 100 / 300 / 1000 kHz for " + AppRes.DevicePrefix + "_0.3-3 GHz; 100 / 300 / 1000 kHz for " + AppRes.DevicePrefix + "_V2"},
            {"vbw","# 1 / 3 / 10 / 30 / 100 kHz  "},
            {"lna","# set low noise amplifier on - 1, off - 0"},
            {"att","# set attenuation value [0-31]"},
            {"gain","# set gain value [-12 / -6 / 0 / 6 / 12]"},
            {"det","# set detector value: AVG / MIN / MAX"}
        };

        /// <summary>
        /// Session counters shown in the summary report. applyToSA replaces this dictionary with
        /// zeroed counters each time monitoring starts, and pushSummary reads these five keys by
        /// name.
        /// </summary>
        public Dictionary<String, object> Statistics = new Dictionary<string, object> 
        {
            {"Sweeps",0},
            {"Files Saved",0},
            {"Files Saved Today",0},
            {"Mask Fails",0},
            {"PiB Fails",0}
        };

        /// <summary>
        /// Stores only the analyzer; nothing reaches the device until parameters are set and
        /// applyToSA runs.
        /// </summary>
        public SpectrumMonitor(GarverenSpectrumAnalyzer sa)
        {
            this.SA = sa;
        }

        /// <summary>
        /// Target level and allowed deviation for the power-in-band check. applyToSA sets both to
        /// null when PiB is disabled.
        /// </summary>
        public int? PibTarget { get; set; }
        public int? PibDelta { get; set; }

        /// <summary>
        /// True once applyToSA has found both a mask file name and a positive mask frequency.
        /// </summary>
        public bool CheckMask { get; set; }
        public string SaveMode { get; set; }
        public String ResultsDir { get; set; }
        public int SaveInterval { get; set; }

        public DateTime StartTime { get; set; }
        public DateTime LastSave { get; set; }

        public bool SaveImages { get; set; }
        public bool SaveAtAlertEnd { get; set; }

        public Dictionary<String, object> Parameters
        {
            get { return _params; }
        }

        public bool LastSweepFailed { get; set; }

        public bool LCDOn { get; set; }

        /// <summary>
        /// Wall-clock time since StartTime. DateTime.MinValue means monitoring has not started yet,
        /// and in that case the result is zero.
        /// </summary>
        public TimeSpan getUptime()
        {
            if (StartTime != DateTime.MinValue)
            {
                return DateTime.Now - StartTime;
            }
            return new TimeSpan(0);
        }

        /// <summary>
        /// Indexer assignment adds a missing key or overwrites an existing one. A key repeated in a
        /// config file therefore keeps its last value.
        /// </summary>
        public void setConfig(String name, Object value)
        {
            try
            {
                _params[name] = value;
            }
            catch
            {
                _params.Add(name, value);
            }
        }

        /// <summary>
        /// Returns null both for a missing key and for a key stored with a null value, so callers
        /// treat an empty setting and an absent one alike.
        /// </summary>
        public Object getConfig(String name)
        {
            try
            {
                return _params[name];
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Builds the text one key=value line per entry, in the dictionary's enumeration order,
        /// with CRLF line ends. The file is written only when a path is given, and the text is
        /// returned either way.
        /// </summary>
        public String saveConfig(String file)
        {
            String pattern = "{0}={1}\r\n";
            StringBuilder builder = new StringBuilder();
            foreach (String key in _params.Keys)
            {
                if (_comments.ContainsKey(key))
                {
                    builder.Append(_comments[key] + "\r\n");
                }
                // A null value is written as key= with nothing after it. FromFile reads such a
                // line back as null.
                builder.Append(String.Format(pattern, key, _params[key] != null ? _params[key] : ""));
            }

            if (file != null)
            {
                File.WriteAllText(file, builder.ToString(), Encoding.UTF8);
                // A mask name without a backslash is taken as relative to the config file's
                // folder. If no file exists there, the analyzer's current reference line is saved
                // under that name, so the config and its mask stay together.
                if (getConfig("maskfile") != null && (!_params["maskfile"].ToString().Contains("\\")))
                {
                    // Parent of a DirectoryInfo built from a file path is the folder holding the
                    // file; for example, a\b\site.smmc gives a\b, and the mask name is appended to
                    // it.
                    String maskFile = new DirectoryInfo(file).Parent.FullName + "\\" + _params["maskfile"];
                    if (!File.Exists(maskFile))
                    {
                        SA.RefLine.saveReferenceLine(maskFile);
                    }
                }
            }

            return builder.ToString();
        }

        /// <summary>
        /// Reads a whole number, allowing a trailing unit ending in hz. The default is returned
        /// when the key is missing or the text does not convert, so an invalid value quietly
        /// becomes the default.
        /// </summary>
        private int getIntVal(String name, int defaultVal)
        {
            if (getConfig(name) != null)
            {
                try
                {
                    if (getConfig(name).ToString().ToLower().Contains("hz"))
                    {
                        int i = getConfig(name).ToString().ToLower().IndexOf("hz");
                        // Removes the character before hz together with hz. Example: "300 kHz"
                        // lowercases to "300 khz", hz sits at index 5, removing 3 characters from
                        // index 4 leaves "300 ", and trimming gives 300. The unit prefix is
                        // dropped, not applied.
                        return Convert.ToInt32(getConfig(name).ToString().ToLower().Remove(i - 1, 3).Trim());
                    }
                    return Convert.ToInt32(getConfig(name).ToString().ToLower());
                }
                catch
                {
                }
            }
            return defaultVal;
        }

        /// <summary>
        /// Converts a frequency setting to kHz. Text containing ghz is scaled by 1,000,000, and
        /// anything else is treated as MHz and scaled by 1,000. A comma is accepted as the decimal
        /// separator.
        /// </summary>
        private int getFreq(String name)
        {
            if (getConfig(name) != null)
            {
                try
                {
                    if (getConfig(name).ToString().ToLower().Contains("ghz"))
                    {
                        // Example: "2.4 GHz" becomes "2.4", which parses to 2.4 and gives 2.4 ×
                        // 1,000,000 = 2400000.
                        return Convert.ToInt32(Double.Parse(getConfig(name).ToString().ToLower().Replace("ghz", "").Replace(",", ".").Trim(), CultureInfo.InvariantCulture) * 1000000);
                    }
                    // Example: "433,92 MHz" becomes "433.92", which gives 433920. The invariant
                    // culture keeps parsing independent of the machine's locale.
                    return Convert.ToInt32(Double.Parse(getConfig(name).ToString().ToLower().Replace("mhz", "").Replace(",", ".").Trim(), CultureInfo.InvariantCulture) * 1000);
                }
                catch
                {
                }
            }
            // -1 signals a missing or unparsable value. The PiB setup needs both values above -1,
            // and markers need a value above 0.
            return -1;
        }

        /// <summary>
        /// Applies the stored configuration to the analyzer and the display panel in a fixed order.
        /// First it checks the connection, then start and stop, trace mode and the family-specific
        /// settings, then range, PiB, markers, mask and saving. Finally it resets the session
        /// state. Any configuration error shows a message, detaches the monitor, resets the
        /// analyzer and stops further steps.
        /// </summary>
        public void applyToSA(SA_Display saPanel)
        {
            SAPanel = saPanel;
            // The monitor is attached before the connection checks, so it stays attached even when
            // the method returns early after reconnecting. Each path that resets the analyzer
            // clears it first.
            SA.monitor = this;

            Object host = getConfig("host");
            Object port = getConfig("serverport");
            Object type = getConfig("servertype");
            Object com = getConfig("comport");

            // A serial port setting takes priority; the host keys are looked at only when comport
            // is absent or empty.
            if (com != null)
            {
                // With no serial port open, the analyzer is switched to the configured port and
                // the method returns at once. None of the sweep settings below are applied in this
                // call.
                if (SA.Port == null)
                {
                    SA.close(); //close connection that's why we need to open connection again
                    SA.setPort(com.ToString());
                    SA.open();
                    return;
                }
                else if (SA.Port.PortName.ToLower() != com.ToString().ToLower())
                {
                    // Reached only when the configured port name differs, ignoring case, from the
                    // open one; a port with the same name falls through to the settings below. The
                    // new port must appear in the system's serial port list, matched without
                    // regard to case.
                    if (System.IO.Ports.SerialPort.GetPortNames().Contains(com.ToString(), StringComparer.OrdinalIgnoreCase))
                    {
                        SA.close(); //close connection that's why we need to open connection again
                        SA.setPort(com.ToString());
                        SA.open();
                        return;
                    }
                    else
                    {
                        SA.monitor = null;
                        System.Windows.Forms.MessageBox.Show("Monitoring Configuration file ERROR!\r\nSelected PORT is not available", "Monitoring Configuration Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                        SA.reset(true, true);
                        return;
                    }
                }
            }
            else if(host!=null)
            {
                // Defaults when only a host is given: port 23 and the Olimex server type.
                if (port == null) port = 23;
                if (type == null) type = COMServerType.Olimex.ToString();
                // user and password must be present whenever host is set, because both are read
                // with ToString in this branch.
                if (SA.UseServer)
                {
                    // An existing server connection is replaced only if the address, user,
                    // password, type or port differs. Otherwise the current connection is kept and
                    // setup goes on below.
                    if (SA.server.ipAddress != host.ToString() || SA.server.user != getConfig("user").ToString() || SA.server.password != getConfig("password").ToString() || SA.server.type.ToString() != type.ToString() || SA.server.port.ToString() != port.ToString())
                    {//create new connection / terminate and create
                        SA.close();
                        // servertype must match a COMServerType member name, and the port must
                        // convert to an int; otherwise the exception leaves applyToSA.
                        SA.server = new ComServer(host.ToString(), SA, getConfig("user").ToString(), getConfig("password").ToString(), (COMServerType)Enum.Parse(typeof(COMServerType), type.ToString()), Convert.ToInt32(port));
                        SA.open();
                        return;
                    }
                }
                else
                {
                    // Switching from a serial connection to a server always closes the old link
                    // and returns after opening the new one.
                    SA.close(); //close connection that's why we need to open connection again
                    SA.server = new ComServer(host.ToString(), SA, getConfig("user").ToString(), getConfig("password").ToString(), (COMServerType)Enum.Parse(typeof(COMServerType), type.ToString()), Convert.ToInt32(port));
                    SA.open();
                    return;
                }
            }


            //verify if the frequency can be changed
            int start = getFreq("start");
            // Both ends are in kHz from getFreq. A start that failed to parse comes back as -1 and
            // is rejected here whenever the device minimum is not negative.
            int stop = getFreq("stop");

            if (start < SA.MinimalFrequency || stop > SA.MaximumFrequency)
            {
                SA.monitor = null;
                System.Windows.Forms.MessageBox.Show("Monitoring Configuration file ERROR!\r\nEntered frequency is in an invalid format and/or does not fit the current device frequency range.", "Monitoring Configuration Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                SA.reset(true, true);
                return;
            }

            // Defaults apply when a key is absent or not a whole number: a display range from -120
            // to -20 and zero offset.
            int minLevel = getIntVal("minlevel", -120);
            int maxLevel = getIntVal("maxlevel", -20);
            int offset = getIntVal("offset", 0);

            int pibFreq = getFreq("pibfreq");
            int pibBw = getFreq("pibbw");
            // 999 marks a value that was not given, for the PiB target, the PiB delta and the mask
            // level.
            int pibTarget = getIntVal("pibtarget", 999);
            int pibDelta = getIntVal("pibdelta", 999);
            Object maskFile = getConfig("maskfile");
            int maskFreq = getFreq("maskfreq");
            int maskLevel = getIntVal("masklevel", 999);
            Object saveMode = getConfig("savemode");
            int saveInt = getIntVal("minsaveinterval", 0);
            // saveonalertend and saveimage default to 1. Later only the exact value 1 turns them
            // on, so 0, 2 or text all turn them off.
            int saveEnd = getIntVal("saveonalertend", 1);
            Object resultsDir = getConfig("resultsdir");
            int saveImage = getIntVal("saveimage", 1);
			Object trace = getConfig("tracemode");

            // The LCD stays on unless lcdon is present and is something other than the exact
            // string "1".
            bool lcdON = getConfig("lcdon") != null ? getConfig("lcdon").ToString() == "1" : true;


            // Hold and averaging are reset first, so each mode sets just one of them: hold modes
            // keep a single sample, and avgN modes keep no hold. Matching ignores case, and an
            // unknown value leaves plain single-sample sweeps.
            if (trace != null)
            {
                String tr = trace.ToString().ToLower();
                SA.HoldMode = ValueHoldMode.None;
                SA.SampleCount = 1;

                if (tr == "minhold") SA.HoldMode = ValueHoldMode.MinHold;
                else if (tr == "minmaxhold") SA.HoldMode = ValueHoldMode.MinMaxHold;
                else if (tr == "maxhold") SA.HoldMode = ValueHoldMode.MaxHold;

                if (tr == "avg2") SA.SampleCount = 2;
                if (tr == "avg4") SA.SampleCount = 4;
                if (tr == "avg8") SA.SampleCount = 8;
                if (tr == "avg16") SA.SampleCount = 16;
            }
            else
            {
                SA.HoldMode = ValueHoldMode.None;
                SA.SampleCount = 1;
            }

            //specific controls based on the device selected
            if (SA.Family == SpectrumFamily.Sub3.ToString())
            {
                // Sub3 family: each numeric setting has a default, so only a value outside its
                // accepted set fails. Accepted values are RBW 10/30/100/300, VBW 1/3/10/30/100,
                // attenuation 0–31, gain -12/-6/0/6/12, LNA 0 or 1, detector avg/min/max, and
                // offset -5 to 85.
                int rbw = getIntVal("rbw", 300);
                int vbw = getIntVal("vbw", 100);
                int at = getIntVal("att", 0);
                int gain = getIntVal("gain", 0);
                int lna = getIntVal("lna", 0);
                // det has no default. If it is absent, det.ToString() throws, and the catch below
                // shows the generic configuration error instead of the list of parameters.
                object det = getConfig("det");

                // Collects the SAParam names of settings that failed, so one message can list
                // every bad value instead of stopping at the first.
                List<String> errors = new List<string>();
                try
                {
                    if (new List<int> { 10, 30, 100, 300 }.Contains(rbw))
                    {
                        SA.ResolutionBandwidth = rbw;
                        errors.Remove(SAParam.RBW.ToString());
                    }
                    else { errors.Add(SAParam.RBW.ToString()); }

                    if (new List<int> { 1, 3, 10, 30, 100 }.Contains(vbw))
                    {
                        SA.VideoBandwidth = vbw;
                        errors.Remove(SAParam.VBW.ToString());
                    }
                    else { errors.Add(SAParam.VBW.ToString()); }

                    if (at >= 0 && at < 32)
                    {
                        SA.Attenuation = at;
                        errors.Remove(SAParam.Attenuation.ToString());
                    }
                    else { errors.Add(SAParam.Attenuation.ToString()); }

                    if (new List<int> { -12, -6, 0, 6, 12 }.Contains(gain))
                    {
                        SA.Gain = gain;
                        errors.Remove(SAParam.Gain.ToString());
                    }
                    else { errors.Add(SAParam.Gain.ToString()); }

                    if (new List<int> { 0, 1 }.Contains(lna))
                    {
                        SA.Lna = lna;
                        errors.Remove(SAParam.LNA.ToString());
                    }
                    else { errors.Add(SAParam.LNA.ToString()); }

                    // The detector name is compared in lower case, so a config saved by FromSM
                    // with the enum name AVG reads back as avg.
                    if (new List<Object> { "avg", "min", "max" }.Contains(det.ToString().ToLower()))
                    {
                        String temp = det.ToString().ToLower();
                        if (temp == "avg") SA.Detect_mode = Detector.AVG;
                        else if (temp == "min") SA.Detect_mode = Detector.MIN;
                        else if (temp == "max") SA.Detect_mode = Detector.MAX;
                        errors.Remove(SAParam.DetMode.ToString());
                    }
                    else { errors.Add(SAParam.DetMode.ToString()); }

                    

                    if (offset >= -5 && offset <= 85)
                    {
                        SA.RefOffset = offset;
                        errors.Remove(SAParam.RefOffset.ToString());
                    }
                    else { errors.Add(SAParam.RefOffset.ToString()); }


                    // Settings that passed validation have already been pushed to the device
                    // before the error is shown. The monitor is detached first, and the device
                    // reset.
                    if (errors.Count > 0)
                    {
                        // Example: if RBW and Gain fail, the message lists "1) RBW" and "2) Gain",
                        // numbered in the order the checks ran.
                        String mess = "";
                        for (int i = 0; i < errors.Count; i++)
                        {
                            mess += (i + 1) + ") " + errors[i] + "\n";
                        }
                        SA.monitor = null;
                        System.Windows.Forms.MessageBox.Show("Monitoring Configuration file ERROR!\r\nWrong value inserted for parameter: \n" + mess, "Monitoring Configuration Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                        SA.reset(true, true);
                        return;
                    }
                }
                catch (Exception)
                {
                    // Any exception inside the block ends up here, for example a missing det.
                    // Settings already sent to the device stay there until the reset.
                    SA.monitor = null;
                    System.Windows.Forms.MessageBox.Show("Monitoring Configuration file ERROR!\r\nWrong configuration values", "Monitoring Configuration Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                    SA.reset(true, true);
                    return;
                }
            }
            else if (SA.Family == SpectrumFamily.V2.ToString())
            {
                // V2 family: RBW must be 100/300/1000 and VBW 1/3/10/30/100. The detector and
                // offset rules match those of Sub3.
                int rbw = getIntVal("rbw", 300);
                int vbw = getIntVal("vbw", 100);
                int at = 0, gain = 0, lna = 0;

                // Attenuation, gain and LNA are read from the configuration only when the device's
                // minimum-frequency parameter lies between 2000000 and 8000000 or between 24000000
                // and 43000000. Otherwise they stay 0.
                if ((Convert.ToInt32(SA.parameters[SAParam.MinFrequency]) >= 2000000 && Convert.ToInt32(SA.parameters[SAParam.MinFrequency]) <= 8000000) || (Convert.ToInt32(SA.parameters[SAParam.MinFrequency]) >= 24000000 && Convert.ToInt32(SA.parameters[SAParam.MinFrequency]) <= 43000000))
                {
                    at = getIntVal("att", 0);
                    gain = getIntVal("gain", 0);
                    lna = getIntVal("lna", 0);
                }

                object det = getConfig("det");

                

                List<String> errors = new List<string>();
                try
                {
                    if (new List<int> { 100, 300, 1000 }.Contains(rbw))
                    {
                        SA.ResolutionBandwidth = rbw;
                        errors.Remove(SAParam.RBW.ToString());
                    }
                    else { errors.Add(SAParam.RBW.ToString()); }

                    if (new List<int> { 1, 3, 10, 30, 100 }.Contains(vbw) )
                    {
                        SA.VideoBandwidth = vbw;
                        errors.Remove(SAParam.VBW.ToString());
                    }
                    else { errors.Add(SAParam.VBW.ToString()); }

                    // These three settings are validated and sent only when the minimum-frequency
                    // parameter is between 2000000 and 8000000.
                    if ((Convert.ToInt32(SA.parameters[SAParam.MinFrequency]) >= 2000000 && Convert.ToInt32(SA.parameters[SAParam.MinFrequency]) <= 8000000))
                    {
                        if (at >= 0 && at < 32)
                        {
                            SA.Attenuation = at;
                            errors.Remove(SAParam.Attenuation.ToString());
                        }
                        else { errors.Add(SAParam.Attenuation.ToString()); }

                        if (new List<int> { -12, -6, 0, 6, 12 }.Contains(gain))
                        {
                            SA.Gain = gain;
                            errors.Remove(SAParam.Gain.ToString());
                        }
                        else { errors.Add(SAParam.Gain.ToString()); }

                        if (new List<int> { 0, 1 }.Contains(lna))
                        {
                            SA.Lna = lna;
                            errors.Remove(SAParam.LNA.ToString());
                        }
                        else { errors.Add(SAParam.LNA.ToString()); }
                    }
                    

                    if (new List<Object> { "avg", "min", "max" }.Contains(det.ToString().ToLower()))
                    {
                        String temp = det.ToString().ToLower();
                        if (temp == "avg") SA.Detect_mode = Detector.AVG;
                        else if (temp == "min") SA.Detect_mode = Detector.MIN;
                        else if (temp == "max") SA.Detect_mode = Detector.MAX;
                        errors.Remove(SAParam.DetMode.ToString());
                    }
                    else { errors.Add(SAParam.DetMode.ToString()); }

                    if (offset >= -5 && offset <= 85)
                    {
                        SA.RefOffset = offset;
                        errors.Remove(SAParam.RefOffset.ToString());
                    }
                    else { errors.Add(SAParam.RefOffset.ToString()); }


                    if (errors.Count > 0)
                    {
                        String mess = "";
                        for (int i = 0; i < errors.Count; i++)
                        {
                            mess += (i + 1) + ") " + errors[i] + "\n";
                        }
                        SA.monitor = null;
                        System.Windows.Forms.MessageBox.Show("Monitoring Configuration file ERROR!\r\nWrong value inserted for parameter: \n" + mess, "Monitoring Configuration Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                        SA.reset(true, true);
                        return;
                    }
                }
                catch (Exception)
                {
                    SA.monitor = null;
                    System.Windows.Forms.MessageBox.Show("Monitoring Configuration file ERROR!\r\nWrong configuration values", "Monitoring Configuration Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                    SA.reset(true, true);
                    return;
                }
            }
            // Start and stop are applied only after the family-specific settings passed.
            SA.setStartToEndAndAdjust(start, stop);
            // Families other than Sub3 and V2 take the offset without the -5 to 85 range check.
            if (SA.Family != SpectrumFamily.Sub3.ToString() && SA.Family != SpectrumFamily.V2.ToString()) SA.RefOffset = offset;
            SA.MinimumPower = minLevel;
            SA.MaximumPower = maxLevel;

            // Power-in-band is enabled only when both pibfreq and pibbw parse. Otherwise it is
            // turned off and its target and delta are cleared.
            if (pibFreq > -1 && pibBw > -1)
            {
                saPanel.PM_Mode = 0;
                saPanel.PMBw = pibBw;
                saPanel.PMFreq = pibFreq;
                saPanel.PM = true;
                
                // If either the target or the delta is missing, PibTarget and PibDelta keep
                // whatever values they already had.
                if (pibTarget != 999 && pibDelta != 999)
                {
                    PibTarget = pibTarget;
                    PibDelta = pibDelta;
                }
                
            }
            else
            {
                saPanel.PM = false;
                PibTarget = null;
                PibDelta = null;
                
            }

            // Panel markers map by position to the keys M1, M2 and so on. Keys beyond the panel's
            // marker count are not read.
            for (int i = 0; i < saPanel.Markers.Count; i++)
            {
                int key = getFreq("M" + (i + 1));
                if (key > 0)
                {
                    // A marker frequency outside the device range aborts the whole setup, just
                    // like an invalid start or stop.
                    if (key < SA.MinimalFrequency || key > SA.MaximumFrequency)
                    {
                        SA.monitor = null;
                        System.Windows.Forms.MessageBox.Show("Monitoring Configuration file ERROR!\r\nEntered frequency is in an invalid format and/or does not fit the current device frequency range.", "Monitoring Configuration Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                        SA.reset(true, true);
                        return;
                    }
                    saPanel.Markers[i].set(Marker.FREQ, new System.Drawing.Point(getFreq("M" + (i + 1)), -120));
                }
                else
                {

                    // Values that are not frequencies: exactly "Max" or "Min" (case-sensitive,
                    // three characters) selects a peak marker. Any other three-character value
                    // selects Marker.None. Any other value, including a missing one, clears the
                    // marker. getFreq returns -1 here, so the point's X is -1.
                    if (getConfig("M" + (i + 1)) != null && getConfig("M" + (i + 1)).ToString().Length == 3)
                    {
                        saPanel.Markers[i].set(getConfig("M" + (i + 1)).ToString() == "Max" ? Marker.MAX :
                        getConfig("M" + (i + 1)).ToString() == "Min" ? Marker.MIN : Marker.None, new System.Drawing.Point(getFreq("M" + (i + 1)), -120));
                    }
                    else saPanel.Markers[i].set(Marker.None);

                }
            }


            //check mask file
            if (maskFile != null && maskFreq > 0)
            {
                // The mask is used only when both maskfile and a positive maskfreq are given.
                SA.log("Monitor Mask File = " + maskFile);
                String fileName = maskFile.ToString();
                // A name without a backslash is resolved against the loaded config file's folder.
                // For a monitor built by FromSM, fromFile is null and the name is used as it
                // stands.
                if (fromFile != null && !fileName.Contains("\\"))
                {
                    fileName = (new DirectoryInfo(fromFile)).Parent.FullName + "\\" + maskFile.ToString();
                    SA.log("Monitor Mask File From Parent dir!");
                }
                try
                {
                    SA.log("Monitor Mask File from custom dir!");
                    // Loads the reference line, turns masking on, then sets its center and level.
                    // The level is 999 if masklevel was absent.
                    SA.setMask(SCRefLine.LoadRefLine(SA, fileName));
                    SA.setMask(true);
                    SA.setMask(maskFreq, maskLevel);
                }
                catch
                {
                    System.Windows.Forms.MessageBox.Show("Failed to load mask file : " + fileName, "Mask Import Failed", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }
                // CheckMask is set even when loading failed, after the error box has been shown.
                CheckMask = true;
            }
            else
            {
                SA.setMask(false);
                CheckMask = false;
            }


            // savemode must be present. FromFile guarantees it through MANDATORY_PARAMS, and
            // FromSM defaults it to mask when the analyzer had no monitor.
            SaveMode = saveMode.ToString().ToLower();
            SaveInterval = saveInt;
            SaveAtAlertEnd = saveEnd == 1;

            // Results folder precedence: an explicit resultsdir, then the config file's folder,
            // then Monitoring Results under the working directory.
            String dir = SAMainWnd.WORKING_DIR + "\\Monitoring Results";
            if (fromFile != null)
            {
                dir = (new DirectoryInfo(fromFile)).Parent.FullName;
            }

            // Trailing backslashes are trimmed because the report paths add their own separator;
            // for example, "res\" becomes "res".
            ResultsDir = (resultsDir != null ? resultsDir.ToString().TrimEnd('\\') : dir);
            LastSweepFailed = false;
            SaveImages = saveImage == 1;

            LCDOn = lcdON;

            // A fresh dictionary zeroes the counters for the new session.
            Statistics = new Dictionary<string, object> 
            {
                {"Sweeps",0},
                {"Files Saved",0},
                {"Files Saved Today",0},
                {"Mask Fails",0},
                {"PiB Fails",0}
            };

            // StartTime has to be set before any report is written, because the report file names
            // and the uptime both come from it.
            StartTime = DateTime.Now;
            initResults();
            SA.NotifyPropertyChanged("Monitor");
        }

        /// <summary>
        /// Records one entry in the details table for the current day and rewrites that day's
        /// details HTML from every row it holds. The same call increments the file count, and the
        /// failure count when status is false, in the summary row for the date of time.
        /// </summary>
        public void pushResult(DateTime time, List<String> violations, String file, Boolean status)
        {
            // Nothing is recorded before initResults has created the summary columns.
            if (ResultSummary.Columns.Count == 0) return;

            // A new day table is needed when none exists yet or the last one is named for another
            // date than today's.
            Boolean newDir = Results.Count == 0;
            if (!newDir)
            {
                newDir = Results[Results.Count - 1].TableName != DateTime.Now.ToString(DIR_FORMAT);
            }

            if (newDir)
            {
                Results.Add(GetReportDetailsTable(DateTime.Now.ToString(DIR_FORMAT), MaxViolations));
                // The new summary row starts with 0 files and 0 failures and stores the day's
                // folder name for the summary link.
                ResultSummary.Rows.Add(new Object[] { DateTime.Now.ToString(SUMMARY_DATE_FORMAT), "0", "0", DateTime.Now.ToString(DIR_FORMAT) });
                if (Results.Count > 1)
                {
                    // Only the table just before the new one is cleared; its name stays, so the
                    // list still gains one table per day.
                    Results[Results.Count - 2].Rows.Clear(); //free memory from pending results - this table is persisted inside html file.
                }
            }

            DataTable current = Results[Results.Count - 1];

            // Row layout with MaxViolations 5: 13 columns, where index 0 is the time, 1–10 hold
            // the frequency/delta pairs, 11 the image and 12 the status. Unfilled pairs stay null
            // and show as empty cells.
            String[] row = new String[current.Columns.Count];
            String des = "<td>TIME</td>";

            row[0] = time.ToString("HH:mm:ss");
            // The header is rebuilt from the column names on every call.
            for (int i = 0; i < MaxViolations * 2; i += 2)
            {
                des += "<td>" + current.Columns[1 + i].ColumnName + "</td><td>" + current.Columns[2 + i].ColumnName + "</td>";
            }

            // violations is a flat list of pairs: frequency, delta, frequency, delta. It must have
            // an even count of at most MaxViolations × 2; for example, ["433.9", "3.2"] fills
            // row[1] and row[2].
            for (int i = 0; i < violations.Count; i += 2)
            {
                row[1 + i] = violations[i];
                row[2 + i] = violations[i + 1];
            }
            // Image and Status always take the last two columns, however many pairs were filled.
            row[row.Length - 2] = file;
            row[row.Length - 1] = status ? "OK" : "FAIL";
            des += "<td>IMAGE</td><td>STATUS</td>";

            // The summary row is found by the date of time, not by DateTime.Now, and a row for
            // that date must already exist.
            String key = time.ToString(SUMMARY_DATE_FORMAT);
            DataRow[] sums = ResultSummary.Select("Date = '" + key + "'");
            // Counts are stored as strings: "4" is read as 4 and written back as "5".
            sums[0][1] = "" + ((Convert.ToInt32(sums[0][1]) + 1));

            if (!status) sums[0][2] = "" + ((Convert.ToInt32(sums[0][2]) + 1));

            current.Rows.Add(row);



            // The whole day table is rendered on every call, so the HTML holds every row recorded
            // for that day in this session.
            StringBuilder sb = new StringBuilder();
            foreach (DataRow r in current.Rows)
            {
                sb.Append("<tr>");
                foreach (Object o in r.ItemArray)
                {
                    if (o != null && o != DBNull.Value)
                    {
                        // Any cell containing .jpg becomes a VIEW link that uses only the text
                        // after the last backslash. The link therefore resolves relative to the
                        // details HTML's own folder.
                        if (o.ToString().Contains(".jpg"))
                        {
                            String[] path = o.ToString().Split(new char[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
                            sb.Append("<td><a target='_blank' style='font-style: bold;' href='" + path[path.Length - 1] + "'>VIEW</a></td>");
                        }
                        else
                            sb.Append("<td>" + o + "</td>");
                    }
                    else sb.Append("<td></td>");
                }
                sb.Append("</tr>");
            }

            // The template's placeholders {0}, {1} and {2} take the date, the header cells and the
            // body rows.
            String card = SpectrumAnalyzerControl.Properties.Resources.MonitoringDetailsReport;
            card = card.Replace("{0}", " : " + time.ToString(SUMMARY_DATE_FORMAT));
            card = card.Replace("{1}", des);
            card = card.Replace("{2}", sb.ToString());

            try
            {
                // Writes ResultsDir\<day>\MONITORING_<start>_details.html. A failed write, for
                // example when the day folder does not exist, is ignored, and the row stays only
                // in memory.
                File.WriteAllText(ResultsDir + "\\" + current.TableName + "\\MONITORING_" + StartTime.ToString(SCC_FORMAT) + "_details.html", card, Encoding.UTF8);
            }
            catch { }
        }

        /// <summary>
        /// Rewrites the session summary HTML: one row of counters and uptime, followed by a table
        /// with one row per day.
        /// </summary>
        public void pushSummary()
        {
            if (ResultSummary.Columns.Count == 0) return;

            Boolean newDir = Results.Count == 0;
            if (!newDir)
            {
                newDir = Results[Results.Count - 1].TableName != DateTime.Now.ToString(DIR_FORMAT);
            }

            // Adds the day table and summary row the same way pushResult does, but leaves the
            // previous table's rows in place.
            if (newDir)
            {
                Results.Add(GetReportDetailsTable(DateTime.Now.ToString(DIR_FORMAT), MaxViolations));
                ResultSummary.Rows.Add(new Object[] { DateTime.Now.ToString(SUMMARY_DATE_FORMAT), "0", "0", DateTime.Now.ToString(DIR_FORMAT) });
            }

            StringBuilder sb = new StringBuilder();
            foreach (DataRow row in ResultSummary.Rows)
            {
                String det = row[0].ToString();
                // Days with at least one file link to their details page through the Directory
                // column, with a forward slash, for example <day>/MONITORING_<start>_details.html.
                if (row[1].ToString() != "0") det = String.Format("<a href='{0}'>{1}</a>", row[3] + "/MONITORING_" + StartTime.ToString(SCC_FORMAT) + "_details.html", row[0]);
                sb.Append(String.Format("<tr><td> {0}</td><td>{1}</td><td>{2}</td></tr>", det, row[1], row[2]));
            }

            TimeSpan uptimeSpan = getUptime();
            String uptime = "";
            // Example: an uptime of 1 day 2 h 3 min 4 s has TotalDays ≈ 1.085, which gives "1 Days
            // 02:03:04". Under a day, only hh:mm:ss is shown.
            if (uptimeSpan.TotalDays > 1) uptime = ((int)uptimeSpan.TotalDays) + " Days ";
            uptime += uptimeSpan.Hours.ToString().PadLeft(2, '0') + ":" + uptimeSpan.Minutes.ToString().PadLeft(2, '0') + ":" + uptimeSpan.Seconds.ToString().PadLeft(2, '0');

            String card = SpectrumAnalyzerControl.Properties.Resources.monitoringSummaryReport;
            card = card.Replace("{0}", " : " + StartTime.ToString(SUMMARY_DATE_FORMAT));
            card = card.Replace("{1}", "<td>UPTIME</td><td>SWEEPS</td><td>FILES</td><td>FILES TODAY</td><td>MASK FAILS</td><td>PIB FAILS</td>");
            card = card.Replace("{2}", String.Format("<td>{0}</td><td>{1}</td><td>{2}</td><td>{3}</td><td>{4}</td><td>{5}</td>",
                uptime, Statistics["Sweeps"], Statistics["Files Saved"], Statistics["Files Saved Today"], Statistics["Mask Fails"], Statistics["PiB Fails"]
                ));
            card = card.Replace("{3}", "<td>DATE</td><td>FILES</td><td>FAILED</td>");
            card = card.Replace("{4}", sb.ToString());

            try
            {
                // The summary goes directly into ResultsDir, next to the per-day folders its links
                // point to; write errors are ignored.
                File.WriteAllText(ResultsDir + "\\MONITORING_" + StartTime.ToString(SCC_FORMAT) + ".html", card, Encoding.UTF8);
            }
            catch { }
        }

        /// <summary>
        /// Starts empty result tables for a session. The column order here is what pushResult and
        /// pushSummary index by position.
        /// </summary>
        public void initResults()
        {
            ResultSummary = new DataTable();
            ResultSummary.Columns.Add("Date");
            ResultSummary.Columns.Add("Files");
            ResultSummary.Columns.Add("Failed");
            ResultSummary.Columns.Add("Directory");
            Results = new List<DataTable>();
        }

        /// <summary>
        /// Builds a table with 2 × maxViolations + 3 columns: Time, then one "Fn, MHz" and one "Δn,
        /// dB" column per pair, then Image and Status. The column names also serve as the HTML
        /// header.
        /// </summary>
        public static DataTable GetReportDetailsTable(String name, int maxViolations)
        {
            DataTable result = new DataTable();
            result.TableName = name;
            result.Columns.Add("Time");
            for (int i = 0; i < maxViolations; i++)
            {
                result.Columns.Add("F" + (i + 1) + ", MHz");
                result.Columns.Add("Δ" + (i + 1) + ", dB");
            }
            result.Columns.Add("Image");
            result.Columns.Add("Status");

            return result;
        }

        /// <summary>
        /// Captures the analyzer's current connection, sweep, marker, trace, PiB and mask state as
        /// a new configuration. Save-related settings come from the existing monitor if there is
        /// one, or from defaults. Each key is added once, so adding the same key twice throws.
        /// </summary>
        public static SpectrumMonitor FromSM(GarverenSpectrumAnalyzer sa, List<SA_Marker> markers, int pibFreq, int pibBw)
        {
            SpectrumMonitor result = new SpectrumMonitor(sa);
            result.Parameters.Add("host", sa.UseServer && sa.server != null ? sa.server.ipAddress : null);
            result.Parameters.Add("serverport", sa.UseServer && sa.server != null ? sa.server.port.ToString() : null);
            result.Parameters.Add("servertype", sa.UseServer && sa.server != null ? sa.server.type.ToString() : null);

            result.Parameters.Add("user", sa.UseServer && sa.server != null ? sa.server.user : null);
            result.Parameters.Add("password", sa.UseServer && sa.server != null ? sa.server.password : null);

            // comport is null when a server is in use or no port is open, so applyToSA will not
            // treat the configuration as a serial one.
            result.Parameters.Add("comport", sa.UseServer || sa.Port == null ? null : sa.Port.PortName);

            result.Parameters.Add("start", sa.getFreqStringMhz(sa.StartFrequency, true));
            result.Parameters.Add("stop", sa.getFreqStringMhz(sa.EndFrequency, true));

            result.Parameters.Add("minlevel", sa.MinimumPower);
            result.Parameters.Add("maxlevel", sa.MaximumPower);

            result.Parameters.Add("offset", sa.RefOffset);

            // Sub3 saves every hardware setting. V2 saves attenuation, gain and LNA only inside
            // the listed frequency ranges, and otherwise just RBW, VBW and the detector. Other
            // families save none of them.
            if (sa.Family == SpectrumFamily.Sub3.ToString())
            {
                result.Parameters.Add("rbw", sa.ResolutionBandwidth);
                result.Parameters.Add("vbw", sa.VideoBandwidth);
                result.Parameters.Add("att", sa.Attenuation);
                result.Parameters.Add("gain", sa.Gain);
                result.Parameters.Add("lna", sa.Lna);
                result.Parameters.Add("det", sa.Detect_mode);
            }

            else if ((sa.Family == SpectrumFamily.V2.ToString()) && ((Convert.ToInt32(sa.parameters[SAParam.MinFrequency]) >= 2000000 && Convert.ToInt32(sa.parameters[SAParam.MaxFrequency]) <= 8000000) || (Convert.ToInt32(sa.parameters[SAParam.MinFrequency]) >= 24000000 && Convert.ToInt32(sa.parameters[SAParam.MaxFrequency]) <= 43000000)))
            {
                result.Parameters.Add("rbw", sa.ResolutionBandwidth);
                result.Parameters.Add("vbw", sa.VideoBandwidth);
                result.Parameters.Add("att", sa.Attenuation);
                result.Parameters.Add("gain", sa.Gain);
                result.Parameters.Add("lna", sa.Lna);
                result.Parameters.Add("det", sa.Detect_mode);
            }
            else if (sa.Family == SpectrumFamily.V2.ToString())
            {
                result.Parameters.Add("rbw", sa.ResolutionBandwidth);
                result.Parameters.Add("vbw", sa.VideoBandwidth);
                result.Parameters.Add("det", sa.Detect_mode);
            }

            // Each marker becomes key M plus its Index, so two markers with the same Index make
            // Add throw.
            if (markers != null)
            {
                foreach (SA_Marker m in markers)
                {
                    // Max and Min are stored as the literal strings that applyToSA matches; FREQ
                    // markers store their frequency text, and other types store null.
                    result.Parameters.Add("M" + m.Index, (m.Type == Marker.MAX ? "Max" : (m.Type == Marker.MIN ? "Min" : (m.Type == Marker.FREQ ? sa.getFreqString(m.LocationOnSpectrum.X, true) : null))));
                }
            }
            else
            {
                // Without markers, M1 to M10 are written with empty values, and applyToSA then
                // clears the panel markers.
                for (int i = 1; i < 11; i++)
                {
                    result.Parameters.Add("M" + i, null);
                }
            }


            // The hold name is lowercased to the form applyToSA parses, for example MaxHold
            // becomes maxhold. Averaging is saved only without hold, for example SampleCount 4
            // becomes avg4.
            result.Parameters.Add("tracemode", null);
            if (sa.HoldMode != ValueHoldMode.None)
            {
                result.Parameters["tracemode"] = sa.HoldMode.ToString().ToLower();
            }
            else if (sa.SampleCount > 1)
            {
                result.Parameters["tracemode"] = "avg" + sa.SampleCount;
            }



            result.Parameters.Add("pibfreq", pibFreq > 0 ? sa.getFreqStringMhz(pibFreq, true) : null);
            result.Parameters.Add("pibbw", pibBw > 0 ? sa.getFreqStringMhz(pibBw, true) : null);
            // The target and delta cannot be read from the analyzer, so they are carried over from
            // the current monitor's configuration.
            result.Parameters.Add("pibtarget", sa.monitor != null ? sa.monitor.getConfig("pibtarget") : null);
            result.Parameters.Add("pibdelta", sa.monitor != null ? sa.monitor.getConfig("pibdelta") : null);

            if (sa.RefLine != null)
            {
                // A reference line with no full path is saved by name with .txt appended, which
                // saveConfig then resolves next to the config file.
                if (sa.RefLine.FullPath.Length > 0) result.Parameters.Add("maskfile", sa.RefLine.FullPath);
                else result.Parameters.Add("maskfile", sa.RefLine.Name + ".txt");
            }
            else { result.Parameters.Add("maskfile", null); }
            result.Parameters.Add("maskfreq", sa.RefLine != null ? sa.getFreqString(sa.RefLine.MaskCenter, true) : null);
            result.Parameters.Add("masklevel", sa.RefLine != null ? "" + sa.RefLine.MaskLevel : null);


            // Without a current monitor the defaults are: save on mask failure, at most every 60
            // seconds, save when the alert ends, save images, and keep the LCD on.
            result.Parameters.Add("savemode", sa.monitor != null ? sa.monitor.getConfig("savemode") : "mask");
            result.Parameters.Add("minsaveinterval", sa.monitor != null ? sa.monitor.getConfig("minsaveinterval") : "60");
            result.Parameters.Add("saveonalertend", sa.monitor != null ? sa.monitor.getConfig("saveonalertend") : "1");
            result.Parameters.Add("resultsdir", sa.monitor != null ? sa.monitor.getConfig("resultsdir") : null);
            result.Parameters.Add("saveimage", sa.monitor != null ? sa.monitor.getConfig("saveimage") : "1");
            result.Parameters.Add("lcdon", sa.monitor != null ? sa.monitor.getConfig("lcdon") : "1");
            
            return result;
        }

        /// <summary>
        /// Parses key=value text into a new monitor without touching the device. It uses contents
        /// when given and otherwise reads the file; afterwards it checks the mandatory keys and
        /// remembers the path for later relative lookups.
        /// </summary>
        public static SpectrumMonitor FromFile(GarverenSpectrumAnalyzer sa, String file,String contents)
        {
            SpectrumMonitor result = new SpectrumMonitor(sa);

            String data = contents;
            if (string.IsNullOrEmpty(data))
            {
                try
                {
                    data = File.ReadAllText(file);
                }
                catch
                {
                    // Any read failure is replaced by an exception that names only the file.
                    throw new Exception("Failed to read " + file);
                }
            }

            // Splitting on both \r and \n with empty entries removed handles CRLF and LF files and
            // skips blank lines. Lines whose first non-blank character is # are comments.
            foreach (String row in data.Split(new char[]{'\r','\n'},StringSplitOptions.RemoveEmptyEntries))
            {
                if (row.Trim().Length > 0 && row.Trim()[0] != '#')
                {
                    // Empty pieces are dropped. "start=433" gives ["start", "433"], and "start="
                    // gives ["start"], so the value is null. Only the piece after the first = is
                    // kept, so "a=b=c" stores "b".
                    String[] conf = row.Split(new char[] { '=' }, StringSplitOptions.RemoveEmptyEntries);
                    if (conf.Length >= 1)
                    {
                        String name = conf[0];
                        String val = null;
                        if (conf.Length > 1)
                        {
                            val = conf[1];
                        }
                        result.setConfig(name, val);
                    }
                    else
                    {
                        // Reached only for lines made entirely of = signs, such as "==", which
                        // split into nothing.
                        throw new Exception("Invalid configuration value @ line : [" + row + "]");
                    }
                }
            }

            
            // Checked after all lines are read, so the mandatory keys can appear in any order.
            foreach (String param in MANDATORY_PARAMS)
            {
                if (result.getConfig(param) == null)
                {
                    throw new Exception("Configuration file is missing : " + param + " value");
                }
            }

            // Set last. applyToSA uses it to resolve relative mask names and as the default
            // results folder.
            result.fromFile = file;

            return result;
        }
    }
}
