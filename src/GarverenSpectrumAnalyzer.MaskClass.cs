/*
 * Models a mask reference line for the spectrum analyzer: frequency/level base points that are
 * either relative to a chosen center and level or absolute. compile turns them, for a given device
 * and sweep step, into CompiledPoints with one level per sweep frequency, and DisplayPoints with
 * the shifted base points. isPassing and getMaskViolations compare a sweep against CompiledPoints
 * index by index, so compile must run first with the sweep's own step. LoadRefLine builds a line
 * from a tab-separated text file or a correction file, and saveReferenceLine writes the text form
 * that LoadRefLine reads back.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using System.IO;

namespace SpectrumAnalyzerControl
{
    public class SCRefLine
    {
        /// <summary>
        /// The text format is "MaskRelative=True" or "False" on one line, then a "MaskPoints" line,
        /// then one "X&lt;TAB&gt;Y" line per base point.
        /// </summary>
        private static string TAG_RELATIVE = "MaskRelative";
        private static string TAG_POINTS = "MaskPoints";

        //Mask reference line stuff
        private Point[] _basePoints;
        private bool _relative = true;
        private bool _embedded;
        private bool _overrideEmbedded;
        private string _name = "Mask#1";
        private string _fullPath = "";
        private int _step = 500;
        private string _family = SpectrumFamily.V1.ToString();
        private SC_Device _device = SC_Device.SC_24_40;

        /// <summary>
        /// Null until compile succeeds, and isPassing and getMaskViolations index it directly. A
        /// failed relative compile returns null and leaves the previous arrays in place.
        /// </summary>
        private Point[] _compiledPoints;
        private Point[] _displayPoints;
        private bool _visible;
        /// <summary>
        /// Highest base level found by LoadRefLine, which never goes below -120 there.
        /// </summary>
        private int _baseMaxY;

        public SCRefLine(string name, bool relative, Point[] points, int maxY, string fullPath, int freqStep, SC_Device device)
        {
            this._basePoints = points;
            this._name = name;
            this._relative = relative;
            this._baseMaxY = maxY;
            this._fullPath = fullPath;
            this._step = freqStep;
            this._device = device;
        }

        public bool Embedded
        {
            get { return _embedded; }
            set { _embedded = value; }
        }

        public bool Visible
        {
            get { return _visible; }
            set { _visible = value; }
        }


        public Point[] CompiledPoints
        {
            get { return _compiledPoints; }
        }

        public Point[] DisplayPoints
        {
            get { return _displayPoints; }
        }

        public string Name
        {
            get { return _name; }
        }

        public string FullPath
        {
            get { return _fullPath; }
        }

        public bool IsRelative
        {
            get { return _relative; }
        }

        public int MaskCenter
        {
            get { return _maskCenter; }
        }

        public int MaskLevel
        {
            get { return _maskLevel; }
        }


        public int MaskMaxLevel
        {
            get { return _baseMaxY; }
        }

        /// <summary>
        /// MaskMinFreq and MaskMaxFreq take the first and last base points, so base points are
        /// expected in ascending X order.
        /// </summary>
        public int MaskMinFreq
        {
            get { return _basePoints[0].X; }
        }

        public int MaskMaxFreq
        {
            get { return _basePoints[_basePoints.Length - 1].X; }
        }

        /// <summary>
        /// Uses integer division, so for example -5000 and 5001 give 0.
        /// </summary>
        public int MaskCenterFreq
        {
            get { return (MaskMaxFreq + MaskMinFreq) / 2; }
        }

        /// <summary>
        /// Reflects the center and level passed to the most recent compile call.
        /// </summary>
        public Point LocationOnSpectrum
        {
            get { return new Point(_maskCenter, _maskLevel); }
        }

        public Point[] BasePoints
        {
            get { return _basePoints; }
        }

        public override string ToString()
        {
            return "SM Reference Line " + _name;
        }

        public void makeRelative()
        {
            if (!_relative)
            {
                //just do nothing, because absolute points are on screen
            }
            else
            {
                //do nothing 
            }
        }

        /// <summary>
        /// Linearly interpolates levels from startFreq up to but not including endFreq, stepping by
        /// Frstep truncated to int, and keeps only points inside [spanStart, spanEnd). For example,
        /// from 1000 to 3000 with levels -50 to -30 and step 1000, k is 0.01, which gives
        /// (1000,-50) and (2000,-40). The caller adds the final point itself.
        /// </summary>
        private void fillPoints(int startFreq, int endFreq, int startLevel, int endLevel, List<Point> points, float spanStart, float spanEnd, float Frstep)
        {
            int steps = (int)Frstep;

            if (startFreq > endFreq)
                return;
            
            //y = kx + n formula
            double k = (double)(endLevel - startLevel) / (double)(endFreq - startFreq);
            for (int f = startFreq; f < endFreq; f += steps)
            {
                int l = startLevel + (int)Math.Round(k * (f-startFreq),0); //(y1 - y0)/(x1 - x0) = k 
                if (f >= spanStart && f < spanEnd)
                    points.Add(new Point(f, l));
            }
        }

        private int _maskLevel;
        private int _maskCenter;
        
        /// <summary>
        /// Compiles Mask reference line 
        /// </summary>
        public Point[] compile(float start, float end, int maskCenter, int maskLevel, float step, SC_Device device)
        {
            // Center, level and device are stored before any checks, so they change even when
            // compile returns null.
            _maskCenter = maskCenter;
            _maskLevel = maskLevel;
            _device = device;

            // Builds the device label for the error message. The first three characters of the
            // enum name are dropped and underscores become dashes, so SC_24_40 becomes "24-40 GHz"
            // followed by the prefix.
            string deviceString = _device.ToString();
            deviceString = deviceString.Substring(3); //remove SC_
            if(deviceString.StartsWith("0_3"))
                deviceString = "0.3-3 GHz " + AppRes.DevicePrefix + " ";
            else
                deviceString = deviceString.Replace('_', '-') + " GHz " + AppRes.DevicePrefix + " ";

            List<Point> calc = new List<Point>();
            List<Point> displ = new List<Point>();
            bool symmetrical = false;

            // Index [0] holds the lowest and [1] the highest frequency the device allows. A
            // relative mask outside that range is rejected.
            int minFreqSetting = GarverenSpectrumAnalyzer.sCDevRanges[_device][0];
            int maxFreqSetting = GarverenSpectrumAnalyzer.sCDevRanges[_device][1];
            
            if (_relative)
            {
                // Compares pairs from the outside in. Each pair needs the same level and opposite
                // X, as in (-3000,-60),(-1000,-20),(1000,-20),(3000,-60). With an odd count the
                // middle point is not checked, and a single point leaves symmetrical false.
                int stop = (int)Math.Floor((double)_basePoints.Length / 2.0);
                for (int a = 0; a < stop; a++)
                    if (_basePoints[a].Y == _basePoints[_basePoints.Length-1-a].Y && _basePoints[a].X*-1 == _basePoints[_basePoints.Length-1-a].X)
                        symmetrical = true; //point on corresponding place must have same level and opposide frequency
                    else
                    {
                        symmetrical = false;
                        break;
                    }

                if (symmetrical)
                {
                     int helpMinFreq = 0, helpMaxFreq = 0;

                     //find floor value
                     if ((_device == SC_Device.SC_0_3_3) || (_device == SC_Device.SC_24_43_V2) || (_device == SC_Device.SC_24_40_V2) || (_device == SC_Device.SC_2_8_V2) || (_device == SC_Device.SC_6_20_V2))
                     {
                         // For these devices, the start is the first shifted point moved down to a
                         // whole number of steps from the center. For example, with center 10000,
                         // first X -2500 and step 1000, 7500 becomes 10000 - 3*1000 = 7000, and
                         // the end mirrors it at 13000.
                         helpMinFreq = _basePoints[0].X + maskCenter;

                         if (helpMinFreq % (int)step != 0)
                             helpMinFreq = maskCenter - ((int)((maskCenter - helpMinFreq) / step) + 1) * (int)step;
                         helpMaxFreq = maskCenter + (maskCenter - helpMinFreq);
                     }
                     else
                     {
                         // Floors to a multiple of 1000, then steps outward until the distance to
                         // the center is a multiple of step and the start is a multiple of 1000,
                         // or until it falls below the device minimum. For example, center 10000
                         // with first X -2500 gives 7000 at once.
                         helpMinFreq = (int)(Math.Floor((double)((_basePoints[0].X + maskCenter) / 1000F)) * 1000);
                         while ((maskCenter - helpMinFreq) % (int)step != 0 || helpMinFreq % 1000 != 0)
                         {
                             int helper = (int)((maskCenter - helpMinFreq) / step) + 1;
                             helpMinFreq = maskCenter - helper * (int)step;
                             if (helpMinFreq < minFreqSetting)
                                 break;
                         }

                         //find ceiling value

                         helpMaxFreq = (int)(Math.Ceiling((double)((maskCenter + (maskCenter - helpMinFreq)) / 1000F)) * 1000);
                     }

                     if (helpMinFreq < minFreqSetting || helpMaxFreq > maxFreqSetting)
                     {
                         MessageBox.Show("Selected relative mask does fit in the frequency range \r\nof " + deviceString + " device!\r\nPlease edit mask points or choose another device.", "SCC Setup Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                         return null;
                     }   

                     //first to maskCenter
                     for (int f = helpMinFreq; f <= maskCenter; f+= (int)step)
                         calc.Add(new Point(f, -999));

                     //calculate start level
                     calc[0] = new Point(calc[0].X, _basePoints[0].Y + maskLevel);

                     //enough just once, since from maskStart to maskCenter levels are only increasing
                     for (int pts = 1; pts < calc.Count; pts++)
                     {
                         // Base points falling in the interval (previous point, current point]
                         // raise the current point to their highest level. Otherwise an unset
                         // point is interpolated on the segment ending at the first base point
                         // beyond it, with integer truncation. For example, with base points
                         // (-3000,-60),(-1000,-20), center 10000 and level 0, the point at 8000
                         // gets -60 - (1000*(-40)/2000) = -40.
                         for (int j = 1; j < _basePoints.Length; j++)
                         {
                             //for multiple points between all mask reference points
                             if (_basePoints[j].X + maskCenter <= calc[pts].X && _basePoints[j].X + maskCenter > calc[pts - 1].X)
                             {
                                 if (_basePoints[j].Y + maskLevel > calc[pts].Y)
                                     calc[pts] = new Point(calc[pts].X, _basePoints[j].Y + maskLevel);
                                 continue;
                             }

                             if (_basePoints[j].X + maskCenter > calc[pts].X)
                             {
                                 //calculate level for current point
                                 if (calc[pts].Y == -999)
                                 {
                                     if (j == 0)
                                         continue;

                                     int Dy = (calc[pts].X - (_basePoints[j-1].X + maskCenter)) * 
                                                (_basePoints[j-1].Y + maskLevel - (_basePoints[j].Y + maskLevel)) / 
                                                ((_basePoints[j].X + maskCenter) - (_basePoints[j-1].X + maskCenter));
                                     calc[pts] = new Point(calc[pts].X, (_basePoints[j-1].Y + maskLevel) - Dy);
                                 }
                             }
                         }
                     }

                     //many ways to do this, this is not most elegant one, and surely is not optimal
                     int midPointCount = calc.Count - 1;

                     //last mask point to top
                     for (int f = maskCenter + (int)step; f <= helpMaxFreq; f += (int)step)
                         calc.Add(new Point(f, -999));

                     //now use central symmetry: Symmetry center is maskCenter
                     for (int pts = midPointCount + 1; pts < calc.Count; pts++)
                         calc[pts] = new Point(calc[pts].X, calc[midPointCount - (pts - midPointCount)].Y);

                     //final look of mask reference line is in points list

                     //display mask points
                     for (int a = 0; a < _basePoints.Length; a++)
                         displ.Add(new Point(_basePoints[a].X + maskCenter, _basePoints[a].Y + maskLevel));
                }
                else //do not use Symmetry
                {
                     // Floors the start and ceils the end to multiples of 1000. For example, with
                     // center 10000, first X -2500 and last X 3200, the range runs from 7000 to
                     // 14000.
                     int helpMinFreq = (int)(Math.Floor((double)((_basePoints[0].X + maskCenter) / 1000F)) * 1000);
                     int helpMaxFreq = (int)(Math.Ceiling((double)((_basePoints[_basePoints.Length - 1].X + maskCenter) / 1000F)) * 1000);

                     if (helpMinFreq < minFreqSetting || helpMaxFreq > maxFreqSetting)
                     {
                         MessageBox.Show("Selected relative mask does fit in the frequency range \r\nof " + deviceString + " device!\r\nPlease edit mask points or choose another device.", "SCC Setup Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                         return null;
                     }

                     //first to mask end
                     for (int f = helpMinFreq; f <= helpMaxFreq; f += (int)step)
                         calc.Add(new Point(f, -999));

                     //calculate start level
                     calc[0] = new Point(calc[0].X, _basePoints[0].Y + maskLevel);

                     //this will be most common way
                     for (int pts = 1; pts < calc.Count; pts++)
                     {
                        for (int j = 1; j < _basePoints.Length; j++)
                        {
                            //for multiple points between all mask reference points
                            if (_basePoints[j].X + maskCenter <= calc[pts].X && _basePoints[j].X + maskCenter > calc[pts - 1].X)
                            {
                                if (_basePoints[j].Y + maskLevel > calc[pts].Y)
                                    calc[pts] = new Point(calc[pts].X, _basePoints[j].Y + maskLevel);
                                continue;
                            }

                            if (_basePoints[j].X + maskCenter > calc[pts].X)
                            {
                                //calculate level for current point
                                if (calc[pts].Y == -999)
                                {
                                    int Dy = (calc[pts].X - (_basePoints[j-1].X + maskCenter)) *
                                               (_basePoints[j-1].Y + maskLevel - (_basePoints[j].Y + maskLevel)) /
                                               ((_basePoints[j].X + maskCenter) - (_basePoints[j-1].X + maskCenter));

                                    calc[pts] = new Point(calc[pts].X, (_basePoints[j-1].Y + maskLevel) - Dy);
                                }
                            }
                        }
                    }

                    // points past the last mask point, up to the whole-MHz end, keep its level
                    for (int pts = 1; pts < calc.Count; pts++)
                        if (calc[pts].Y == -999)
                            calc[pts] = new Point(calc[pts].X, calc[pts - 1].Y);

                    // For example, 7000 to 14000 with step 1500 ends at 13000. That point is moved
                    // to 14000 and takes the level of the point at 11500.
                    if (calc[calc.Count - 1].X != helpMaxFreq) // for the case, when last two points are in the same spectrum sweep point
                        calc[calc.Count - 1] = new Point(helpMaxFreq, calc[calc.Count - 2].Y);
           
                   //display mask points
                   for (int a = 0; a < _basePoints.Length; a++)
                       displ.Add(new Point(_basePoints[a].X + maskCenter, _basePoints[a].Y + maskLevel));
                }
            }
            else //Absolute
            {
                // An absolute mask is shifted so the middle of its span lands on maskCenter. For
                // example, base points from 1000 to 3000 with center 5000 give deltaX 3000.
                int center = (_basePoints[_basePoints.Length-1].X + _basePoints[0].X) /2;
                int deltaX = maskCenter - center;
                int deltaY = maskLevel;
                 foreach (Point p in _basePoints)
                 {
                     //this is the case if on span end levels points are not red
                     if (p.X + deltaX >= start && p.X + deltaX <= end)
                     {
                         // _relative is false in this branch, so the level is never shifted and
                         // maskLevel has no effect on absolute masks.
                         Point newPoint = new Point(p.X + deltaX, p.Y + (!_relative ? 0 : deltaY));
                         if (newPoint.Y == -999)
                             GarverenSpectrumAnalyzer.log("point.Y default value : " + newPoint.Y, false);
                         displ.Add(newPoint);
                     }
                 }
                 // one compiled point a sweep step between each pair of shifted points, the last included
                 for (int a = 1; a < _basePoints.Length; a++)
                     fillPoints(_basePoints[a - 1].X + deltaX, _basePoints[a].X + deltaX, _basePoints[a - 1].Y, _basePoints[a].Y, calc, start, end, step);
                 // fillPoints leaves out each segment's end, so the last base point is added here
                 // with its own level, clipped to [start, end] inclusive.
                 Point last = new Point(_basePoints[_basePoints.Length - 1].X + deltaX, _basePoints[_basePoints.Length - 1].Y);
                 if (last.X >= start && last.X <= end)
                     calc.Add(last);
            }

            _compiledPoints = calc.ToArray();
            _displayPoints = displ.ToArray();
            return _compiledPoints;
        }

        private int _maskSpectrumDelta;
        public bool OverrideEmbedded
        {
            get { return _overrideEmbedded; }
            set { _overrideEmbedded = value; }
        }

        public int MaskSpectrumDelta
        {
            get { return _maskSpectrumDelta; }
        }

        /// <summary>
        /// Perform checking if this sweep passes max hold trace mask constrains
        /// </summary>
        /// <param name="sweep">Current max hold trace (only traces mask max hold trace is allowed)</param>
        /// <param name="freqStep">frequency step of this sweep</param>
        /// <returns>If true this max hold trace has not overlined this mask reference line</returns>
        public bool isPassing(Point[] sweep, int freqStep)
        {
            int Ndelta = 0, start = 0;

            if (_compiledPoints[0].X != sweep[0].X)
                Ndelta = (_compiledPoints[0].X - sweep[0].X) / freqStep;

            int len = _compiledPoints.Length;
	        if (Ndelta + len > sweep.Length && Ndelta >= 0)
		        len = sweep.Length - Ndelta;
	        else if (Ndelta < 0)
                len = Math.Min(_compiledPoints.Length, sweep.Length - Ndelta);
            
            if (sweep.Length <= Ndelta + len)
            {
                len = sweep.Length - Ndelta;
                start = len - sweep.Length;
            }

            try
            {
                // Mask level minus sweep level at the mask's middle index. It keeps its previous
                // value when that index is out of range.
                _maskSpectrumDelta = _compiledPoints[(int)Math.Floor((double)_compiledPoints.Length/2)].Y - sweep[Math.Abs((int)Math.Floor((double)_compiledPoints.Length / 2) + Ndelta)].Y;
            }
            catch(IndexOutOfRangeException){} //unused, just to show, that exception happens in very special case, when calculating MaskSpectrumDelta

            for (int elem = start; elem < len; elem++ )
            {
                if (Ndelta + elem >= 0 && elem >= 0)
                {
                    try
                    {
                        if (sweep[Ndelta + elem].Y > _compiledPoints[elem].Y)
                            return false;
                    }
                    catch (IndexOutOfRangeException e)
                    {
                        // An out-of-range index is logged and that point is skipped, so it cannot
                        // fail the check.
                        GarverenSpectrumAnalyzer.log("IndexOutOfRange: " + e.ToString(), false);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Uses the same alignment as isPassing, with start set to -Ndelta when the mask begins
        /// before the sweep. It returns one row per sweep point above the mask. For example, a mask
        /// level of -40 and a sweep level of -35 give Delta 5 at the mask frequency.
        /// </summary>
        public System.Data.DataTable getMaskViolations(Point[] sweep, float frstep)
        {
            System.Data.DataTable points = new System.Data.DataTable();

            points.Columns.Add("Freq", typeof(float));
            points.Columns.Add("Delta", typeof(int));

            int Ndelta = 0;
            int start = 0;
            int freqStep = (int)frstep;

            if(_compiledPoints[0].X != sweep[0].X)
                Ndelta = (_compiledPoints[0].X - sweep[0].X)/freqStep;

            //end is just end, it does not depend anything        
            int len = _compiledPoints.Length;
	        if (Ndelta + len > sweep.Length && Ndelta >= 0)
		        len = sweep.Length - Ndelta;
	        else if (Ndelta < 0)
            {
                len = Math.Min(_compiledPoints.Length, sweep.Length - Ndelta);
                start = Math.Abs(Ndelta);
            }

            for (int elem = start; elem < len; elem++)
            {
                if (sweep[Ndelta + elem].Y > _compiledPoints[elem].Y)
                    points.Rows.Add(new object[] { (float)_compiledPoints[elem].X, sweep[Ndelta + elem].Y - _compiledPoints[elem].Y });
            }
            return points;
        }

        /// <summary>
        /// Saves separately SC reference lines as text file 
        /// </summary>
        public void saveReferenceLine(string file = null)
        {
            string filePath = file;
            if (file == null)
            {
                SaveFileDialog fileDialog = new SaveFileDialog();
                fileDialog.FileName = _name;
                fileDialog.InitialDirectory = SAMainWnd.REF_LINES_DIR;
                fileDialog.Filter = "Text Files (*.txt)|*.txt";
                fileDialog.FilterIndex = 0;
                if (fileDialog.ShowDialog() != DialogResult.OK)
                    return;
                filePath = fileDialog.FileName;
            }


            StringBuilder buffy = new StringBuilder();
            buffy.Append(TAG_RELATIVE +"="+ _relative.ToString() + "\r\n");
            buffy.Append(TAG_POINTS + "\r\n");
            foreach (Point ptn in _basePoints)
            {
                buffy.Append(ptn.X + "\t" + ptn.Y + "\r\n");
            }

            try
            {
                File.WriteAllText(filePath, buffy.ToString());
            }
            catch (Exception e) { MessageBox.Show("Failed to save reference line. Error : " + e.Message.ToString(), 
                "Reference Line Export Error", MessageBoxButtons.OK, MessageBoxIcon.Error); }
        }

        /// <summary>
        /// Loads values from txt or scc reference line 
        /// </summary>
        /// <param name="SA">Spectrum analyzer the reference line is loaded for</param>
        /// <param name="file">Full file path</param>
        /// <returns>loaded reference line object</returns>
        public static SCRefLine LoadRefLine(GarverenSpectrumAnalyzer SA, string file = null)
        {
            SCRefLine refLine = null;
            try
            {
                string filePath = file;
                if (file == null)
                {
                    OpenFileDialog fileDialog = new OpenFileDialog();
                    if (!Directory.Exists(SAMainWnd.REF_LINES_DIR))
                    {
                        try
                        {
                            Directory.CreateDirectory(SAMainWnd.REF_LINES_DIR);
                        }
                        catch {/*resistant*/}
                    }
                    fileDialog.Title = "Select Reference Line File";
                    fileDialog.InitialDirectory = SAMainWnd.REF_LINES_DIR;
                    fileDialog.Filter = "Text Files (*.txt)|*.txt|" + AppRes.DeviceName + " Curve(*.scc)|*.scc";
                    fileDialog.Multiselect = false;
                    if (fileDialog.ShowDialog() == DialogResult.OK)
                        filePath = fileDialog.FileName;
                    else return refLine;
                }

                // The file name is the part after the last slash or backslash, and the line's name
                // is that file name without its extension.
                string[] splitFile = filePath.Split('\\', '/');
                List<Point> points = new List<Point>();
                string name = "";
                bool relative = false;
                // Starting at -120 means the stored maximum level is never below -120.
                int max = -120;

                // A correction file is converted through SA.importFromFile. Its lines always load
                // as absolute, because relative stays false.
                if (splitFile[splitFile.Length - 1].ToLower().Contains(".scc") && SA != null) //spectrum correction class
                {
                    name = splitFile[splitFile.Length - 1].Replace(".scc", "");
                    SCC_IMPORT scc = SA.importFromFile(splitFile[splitFile.Length - 1], File.ReadAllBytes(filePath), File.GetLastWriteTime(filePath), filePath, false);

                    foreach (Point p in scc.Points)
                        if (p.Y > max) max = p.Y;
                    points = new List<Point>(scc.Points);
                }
                else //plain text reference line
                {
                    name = splitFile[splitFile.Length - 1].Replace(".txt", ""); //trim name without extension 
                    // Line breaks of either kind split the file, and empty lines are dropped.
                    string[] lines = File.ReadAllText(filePath).Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries); //read all points

                    bool pArea = false;
                    foreach (string line in lines)
                    {
                        if (line.Contains(TAG_RELATIVE))
                        {
                            // Convert.ToBoolean throws on anything other than True or False, which
                            // aborts the load.
                            relative = Convert.ToBoolean(line.Split('=')[1].Trim());
                        }
                        else if (line.Contains(TAG_POINTS))
                        {
                            pArea = true;
                        }
                        else if (pArea == true)
                        {
                            // Every line after the MaskPoints tag must be "X<TAB>Y" with integers.
                            // A malformed line throws and the load returns null.
                            string[] str = line.Split('\t');
                            int p = Convert.ToInt32(str[1]);
                            if (p > max) max = p;

                            points.Add(new Point(Convert.ToInt32(str[0]), p));
                        }
                    }
                }
                // Family Sub3 always maps to SC_0_3_3. Family V2 picks the device from the
                // analyzer's frequency limits, and any other family uses the current device with a
                // step derived from the first X.
                if (points.Count > 0)
                {
                    if (SA.Family == SpectrumFamily.Sub3.ToString())
                        refLine = new SCRefLine(name, relative, points.ToArray(), max, filePath, (int)SA.FrequencyStep, SC_Device.SC_0_3_3);
                    else if (SA.Family == SpectrumFamily.V2.ToString())
                    {
                        SC_Device dev;
                        int mn = Convert.ToInt32(SA.parameters[SAParam.MinFrequency]);
                        int mx = Convert.ToInt32(SA.parameters[SAParam.MaxFrequency]);
                        // The first matching range wins. For example, limits 24000000 to 43000000
                        // give SC_24_43_V2, and limits that fit none of the three ranges give
                        // SC_0_8_V2.
                        dev = mn >= 24000000 && mx <= 43000000 ? SC_Device.SC_24_43_V2 : mn >= 5925000 && mx <= 20000000 ? SC_Device.SC_6_20_V2 : mn >= 2000000 && mx <= 8000000 ? SC_Device.SC_2_8_V2 : SC_Device.SC_0_8_V2;

                        refLine = new SCRefLine(name, relative, points.ToArray(), max, filePath, (int)SA.FrequencyStep, dev);
                    }
                    else
                        refLine = new SCRefLine(name, relative, points.ToArray(), max, filePath, GarverenSpectrumAnalyzer.GetFreqStep(points[0].X), SA.CurrentDevice);
                }
                else
                    throw new Exception("Invalid file format!");
            }
            catch (Exception e) { MessageBox.Show("Failed to load reference line. Error : " + e.Message.ToString(), 
                "Reference Line Import Error", MessageBoxButtons.OK, MessageBoxIcon.Error); }
            return refLine;
        }
    }

}
