using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;

namespace SpectrumAnalyzerControl
{
    /// <summary>
    /// Imported .scc files: the reader for the layouts SCC_IMPORT writes, the active import shown
    /// on screen, and GPS positions for the imports from GPX tracks and the GPS cache.
    /// </summary>
    public partial class GarverenSpectrumAnalyzer
    {
        /// <summary>
        /// File in SAMainWnd.WORKING_DIR holding the positions edited in the report form, one
        /// "name|time&lt;TAB&gt;lat&lt;TAB&gt;lng&lt;TAB&gt;alt" line per file.
        /// </summary>
        private static string GPS_CACHE_FILE = "gps_cache.txt";

        private int _activeImportId = -1;
        private Dictionary<string, double[]> _gpsCache;
        /// <summary>
        /// Positions geotagImports took from GPX tracks, so updateGPSCache keeps only the edited ones.
        /// </summary>
        private Dictionary<SCC_IMPORT, double[]> _gpxTagged = new Dictionary<SCC_IMPORT, double[]>();
        /// <summary>
        /// Points of every GPX file loaded: time (local), latitude, longitude, altitude; in time order.
        /// </summary>
        private List<KeyValuePair<DateTime, double[]>> _gpxTrack = new List<KeyValuePair<DateTime, double[]>>();

        #region imported files

        public SCC_IMPORT ActiveImport
        {
            get
            {
                List<SCC_IMPORT> files = ImportedFiles;
                int id = _activeImportId;
                return (id >= 0 && id < files.Count) ? files[id] : null;
            }
        }

        public int ActiveImportId
        {
            get { return ActiveImport != null ? _activeImportId : -1; }
        }

        public int TotalImportCount
        {
            get { return ImportedFiles.Count; }
        }

        /// <summary>
        /// Capture time of the import on screen.
        /// </summary>
        public DateTime ImportedTime
        {
            get { return ActiveImport != null ? ActiveImport.SccTime : DateTime.Now; }
        }

        /// <summary>
        /// Steps the active import by delta, wrapping at both ends, and shows it.
        /// </summary>
        public void changeActiveFile(int delta)
        {
            int count = ImportedFiles.Count;
            if (count == 0)
            {
                _activeImportId = -1;
                return;
            }
            _activeImportId = (((_activeImportId + delta) % count) + count) % count;
            showImport(ImportedFiles[_activeImportId]);
        }

        public void clearImports()
        {
            ImportedFiles.Clear();
            _activeImportId = -1;
        }

        /// <summary>
        /// Removes the active import. The index stays, so changeActiveFile(-1) then shows the file
        /// before it.
        /// </summary>
        public void removeActiveImport()
        {
            if (ActiveImport == null) return;
            ImportedFiles.RemoveAt(_activeImportId);
            if (Overlay != null) calculateOverlay(Overlay.Type);
        }

        /// <summary>
        /// Loads the import's trace and settings into the analyzer, as if it were the last sweep:
        /// family and range of its device, levels with its offset added back, holds, average,
        /// levels, bandwidths and its mask. The device part stays idle in ImportedMode and
        /// identifies the device again on the next open().
        /// </summary>
        private void showImport(SCC_IMPORT scc)
        {
            ImportedMode = true;
            Point[] points = scc.Points;
            parameters[SAParam.Family] = scc.Family.ToString();
            int[] range = sCDevRanges[deviceFor(scc.Family, points)];
            parameters[SAParam.MinFrequency] = Math.Min(range[0], points[0].X);
            parameters[SAParam.MaxFrequency] = Math.Max(range[1], points[points.Length - 1].X);

            HoldMode = scc.TraceType == SCCImportTrace.MaxHold ? ValueHoldMode.MaxHold :
                scc.TraceType == SCCImportTrace.MinMaxHold ? ValueHoldMode.MinMaxHold : ValueHoldMode.None;
            SampleCount = scc.TraceType == SCCImportTrace.Average ? scc.MaxDrawNumber : 1;
            applyRange(points[0].X, points[points.Length - 1].X, "StartFrequency");

            RefOffset = scc.Offset;
            if (scc.MinL < scc.MaxL)
            {
                MinimumPower = scc.MinL;
                MaximumPower = scc.MaxL;
            }
            if (scc.Family == SpectrumFamily.Sub3 || scc.Family == SpectrumFamily.V2)
            {
                ResolutionBandwidth = (int)scc.RBW;
                VideoBandwidth = (int)scc.VBW;
                Attenuation = scc.Attenuation;
                Gain = scc.Gain;
                Lna = scc.Lna;
                Detect_mode = scc.Det;
            }
            // A mask of the file replaces the mask shown; a mask of another file goes with it.
            if (scc.RefLine != null)
                setMask(scc.RefLine);
            else if (RefLine != null && RefLine.Embedded)
                setMask((SCRefLine)null);
            // The display draws traces only for a detected analyzer; a file counts as one.
            _isDetected = true;
            NotifyPropertyChanged("Points");
        }

