/*
 * Paints the layers drawn on the spectrum grid of SA_Display: the trace with its hold image and
 * mask line, marker icons and readouts, and setting readouts such as REF, offset, attenuation, LNA
 * and detector. It also paints the overload, averaging and hold badges, timed and error banners,
 * and the mouse tracking labels. Most methods take the frame's Graphics and the grid rectangle
 * from getSpectrumRectangle, and read state from SA, _buffer and the edit fields _propertyInEdit,
 * _valueInEdit and _blinkOn. Marker icons write each marker's LocationOnSpectrum, which the marker
 * info area then reads. updateOverlay runs apart from painting: it starts a background thread that
 * builds the overlay image kept in _overlay.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using System.Threading;

namespace SpectrumAnalyzerControl
{
    /// <summary>
    /// Control that shows the SpectrumAnalyzer sweep graph.
    /// </summary>
    public partial class SA_Display : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Update the in-grid overlay image after setting spectrum style ot SpectrumStyle.Overlay
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="specRect"></param>
        public void updateOverlay(int width, int height, Rectangle specRect)
        {
            //remove Overlay
            if (SA.Overlay == null)
            {
                // Without an overlay source the cached image is dropped and no worker starts.
                _overlay = null;
                return;
            }

            //exit if empty curve
            if (SA.Overlay.CurveCount == 0)
            {
                _overlay = null;
                return;
            }
            //exit if nothing changed (or a worker is drawing it)
            if ((_overlay != null || _activeOverlayThreads > 0) && SA.StartFrequency == _overlayParams[0] && SA.EndFrequency == _overlayParams[1] && SA.MinimumPower == _overlayParams[2] && SA.MaximumPower == _overlayParams[3] && specRect.Width == _overlayParams[4] && specRect.Height == _overlayParams[5] && SA.Overlay.CurveCount == _overlayParams[6])
                return;
            // A new image is needed, so the stop flag is raised and any running worker is aborted
            // before the old image is discarded.
            _stopOverlayCalc = true;
            abortOverlayDrawProcess();
            _overlay = null;
            // With a zero or negative size no worker starts and _overlay stays null until a later
            // call passes a real size.
            if (width < 1 || height < 1)
                return;
            // The thread entry takes a single object, so width, height and the rectangle travel
            // together as an object array; as a background thread it does not keep the process
            // alive on exit.
            _overlayDrawProcess = new Thread(new ParameterizedThreadStart(procUpdateOverlay));
            _overlayDrawProcess.Name = "Overlay Draw Thread";
            _overlayDrawProcess.IsBackground = true;
            // The flag is cleared only after the old worker was aborted, so the new worker starts
            // with no pending stop request. The counter rises before Start, so the
            // unchanged-parameters check above already sees this worker as active.
            _stopOverlayCalc = false;
            _activeOverlayThreads++;
            _overlayDrawProcess.Start(new object[] { width, height, specRect });
        }


        /// <summary>
        /// Draws the spectrum path, the hold image, the mask line, the server status and the sweep cursor
        /// </summary>
        /// <param name="grfx"></param>
        /// <param name="_specRect"></param>
        /// <param name="spectrum"></param>
        private void drawSpectrum(Graphics grfx, Rectangle _specRect, GraphicsPath spectrum, int pos)
        {
            // Any exception while drawing is caught and ignored, so one failed frame does not stop
            // the rest of the paint.
            try
            {
                // stopdrawing skips the whole layer, including the server status and the sweep
                // cursor.
                if (SA.stopdrawing) return;
                // The lock on the shared path object is held while the trace and mask line are
                // drawn, so code that locks the same object cannot rebuild them mid-draw.
                lock (_buffer.SpectrumPath)
                {
                    if (SA.Overlay != null)
                    {
                        // With an overlay active the trace uses the overlay pen, and in File style
                        // a half-transparent 3 px halo in the same color is drawn over it.
                        grfx.DrawPath(_spectrumPenOverlay, spectrum);
                        if (_style == SpectrumStyle.File)
                        {
                            using (Pen halo = new Pen(Color.FromArgb(128, _spectrumPenOverlay.Color), 3f))
                            {
                                grfx.DrawPath(halo, spectrum);
                            }
                        }
                    }
                    else
                    {
                        // The min/max hold bitmap is drawn at the control origin, under the trace.
                        if (SA.HoldMode != ValueHoldMode.None && _minMaxHoldImg != null)
                        {
                            grfx.DrawImage(_minMaxHoldImg, new Point(0, 0));
                        }
                        Pen selectedPen = _spectrumPen;
                      
                        // Imported traces of type MaxHold skip the live path; other import types
                        // and live sweeps draw it.
                        if (!SA.ImportedMode)
                            grfx.DrawPath(selectedPen, spectrum);
                        else
                            if (SA.ActiveImport.TraceType != SCCImportTrace.MaxHold)
                                grfx.DrawPath(selectedPen, spectrum);
                    }
                    if (_buffer.RefLine.PointCount > 0)
                    {
                        // The clip is the grid grown by one pixel, so mask segments on the right
                        // and bottom edges stay visible. The clip remains set on grfx for
                        // everything drawn after it in this method.
                        Rectangle spectrumDrawingArea = new Rectangle(_specRect.X, _specRect.Y, _specRect.Width + 1, _specRect.Height + 1);
                        grfx.Clip = new Region(spectrumDrawingArea);
                        grfx.DrawPath(_maskPen, _buffer.RefLine);
                    }
                }
                // Server status appears only for live server-backed data, not for imported traces.
                if (SA.UseServer && !SA.ImportedMode)
                {
                    bool bad = false;
                    string status = string.Format("Reconnects: {0}  Latency: {1}ms", SA.server.reconnects.ToString(), SA.server.latency);
                    // Whole seconds since the last successful read. Above 10 the age is appended
                    // and the line switches to the error brush; for example, 12 seconds adds "Last
                    // responded 12 seconds ago".
                    int secondsSinceLastComm = (int)(DateTime.Now - SA.successfulRead).TotalSeconds;
                    if (secondsSinceLastComm>10)
                    {
                        //red color
                        status += " Last responded " + secondsSinceLastComm + " seconds ago";
                        bad = true;
                    }


                    // Both status lines sit 20 px in from the grid's left edge, at 60 and 80 px
                    // below its top.
                    float indent = 20;
                    grfx.DrawString(AppRes.DevicePrefix + " Server: " + SA.server.ipAddress, _saPropertyUnitFont, _unitBrush, new PointF(_specRect.X + indent, _specRect.Y + 60));
                    grfx.DrawString(status, _saPropertyUnitFont, bad ? _errorBrush : _unitBrush, new PointF(_specRect.X + indent, _specRect.Y + 80));
                }

                //draw cursor
                if (SimpleSettings.AppSettings.ShowSweepPosition && SA.SweepTime > .05 && !SA.ImportedMode)
                {
                    // The cursor marks the point before pos, clamped to 0; for example, pos 5
                    // draws at buffer point 4. It spans the full power range from MinimumPower to
                    // MaximumPower at that point's frequency.
                    int xpos = pos == 0 ? 0 : pos - 1;
                    grfx.DrawLine(_cursorPen, specPointToScreen(new Point(_buffer.Points[xpos].X, (int)(SA.MinimumPower)), _specRect), specPointToScreen(new Point(_buffer.Points[xpos].X, (int)(SA.MaximumPower)), _specRect));
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Draws a readout for each FREQ, MAX or MIN marker from the LocationOnSpectrum values set
        /// by drawMarkerIconsOnSpectrum, so the icons should be drawn first for the readouts to
        /// match the current frame.
        /// </summary>
        private void drawMarkerInfoArea(Graphics grfx, Rectangle _specRect)
        {
            // The scan stops at the first marker that has a type; if there is none, nothing is
            // drawn.
            bool markerPresent = false;
            foreach (SA_Marker am in Markers)
            {
                if (am.Type != Marker.None)
                {
                    markerPresent = true;
                    break;
                }
            }
            if (markerPresent)
                try
                {
                    PointF refPoint = new Point();
                    // Marker 0 is the reference for delta readouts. A marker shows a delta only
                    // when its Delta flag is set and the reference location is not the empty
                    // point.
                    refPoint = Markers[0].LocationOnSpectrum;
                    for (int i = 0; i < Markers.Count; i++)
                        switch (Markers[i].Type)
                        {
                            case Marker.FREQ:
                                drawMarkerInfo(grfx, i, Markers[i].LocationOnSpectrum, refPoint, _specRect, refPoint != Point.Empty && Markers[i].Delta);
                                break;
                            case Marker.MAX:
                                drawMarkerInfo(grfx, i, Markers[i].LocationOnSpectrum, refPoint, _specRect, refPoint != Point.Empty && Markers[i].Delta);
                                break;
                            case Marker.MIN:
                                drawMarkerInfo(grfx, i, Markers[i].LocationOnSpectrum, refPoint, _specRect, refPoint != Point.Empty && Markers[i].Delta);
                                break;
                        }
                }
                catch (Exception exp)
                {
                    // Errors are logged with message and stack trace instead of ending the paint.
                    log(exp.Message.ToString() + "\r\n" + exp.StackTrace);
                }
        }

        /// <summary>
        /// Moves every marker to its current spectrum point and draws its icon. Markers go from the
        /// last index to the first, so marker 0 is painted last and lies on top where icons
        /// overlap.
        /// </summary>
        private void drawMarkerIconsOnSpectrum(Graphics grfx, Rectangle _specRect)
        {
            bool markerPresent = false;
            foreach (SA_Marker am in Markers)
            {
                if (am.Type != Marker.None)
                {
                    markerPresent = true;
                    break;
                }
            }
            if (markerPresent)
                try
                {
                    for (int i = 0; i < Markers.Count; i++)
                    {
                        int reverseIndex = Markers.Count - i - 1;
                        switch (Markers[reverseIndex].Type)
                        {
                            case Marker.FREQ:
                                // A FREQ marker follows its buffer point by index, so it reads the
                                // level at a fixed frequency from sweep to sweep.
                                if (Markers[reverseIndex].FrequencyIndex > -1)
                                {
                                    Markers[reverseIndex].LocationOnSpectrum = _buffer.Points[Markers[reverseIndex].FrequencyIndex];
                                }
                                else
                                {
                                    // Not yet snapped to a point: the buffer is rebuilt to snap
                                    // it, and it is drawn once snapped.
                                    _buffer.IsReady = false;
                                    break;
                                }
                                // The last argument is true when the marker level reaches or
                                // passes _buffer.MaxMarkerLevel; MAX and MIN use a strict
                                // greater-than instead.
                                drawMarker(grfx, specPointToScreen(Markers[reverseIndex].LocationOnSpectrum, _specRect), 1, reverseIndex, _specRect, Markers[reverseIndex].LocationOnSpectrum.Y >= _buffer.MaxMarkerLevel);
                                break;
                            case Marker.MAX:
                                // A MAX marker jumps to the buffer's maximum peak each frame and
                                // draws with direction 1.
                                Markers[reverseIndex].LocationOnSpectrum = _buffer.MaxPeak;
                                drawMarker(grfx, specPointToScreen(Markers[reverseIndex].LocationOnSpectrum, _specRect), 1, reverseIndex, _specRect, Markers[reverseIndex].LocationOnSpectrum.Y > _buffer.MaxMarkerLevel);
                                break;
                            case Marker.MIN:
                                // A MIN marker follows the buffer minimum and draws with direction
                                // -1.
                                Markers[reverseIndex].LocationOnSpectrum = _buffer.Min;
                                drawMarker(grfx, specPointToScreen(Markers[reverseIndex].LocationOnSpectrum, _specRect), -1, reverseIndex, _specRect, Markers[reverseIndex].LocationOnSpectrum.Y > _buffer.MaxMarkerLevel);
                                break;
                        }
                    }
                }
                catch (Exception exp)
                {
                    log(exp.Message.ToString() + "\r\n" + exp.StackTrace);
                }
        }

        /// <summary>
        /// (this.Width - 40 - _rightMargin, this.Height - 130)
        /// </summary>
        /// <returns></returns>
        private Rectangle getSpectrumRectangle()
        {
            // The grid origin is fixed at (40, 65). For example, a 900x600 control with
            // _rightMargin 60 gives an 800x470 grid.
            return new Rectangle(40, 65, this.Width - 40 - _rightMargin, this.Height - 130);
        }

        private void drawREFmsg(Graphics grfx, Rectangle _specRect)
        {
            string prefix = "REF : ";
            // REF is derived from the gain chain as -40 - Gain + Attenuation + RefOffset, plus 20
            // unless Lna is 1. For example, Gain 10, Attenuation 20 and offset 0 give -30 dB with
            // Lna 1 and -10 dB otherwise.
            string REFVal = (-40 - SA.Gain + SA.Attenuation + SA.RefOffset + (SA.Lna == 1 ? 0 : 20)).ToString();
            string suffix = " dB";
            int totalwidth = getStringSize(prefix + REFVal, _unitFont).Width;
            // The text is right-aligned by its measured width, 10 px short of the grid width and
            // 25 px above the grid bottom.
            Point loc = new Point((_specRect.Width - totalwidth - 10), _specRect.Bottom - 25);

            grfx.SmoothingMode = SmoothingMode.AntiAlias;

            grfx.DrawString(prefix + REFVal + suffix, _saPropertyUnitFont, _REFBrush, loc);

            // REF depends on Gain, so the blinking edit outline goes around REF while Gain is in
            // edit.
            if (_propertyInEdit == SAProperty.Gain && _blinkOn)
            {
                int radius = 10;
                int inflation = 1;
                // The outline is the text box moved 2 px down, grown 1 px on each side, with 10 px
                // corners, in the color for the current edit state.
                Rectangle rect = new Rectangle(new Point(loc.X, loc.Y + 2), getStringSize(prefix + REFVal + suffix, _saPropertyUnitFont));
                rect.Inflate(inflation, inflation);
                grfx.DrawPath(new Pen(_propertyInEditColors[_propertyInEditState], 2), getRoundedRectangle(rect, radius));
            }

            // Smoothing is switched off again so later drawing on the shared Graphics is not
            // antialiased.
            grfx.SmoothingMode = SmoothingMode.None;
        }

        private void drawOffsetMsg(Graphics grfx, Rectangle _specRect)
        {
            Point Loc = new Point((_specRect.X + 20), (_specRect.Y + 135));
            // The offset line shows when an offset is set, or while RefOffset, MaxLevel or
            // MinLevel is in edit. For the two level edits, the same spot shows the level name and
            // its typed value in dBm instead of the offset.
            if (SA.RefOffset != 0 || _propertyInEdit == SAProperty.RefOffset || _propertyInEdit == SAProperty.MaxLevel || _propertyInEdit == SAProperty.MinLevel)
            {
                string prefix = "Offset : ";
                // While editing, the typed text in _valueInEdit replaces the stored value, so
                // partial input appears as entered.
                string value = _propertyInEdit == SAProperty.RefOffset ? _valueInEdit : SA.RefOffset.ToString();
                string suffix = " dB";
                if(_propertyInEdit == SAProperty.MaxLevel || _propertyInEdit == SAProperty.MinLevel)
                {
                    prefix = _propertyInEdit.ToString() + " : ";
                    value = _valueInEdit;
                    suffix = " dBm";
                }
                grfx.SmoothingMode = SmoothingMode.AntiAlias;

                grfx.DrawString(prefix + value + suffix, _saPropertyUnitFont, _errorBrush, Loc);

                if (_propertyInEdit == SAProperty.RefOffset || _propertyInEdit == SAProperty.MaxLevel || _propertyInEdit == SAProperty.MinLevel)
                    if (_blinkOn)
                    {
                        int radius = 10;
                        int inflation = 1;
                        Rectangle rect = new Rectangle(new Point(Loc.X, Loc.Y + 2), getStringSize(prefix + value + suffix, _saPropertyUnitFont));
                        rect.Inflate(inflation, inflation);
                        grfx.DrawPath(new Pen(_propertyInEditColors[_propertyInEditState], 2), getRoundedRectangle(rect, radius));
                    }

                grfx.SmoothingMode = SmoothingMode.None;
            }
        }

        private void drawAttmsg(Graphics grfx, Rectangle _specRect)
        {
            Point Loc = new Point((_specRect.X + 20), (_specRect.Y + 160));

            // Shown only for attenuation above zero or while it is in edit, 160 px below the grid
            // top and under the offset line at 135.
            if (SA.Attenuation > 0 || _propertyInEdit == SAProperty.Attenuation)
            {
                string prefix = "Att : ";
                string value = _propertyInEdit == SAProperty.Attenuation ? _valueInEdit : SA.Attenuation.ToString();
                string suffix = " dB";

                grfx.SmoothingMode = SmoothingMode.AntiAlias;

                grfx.DrawString(prefix + value + suffix, _saPropertyUnitFont, _errorBrush, Loc);

                if (_propertyInEdit == SAProperty.Attenuation && _blinkOn)
                {
                    int radius = 10;
                    int inflation = 1;
                    Rectangle rect = new Rectangle(new Point(Loc.X, Loc.Y + 2), getStringSize(prefix + value + suffix, _saPropertyUnitFont));
                    rect.Inflate(inflation, inflation);
                    grfx.DrawPath(new Pen(_propertyInEditColors[_propertyInEditState], 2), getRoundedRectangle(rect, radius));
                }

                grfx.SmoothingMode = SmoothingMode.None;
            }
        }
        private void drawGainmsg(Graphics grfx, Rectangle _specRect)
        {
            // Drawn on every call, 300 px below the grid top, with the typed value while Gain is
            // in edit; its blink outline is drawn around REF instead.
            Point Loc = new Point((_specRect.X + 20), (_specRect.Y + 300));

            string prefix = "GAIN : ";
            string value = _propertyInEdit == SAProperty.Gain ? _valueInEdit : SA.Gain.ToString();
            string suffix = " dB (left for DEBUGGING)";

            grfx.SmoothingMode = SmoothingMode.AntiAlias;

            grfx.DrawString(prefix + value + suffix, _saPropertyUnitFont, _errorBrush, Loc);

            grfx.SmoothingMode = SmoothingMode.None;
        }


        private void drawMaskInfo(Graphics grfx, Rectangle _specRect)
        {
            // Nothing is drawn unless a mask exists and is visible.
            if (SA.RefLine == null)
                return;
            if (!SA.RefLine.Visible)
                return;
            Point Loc = new Point((_specRect.X + 20), (_specRect.Y + 230));
            string text = "";
            // The edit text is built first and drawn below the mask name at 245 px. For the level
            // edit, relative masks are labelled dBm and the others dB.
            if (_propertyInEdit == SAProperty.RefLineFreq)
                text = "Mask Center : " + _valueInEdit + " " + SA.Unit;
            else if (_propertyInEdit == SAProperty.RefLineLevel)
                text = SA.RefLine.IsRelative ? "Mask Level : " + _valueInEdit + " dBm" : "Mask Level : " + _valueInEdit + " dB";

            grfx.SmoothingMode = SmoothingMode.AntiAlias;
            // A mask name containing FROM is split: FROM is drawn by itself, and the rest of the
            // name goes 35 px to the right with every FROM removed.
            if (SA.RefLine.Name.Contains("FROM"))
            {
                grfx.DrawString("FROM", _saPropertyNameFont, _maskPen.Brush, Loc);
                Loc = new Point(Loc.X + 35, Loc.Y);
            }

            // Pass or Fail with the mask-to-spectrum delta appears only when status display is on
            // and the mask has compiled points; otherwise only the name is drawn in the success
            // color.
            if (_showMaskStatus)
            {
                if (SA.RefLine.CompiledPoints.Length != 0)
                {

                        if (_maskPassed)
                            grfx.DrawString(SA.RefLine.Name.Replace("FROM", "") + " : Pass (Δ " + SA.RefLine.MaskSpectrumDelta + " dB)", _saPropertyNameFont, _successBrush, Loc);
                        else
                            grfx.DrawString(SA.RefLine.Name.Replace("FROM", "") + " : Fail (Δ " + SA.RefLine.MaskSpectrumDelta + " dB)", _saPropertyNameFont, _errorBrush, Loc);

                }
                else
                {
                    grfx.DrawString(SA.RefLine.Name.Replace("FROM", ""), _saPropertyNameFont, _successBrush, Loc);
                }
            }
            else
            {
                grfx.DrawString(SA.RefLine.Name.Replace("FROM", ""), _saPropertyNameFont, _successBrush, Loc);
            }

            if (_propertyInEdit == SAProperty.RefLineFreq || _propertyInEdit == SAProperty.RefLineLevel)
            {
                Loc = new Point((_specRect.X + 20), (_specRect.Y + 245));
                grfx.DrawString(text, _saPropertyValueFont, _errorBrush, Loc);
                Size txtSize = getStringSize(text, _saPropertyValueFont);
                if (_blinkOn)
                {
                    int radius = 10;
                    int inflation = 1;
                    // The outline is 5% wider than the measured text.
                    Rectangle rect = new Rectangle(new Point(Loc.X, Loc.Y + 2), new Size((int)(txtSize.Width * 1.05), txtSize.Height));
                    rect.Inflate(inflation, inflation);
                    grfx.DrawPath(new Pen(_propertyInEditColors[_propertyInEditState], 2), getRoundedRectangle(rect, radius));
                }
            }
            grfx.SmoothingMode = SmoothingMode.None;
        }

        private void drawTemporaryMessages(Graphics grfx, Rectangle _specRect)
        {

            grfx.SmoothingMode = SmoothingMode.AntiAlias;

            // TemporaryMessage holds the text at index 0 and the remaining time at index 1. While
            // time remains, the banner is drawn and the time is reduced by _graphicsThreadTimeout,
            // so 3000 with a timeout of 100 lasts 30 drawn frames.
            if ((int)SA.TemporaryMessage[1] > 0)
            {
                Size tmpErrMsgSize = getStringSize(SA.TemporaryMessage[0].ToString(), _tmpErrorMsgFont);
                int cornerRadius = 15;
                int inflation = 5;

                grfx.SmoothingMode = SmoothingMode.AntiAlias;
                // The banner is 450 px wide, or 500 when the text contains kHz, and is centered in
                // the grid both ways. For example, an 800 px grid puts the 450 px box 175 px from
                // its left edge.
                Rectangle msgRect = new Rectangle(new Point(_specRect.X + (_specRect.Width - ((SA.TemporaryMessage[0].ToString().Contains("kHz") ? 500 : 450))) / 2, _specRect.Y + (_specRect.Height / 2) - (tmpErrMsgSize.Height / 2)), new Size((SA.TemporaryMessage[0].ToString().Contains("kHz") ? 500 : 450), tmpErrMsgSize.Height));
                //inflate by 5 px in each direction
                msgRect.Inflate(inflation, inflation);
                grfx.FillPath(_errorBrush, getRoundedRectangle(msgRect, cornerRadius));
                grfx.DrawString(SA.TemporaryMessage[0].ToString(), _tmpErrorMsgFont, _labelColorUnit, msgRect, _drawCenter);
         
                SA.TemporaryMessage[1] = (int)SA.TemporaryMessage[1] - _graphicsThreadTimeout;

                grfx.SmoothingMode = SmoothingMode.None;
            }
            grfx.SmoothingMode = SmoothingMode.None;
        }

        private void drawTrackingImages(Graphics grfx, Rectangle _specRect)
        {

            grfx.SmoothingMode = SmoothingMode.AntiAlias;

            // Only one tracking label is drawn, chosen in this order: a tracking line, a selection
            // polygon, the plain mouse frequency, then the overlay count under the mouse.
            if (!(_trackingPos.IsEmpty))
            {
                grfx.DrawLine(_trackingLinePen, new PointF(_trackingPos.X, (float)_specRect.Y), new PointF(_trackingPos.X, (float)(_specRect.Y + _specRect.Height)));

                drawFrequencyInfoAt(grfx, new string[] { SA.getFreqString(pointFromScreen(_trackingPos, _specRect).X, false) }, _trackingPos, true, _specRect, true);
            }
            else if (_trackingPoly.Length != 0)
            {

                grfx.FillPolygon(_trackingPolygonFillBrush, _trackingPoly);

                // Polygon points 0 and 2 give the two frequency edges. They are swapped when point
                // 0 lies at the higher frequency, so the range reads low to high.
                string[] freqRange = new string[] { SA.getFreqString(pointFromScreen(_trackingPoly[0], _specRect).X, false), SA.getFreqString(pointFromScreen(_trackingPoly[2], _specRect).X, false) };

                if (pointFromScreen(_trackingPoly[0], _specRect).X > pointFromScreen(_trackingPoly[2], _specRect).X)
                    freqRange = new string[] { SA.getFreqString(pointFromScreen(_trackingPoly[2], _specRect).X, false), SA.getFreqString(pointFromScreen(_trackingPoly[0], _specRect).X, false) };

                // The range label is anchored at point 2's x, at the grid's vertical middle.
                Point drawOn = new Point((int)_trackingPoly[2].X, (_specRect.Height / 2) + _specRect.Y);

                drawFrequencyInfoAt(grfx, freqRange, drawOn, true, _specRect, true);
            }
            else if (_showFreqOnMousePos && !(_mousePosition.IsEmpty))
            {
                string freq = SA.getFreqString(pointFromScreen(_mousePosition, _specRect).X, false);
                drawFrequencyInfoAt(grfx, new string[] { freq }, _mousePosition, true, _specRect, true);
            }
            else
            if (SA.Overlay != null && !(_mousePosition.IsEmpty) && SA.Overlay.CurveCount>0 )
            {
                PointF mousePositionOnSpectrum = pointFromScreen(_mousePosition, _specRect);
                float frequency = mousePositionOnSpectrum.X;
                int overlayCount = 0;
                // A curve point matches when it lies within half a frequency step of the mouse
                // frequency, truncated to an int; for example, a step of 25 gives 12.
                int tolerance = (int)(SA.FrequencyStep/2);
                foreach (SCC_CompilerPoint scp in SA.Overlay.Overlay)
                {
                    if (Math.Abs(scp.Freq - mousePositionOnSpectrum.X) <= tolerance)
                    {
                        frequency = scp.Freq;
                        foreach (var point in scp.Points)
                        {
                            // Counts the overlay values at a matching frequency that lie above the
                            // mouse level.
                            if (point.Y > mousePositionOnSpectrum.Y)
                            {
                                overlayCount++;
                            }
                        }
                    }
                }
                // The label shows the matched frequency divided by the numeric value of SA.Unit
                // and rounded to one decimal, the mouse level in dBm, and the count. Nothing is
                // drawn when no value lies above the mouse.
                if (overlayCount>0)
                  drawFrequencyInfoAt(grfx, new string[] { Math.Round((double)(frequency / ((int)SA.Unit)),1).ToString(CultureInfo.InvariantCulture) + " "+SA.Unit.ToString()+"\r\n"+mousePositionOnSpectrum.Y.ToString("0.0", CultureInfo.InvariantCulture)+"dBm\r\nOverlay = "+overlayCount  }, _mousePosition, true, _specRect, false);
            }

            grfx.SmoothingMode = SmoothingMode.None;
        }

        /// <summary>
        /// Draws a rounded label beside drawOn for one frequency or a "low ... high" range, with
        /// the unit at its right when drawUnit is set.
        /// </summary>
        private void drawFrequencyInfoAt(Graphics grfx, string[] freqInfo, PointF drawOn, bool outline, Rectangle _specRect, bool drawUnit)
        {
            int margin = 2;
            int topCorrection = 75;
            string freqText = freqInfo[0] + (freqInfo.Length > 1 ? " ... " + freqInfo[1] : "");
            string unitText = SA.Unit.ToString();

            Size freqSize = getStringSize(freqText, _saPropertyValueFont);
            // Text taller than 75 px gets a 7 px margin instead of 2.
            if (freqSize.Height > 75)
                margin = 7;
            Size unitSize = new Size(0, 0);
            if (drawUnit)
                unitSize = getStringSize(unitText, _saPropertyValueFont);

            // The label goes right of the point and 75 px above it. For example, drawOn (100,
            // 300), a 1 px pen, margin 2 and text 20 px high place it at (104, 203).
            Point whereToWrite = new Point((int)drawOn.X + (int)_trackingLinePen.Width * 2 + margin, (int)drawOn.Y - (freqSize.Height + margin) - topCorrection);         

            // Past the grid's horizontal middle the label flips to the left of the point. The
            // check below also keeps it from rising above the grid top.
            if (drawOn.X > _specRect.X + _specRect.Width / 2)
            {
                whereToWrite = new Point((int)drawOn.X - freqSize.Width - unitSize.Width - (int)_trackingLinePen.Width * 2 - margin - 10, (int)drawOn.Y - (freqSize.Height + margin) - topCorrection);
            }
            if (whereToWrite.Y < _specRect.Y)
            {
                whereToWrite.Y = _specRect.Y;
            }
            Rectangle Frequency_Unit_Rec = new Rectangle(whereToWrite, new Size(freqSize.Width + unitSize.Width+10, freqSize.Height));
            Frequency_Unit_Rec.Inflate(margin, margin);
            GraphicsPath bg = getRoundedRectangle(Frequency_Unit_Rec, 10);


            grfx.FillPath(_labelColorBGLight, bg);
            grfx.DrawString(freqText, _saPropertyValueFont, _labelColorUnit, new Rectangle(whereToWrite, new Size(freqSize.Width + 20, freqSize.Height + margin)), _drawCenter);
            if (drawUnit)
                grfx.DrawString(unitText, _saPropertyValueFont, _labelColorUnitDark, Frequency_Unit_Rec, _drawRight);
        }

        private void drawErrorMessage(Graphics grfx, Rectangle _specRect)
        {

            Size errMsgSize = getStringSize(SA.SAError, _errorMsgFont);
            int cornerRadius = 15;
            int inflation = 5;

            grfx.SmoothingMode = SmoothingMode.AntiAlias;
            // A fixed 450 px box centered in the grid holds SA.SAError; the measured text height
            // sets the box height before the 5 px inflation.
            Rectangle errorRect = new Rectangle(new Point(_specRect.X + (_specRect.Width - 450) / 2, _specRect.Y + (_specRect.Height / 2) - (errMsgSize.Height / 2)), new Size(450, errMsgSize.Height));
            //inflate by 5 px in each direction
            errorRect.Inflate(inflation, inflation);
            grfx.FillPath(_errorBrush, getRoundedRectangle(errorRect, cornerRadius));
            grfx.DrawString(SA.SAError, _tmpErrorMsgFont, _labelColorUnit, errorRect, _drawCenter);

            // This also counts down the temporary message time, the same step
            // drawTemporaryMessages applies.
            SA.TemporaryMessage[1] = (int)SA.TemporaryMessage[1] - _graphicsThreadTimeout;

            grfx.SmoothingMode = SmoothingMode.None;
        }

        private void drawOvldMessage(Graphics grfx, Rectangle _specRect)
        {

            grfx.SmoothingMode = SmoothingMode.AntiAlias;

            // A peak X of 0 is taken as no peak found, and no badge is drawn.
            if (_buffer.MaxPeak.X != 0)
            {
                if (SA.Family != SpectrumFamily.Sub3.ToString())
                {
                    // Families other than Sub3 compare the peak, with the offset removed, against
                    // OverloadLevel. A device-reported overload shows the badge regardless.
                    if ((_buffer.MaxPeak.Y - SA.RefOffset) > SA.OverloadLevel || SA.DeviceOverload)
                    {

                        Point Loc = new Point((_specRect.X + 20), (_specRect.Y + 280));

                        int cornerRadius = 10;
                        int inflation = 2;

                        grfx.SmoothingMode = SmoothingMode.AntiAlias;

                        Rectangle devovldRect = new Rectangle(Loc, new Size(150, 25));

                        devovldRect.Inflate(inflation, inflation);

                        grfx.FillPath(_errorBrush, getRoundedRectangle(devovldRect, cornerRadius));
                        // The box is widened 5 px on each side after the fill, only to lay out the
                        // text.
                        devovldRect.Inflate(5, 0);
                        grfx.DrawString("OVERLOAD", _tmpErrorMsgFont, _unitBrush, devovldRect, _drawCenter);

                        grfx.SmoothingMode = SmoothingMode.None;
                    }
                }
                else
                {
                    // Sub3 uses Gain + Attenuation + RefOffset as the reference and flags peaks
                    // above it minus 20 * 2^Lna. For example, Gain 0, Attenuation 10 and offset 0
                    // flag peaks above -10 with Lna 0 and above -30 with Lna 1.
                    double ref_lvl = SA.Gain + SA.Attenuation + SA.RefOffset;

                    if (_buffer.MaxPeak.Y > ref_lvl - 20 * (int)Math.Pow(2, SA.Lna) || SA.DeviceOverload)
                    {

                        Point Loc = new Point((_specRect.X + 20), (_specRect.Y + 280));

                        int cornerRadius = 10;
                        int inflation = 2;

                        grfx.SmoothingMode = SmoothingMode.AntiAlias;

                        Rectangle devovldRect = new Rectangle(Loc, new Size(150, 25));

                        devovldRect.Inflate(inflation, inflation);

                        grfx.FillPath(_errorBrush, getRoundedRectangle(devovldRect, cornerRadius));
                        devovldRect.Inflate(5, 0);
                        grfx.DrawString("OVERLOAD", _tmpErrorMsgFont, _unitBrush, devovldRect, _drawCenter);

                        grfx.SmoothingMode = SmoothingMode.None;
                    }
                }
            }
            grfx.SmoothingMode = SmoothingMode.None;
        }

        private void drawAvgMessage(Graphics grfx, Rectangle _specRect)
        {

            // Averaging takes priority: when more than one sample is averaged, only the average
            // count is drawn and the hold badge is skipped.
            if (SA.SampleCount > 1)
            {
                int count = SA.avgStack.Count;
                if (SA.ImportedMode)
                {
                    // For imported data the count comes from the import instead of the live
                    // average stack.
                    count = SA.ActiveImport.DrawNumber;
                }

                grfx.DrawString("Average " + count, _saPropertyValueFont, _avgIndicatorBrush, new PointF(_specRect.X + 20, _specRect.Y + 100));

                return;

            }

            // The hold badge also shows for imported Overwrite traces when no hold mode is set.
            if (SA.HoldMode != ValueHoldMode.None || (SA.ImportedMode && SA.ActiveImport.TraceType == SCCImportTrace.Overwrite))
            {
                string text = "HOLD";
                string minText = "MIN";
                string maxText = "MAX";
                PointF pos = new PointF(_specRect.X + 20, _specRect.Y + 100);
                int inflateX = 0;
                if (SA.HoldMode == ValueHoldMode.MinHold || SA.HoldMode == ValueHoldMode.MinMaxHold)
                {
                    grfx.DrawString(minText, _saPropertyValueFont, _minSpectrumPen.Brush, pos);
                    // Each part moves x by its measured width, so the parts sit in a row;
                    // MinMaxHold with 12 samples reads "MINMAXHOLD 12".
                    inflateX += getStringSize(minText, _saPropertyValueFont).Width;
                }
                // MAX is shown for MaxHold and MinMaxHold. HoldMode None reaches this line only
                // through the imported Overwrite case.
                if (SA.HoldMode != ValueHoldMode.MinHold)
                {
                    grfx.DrawString(maxText, _saPropertyValueFont, _maxSpectrumPen.Brush, new PointF(pos.X + inflateX, pos.Y));
                    inflateX += getStringSize(maxText, _saPropertyValueFont).Width;
                }
                grfx.DrawString(text + " " + SA.HoldSampleCount, _saPropertyValueFont, _avgIndicatorBrush, new PointF(pos.X + inflateX, pos.Y));
            }
        }

        private void drawLNAmsg(Graphics grfx, Rectangle _specRect)
        {

            // Shown when Lna is 1 or in edit, 185 px below the grid top, so "Off" appears only
            // while editing with Lna not 1.
            if (SA.Lna == 1 || _propertyInEdit == SAProperty.LNA)
            {
                string prefix = "LNA : ";
                string suffix = " Off";
                if (SA.Lna == 1)
                {
                    suffix = " On";
                }

                grfx.SmoothingMode = SmoothingMode.AntiAlias;

                grfx.DrawString(prefix + suffix, _saPropertyUnitFont, _errorBrush, new PointF(_specRect.X + 20, _specRect.Y + 185));

                grfx.SmoothingMode = SmoothingMode.None;
            }
        }

        private void drawSignalIDmsg(Graphics grfx, Rectangle _specRect)
        {

            // Drawn 108 px left of the grid's right edge and 50 px above its bottom, above the
            // line used by REF and the detector.
            if (SA.SignID == 1 || _propertyInEdit == SAProperty.SignalID)
            {
                string prefix = "ID MODE";

                grfx.SmoothingMode = SmoothingMode.AntiAlias;

                grfx.DrawString(prefix, _saPropertyUnitFont, _REFBrush, new PointF(_specRect.Right - 108, _specRect.Bottom - 50));

                grfx.SmoothingMode = SmoothingMode.None;
            }
        }

        private void drawDetectormsg(Graphics grfx, Rectangle _specRect)
        {

            string prefix = "DETECT : ";
            string value = SA.Detect_mode.ToString();

            // The x position is half the grid width minus half the measured text width, plus 15,
            // on the same bottom line as REF.
            Size totalwidth = getStringSize(prefix + value, _unitFont);

            grfx.SmoothingMode = SmoothingMode.AntiAlias;

            grfx.DrawString(prefix + value, _saPropertyUnitFont, _REFBrush, new PointF(_specRect.Width / 2 - totalwidth.Width / 2 + 15, _specRect.Bottom - 25));

            grfx.SmoothingMode = SmoothingMode.None;
        }

    }
}
