/*
 * Turns mouse input on the spectrum display into edits of markers, sweep range, power marker and
 * reference line, and renders the display into an export image. MouseDown either selects a marker
 * icon or starts tracking for the property in edit. MouseMove updates that tracking, and MouseUp
 * converts the tracked screen X back to a step-rounded frequency and writes it to its target. The
 * handlers share three fields: _mouseDownPos is a pending click, _trackingPos is a single dragged
 * line, and _trackingPoly holds the two edges of a dragged range. The export methods redraw the
 * same layers into a fixed-size bitmap or metafile, with File pens, under the buffer's write lock,
 * marshalling drawing onto the UI thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using System.Reflection;

namespace SpectrumAnalyzerControl
{
    public partial class SA_Display : UserControl,INotifyPropertyChanged
    {
        //variables------>>>>>
        #region Variables-------------------------------------------------
        public static String FREQ_CLICK_EVENT = "Frequency_in_edit";
        /// <summary>
        /// Passed as the property name to NotifyPropertyChanged by MouseDown when a left press
        /// lands on a visible marker icon; as a non-readonly static it is shared by every display
        /// instance.
        /// </summary>
        public static String MARKER_CLICK_EVENT = "Marker_in_edit";

        public static String[] HOLD_MODE_NAMES = { "Max Hold", "Min Hold","Min/Max Hold"};
        public static int[] INPUT_LENGTH = { 6, 6, 6, 6 };
        #endregion------------------------------------------------------
        //variables------<<<<<

        //general control events-------->>>>>>
        #region General Control events-------------------------------------------------------
        private void SA_Display_MouseDown(object sender, MouseEventArgs e)
        {
            // Each mouse handler returns here while SA.IsDetected is false, so no press, drag or
            // release changes any state until a device is detected.
            if (!this.SA.IsDetected)
                return;

            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                // The press position is kept as a pending click: MouseMove clears it once the
                // pointer enters the spectrum area or leaves the control, and MouseUp calls
                // frequencyClick only while it is still set.
                _mouseDownPos.X = e.X;
                _mouseDownPos.Y = e.Y;
               
                foreach (var item in Markers)
                {
                    // Markers of type None, and markers whose frequency lies outside the current
                    // start–stop range, have no icon on screen, so they can't be hit.
                    if (item.Type == Marker.None) continue;
                    if (item.LocationOnSpectrum.X < SA.StartFrequency ||
                         item.LocationOnSpectrum.X > SA.EndFrequency)
                        continue;

                    Point pScr = this.specPointToScreen(item.LocationOnSpectrum, _buffer.SpectrumArea);
                    bool top = item.LocationOnSpectrum.Y >= _buffer.MaxMarkerLevel;
                    // The hit box is 2×_markerSize wide, centred on the marker, and 3×_markerSize
                    // tall. It lies below the point when the marker level is at or above
                    // MaxMarkerLevel, and above it otherwise; with _markerSize 8 and a marker at
                    // (100, 50) below that level, the box spans x 92–108 and y 26–50.
                    var rt = new Rectangle(pScr.X - (int)_markerSize, pScr.Y - (top ? 0 : (int)_markerSize * 3), (int)_markerSize * 2, (int)_markerSize * 3);
                    if (rt.Contains(_mouseDownPos))
                    {
                        // The marker's Index is cast straight to SAProperty. Clearing the pending
                        // click and returning keep the same press from also becoming a frequency
                        // click or the start of a drag.
                        PropertyInEdit = (SAProperty)item.Index;
                        _mouseDownPos = Point.Empty;
                        NotifyPropertyChanged(MARKER_CLICK_EVENT);
                        return;
                    }
                }
            }

            // Tracking starts only for a left press inside the spectrum area while a property is
            // in edit; a left press elsewhere with a property in edit clears any tracking left
            // over.
            if (e.Button == System.Windows.Forms.MouseButtons.Left && _propertyInEdit != SAProperty.None)
            {
                var specArea = _buffer.SpectrumArea;
                if (specArea.Contains(new Point(e.X, e.Y)))
                {
                    // Clearing the pending click here means a press inside the spectrum area never
                    // reaches frequencyClick on release, only the drag logic.
                    _mouseDownPos = Point.Empty;
                    switch (_propertyInEdit)
                    {
                        case SAProperty.M1:
                        case SAProperty.M2:
                        case SAProperty.M3:
                        case SAProperty.M4:
                        case SAProperty.M5:
                        case SAProperty.M6:
                        case SAProperty.M7:
                        case SAProperty.M8:
                        case SAProperty.M9:
                        case SAProperty.M10:
                            
                            // All three handlers index Markers with (int)_propertyInEdit - 1, and
                            // only a marker of type FREQ can be dragged; other marker types leave
                            // the tracking fields as they were.
                            if (Markers[((int)_propertyInEdit) - 1].Type == Marker.FREQ)
                            {
                                _trackingPos = this.getTrackingPositionFromMouse(e.X, e.Y, true, specArea);
                                _trackingPoly = new PointF[0];
                            }
                            
                            break;
                         case SAProperty.Center:
                            case SAProperty.Start:
                        case SAProperty.Stop:
                        case SAProperty.PMFreq:
                        case SAProperty.RefLineFreq:
                            
                            // These properties are dragged as a single vertical line: _trackingPos
                            // holds the point and the polygon is emptied, so MouseUp knows which
                            // form to read.
                            _trackingPos = this.getTrackingPositionFromMouse(e.X, e.Y, true, specArea);
                            _trackingPoly = new PointF[0];
                            break;
                        case SAProperty.Span:
                        case SAProperty.PMBW:
                            _trackingPos = PointF.Empty;
                            var p = this.getTrackingPositionFromMouse(e.X, e.Y, true, specArea);
                            // Span and PMBW track a range instead: four points forming two
                            // vertical lines, bottom to top of the area, both starting at the
                            // press X. Entries 0–1 stay as the anchor edge, MouseMove moves
                            // entries 2–3, and MouseUp reads X from entries 0 and 2.
                            _trackingPoly = new PointF[]{
                                new PointF(p.X, specArea.Y + specArea.Height),
                                new PointF(p.X, specArea.Y), new PointF(p.X, specArea.Y),
                                new PointF(p.X, specArea.Y + specArea.Height)
                            };
                            break;
                        default:
                            // Any other property has no drag behaviour, so both tracking fields
                            // are cleared.
                            _trackingPos = PointF.Empty;
                            _trackingPoly = new PointF[0];
                            break;
                    }
                }
                else
                {
                    _trackingPos = PointF.Empty;
                    _trackingPoly = new PointF[0];
                }
            }
        }
        private void SA_Display_MouseUp(object sender, MouseEventArgs e)
        {
            if (!this.SA.IsDetected)
                return;
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                var specArea = _buffer.SpectrumArea;
                // A release outside the control throws the drag away; a release inside with a
                // pending click, meaning the press was outside the spectrum area and the pointer
                // never moved into it, goes to frequencyClick.
                if (!this.ClientRectangle.Contains(new Point(e.X, e.Y)))
                {
                    _trackingPos = PointF.Empty;
                    _trackingPoly = new PointF[0];
                }
                else if (_mouseDownPos.IsEmpty == false)
                    this.frequencyClick(new Point(e.X, e.Y));

                // Nothing is applied unless MouseDown and MouseMove left a tracked point or range.
                // Each case converts screen X back to a frequency with pointFromScreen and snaps
                // it with roundToSAStep before writing it.
                if (_trackingPos.IsEmpty == false || _trackingPoly.Length > 0)
                {
                    switch (_propertyInEdit)
                    {
                        case SAProperty.M1:
                        case SAProperty.M2:
                        case SAProperty.M3:
                        case SAProperty.M4:
                        case SAProperty.M5:
                        case SAProperty.M6:
                        case SAProperty.M7:
                        case SAProperty.M8:
                        case SAProperty.M9:
                        case SAProperty.M10:
                            if (Markers[((int)_propertyInEdit) - 1].Type == Marker.FREQ)
                            {
                                // The marker is placed again at the snapped frequency, using the
                                // current buffer points and SA.FrequencyStep truncated to int.
                                Markers[(int)_propertyInEdit - 1].set(Marker.FREQ,
                                                                this.roundToSAStep(this.pointFromScreen(_trackingPos, specArea).X),
                                                                _buffer.Points, (int)SA.FrequencyStep);
                                // IsReady is cleared after moving a marker, and both export
                                // methods skip all spectrum content while it is false.
                                _buffer.IsReady = false;
                            }                   
                            break;
                        case SAProperty.Stop:
                            // Start, stop and center are written straight to SA, and setAxisUnits
                            // then runs for the new range.
                            SA.EndFrequency = this.roundToSAStep(this.pointFromScreen(_trackingPos, specArea).X);
                            setAxisUnits();
                            break;
                        case SAProperty.Start:
                            SA.StartFrequency = this.roundToSAStep(this.pointFromScreen(_trackingPos, specArea).X);
                            setAxisUnits();
                            break;
                        case SAProperty.Center:
                            SA.CenterFrequency = this.roundToSAStep(this.pointFromScreen(_trackingPos, specArea).X);
                            setAxisUnits();
                            break;
                        case SAProperty.PMBW:
                            // The two edges can come in either order depending on drag direction,
                            // so the width uses Math.Abs and the lower edge is whichever value is
                            // smaller.
                            var minFreq = this.roundToSAStep(this.pointFromScreen(_trackingPoly[0], specArea).X);
                            var maxFreq = this.roundToSAStep(this.pointFromScreen(_trackingPoly[2], specArea).X);
                        
                            // The centre is the midpoint of the drag in every branch. The width is
                            // capped at 17000000 and raised to 2000 when narrower, except that
                            // Sub3 and V2 keep a narrow width as dragged. Edges 1000000 and
                            // 1010000 give centre 1005000 and width 10000; edges 0 and 20000000
                            // give centre 10000000 with the width capped at 17000000.
                            if( Math.Abs(maxFreq - minFreq) > 17000000)
                            {
                                _powerMarkerFreq = (Math.Abs(maxFreq - minFreq) / 2) +
                                (minFreq > maxFreq ? maxFreq : minFreq);
                                _powerMarkerBw = 17000000;
                            }
                            else if (Math.Abs(maxFreq - minFreq) < 2000)
                            {
                                _powerMarkerFreq = (Math.Abs(maxFreq - minFreq) / 2) +
                                (minFreq > maxFreq ? maxFreq : minFreq);
                                if (SA.Family == SpectrumFamily.Sub3.ToString() ||
                                    SA.Family == SpectrumFamily.V2.ToString())
                                    _powerMarkerBw = Math.Abs(maxFreq - minFreq);
                                else
                                    _powerMarkerBw = 2000;
                            }
                            else
                            {
                                _powerMarkerFreq = (Math.Abs(maxFreq - minFreq) / 2) +
                                (minFreq > maxFreq ? maxFreq : minFreq);
                                _powerMarkerBw = Math.Abs(maxFreq - minFreq);
                            }
                            // _powerMarkerFreqChanged is raised after every PMBW and PMFreq update
                            // from a drag.
                            _powerMarkerFreqChanged = true;
                            break;
                        case SAProperty.PMFreq:

                            _powerMarkerFreq = this.roundToSAStep(this.pointFromScreen(_trackingPos, specArea).X);
                            // The power marker centre is kept at least 1000 inside both ends of
                            // the sweep; with StartFrequency 100000, a drag to 100500 is stored as
                            // 101000.
                            if (_powerMarkerFreq < SA.StartFrequency + 1000)
                                _powerMarkerFreq = (int)SA.StartFrequency + 1000;
                            else if (_powerMarkerFreq > SA.EndFrequency - 1000)
                                _powerMarkerFreq = (int)SA.EndFrequency - 1000;

                            // In power marker mode 0, adjustPmMarkerCenter runs on the already
                            // clamped centre.
                            if (_powerMarkerMode == 0)
                                this.adjustPmMarkerCenter();
                            _powerMarkerFreqChanged = true;
                            break;
                        case SAProperty.RefLineFreq:
                            // Only the reference line's frequency moves; its current level is
                            // passed back unchanged. Without a RefLine the drag has no effect.
                            if (SA.RefLine != null)
                                this.SA.setMask(this.roundToSAStep(this.pointFromScreen(_trackingPos, specArea).X), SA.RefLine.LocationOnSpectrum.Y);
                            break;
                        case SAProperty.Span:
                            if (_trackingPoly.Length != 0)
                            {
                                var p1 = this.roundToSAStep(this.pointFromScreen(_trackingPoly[0], specArea).X);
                                var p2 = this.roundToSAStep(this.pointFromScreen(_trackingPoly[2], specArea).X);

                                // A range narrower than SA.MinimumSpan is widened evenly around
                                // its midpoint: edges 1000 and 1400 with MinimumSpan 1000 give
                                // centre 1200, then 700 and 1700.
                                if (Math.Abs(p1 - p2) < SA.MinimumSpan)
                                {
                                    var center = (p1 + p2) / 2;
                                    p1 = center - (int)(SA.MinimumSpan / 2);
                                    p2 = center + (int)(SA.MinimumSpan / 2);
                                }

                                // setStartToEndAndAdjust always receives the lower edge first,
                                // whatever direction the drag went.
                                if (p1 > p2)
                                    SA.setStartToEndAndAdjust(p2, p1);
                                else
                                    SA.setStartToEndAndAdjust(p1, p2);

                                // With auto RBW, the new span chooses the resolution bandwidth
                                // from a per-family table; for Sub3 a span of 12000 falls in the
                                // 10000 band and gives 100. For V2, spans below 5 leave the value
                                // unchanged, and other families are not touched.
                                if (SA.RbwAuto)
                                {
                                    if (SA.Family == SpectrumFamily.Sub3.ToString())
                                    {
                                        if (SA.Span >= 30000)
                                            SA.ResolutionBandwidth = 300;
                                        else if (SA.Span >= 10000)
                                            SA.ResolutionBandwidth = 100;
                                        else if (SA.Span >= 3000)
                                            SA.ResolutionBandwidth = 30;
                                        else
                                            SA.ResolutionBandwidth = 10;

                                    }
                                    else if (SA.Family == SpectrumFamily.V2.ToString())
                                    {
                                        if (SA.Span >= 100000)
                                            SA.ResolutionBandwidth = 1000;
                                        else if (SA.Span >= 30000)
                                            SA.ResolutionBandwidth = 300;
                                        else if (SA.Span >= 15)
                                            SA.ResolutionBandwidth = 100;
                                        else if (SA.Span >= 5)
                                            SA.ResolutionBandwidth = 30;
                                    }
                                }
                                // VBW is derived from the RBW just chosen, so this block must stay
                                // after the RBW one. Sub3 maps 300, 100 and 30 to a tenth of the
                                // RBW and anything else to 1; V2 maps 1000 to 100, 300 to 30 and
                                // anything else to 10.
                                if (SA.VbwAuto)
                                {
                                    if (SA.Family == SpectrumFamily.Sub3.ToString())
                                    {
                                        if (SA.ResolutionBandwidth == 300)
                                            SA.VideoBandwidth = 30;
                                        else if (SA.ResolutionBandwidth == 100)
                                            SA.VideoBandwidth = 10;
                                        else if (SA.ResolutionBandwidth == 30)
                                            SA.VideoBandwidth = 3;
                                        else
                                            SA.VideoBandwidth = 1;

                                    }
                                    else if (SA.Family == SpectrumFamily.V2.ToString())
                                    {
                                        if (SA.ResolutionBandwidth == 1000)
                                            SA.VideoBandwidth = 100;
                                        else if (SA.ResolutionBandwidth == 300)
                                            SA.VideoBandwidth = 30;
                                        else 
                                            SA.VideoBandwidth = 10;
                                    }
                                }
                                
                                // setAxisUnits runs only after the range, and any automatic
                                // bandwidth change, have been applied.
                                this.setAxisUnits();
                            }
                            break;
                    }
                    
                }
                // Tracking is cleared after every left release. PropertyInEdit is assigned its
                // current value, so the selected property stays in edit for the next drag.
                _trackingPos = PointF.Empty;
                _trackingPoly = new PointF[0];
                PropertyInEdit = _propertyInEdit;
            }
        }
        private void SA_Display_MouseMove(object sender, MouseEventArgs e)
        {
            if (!this.SA.IsDetected)
                return;
            // A pending click is cancelled as soon as the pointer moves into the spectrum area or
            // out of the control, even with no button held.
            if (!this._mouseDownPos.IsEmpty)
            {
                if (_buffer.SpectrumArea.Contains(new Point(e.X, e.Y)) || !this.ClientRectangle.Contains(new Point(e.X, e.Y)))
                {
                    _mouseDownPos = Point.Empty;
                }
            }
            if (e.Button == MouseButtons.Left && (_propertyInEdit != SAProperty.None))
            {
                var specArea = _buffer.SpectrumArea;

                // Dragging outside the control drops the pending click and all tracking, so the
                // update below is skipped and MouseUp applies nothing.
                if (!this.ClientRectangle.Contains(new Point(e.X, e.Y)))
                {
                    _mouseDownPos = Point.Empty;
                    _trackingPos = PointF.Empty;
                    _trackingPoly = new PointF[0];
                }
                // Only a drag whose tracking was started in MouseDown is updated, so holding the
                // button and moving in from outside the spectrum area does nothing.
                if (_trackingPos.IsEmpty == false || _trackingPoly.Length != 0)
                {

                    switch (_propertyInEdit)
                    {
                        case SAProperty.M1:
                        case SAProperty.M2:
                        case SAProperty.M3:
                        case SAProperty.M4:
                        case SAProperty.M5:
                        case SAProperty.M6:
                        case SAProperty.M7:
                        case SAProperty.M8:
                        case SAProperty.M9:
                        case SAProperty.M10:
                            // Marker dragging follows the same FREQ-only rule as MouseDown.
                            if (Markers[((int)_propertyInEdit) - 1].Type == Marker.FREQ)
                            {
                                _trackingPos = this.getTrackingPositionFromMouse(e.X, e.Y, true, specArea);
                                _trackingPoly = new PointF[0];
                            }
                            break;
                        case SAProperty.Start:
                        case SAProperty.Stop:
                        case SAProperty.Center:
                        case SAProperty.PMFreq:
                        case SAProperty.RefLineFreq:
                            _trackingPos = this.getTrackingPositionFromMouse(e.X, e.Y, true, specArea);
                            _trackingPoly = new PointF[0];
                            break;
                        case SAProperty.Span:
                        case SAProperty.PMBW:
                            _trackingPos = PointF.Empty;
                            // Only the moving edge, entries 2 and 3, follows the pointer; the
                            // anchor edge set in MouseDown stays where the press was.
                            if (_trackingPoly.Length != 0)
                            {
                                var p = this.getTrackingPositionFromMouse(e.X, e.Y, true, specArea);
                                _trackingPoly[2] = new PointF(p.X, specArea.Y);
                                _trackingPoly[3] = new PointF(p.X, specArea.Y + specArea.Height);
                            }
                            break;
                        default:
                            _trackingPos = PointF.Empty;
                            _trackingPoly = new PointF[0];
                            break;
                    }
                }
            }
            else
            {
                // With no left button or no property in edit, tracking is cleared. When the
                // overlay has curves, the pointer position is stored in _mousePosition, or emptied
                // when its rounded coordinates fall outside the spectrum area.
                _trackingPos = PointF.Empty;
                _trackingPoly = new PointF[0];
                if (this.SA.Overlay != null && this.SA.Overlay.CurveCount > 0)
                {
                    var specArea = _buffer.SpectrumArea;
                    var mPos = this.getTrackingPositionFromMouse(e.X, e.Y, false, specArea);
                    if (Math.Round(mPos.X, 0) > specArea.X + specArea.Width ||
                       Math.Round(mPos.X, 0) < specArea.X ||
                       Math.Round(mPos.Y, 0) < specArea.Y ||
                       Math.Round(mPos.Y, 0) > specArea.Y + specArea.Height)
                        _mousePosition = PointF.Empty;
                    else _mousePosition = mPos;
                }
            }
        }
        private void SA_Display_MouseLeave(object sender, EventArgs e)
        {
            // Leaving the control clears the pending click and all tracking, so a later release
            // can't apply a half-finished drag.
            _mouseDownPos = Point.Empty;
            _trackingPos = PointF.Empty;
            _trackingPoly = new PointF[0];
        }
        #endregion---------------------------------------------------------------------------
        //general control events<<<<<<<<


        //implementations -------->>>>>
        #region Implementations---------------------------------------------------------------
        /// <summary>
        /// Renders the current spectrum display into a bitmap, tagged with GPS data when a position is given
        /// </summary>
        /// <param name="time">time stamp text drawn below the spectrum</param>
        /// <param name="lat">latitude, NaN when unknown</param>
        /// <param name="lng">longitude, NaN when unknown</param>
        /// <param name="alt">altitude</param>
        public Bitmap getSpectrumImageForFile(String time, double lat, double lng, double alt)
        {
            // File pens and brushes are set for the whole render, and Dark is set again on both
            // the success and the error path, whatever style was active before the call.
            this.setPensAndBrushes(SpectrumStyle.File);

            // Overlay state is reset first, so this export never composites an overlay bitmap left
            // over from an earlier render.
            this._exportOverlay = null;
            this._overlayProgress = 0;

            Size imgSize = new Size(1024, 768);
            // The canvas is a fixed 1024×768 with the spectrum area at (40, 65) sized 964×638,
            // which leaves a strip below the area, bottom edge at y 703, for the time stamp.
            Rectangle _specRect = new Rectangle(40, 65, imgSize.Width - 60, imgSize.Height - 130);

            try
            {
                Bitmap fileImg = new Bitmap(imgSize.Width, imgSize.Height);
                if (SA.Overlay != null)
                    this._exportOverlay = new Bitmap(imgSize.Width, imgSize.Height);
                else
                    _exportOverlay = null;

                using (Graphics grfx = Graphics.FromImage(fileImg))
                {
                    grfx.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
                    // The buffer's write lock is held while its points, path and reference line
                    // are read and swapped. Drawing is marshalled onto the UI thread with Invoke,
                    // which blocks until each delegate finishes.
                    lock (_buffer.WriteLock)
                    {
                        // Any overlay drawing in progress is stopped before the overlay is drawn
                        // again into the export bitmap.
                        this.abortOverlayDrawProcess();
                        this.Invoke(new MethodInvoker(() =>
                        {
                            createGrid(grfx, _specRect, imgSize);
                        }));

                        if (this.SA.IsDetected && _buffer.IsReady)
                        {
                            // getPowerInBand returns an object array, read here as two ints, two
                            // floats and a bool. The bandwidth indicator is drawn beneath the
                            // trace only when entry 4 is true or the power marker mode is 0; the
                            // power marker itself is drawn whenever the array is not null.
                            var pInBand = getPowerInBand(_specRect);
                            if (pInBand != null)
                            {
                                if ((bool)pInBand[4] || _powerMarkerMode == 0)
                                {
                                    this.Invoke(new MethodInvoker(() =>
                                        {
                                            this.drawBwIndicator(grfx, (int)pInBand[0], (int)pInBand[1],
                                            (float)pInBand[2],
                                            (float)pInBand[3], (bool)pInBand[4], _specRect);
                                        }));
                                }
                            }

                            // The copy leaves the live path untouched. Its first Points.Length
                            // entries are replaced by coordinates scaled to the export rectangle
                            // and the rest are kept, so PathPoints must be at least as long as
                            // Points, and GraphicsPath needs PathTypes to match PathPoints in
                            // length.
                            var p = new PointF[_buffer.PathPoints.Length];
                            _buffer.PathPoints.CopyTo(p, 0);
                            for (int n = 0; n < _buffer.Points.Length; n++)
                                p[n] = this.specPointToScreen(_buffer.Points[n], _specRect);

                            var spectrumLine = new GraphicsPath(p, _buffer.PathTypes);

                            GraphicsPath maskBackup = null;
                            // The buffer's reference line is swapped for one rebuilt in export
                            // coordinates and put back right after drawSpectrum, so the live
                            // display keeps its own path. A line with fewer than two display
                            // points gives an empty path.
                            if (SA.RefLine != null && SA.RefLine.Visible)
                            {
                                maskBackup = this._buffer.RefLine;
                                var path = new GraphicsPath();
                                for (int i = 1; i < SA.RefLine.DisplayPoints.Length; ++i)
                                {
                                    path.AddLine(specPointToScreen(SA.RefLine.DisplayPoints[i - 1], _specRect),
                                    specPointToScreen(SA.RefLine.DisplayPoints[i], _specRect));
                                }
                                this._buffer.RefLine = path;
                            }

                            // The overlay goes into its own bitmap and is drawn onto the canvas
                            // first, so the trace and markers land on top of it.
                            if (this._exportOverlay != null)
                                this.drawOverlay(this._exportOverlay, _specRect, false);

                            this.Invoke(new MethodInvoker(() =>
                            {
                                if (this._exportOverlay != null)
                                    grfx.DrawImage(this._exportOverlay, new Point(0, 0));

                                // The min/max hold image is built for the export size and set to
                                // null after the trace is drawn, so it is not kept.
                                this.drawMinMaxHoldImage(_specRect, imgSize.Width, imgSize.Height);

                                this.drawSpectrum(grfx, _specRect, spectrumLine, 0);
                                if (maskBackup != null)
                                        this._buffer.RefLine = maskBackup;
                                _minMaxHoldImg = null;

                                this.drawMarkerIconsOnSpectrum(grfx, _specRect);
                                this.drawAvgMessage(grfx, _specRect);
                                this.drawOvldMessage(grfx, _specRect);
                                // _markerLabelsDrawn restarts at zero before the marker info area
                                // is drawn.
                                _markerLabelsDrawn = 0;
                                this.drawMarkerInfoArea(grfx, _specRect);
                                if (pInBand != null)
                                {
                                    this.drawPowerMarker(grfx, (int)pInBand[0], (int)pInBand[1],
                                     (float)pInBand[2], (float)pInBand[3], (bool)pInBand[4], _specRect);
                                }

                                this.drawOffsetMsg(grfx, _specRect);
                                // Here the V2 test binds only to the 5925000–20000000 range; the
                                // 2000000–8000000 and 24000000–43000000 ranges match any family. A
                                // match draws drawRVMessages, drawAttmsg, drawREFmsg and
                                // drawLNAmsg, and anything else draws drawSignalIDmsg. A
                                // non-numeric parameter makes Convert.ToInt32 throw; the exception
                                // comes back through Invoke, and the method returns null.
                                if (SA.Family == SpectrumFamily.Sub3.ToString() ||
                                    (SA.Family == SpectrumFamily.V2.ToString() &&
                                    Convert.ToInt32(SA.parameters[SAParam.MinFrequency]) >= 5925000 &&
                                    Convert.ToInt32(SA.parameters[SAParam.MaxFrequency]) <= 20000000) ||
                                    (Convert.ToInt32(SA.parameters[SAParam.MinFrequency]) >= 2000000 &&
                                    Convert.ToInt32(SA.parameters[SAParam.MaxFrequency]) <= 8000000) ||
                                    (Convert.ToInt32(SA.parameters[SAParam.MinFrequency]) >= 24000000 &&
                                    Convert.ToInt32(SA.parameters[SAParam.MaxFrequency]) <= 43000000))
                                {
                                   
                                    this.drawRVMessages(grfx, _specRect, (RBW)SA.ResolutionBandwidth, (VBW)SA.VideoBandwidth);
                                    this.drawAttmsg(grfx, _specRect);
                                    this.drawREFmsg(grfx, _specRect);
                                    this.drawLNAmsg(grfx, _specRect);
                                }
                                else
                                    this.drawSignalIDmsg(grfx, _specRect);

                                if (SA.Family == SpectrumFamily.V2.ToString())
                                {
                                    this.drawRVMessages(grfx, _specRect, (RBW)SA.ResolutionBandwidth, (VBW)SA.VideoBandwidth);
                                }
                                if (SA.Family != SpectrumFamily.V1.ToString())
                                    this.drawDetectormsg(grfx, _specRect);
                                this.drawMaskInfo(grfx, _specRect);
                                this.drawTrackingImages(grfx, _specRect);
                            }));
                        }
                    }
                    // The logo, time stamp and import file name are drawn last, on top of
                    // everything, even when the device is not detected or the buffer is not ready.
                    // The logo is a square of Height/12, 53 px here, and the time starts at
                    // (618.4, 718).
                    this.Invoke(new MethodInvoker(() =>
                    {
                        bool locked = SA.SAError != "";
                        if (SimpleSettings.AppSettings.ImageFileOptions != ImageFileOptions.NoLogo.ToString())
                            grfx.DrawImage(AppRes.CompanyLogo, _specRect.X + 5, _specRect.Y + 5, _specRect.Height / 12, _specRect.Height / 12);
                        // ResetClip ensures no clip region left on grfx hides the text drawn
                        // outside the spectrum area.
                        grfx.ResetClip();
                        grfx.DrawString(time, _markerInfoFont, _labelColorUnit, 
                            new PointF(_specRect.X + (_specRect.Width) * 0.6f,
                                        _specRect.Y + (_specRect.Height) + 15));
                        if (SA.ImportedMode)
                            grfx.DrawString(SA.ActiveImport.FileName, _markerInfoFont, _labelColorUnit, new PointF(10, 10));
                        grfx.Dispose();
                    }));
                }

                // Pens go back to Dark before tagging, so a tagging failure can't leave File style
                // set.
                this.setPensAndBrushes(SpectrumStyle.Dark);
                // GPS tags are written only when latitude and longitude are both numbers; altitude
                // alone never causes tagging.
                if (!Double.IsNaN(lat) && !Double.IsNaN(lng))
                {
                    try
                    {
                        byte[] latbytes = SMR.ExifGpsLocation(lat);
                        byte[] lngbytes = SMR.ExifGpsLocation(lng);
                        // PropertyItem has no public constructor in System.Drawing, so an item is
                        // borrowed from the logo image and rewritten for each GPS tag. SetPropertyItem
                        // stores the item's values at the time of the call, so reusing the same object
                        // for the next tag is fine. If the logo carries no property items, this index
                        // throws and the image is returned untagged.
                        var pi = AppRes.CompanyLogo.PropertyItems[0];
                        // Ids 1 to 6 are the EXIF GPS latitude reference, latitude, longitude
                        // reference, longitude, altitude reference and altitude tags; type 2 is
                        // ASCII, 5 is rational and 1 is a single byte.
                        pi.Id = 1; pi.Type = 2; pi.Len = 2;
                        pi.Value = Encoding.ASCII.GetBytes(SMR.getLatitudeDescriptor(lat));
                        fileImg.SetPropertyItem(pi);
                        // gps lat
                        pi.Id = 2; pi.Type = 5; pi.Len = latbytes.Length;
                        pi.Value = latbytes;
                        fileImg.SetPropertyItem(pi);
                        //lng des
                        pi.Id = 3; pi.Type = 2; pi.Len = 2;
                        pi.Value = Encoding.ASCII.GetBytes(SMR.getLongitudeDescriptor(lng));
                        fileImg.SetPropertyItem(pi);
                        // gps lng
                        pi.Id = 4; pi.Type = 5; pi.Len = lngbytes.Length;
                        pi.Value = lngbytes;
                        fileImg.SetPropertyItem(pi);
                        //alt ref
                        pi.Id = 5; pi.Type = 1; pi.Len = 1;
                        // The altitude reference is 0 only for a positive altitude; zero and
                        // negative altitudes both get 1.
                        pi.Value = new byte[] { alt > 0d ? (byte)0 : (byte)1 };
                        fileImg.SetPropertyItem(pi);
                        //alt
                        var numList = new List<byte>();
                        // Altitude is stored as one rational: the rounded absolute value over 1,
                        // each part as 4 bytes from BitConverter in machine byte order. For alt
                        // -12.6 this gives reference 1 and value 13/1.
                        numList.AddRange(BitConverter.GetBytes((UInt32)Math.Round(Math.Abs(alt))));
                        numList.AddRange(BitConverter.GetBytes((UInt32)1));
                        pi.Id = 6; pi.Type = 5; pi.Len = 8;
                        pi.Value = numList.ToArray();
                        fileImg.SetPropertyItem(pi);
                    }
                    catch (Exception ge)
                    {
                        // Mono's libgdiplus takes no property items on a drawn bitmap (PropertyNotSupported);
                        // the image is kept without the GPS tags.
                        log("GPS tags not stored in the image: " + ge.Message);
                    }
                }
                // Callers get null when rendering failed, and an image without GPS tags when only
                // tagging failed or no position was given.
                return fileImg;
            }
            catch (Exception e)
            {
                // The full exception text and stack trace are logged before falling back to Dark
                // style and returning null.
                log("Error while creating metafile for file. Error " + e.ToString() + " source : " + e.Source + " Trace : " + e.StackTrace);
                this.setPensAndBrushes(SpectrumStyle.Dark);
                return null;
            }
        }
        public MemoryStream getSpectrumImageStream(String time)
        {
            this.setPensAndBrushes(SpectrumStyle.File);
            Size imgSize = new Size(1024, 868);
            // The stream export uses a taller 1024×868 canvas with a 964×803 spectrum area that
            // reaches the canvas bottom, so the time stamp is placed at y 883, below the area.
            Rectangle _specRect = new Rectangle(40, 65, imgSize.Width - 60, imgSize.Height - 65);
            try
            {
                MemoryStream imgStream = new MemoryStream();
                Metafile fileImg;
                // The metafile is recorded into imgStream, using the screen's device context as
                // reference. The DC is only needed while the Metafile is being constructed, so it
                // is released right away.
                using (Graphics gx = Graphics.FromHwnd(IntPtr.Zero))
                {
                    IntPtr hdc = gx.GetHdc();
                    fileImg = new Metafile(imgStream, hdc);
                    gx.ReleaseHdc();
                }
                using (Graphics grfx = Graphics.FromImage(fileImg))
                {
                    grfx.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;

                    // The same lock and Invoke pattern as the bitmap export is used here.
                    lock (_buffer.WriteLock)
                    {
                        this.Invoke(new MethodInvoker(() =>
                        {
                            createGrid(grfx, _specRect, imgSize);
                        }));
                        if (this.SA.IsDetected && _buffer.IsReady)
                        {

                            var pInBand = getPowerInBand(_specRect);
                            if (pInBand != null)
                            {
                                if ((bool)pInBand[4] || _powerMarkerMode == 0)
                                {
                                    this.Invoke(new MethodInvoker(() =>
                                    {
                                        this.drawBwIndicator(grfx, (int)pInBand[0], (int)pInBand[1],
                                        (float)pInBand[2],
                                        (float)pInBand[3], (bool)pInBand[4], _specRect);
                                    }));
                                }
                            }
                            // Unlike the bitmap export, these messages are drawn beneath the
                            // trace, outside Invoke, and the UI-thread block below draws its own
                            // set of messages as well.
                            if (SA.Family == SpectrumFamily.Sub3.ToString())
                            {
                                this.drawRVMessages(grfx, _specRect, (RBW)SA.ResolutionBandwidth, (VBW)SA.VideoBandwidth);
                                this.drawLNAmsg(grfx, _specRect);
                            }
                            else
                                this.drawSignalIDmsg(grfx, _specRect);

                            if (SA.Family == SpectrumFamily.V2.ToString())
                            {
                                this.drawRVMessages(grfx, _specRect, (RBW)SA.ResolutionBandwidth, (VBW)SA.VideoBandwidth);
                            }
                            if (SA.Family != SpectrumFamily.V1.ToString())
                                this.drawDetectormsg(grfx, _specRect);

                            // The path copy is built as in the bitmap export, with the same length
                            // requirements on PathPoints and PathTypes.
                            var p = new PointF[_buffer.PathPoints.Length];
                            _buffer.PathPoints.CopyTo(p, 0);
                            for (int n = 0; n < _buffer.Points.Length; n++)
                                p[n] = this.specPointToScreen(_buffer.Points[n], _specRect);

                            var spectrumLine = new GraphicsPath(p, _buffer.PathTypes);

                            GraphicsPath maskBackup = null;
                            if (SA.RefLine != null && SA.RefLine.Visible)
                            {
                                maskBackup = this._buffer.RefLine;
                                var path = new GraphicsPath();
                                for (int i = 1; i < SA.RefLine.DisplayPoints.Length; ++i)
                                {
                                    path.AddLine(specPointToScreen(SA.RefLine.DisplayPoints[i - 1], _specRect),
                                    specPointToScreen(SA.RefLine.DisplayPoints[i], _specRect));
                                }
                                this._buffer.RefLine = path;
                            }

                            // Drawn anew for this image's rectangle, as the file export does.
                            this._exportOverlay = SA.Overlay != null ? new Bitmap(imgSize.Width, imgSize.Height) : null;
                            if (this._exportOverlay != null)
                                this.drawOverlay(this._exportOverlay, _specRect, false);

                            this.Invoke(new MethodInvoker(() =>
                            {
                                if (_exportOverlay != null)
                                    grfx.DrawImage(_exportOverlay, new Point(0, 0));

                                this.drawMinMaxHoldImage(_specRect, imgSize.Width, imgSize.Height);

                                this.drawSpectrum(grfx, _specRect, spectrumLine, 0);
                                if (maskBackup != null)
                                        this._buffer.RefLine = maskBackup;
                                _minMaxHoldImg = null;
                                _markerLabelsDrawn = 0;

                                this.drawMarkerIconsOnSpectrum(grfx, _specRect);
                                this.drawAvgMessage(grfx, _specRect);
                                this.drawOvldMessage(grfx, _specRect);
                                this.drawMarkerInfoArea(grfx, _specRect);
                                if (pInBand != null)
                                {
                                    this.drawPowerMarker(grfx, (int)pInBand[0], (int)pInBand[1],
                                     (float)pInBand[2], (float)pInBand[3], (bool)pInBand[4], _specRect);
                                }
                                this.drawOffsetMsg(grfx, _specRect);
                                // Here all three frequency ranges sit inside the V2 test, so only
                                // Sub3, or V2 with limits inside one of the ranges, draws the four
                                // drawRVMessages, drawAttmsg, drawREFmsg and drawLNAmsg outputs.
                                if (SA.Family == SpectrumFamily.Sub3.ToString() ||
                              (SA.Family == SpectrumFamily.V2.ToString() &&
                              ((Convert.ToInt32(SA.parameters[SAParam.MinFrequency]) >= 5925000 &&
                                  Convert.ToInt32(SA.parameters[SAParam.MaxFrequency]) <= 20000000) ||
                                  (Convert.ToInt32(SA.parameters[SAParam.MinFrequency]) >= 2000000 &&
                                  Convert.ToInt32(SA.parameters[SAParam.MaxFrequency]) <= 8000000) ||
                                  (Convert.ToInt32(SA.parameters[SAParam.MinFrequency]) >= 24000000 &&
                                  Convert.ToInt32(SA.parameters[SAParam.MaxFrequency]) <= 43000000))))
                                {
                                    this.drawRVMessages(grfx, _specRect, (RBW)SA.ResolutionBandwidth, (VBW)SA.VideoBandwidth);
                                    this.drawAttmsg(grfx, _specRect);
                                    this.drawREFmsg(grfx, _specRect);
                                    this.drawLNAmsg(grfx, _specRect);
                                }
                                else
                                    this.drawSignalIDmsg(grfx, _specRect);

                                if (SA.Family == SpectrumFamily.V2.ToString())
                                {
                                    this.drawRVMessages(grfx, _specRect, (RBW)SA.ResolutionBandwidth, (VBW)SA.VideoBandwidth);
                                }
                                if (SA.Family != SpectrumFamily.V1.ToString())
                                    this.drawDetectormsg(grfx, _specRect);
                                this.drawMaskInfo(grfx, _specRect);
                                this.drawTrackingImages(grfx, _specRect);
                            }));
                        }
                    }
                    // The logo, time stamp and import file name go on top last, as in the bitmap
                    // export, but without resetting the clip.
                    this.Invoke(new MethodInvoker(() =>
                    {
                        bool locked = SA.SAError != "";
                        if (SimpleSettings.AppSettings.ImageFileOptions != ImageFileOptions.NoLogo.ToString())
                            grfx.DrawImage(AppRes.CompanyLogo, _specRect.X + 5, _specRect.Y + 5, _specRect.Height / 12, _specRect.Height / 12);
                        grfx.DrawString(time, _markerInfoFont, _labelColorUnit, 
                            new PointF(_specRect.X + (_specRect.Width) * 0.6f,
                                        _specRect.Y + (_specRect.Height) + 15));
                        if (SA.ImportedMode)
                            grfx.DrawString(SA.ActiveImport.FileName, _markerInfoFont, _labelColorUnit, new PointF(10, 10));
                        
                        grfx.Dispose();
                    }));
                }
                // _overlayProgress is reset on both paths. The returned stream holds the recorded
                // metafile, and null means recording failed.
                _overlayProgress = 0;
                this.setPensAndBrushes(SpectrumStyle.Dark);
                return imgStream;
            }
            catch
            {
                log("Error while creating metafile for file");
                this.setPensAndBrushes(SpectrumStyle.Dark);
                _overlayProgress = 0;
                return null;
            }
        }
        #endregion------------------------------------------------------------------------
        //implementations <<<<<<

        #region Visual Studio staff
        protected override void Dispose(bool disposing)
        {
            // Designer-managed components are disposed only on an explicit Dispose, not from a
            // finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// This designer setup turns on double buffering and a transparent background, and attaches
        /// Load plus the four mouse handlers, so every press, move, release and leave on the
        /// control reaches the handlers above.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // SA_Display
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.BackColor = System.Drawing.Color.Transparent;
            this.DoubleBuffered = true;
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "SA_Display";
            this.Size = new System.Drawing.Size(644, 800);
            this.Load += new System.EventHandler(this.SA_Display_Load);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.SA_Display_MouseDown);
            this.MouseLeave += new System.EventHandler(this.SA_Display_MouseLeave);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.SA_Display_MouseMove);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.SA_Display_MouseUp);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