        /// <summary>
        /// The traces shown: the import's points inside the range, with its offset added back.
        /// </summary>
        private void showImportRange(SCC_IMPORT scc)
        {
            lock (_traceLock)
            {
                spectrumPoints = inRangeWithOffset(scc.Points, scc.Offset);
                maxHoldSpectrumPoints = inRangeWithOffset(scc.MaxHoldPoints ?? scc.Points, scc.Offset);
                minHoldSpectrumPoints = inRangeWithOffset(scc.MinHoldPoints ?? scc.Points, scc.Offset);
            }
        }

        private Point[] inRangeWithOffset(Point[] points, int offset)
        {
            List<Point> shifted = new List<Point>();
            foreach (Point p in points)
                if (p.X >= _start && p.X <= _end)
                    shifted.Add(new Point(p.X, p.Y + offset));
            return shifted.ToArray();
        }

        /// <summary>
        /// Writes the trace on screen as .scc in the layout of the current family.
        /// </summary>
        public bool writeSccFile(string file, float markerFreq, float pibFreq, float pibBw)
        {
            try
            {
                return new SCC_IMPORT(this, pibFreq, pibBw).writeSccFile(file, markerFreq, pibFreq, pibBw, EndFrequency);
            }
            catch (Exception e)
            {
                log("Failed to write " + file + " : " + e.Message);
            }
            return false;
        }

        #endregion

        #region .scc reader

        /// <summary>
        /// Reads any layout SCC_IMPORT writes (V1, Eband, Sub3, V2). Returns null for data that is
        /// none of them or fails its CRC. With addToImports the file joins ImportedFiles and the
        /// analyzer is in imported mode.
        /// </summary>
        public SCC_IMPORT importFromFile(string name, byte[] data, DateTime modified, string path, bool addToImports)
        {
            SCC_IMPORT scc = null;
            try
            {
                if (data.Length > 128 && data[0] == 0xAA && data[1] == 0x55 && data[2] == 0 && data[3] == 0)
                {
                    scc = readScc128(name, data, modified, path);
                }
                else if (data.Length > 64 && data[8] == 0xAA && data[9] == 0xAA && data[10] == 0x55 && data[11] == 0x55)
                {
                    scc = readSccEband(name, data, modified, path);
                }
                else if (data.Length > 64 && data[5] == 0xAA && data[6] == 0xAA && data[7] == 0x55 && (data[8] == 0x55 || (data[11] & 0x01) != 0))
                {
                    // A marker overwrites byte 8 of the signature and sets flag bit 0.
                    scc = readSccV1(name, data, modified, path);
                }
            }
            catch (Exception e)
            {
                log("Failed to read " + name + " : " + e.Message);
                scc = null;
            }
            if (scc != null && addToImports)
            {
                ImportedFiles.Add(scc);
                ImportedMode = true;
                // The menus read the family before the file is shown; a file read behind the one
                // shown leaves it the shown file's.
                if (ActiveImport == null)
                    parameters[SAParam.Family] = scc.Family.ToString();
            }
            return scc;
        }

