using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Windows.Forms;
using SpectrumAnalyzerControl;

namespace SimpleSettings
{
    /// <summary>
    /// Class is for keeping persistent application settings, eg. between runs. Settings are stored in file.
    /// </summary>
    public class AppSettings
    {
        /// <summary>
        /// Marker pair for the alternate file format, where each entry is wrapped as
        /// #{name=value}*. A file containing the start marker is split on these markers instead of
        /// by lines.
        /// </summary>
        static string _paramStart = "#{";
        static string _paramEnd = "}*";
        /// <summary>
        /// Name of the settings file.
        /// </summary>
        static string _cfgFile = "app_settings.txt";
        
        /// <summary>
        /// Values read from file are strings, while defaults and setters store typed values. The
        /// typed getters convert either kind. Keys are case-sensitive.
        /// </summary>
        static Dictionary<string, object> _settings = new Dictionary<string, object>();
        /// <summary>
        /// Change flag set in case of any change of values - file is written when this flag is set AND Save() function called.
        /// </summary>
        static bool _changed = false;
        /// <summary>
        /// Set when the file exists but could not be read; Save then leaves it as it is.
        /// </summary>
        static bool _readFailed = false;

        /// <summary>
        /// Read app settings from file.
        /// </summary>
        public static void Refresh()
        {
            // Any value not saved before a reload is lost here.
            _settings = new Dictionary<string, object>();
            _readFailed = false;

            FileStream fs = null;
            
            byte[] txt_bytes;
            string txt = "";
            try
            {
                
                // A copy under the Documents folder takes precedence over one beside the program,
                // and Save tries the same locations in the same order.
                string path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "\\" + AppRes.AppName + "\\" + _cfgFile;
                if (System.IO.File.Exists(path))
                    fs = new FileStream(path, FileMode.Open, FileAccess.Read);
                else if (System.IO.File.Exists(Application.StartupPath + "\\" + _cfgFile))
                    fs = new FileStream(Application.StartupPath + "\\" + _cfgFile, FileMode.Open, FileAccess.Read);

                // With no file the store stays empty, every getter will add its default, and the
                // change flag keeps its prior value.
                if (fs == null)
                    return;
                txt_bytes = new byte[fs.Length];
                fs.Read(txt_bytes, 0, (int)fs.Length);
                txt = Encoding.UTF8.GetString(txt_bytes);
                
            }
            catch
            {
                _readFailed = true;
            }
            try
            {
                // Closed outside the read's try so the file is released even after a failed read.
                // A null stream from a failed open lands in the empty catch.
                fs.Close();
            }
            catch { }
            if (txt.Length > 0)
            {
                // Default format: one name=value per line, with blank lines dropped.
                string[] lines = txt.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                if (txt.Contains(_paramStart))
                    lines = txt.Split(new string[] { _paramStart, _paramEnd }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string s in lines)
                {
                    try
                    {
                        if (s.Trim().Length > 0)
                        {
                            string f = s.Split(new char[] { '=' })[0].Trim();
                            // The name is the text before the first '='. The value is the rest,
                            // with leading blanks and '=' signs removed and trailing blanks kept.
                            // "Port = COM3" gives "Port" and "COM3", and "A=b=c" gives "A" and
                            // "b=c". A line without '=' becomes a name with an empty value.
                            string v = s.Substring(s.IndexOf(f) + f.Length).TrimStart().TrimStart(new char[] { '=' }).TrimStart();
                            // A repeated name throws here and is skipped, so its first occurrence
                            // wins.
                            _settings.Add(f, v);   
                        }
                    }
                    catch { }
                }
                if (txt.Contains(_paramStart))
                {
                    _changed = true; //Save as general format also
                    // This rewrites the file in line format at once. The return leaves clearing
                    // the flag to Save, which does so only on success.
                    Save();
                    return;
                }
                
            }
            // The store now matches the file.
            _changed = false;
        }

