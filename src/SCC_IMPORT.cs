/*
 * Turns one spectrum capture into the byte image of an .scc file. The capture is a main trace,
 * optional max- and min-hold traces, an optional mask, a marker, a PiB band and analyzer settings.
 * One of three constructors fills the state once: two take already parsed values, one reads a live
 * GarverenSpectrumAnalyzer, and each wraps non-empty mask points in an embedded, visible
 * SCRefLine. writeSccFile calls exportToFile, which picks a layout by Family: Eband, Sub3 and V2
 * have their own writers, and every other family gets a 64-byte big-endian header. The Sub3 and V2
 * writers share a 128-byte header whose bytes 0 to 123 are sealed by a CRC-32 before trace and
 * mask bytes are appended, so every header field must be written before the checksum step.
 */
using System;
using System.Drawing;

namespace SpectrumAnalyzerControl
{
    /// <summary>
    /// Holds one capture and its settings; the exports read the fields as they are at call time,
    /// together with DateTime.Now and, for Sub3 and V2, the static
    /// GarverenSpectrumAnalyzer._sweepStart.
    /// </summary>
    public class SCC_IMPORT
    {
        #region File Layout

        /// <summary>
        /// Byte offsets of the 64-byte layout used by exportToFile for families without their own
        /// writer; each value is split into a high byte at the _MSB index and a low byte at the
        /// _LSB index. Bytes 5 to 15 and 40 to 45 are written by literal index instead.
        /// </summary>
        private const int _SCC_SWEEP_START_MSB = 0;
        private const int _SCC_SWEEP_START_LSB = 1;
        private const int _SCC_SWEEP_END_MSB = 2;
        private const int _SCC_SWEEP_END_LSB = 3;
        private const int _SCC_OFFS_MSB = 16;
        private const int _SCC_OFFS_LSB = 17;
        private const int _SCC_MIN_L_MSB = 20;
        private const int _SCC_MIN_L_LSB = 21;
        private const int _SCC_MAX_L_MSB = 22;
        private const int _SCC_MAX_L_LSB = 23;
        private const int _PIB_BW_MSB = 28;
        private const int _PIB_BW_LSB = 29;
        private const int _PIB_F_MSB = 30;
        private const int _PIB_F_LSB = 31;
        private const int _SCC_MASK_START_MSB = 32;
        private const int _SCC_MASK_START_LSB = 33;
        private const int _SCC_MASK_END_MSB = 34;
        private const int _SCC_MASK_END_LSB = 35;

        /// <summary>
        /// Byte offsets shared by exportToFileSub3 and exportToFileV2 in their 128-byte header;
        /// multi-byte fields are little-endian, lowest byte at the listed offset. The four bytes
        /// from _SCC3_CRC_IDX hold the checksum of bytes 0 to 123, so every other field here must
        /// end before 124.
        /// </summary>
        private const int _SCC3_HEADER_IDX = 0;
        private const int _SCC3_START_FREQ_IDX = 4;
        private const int _SCC3_STOP_FREQ_IDX = 8;
        private const int _SCC3_TRACE_TYPE_IDX = 12;
        private const int _SCC3_REF_OFFSET_IDX = 16;
        private const int _SCC3_BOT_LVL_IDX = 18;
        private const int _SCC3_TOP_LVL_IDX = 20;
        private const int _SCC3_MANT_CNT_IDX = 22;
        private const int _SCC3_MARKER_IDX = 24;
        private const int _SCC3_PIB_BW_IDX = 28;
        private const int _SCC3_PIB_FREQ_IDX = 32;
        private const int _SCC3_MASK_START_IDX = 36;
        private const int _SCC3_MASK_LEN_IDX = 40;
        private const int _SCC3_TRACE_LEN_IDX = 44;
        private const int _SCC3_STEP_IDX = 48;
        private const int _SCC3_CFG_IDX = 50;
        private const int _SCC3_CFG2_IDX = 52;
        private const int _SCC3_EXPORT_TIME_IDX = 54;
        private const int _SCC3_SWEEP_TIME_IDX = 60;
        private const int _SCC3_CRC_IDX = 124;
        #endregion File Layout

        #region Private Vars

        private string _fileName = "????";
        private string _fullPath = "";
        private DateTime _dateModified = DateTime.MinValue;
        /// <summary>
        /// Stays DateTime.MinValue when no capture time is known; SccTime then falls back to
        /// _dateModified.
        /// </summary>
        private DateTime _sccTime = DateTime.MinValue;
        private SCCImportTrace _traceType;
        /// <summary>
        /// The constructors store the arrays they are given, without copying; X is used as
        /// frequency and Y as level by every writer.
        /// </summary>
        private Point[] _points;
        private Point[] _minHoldPoints;
        private Point[] _maxHoldPoints;
        private Point[] _owrtPoints;
        private Point[] _maskPoints;
        /// <summary>
        /// -1 unless the first constructor sets it; the exports take their marker from a parameter,
        /// not from this field.
        /// </summary>
        private float _markerFreq = -1;
        /// <summary>
        /// Built only when mask points exist; while it is null every export skips its mask section.
        /// </summary>
        private SCRefLine _ref;
        private int _offset;
        /// <summary>
        /// NaN means not geotagged; IsGeotagged checks only latitude and longitude.
        /// </summary>
        private double _lat = double.NaN;
        private double _lng = double.NaN;
        private double _alt = double.NaN;
        private bool _dontUpdateGeotag = false;
        /// <summary>
        /// _drawCount is the number of sweeps behind the trace; _maxDrawCount is the averaging
        /// depth, and only 2, 4, 8 and 16 map to a nonzero code in the exports.
        /// </summary>
        private int _drawCount;
        private int _maxDrawCount;
        private float _pibFreq = float.NaN;
        private float _pibBw = float.NaN;
        private SpectrumFamily _family;
        private RBW _rbw = RBW.RBW_300;
        private VBW _vbw = VBW.VBW_100;
        /// <summary>
        /// -1 until a constructor sets it; Sub3 and V2 divide by its int value, so it must be at
        /// least 1 for those families.
        /// </summary>
        private float _freqStep = -1;
        private int _attenuation;
        private int _gain;
        private int _lna;
        private Detector _det = Detector.AVG;
        /// <summary>
        /// Every constructor replaces these; the exports round them with Convert.ToInt16, which
        /// throws OverflowException outside -32768..32767.
        /// </summary>
        private float _minl = -20;
        private float _maxl = -120;
        private SpectrumMonitor _monitor;
        #endregion Private Vars

        #region Constructor

        /// <summary>
        /// Builds an import from already parsed values with a single trace and a marker frequency.
        /// MaxHoldPoints and MinHoldPoints stay null, and the MaxHold and MinMaxHold export paths
        /// read those arrays, so those modes need the second constructor.
        /// </summary>
        public SCC_IMPORT(string name, SpectrumFamily familyName,
            float MyFreqStep, RBW MyRBW, VBW MyVBW, int MyAtt, int MyGain, int MyLNA,
            string fullPath, DateTime dateModified,
            Point[] points, int offset, float markerFreq, 
            int drawCount, int maxDrawCount,
            DateTime sccTime, Point[] mask, float pibF, float pibBw,
            SCCImportTrace traceMode, SC_Device device,
            Detector MyDetector, float minlev, float maxlev)
        {
            
        
            _fileName = name;
            _family = familyName;
            _dateModified = dateModified;
            _points = points;
            _offset = offset;
            _markerFreq = markerFreq;
            _fullPath = fullPath;
            _traceType = traceMode;
            _drawCount= drawCount;
            _maxDrawCount = maxDrawCount;
            _sccTime = sccTime;
            _maskPoints = mask;
            _pibFreq = pibF;
            _pibBw = pibBw;
            _rbw = MyRBW;
            _vbw = MyVBW;
            _freqStep = MyFreqStep;
            _gain = MyGain;
            _attenuation = MyAtt;
            _lna = MyLNA;
            _det = MyDetector;
            
            _minl = minlev;
            _maxl = maxlev;


            // A null or empty mask leaves _ref null.
            if ((_maskPoints != null) && (_maskPoints.Length > 0))
            {
                // Sub3 passes the int of FreqStep as the line's step; other families ask
                // GarverenSpectrumAnalyzer.GetFreqStep for the first trace point's X, so points
                // must be non-empty whenever a mask is.
                _ref = new SCRefLine("FROM " + name, false, _maskPoints, getMaskTop(), "",
                    (_family == SpectrumFamily.Sub3) ? ((int)_freqStep) : GarverenSpectrumAnalyzer.GetFreqStep(points[0].X), device);
                _ref.Visible = true;
                _ref.Embedded = true;
            }
            

        }


        /// <summary>
        /// Same as the first constructor but with max- and min-hold traces and no marker, so
        /// _markerFreq stays -1; here the trace mode parameter comes after the detector.
        /// </summary>
        public SCC_IMPORT(string name, SpectrumFamily familyName,
            float MyFreqStep, RBW MyRBW, VBW MyVBW, int MyAtt, int MyGain, int MyLNA, 
            string fullPath, DateTime dateModified,
            Point[] points, Point[] maxHoldPoints, Point[] minHoldPoints, int offset,
            int drawCount, int maxDrawCount,
            DateTime sccTime, Point[] mask, float pibF, float pibBw, SC_Device device, 
            Detector MyDetector, SCCImportTrace trace, float minlev, float maxlev)
        {
            _fileName = name;
            _family = familyName;
            _dateModified = dateModified;

           
            _points = points;
            _maxHoldPoints = maxHoldPoints;
            _minHoldPoints = minHoldPoints;
            _offset = offset;
            _fullPath = fullPath;
            _traceType = trace;
            _drawCount = drawCount;
            _maxDrawCount = maxDrawCount;
            _sccTime = sccTime;
            _pibFreq = pibF;
            _pibBw = pibBw;

            _maskPoints = mask;
            _rbw = MyRBW;
            _vbw = MyVBW;
            _freqStep = MyFreqStep;
            _gain = MyGain;
            _attenuation = MyAtt;
            _lna = MyLNA;
            _det = MyDetector;
            _minl = minlev;
            _maxl = maxlev;

            // Same mask wrapping and step choice as the first constructor.
            if ((_maskPoints != null) && (_maskPoints.Length > 0))
            {
                _ref = new SCRefLine("FROM " + name, false, _maskPoints, getMaskTop(), "",
                    (_family == SpectrumFamily.Sub3) ? ((int)_freqStep) : GarverenSpectrumAnalyzer.GetFreqStep(points[0].X), device);
                _ref.Visible = true;
                _ref.Embedded = true;
            }




        }