        /// <summary>
        /// V1: 64-byte big-endian header, frequencies in MHz, one signed byte per point from 64,
        /// the mask after the padded trace area. The step is GetFreqStep's.
        /// </summary>
        private SCC_IMPORT readSccV1(string name, byte[] d, DateTime modified, string path)
        {
            int start = u16be(d, 0) * 1000;
            int end = u16be(d, 2) * 1000;
            int step = GetFreqStep(start);
            int count = (end - start) / step + 1;
            bool hasMask = u16be(d, 32) != 0 || u16be(d, 34) != 0;
            int len = hasMask ? ((((end - start) / 1000) + 2) * 2) | 31 : d.Length - 64;
            if (count < 2 || count > len || 64 + len > d.Length) return null;

            int offset = (short)u16be(d, 16);
            int mode = d[15];
            SCCImportTrace trace = mode == 1 ? SCCImportTrace.MaxHold : (mode == 3 || mode == 4 || mode == 5 || mode == 8) ? SCCImportTrace.Average : SCCImportTrace.Normal;
            int depth = mode == 3 ? 2 : mode == 4 ? 4 : mode == 5 ? 8 : mode == 8 ? 16 : 0;
            Point[] points = sccTrace(d, 64, count, start, step, 1, -offset);
            Point[] mask = hasMask ? sccTrace(d, 64 + len, d.Length - 64 - len, u16be(d, 32) * 1000, step, 1, 0) : null;
            float marker = (d[11] & 0x01) != 0 ? u16be(d, 8) * 1000 : -1;
            bool pib = u16be(d, 30) != 0;
            return buildImport(name, SpectrumFamily.V1, step, RBW.RBW_300, VBW.VBW_100, 0, 0, 0, path, modified, points, offset, marker,
                u16be(d, 12), depth, sccTime(d, 40), mask, pib ? u16be(d, 30) * 1000 : float.NaN, pib ? u16be(d, 28) * 1000 : float.NaN,
                trace, Detector.AVG, (short)u16be(d, 20), (short)u16be(d, 22));
        }

        /// <summary>
        /// Eband: 64-byte little-endian header, frequencies in MHz, points on a 2500 kHz grid.
        /// </summary>
        private SCC_IMPORT readSccEband(string name, byte[] d, DateTime modified, string path)
        {
            const int step = 2500;
            int start = i32le(d, 0) * 1000;
            bool hasMask = i32le(d, 40) != 0 || i32le(d, 44) != 0;
            int len = hasMask ? u16le(d, 30) * 1000 / step + 1 : d.Length - 64;
            if (len < 2 || 64 + len > d.Length) return null;

            int offset = (short)u16le(d, 22);
            int mode = d[20];
            SCCImportTrace trace = mode == 1 ? SCCImportTrace.MaxHold : (mode >= 3 && mode <= 6) ? SCCImportTrace.Average : SCCImportTrace.Normal;
            int depth = (mode >= 3 && mode <= 6) ? 1 << (mode - 2) : 0;
            Point[] points = sccTrace(d, 64, len, start, step, 1, -offset);
            Point[] mask = hasMask ? sccTrace(d, 64 + len, d.Length - 64 - len, i32le(d, 40) * 1000, step, 1, 0) : null;
            float marker = d[16] == 1 ? i32le(d, 12) * 1000 : -1;
            bool pib = i32le(d, 36) != 0;
            return buildImport(name, SpectrumFamily.Eband, step, RBW.RBW_300, VBW.VBW_100, 0, 0, 0, path, modified, points, offset, marker,
                u16le(d, 18), depth, sccTime(d, 52), mask, pib ? i32le(d, 36) * 1000 : float.NaN, pib ? i32le(d, 32) * 1000 : float.NaN,
                trace, Detector.AVG, (short)u16le(d, 24), (short)u16le(d, 26));
        }