        /// <summary>
        /// Write current app settings to file. Only applied when change flag is set on any current values.
        /// </summary>
        /// <returns>True, if file save was successful.</returns>
        public static bool Save()
        {
            
            if (!_changed)
                return true; //Skip save if nothing changed
            if (_readFailed)
                return false; //Do not overwrite a file that could not be read with defaults
            StringBuilder sb = new StringBuilder();
            foreach (string s in _settings.Keys)
            {
                sb.Append(s + "=");
                // Doubles are written in invariant culture so getDoubleValue reads them back.
                // Bools become "True"/"False", which getBoolValue accepts, and null becomes an
                // empty value.
                if (_settings[s] is double)
                    sb.Append(((double)_settings[s]).ToString(System.Globalization.CultureInfo.InvariantCulture));
                else if (_settings[s] != null)
                    sb.Append(_settings[s].ToString());
                else 
                    sb.Append("");
                // CRLF endings match the line split in Refresh.
                sb.Append("\r\n");
            }
            StreamWriter sw = null;
            try
            {
                // Overwrites the whole file. A missing folder under Documents makes the
                // constructor throw, and the startup folder is tried instead.
                sw = new StreamWriter(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "\\" + AppRes.AppName + "\\" + _cfgFile, false);
                
                sw.Write(sb.ToString());
                sw.Flush();
                sw.Close();
            }
            catch
            {
                try
                {
                    // sw is null if the constructor threw, and the empty catch absorbs that.
                    sw.Close();
                }
                catch { }
                
                try
                {
                    
                    sw = new StreamWriter(Application.StartupPath + "\\" + _cfgFile, false);
                    sw.Write(sb.ToString());
                    sw.Flush();
                    sw.Close();
                }
                catch {
                    try
                    {
                        sw.Close();
                    }
                    catch { }
                    // Both locations failed. The change flag stays set so a later Save tries
                    // again.
                    return false;
                }
            }

            _changed = false;
            return true;
        }

        #region private helpers
        /// <summary>
        ///General helper to return the numeric value of a setting. If a value is present this will be returned following a conversion. 
        ///Else a new setting is created with the default value.
        /// </summary>
        /// <param name="name">Name of setting to be returned.</param>
        /// <param name="defaultValue">Default value of setting to be returned. Will be created if not present.</param>
        /// <returns>The double numeric value of the setting.</returns>
        static double getDoubleValue(string name, double defaultValue)
        {
            double val;
            if (_settings.ContainsKey(name))
            {
                try
                {
                    val = Convert.ToDouble(_settings[name], System.Globalization.CultureInfo.InvariantCulture);
                }
                catch
                {
                    // An unparseable value returns the default but stays stored as it is, and the
                    // change flag is not set.
                    val = defaultValue;
                }
                
                    
            }
            else
            {
                // A missing name is stored with its default and flagged, so a read alone can make
                // the next Save write the file.
                _settings.Add(name, defaultValue);
                _changed = true;
                return defaultValue;
            }

            return val;
        }

        /// <summary>
        ///General helper to return the numeric value of a setting. If a value is present this will be returned following a conversion. 
        ///Else a new setting is created with the default value.
        /// </summary>
        /// <param name="name">Name of setting to be returned.</param>
        /// <param name="defaultValue">Default value of setting to be returned. Will be created if not present.</param>
        /// <returns>The int numeric value of the setting.</returns>
        static int getIntValue(string name, int defaultValue)
        {
            int val;
            if (_settings.ContainsKey(name))
            {
                try
                {
                    // Stored text must be a plain integer. Text such as "7.0", or an out-of-range
                    // number, yields the default.
                    val = Convert.ToInt32(_settings[name], System.Globalization.CultureInfo.InvariantCulture);
                }
                catch
                {
                    val = defaultValue;
                }
                
            }
            else
            {
                _settings.Add(name, defaultValue);
                _changed = true;
                return defaultValue;
            }

            return val;
        }

        /// <summary>
        ///General helper to return the boolean value of a setting. If a value is present this will be returned following a conversion. 
        ///Else a new setting is created with the default value.
        /// </summary>
        /// <param name="name">Name of setting to be returned.</param>
        /// <param name="defaultValue">Default value of setting to be returned. Will be created if not present.</param>
        /// <returns>The boolean value of the setting.</returns>
        static bool getBoolValue(string name, Boolean defaultValue)
        {
            if (_settings.ContainsKey(name))
            {
                if (_settings[name] is bool)
                    return (bool)_settings[name];
                if (_settings[name] == null)
                    return defaultValue;
                // Accepts true/false in any case, and 1/0. Anything else, such as "yes" or "true "
                // with a trailing blank, returns the default and leaves the stored text unchanged.
                if ((_settings[name].ToString().ToLower()=="true")||(_settings[name].ToString() == "1"))
                    return true;
                if ((_settings[name].ToString().ToLower() == "false") || (_settings[name].ToString() == "0"))
                    return false;
                return defaultValue;
            }
            else
            {
                _settings.Add(name, defaultValue);
                _changed = true;
                return defaultValue;
            }

        }