        /// <summary>
        /// Snapshots a live analyzer: traces, offset, levels, detector and RF settings are read
        /// from SA at this moment, the name is fixed as new_scc and the path is the working
        /// directory.
        /// </summary>
        public SCC_IMPORT(GarverenSpectrumAnalyzer SA, float pibF, float pibBw)
        {
            _fileName = "new_scc";
            _fullPath = SAMainWnd.WORKING_DIR; 

            // Enum.Parse is case-sensitive and throws ArgumentException when the analyzer's family
            // name is not a SpectrumFamily member.
            _family = (SpectrumFamily)Enum.Parse(typeof(SpectrumFamily), SA.Family);

            _dateModified = DateTime.Now;

            _points = SA.spectrumPoints;
            _maxHoldPoints = SA.maxHoldSpectrumPoints;
            _minHoldPoints = SA.minHoldSpectrumPoints;
            _offset = SA.RefOffset;
            // Normal unless one of the branches below picks a hold or average mode.
            _traceType = SCCImportTrace.Normal;
            _maxDrawCount = 0;
            _det = SA.Detect_mode;

            _minl = SA.MinimumPower;
            _maxl = SA.MaximumPower;
            // Families other than Sub3 and V2 can only become MaxHold or Average here; MinMaxHold
            // is never chosen for them.
            if ((_family != SpectrumFamily.Sub3) && (_family != SpectrumFamily.V2))
            {
                if ((int)SA.HoldMode == ((int)ValueHoldMode.MaxHold))
                {
                    _traceType = SCCImportTrace.MaxHold;
                }
                else if (SA.SampleCount > 1)
                {
                    // Example: HoldMode not MaxHold and SampleCount 8 give Average with
                    // _maxDrawCount 8, which every writer maps to its averaging-over-8 code.
                    _traceType = SCCImportTrace.Average;
                    _maxDrawCount = SA.SampleCount;

                }

            }
            else
            {
                // For Sub3 and V2 the hold modes apply only while SA.monitor is null; with a
                // monitor the capture becomes Average when SampleCount is above 1, otherwise
                // Normal.
                if (((int)SA.HoldMode == ((int)ValueHoldMode.MaxHold)) && (SA.monitor == null))
                {
                    _traceType = SCCImportTrace.MaxHold;
                }
                else if ((SA.HoldMode == ValueHoldMode.MinMaxHold) && (SA.monitor == null))
                {
                    _traceType = SCCImportTrace.MinMaxHold;
                }
                else if (SA.SampleCount > 1)
                {
                    _traceType = SCCImportTrace.Average;
                    _maxDrawCount = SA.SampleCount;

                }

            }

            // A loaded import wins and its draw count is copied. Otherwise the count follows the
            // trace type: averaging stack size, 1 for a single sweep, or the hold sample count for
            // MaxHold and MinMaxHold.
            if (SA.ActiveImport != null)
            {
                _drawCount = SA.ActiveImport.DrawNumber;
            }
            else
            {
                if (_traceType == SCCImportTrace.Average)
                {
                    _drawCount = SA.avgStack.Count;
                }
                else if (_traceType == SCCImportTrace.Normal)
                {
                    _drawCount = 1;
                }
                else
                {
                    _drawCount = SA.HoldSampleCount;
                }
            }

            _sccTime = DateTime.Now;

            _pibFreq = pibF;
            _pibBw = pibBw;   
            
            // Any exception while reading the reference line, such as a null RefLine, is taken as
            // no mask.
            try
            {
                _maskPoints = SA.RefLine.CompiledPoints;
            }
            catch
            {
                _maskPoints = null;
            }


            // The casts keep the analyzer's numeric values unchanged; no range check is made.
            _rbw = (RBW)SA.ResolutionBandwidth;
            _vbw = (VBW)SA.VideoBandwidth;
            _freqStep = (SA.FrequencyStep);
            _gain = SA.Gain;
            _attenuation = SA.Attenuation;
            _lna = SA.Lna;


            // Unlike the other constructors, the mask step here is always the int of
            // SA.FrequencyStep, whatever the family.
            if ((_maskPoints != null) && (_maskPoints.Length > 0))
            {
                _ref = new SCRefLine("FROM new_scc", false, _maskPoints, getMaskTop(), "",
                    (int)_freqStep, SA.CurrentDevice);
                _ref.Visible = true;
                _ref.Embedded = true;
            }



        }


        /// <summary>
        /// Returns the largest Y among the mask points, starting from -999, so a mask whose points
        /// all lie below -999 reports -999. Example: Y values -80, -45, -60 give -45. Callers run
        /// it only on a non-empty mask.
        /// </summary>
        private int getMaskTop()
        {
            int top = -999;
            foreach (Point p in _maskPoints)
            {
                if (p.Y > top) top = p.Y;
            }
            return top;
        }

        /// <summary>
        /// Null when no mask was given.
        /// </summary>
        public SCRefLine RefLine
        {
            get { return _ref; }
        }

        /// <summary>
        /// Looks for a path segment that contains AppRes.DevicePrefix and "J0S" or "ASP". It
        /// splits that segment on '_' and returns its second and third parts. Example: a segment
        /// "X_A_B" gives "A B".
        /// </summary>
        public string getDeviceInfoString()
        {
            // A null path, or a matching segment with fewer than three '_' parts, throws inside
            // the try and ends as the empty string; the first matching segment returns at once.
            try
            {
                foreach (string s in _fullPath.Split('\\', '/'))
                {
                    if (s.Contains(AppRes.DevicePrefix))
                    {
                        if (s.Contains("J0S") || s.Contains("ASP"))
                        {
                            string[] str = s.Split('_');
                            return str[1] + " " + str[2];
                        }
             
                    }
                }
            }
            catch { }
            return "";
        }
        #endregion Constructor



        #region SCC Write File

        /// <summary>
        /// FileMode.Create overwrites an existing file, and the whole exportToFile image goes out
        /// in one write. Any exception from opening the file or from building the bytes, such as a
        /// zero FreqStep for Sub3 or V2, is caught and returns false. endfreq is cast to int,
        /// dropping its fraction.
        /// </summary>
        public bool writeSccFile(string file, float markerFreq, float pibFreq, float pibBw, float endfreq)
        {
            try
            {
                using (System.IO.FileStream fs = new System.IO.FileStream(file,
                    System.IO.FileMode.Create, System.IO.FileAccess.Write))
                {
                    byte[] data = exportToFile(markerFreq, pibFreq, pibBw, (int)endfreq);
                    fs.Write(data, 0, data.Length);
                }
                return true;
            }
            catch { }
            return false;
        }