        /// <summary>
        /// Sub3 and V2: 128-byte little-endian header with a CRC-32 over bytes 0..123, levels
        /// stored as -(level - offset), frequencies in kHz. V2 stores no gain or attenuation
        /// (byte 51 is always 12&lt;&lt;3) and has the RBW code 5.
        /// </summary>
        private SCC_IMPORT readScc128(string name, byte[] d, DateTime modified, string path)
        {
            if ((uint)i32le(d, 124) != sccCrc(d)) return null;

            int start = i32le(d, 4);
            int stop = i32le(d, 8);
            int type = d[12];
            int len = i32le(d, 44);
            int step = d[48] | ((d[49] & 0x0F) << 8);
            int rbwCode = d[50] & 7;
            int vbwCode = (d[50] >> 3) & 7;
            bool v2 = d[51] == 96 && (d[50] & 0xC0) == 0 && (rbwCode == 5 || stop > 3000000);
            int att = v2 ? 0 : ((d[51] & 7) << 2) | (d[50] >> 6);
            int gain = v2 ? 0 : ((d[51] >> 3) & 31) - 12;
            int holds = type == 3 ? 2 : 0;
            if (step <= 0 || len < 2 || 128 + len * (1 + holds) > d.Length) return null;

            int offset = (short)u16le(d, 16);
            // Sub3 takes attenuation and gain out of the main trace of Normal, MinMaxHold and
            // averaged files; the hold traces and every V2 trace hold the level minus the offset.
            int mainShift = (v2 || type == 2) ? 0 : att - gain;
            Point[] main = sccTrace(d, 128, len, start, step, -1, mainShift);
            Point[] maxHold = null, minHold = null;
            SCCImportTrace trace = type == 2 ? SCCImportTrace.MaxHold : type == 3 ? SCCImportTrace.MinMaxHold : (type >= 5 && type <= 8) ? SCCImportTrace.Average : SCCImportTrace.Normal;
            if (type == 2)
            {
                maxHold = main;
                main = (Point[])maxHold.Clone();
            }
            else if (type == 3)
            {
                maxHold = sccTrace(d, 128 + len, len, start, step, -1, 0);
                minHold = sccTrace(d, 128 + 2 * len, len, start, step, -1, 0);
            }
            Point[] mask = null;
            int maskLen = i32le(d, 40);
            if (maskLen > 0)
            {
                // The mask follows the main trace and any hold traces.
                int at = 128 + len + len * holds;
                mask = new Point[maskLen];
                for (int i = 0; i < maskLen; i++)
                {
                    mask[i] = new Point(i32le(d, 36) + i * step, -d[at + i]);
                }
            }
            RBW[] rbws = { RBW.RBW_300, RBW.RBW_10, RBW.RBW_30, RBW.RBW_100, RBW.RBW_300, RBW.RBW_1000, RBW.RBW_300, RBW.RBW_300 };
            VBW[] vbws = { VBW.VBW_1, VBW.VBW_3, VBW.VBW_10, VBW.VBW_30, VBW.VBW_100, VBW.VBW_100, VBW.VBW_100, VBW.VBW_100 };
            int marker = i32le(d, 24);
            bool pib = i32le(d, 32) != 0;
            SpectrumFamily family = v2 ? SpectrumFamily.V2 : SpectrumFamily.Sub3;
            DateTime time = sccTime(d, 54);
            float pibF = pib ? i32le(d, 32) : float.NaN;
            float pibBw = pib ? i32le(d, 28) : float.NaN;
            int drawCount = u16le(d, 22);
            int depth = (type >= 5 && type <= 8) ? 1 << (type - 4) : 0;
            if (maxHold != null)
            {
                return new SCC_IMPORT(name, family, step, rbws[rbwCode], vbws[vbwCode], att, gain, (d[49] >> 6) & 1, path, modified,
                    main, maxHold, minHold, offset, Math.Max(drawCount, 1), depth, time, mask, pibF, pibBw, deviceFor(family, main),
                    (Detector)((d[49] >> 4) & 3), trace, (short)u16le(d, 18), (short)u16le(d, 20));
            }
            return buildImport(name, family, step, rbws[rbwCode], vbws[vbwCode], att, gain, (d[49] >> 6) & 1, path, modified, main, offset,
                marker != 0 ? marker : -1, drawCount, depth, time, mask, pibF, pibBw, trace, (Detector)((d[49] >> 4) & 3),
                (short)u16le(d, 18), (short)u16le(d, 20));
        }

        /// <summary>
        /// len points on the step grid from the signed level bytes at d[at]: sign * byte + shift
        /// (the 64-byte formats store the level, the 128-byte formats its negative).
        /// </summary>
        private static Point[] sccTrace(byte[] d, int at, int len, int start, int step, int sign, int shift)
        {
            Point[] points = new Point[len];
            for (int i = 0; i < len; i++)
            {
                points[i] = new Point(start + i * step, sign * (sbyte)d[at + i] + shift);
            }
            return points;
        }

        /// <summary>
        /// The CRC the Sub3/V2 writers put at 124: MSB-first CRC-32, polynomial 0x04C11DB7, start
        /// 0xFFFFFFFF, over bytes 0..123 taken as byte-swapped 4-byte words.
        /// </summary>
        private static uint sccCrc(byte[] d)
        {
            uint crc = 0xFFFFFFFF;
            for (int i = 0; i < 124; i += 4)
            {
                for (int j = 3; j >= 0; j--)
                {
                    crc ^= (uint)d[i + j] << 24;
                    for (int k = 0; k < 8; k++)
                    {
                        crc = (crc & 0x80000000) != 0 ? (crc << 1) ^ 0x04C11DB7 : crc << 1;
                    }
                }
            }
            return crc;
        }

