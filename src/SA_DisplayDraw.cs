/*
 * Turns sweep points into screen paths and renders the spectrum view. The shared `_buffer` carries
 * the path, running extremes and sweep position, and the marker list follows those points.
 * updateBuffer fills `_buffer`, calling initBuffer the first time, and moves `_buffer.Position`
 * through each sweep. createSpectrumImage then paints the grid, band indicator, overlay, trace,
 * markers and messages from that buffer. getPowerInBand uses getBwPoints in mode 1 to find band
 * edges from the trace shape. The density overlay is drawn by procUpdateOverlay and drawOverlay,
 * which coordinate with abortOverlayDrawProcess through `_stopOverlayCalc` and
 * `_activeOverlayThreads` and set `_overlay` only when drawing ends.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using System.Threading;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

namespace SpectrumAnalyzerControl
{
    public partial class SA_Display : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// fetch two bandwidth limit point for power calc
        /// </summary>
        /// <param name="points"> points array</param>
        /// <param name="cFreq">Center frequency</param>
        /// <param name="levelDelta">minimum change in power</param>
        private PointF[] getBwPoints(System.Drawing.Point[] points, float cFreq, float levelDelta, out int lIndex)
        {
            // Returns {peak, lower edge, upper edge}; an empty PointF in either edge slot means no
            // edge was found, which getPowerInBand treats as no power available. lIndex stays -1
            // unless a lower edge is set.
            PointF peakPoint = new PointF();
            PointF lLimit = new PointF();
            PointF uLimit = new PointF();
            lIndex = -1;
            if (peakPoint == default(PointF))
            {
                int pInd = -1;
                // The peak is the first point within one FrequencyStep of cFreq; with a step of
                // 1000 and cFreq 5000, that is the first X in 4000..6000. If nothing matches,
                // peakPoint stays (0,0) and pInd stays -1.
                for (int pt = 0; pt < points.Length; pt++)
                {
                    if (points[pt].X >= cFreq - SA.FrequencyStep && points[pt].X <= cFreq + SA.FrequencyStep)
                    {
                        peakPoint = points[pt];
                        pInd = pt;
                        break;
                    }
                }
                // Edges are searched only when the peak stands at least levelDelta above
                // MinimumPower; otherwise both edge slots come back empty.
                if (peakPoint.Y >= SA.MinimumPower + levelDelta)
                {
                    for (int i = pInd - 1; i > -1; i--)
                    {
                        // Mode 0 uses a fixed-width band: walking left, the lower edge is the
                        // first point whose X lies below peak.X minus half of `_powerMarkerBw`.
                        // The other mode follows the slope of the trace instead.
                        if (_powerMarkerMode == 0) 
                        {
                            if (points[i].X < peakPoint.X - _powerMarkerBw / 2)
                            {
                                lLimit = points[i];
                                lIndex = i;
                                break;
                            }
                            
                        } else {
                            //break if slope is too high for gaussian peak shape (use for low rbw)
                            if (points[i].Y - peakPoint.Y > _bwMarginDetectorUpSlopeThreshold)
                            {
                                // Returning empty edges makes the caller report that no band power
                                // is available.
                                return new PointF[] { peakPoint, new PointF(), new PointF() };
                            }
                            // An exact drop of levelDelta uses that sample itself as the edge.
                            if (peakPoint.Y - points[i].Y == levelDelta)
                            {
                                lLimit = points[i];
                                lIndex = i;
                                break;
                            }
                            // Once the drop exceeds twice levelDelta, the edge is interpolated
                            // between this point and its right neighbour at level peak minus
                            // levelDelta. With a peak of -40 and levelDelta 10, the target is -50,
                            // and this fires at the first point below -60. Drops between
                            // levelDelta and twice levelDelta, other than an exact levelDelta,
                            // keep the walk going.
                            if (peakPoint.Y - points[i].Y > levelDelta * 2 && (i > 0 || i < points.Length))
                            {
                                lLimit = getInterpolatedPointByValue(points[i], points[i + 1], peakPoint.Y - levelDelta);
                                // In the interpolated case lIndex is set one sample further left
                                // than the sample used for interpolation.
                                lIndex = i - 1;                                
                                break;
                            }
                        }
                        
                    }

                    // Mirror of the lower-edge walk, moving right from the peak. Mode 0 here
                    // accepts X equal to the half-band boundary, while the left walk needs X
                    // strictly below it.
                    for (int j = pInd + 1; j < points.Length; j++)
                    {
                        if (_powerMarkerMode == 0)
                        {
                             if (points[j].X >= peakPoint.X + _powerMarkerBw / 2)
                             {
                                 uLimit = points[j];
                                 break;
                             }
                        }
                        else
                        {
                            //break if slope is too high for gaussian peak shape (use for low rbw)
                            if (points[j].Y - peakPoint.Y > _bwMarginDetectorUpSlopeThreshold)
                            {
                                return new PointF[] { peakPoint, new PointF(), new PointF() };
                            }
                            if (peakPoint.Y - points[j].Y == levelDelta)
                            {
                                uLimit = points[j];
                                break;
                            }
                            if (peakPoint.Y - points[j].Y > levelDelta * 2)
                            {
                                try
                                {
                                    // Interpolates between the previous sample and this one. If
                                    // that throws, the failure is logged and the walk continues to
                                    // the next sample instead of stopping.
                                    uLimit = getInterpolatedPointByValue(points[j - 1], points[j], peakPoint.Y - levelDelta);
                                }
                                catch { log("getInterpolatedPointByValue indexout of range :points.length " + points.Length.ToString() + " [ " + j.ToString() + " ]"); continue; }
                                break;
                            }
                        }
                        
                    }
                }
            }
            // Plain return: the edge found on each side, or an empty PointF where none was found.
            return new PointF[] { peakPoint, lLimit, uLimit };
        }

        /// <summary>
        /// Snaps a frequency to the step size of each family: Sub3 is truncated to a whole number,
        /// V2 is floored to a multiple of 100, and the others are truncated to a multiple of 1000.
        /// For example, under V2, 123456.7 becomes 123400.
        /// </summary>
        private int roundToSAStep(float f)
        {
            if (SA.Family == SpectrumFamily.Sub3.ToString())
            {
                return (int)f;
            }
            else if (SA.Family == SpectrumFamily.V2.ToString())
            {
                return (int)(System.Math.Floor((f / 100f))) * 100;
            }
            else
            {
                return (int)(System.Math.Round((f / 1000f), 3)) * 1000;
            }
        }

        /// <summary>
        /// Paints one frame in layer order. When nothing is detected, the buffer is not ready, or
        /// resizing is true, only the grid, the error message, temporary messages and the logo are
        /// drawn.
        /// </summary>
        private void createSpectrumImage(Graphics grfx, Rectangle _specRect, bool resizing)
        {
            createGrid(grfx, _specRect, this.ClientRectangle.Size);
            if (SA.IsDetected && _buffer.IsReady && !resizing)
            {
                // Null means the power marker is disabled. The array is {start, end, peak,
                // average, available}, and the casts below depend on that order and on the boxed
                // types: int, int, float, float, bool.
                object[] powerInBand = getPowerInBand(_specRect);
                if (powerInBand != null)
                {
                    // Mode 0 shows its band indicator even when power could not be computed; mode
                    // 1 shows it only when element 4 is true.
                    if ((bool)powerInBand[4] || _powerMarkerMode == 0)
                    {
                        drawBwIndicator(grfx, (int)powerInBand[0], (int)powerInBand[1], (float)powerInBand[2], (float)powerInBand[3], (bool)powerInBand[4], _specRect);
                    }
                }


                // The overlay is drawn before the trace so it stays underneath, and only once a
                // finished `_overlay` bitmap exists.
                if (SA.Overlay != null)
                {
                    if (_overlay != null) grfx.DrawImage(_overlay, new Point(0, 0));
                }
                drawSpectrum(grfx, _specRect, _buffer.SpectrumPath, _buffer.Position);
                // Marker icons
                drawMarkerIconsOnSpectrum(grfx, _specRect);
                drawAvgMessage(grfx, _specRect);
                drawOvldMessage(grfx, _specRect);
                drawMarkerInfoArea(grfx, _specRect);
                // Drawn after markers and the info area so the power marker sits on top of them.
                if (powerInBand != null) drawPowerMarker(grfx, (int)powerInBand[0], (int)powerInBand[1], (float)powerInBand[2], (float)powerInBand[3], (bool)powerInBand[4], _specRect);
                drawOffsetMsg(grfx, _specRect);
                // Sub3 always takes this branch. V2 takes it only when the minimum frequency is in
                // 2,000,000..8,000,000, or when the minimum is at least 24,000,000 and the maximum
                // at most 43,000,000. Every other case shows the signal-ID message instead of the
                // RBW/VBW, attenuator, reference and LNA messages.
                if (SA.Family == SpectrumFamily.Sub3.ToString() || (SA.Family == SpectrumFamily.V2.ToString() && ((Convert.ToInt32(SA.parameters[SAParam.MinFrequency]) >= 2000000 && Convert.ToInt32(SA.parameters[SAParam.MinFrequency]) <= 8000000) || (Convert.ToInt32(SA.parameters[SAParam.MinFrequency]) >= 24000000 && Convert.ToInt32(SA.parameters[SAParam.MaxFrequency]) <= 43000000))))
                {
                    drawRVMessages(grfx, _specRect, (RBW)SA.ResolutionBandwidth, (VBW)SA.VideoBandwidth);
                    drawAttmsg(grfx, _specRect);
                    drawREFmsg(grfx, _specRect);
                    drawLNAmsg(grfx, _specRect);
                }
                else
                {
                    drawSignalIDmsg(grfx, _specRect);
                }

                // V2 gets the RBW/VBW messages whatever its frequency range, so they also appear
                // when the branch above took the signal-ID path.
                if (SA.Family == SpectrumFamily.V2.ToString()) drawRVMessages(grfx, _specRect, (RBW)SA.ResolutionBandwidth, (VBW)SA.VideoBandwidth);
                if (SA.Family != SpectrumFamily.V1.ToString())
                {
                    drawDetectormsg(grfx, _specRect);
                }

                drawMaskInfo(grfx, _specRect);

                drawTrackingImages(grfx, _specRect);
            }

            // Error text is shown whenever SAError is non-empty, regardless of detection or buffer
            // state.
            if (SA.SAError != "")
            {
                drawErrorMessage(grfx, _specRect);
            }

            drawTemporaryMessages(grfx, _specRect);

            // The logo is drawn last, at a fixed 50x50 size inset 5 pixels from the spectrum
            // area's top-left corner.
            grfx.DrawImage(AppRes.CompanyLogo, _specRect.X + 5, _specRect.Y + 5, 50, 50);
        }

        /// <summary>
        /// Initializes spectrum buffer variable
        /// </summary>
        /// <param name="_specRect">drawing region define by rectangle</param>
        /// <param name="resized">resize event occured.</param>
        private void initBuffer(Rectangle _specRect, bool resized)
        {
            // The copy array has PointsCount entries, so CopyTo needs SA.spectrumPoints to be no
            // longer than PointsCount.
            Point[] spectrumPts = new Point[(int)SA.PointsCount];
            _buffer.KeepMarkers = resized;
            // Markers survive a resize, but not a switch to a different imported data set.
            if (SA.ImportedMode && _activeImportId != SA.ActiveImportId) _buffer.KeepMarkers = false;
            _activeImportId = SA.ActiveImportId;
            SA.spectrumPoints.CopyTo(spectrumPts, 0);
            _buffer.reset(spectrumPts, _specRect, true);            

            // Builds the trace as line segments between consecutive points in screen coordinates.
            for (int i = 1; i < _buffer.Points.Length; i++)
            {
                _buffer.SpectrumPath.AddLine(specPointToScreen(_buffer.Points[i - 1], _specRect), specPointToScreen(_buffer.Points[i], _specRect));
            }

            // PathPoints and PathTypes are cached so updateBuffer can overwrite single entries by
            // index before updatePath rebuilds the path.
            _buffer.PathPoints = _buffer.SpectrumPath.PathPoints;
            _buffer.PathTypes = _buffer.SpectrumPath.PathTypes;

            //Do Reference line calculation.
            if (SA.RefLine != null)
            {
                if (SA.RefLine.DisplayPoints != null)
                {
                    // The reference line path is built once, only while empty and only if the line
                    // is visible.
                    if (_buffer.RefLine.PointCount == 0 && SA.RefLine.Visible == true)
                    {
                        for (int i = 1; i < SA.RefLine.DisplayPoints.Length; i++)
                        {
                            _buffer.RefLine.AddLine(specPointToScreen(SA.RefLine.DisplayPoints[i - 1], _specRect), specPointToScreen(SA.RefLine.DisplayPoints[i], _specRect));
                        }

                    }
                }
            }
            // Keeps frequency markers inside the current span; Y is set to 0 here and filled from
            // the matched point below.
            for (int m = 0; m < Markers.Count; m++)
            {
                if (Markers[m].Type == Marker.FREQ)
                {
                    if (Convert.ToInt32(Markers[m].LocationOnSpectrum.X) < SA.StartFrequency)
                    {
                        Markers[m].LocationOnSpectrum = new Point((int)SA.StartFrequency, 0);
                    }
                    else if (Markers[m].LocationOnSpectrum.X > SA.EndFrequency)
                    {
                        Markers[m].LocationOnSpectrum = new Point((int)SA.EndFrequency, 0);
                    }
                }
            }

            //calculate average and overwrite
            for (int i = 0; i < _buffer.Points.Length; i++)
            {
                bool mFound = false;

                // Snaps each frequency marker to a point. Take step 1000, a marker at 10,400 and
                // points at 10,000 and 11,000. Sub3/V2 move the marker to 10,000 first, and then
                // 11,000 is exactly 1000 away, which fails the `<` test, so 10,000 wins. Other
                // families keep X at 10,400, both points match, and the later index, 11,000, wins.
                // A step of exactly 500 needs an exact X match.
                for (int m = 0; m < Markers.Count; m++)
                {
                    if (Markers[m].Type == Marker.FREQ)
                    {
                        mFound = true;
                        if (SA.Family == SpectrumFamily.Sub3.ToString() || SA.Family == SpectrumFamily.V2.ToString())
                        {
                            if (Math.Abs(Markers[m].LocationOnSpectrum.X - _buffer.Points[i].X) < SA.FrequencyStep)
                            {
                                Markers[m].FrequencyIndex = i;
                                Markers[m].LocationOnSpectrum = new Point(_buffer.Points[i].X, _buffer.Points[i].Y);
                            }
                        }
                        else if (SA.FrequencyStep != 500f)
                        {
                            if (Math.Abs(Markers[m].LocationOnSpectrum.X - _buffer.Points[i].X) < SA.FrequencyStep)
                            {
                                Markers[m].FrequencyIndex = i;
                                Markers[m].LocationOnSpectrum = new Point(Markers[m].LocationOnSpectrum.X, _buffer.Points[i].Y);
                            }
                        }
                        else
                        {
                            if (Markers[m].LocationOnSpectrum.X == _buffer.Points[i].X)
                            {
                                Markers[m].FrequencyIndex = i;
                                Markers[m].LocationOnSpectrum = _buffer.Points[i];
                            }
                        }
                    }
                }

                // Averaging is applied only when at least one frequency marker exists.
                if (mFound)
                {
                    Point point = new Point(0, 0);
                    try
                    {
                        // If spectrumPoints is shorter than the buffer, the point stays at (0,0).
                        point = SA.spectrumPoints[i];

                    }
                    catch { }

                    Point ptr = Point.Empty;
                    // Reached when SampleCount exceeds 2 or avgStack holds more than one sweep.
                    if (SA.SampleCount > 2 || SA.avgStack.Count > 1)
                    {
                        // calculate average

                        int ctr = 0;
                        int s_avg = 0;
                        //calculate sum
                        foreach (Point[] p in SA.avgStack)
                        {
                            if (p != null)
                            {
                                ctr++;
                                s_avg += p[i].Y;
                            }


                        }
                        // overwrite all points
                        ptr = new Point(point.X, (s_avg + point.Y) / (ctr + 1));
                        // The average includes the current point: stacked values -60 and -62 with
                        // current -64 give (-60-62-64)/3 = -62. Integer division truncates toward
                        // zero.
                        _buffer.Points[i] = ptr;
                        Point o = specPointToScreen(_buffer.Points[i], _specRect);
                        // Only the cached PathPoints entry changes here; SpectrumPath itself is
                        // updated when updatePath runs.
                        _buffer.PathPoints[i] = o;

                    }
                }
            }
        }
        /// <summary>
        /// Allocates a new control-sized bitmap and draws the max-hold and/or min-hold traces into
        /// `_minMaxHoldImg`, depending on HoldMode.
        /// </summary>
        private void drawMinMaxHoldImage(Rectangle specRect, int width, int height)
        {
            try
            {
                // A non-positive width leaves the previous hold image in place.
                if (specRect.Width <= 0) return;
                _minMaxHoldImg = new Bitmap(width, height);
                Graphics gfx = Graphics.FromImage(_minMaxHoldImg);
                GraphicsPath minHoldPath = new GraphicsPath();
                GraphicsPath maxHoldPath = new GraphicsPath();
                // A segment that throws, for example when a hold array is shorter, is skipped and
                // the rest are still added.
                for (int i = 1; i < SA.spectrumPoints.Length; i++)
                {
                    if (SA.HoldMode == ValueHoldMode.MaxHold || SA.HoldMode == ValueHoldMode.MinMaxHold)
                    {
                        try
                        {
                            Point scrPoint1 = specPointToScreen(SA.maxHoldSpectrumPoints[i - 1], specRect);
                            Point scrPoint2 = specPointToScreen(SA.maxHoldSpectrumPoints[i], specRect);
                            maxHoldPath.AddLine(scrPoint1, scrPoint2);
                        }
                        catch
                        {
                        }
                    }
                    
                    if (SA.HoldMode == ValueHoldMode.MinHold || SA.HoldMode == ValueHoldMode.MinMaxHold)
                    {
                        try
                        {
                            Point scrPoint1 = specPointToScreen(SA.minHoldSpectrumPoints[i - 1], specRect);
                            Point scrPoint2 = specPointToScreen(SA.minHoldSpectrumPoints[i], specRect);
                            minHoldPath.AddLine(scrPoint1, scrPoint2);
                        }
                        catch
                        {
                        }
                    }
                }
                // Pens are applied only to paths that received segments, so an unused hold mode
                // draws nothing.
                if(maxHoldPath.PointCount>0){
                    gfx.DrawPath(_maxSpectrumPen, maxHoldPath);
                }
                if (minHoldPath.PointCount > 0)
                {
                    gfx.DrawPath(_minSpectrumPen, minHoldPath);
                }
                gfx.Dispose();
            }
            catch (Exception x)
            {
                log("Hold Image draw Error : " + x.ToString());
            }
            GC.Collect();
        }

        private bool updateBuffer(Rectangle _specRect, bool resized)
        {
            // Processes points from the buffer's position up to SA.Position and returns true if
            // any point was handled.
            bool newContent = false;
            int pos = SA.Position;
            bool markerExist = false;
            foreach (SA_Marker m in Markers)
            {
                if (m.Type != Marker.None)
                {
                    markerExist = true;
                    break;
                }
            }

            bool initiated = false;
            // The first call builds the buffer, and the whole point range is reprocessed below.
            if (!_buffer.IsReady)
            {
                initBuffer(_specRect, resized);
                initiated = true;
            }
            updateOverlay(Width, Height, _specRect);
            _buffer.IsReady = true;
            int sweepPos = _buffer.Position;
            int conLen = pos;
            // If SA's position is behind the buffer's, or at the end, this call finishes the sweep
            // up to the buffer's end. For example, with buffer position 300, SA position 20 and
            // 400 points, indices 300..399 are done now; the position then resets to 0 and the
            // next call handles 0..19.
            if (_buffer.Position > pos || pos == _buffer.Points.Length)
            {
                conLen = _buffer.Points.Length;
            }
            if (initiated)
            {
                // MaxMarkerLevel is the power at a screen Y three marker sizes below the top of
                // the spectrum area, rounded up.
                int scrMaxMarkerLevel = _specRect.Y + (int)(3f * _markerSize);
                PointF pnt = pointFromScreen(new PointF(0, scrMaxMarkerLevel), _specRect);
                _buffer.MaxMarkerLevel = (int)Math.Ceiling(pnt.Y);
            }
            if (initiated)
            {
                sweepPos = 0;
                conLen = _buffer.Points.Length;
            }
            if (conLen > _buffer.Points.Length) conLen = _buffer.Points.Length;
            if (SA.PointsCount < conLen) conLen = (int)SA.PointsCount;

            // A new sweep resets the per-sweep extremes to the sentinels 1000 and -1000, so the
            // first real point replaces them.
            if (sweepPos == 0)
            {
                //reset min and max in sweep
                _buffer.MinInSweep = new Point(0, 1000);
                _buffer.MaxInSweep = new Point(0, -1000);
                _buffer.MaxPeakInSweep = new Point(0, -1000);
            }

            if (((sweepPos > 0) && (_buffer.Max.X == 0 || _buffer.Min.X == 0 || _buffer.MaxPeak.X == 0))) sweepPos = 0; //re draw from beginning in case of abnormal content
            // The hold image is redrawn when this call completes a sweep (a non-zero start, a
            // range reaching the end, and hold arrays matching the buffer length), or when no hold
            // image exists yet.
            if ((SA.HoldMode != ValueHoldMode.None && sweepPos != conLen && conLen == _buffer.Points.Length && SA.maxHoldSpectrumPoints.Length == _buffer.Points.Length) || (SA.HoldMode != ValueHoldMode.None && _minMaxHoldImg == null)) drawMinMaxHoldImage(_specRect, Width, Height);

            try
            {
                for (int i = sweepPos; i < conLen; i++)
                {
                    newContent = true;
                    Point current = new Point(0, 0);
                    try
                    {
                        current = SA.spectrumPoints[i];
                    }
                    catch (Exception)
                    {
                        // Stops with false only when SA has fewer points than the range; otherwise
                        // the point stays (0,0).
                        if (SA.PointsCount < conLen) return false; //no available data to process
                    }
                    Point pntr = Point.Empty;
                    // Raw points are used when there are too few samples, no averaging stack, or
                    // imported data; otherwise the value is averaged as in initBuffer.
                    if (SA.SampleCount < 2 || SA.avgStack.Count < 1 || SA.ImportedMode)
                    {
                        Point p = specPointToScreen(current, _specRect);
                        _buffer.PathPoints[i] = p;
                        _buffer.Points[i] = current;
                        pntr = current;
                    }
                    else
                    {
                        // calculate average

                        int ctr = 0;
                        int s_avg = 0;

                        //calculate sum
                        foreach (Point[] sweep in SA.avgStack)
                        {
                            if (sweep != null)
                            {
                                ctr++;
                                s_avg += sweep[i].Y;
                            }

                        }
                        // overwrite all points
                        pntr = new Point(current.X, (s_avg + current.Y) / (ctr + 1));
                        _buffer.Points[i] = pntr;
                        Point p = specPointToScreen(_buffer.Points[i], _specRect);
                        _buffer.PathPoints[i] = p;
                    }



                    //store max and min values X Frequency - Y Power in dB
                    if (current.Y > _buffer.MaxPeak.Y) _buffer.MaxPeak = current;
                    // MaxPeak tracks raw power. If its frequency reads lower this sweep, it is
                    // replaced by the sweep's best so far. Example: MaxPeak is -40 at 5 MHz, 5 MHz
                    // now reads -55, and this sweep's best is -50 at 3 MHz, so MaxPeak becomes (3
                    // MHz, -50).
                    if (current.Y > _buffer.MaxPeakInSweep.Y) _buffer.MaxPeakInSweep = current;
                    if (current.X == _buffer.MaxPeak.X && _buffer.MaxPeakInSweep.Y >= current.Y) _buffer.MaxPeak = _buffer.MaxPeakInSweep;  //overwrite when power reduced on same freq

                    //Max Min level after averaging
                    if (pntr.Y > _buffer.MaxInSweep.Y) _buffer.MaxInSweep = pntr;
                    if (pntr.Y < _buffer.MinInSweep.Y) _buffer.MinInSweep = pntr;
                    if (pntr.Y > _buffer.Max.Y) _buffer.Max = pntr;
                    if (pntr.X == _buffer.Max.X && _buffer.MaxInSweep.Y >= pntr.Y) _buffer.Max = _buffer.MaxInSweep;
                    if (pntr.Y < _buffer.Min.Y) _buffer.Min = pntr;
                    if (pntr.X == _buffer.Min.X && _buffer.MinInSweep.Y <= pntr.Y) _buffer.Min = _buffer.MinInSweep;
                    // copy current to markers
                    if (markerExist)
                    {
                        try
                        {
                            for (int j = 0; j < Markers.Count; j++)
                            {
                                if (Markers[j].Type == Marker.FREQ)
                                {
                                    // A marker follows the buffer point at its FrequencyIndex.
                                    if (i == Markers[j].FrequencyIndex)
                                    {
                                        Markers[j].LocationOnSpectrum = _buffer.Points[i];
                                        if (SA.Family == SpectrumFamily.Sub3.ToString() || SA.Family == SpectrumFamily.V2.ToString())
                                        {
                                            if (j == 0)
                                            {
                                                // If an import carries a marker frequency other than
                                                // 0 or -1, marker 0 is placed at that frequency with
                                                // the previous point's power. At index 0 the
                                                // previous point does not exist, so the exception is
                                                // printed and the marker keeps the current point.
                                                if (SA.ActiveImport != null && (int)SA.ActiveImport.MarkerFrequency != 0 && (int)SA.ActiveImport.MarkerFrequency != -1)
                                                {
                                                    try
                                                    {
                                                        Markers[j].LocationOnSpectrum = new Point((int)SA.ActiveImport.MarkerFrequency, _buffer.Points[i - 1].Y);
                                                    }
                                                    catch (Exception xsa)
                                                    {
                                                        Console.WriteLine(xsa);
                                                    }
                                                }
                                                else
                                                {
                                                    try
                                                    {
                                                        Markers[j].LocationOnSpectrum = _buffer.Points[i];
                                                    }
                                                    catch (Exception xsa)
                                                    {
                                                        Console.WriteLine(xsa);
                                                    }
                                                }
                                            } //do not update other markers, since most of them are at first location (FMax, FMin, etc..,). 
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception)
                        {
                            Console.Write("marker point error");
                        }
                    }
                }

                if (SA.RefLine != null)
                {
                    // Checks the mask only when mask status is shown, the reference line is
                    // visible and compiled, and this call processed at least one point.
                    if(_showMaskStatus && SA.RefLine.Visible  && conLen-sweepPos>0 && SA.RefLine.CompiledPoints != null && SA.RefLine.CompiledPoints.Length>0)
                    {
                        // The four tests detect any overlap between the processed frequency range
                        // and the mask's range. When there is overlap, pass/fail is recomputed
                        // over the whole buffer.
                        if ((_buffer.Points[sweepPos].X >= SA.RefLine.CompiledPoints[0].X && _buffer.Points[sweepPos].X <= SA.RefLine.CompiledPoints[SA.RefLine.CompiledPoints.Length - 1].X) ||
                        (_buffer.Points[conLen - 1].X >= SA.RefLine.CompiledPoints[0].X && _buffer.Points[conLen - 1].X <= SA.RefLine.CompiledPoints[SA.RefLine.CompiledPoints.Length - 1].X) ||
                        (_buffer.Points[sweepPos].X >= SA.RefLine.CompiledPoints[0].X && _buffer.Points[conLen - 1].X <= SA.RefLine.CompiledPoints[SA.RefLine.CompiledPoints.Length - 1].X) ||
                        (SA.RefLine.CompiledPoints[0].X >= _buffer.Points[sweepPos].X && SA.RefLine.CompiledPoints[SA.RefLine.CompiledPoints.Length - 1].X <= _buffer.Points[conLen - 1].X))
                        {
                            _maskPassed = SA.RefLine.isPassing(_buffer.Points, (int)SA.FrequencyStep);
                        }
                    }
                }
            }
            catch (Exception m)
            {
                log(m.Message.ToString() + "\r\n" + m.StackTrace);
            }
            // Locking the path object makes the rebuild exclusive against any other code that
            // locks the same object.
            lock (_buffer.SpectrumPath) _buffer.updatePath();

            // A completed sweep restarts at 0 unless in single mode. In single mode the position
            // resets only when SA has restarted after the buffer reached the end. Stop mode always
            // resets. Otherwise the buffer resumes from SA's position.
            if (conLen == _buffer.Points.Length && SA.SweepMode != SweepMode.Single)
            {
                _buffer.Position = 0;
            }
            else
            {
                if (SA.SweepMode == SweepMode.Single && pos < _buffer.Points.Length && _buffer.Position == _buffer.Points.Length)
                {
                    _buffer.Position = 0;
                }
                else
                {
                    if (SA.SweepMode == SweepMode.Stop)
                    {
                        _buffer.Position = 0;
                    }
                    else
                    {
                        _buffer.Position = pos;
                    }
                }
            }

            return newContent;

        }
        /// <summary>
        /// Get Power in defined band by power and frequency marker.
        /// </summary>
        /// <returns>{filter_start, filter_end, peak_power, avg_power, isPowerAvailable}</returns>
        private object[] getPowerInBand(Rectangle _specRect)
        {
            // The label counter restarts every frame; below a width of 1154, setting it to 1
            // leaves room for only one label.
            _markerLabelsDrawn = 0;
            if (_powerMarkerEnabled)
            {
                // A marker within 1000 of either span edge is moved to the centre. The changed
                // flag makes the no-signal check below run once.
                if (_powerMarkerFreq < SA.StartFrequency + 1000 || _powerMarkerFreq > SA.EndFrequency - 1000)
                {
                    _powerMarkerFreq = (int)SA.CenterFrequency;
                    _powerMarkerFreqChanged = true;
                }
                Point[] points = _buffer.Points;

                if (_powerMarkerMode == 0)
                {
                    // In mode 0 the band is shrunk to the span when wider, and recentred if it
                    // would cross either span edge.
                    if (SA.Span < _powerMarkerBw)
                    {
                        _powerMarkerBw = (int)SA.Span;
                        _powerMarkerFreq = (int)SA.CenterFrequency;
                        _powerMarkerFreqChanged = true;
                    }
                    else
                    {
                        if (_powerMarkerFreq + _powerMarkerBw / 2 > SA.EndFrequency || _powerMarkerFreq - _powerMarkerBw / 2 < SA.StartFrequency)
                        {
                            _powerMarkerFreq = (int)SA.CenterFrequency;
                            _powerMarkerFreqChanged = true;
                        }
                    }
                }
                

                try
                {
                    if (_specRect.Width < 1154) _markerLabelsDrawn = 1;  // draw only one label
                    // Half-bandwidth uses integer division: frequency 100000 with bandwidth 30000
                    // gives 85000..115000.
                    int filter_start = _powerMarkerFreq - _powerMarkerBw / 2;
                    int filter_end = _powerMarkerFreq + _powerMarkerBw / 2;
                    if(_powerMarkerMode==1)
                    {

                        PointF peakPt_xy = new PointF();
                        int lBoundIndex = -1;
                        
                        // Mode 1 takes the band as where the trace falls 10 below the peak found
                        // near the marker frequency.
                        PointF[] filterBW_points = getBwPoints(points, _powerMarkerFreq, 10, out lBoundIndex);
                        peakPt_xy = filterBW_points[0];
                        // On failure, the peak's X is returned in slot 0 so the caller can still
                        // place the indicator.
                        if (filterBW_points[1] == new PointF() || filterBW_points[2] == new PointF()) return new object[] { (int)peakPt_xy.X, -1, -1f, -1f, false };
                        
                        filter_start = (int)filterBW_points[1].X;
                        filter_end = (int)filterBW_points[2].X;
                        
                    }
                    int pointsInBand = 0;
                    int numOfMinLevelPoints = 0;
                    // max starts at -110, so a band whose points are all below -110 reports -110.
                    float max = -110;
                    float numAvg = -1;
                    double Avg = 0;
                    // The scan stops at the first point past filter_end, which relies on points
                    // being in ascending frequency order.
                    for (int i = 0; i < points.Length; i++)
                    {

                        if (points[i].X >= filter_start && points[i].X <= filter_end)
                        {

                            pointsInBand++;
                            if (_powerMarkerFreqChanged) if (points[i].Y <= SA.MinimumPower + 5) numOfMinLevelPoints++; //number of points at minimum level
                            // Converts dB to linear power so the values can be summed.
                            Avg += Math.Pow(10, (points[i].Y / 10d));

                            if (points[i].Y > max) max = points[i].Y;
                        }
                        if (points[i].X > filter_end)
                        {
                            break;
                        }
                    }
                    if (_powerMarkerFreqChanged)
                    {
                        // If more than half the in-band points lie within 5 of the minimum power,
                        // a temporary no-signal message is posted with the value 3000.
                        if ((double)numOfMinLevelPoints / (double)pointsInBand > 0.5) SA.TemporaryMessage = new object[] { "PiB - no valid signal detected", 3000 };

                        _powerMarkerFreqChanged = false;
                    }


                    // bwScale is the bin width: 1000, 10000 above a 42,000,000 minimal frequency,
                    // or the resolution bandwidth for Sub3 and V2.
                    double bwScale = 1000;
                    if (SA.MinimalFrequency > 42000000f) bwScale = 10000;
                    if (SA.Family == SpectrumFamily.Sub3.ToString() || SA.Family == SpectrumFamily.V2.ToString()) bwScale = SA.ResolutionBandwidth;
                    double c = Avg;
                    double d = (filter_end - filter_start);
                    double numInt = d / bwScale;
                    // The mean linear power is multiplied by the number of bins spanning the band.
                    // Three points at -50 (1e-5 each), a band of 30000 and bins of 10000 give
                    // 3e-5, and 10*log10 gives -45.2, rounded to -45.
                    double unlogNum = c * (numInt / pointsInBand);
                    numAvg = (float)System.Math.Round((10 * System.Math.Log10(unlogNum)), 0); // avg = 10*log10(fullyPowerInBand/NumberOfBins)

                    // PiBValue is published before the bin-width check, so it is updated even when
                    // the result below is flagged unavailable.
                    PiBValue = numAvg;
                    if (SA.Family == SpectrumFamily.Sub3.ToString() || SA.Family == SpectrumFamily.V2.ToString())
                    {
                        if (_powerMarkerBw < bwScale)
                        {
                            return new object[] { _powerMarkerFreq, -1, -1f, -1f, false }; //flag unable to calculate power, when marker bw is less than bin width.
                        }
                    }
                    return new object[] { filter_start, filter_end, max, numAvg, true };
                }
                catch (Exception x)
                {
                    // Any failure reports no power: PiBValue becomes -1 and the flag is false.
                    log("Power calc error : " + x.ToString());
                    PiBValue = -1;
                    return new object[] { _powerMarkerFreq, -1, -1f, -1f, false };
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Stop overlay drawing process and make thread null.
        /// </summary>
        private void abortOverlayDrawProcess()
        {
            // Blocks the calling thread, polling every 10 ms and re-raising the stop flag, until
            // every counted overlay worker has decremented `_activeOverlayThreads`.
            _stopOverlayCalc = true;
            while (_activeOverlayThreads > 0)
            {
                Thread.Sleep(10);
                _stopOverlayCalc = true;
            }
            _activeOverlayThreads = 0;
            _overlayDrawProcess = null;
            _overlay = null;
        }

        /// <summary>
        /// Maps a density value to a colour ramp. Values of 1 or less give blue; 64 gives
        /// (0,64,255); 200 gives (0,128,111); 300 gives (44,105,0); 512 and above give red.
        /// </summary>
        private Color getOverlayColor(int value)
        {
            Color m = Color.Blue;
            int v = (int)value;
            try
            {
                if (value > 1)
                {
                    if (v < 128)
                    {
                        return Color.FromArgb(255, 0, v, 255); //Blue-Pink
                    }
                    else if (v >= 128 && v < 256)
                    {
                        return Color.FromArgb(255, 0, 128, (511 - v * 2)); //Blue-Green
                    }
                    else if (v >= 256 && v < 512)
                    {
                        return Color.FromArgb(255, (v - 256), (511 - v) / 2, 0); //Green - Yello - Red
                    }
                    else
                    {
                        return Color.FromArgb(255, 255, 0, 0); //red
                    }
                }
            }
            catch
            {
                log("color error " + value);
            }
            return m;
        }
        /// <summary>
        /// For each overlay column in the span, draws vertical lines from the noise floor up to
        /// each recorded level. Points are walked from last to first, and colour intensity grows
        /// with the position in that walk, so later lines paint over earlier ones.
        /// </summary>
        private void drawOverlay(Image drawTo, Rectangle specRect, bool allowAbort)
        {
            Graphics gfx = Graphics.FromImage(drawTo);
            Rectangle drawingRect = new Rectangle(specRect.X, specRect.Y, specRect.Width + 1, specRect.Height + 1);

            gfx.Clip = new Region(drawingRect);
            float numCurves = (float)SA.Overlay.CurveCount;
            // 510 is the top of getOverlayColor's ramp below pure red.
            float maxvalue = 255f * 2;
            
            // Non-abortable draws report progress by counting columns in `_overlayProgress`.
            if (!allowAbort) _overlayProgress = 0;
            try
            {
                foreach (SCC_CompilerPoint pnxy in SA.Overlay.Overlay)
                {
                    if (pnxy.Freq >= SA.StartFrequency && pnxy.Freq <= SA.EndFrequency) //draw points in Frequency range only.
                    {
                        if(!allowAbort)_overlayProgress ++;
                        // The abort check runs once per column, and an abortable draw leaves the
                        // worker count here.
                        if (_stopOverlayCalc && allowAbort)
                        {
                            gfx.Dispose();
                            _activeOverlayThreads--;
                            return;
                        }
                        // If the overlay source disappears mid-draw, both overlay images are
                        // cleared.
                        if (SA.Overlay == null)
                        {
                            _overlay = null;
                            _exportOverlay = null;
                            gfx.Dispose();
                            if(allowAbort)_activeOverlayThreads--;
                            return;
                        }
                        if (pnxy.Points.Length == 0) continue;
                        int prevPoint = 0;
                        int noiseFloor = (int)SA.MinimumPower;
                        int prevPointCounter = 0;
                        // Runs one step past the last point so the final run of equal levels is
                        // still drawn.
                        for (int j = 0; j < pnxy.Points.Length + 1; j++)
                        {
                            if (j < pnxy.Points.Length)
                            {
                                if (prevPointCounter == 0)
                                {
                                    // The first point of a run seeds the level; equal following
                                    // levels only extend the run, so one line is drawn per run.
                                    prevPoint = pnxy.Points[pnxy.Points.Length - j - 1].Y + SA.RefOffset;
                                    prevPointCounter++;
                                    if (j < pnxy.Points.Length - 1) continue;
                                }


                                if (pnxy.Points[pnxy.Points.Length - j - 1].Y + SA.RefOffset == prevPoint)
                                {
                                    prevPointCounter++;
                                    if (j < pnxy.Points.Length - 1) continue;
                                }
                            }


                            int r = 1; //density value
                            float u = 1f; //value intencity at '(u) <CurveCnt behind>
                            // The first two steps use density 1, which maps to blue. After that, u
                            // = (j-1)/(CurveCount-1), capped at 1: with 11 curves, j=6 gives u=0.5
                            // and density 255.
                            if (j > 1)
                            {
                                u = (float)(j - 1) / ((float)numCurves - 1);
                                if (u > 1f)
                                {
                                    u = 1f;
                                }
                                r = (int)(u * (float)maxvalue);
                            }
                            Pen lPen = new Pen(getOverlayColor(r), 1f);
                            gfx.DrawLine(lPen,
                                       specPointToScreen(new Point((int)pnxy.Freq, noiseFloor), specRect),
                                       specPointToScreen(new Point((int)pnxy.Freq, prevPoint), specRect));
                            lPen.Dispose();

                            if (j < pnxy.Points.Length)
                            {
                                prevPoint = pnxy.Points[pnxy.Points.Length - j - 1].Y + SA.RefOffset;
                            }
                            prevPointCounter = 1;
                        }
                    }
                    // Stops after passing the span end, which relies on overlay columns being
                    // ordered by frequency.
                    if (pnxy.Freq > SA.EndFrequency) break;
                }
            }
            catch (Exception x)
            {
                log("Overlay Error : " + x.Message.ToString() + " trace " + x.StackTrace);
                // A failed draw discards the image and skips the overdraw pass.
                if (drawTo.Equals(_overlay)) _overlay = null;
                drawTo = null;
            }

            if (drawTo != null)
            {
                // overdraw process
                float numOfRepeatsPerPixel = 0;
                // When there is more than one screen pixel per data point, the image is stamped
                // shifted right, and also left at 3 or more, to fill gaps between columns. A width
                // of 1000 with 400 points gives 2.5, so Math.Round(2.5) = 2 stamps to the right. A
                // width of 1200 gives 3, split 1.5 each way, so 2 stamps on each side.
                if (specRect.Width > 0) numOfRepeatsPerPixel = ((float)specRect.Width / (float)SA.PointsCount);
                if (numOfRepeatsPerPixel > 1f)
                {
                    Bitmap tmpImg = new Bitmap(drawTo);
                    gfx.Clip = new Region(new Rectangle(specRect.X, specRect.Y, specRect.Width + 1, specRect.Height + 1));
                    float numOfRepeatsPerPixelRight = numOfRepeatsPerPixel;
                    float numOfRepeatsPerPixelLeft = 0;
                    if (numOfRepeatsPerPixel >= 3)
                    {
                        numOfRepeatsPerPixelLeft = numOfRepeatsPerPixelRight = numOfRepeatsPerPixel / 2f;
                    }

                    for (int i = 0; i < Math.Round(numOfRepeatsPerPixelRight, 0); i++)
                    {
                        gfx.DrawImage(tmpImg, new Point(i + 1, 0));
                        log("ovedraw right");
                    }


                    if (numOfRepeatsPerPixelLeft > 0)
                    {
                        for (int i = 0; i < Math.Round(numOfRepeatsPerPixelLeft); i++)
                        {
                            gfx.DrawImage(tmpImg, new Point(-1 * (i + 1), 0));

                            log("ovedraw left");
                        }
                    }

                    log("Overdraw : Right = " + numOfRepeatsPerPixelRight + " Left = " + numOfRepeatsPerPixelLeft);
                    tmpImg.Dispose();
                }


            }
            gfx.Dispose();
            // Abortable draws are the thread-counted ones. Non-abortable draws report completion
            // through _overlayProgress instead. A finished worker image is shown only from here
            // on, so a paint never draws a bitmap the worker is still drawing on.
            if (allowAbort && drawTo != null) _overlay = (Bitmap)drawTo;
            if (allowAbort) _activeOverlayThreads--;
            // A non-abortable draw signals completion by setting progress to PointsCount.
            if (!allowAbort) _overlayProgress = (int)SA.PointsCount;
        }

        /// <summary>
        /// Used by thread, call drawOverlay method.
        /// </summary>
        /// <param name="arg">Array contain width, height,rectangle</param>
        private void procUpdateOverlay(object arg)
        {
            try
            {

                // arg holds boxed width and height ints plus the spectrum Rectangle, in that
                // order.
                Bitmap overlay = new Bitmap((int)((object[])arg)[0], (int)((object[])arg)[1]);
                Rectangle specRect = (Rectangle)((object[])arg)[2];
                // Records the span, power range, area size and curve count this overlay image is
                // being drawn for.
                _overlayParams = new float[] { SA.StartFrequency, SA.EndFrequency, SA.MinimumPower, SA.MaximumPower, specRect.Width, specRect.Height, SA.Overlay.CurveCount };
                drawOverlay(overlay, specRect, true);
            }
            catch (Exception x)
            {
                log("Overlay update error : " + x.ToString());
                _overlay = null;
                // On failure, the overlay and its recorded parameters are cleared, and the worker
                // count is decremented so abortOverlayDrawProcess does not wait on this thread.
                _overlayParams = new float[8];
                _activeOverlayThreads--;
            }
        }
    }
}