        /// <summary>
        /// Dispatches on Family; only families not listed here fall through to the 64-byte
        /// big-endian layout below.
        /// </summary>
        public byte[] exportToFile(float markerFreq, float pibFreq, float pibBw, int endfreq)
        {
            if (_family == SpectrumFamily.Eband)
                return exportToFileEband(markerFreq, pibFreq, pibBw);
            if (_family == SpectrumFamily.Sub3)
                return exportToFileSub3(markerFreq, pibFreq, pibBw, endfreq);
            if (_family == SpectrumFamily.V2)
                return exportToFileV2(markerFreq, pibFreq, pibBw, endfreq);
            
            
            
            // Needs at least one point; the first and last X bound the sweep.
            float firstSweepPt = _points[0].X;
            float endSweepPt = _points[_points.Length - 1].X;
            // Trace area size: span divided by 1000, plus 2, doubled. Example: first X 1,000,000
            // and last 1,100,000 give (100 + 2) * 2 = 204.
            int len = ((int)(((endSweepPt - firstSweepPt) / 1000f)) + 2) * 2;

            // Setting the low five bits turns 204 into 223; the mask then starts at 64 + len.
            len = len | 31;

            // This layout takes the mask from CompiledPoints; the Eband, Sub3 and V2 writers use
            // BasePoints.
            int maskLen = 0;
            if ((_ref != null) && (_ref.CompiledPoints.Length > 0))
            {
                maskLen = _ref.CompiledPoints.Length; 
            }

            // Header is 64 bytes; any byte not written below stays zero.
            byte[] data = new byte[64 + len + maskLen];
            // Convert.ToInt32 rounds the float, the division by 1000 runs before the shift, and
            // the result is kept as 16 bits big-endian. Example: 1,000,000 becomes 1000 = 0x03E8,
            // so byte 0 is 0x03 and byte 1 is 0xE8; anything above 65,535 after division loses its
            // upper bits.
            data[_SCC_SWEEP_START_MSB] = (byte)((Convert.ToInt32(firstSweepPt) / 1000 >> 8) & 0xFF);
            data[_SCC_SWEEP_START_LSB] = (byte)((Convert.ToInt32(firstSweepPt) / 1000) & 0xFF);
            data[_SCC_SWEEP_END_MSB] = (byte)((Convert.ToInt32(endSweepPt) / 1000 >> 8) & 0xFF);
            data[_SCC_SWEEP_END_LSB] = (byte)((Convert.ToInt32(endSweepPt) / 1000) & 0xFF);

            // Fixed byte pattern at 5 to 8.
            data[5] = (byte)(0xAA);
            data[6] = (byte)(0xAA);
            data[7] = (byte)(0x55);
            data[8] = (byte)(0x55);
            data[_SCC_OFFS_MSB] = (byte)((_offset >> 8) & 0xFF);
            data[_SCC_OFFS_LSB] = (byte)(_offset & 0xFF);

            // The marker is written after the pattern, so with a marker byte 8 ends up holding the
            // marker's high byte and byte 9 its low byte.
            if (!float.IsNaN(markerFreq))
            {
                data[8] = (byte)((Convert.ToInt32(markerFreq) / 1000 >> 8) & 0xFF);
                data[9] = (byte)((Convert.ToInt32(markerFreq) / 1000) & 0xFF);
            }

            // Byte 11 is 0x01 with a marker, 0x08 with only a PiB frequency, and 0 with neither.
            if (!float.IsNaN(markerFreq))
            {
                data[11] = 0x01;

            }
            else if (!float.IsNaN(pibFreq))
            {
                data[11] = 0x08;
            }


            // MaxHold stores the draw count as 16-bit big-endian in bytes 12 and 13, and
            // Convert.ToInt16 throws above 32767. Other modes with more than one draw keep only
            // its low byte, in 13.
            if (_traceType == SCCImportTrace.MaxHold)
            {
                data[12] = (byte)((Convert.ToInt16(_drawCount) >> 8) & 0xFF);
                data[13] = (byte)(Convert.ToInt16(_drawCount) & 0xFF);
            }
            else if (_drawCount > 1)
            {
                data[13] = (byte)(_drawCount);
            }

            // Byte 15 is 1 for MaxHold and 3, 4, 5 or 8 for averaging over 2, 4, 8 or 16 sweeps.
            // Any other depth above 1, such as 3, matches no branch and leaves the byte at zero.
            if (_traceType == SCCImportTrace.MaxHold)
            {
                data[15] = 1;
            }
            else if (_maxDrawCount > 1)
            {
                if (_maxDrawCount == 2)
                {
                    data[15] = 3;//0b00000011
                }
                else if (_maxDrawCount == 4)
                {
                    data[15] = 4;//0b00000100
                }
                else if (_maxDrawCount == 8)
                {
                    data[15] = 5;//0b00000101
                }
                else if (_maxDrawCount == 16)
                {                    
                        data[15] = 8;//0b00001000
                }
            }
            else
            {
                data[15] = 0;//0b00000000
            }

            // Levels are rounded to Int16 and written big-endian: MinL -20 is 0xFFEC, so byte 20
            // is 0xFF and byte 21 is 0xEC.
            data[_SCC_MIN_L_MSB] = (byte)((Convert.ToInt16(MinL) >> 8) & 0xFF);
            data[_SCC_MIN_L_LSB] = (byte)(Convert.ToInt16(MinL) & 0xFF);
            data[_SCC_MAX_L_MSB] = (byte)((Convert.ToInt16(MaxL) >> 8) & 0xFF);
            data[_SCC_MAX_L_LSB] = (byte)(Convert.ToInt16(MaxL) & 0xFF);


            // PiB bandwidth and frequency are written only when pibFreq is given, both divided by
            // 1000 like the sweep limits.
            if (!float.IsNaN(pibFreq))
            {
                data[_PIB_BW_MSB] = (byte)((Convert.ToInt32(pibBw) / 1000 >> 8) & 0xFF);
                data[_PIB_BW_LSB] = (byte)((Convert.ToInt32(pibBw) / 1000) & 0xFF);
                data[_PIB_F_MSB] = (byte)((Convert.ToInt32(pibFreq) / 1000 >> 8) & 0xFF);
                data[_PIB_F_LSB] = (byte)((Convert.ToInt32(pibFreq) / 1000) & 0xFF);
            }

            // Mask start and end are the first and last compiled X, divided by 1000.
            if (maskLen > 0)
            {
                data[_SCC_MASK_START_MSB] = (byte)((Convert.ToInt32(_ref.CompiledPoints[0].X) / 1000 >> 8) & 0xFF);
                data[_SCC_MASK_START_LSB] = (byte)((Convert.ToInt32(_ref.CompiledPoints[0].X) / 1000) & 0xFF);
                data[_SCC_MASK_END_MSB] = (byte)((Convert.ToInt32(_ref.CompiledPoints[_ref.CompiledPoints.Length - 1].X) / 1000 >> 8) & 0xFF);
                data[_SCC_MASK_END_LSB] = (byte)((Convert.ToInt32(_ref.CompiledPoints[_ref.CompiledPoints.Length - 1].X) / 1000) & 0xFF);
            }

            // Export time, not capture time: year minus 2000, then month, day, hour, minute and
            // second, one byte each.
            DateTime d = DateTime.Now;

            data[40] = (byte)(d.Year - 2000);
            data[41] = (byte)(d.Month);
            data[42] = (byte)(d.Day);
            data[43] = (byte)(d.Hour);
            data[44] = (byte)(d.Minute);
            data[45] = (byte)(d.Second);


            // Each level goes through sbyte, so the byte holds its low 8 bits in two's complement:
            // -90 is stored as 0xA6. The loop runs over _points.Length, so the max-hold array
            // needs at least that many entries. Only MaxHold with hold data and Normal write trace
            // bytes; in other modes the area keeps its zeros.
            if ((_traceType == SCCImportTrace.MaxHold) && (_maxHoldPoints.Length > 0))
            {
                for (int i = 0; i < _points.Length; i++)
                {
                    data[i + 64] = (byte)((sbyte)(_maxHoldPoints[i].Y));
                }

            }
            else if (_traceType == SCCImportTrace.Normal)
            {
                for (int i = 0; i < _points.Length; i++)
                {
                    data[i + 64] = (byte)((sbyte)(_points[i].Y));
                }
            }

            // Mask levels follow the trace area at 64 + len; the byte cast keeps their low 8 bits
            // without clamping.
            if (maskLen > 0)
            {
                for (int i = 0; i < _ref.CompiledPoints.Length; i++)
                {
                    data[i + 64 + len] = (byte)(_ref.CompiledPoints[i].Y);
                }
            }
            return data;
        }

