/*
 * Merges several imported traces into one curve sampled on a fixed frequency grid. getFreqRange
 * finds the lowest first X and the highest last X over all traces. compile then walks that range
 * in Step-wide bins and keeps a cursor per trace, so no point is taken twice. It gathers the Y
 * values that fall in each bin. For Overlay, each bin becomes a point at the mean Y whose Level is
 * the share of values near that mean; for Constelation, the bin keeps its raw values at the
 * minimum Y. Results are appended to Overlay.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;

namespace SpectrumAnalyzerControl
{
    public class SCC_Compiler
    {
        /// <summary>
        /// Y value given to every Constelation point, and to an Overlay step that no trace reaches.
        /// </summary>
        float _minValue = -120;

        bool _ready;
        SCCCompilerType _type;

        List<SCC_IMPORT> _source;
        List<SCC_CompilerPoint> _compiledCurve = new List<SCC_CompilerPoint>();

        int _curveCount;

        float _start = -1;
        float _end = -1;
        float _step = 500;


        public SCC_Compiler(List<SCC_IMPORT> curves, SCCCompilerType compilerType, int step)
        {
            _source = curves;
            _type = compilerType;
            _curveCount = _source.Count;
            _step = step;
        }

        public bool IsReady
        {
            get { return _ready; }
        }

        public SCCCompilerType Type { get { return _type; } }

        public List<SCC_CompilerPoint> Overlay { get { return _compiledCurve; } }
        public float Step { get { return _step; } }

        public int CurveCount { get { return _curveCount; } }

        /// <summary>
        /// Returns {lowest first X, highest last X} across all traces, reading only each trace's
        /// first and last point, so every trace's Points are taken to be in ascending X. With no
        /// traces, both entries stay NaN.
        /// </summary>
        private float[] getFreqRange()
        {
            float[] start_end = new float[] { float.NaN, float.NaN };
            foreach (SCC_IMPORT item in _source)
            {
                if (float.IsNaN(start_end[0]))
                {
                    start_end[0] = item.Points[0].X;
                    start_end[1] = item.Points[item.Points.Length - 1].X;
                }
                else
                {
                    if (start_end[0] > item.Points[0].X)
                    {
                        start_end[0] = item.Points[0].X;
                    }
                    if (start_end[1] < item.Points[item.Points.Length - 1].X)
                    {
                        start_end[1] = item.Points[item.Points.Length - 1].X;
                    }
                }
            }
            return start_end;
        }

        /// <summary>
        /// Runs the same binning as compile, but without the empty-source check or the exception
        /// handler, and it never sets IsReady.
        /// </summary>
        public void forParallel()
        {
            float[] start_end = getFreqRange();
            // pCounters holds, for each trace, the index of its next unused point. It only moves
            // forward, so points are consumed in array order across the bins.
            int[] pCounters = new int[_source.Count];
            // Bins start at the truncated range start and continue while freqAt < end + Step. For
            // start 1000, end 2000 and Step 500, that gives bins at 1000, 1500 and 2000, so the
            // last bin still takes the end point.
            for (int freqAt = (int)start_end[0]; freqAt < (start_end[1] + _step); freqAt += (int)_step)
            {
                List<float> curveData = new List<float>();
                for (int sourceIndex = 0; sourceIndex < _source.Count; sourceIndex++)
                {
                    if (pCounters[sourceIndex] < _source[sourceIndex].Points.Length)
                    {
                        // Each source gives every unused point whose X is below freqAt + Step,
                        // so a trace finer than the step puts all its points in their own step.
                        while (pCounters[sourceIndex] < _source[sourceIndex].Points.Length && (_source[sourceIndex].Points[pCounters[sourceIndex]].X - freqAt) < Step)
                        {
                            curveData.Add((float)_source[sourceIndex].Points[pCounters[sourceIndex]].Y);
                            pCounters[sourceIndex]++;
                        }
                    }
                }
                // Sorting puts each bin's raw values in ascending Y, which is the order
                // SCC_CompilerPoint.Points later returns them in.
                curveData.Sort();
                switch (_type)
                {
                    case SCCCompilerType.Overlay:
                        float overall = 0;
                        foreach (float d in curveData) { overall += d; }
                        // A step that no trace reaches takes the minimum value.
                        float level = curveData.Count > 0 ? overall / (float)curveData.Count : _minValue;
                        int withinMaxDif = 0;
                        int maxDif = 3;
                        foreach (float d in curveData)
                        {
                            // With values -80, -82 and -90 from three traces, the mean is -84 and
                            // only -82 lies within 3 of it, so the point's Level is 1/3. The share
                            // is divided by the trace count, not by the number of values.
                            if (Math.Abs(d - level) < maxDif) { withinMaxDif++; }
                        }
                        _compiledCurve.Add(new SCC_CompilerPoint((float)freqAt, level, curveData.ToArray(), (float)withinMaxDif / (float)_source.Count));
                        break;
                    case SCCCompilerType.Constelation:
                        // Every Constelation point sits at _minValue with an equal weight of one
                        // over the trace count; only their raw values differ.
                        _compiledCurve.Add(new SCC_CompilerPoint((float)freqAt, _minValue, curveData.ToArray(), (1 / (float)_source.Count)));
                        break;
                    default:
                        break;
                }


            }
        }

        // Compiles the curves
        public void compile()
        {
            // An empty source list returns here, before getFreqRange runs, and IsReady stays
            // false.
            if (_curveCount == 0) { return; }
            // Any exception is swallowed and leaves IsReady false, though points appended before
            // it stay in Overlay. A second call appends a further full set, since the list is
            // never cleared.
            try
            {
                float[] start_end = getFreqRange();
                int[] pCounters = new int[_source.Count];

                for (int freqAt = (int)start_end[0]; freqAt < (start_end[1] + _step); freqAt += (int)_step)
                {
                    List<float> curveData = new List<float>();
                    for (int sourceIndex = 0; sourceIndex < _source.Count; sourceIndex++)
                    {
                        if (pCounters[sourceIndex] < _source[sourceIndex].Points.Length)
                        {
                            while (pCounters[sourceIndex] < _source[sourceIndex].Points.Length && (_source[sourceIndex].Points[pCounters[sourceIndex]].X - freqAt) < Step)
                            {
                                curveData.Add((float)_source[sourceIndex].Points[pCounters[sourceIndex]].Y);
                                pCounters[sourceIndex]++;
                            }
                        }
                    }
                    curveData.Sort();
                    switch (_type)
                    {
                        case SCCCompilerType.Overlay:
                            float overall = 0;
                            foreach (float d in curveData) { overall += d; }
                            float level = curveData.Count > 0 ? overall / (float)curveData.Count : _minValue;
                            int withinMaxDif = 0;
                            int maxDif = 3;
                            foreach (float d in curveData)
                            {
                                if (Math.Abs(d - level) < maxDif) { withinMaxDif++; }
                            }
                            // The mean goes into the point's value, which becomes its Y, and the
                            // share within 3 goes into its Level.
                            _compiledCurve.Add(new SCC_CompilerPoint((float)freqAt, level, curveData.ToArray(), (float)withinMaxDif / (float)_source.Count));
                            break;
                        case SCCCompilerType.Constelation:
                            _compiledCurve.Add(new SCC_CompilerPoint((float)freqAt, _minValue, curveData.ToArray(), (1 / (float)_source.Count)));
                            break;
                        default:
                            break;
                    }


                }
                _ready = true;
            }
            catch { }
        }

    }

    /// <summary>
    /// One compiled grid step: a frequency, a Y value, a weight in Level and, optionally, the raw Y
    /// values gathered for that step.
    /// </summary>
    public class SCC_CompilerPoint
    {

        private float[] _values = null;
        private float _level;
        private float _freq = -1;
        private float _value = -120;

        public SCC_CompilerPoint(float freq, float value, float[] values, float level)
        {
            _freq = freq;
            _values = values;
            _value = value;
            _level = level;
        }

        public SCC_CompilerPoint(float freq, float value, float level)
        {
            _freq = freq;
            _value = value;
            _level = level;
        }

        /// <summary>
        /// Both coordinates are truncated toward zero, so a mean of -84.7 gives a Y of -84.
        /// </summary>
        public Point Point { get { return new Point((int)_freq, (int)_value); } }
        public float Freq { get { return _freq; } }
        public float Level { get { return _level; } }
        /// <summary>
        /// Returns one point per raw value, all sharing the step's frequency as X, or null when the
        /// point was built without raw values.
        /// </summary>
        public Point[] Points
        {
            get
            {
                if (_values != null)
                {
                    Point[] result = new Point[_values.Length];
                    for (int i = 0; i < _values.Length; i++)
                    {
                        result[i] = new Point((int)_freq, (int)_values[i]);
                    }
                    return result;
                }
                return null;
            }
        }

    }
}
