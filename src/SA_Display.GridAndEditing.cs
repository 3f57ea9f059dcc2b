/*
 * Draws the fixed background of the spectrum display and checks the numbers a user types into its
 * editable settings. OnPaint chooses the plot rectangle and hands off to createSpectrumImage.
 * createGrid first calls setAxisUnits to rebuild the axis label arrays from the current power and
 * frequency range, then draws the grid, labels, frequency captions, mode badges and overlay
 * legend. Two endless loops run beside the UI: one refreshes the spectrum buffer under its
 * WriteLock, and the other marshals Refresh onto the UI thread, each sleeping
 * _graphicsThreadTimeout between passes. The editing methods change the _valueInEdit string and
 * then call updatePropertyInEditState, which sets _propertyInEditState: 3 for unparsable or
 * out-of-limit input, 2 for input that conflicts with current settings, 1 for accepted input and 0
 * for properties with no rule.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Globalization;
using System.Runtime;
using System.Drawing.Drawing2D;
using System.Diagnostics;
using System.Threading;


namespace SpectrumAnalyzerControl
{
    public partial class SA_Display : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Paints in layers, and later steps draw over earlier ones: background fill, then minor
        /// grid lines, power labels, border, optional centre line, Y unit label, frequency
        /// captions, family-specific messages, badges and the overlay legend. Smoothing is switched
        /// on only around text and rounded shapes and switched back off afterwards, so the grid
        /// lines and border stay crisp.
        /// </summary>
        private void createGrid(Graphics grfx, Rectangle _specRect, Size size)
        {
            // The fill covers the whole control size, not just the plot, which clears anything
            // painted in the previous frame.
            grfx.FillRectangle(_BGFillBrush, 0, 0, size.Width, size.Height);

            // This must run before anything reads _verticalMinorGridNames, because it rebuilds
            // that array from the current power range.
            setAxisUnits();

            // Example: a plot 800 px wide with 10 divisions gives 80 px steps. The loop below then
            // draws interior lines at offsets 80 to 720 only, because the border supplies both
            // edges.
            float horStep = _specRect.Width / (float)horizontalMinorGrid;
            int verticalTextOffset = 2;

            for (int i = 1; i < horizontalMinorGrid; i++)
            {
                grfx.DrawLine(_minorGridPen, _specRect.X + (i * horStep), _specRect.Y,
                    _specRect.X + (i * horStep), _specRect.Y + _specRect.Height);
            }

            // Index 0 holds the maximum power level, so the loop starts at 1. Each level's screen
            // Y comes from specPointToScreen, which keeps the lines aligned with the trace
            // scaling.
            for (int i = 1; i < _verticalMinorGridNames.Length; i++)
            {

                Point scr = specPointToScreen(new Point(0, _verticalMinorGridNames[i]), _specRect);
                grfx.DrawLine(_minorGridPen, _specRect.X, scr.Y, _specRect.X + _specRect.Width, scr.Y);
            }
            grfx.SmoothingMode = SmoothingMode.AntiAlias;
            int vertical_grid_name_threshold = 1;
            for (int i = 0; i < _verticalMinorGridNames.Length; i++)
            {
                // The second label is skipped when it lies within 1 of the first, and the
                // second-to-last when it lies within 1 of the last, so two labels do not overlap.
                // For example, a maximum of -9 gives labels -9, -10, …, and the -10 label is
                // dropped.
                if (i == 1)
                {
                    if (Math.Abs(_verticalMinorGridNames[i] - _verticalMinorGridNames[0]) <= vertical_grid_name_threshold)
                    {
                        continue;
                    }
                }
                else if (i == _verticalMinorGridNames.Length - 2 && Math.Abs(_verticalMinorGridNames[i] - _verticalMinorGridNames[i + 1]) <= vertical_grid_name_threshold)
                {
                    continue;
                }

                Point scr = specPointToScreen(new Point(0, _verticalMinorGridNames[i]), _specRect);

                // Each label is drawn right-aligned in a 20 px tall box centred on its line. The
                // box ends verticalTextOffset pixels left of the plot.
                grfx.DrawString(_verticalMinorGridNames[i].ToString(), _unitFont, _labelColorUnit, 
                    new Rectangle(0, scr.Y - 10, _specRect.X - verticalTextOffset, 20), _drawRight);
            }

            grfx.SmoothingMode = SmoothingMode.None;

            // The rectangle grows by one pixel on every side so the border encloses the plot
            // without covering its outermost row and column of pixels.
            Rectangle newRect = _specRect;
            newRect.Height += 2;
            newRect.X -= 1;
            newRect.Y -= 1;
            newRect.Width += 2;
            grfx.DrawRectangle(_borderPen, newRect);

            if (_showMiddleFreqLine)
            {
                // Float division puts this line at the exact horizontal centre even when
                // horizontalMinorGrid is odd. It extends one pixel further down so it meets the
                // enlarged border.
                grfx.DrawLine(_borderPen, _specRect.X + (horizontalMinorGrid / 2f * horStep), _specRect.Y,
                    _specRect.X + (horizontalMinorGrid / 2f * horStep), _specRect.Y + _specRect.Height + 1);
            }

            int yAxisUnitWidth = getStringSize(_yAxisUnit, _unitLabelFont).Width;

            // The Y unit label starts at the midpoint of the label range. It then moves to 5 above
            // the first label lying below that midpoint, so it sits between two grid labels.
            // Example: labels 0 to -100 give a midpoint of -50; the first label below it is -60,
            // so the unit is drawn at -55.
            int lineCheckValue = (_verticalMinorGridNames[0] + _verticalMinorGridNames[_verticalMinorGridNames.Length - 1]) / 2;

            for (int i = 0; i < _verticalMinorGridNames.Length; i++)
            {
                if (_verticalMinorGridNames[i] < lineCheckValue)
                {
                    lineCheckValue = _verticalMinorGridNames[i] + 5;
                    break;
                }
            }

            grfx.SmoothingMode = SmoothingMode.AntiAlias;

            Point textLoc = specPointToScreen(new Point(0, lineCheckValue), _specRect);

            grfx.DrawString(_yAxisUnit, _unitLabelFont, _labelColorAxisUnit, 3, textLoc.Y - 10);

            grfx.SmoothingMode = SmoothingMode.None;

            // Each caption shows the raw _valueInEdit text while that property is being edited,
            // with the editing flag set to true. Otherwise it shows the formatted analyzer value.
            // Start, centre and stop captions sit 12 px below the plot at its left, middle and
            // right.
            if (_propertyInEdit == SAProperty.Start)
            {
                drawFrequencyInfo(grfx, "START", _valueInEdit, new PointF(_specRect.X, _specRect.Y + _specRect.Height + 12), 
                    ContentAlignment.MiddleLeft, true, false, _labelColorBGLight, SA.Unit.ToString());
            }
            else
            {
                drawFrequencyInfo(grfx, "START", SA.getFreqString(SA.StartFrequency, false), new PointF(_specRect.X, _specRect.Y + _specRect.Height + 12), 
                    ContentAlignment.MiddleLeft, false, false, _labelColorBGLight, SA.Unit.ToString());
            }

            if (_propertyInEdit == SAProperty.Center)
            {
                drawFrequencyInfo(grfx, "CENTER", _valueInEdit, new PointF(_specRect.X + (_specRect.Width / 2f), _specRect.Y + _specRect.Height + 12), 
                    ContentAlignment.MiddleCenter, true, false, _labelColorBGLight, SA.Unit.ToString());
            }
            else
            {
                drawFrequencyInfo(grfx, "CENTER", SA.getFreqString(SA.CenterFrequency, false), new PointF(_specRect.X + (_specRect.Width / 2f), _specRect.Y + _specRect.Height + 12), 
                    ContentAlignment.MiddleCenter, false, false, _labelColorBGLight, SA.Unit.ToString());
            }

            if (_propertyInEdit == SAProperty.Stop)
            {
                drawFrequencyInfo(grfx, "STOP", _valueInEdit, new PointF(_specRect.X + _specRect.Width, _specRect.Y + _specRect.Height + 12), 
                    ContentAlignment.MiddleRight, true, false, _labelColorBGLight, SA.Unit.ToString());
            }
            else
            {
                drawFrequencyInfo(grfx, "STOP", SA.getFreqString(SA.EndFrequency, false), new PointF(_specRect.X + _specRect.Width, _specRect.Y + _specRect.Height + 12), 
                    ContentAlignment.MiddleRight, false, false, _labelColorBGLight, SA.Unit.ToString());
            }

            if (_propertyInEdit == SAProperty.Span)
            {
                // Span, division and sweep-time captions share a row 57 px above the plot.
                drawFrequencyInfo(grfx, "SPAN", _valueInEdit, new PointF(_specRect.X + (_specRect.Width / 2f), _specRect.Y - 57), 
                    ContentAlignment.MiddleCenter, true, true, _labelColorBGLight, SA.Unit.ToString());
            }
            else
            {
                drawFrequencyInfo(grfx, "SPAN", SA.getFreqString(SA.Span, false), new PointF(_specRect.X + (_specRect.Width / 2f), _specRect.Y - 57), 
                    ContentAlignment.MiddleCenter, false, true, _labelColorBGLight, SA.Unit.ToString());

            }
            // The per-division value is always the span divided by ten, whatever
            // horizontalMinorGrid is set to.
            drawFrequencyInfo(grfx, "DIV", SA.getFreqString(SA.Span / 10f, false), new PointF(_specRect.X + _specRect.Width, _specRect.Y - 57), 
                ContentAlignment.MiddleRight, false, true, _labelColorBGDark, SA.Unit.ToString());

            // Sweep time is shown only for live data. It is rounded to one decimal and formatted
            // with the invariant culture, so the decimal separator does not depend on the system
            // locale.
            if (!SA.ImportedMode)
            {
                drawFrequencyInfo(grfx, "SWEEP TIME", Math.Round(SA.SweepTime, 1).ToString(CultureInfo.InvariantCulture), new PointF(_specRect.X, _specRect.Y - 57), 
                    ContentAlignment.MiddleLeft, false, true, _labelColorBGDark, "sec");
            }
            // Sub3 devices get RBW/VBW and LNA messages, and all other families get the signal-ID
            // message. V2 also gets RBW/VBW, and every family except V1 gets the detector message.
            // The stored bandwidth numbers are cast straight to the RBW and VBW enums.
            if (SA.Family == SpectrumFamily.Sub3.ToString())
            {
                drawRVMessages(grfx, _specRect, (RBW)SA.ResolutionBandwidth, (VBW)SA.VideoBandwidth);
                drawLNAmsg(grfx, _specRect);
            }
            else
            {
                drawSignalIDmsg(grfx, _specRect);
            }

            if (SA.Family == SpectrumFamily.V2.ToString())
            {
                drawRVMessages(grfx, _specRect, (RBW)SA.ResolutionBandwidth, (VBW)SA.VideoBandwidth);
            }

            if (SA.Family != SpectrumFamily.V1.ToString())
            {
                drawDetectormsg(grfx, _specRect);
            }

            // A NaN coordinate marks a missing position, so the GPS badge appears only when
            // imported data carries both latitude and longitude.
            if (SA.ImportedMode && SA.ActiveImport != null && !Double.IsNaN(SA.ActiveImport.Latitude) && !Double.IsNaN(SA.ActiveImport.Longitude))
            {
                grfx.SmoothingMode = SmoothingMode.AntiAlias;

                // The badge starts 80 px right of centre and then shifts by half the space left
                // before the right-hand 70 px and the frequency info box. Example: X 50, width 800
                // and info width 100 give 530, plus (850 − 530 − 70 − 100) / 2 = 75, so 605.
                int leftLimit = _specRect.X + _specRect.Width / 2 + 80;

                leftLimit += (_specRect.X + _specRect.Width - leftLimit - 70 - _freqInfoRectWidth) / 2;

                Rectangle gpsRect = new Rectangle(leftLimit, _specRect.Y - 42, 65, 29);

                using (GraphicsPath badge = getRoundedRectangle(gpsRect, 8))
                {
                    grfx.FillPath(_labelColorBGLight, badge);
                }

                grfx.DrawString("GPS", _saPropertyValueFont,
                    _labelColorUnit, gpsRect, _drawCenter);

                grfx.SmoothingMode = SmoothingMode.None;
            }

            // This badge uses the same position as the GPS badge. The two never collide because
            // one requires imported mode and the other requires live mode. This one is 10 px wider
            // to fit its text.
            if (!SA.ImportedMode && SA.monitor != null)
            {
                grfx.SmoothingMode = SmoothingMode.AntiAlias;

                int leftLimit = _specRect.X + _specRect.Width / 2 + 80;

                leftLimit += (_specRect.X + _specRect.Width - leftLimit - 70 - _freqInfoRectWidth) / 2;

                Rectangle gpsRect = new Rectangle(leftLimit, _specRect.Y - 42, 75, 29);

                using (GraphicsPath badge = getRoundedRectangle(gpsRect, 8))
                {
                    grfx.FillPath(_labelColorBGLight, badge);
                }

                grfx.DrawString("MON", _saPropertyValueFont,
                    _labelColorUnit, gpsRect, _drawCenter);

                grfx.SmoothingMode = SmoothingMode.None;
            }

            // The overlay legend is drawn only on plots wider than 910 px. Its X position moves
            // right by a quarter of any extra width, so a 1010 px plot shifts it 25 px.
            if (SA.Overlay != null && _specRect.Width > 910)
            {
                int curveTabRoundSize = 8;
                int overlayRect_X = 160;

                Rectangle curveRect = new Rectangle(_specRect.X + overlayRect_X + (_specRect.Width - 910) / 4, _specRect.Y + _specRect.Height + 12, 210, 29);

                int socketWidth = curveRect.Width / 5;
                int socketHeight = curveRect.Width / 5;

                grfx.SmoothingMode = SmoothingMode.AntiAlias;

                GraphicsPath curvePath = getRoundedRectangle(curveRect, curveTabRoundSize);

                // The brush rectangle is one pixel wider than the badge on each side. The start
                // and end colours passed here are replaced by the ColorBlend below.
                LinearGradientBrush lb = new LinearGradientBrush(new Rectangle(curveRect.X - 1, curveRect.Y, curveRect.Width + 2, curveRect.Height),
                                                                        getOverlayColor(1),
                                                                        getOverlayColor(1),
                                                                        (float)0,
                                                                        false);
                ColorBlend cb = new ColorBlend();
                // Six stops spaced 0.2 apart sample getOverlayColor from 1 to 511. The repeated
                // 255 makes the middle band between 0.4 and 0.6 a single solid colour.
                cb.Positions = new[] { (float)0, (float).2, (float).4, (float).6, (float).8, 1 };
                cb.Colors = new Color[] {   getOverlayColor(1),
                                            getOverlayColor(127),
                                            getOverlayColor(255),
                                            getOverlayColor(255),
                                            getOverlayColor(383),
                                            getOverlayColor(511)   };
                lb.InterpolationColors = cb;

                grfx.FillPath(lb, curvePath);
                lb.Dispose();
                curvePath.Dispose();
                SolidBrush legendBrush = new SolidBrush(Color.White);

                grfx.DrawString("1", _legendFont, legendBrush, new Point(
                    (curveRect.X + 14),
                    curveRect.Y + (curveRect.Height / 2) + 2), _drawCenter);

                // The legend labels the first curve, the last curve (shown as at least "2") and,
                // only for more than four curves, the middle one using ceil(count/2). Example: 7
                // curves give 1, 4 and 7.
                String maxNumString = SA.Overlay.CurveCount.ToString();

                if (SA.Overlay.CurveCount < 2)
                {
                    maxNumString = "2";
                }

                Size maxNumSize = getStringSize(maxNumString, _legendFont);

                // Subtracting half the text width keeps the right-hand number inside the badge,
                // because _drawCenter centres text on the given point.
                grfx.DrawString(maxNumString, _legendFont, legendBrush,
                    new Point((int)(curveRect.X + (curveRect.Width) - (maxNumSize.Width / 2) + 1),
                    (int)(curveRect.Y + curveRect.Height / 2) + 2), _drawCenter);

                grfx.DrawString(SA.Overlay.CurveCount > 4 ? ((int)Math.Ceiling(SA.Overlay.CurveCount / 2.0f)).ToString() : "", _legendFont,
                    legendBrush, new Point((int)(curveRect.X + (int)(curveRect.Width * .5) + 1),
                    (int)(curveRect.Y + curveRect.Height / 2) + 2), _drawCenter);
                legendBrush.Dispose();

                grfx.SmoothingMode = SmoothingMode.None;
            }
        }


        /// <summary>
        /// Builds the power labels from MaximumPower down to MinimumPower, one on each multiple of
        /// ten, with both ends always included. It also fills the horizontal frequency labels for
        /// the chosen display mode.
        /// </summary>
        private void setAxisUnits()
        {
            int labelDistance = 10;
            int mp = (int)SA.MaximumPower;
            int mip = (int)SA.MinimumPower;

            // Integer division gives one minor division per 10 units of power range, truncated, so
            // a range of 95 gives 9.
            verticalMinorGrid = (mp - mip) / 10;

            List<int> yAxisValues = new List<int>();
            yAxisValues.Add(mp);
            int currentValue = mp - labelDistance;
            // C# % keeps the sign of the dividend, so negative maxima need their own branch.
            // Example: 15 gives a remainder of 5 and a next label of 10. -3 gives a remainder of
            // -3 and a next label of -3 − (10 − 3) = -10.
            if (mp % 10 != 0)
            {
                int difference = mp % 10;
                if (mp > 0)
                {
                    currentValue = mp - difference;
                }
                else
                {
                    currentValue = mp - (10 + difference);
                }
            }

            while (currentValue > mip)
            {
                yAxisValues.Add(currentValue);
                currentValue -= labelDistance;
            }

            // The minimum is appended when the stepping did not land on it. For example, maximum
            // -3 and minimum -97 give -3, -10, …, -90, -97.
            if (yAxisValues[yAxisValues.Count - 1] != mip) yAxisValues.Add(mip);

            _verticalMinorGridNames = yAxisValues.ToArray();

            // The array has one slot per grid line including both edges. Only the slots chosen by
            // _horizontalAxisValuesShown (1: centre only; 3: start, centre and end) are filled,
            // and the rest stay null.
            horizontalMinorGridNames = new string[(int)horizontalMinorGrid + 1];

            float stopStartDiff = (SA.EndFrequency - SA.StartFrequency);
            float hStep = stopStartDiff / horizontalMinorGrid;

            for (int i = 0; i < horizontalMinorGrid + 1; i++)
            {
                if (_horizontalAxisValuesShown == 1)
                {
                    // Comparing with grid / 2f matches a slot only when horizontalMinorGrid is
                    // even. With an odd grid, no centre label is produced.
                    if (i == horizontalMinorGrid / 2f)
                    {
                        // The label is the frequency at that grid line, StartFrequency + i·hStep,
                        // divided by 1,000,000.
                        horizontalMinorGridNames[i] = ((SA.StartFrequency + (i * hStep)) / 1000000f).ToString();
                    }
                }
                else if (_horizontalAxisValuesShown == 3)
                {
                    if (i == horizontalMinorGrid / 2f || i == 0 || i == horizontalMinorGrid)
                    {
                        horizontalMinorGridNames[i] = ((SA.StartFrequency + (i * hStep)) / 1000000f).ToString();
                    }
                }
            }
        }

        /// <summary>
        /// Measures with GDI text metrics through TextRenderer, which can differ slightly from
        /// Graphics.MeasureString for the same string.
        /// </summary>
        private Size getStringSize(String str, Font font)
        {
            return TextRenderer.MeasureText(str, font);
        }

        /// <summary>
        /// Picks the largest unit in which the time is at least 1 and rounds to whole units below
        /// one second. Example: 0.0042 becomes "4ms", and 2.35 becomes "2.4s". Zero or negative
        /// input falls through to "0ns" or a negative ns value.
        /// </summary>
        private String getTimeString(float t)
        {
            if (t >= 1)
            {
                return t.ToString("0.0", CultureInfo.InvariantCulture) + "s";
            }
            else if (t < 1 && t >= 0.001)
            {
                return Math.Round(t * 1000).ToString() + "ms";
            }
            else if (t < 0.001 && t >= 0.000001)
            {
                return Math.Round(t * 1000000) + "μs";
            }
            else
            {
                return Math.Round(t * 1000000000) + "ns";
            }
        }

        /// <summary>
        /// Toggles _blinkOn once the current phase has lasted its configured on or off time and
        /// restarts the phase clock. Because it runs only from OnPaint, the timing can be no finer
        /// than the repaint interval.
        /// </summary>
        private void setBlinkState()
        {
            DateTime dtNow = DateTime.Now;

            if (_blinkOn)
            {
                if ((dtNow - _lastBlinkChange).TotalSeconds >= _blinkOnSeconds)
                {
                    _blinkOn = false;
                    _lastBlinkChange = dtNow;
                }
            }
            else if ((dtNow - _lastBlinkChange).TotalSeconds >= _blinkOffSeconds)
            {
                _blinkOn = true;
                _lastBlinkChange = dtNow;
            }
        }

        protected override void OnPaint(PaintEventArgs pea)
        {
            try
            {
                Graphics grfx = pea.Graphics;
                grfx.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;

                // Blinking runs only while a property is being edited and typing has started.
                // Otherwise the state is forced on, so edited text never stays hidden after
                // editing ends.
                if (_propertyInEdit != SAProperty.None && _editStart)
                {
                    setBlinkState();
                }
                else
                {
                    _blinkOn = true;
                }

                // When a device is detected, the buffer thread's stored area is used so painting
                // matches the data it prepared. Otherwise the rectangle is computed fresh from the
                // current size.
                if (SA.IsDetected)
                {
                    createSpectrumImage(grfx, _buffer.SpectrumArea, _resizing);
                }
                else
                {
                    createSpectrumImage(grfx, getSpectrumRectangle(), _resizing);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("ONPAINT ERROR");
                Console.WriteLine(e);
            }
        }

        /// <summary>
        /// Runs as an endless background loop. It creates the buffer lazily on the first pass and
        /// then, while a device is detected, updates it under WriteLock so readers of the buffer
        /// never see a half-written update.
        /// </summary>
        private void procUpdateSpectrumBuffer()
        {
            while (true)
            {
                try
                {
                    if (_buffer == null)
                    {
                        _buffer = new SpectrumBuffer();
                        _buffer.reset(SA.spectrumPoints, getSpectrumRectangle(), false);
                    }

                    if (SA.IsDetected)
                    {
                        lock (_buffer.WriteLock)
                        {
                            Rectangle sa = getSpectrumRectangle();
                            bool areaChanged = false;

                            // When the control's plot rectangle has changed, the buffer is marked
                            // not ready and updateBuffer is told the area changed, so it can
                            // rebuild for the new size instead of reusing old geometry.
                            if (_buffer.SpectrumArea != sa)
                            {
                                _buffer.IsReady = false;
                                areaChanged = true;
                            }

                            updateBuffer(sa, areaChanged);
                        }
                    }
                }
                catch (Exception e)
                {
                    log("Buffer REFRESH : " + e.Message.ToString() + "\r\n" + e.StackTrace);
                }
                // The sleep runs even after an exception, so a persistent error is logged once per
                // pass instead of spinning the CPU.
                Thread.Sleep(_graphicsThreadTimeout);
            }
        }

        /// <summary>
        /// Invoke blocks until the UI thread has run Refresh, which repaints synchronously through
        /// OnPaint. That caps this loop at one frame per pass plus _graphicsThreadTimeout.
        /// </summary>
        private void procDrawGraphics()
        {
            while (true)
            {
                try
                {
                    // Exceptions from Invoke, such as when the control's handle is not yet
                    // created, are logged and the loop keeps going.
                    Invoke(new UpdateUIHandler(Refresh));
                }
                catch (Exception e)
                {
                    log(e.Message.ToString() + "\r\n" + e.StackTrace);
                }

                Thread.Sleep(_graphicsThreadTimeout);
            }
        }

        /// <summary>
        /// Classifies the current edit text for the property being edited and stores the result in
        /// _propertyInEditState. The bounds are read from the analyzer's current settings on every
        /// call.
        /// </summary>
        private void updatePropertyInEditState()
        {
            float parsedValue = -1;
            SA.log("Value in edit : " + _valueInEdit);

            try
            {
                // Parsing uses the invariant culture, so only '.' is accepted as the decimal
                // point. Empty text, a lone "-" or any other unparsable text yields state 3.
                parsedValue = float.Parse(_valueInEdit, CultureInfo.InvariantCulture);
            }
            catch
            {
                _propertyInEditState = 3;
                return;
            }

            // The typed value is scaled by the numeric value of SA.Unit and truncated to an int.
            // If that value were 1000, "2.5" would become 2500. Level and offset cases below use
            // parsedValue instead.
            int valAsSingleUnit = (int)((float)parsedValue * (int)SA.Unit);

            switch (_propertyInEdit)
            {
                case (SAProperty.M1):
                case (SAProperty.M2):
                case (SAProperty.M3):
                case (SAProperty.M4):
                case (SAProperty.M5):
                case (SAProperty.M6):
                case (SAProperty.M7):
                case (SAProperty.M8):
                case (SAProperty.M9):
                case (SAProperty.M10):
                    // For a delta marker other than M1 whose parent is set, the typed offset is
                    // added to the parent's X position before the span check, so the check applies
                    // to the absolute frequency. The marker is looked up at index
                    // (int)_propertyInEdit − 1.
                    if (SAProperty.M1 != _propertyInEdit)
                    {
                        SA_Marker tempMarker = Markers[(int)_propertyInEdit - 1];

                        if (tempMarker.Delta && tempMarker.Parent.Type != Marker.None)
                        {
                            valAsSingleUnit += tempMarker.Parent.LocationOnSpectrum.X;
                        }
                    }

                    if (valAsSingleUnit < SA.StartFrequency || valAsSingleUnit > SA.EndFrequency)
                    {
                        _propertyInEditState = 3;
                    }
                    else
                    {
                        _propertyInEditState = 1;
                    }
                    break;


                case (SAProperty.PMFreq):
                    // In mode 0 the whole measurement band must fit in the visible span: freq ±
                    // bw/2 must stay between start and stop. Other modes need only a 1000 margin
                    // from each edge.
                    if (_powerMarkerMode == 0)
                    {
                        if (valAsSingleUnit < SA.StartFrequency + _powerMarkerBw / 2 || valAsSingleUnit > SA.EndFrequency - _powerMarkerBw / 2)
                        {
                            _propertyInEditState = 3;
                        }
                        else
                        {
                            _propertyInEditState = 1;
                        }
                    }
                    else
                    {
                        if (valAsSingleUnit < SA.StartFrequency + 1000 || valAsSingleUnit > SA.EndFrequency - 1000)
                        {
                            _propertyInEditState = 3;
                        }
                        else
                        {
                            _propertyInEditState = 1;
                        }
                    }
                    break;


                case (SAProperty.PMBW):
                    // Bandwidth is checked only in mode 0; in any other mode the previous state is
                    // left unchanged. State 2 means the width is valid on its own, but the band
                    // around the current power marker frequency would reach within 1000 of the
                    // span edges.
                    if (_powerMarkerMode == 0)
                    {
                        if (SA.Family == SpectrumFamily.Sub3.ToString() || SA.Family == SpectrumFamily.V2.ToString())
                        {
                            // This recomputes the same scaled value as valAsSingleUnit. Accepted
                            // widths run from the resolution bandwidth up to the span.
                            int bwValueAsSingleUnit = (int)((float)parsedValue * (int)SA.Unit);
                            if (bwValueAsSingleUnit > SA.Span || bwValueAsSingleUnit < SA.ResolutionBandwidth)
                            {
                                _propertyInEditState = 3;
                            }
                            else if (_powerMarkerFreq - (bwValueAsSingleUnit / 2) < SA.StartFrequency + 1000 || _powerMarkerFreq + (bwValueAsSingleUnit / 2) > SA.EndFrequency - 1000)
                            {
                                _propertyInEditState = 2;
                            }
                            else
                            {
                                _propertyInEditState = 1;
                            }
                        }
                        else
                        {
                            // Other families need a width above 1000 and no larger than both the
                            // span and 17000000. With a span of 20000000, 17000001 is rejected and
                            // 17000000 passes the absolute check.
                            if (valAsSingleUnit > SA.Span || valAsSingleUnit > 17000000 || valAsSingleUnit <= 1000)
                            {
                                _propertyInEditState = 3;
                            }
                            else if (_powerMarkerFreq - (valAsSingleUnit / 2) < SA.StartFrequency + 1000 || _powerMarkerFreq + (valAsSingleUnit / 2) > SA.EndFrequency - 1000)
                            {
                                _propertyInEditState = 2;
                            }
                            else
                            {
                                _propertyInEditState = 1;
                            }
                        }
                    }
                    break;



                case (SAProperty.Center):
                    // State 3 means even the minimum span cannot fit around this centre within the
                    // device range. State 2 means the centre is legal, but the current span would
                    // spill past a device limit. Example: limits 0 to 100, minimum span 2 and span
                    // 40 make 1 a 3, 10 a 2 and 50 a 1.
                    if (valAsSingleUnit < SA.MinimalFrequency + (SA.MinimumSpan / 2f) || valAsSingleUnit > SA.MaximumFrequency - (SA.MinimumSpan / 2f))
                    {
                        _propertyInEditState = 3;
                    }
                    else if (valAsSingleUnit - SA.Span / 2f < SA.MinimalFrequency || valAsSingleUnit + SA.Span / 2f > SA.MaximumFrequency)
                    {
                        _propertyInEditState = 2;
                    }
                    else
                    {
                        _propertyInEditState = 1;
                    }
                    break;


                case (SAProperty.Span):
                    // A span is rejected when it is below the minimum or above the device's full
                    // range. It gets state 2 when the current centre ± half of it would leave the
                    // device range.
                    if (valAsSingleUnit < SA.MinimumSpan || valAsSingleUnit > SA.MaximumFrequency - SA.MinimalFrequency)
                    {
                        _propertyInEditState = 3;
                    }
                    else if (SA.CenterFrequency - (valAsSingleUnit / 2) < SA.MinimalFrequency || SA.CenterFrequency + (valAsSingleUnit / 2) > SA.MaximumFrequency)
                    {
                        _propertyInEditState = 2;
                    }
                    else
                    {
                        _propertyInEditState = 1;
                    }
                    break;


                case (SAProperty.Start):
                    // State 2 marks a start at which the current span would end beyond the current
                    // stop. That is waived when the stop is already at the device maximum.
                    if (valAsSingleUnit > SA.MaximumFrequency - SA.MinimumSpan || valAsSingleUnit < SA.MinimalFrequency)
                    {
                        _propertyInEditState = 3;
                    }
                    else if (valAsSingleUnit + SA.Span > SA.EndFrequency && SA.EndFrequency != SA.MaximumFrequency)
                    {
                        _propertyInEditState = 2;
                    }
                    else
                    {
                        _propertyInEditState = 1;
                    }
                    break;


                case (SAProperty.Stop):
                    // This mirrors the start rule: state 2 when the current span would begin
                    // before the current start, unless the start is already at the device minimum.
                    if (valAsSingleUnit > SA.MaximumFrequency || valAsSingleUnit < SA.MinimalFrequency + SA.MinimumSpan)
                    {
                        _propertyInEditState = 3;
                    }
                    else if (valAsSingleUnit - SA.Span < SA.StartFrequency && SA.StartFrequency != SA.MinimalFrequency)
                    {
                        _propertyInEditState = 2;
                    }
                    else
                    {
                        _propertyInEditState = 1;
                    }
                    break;


                case (SAProperty.RefOffset):
                    // Offset limits depend on the family: -5 to 85 for Sub3 and V2, and 0 to 100
                    // otherwise. They are compared with the unscaled typed value.
                    int refOffsetMax = SA.Family == SpectrumFamily.Sub3.ToString() || SA.Family == SpectrumFamily.V2.ToString() ? 85 : 100;
                    int refOffsetMin = SA.Family == SpectrumFamily.Sub3.ToString() || SA.Family == SpectrumFamily.V2.ToString() ? -5 : 0;

                    if (parsedValue > refOffsetMax || parsedValue < refOffsetMin)
                    {
                        _propertyInEditState = 3;
                    }
                    else
                    {
                        _propertyInEditState = 1;
                    }
                    break;


                case (SAProperty.Attenuation):
                    if (parsedValue > GarverenSpectrumAnalyzer.ATTENUATION_MAX || parsedValue < GarverenSpectrumAnalyzer.ATTENUATION_MIN)
                    {
                        _propertyInEditState = 3;
                    }
                    else
                    {
                        _propertyInEditState = 1;
                    }
                    break;


                case (SAProperty.MinLevel):
                    if (SA.Family == SpectrumFamily.Sub3.ToString() || SA.Family == SpectrumFamily.V2.ToString())
                    {
                        // Sub3/V2 bounds come from the gain chain: -40 − gain + attenuation +
                        // offset, plus 20 when the LNA setting is not 1. The minimum is that
                        // figure minus 100 and the maximum is that figure plus 20. Example: gain
                        // 10, everything else 0 and LNA 1 give -150 and -30.
                        float minLevelMin = -40 - SA.Gain + SA.Attenuation + SA.RefOffset + (SA.Lna == 1 ? 0 : 20) - 100;
                        float minLevelMax = -40 - SA.Gain + SA.Attenuation + SA.RefOffset + (SA.Lna == 1 ? 0 : 20) + 20;

                        if (Convert.ToInt32(SA.parameters[SAParam.MinFrequency]) >= 5925000 && Convert.ToInt32(SA.parameters[SAParam.MaxFrequency]) <= 20000000)
                        {
                            minLevelMin =  -40 - SA.Gain + SA.Attenuation + SA.RefOffset + (SA.Lna == 1 ? 0 : 20) - 100;
                            minLevelMax =  -40 - SA.Gain + SA.Attenuation + SA.RefOffset + (SA.Lna == 1 ? 0 : 20) + 20;
                        }

                        // The minimum level must stay at least 20 below the current maximum level
                        // and not fall under the computed minimum.
                        if (parsedValue > SA.MaximumPower - 20f || parsedValue < minLevelMin || minLevelMin >= minLevelMax)
                        {
                            _propertyInEditState = 3;
                        }
                        else
                        {
                            _propertyInEditState = 1;
                        }
                    }
                    else
                    {
                        // Other families require a gap of at least MIN_Y_AXIS_RANGE below the
                        // maximum, and the level minus the reference offset must not fall under
                        // ABSOLUTE_MIN_POWER.
                        if (parsedValue > SA.MaximumPower - GarverenSpectrumAnalyzer.MIN_Y_AXIS_RANGE || (parsedValue - SA.RefOffset) < GarverenSpectrumAnalyzer.ABSOLUTE_MIN_POWER)
                        {
                            _propertyInEditState = 3;
                        }
                        else
                        {
                            _propertyInEditState = 1;
                        }
                    }
                    break;


                case (SAProperty.MaxLevel):

                    if (SA.Family == SpectrumFamily.Sub3.ToString() || SA.Family == SpectrumFamily.V2.ToString())
                    {
                        float minLevelMin = -40 - SA.Gain + SA.Attenuation + SA.RefOffset + (SA.Lna == 1 ? 0 : 20) - 100;
                        float minLevelMax = -40 - SA.Gain + SA.Attenuation + SA.RefOffset + (SA.Lna == 1 ? 0 : 20) + 20;

                        if (Convert.ToInt32(SA.parameters[SAParam.MinFrequency]) >= 5925000 && Convert.ToInt32(SA.parameters[SAParam.MaxFrequency]) <= 20000000)
                        {
                            minLevelMin = -40 - SA.Gain + SA.Attenuation + SA.RefOffset + (SA.Lna == 1 ? 0 : 20) - 100;
                            minLevelMax = -40 - SA.Gain + SA.Attenuation + SA.RefOffset + (SA.Lna == 1 ? 0 : 20) + 20;
                        }

                        // The maximum level must stay at least 20 above the current minimum and
                        // must not exceed the computed upper figure. In the gain example that
                        // figure is -30.
                        if (parsedValue < SA.MinimumPower + 20f || parsedValue > minLevelMax || minLevelMin >= minLevelMax)
                        {
                            _propertyInEditState = 3;
                        }
                        else
                        {
                            _propertyInEditState = 1;
                        }
                    }
                    else
                    {
                        // Other families keep at least MIN_Y_AXIS_RANGE above the minimum, and the
                        // level minus the reference offset must not exceed ABSOLUTE_MAX_POWER.
                        if (parsedValue < SA.MinimumPower + GarverenSpectrumAnalyzer.MIN_Y_AXIS_RANGE || (parsedValue - SA.RefOffset) > GarverenSpectrumAnalyzer.ABSOLUTE_MAX_POWER)
                        {
                            _propertyInEditState = 3;
                        }
                        else
                        {
                            _propertyInEditState = 1;
                        }
                    }
                    break;


                case (SAProperty.RefLineFreq):
                    if (valAsSingleUnit < SA.StartFrequency || valAsSingleUnit > SA.EndFrequency)
                    {
                        _propertyInEditState = 3;
                    }
                    else
                    {
                        _propertyInEditState = 1;
                    }
                    break;


                case (SAProperty.RefLineLevel):
                    // The reference line may move over a window as tall as the displayed power
                    // range, with its top at MaximumPower − MaskMaxLevel truncated to an int.
                    // Example: maximum 0, minimum -100 and mask 10 allow -110 to -10.
                    int rlMax = (int)(SA.MaximumPower - SA.RefLine.MaskMaxLevel);
                    float rlMin = rlMax - (SA.MaximumPower - SA.MinimumPower);
                    if (parsedValue > rlMax || parsedValue < rlMin)
                    {
                        _propertyInEditState = 3;
                    }
                    else
                    {
                        _propertyInEditState = 1;
                    }
                    break;


                case (SAProperty.Gain):
                    if (parsedValue < GarverenSpectrumAnalyzer.GAIN_MIN || parsedValue > GarverenSpectrumAnalyzer.GAIN_MAX)
                    {
                        _propertyInEditState = 3;
                    }
                    else
                    {
                        _propertyInEditState = 1;
                    }
                    break;


                default:
                    // Properties without a rule get state 0, which is distinct from the accepted
                    // state 1.
                    _propertyInEditState = 0;
                    break;
            }
        }

        /// <summary>
        /// The parse acts only as a guard. If the text cannot be parsed, the exception is swallowed
        /// and the state is not recomputed. Otherwise the current text is revalidated; the
        /// multiplier does not change the value.
        /// </summary>
        public void changeValueInEditUnit(float multiplier)
        {
            try
            {
                float editValueAsFloat = float.Parse(_valueInEdit, CultureInfo.InvariantCulture);
                updatePropertyInEditState();
            }
            catch { }
        }

        /// <summary>
        /// Reports whether the analyzer's current setting, not the edit text, already sits at its
        /// limit in the requested direction, which makes incrementValueInEdit stop. For MaxLevel
        /// and MinLevel, a power range narrower than 20 is widened by one step as a side effect and
        /// true is returned, whichever direction was asked for.
        /// </summary>
        private bool valueInEditAtMaxRange(bool upperValue)
        {
            if (upperValue)
            {
                if (PropertyInEdit == SAProperty.Center)
                {
                    if (SA.CenterFrequency == SA.MaximumFrequency - SA.MinimumSpan / 2f) return true;
                }
                else if (PropertyInEdit == SAProperty.Start)
                {
                    if (SA.StartFrequency == SA.MaximumFrequency - SA.MinimumSpan) return true;
                }
                else if (PropertyInEdit == SAProperty.Stop)
                {
                    if (SA.EndFrequency == SA.MaximumFrequency) return true;
                }
                else if (PropertyInEdit == SAProperty.MaxLevel)
                {
                    if (SA.MaximumPower - SA.MinimumPower < 20)
                    {
                        SA.MaximumPower++;
                        return true;
                    }
                }
                else if (PropertyInEdit == SAProperty.MinLevel)
                {
                    if (SA.MaximumPower - SA.MinimumPower < 20)
                    {
                        SA.MinimumPower--;
                        return true;
                    }
                }
                else if (PropertyInEdit == SAProperty.Span)
                {
                    if (SA.Span == SA.MaximumFrequency - SA.MinimalFrequency) return true;
                }
            }
            else
            {
                if (PropertyInEdit == SAProperty.Center)
                {
                    if (SA.CenterFrequency == SA.MinimalFrequency + SA.MinimumSpan / 2f) return true;
                }
                else if (PropertyInEdit == SAProperty.Start)
                {
                    if (SA.StartFrequency == SA.MinimalFrequency) return true;
                }
                else if (PropertyInEdit == SAProperty.Stop)
                {
                    if (SA.EndFrequency == SA.MinimalFrequency + SA.MinimumSpan) return true;
                }
                else if (PropertyInEdit == SAProperty.MaxLevel)
                {
                    if (SA.MaximumPower - SA.MinimumPower < 20)
                    {
                        SA.MaximumPower++;
                        return true;
                    }
                }
                else if (PropertyInEdit == SAProperty.MinLevel)
                {
                    if (SA.MaximumPower - SA.MinimumPower < 20)
                    {
                        SA.MinimumPower--;
                        return true;
                    }
                }
                else if (PropertyInEdit == SAProperty.Span)
                {
                    if (SA.Span == SA.MinimumSpan) return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A non-null forceSign strips every leading '-' and puts forceSign in front. If typing had
        /// not started, the old text is discarded first, so the result is just the sign. A null
        /// forceSign toggles a leading '-', and on a fresh or empty edit it starts the text as "-".
        /// Example: "-12" with forceSign "" becomes "12".
        /// </summary>
        public void changeValueInEditSign(string forceSign)
        {
            if (forceSign != null)
            {
                String str = _valueInEdit.TrimStart(new Char[] { '-' });
                if (!_editStart)
                {
                    str = "";
                    _editStart = true;
                }
                _valueInEdit = forceSign + str;
            }
            else if (!_editStart || _valueInEdit == "")
            {
                _editStart = true;
                _valueInEdit = "-";
            }
            else if (_valueInEdit.Length > 0)
            {
                if (_valueInEdit[0] == '-')
                {
                    _valueInEdit = _valueInEdit.Substring(1, _valueInEdit.Length - 1);
                }
                else
                {
                    _valueInEdit = "-" + _valueInEdit;
                }
            }
            else
            {
                _valueInEdit = "-";
            }

            // The validation state always follows the new text, so a lone "-" is marked as state 3
            // until digits follow.
            updatePropertyInEditState();
        }

        private void gotoGoogleMaps()
        {
            
        }

        /// <summary>
        /// Steps the edited value by amount, counted in single units after scaling by SA.Unit, and
        /// rewrites the text through SA.getFreqString. Example: "10.5" with a unit value of 1000
        /// and amount 100 becomes 10600 before formatting.
        /// </summary>
        public void incrementValueInEdit(int amount, bool allowOutOfRange)
        {
            float value = 0;
            try
            {
                value = float.Parse(_valueInEdit, CultureInfo.InvariantCulture);
            }
            catch
            {
                // On unparsable text, PropertyInEdit is assigned its own current value through its
                // setter, and the step continues from 0.
                PropertyInEdit = _propertyInEdit;
            }

            _editStart = true;

            int valAsSingleUnit = (int)((float)value * (int)SA.Unit);

            // When the current setting is already at its limit in this direction, the text is left
            // unchanged. The level cases may have widened the power range inside that check.
            if (valueInEditAtMaxRange(amount > 0))
            {
                return;
            }

            valAsSingleUnit += amount;

            // Negative results are thrown away, leaving the old text, except for the
            // reference-line, maximum and minimum level properties, which can legitimately be
            // negative.
            if (valAsSingleUnit >= 0 || _propertyInEdit == SAProperty.RefLineLevel || _propertyInEdit == SAProperty.MaxLevel || _propertyInEdit == SAProperty.MinLevel)
            {
                _valueInEdit = SA.getFreqString(valAsSingleUnit, false);
            }

            // When out-of-range stepping is allowed, validation is skipped and the previous
            // _propertyInEditState stays in place.
            if (!allowOutOfRange)
            {
                updatePropertyInEditState();
            }
        }
    }
}