        /// <summary>
        /// Eband layout: a 64-byte header of little-endian fields with frequencies divided by 1000,
        /// one trace byte per 2500 of span, then the mask clamped to -115..-20. Needs at least two
        /// points.
        /// </summary>
        public byte[] exportToFileEband(float markerFreq, float pibFreq, float pibBw)
        {
            int firstSweepPt = _points[0].X;
            int endSweepPt = _points[_points.Length - 1].X;

            short MIN_DB = -115;
            short MAX_DB = -20;


            // A first or last point closer than 2500 to its neighbour is left out of the width.
            // Example: X 0, 1000, 3500, 6000, 7000 give s1 1000, s2 6000, wd 5000 and len 5000 /
            // 2500 + 1 = 3.
            int s1 = (int)_points[0].X;
            if ((_points[1].X - _points[0].X) < 2500)
            {
                s1 = (int)(_points[1].X);
            }
            int s2 = (int)_points[_points.Length - 1].X;
            if ((_points[_points.Length - 1].X - _points[_points.Length - 2].X) < 2500)
            {
                s2 = (int)(_points[_points.Length - 2].X);
            }

            int wd = s2 - s1;
            int len = ((s2 - s1) / 2500) + 1;
            
            int maskLen = 0;
            if ((_ref != null) && (_ref.BasePoints.Length > 0))
                maskLen = _ref.BasePoints.Length;

            byte[] data = new byte[64 + len + maskLen];


            //Start & stop frequency
            uint startkHz = (uint)(Convert.ToInt32(_points[0].X) / 1000);
            // Start and end are 32-bit little-endian after division by 1000, taken from the raw
            // first and last points, not from s1 and s2.
            data[3] = (byte)((startkHz >> 24) & 0xFF);
            data[2] = (byte)((startkHz >> 16) & 0xFF);
            data[1] = (byte)((startkHz >> 8) & 0xFF);
            data[0] = (byte)((startkHz >> 0) & 0xFF);
            uint endkHz = (uint)(Convert.ToInt32(_points[_points.Length - 1].X) / 1000);
            data[7] = (byte)((endkHz >> 24) & 0xFF);
            data[6] = (byte)((endkHz >> 16) & 0xFF);
            data[5] = (byte)((endkHz >> 8) & 0xFF);
            data[4] = (byte)((endkHz >> 0) & 0xFF);


            // Width between s1 and s2, divided by 1000, kept as 16 bits in bytes 30 and 31.
            uint wdkHz = (uint)((Convert.ToInt32(wd) / 1000));
            data[31] = (byte)((wdkHz >> 8) & 0xFF);
            data[30] = (byte)((wdkHz >> 0) & 0xFF);

            

            // Fixed byte pattern at 8 to 11.
            data[8] = 0xAA;
            data[9] = 0xAA;
            data[10] = 0x55;
            data[11] = 0x55;



            // The marker goes in only when no PiB frequency is given; bytes 16 and 17 then read
            // 0x01, 0x00, otherwise both are zero.
            if (!float.IsNaN(markerFreq) && float.IsNaN(pibFreq))
            {
                uint mfrq = (uint)((Convert.ToInt32(markerFreq) / 1000));
                data[15] = (byte)((mfrq >> 24) & 0xFF);
                data[14] = (byte)((mfrq >> 16) & 0xFF);
                data[13] = (byte)((mfrq >> 8) & 0xFF);
                data[12] = (byte)((mfrq >> 0) & 0xFF);

                data[16] = 0x01;
                data[17] = 0x00;
            }
            else
            {
                data[16] = (data[17] = 0x00);
            }
            // MaxHold caps the draw count at Int16.MaxValue before converting, so 40000 becomes
            // 32767, stored low byte first in 18 and 19. Other modes with more than one draw store
            // only the low byte, in 18.
            if (_traceType == SCCImportTrace.MaxHold)
            {
                Int16 drawCount = 0;
                if (_drawCount > Int16.MaxValue)
                    drawCount = Int16.MaxValue;
                else
                    drawCount = Convert.ToInt16(_drawCount);
                data[19] = (byte)((drawCount >> 8) & 0xFF);
                data[18] = (byte)((drawCount >> 0) & 0xFF);

            }
            else if (_drawCount > 1)
            {
                data[18] = (byte)(_drawCount);
            }
            // Byte 20 uses the default layout's mode codes, except that averaging over 16 sweeps
            // is 6 here.
            if ((_traceType == SCCImportTrace.MaxHold) && (_monitor == null))
            {
                data[20] = (byte)(1);
            }
            else if (_maxDrawCount > 1)
            {
                if (_maxDrawCount == 2)
                {
                    data[20] = (byte)(3);//0b00000011

                }
                else if (_maxDrawCount == 4)
                {
                    data[20] = (byte)(4);//0b00000100
                }
                else if (_maxDrawCount == 8)
                {
                    data[20] = (byte)(5);//0b00000101
                }
                else if (_maxDrawCount == 16)
                {
                    data[20] = (byte)(6);//0b00000110
                }
            }
            else
            {
                data[20] = (byte)(0x00);//0b00000000
            }
            // Reference offset, MinL and MaxL follow as 16-bit little-endian at 22, 24 and 26.
            data[21] = 0;
            data[23] = (byte)((_offset >> 8) & 0xFF);
            data[22] = (byte)((_offset >> 0) & 0xFF);

            data[25] = (byte)((Convert.ToInt16(MinL) >> 8) & 0xFF);
            data[24] = (byte)((Convert.ToInt16(MinL) >> 0) & 0xFF);
            data[27] = (byte)((Convert.ToInt16(MaxL) >> 8) & 0xFF);
            data[26] = (byte)((Convert.ToInt16(MaxL) >> 0) & 0xFF);

            data[28] = (data[29] = 0);//no antenna

            


            // PiB bandwidth and frequency as 32-bit little-endian at 32 and 36, divided by 1000.
            if (!float.IsNaN(pibFreq))
            {
                uint bw = (uint)(Convert.ToInt32(pibBw) / 1000);
                data[35] = (byte)((bw >> 24) & 0xFF);
                data[34] = (byte)((bw >> 16) & 0xFF);
                data[33] = (byte)((bw >> 8) & 0xFF);
                data[32] = (byte)((bw >> 0) & 0xFF);
                uint fr = (uint)(Convert.ToInt32(pibFreq) / 1000);
                data[39] = (byte)((fr >> 24) & 0xFF);
                data[38] = (byte)((fr >> 16) & 0xFF);
                data[37] = (byte)((fr >> 8) & 0xFF);
                data[36] = (byte)((fr >> 0) & 0xFF);
            }

            // First and last mask X, divided by 1000, at 40 and 44.
            if (maskLen > 0)
            {
                uint mfr = (uint)(Convert.ToInt32(_ref.BasePoints[0].X) / 1000);
                data[43] = (byte)((mfr >> 24) & 0xFF);
                data[42] = (byte)((mfr >> 16) & 0xFF);
                data[41] = (byte)((mfr >> 8) & 0xFF);
                data[40] = (byte)((mfr >> 0) & 0xFF);
                uint mfr2 = (uint)(Convert.ToInt32(_ref.BasePoints[_ref.BasePoints.Length - 1].X) / 1000);
                data[47] = (byte)((mfr2 >> 24) & 0xFF);
                data[46] = (byte)((mfr2 >> 16) & 0xFF);
                data[45] = (byte)((mfr2 >> 8) & 0xFF);
                data[44] = (byte)((mfr2 >> 0) & 0xFF);
            }

            // Export time at 52 to 57, with the year minus 2000.
            DateTime d = DateTime.Now;

            data[52] = (byte)(d.Year - 2000);
            data[53] = (byte)(d.Month);
            data[54] = (byte)(d.Day);
            data[55] = (byte)(d.Hour);
            data[56] = (byte)(d.Minute);
            data[57] = (byte)(d.Second);

            // Normal writes the first len points, including a first point that s1 left out.
            // MaxHold writes every hold point, so that array must not outgrow len plus the mask
            // length.
            if (_traceType == SCCImportTrace.Normal)
            {
                for (int i = 0; i < len; i++)
                {
                    data[i + 64] = (byte)((sbyte)(_points[i].Y));
                }
            }
            else if ((_traceType == SCCImportTrace.MaxHold) && (_maxHoldPoints.Length > 0))
            {
                for (int i = 0; i < _maxHoldPoints.Length; i++)
                {
                    data[i + 64] = (byte)((sbyte)(_maxHoldPoints[i].Y));
                }
            }

            
            // Mask levels are clamped to MIN_DB..MAX_DB and then keep their low 8 bits: -130
            // becomes -115, stored as 0x8D.
            if (maskLen > 0)
            {
                for (int i = 0; i < _ref.BasePoints.Length; i++)
                {
                    int maskLevel = _ref.BasePoints[i].Y;
                    if (maskLevel < MIN_DB) maskLevel = MIN_DB; else if (maskLevel > MAX_DB) maskLevel = MAX_DB;
                    data[i + 64 + len] = (byte)(maskLevel);
                }
            }

            return data;

        }