        /// <summary>
        /// Builds the import through SCC_IMPORT's constructors: the hold constructor for MaxHold
        /// (the trace is the max hold), the marker constructor otherwise.
        /// </summary>
        private SCC_IMPORT buildImport(string name, SpectrumFamily family, int step, RBW rbw, VBW vbw, int att, int gain, int lna,
            string path, DateTime modified, Point[] points, int offset, float marker, int drawCount, int depth, DateTime time,
            Point[] mask, float pibF, float pibBw, SCCImportTrace trace, Detector det, float minL, float maxL)
        {
            drawCount = Math.Max(drawCount, 1);
            if (trace == SCCImportTrace.MaxHold)
            {
                return new SCC_IMPORT(name, family, step, rbw, vbw, att, gain, lna, path, modified, (Point[])points.Clone(), points, null,
                    offset, drawCount, depth, time, mask, pibF, pibBw, deviceFor(family, points), det, trace, minL, maxL);
            }
            return new SCC_IMPORT(name, family, step, rbw, vbw, att, gain, lna, path, modified, points, offset, marker, drawCount, depth,
                time, mask, pibF, pibBw, trace, deviceFor(family, points), det, minL, maxL);
        }

        /// <summary>
        /// The device of sCDevRanges whose range holds the trace, of the file's family
        /// (SC_0_3_3 for Sub3, the *_V2 ones for V2); the analyzer's own device otherwise.
        /// </summary>
        private SC_Device deviceFor(SpectrumFamily family, Point[] points)
        {
            foreach (KeyValuePair<SC_Device, int[]> range in sCDevRanges)
            {
                bool v2 = range.Key.ToString().EndsWith("_V2");
                bool sub3 = range.Key == SC_Device.SC_0_3_3;
                if (v2 == (family == SpectrumFamily.V2) && sub3 == (family == SpectrumFamily.Sub3) &&
                    points[0].X >= range.Value[0] && points[points.Length - 1].X <= range.Value[1])
                {
                    return range.Key;
                }
            }
            return CurrentDevice;
        }

        private static int u16be(byte[] d, int i) { return (d[i] << 8) | d[i + 1]; }
        private static int u16le(byte[] d, int i) { return d[i] | (d[i + 1] << 8); }
        private static int i32le(byte[] d, int i) { return d[i] | (d[i + 1] << 8) | (d[i + 2] << 16) | (d[i + 3] << 24); }

        /// <summary>
        /// yy-2000, MM, dd, hh, mm, ss; MinValue when unset, so SccTime falls back to the file date.
        /// </summary>
        private static DateTime sccTime(byte[] d, int i)
        {
            try
            {
                return new DateTime(2000 + d[i], d[i + 1], d[i + 2], d[i + 3], d[i + 4], d[i + 5]);
            }
            catch
            {
                return DateTime.MinValue;
            }
        }

        #endregion

        #region GPS

        /// <summary>
        /// Gives each import that is not DontUpdateGeotag its position: the one kept in the GPS
        /// cache for that file, else the GPX track's position at the import's time plus offset.
        /// </summary>
        public void geotagImports(TimeSpan offset)
        {
            loadGPSCache();
            foreach (SCC_IMPORT scc in ImportedFiles.ToArray())
            {
                if (scc.DontUpdateGeotag) continue;
                double[] pos;
                if (!_gpsCache.TryGetValue(gpsCacheKey(scc), out pos))
                {
                    pos = gpxPosition(scc.SccTime + offset);
                    if (pos == null) continue;
                    _gpxTagged[scc] = pos;
                }
                scc.Latitude = pos[0];
                scc.Longitude = pos[1];
                scc.Altitude = pos[2];
            }
        }