        /// <summary>
        ///General helper to return the value of any setting. If a value is present this will be returned. 
        ///Else a new setting is created with the default value.
        /// </summary>
        /// <param name="name">Name of setting to be returned.</param>
        /// <param name="defaultValue">Default value of setting to be returned. Will be created if not present.</param>
        /// <returns>The value of the setting.</returns>
        static object getSetting(string name, object defaultValue)
        {
            // Returned as stored: a string after Refresh, otherwise whatever type was last set.
            if (_settings.ContainsKey(name))
                return _settings[name];
            else
            {
                _settings.Add(name, defaultValue);
                _changed = true;
                return defaultValue;
            }

        }



        /// <summary>
        ///General helper to set the value of any setting. If a setting exists, its value will be replaced, else a new setting 
        ///will be added to the store.
        /// </summary>
        /// <param name="name">Name of setting to be saved.</param>
        /// <param name="value">Value of setting to be saved.</param>
        static void setSetting(string name, object value)
        {
            if (_settings.ContainsKey(name))
            {
                _settings[name] = value;
            }
            else
            {
                _settings.Add(name, value);
                
            }
            // The flag is set even when the value is unchanged. Nothing reaches disk until Save.
            _changed = true;
        }

        #endregion

        #region generic variable settings
        /// <summary>
        /// Each getter below stores its default on the first read of a missing name, which marks
        /// the store changed.
        /// </summary>
        public static string Port
        {
            get { return getSetting("Port", "").ToString(); }
            set { setSetting("Port", value); }
        }

        public static bool AutoDetect
        {
            get { return getBoolValue("AutoDetect", true); }
            set { setSetting("AutoDetect", value); }
        }

        public static int DrawTimeout
        {
            get { return getIntValue("DrawTimeout", 40); }
            set { setSetting("DrawTimeout", value); }
        }

        public static string LastFilePath
        {
            get { return getSetting("LastFilePath", "").ToString(); }
            set { setSetting("LastFilePath", value); }
        }

        public static bool QuickSave
        {
            get { return getBoolValue("QuickSave", false); }
            set { setSetting("QuickSave", value); }
        }
		
		public static string StylePreset
        {
            get { return getSetting("StylePreset", "Default").ToString(); }
            set { setSetting("StylePreset", value); }
        }

        public static bool ShowSweepPosition
        {
            get { return getBoolValue("ShowSweepPosition", false); }
            set { setSetting("ShowSweepPosition", value); }
        }

        public static int BwDetectorLevelDelta
        {
            get { return getIntValue("BwDetectorLevelDelta", 7); }
            set { setSetting("BwDetectorLevelDelta", value); }
        }

        public static string LastImportDir
        {
            get { return getSetting("LastImportDir", "").ToString(); }
            set { setSetting("LastImportDir", value); }
        }
        public static string WorkingDirectory
        {
            get { return getSetting("WorkingDirectory", "").ToString(); }
            set { setSetting("WorkingDirectory", value); }
        }

        public static string ImageFileOptions
        {
            get { return getSetting("ImageFileOptions", "None").ToString(); }
            set { setSetting("ImageFileOptions", value); }
        }




        public static string SCServerAddress
        {
            get { return getSetting("SCServerAddress", "192.168.205.10").ToString(); }
            set { setSetting("SCServerAddress", value); }
        }
        public static string SCServerUsername
        {
            get { return getSetting("SCServerUsername", "admin").ToString(); }
            set { setSetting("SCServerUsername", value); }
        }
        public static string SCServerPassword
        {
            get { return getSetting("SCServerPassword", "admin").ToString(); }
            set { setSetting("SCServerPassword", value); }
        }
        public static int ActiveConnection
        {
            get { return getIntValue("ActiveConnection", 0); }
            set { setSetting("ActiveConnection", value); }
        }
        
        /// <summary>
        /// Port number for telnet remote connection type.
        /// </summary>
        public static int TelnetPort
        {
            get { return getIntValue("TelnetPort", 23); }
            set { setSetting("TelnetPort", value); }
        }

        /// <summary>
        /// Name of servertype which is used in remote connections.
        /// </summary>
        public static string RemoteServerType
        {
            get { return getSetting("RemoteServerType", "Olimex").ToString(); }
            set { setSetting("RemoteServerType", value); }
        }
        #endregion
    }
}