        /// <summary>
        /// Sub3 layout: a 128-byte header ending in a CRC-32, then the main trace, then the mask.
        /// In MinMaxHold the max-hold and min-hold traces come between them. FreqStep must be
        /// non-zero, or the division for len throws.
        /// </summary>
        public byte[] exportToFileSub3(float markerFreq, float pibFreq, float pibBw, int endfreq)
        {
            // s1 keeps the raw first X for the start field; s11 and s22 bound the count that gives
            // len.
            float s1 = _points[0].X;
            float s2 = _points[_points.Length - 1].X;
            int s11 = (int)_points[0].X;
            int stp = (int)this.FreqStep;
            // A first point closer than one step to the next is off the grid and left out of the
            // count, as at the end below.
            if ((_points[1].X - _points[0].X) < stp)
            {
                s11 = (int)(_points[1].X);
            }
            // s2 may move to the second-to-last point, but s22 keeps the raw last X, so len still
            // counts up to the last point.
            int s22 = (int)s2;
            if ((_points[_points.Length - 1].X - _points[_points.Length - 2].X) < stp)
            {
                s2 = (int)(_points[_points.Length - 2].X);
            }


            // An endfreq that differs from the raw last X replaces only the stop-frequency field;
            // len is unaffected.
            if (endfreq != s22)
            {
                s2 = endfreq;
            }

            // Example: stp 1000 and points 99500, 100000, 101000 up to 200000. The first gap of
            // 500 moves s11 to 100000 and s22 is 200000, so len = 100000 / 1000 + 1 = 101.
            int len = ((s22 - s11) / stp) + 1;
            int maskLen = 0;
            if ((_ref != null) && (_ref.BasePoints.Length > 0))
                maskLen = _ref.BasePoints.Length;
            // Room for the max- and min-hold blocks is reserved only in MinMaxHold with both
            // arrays non-empty.
            int maxminHoldLen = 0;
            if ((_traceType == SCCImportTrace.MinMaxHold) && (_maxHoldPoints != null) && (_minHoldPoints != null) &&
                (_minHoldPoints.Length > 0) && (_maxHoldPoints.Length > 0))
            {
                maxminHoldLen = _minHoldPoints.Length + _maxHoldPoints.Length;

            }
            // 128 is the header size. The mask is written after the hold traces, at 128 + len +
            // maxminHoldLen.
            byte[] data = new byte[128 + len + maskLen + maxminHoldLen];

            //Start & stop frequency
            data[_SCC3_HEADER_IDX] = 0xAA;
            // Fixed four-byte pattern opens the header.
            data[_SCC3_HEADER_IDX + 1] = 0x55;
            data[_SCC3_HEADER_IDX + 2] = 0x00;
            data[_SCC3_HEADER_IDX + 3] = 0x00;
            // Frequencies are stored as raw X, not divided by 1000, 32-bit little-endian: 100000 =
            // 0x000186A0 is written as A0 86 01 00.
            UInt32 t1 = (UInt32)Convert.ToInt32(s1);
            data[_SCC3_START_FREQ_IDX + 3] = (byte)((t1 >> 24) & 0xFF);
            data[_SCC3_START_FREQ_IDX + 2] = (byte)((t1 >> 16) & 0xFF);
            data[_SCC3_START_FREQ_IDX + 1] = (byte)((t1 >> 8) & 0xFF);
            data[_SCC3_START_FREQ_IDX + 0] = (byte)((t1 >> 0) & 0xFF);
            UInt32 t2 = (UInt32)Convert.ToInt32(s2);
            data[_SCC3_STOP_FREQ_IDX + 3] = (byte)((t2 >> 24) & 0xFF);
            data[_SCC3_STOP_FREQ_IDX + 2] = (byte)((t2 >> 16) & 0xFF);
            data[_SCC3_STOP_FREQ_IDX + 1] = (byte)((t2 >> 8) & 0xFF);
            data[_SCC3_STOP_FREQ_IDX + 0] = (byte)((t2 >> 0) & 0xFF);

            //Traces
            if ((_traceType == SCCImportTrace.Normal) && (_monitor == null))
            {
                // Byte 12 is 1 for Normal, 2 for MaxHold and 3 for MinMaxHold, 5 to 8 for
                // averaging over 2, 4, 8 or 16 sweeps, and 0 otherwise; bytes 13 to 15 are then
                // zeroed.
                data[_SCC3_TRACE_TYPE_IDX + 0] = 0x1;
            }
            else if ((_traceType == SCCImportTrace.MaxHold) && (_monitor == null))
            {
                data[_SCC3_TRACE_TYPE_IDX + 0] = 0x2;

            }
            else if ((_traceType == SCCImportTrace.MinMaxHold) && (_monitor == null))
            {
                data[_SCC3_TRACE_TYPE_IDX + 0] = 0x3;

            }
            else if (_maxDrawCount > 1)
            {
                if (_maxDrawCount == 2)
                {
                    data[_SCC3_TRACE_TYPE_IDX + 0] = 0x5;

                }
                else if (_maxDrawCount == 4)
                {
                    data[_SCC3_TRACE_TYPE_IDX + 0] = 0x6;
                }
                else if (_maxDrawCount == 8)
                {
                    data[_SCC3_TRACE_TYPE_IDX + 0] = 0x7;
                }
                else if (_maxDrawCount == 16)
                {
                    data[_SCC3_TRACE_TYPE_IDX + 0] = 0x8;
                }
            }
            else
            {
                data[_SCC3_TRACE_TYPE_IDX + 0] = 0x0;//0b00000000
            }

            data[_SCC3_TRACE_TYPE_IDX + 1] = (data[_SCC3_TRACE_TYPE_IDX + 2] = (data[_SCC3_TRACE_TYPE_IDX + 3] = 0x0));

            //Ref offset
            data[_SCC3_REF_OFFSET_IDX + 1] = (byte)((_offset >> 8) & 0xFF);
            // Reference offset as 16-bit little-endian at 16.
            data[_SCC3_REF_OFFSET_IDX] = (byte)((_offset >> 0) & 0xFF);

            //Baseline levels
            data[_SCC3_BOT_LVL_IDX + 1] = (byte)((Convert.ToInt16(MinL) >> 8) & 0xFF);
            // MinL and MaxL are rounded to Int16 and stored little-endian at 18 and 20.
            data[_SCC3_BOT_LVL_IDX] = (byte)((Convert.ToInt16(MinL) >> 0) & 0xFF);
            data[_SCC3_TOP_LVL_IDX + 1] = (byte)((Convert.ToInt16(MaxL) >> 8) & 0xFF);
            data[_SCC3_TOP_LVL_IDX + 0] = (byte)((Convert.ToInt16(MaxL) >> 0) & 0xFF);

            //Maximum holds & averages

            if (_traceType == SCCImportTrace.MaxHold)
            {
                // MaxHold caps the count at 32767 as in Eband; other modes with more than one draw
                // store 16 bits of the raw count.
                Int16 drawCount = 0;
                if (_drawCount > Int16.MaxValue)
                    drawCount = Int16.MaxValue;
                else
                    drawCount = Convert.ToInt16(_drawCount);
                data[_SCC3_MANT_CNT_IDX + 1] = (byte)((drawCount >> 8) & 0xFF);
                data[_SCC3_MANT_CNT_IDX + 0] = (byte)((drawCount >> 0) & 0xFF);
            }
            else if (_drawCount > 1)
            {
                data[_SCC3_MANT_CNT_IDX + 1] = (byte)((_drawCount >> 8) & 0xFF);
                data[_SCC3_MANT_CNT_IDX + 0] = (byte)((_drawCount >> 0) & 0xFF);
            }

            // Marker and PiB values are raw here, not divided by 1000; without a marker its four
            // bytes are zeroed.
            if (!float.IsNaN(markerFreq))
            {
                UInt32 tm = (UInt32)Convert.ToInt32(markerFreq);
                data[_SCC3_MARKER_IDX + 3] = (byte)((tm >> 24) & 0xFF);
                data[_SCC3_MARKER_IDX + 2] = (byte)((tm >> 16) & 0xFF);
                data[_SCC3_MARKER_IDX + 1] = (byte)((tm >> 8) & 0xFF);
                data[_SCC3_MARKER_IDX + 0] = (byte)((tm >> 0) & 0xFF);
            }
            else
            {
                data[_SCC3_MARKER_IDX] = (data[_SCC3_MARKER_IDX + 1] = (data[_SCC3_MARKER_IDX + 2] = (data[_SCC3_MARKER_IDX + 3] = 0x0)));
            }

            //PiB data
            if (!float.IsNaN(pibFreq))
            {
                UInt32 td = (UInt32)Convert.ToInt32(pibBw);
                data[_SCC3_PIB_BW_IDX + 3] = (byte)((td >> 24) & 0xFF);
                data[_SCC3_PIB_BW_IDX + 2] = (byte)((td >> 16) & 0xFF);
                data[_SCC3_PIB_BW_IDX + 1] = (byte)((td >> 8) & 0xFF);
                data[_SCC3_PIB_BW_IDX + 0] = (byte)((td >> 0) & 0xFF);
                UInt32 te = (UInt32)Convert.ToInt32(pibFreq);
                data[_SCC3_PIB_FREQ_IDX + 3] = (byte)((te >> 24) & 0xFF);
                data[_SCC3_PIB_FREQ_IDX + 2] = (byte)((te >> 16) & 0xFF);
                data[_SCC3_PIB_FREQ_IDX + 1] = (byte)((te >> 8) & 0xFF);
                data[_SCC3_PIB_FREQ_IDX + 0] = (byte)((te >> 0) & 0xFF);
            }

            if (maskLen > 0)
            {
                // The mask fields hold its first X and its point count, not an end frequency.
                UInt32 te = (UInt32)Convert.ToInt32(_ref.BasePoints[0].X);
                data[_SCC3_MASK_START_IDX + 3] = (byte)((te >> 24) & 0xFF);
                data[_SCC3_MASK_START_IDX + 2] = (byte)((te >> 16) & 0xFF);
                data[_SCC3_MASK_START_IDX + 1] = (byte)((te >> 8) & 0xFF);
                data[_SCC3_MASK_START_IDX + 0] = (byte)((te >> 0) & 0xFF);
                UInt32 te2 = (UInt32)Convert.ToInt32(maskLen);
                data[_SCC3_MASK_LEN_IDX + 3] = (byte)((te2 >> 24) & 0xFF);
                data[_SCC3_MASK_LEN_IDX + 2] = (byte)((te2 >> 16) & 0xFF);
                data[_SCC3_MASK_LEN_IDX + 1] = (byte)((te2 >> 8) & 0xFF);
                data[_SCC3_MASK_LEN_IDX + 0] = (byte)((te2 >> 0) & 0xFF);
            }

            // len is stored as the trace length, so a reader knows where the hold and mask blocks
            // begin.
            UInt32 twd = (UInt32)Convert.ToInt32(len);
            data[_SCC3_TRACE_LEN_IDX + 3] = (byte)((twd >> 24) & 0xFF);
            data[_SCC3_TRACE_LEN_IDX + 2] = (byte)((twd >> 16) & 0xFF);
            data[_SCC3_TRACE_LEN_IDX + 1] = (byte)((twd >> 8) & 0xFF);
            data[_SCC3_TRACE_LEN_IDX + 0] = (byte)((twd >> 0) & 0xFF);

            //Various settings
            data[_SCC3_STEP_IDX + 1] = (byte)((stp >> 8));
            // Step is 16 bits at 48 and 49. Example: stp 1000 gives byte 48 0xE8 and byte 49 0x03.
            data[_SCC3_STEP_IDX + 0] = (byte)((stp) & 0xFF);

            Byte detm = (Byte)this.Det;
            // The LNA bit goes to bit 6 of byte 49 and the low two bits of the detector's enum
            // value to bits 4 and 5. They stay apart from the step only while stp is below 4096.
            // Example: stp 1000, LNA 1, detector value 2 give 0x03 | 0x40 | 0x20 = 0x63.
            data[_SCC3_STEP_IDX + 1] = (byte)(data[_SCC3_STEP_IDX + 1] | (((byte)(1 & _lna)) << 6) | (((byte)(3 & detm)) << 4));
            // RBW code in bits 0 to 2 of byte 50: RBW_100 is 3, RBW_30 is 2, RBW_10 is 1, any
            // other value 4.
            int rbw = 4;
            if (this.RBW == RBW.RBW_100)
            {
                rbw = 3;
            }
            else if (this.RBW == RBW.RBW_30)
            {
                rbw = 2;
            }
            else if (this.RBW == RBW.RBW_10)
            {
                rbw = 1;
            }
            // VBW code in bits 3 to 5: VBW_1 is 0, VBW_3 is 1, VBW_10 is 2, VBW_30 is 3, anything
            // else 4.
            int vbw = 4;
            if (this.VBW == VBW.VBW_1)
            {
                vbw = 0;
            }
            else if (this.VBW == VBW.VBW_3)
            {
                vbw = 1;
            }
            else if (this.VBW == VBW.VBW_10)
            {
                vbw = 2;
            }
            else if (this.VBW == VBW.VBW_30)
            {
                vbw = 3;
            }

            // Attenuation is split over two bytes: its bits 0 and 1 go to bits 6 and 7 of byte 50,
            // its bits 2 to 4 to bits 0 to 2 of byte 51. Example: attenuation 6 (binary 110) puts
            // 10 at the top of byte 50 and 1 in byte 51.
            int attn = this.Attenuation;
            data[_SCC3_CFG_IDX + 0] = (byte)((((vbw) & 7) << 3) | ((rbw) & 7));
            data[_SCC3_CFG_IDX + 0] = (byte)((((attn) & 3) << 6) | (data[_SCC3_CFG_IDX + 0]));

            // Gain is raised by 12 and kept in five bits, so -12..19 map to 0..31. Gain 0 with
            // attenuation 6 gives byte 51 = (12 << 3) | 1 = 0x61.
            int gain = Gain + 12;
            data[_SCC3_CFG_IDX + 1] = (byte)((((gain) & 31) << 3) | (((attn) >> 2) & 7));


            int tgt = 0;

            // MaskMode
            if ((_ref != null) && (_ref.IsRelative))
            {
                tgt = 1;
            }
            else
            {
                tgt = 0;
            }

            // Byte 53 bit 0 is 1 for a relative mask and 0 for an absolute or missing one; byte 52
            // stays zero.
            data[_SCC3_CFG2_IDX + 1] = (byte)(tgt & 0x1);
            DateTime d = DateTime.Now;

            // The first timestamp block holds d, the export time, and the second d2, the sweep
            // start.
            data[_SCC3_EXPORT_TIME_IDX + 0] = (byte)(d.Year - 2000);
            data[_SCC3_EXPORT_TIME_IDX + 1] = (byte)(d.Month);
            data[_SCC3_EXPORT_TIME_IDX + 2] = (byte)(d.Day);
            data[_SCC3_EXPORT_TIME_IDX + 3] = (byte)(d.Hour);
            data[_SCC3_EXPORT_TIME_IDX + 4] = (byte)(d.Minute);
            data[_SCC3_EXPORT_TIME_IDX + 5] = (byte)(d.Second);

            // The sweep start comes from a static shared by all analyzers, not from this import's
            // _sccTime.
            DateTime d2 = GarverenSpectrumAnalyzer._sweepStart;
            data[_SCC3_SWEEP_TIME_IDX + 0] = (byte)(d2.Year - 2000);
            data[_SCC3_SWEEP_TIME_IDX + 1] = (byte)(d2.Month);
            data[_SCC3_SWEEP_TIME_IDX + 2] = (byte)(d2.Day);
            data[_SCC3_SWEEP_TIME_IDX + 3] = (byte)(d2.Hour);
            data[_SCC3_SWEEP_TIME_IDX + 4] = (byte)(d2.Minute);
            data[_SCC3_SWEEP_TIME_IDX + 5] = (byte)(d2.Second);

            // Each four-byte group of bytes 0 to 123 is reversed before checksumming, so the CRC
            // reads the little-endian fields as 32-bit words, most significant byte first. The
            // loop also prints every byte in hex to the console.
            byte[] reversed = new byte[124];
            for (int i = 0; i < 124; i += 4)
            {
                for (int j = 3; j >= 0; j--)
                {
                    Console.WriteLine("0x" + (Convert.ToString(data[i + j], 16).PadLeft(2, '0')) + ", ");

                    reversed[i + (3 - j)] = data[i + j];
                }
            }

            // Builds the MSB-first CRC-32 lookup table for polynomial 0x04C11DB7, anew on every
            // call.
            uint[] Crc32Table = new uint[256];
            for (int i = 0; i < 256; i++)
            {
                UInt32 crc = (UInt32)(i << 24);
                for (byte j = 0; j < 8; j++)
                {
                    if ((crc & 0x80000000) != 0)
                    {
                        crc <<= 1;
                        crc ^= 0x04c11db7;   // Polynomial used in STM32
                    }
                    else
                        crc <<= 1;
                }
                Crc32Table[i] = crc;
            }

            // Starts from all ones and does one table lookup per byte; the XOR with zero leaves
            // the value unchanged, so no final inversion is applied.
            UInt32 checksum = 0xFFFFFFFF;
            foreach (byte data_byte in reversed)
            {
                checksum ^= ((UInt32)data_byte) << 24;

                byte index = (byte)(checksum >> 24);
                checksum <<= 8;
                checksum ^= Crc32Table[index];
            }



            checksum ^= 0x00000000;
            // Checksum at 124 to 127, little-endian. It covers only the header: the trace and mask
            // bytes written below are outside it, and a header byte changed after this point would
            // no longer match.
            data[_SCC3_CRC_IDX + 3] = (byte)((checksum >> 24) & 0xFF);
            data[_SCC3_CRC_IDX + 2] = (byte)((checksum >> 16) & 0xFF);
            data[_SCC3_CRC_IDX + 1] = (byte)((checksum >> 8) & 0xFF);
            data[_SCC3_CRC_IDX + 0] = (byte)((checksum >> 0) & 0xFF);


            // MaxHold writes only the hold trace, as -(Y - offset): Y -90 with offset 0 gives 90.
            // It reads len entries, so the hold array needs at least len points.
            if ((_traceType == SCCImportTrace.MaxHold) && (_maxHoldPoints.Length > 0))
            {
                for (int i = 0; i < len; i++)
                {
                    int level = -1 * (_maxHoldPoints[i].Y - _offset);
                    data[i + 128] = (byte)((sbyte)(level));
                }
            }
            else if ((_traceType == SCCImportTrace.MinMaxHold) && (_maxHoldPoints.Length > 0) &&
                (_minHoldPoints.Length > 0))
            {
                // MinMaxHold writes three blocks of len bytes: the main trace with attenuation and
                // gain applied at 128, max hold at 128 + len, min hold at 128 + 2 * len.
                for (int i = 0; i < len; i++)
                {
                    int level = -1 * (_points[i].Y - _offset-attn+Gain);
                    data[i + 128] = (byte)((sbyte)(level));
                }
                for (int i = 0; i < len; i++)
                {
                    int level = -1 * (_maxHoldPoints[i].Y - _offset);
                    data[i + len + 128] = (byte)((sbyte)(level));
                }
                for (int i = 0; i < len; i++)
                {
                    int level = -1 * (_minHoldPoints[i].Y - _offset);
                    data[i + len * 2 + 128] = (byte)((sbyte)(level));
                }

            }
            else if (_traceType == SCCImportTrace.Normal)
            {
                // Normal corrects by offset, attenuation and gain: Y -90, offset 10, attenuation 0
                // and gain 0 give -(-90 - 10) = 100. Results beyond a byte keep only their low 8
                // bits.
                for (int i = 0; i < len; i++)
                {
                    int level = -1 * (_points[i].Y - _offset - attn + Gain);
                    data[i + 128] = (byte)((sbyte)(level));
                }
            }



            // Mask levels are clamped by the rounded MinL and MaxL, then negated, so -60 is stored
            // as 60; they start after the hold blocks.
            if (maskLen > 0)
            {
                short minLevel = (short)MinL;
                short maxLevel = (short)MaxL;
                for (int i = 0; i < _ref.BasePoints.Length; i++)
                {
                    int maskLevel = _ref.BasePoints[i].Y;
                    if (maskLevel < minLevel) maskLevel = minLevel; else if (maskLevel > maxLevel) maskLevel = maxLevel;

                    
                    maskLevel = -1 * maskLevel;
                    data[i + 128 + len + maxminHoldLen] = (byte)maskLevel;

                }
            }

            return data;
        }