        /// <summary>
        /// Keeps the positions of imports that differ from what the GPX tracks gave them (edited in
        /// the report form), so the same file gets them again on its next import.
        /// </summary>
        public void updateGPSCache()
        {
            loadGPSCache();
            foreach (SCC_IMPORT scc in ImportedFiles.ToArray())
            {
                double[] pos;
                if (!scc.IsGeotagged) continue;
                if (_gpxTagged.TryGetValue(scc, out pos) && pos[0].Equals(scc.Latitude) && pos[1].Equals(scc.Longitude) && pos[2].Equals(scc.Altitude)) continue;
                _gpsCache[gpsCacheKey(scc)] = new double[] { scc.Latitude, scc.Longitude, scc.Altitude };
            }
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, double[]> entry in _gpsCache)
            {
                sb.Append(entry.Key + "\t" + entry.Value[0].ToString("R", CultureInfo.InvariantCulture) + "\t" +
                    entry.Value[1].ToString("R", CultureInfo.InvariantCulture) + "\t" + entry.Value[2].ToString("R", CultureInfo.InvariantCulture) + "\r\n");
            }
            try
            {
                Directory.CreateDirectory(SAMainWnd.WORKING_DIR);
                File.WriteAllText(SAMainWnd.WORKING_DIR + "\\" + GPS_CACHE_FILE, sb.ToString());
            }
            catch (Exception e)
            {
                log("Failed to write GPS cache : " + e.Message);
            }
        }

        /// <summary>
        /// Adds the track, route and way points of a GPX file to the loaded tracks. Returns how
        /// many points carried a time. Throws on a file that is no XML.
        /// </summary>
        public int loadGpx(string file)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(file);
            int added = 0;
            foreach (XmlElement pt in doc.GetElementsByTagName("*"))
            {
                if (pt.LocalName != "trkpt" && pt.LocalName != "rtept" && pt.LocalName != "wpt") continue;
                XmlElement time = null, ele = null;
                foreach (XmlNode child in pt.ChildNodes)
                {
                    if (child.LocalName == "time") time = (XmlElement)child;
                    if (child.LocalName == "ele") ele = (XmlElement)child;
                }
                if (time == null) continue;
                _gpxTrack.Add(new KeyValuePair<DateTime, double[]>(XmlConvert.ToDateTime(time.InnerText.Trim(), XmlDateTimeSerializationMode.Local),
                    new double[] {
                        double.Parse(pt.GetAttribute("lat"), CultureInfo.InvariantCulture),
                        double.Parse(pt.GetAttribute("lon"), CultureInfo.InvariantCulture),
                        ele != null ? double.Parse(ele.InnerText, CultureInfo.InvariantCulture) : double.NaN }));
                added++;
            }
            _gpxTrack.Sort((a, b) => a.Key.CompareTo(b.Key));
            return added;
        }

        /// <summary>
        /// Position at time t, interpolated between the two track points around it; null when t
        /// lies outside every loaded track.
        /// </summary>
        private double[] gpxPosition(DateTime t)
        {
            for (int i = 0; i < _gpxTrack.Count; i++)
            {
                DateTime t0 = _gpxTrack[i].Key;
                if (t0 == t) return (double[])_gpxTrack[i].Value.Clone();
                if (i + 1 < _gpxTrack.Count && t0 < t && t < _gpxTrack[i + 1].Key)
                {
                    double f = (t - t0).TotalSeconds / (_gpxTrack[i + 1].Key - t0).TotalSeconds;
                    double[] a = _gpxTrack[i].Value, b = _gpxTrack[i + 1].Value;
                    return new double[] { a[0] + (b[0] - a[0]) * f, a[1] + (b[1] - a[1]) * f, a[2] + (b[2] - a[2]) * f };
                }
            }
            return null;
        }

        private static string gpsCacheKey(SCC_IMPORT scc)
        {
            return scc.FileName + "|" + scc.SccTime.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture);
        }

        private void loadGPSCache()
        {
            if (_gpsCache != null) return;
            _gpsCache = new Dictionary<string, double[]>();
            try
            {
                string file = SAMainWnd.WORKING_DIR + "\\" + GPS_CACHE_FILE;
                if (!File.Exists(file)) return;
                foreach (string line in File.ReadAllLines(file))
                {
                    string[] s = line.Split('\t');
                    if (s.Length < 4) continue;
                    _gpsCache[s[0]] = new double[] { double.Parse(s[1], CultureInfo.InvariantCulture),
                        double.Parse(s[2], CultureInfo.InvariantCulture), double.Parse(s[3], CultureInfo.InvariantCulture) };
                }
            }
            catch (Exception e)
            {
                log("Failed to read GPS cache : " + e.Message);
            }
        }

        #endregion
    }
}