        /// <summary>
        /// Shares the Sub3 header, trace type codes and checksum. A trailing off-grid point also
        /// shortens len, RBW gains codes for 1000 and 300, and byte 51 carries a fixed value. Trace
        /// levels subtract only the offset, and mask levels clamp to -120..-20. FreqStep must be
        /// non-zero.
        /// </summary>
        public byte[] exportToFileV2(float markerFreq, float pibFreq, float pibBw, int endfreq)
        {
            float s1 = _points[0].X;
            float s2 = _points[_points.Length - 1].X;
            short MIN_DB = -120;
            short MAX_DB = -20;
            // Always 0, so it shifts neither the trace nor the mask.
            int signed_min_level = 0;
            int s11 = (int)_points[0].X;
            int stp = (int)this.FreqStep;
            if (_points[1].X - _points[0].X < stp)
            {
                s11 = (int)(_points[1].X);
            }
            int s22 = (int)s2;
            // Here both s2 and s22 move to the second-to-last point, so len leaves the trailing
            // point out. Example: stp 1000 with last points 200000 and 200400 gives s22 200000.
            if (_points[_points.Length - 1].X - _points[_points.Length - 2].X < stp)
            {
                s2 = (int)(_points[_points.Length - 2].X);
                s22 = (int)(s2);
            }

            // As in Sub3, endfreq replaces only the stop-frequency field.
            if (endfreq != s22)
            {
                s2 = endfreq;
            }

            int len = ((s22 - s11) / stp) + 1;
            int maskLen = 0;
            if ((_ref != null) && (_ref.BasePoints.Length > 0))
                maskLen = _ref.BasePoints.Length;
            int maxminHoldLen = 0;
            if ((_traceType == SCCImportTrace.MinMaxHold) && (_maxHoldPoints != null) && (_minHoldPoints != null) &&
                (_minHoldPoints.Length > 0) && (_maxHoldPoints.Length > 0))
            {
                maxminHoldLen = _minHoldPoints.Length + _maxHoldPoints.Length;
            }
            byte[] data = new byte[128 + len + maskLen + maxminHoldLen];

            //Start & stop frequency
            data[_SCC3_HEADER_IDX] = 0xAA;
            data[_SCC3_HEADER_IDX + 1] = 0x55;
            data[_SCC3_HEADER_IDX + 2] = 0x00;
            data[_SCC3_HEADER_IDX + 3] = 0x00;
            UInt32 t1 = (UInt32)Convert.ToInt32(s1);
            data[_SCC3_START_FREQ_IDX + 3] = (byte)((t1 >> 24) & 0xFF);
            data[_SCC3_START_FREQ_IDX + 2] = (byte)((t1 >> 16) & 0xFF);
            data[_SCC3_START_FREQ_IDX + 1] = (byte)((t1 >> 8) & 0xFF);
            data[_SCC3_START_FREQ_IDX + 0] = (byte)((t1 >> 0) & 0xFF);
            UInt32 t2 = (UInt32)Convert.ToInt32(s2);
            data[_SCC3_STOP_FREQ_IDX + 3] = (byte)((t2 >> 24) & 0xFF);
            data[_SCC3_STOP_FREQ_IDX + 2] = (byte)((t2 >> 16) & 0xFF);
            data[_SCC3_STOP_FREQ_IDX + 1] = (byte)((t2 >> 8) & 0xFF);
            data[_SCC3_STOP_FREQ_IDX + 0] = (byte)((t2 >> 0) & 0xFF);

            //Traces
            if ((_traceType == SCCImportTrace.Normal) && (_monitor == null))
            {
                data[_SCC3_TRACE_TYPE_IDX + 0] = 0x1;
            }
            else if ((_traceType == SCCImportTrace.MaxHold) && (_monitor == null))
            {
                data[_SCC3_TRACE_TYPE_IDX + 0] = 0x2;

            }
            else if ((_traceType == SCCImportTrace.MinMaxHold) && (_monitor == null))
            {
                data[_SCC3_TRACE_TYPE_IDX + 0] = 0x3;

            }
            else if (_maxDrawCount > 1)
            {
                if (_maxDrawCount == 2)
                {
                    data[_SCC3_TRACE_TYPE_IDX + 0] = 0x5;

                }
                else if (_maxDrawCount == 4)
                {
                    data[_SCC3_TRACE_TYPE_IDX + 0] = 0x6;
                }
                else if (_maxDrawCount == 8)
                {
                    data[_SCC3_TRACE_TYPE_IDX + 0] = 0x7;
                }
                else if (_maxDrawCount == 16)
                {
                    data[_SCC3_TRACE_TYPE_IDX + 0] = 0x8;
                }
            }
            else
            {
                data[_SCC3_TRACE_TYPE_IDX + 0] = 0x0;//0b00000000
            }

            data[_SCC3_TRACE_TYPE_IDX + 1] = (data[_SCC3_TRACE_TYPE_IDX + 2] = (data[_SCC3_TRACE_TYPE_IDX + 3] = 0x0));

            //Ref offset
            data[_SCC3_REF_OFFSET_IDX + 1] = (byte)((_offset >> 8) & 0xFF);
            data[_SCC3_REF_OFFSET_IDX] = (byte)((_offset >> 0) & 0xFF);

            //Baseline levels
            data[_SCC3_BOT_LVL_IDX + 1] = (byte)((Convert.ToInt16(MinL) >> 8) & 0xFF);
            data[_SCC3_BOT_LVL_IDX] = (byte)((Convert.ToInt16(MinL) >> 0) & 0xFF);
            data[_SCC3_TOP_LVL_IDX + 1] = (byte)((Convert.ToInt16(MaxL) >> 8) & 0xFF);
            data[_SCC3_TOP_LVL_IDX + 0] = (byte)((Convert.ToInt16(MaxL) >> 0) & 0xFF);

            //Maximum holds & averages

            if (_traceType == SCCImportTrace.MaxHold)
            {
                Int16 drawCount = 0;
                if (_drawCount > Int16.MaxValue)
                    drawCount = Int16.MaxValue;
                else
                    drawCount = Convert.ToInt16(_drawCount);
                data[_SCC3_MANT_CNT_IDX + 1] = (byte)((drawCount >> 8) & 0xFF);
                data[_SCC3_MANT_CNT_IDX + 0] = (byte)((drawCount >> 0) & 0xFF); 
            }
            else if (_drawCount > 1)
            {
                data[_SCC3_MANT_CNT_IDX + 1] = (byte)((_drawCount >> 8) & 0xFF);
                data[_SCC3_MANT_CNT_IDX + 0] = (byte)((_drawCount >> 0) & 0xFF);
            }

            if (!float.IsNaN(markerFreq))
            {
                UInt32 tm = (UInt32)Convert.ToInt32(markerFreq);
                data[_SCC3_MARKER_IDX + 3] = (byte)((tm >> 24) & 0xFF);
                data[_SCC3_MARKER_IDX + 2] = (byte)((tm >> 16) & 0xFF);
                data[_SCC3_MARKER_IDX + 1] = (byte)((tm >> 8) & 0xFF);
                data[_SCC3_MARKER_IDX + 0] = (byte)((tm >> 0) & 0xFF);
            }
            else
            {
                data[_SCC3_MARKER_IDX] = (data[_SCC3_MARKER_IDX + 1] = (data[_SCC3_MARKER_IDX + 2] = (data[_SCC3_MARKER_IDX + 3] = 0x0)));
            }

            //PiB data
            if (!float.IsNaN(pibFreq))
            {
                UInt32 td = (UInt32)Convert.ToInt32(pibBw);
                data[_SCC3_PIB_BW_IDX + 3] = (byte)((td >> 24) & 0xFF);
                data[_SCC3_PIB_BW_IDX + 2] = (byte)((td >> 16) & 0xFF);
                data[_SCC3_PIB_BW_IDX + 1] = (byte)((td >> 8) & 0xFF);
                data[_SCC3_PIB_BW_IDX + 0] = (byte)((td >> 0) & 0xFF);
                UInt32 te = (UInt32)Convert.ToInt32(pibFreq);
                data[_SCC3_PIB_FREQ_IDX + 3] = (byte)((te >> 24) & 0xFF);
                data[_SCC3_PIB_FREQ_IDX + 2] = (byte)((te >> 16) & 0xFF);
                data[_SCC3_PIB_FREQ_IDX + 1] = (byte)((te >> 8) & 0xFF);
                data[_SCC3_PIB_FREQ_IDX + 0] = (byte)((te >> 0) & 0xFF);
            }

            if (maskLen > 0)
            {
                UInt32 te = (UInt32)Convert.ToInt32(_ref.BasePoints[0].X);
                data[_SCC3_MASK_START_IDX + 3] = (byte)((te >> 24) & 0xFF);
                data[_SCC3_MASK_START_IDX + 2] = (byte)((te >> 16) & 0xFF);
                data[_SCC3_MASK_START_IDX + 1] = (byte)((te >> 8) & 0xFF);
                data[_SCC3_MASK_START_IDX + 0] = (byte)((te >> 0) & 0xFF);
                UInt32 te2 = (UInt32)Convert.ToInt32(maskLen);
                data[_SCC3_MASK_LEN_IDX + 3] = (byte)((te2 >> 24) & 0xFF);
                data[_SCC3_MASK_LEN_IDX + 2] = (byte)((te2 >> 16) & 0xFF);
                data[_SCC3_MASK_LEN_IDX + 1] = (byte)((te2 >> 8) & 0xFF);
                data[_SCC3_MASK_LEN_IDX + 0] = (byte)((te2 >> 0) & 0xFF);
            }

            UInt32 twd = (UInt32)Convert.ToInt32(len);
            data[_SCC3_TRACE_LEN_IDX + 3] = (byte)((twd >> 24) & 0xFF);
            data[_SCC3_TRACE_LEN_IDX + 2] = (byte)((twd >> 16) & 0xFF);
            data[_SCC3_TRACE_LEN_IDX + 1] = (byte)((twd >> 8) & 0xFF);
            data[_SCC3_TRACE_LEN_IDX + 0] = (byte)((twd >> 0) & 0xFF);

            //Various settings
            data[_SCC3_STEP_IDX + 1] = (byte)((stp >> 8));
            data[_SCC3_STEP_IDX + 0] = (byte)((stp) & 0xFF);

            Byte detm = (Byte)this.Det;
            data[_SCC3_STEP_IDX + 1] = (byte)(data[_SCC3_STEP_IDX + 1] | (((byte)(1 & _lna)) << 6) | (((byte)(3 & detm)) << 4));
            // RBW codes: RBW_1000 and any unlisted value are 5, RBW_300 is 4, RBW_100 is 3, RBW_30
            // is 2, RBW_10 is 1.
            int rbw = 5;
            if (this.RBW == RBW.RBW_1000)
            {
                rbw = 5;
            }
            else if (this.RBW == RBW.RBW_300)
            {
                rbw = 4;
            }
            else if (this.RBW == RBW.RBW_100)
            {
                rbw = 3;
            }
            else if (this.RBW == RBW.RBW_30)
            {
                rbw = 2;
            }
            else if (this.RBW == RBW.RBW_10)
            {
                rbw = 1;
            }
            int vbw = 4;
            if (this.VBW == VBW.VBW_1)
            {
                vbw = 0;
            }
            else if (this.VBW == VBW.VBW_3)
            {
                vbw = 1;
            }
            else if (this.VBW == VBW.VBW_10)
            {
                vbw = 2;
            }
            else if (this.VBW == VBW.VBW_30)
            {
                vbw = 3;
            }
            data[_SCC3_CFG_IDX + 0] = (byte)((((vbw) & 7) << 3) | ((rbw) & 7));

            // Byte 51 is always 12 << 3 = 0x60, and byte 50 carries no attenuation bits, whatever
            // Attenuation holds.
            int attn = 12;
            data[_SCC3_CFG_IDX + 1] = (byte)((((attn) & 31) << 3));


            int tgt = 0;

            // MaskMode
            if ((_ref != null) && (_ref.IsRelative))
            {
                tgt = 1;
            }
            else
            {
                tgt = 0;
            }

            data[_SCC3_CFG2_IDX + 1] = (byte)(tgt & 0x1);
            DateTime d = DateTime.Now;

            data[_SCC3_EXPORT_TIME_IDX + 0] = (byte)(d.Year - 2000);
            data[_SCC3_EXPORT_TIME_IDX + 1] = (byte)(d.Month);
            data[_SCC3_EXPORT_TIME_IDX + 2] = (byte)(d.Day);
            data[_SCC3_EXPORT_TIME_IDX + 3] = (byte)(d.Hour);
            data[_SCC3_EXPORT_TIME_IDX + 4] = (byte)(d.Minute);
            data[_SCC3_EXPORT_TIME_IDX + 5] = (byte)(d.Second);

            DateTime d2 = GarverenSpectrumAnalyzer._sweepStart;
            data[_SCC3_SWEEP_TIME_IDX + 0] = (byte)(d2.Year - 2000);
            data[_SCC3_SWEEP_TIME_IDX + 1] = (byte)(d2.Month);
            data[_SCC3_SWEEP_TIME_IDX + 2] = (byte)(d2.Day);
            data[_SCC3_SWEEP_TIME_IDX + 3] = (byte)(d2.Hour);
            data[_SCC3_SWEEP_TIME_IDX + 4] = (byte)(d2.Minute);
            data[_SCC3_SWEEP_TIME_IDX + 5] = (byte)(d2.Second);

            // Same word reversal, console output and CRC-32 as in Sub3, over the same 124 header
            // bytes.
            byte[] reversed = new byte[124];
            for (int i = 0; i < 124; i += 4)
            {
                for (int j = 3; j >= 0; j--)
                {
                    Console.WriteLine("0x" + (Convert.ToString(data[i + j], 16).PadLeft(2, '0')) + ", ");

                    reversed[i + (3 - j)] = data[i + j];
                }
            }

            uint[] Crc32Table = new uint[256];
            for (int i = 0; i < 256; i++)
            {
                UInt32 crc = (UInt32)(i << 24);
                for (byte j = 0; j < 8; j++)
                {
                    if ((crc & 0x80000000) != 0)
                    {
                        crc <<= 1;
                        crc ^= 0x04c11db7;   // Polynomial used in STM32
                    }
                    else
                        crc <<= 1;
                }
                Crc32Table[i] = crc;
            }

            UInt32 checksum = 0xFFFFFFFF;
            foreach (byte data_byte in reversed)
            {
                checksum ^= ((UInt32)data_byte) << 24;

                byte index = (byte)(checksum >> 24);
                checksum <<= 8;
                checksum ^= Crc32Table[index];
            }



            checksum ^= 0x00000000;
            data[_SCC3_CRC_IDX + 3] = (byte)((checksum >> 24) & 0xFF);
            data[_SCC3_CRC_IDX + 2] = (byte)((checksum >> 16) & 0xFF);
            data[_SCC3_CRC_IDX + 1] = (byte)((checksum >> 8) & 0xFF);
            data[_SCC3_CRC_IDX + 0] = (byte)((checksum >> 0) & 0xFF);



            // Levels are -(Y - offset), with no attenuation or gain term.
            if ((_traceType == SCCImportTrace.Normal))
            {
                
                    for (int i = 0; i < len; i++)
                    {
                        int level = -1 * (_points[i].Y - _offset);
                    data[i + 128+signed_min_level] = (byte)((sbyte)(level));
                    }
                
            }
           else  if ((_traceType == SCCImportTrace.MaxHold) && (MaxHoldPoints.Length > 0))
            {

                    // MaxHoldPoints returns the _maxHoldPoints field, so this reads the same array
                    // as Sub3.
                    for (int i = 0; i < len; i++)
                    {
                        int level = -1 * (MaxHoldPoints[i].Y - _offset);
                    data[i + 128+ signed_min_level] = (byte)((sbyte)(level));
                    }

            }
            else if ((_traceType == SCCImportTrace.MinMaxHold) && (MinHoldPoints.Length > 0) &&
                     (MaxHoldPoints.Length > 0))
            {
               
                    for (int i = 0; i < len; i++)
                    {
                        int level = -1 * (_points[i].Y - _offset);
                    data[i + 128+signed_min_level] = (byte)((sbyte)(level));
                    }

                {
                    // Max hold starts at 128 + len and min hold at 128 + 2 * len.
                    int len2 = len + 128+ signed_min_level;
                    int len3 = len * 2 + 128+ signed_min_level;
                    for (int i = 0; i < len; i++)
                    {
                        int level = -1 * (_maxHoldPoints[i].Y - _offset);
                    data[i + len2] = (byte)((sbyte)(level));
                    }

                    for (int i = 0; i < len; i++)
                    {
                        int level = -1 * (_minHoldPoints[i].Y - _offset);
                    data[i + len3] = (byte)((sbyte)(level));
                    }
                }
            }



            // Example: -130 clamps to -120 and is stored as 120; -10 clamps to -20 and is stored
            // as 20.
            if (maskLen > 0)
            {
                for (int i = 0; i < _ref.BasePoints.Length; i++)
                {
                    int maskLevel = _ref.BasePoints[i].Y;
                    if (maskLevel < MIN_DB) maskLevel = MIN_DB; else if (maskLevel > MAX_DB) maskLevel = MAX_DB;
                    maskLevel = -1 * maskLevel;
                    data[i + 128 + len+ signed_min_level + maxminHoldLen] = (byte)maskLevel;

                }
            }

            return data;
        }
        #endregion SCC Write File

        #region Public Access Vars

        /// <summary>
        /// Set only by the constructors; it decides which trace arrays each writer reads.
        /// </summary>
        public SCCImportTrace TraceType
        {
            get { return _traceType; }
        }

        public Point[] MaxHoldPoints
        {
            get { return _maxHoldPoints; }
        }

        public Point[] MinHoldPoints
        {
            get { return _minHoldPoints; }
        }

        public Point[] Points
        {
            get { return _points; }
        }

        public Point[] MaskPoints
        {
            get { return _maskPoints; }
        }

        public DateTime DateModified
        {
            get { return _dateModified; }
        }

        /// <summary>
        /// Falls back to DateModified while _sccTime is DateTime.MinValue.
        /// </summary>
        public DateTime SccTime
        {
            get
            {
                if (!_sccTime.Equals(DateTime.MinValue))
                    return _sccTime;
                return _dateModified;
            }
        }

        public string FullSccPath
        {
            get { return _fullPath; }
        }

        public int DrawNumber
        {
            get { return _drawCount; }
        }

        public int MaxDrawNumber
        {
            get { return _maxDrawCount; }
        }

        public string FileName
        {
            get { return _fileName; }
        }

        /// <summary>
        /// -1 unless the first constructor supplied a marker.
        /// </summary>
        public float MarkerFrequency
        {
            get { return _markerFreq; }
        }

        /// <summary>
        /// Needs both latitude and longitude; altitude is not checked.
        /// </summary>
        public bool IsGeotagged
        {
            get
            {
                return !double.IsNaN(_lat) && !double.IsNaN(_lng);
            }
        }

        public double Latitude
        {
            get { return _lat; }
            set { _lat = value; }
        }

        public double Longitude
        {
            get { return _lng; }
            set { _lng = value; }
        }

        public double Altitude
        {
            get { return _alt; }
            set { _alt = value; }
        }

        public bool DontUpdateGeotag
        {
            get { return _dontUpdateGeotag; }
            set { _dontUpdateGeotag = value; }
        }

        /// <summary>
        /// Written into every header layout and subtracted from each Sub3 and V2 trace level.
        /// </summary>
        public int Offset
        {
            get
            {
                return _offset;
            }
        }

        public float PiBFreq
        {
            get { return _pibFreq; }
        }

        public float PiBBw
        {
            get { return _pibBw; }
        }

        /// <summary>
        /// Changing it switches the writer exportToFile uses; the step RefLine got at construction
        /// stays the same.
        /// </summary>
        public SpectrumFamily Family
        {
            get { return _family; }
            set { _family = value; }
        }

        /// <summary>
        /// Setting it changes the Sub3 and V2 exports, which divide by its int value; RefLine is
        /// not rebuilt.
        /// </summary>
        public float FreqStep
        {
            get { return _freqStep; }
            set { _freqStep = value; }
        }

        /// <summary>
        /// Only bit 0 reaches the Sub3 and V2 headers.
        /// </summary>
        public int Lna
        {
            get { return _lna; }
            set { _lna = value; }
        }

        /// <summary>
        /// Written only by the Sub3 writer, split over bytes 50 and 51, and subtracted from its
        /// Normal and main MinMaxHold levels.
        /// </summary>
        public int Attenuation
        {
            get { return _attenuation; }
            set { _attenuation = value; }
        }

        /// <summary>
        /// Used by the Sub3 writer for the five-bit header field as Gain + 12 and in its Normal and
        /// main MinMaxHold levels.
        /// </summary>
        public int Gain
        {
            get { return _gain; }
            set { _gain = value; }
        }

        /// <summary>
        /// Mapped to a 3-bit code by the Sub3 and V2 writers; the default and Eband layouts do not
        /// store it.
        /// </summary>
        public RBW RBW
        {
            get { return _rbw; }
            set { _rbw = value; }
        }

        public VBW VBW
        {
            get { return _vbw; }
            set { _vbw = value; }
        }

        /// <summary>
        /// Only the low two bits of its numeric value reach the Sub3 and V2 headers.
        /// </summary>
        public Detector Det
        {
            get { return _det; }
            set { _det = value; }
        }

        /// <summary>
        /// Rounded to Int16 in every header layout and used as a Sub3 mask clamp bound; a value
        /// outside Int16 makes the export throw.
        /// </summary>
        public float MinL
        {
            get { return _minl; }
            set { _minl = value; }
        }

        public float MaxL
        {
            get { return _maxl; }
            set { _maxl = value; }
        }
        #endregion
    }
}
