/*
 * Draws the overlays of the spectrum display: the RBW and VBW text, the band-power column with its
 * info row, one text row per marker, the teardrop marker pins with a tick at the left edge, the
 * split value/unit boxes for frequency settings, and a rounded-rectangle path helper. These
 * routines share control state: _propertyInEdit and _valueInEdit choose which field shows typed
 * text, and _blinkOn together with _propertyInEditState drive the edit outline. drawMarkerInfo
 * stacks its rows with the _markerLabelsDrawn counter. Most of the routines switch the Graphics to
 * AntiAlias while drawing and set it back to None before they return.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;


/// <summary>
/// namespace of the custom SpectrumAnalyzerControl control
/// </summary>

namespace SpectrumAnalyzerControl
{
	#region public class SA_Display

	/// <summary>
	/// this is the custom SpectrumAnalyzerControl control
	/// it displays given data and has gesture control
	/// </summary>
	public partial class SA_Display : UserControl, System.ComponentModel.INotifyPropertyChanged
	{

		#region draw routines

		/// <summary>
		/// Writes two lines near the bottom-left corner of the spectrum, RBW 50 px above the bottom
		/// and VBW 25 px above it. For the V2 family at RBW_1000, the RBW line shows the enum's
		/// integer value divided by 1000 (integer division) with MHz. In every other case it shows
		/// the integer value with kHz.
		/// </summary>
		private void drawRVMessages(Graphics grfx, Rectangle _specRect, RBW Rbw, VBW Vbw)
		{
			int RbwBB = getStringSize("RBW : " + (int)Rbw + " kHz", _unitFont).Width;
			if ((SA.Family == SpectrumFamily.V2.ToString()) && Rbw == RBW.RBW_1000)
				RbwBB = getStringSize("RBW : " + ((int)Rbw / 1000) + " MHz", _unitFont).Width;
			int VbwBB = getStringSize("VBW : " + (int)Vbw + " kHz", _unitFont).Width;

			// Widths measured with _unitFont are bumped to the next even number, so 57 becomes 58
			// and 58 stays 58.
			if (RbwBB % 2 != 0) RbwBB++;
			if (VbwBB % 2 != 0) VbwBB++;

			// This repeats the V2/RBW_1000 test, so the text drawn here matches the text measured
			// above, but it is drawn with _saPropertyUnitFont.
			if ((SA.Family == SpectrumFamily.V2.ToString()) && Rbw == RBW.RBW_1000)
				grfx.DrawString("RBW : " + ((int)Rbw / 1000) + " MHz", _saPropertyUnitFont, _REFBrush, new PointF(_specRect.Left + 3, _specRect.Bottom - 50));
			else
				grfx.DrawString("RBW : " + (int)Rbw + " kHz", _saPropertyUnitFont, _REFBrush, new PointF(_specRect.Left + 3, _specRect.Bottom - 50));
			grfx.DrawString("VBW : " + (int)Vbw + " kHz", _saPropertyUnitFont, _REFBrush, new PointF(_specRect.Left + 3, _specRect.Bottom - 25));
		}

		/// <summary>
		/// Fills a column in spectrum coordinates, which specPointToScreen converts to pixels. If
		/// the result is valid, the column runs from start to end and from MinimumPower up to the
		/// peak. If it is invalid in manual mode (mode 0), a full-height column is centred on
		/// _powerMarkerFreq with width _powerMarkerBw. If it is invalid in auto mode, nothing is
		/// drawn.
		/// </summary>
		private void drawBwIndicator(Graphics grfx, int start, int end, float peak, float calculatedPower, bool valid, Rectangle _specRect)
		{
			if (valid)
			{
				float p = peak;
				// The top edge is clamped to the maximum power: a peak of 5 with MaximumPower 0
				// draws its top at 0. The Point casts then truncate the values to int.
				if (p > SA.MaximumPower) p = SA.MaximumPower;

				grfx.FillPolygon(_powerMarkerFillBrush, new PointF[]
                {
                    specPointToScreen(new Point(start, (int)SA.MinimumPower), _specRect),
                    specPointToScreen(new Point(start, (int)p), _specRect),
                    specPointToScreen(new Point(end, (int)p), _specRect),
                    specPointToScreen(new Point(end, (int)SA.MinimumPower), _specRect)
                });
			}
			else
			{
				if (_powerMarkerMode == 0)
				{
					float p = SA.MaximumPower;

					grfx.FillPolygon(_powerMarkerFillBrush, new PointF[]
                    {
                        specPointToScreen(new Point(_powerMarkerFreq - _powerMarkerBw / 2, (int)SA.MinimumPower), _specRect),
                        specPointToScreen(new Point(_powerMarkerFreq - _powerMarkerBw / 2, (int)p), _specRect),
                        specPointToScreen(new Point(_powerMarkerFreq + _powerMarkerBw / 2, (int)p), _specRect),
                        specPointToScreen(new Point(_powerMarkerFreq + _powerMarkerBw / 2, (int)SA.MinimumPower), _specRect)
                    });
				}
			}
		}

		/// <summary>
		/// Builds the text pieces of the band-power row and passes them to drawPowerInfoLabel. The
		/// frequency shows the typed text while PMFreq is being edited. The power is rounded to
		/// whole dB with invariant formatting, or shows "N/A" when the result is not valid.
		/// </summary>
		private void drawPowerMarker(Graphics grfx, int start, int end, float peak, float calculatedPower, bool valid, Rectangle _specRect)
		{
			string n = "PiB "; // channel name
			string l = "(";
			string f = (_propertyInEdit == SAProperty.PMFreq) ? _valueInEdit : SA.getFreqString(_powerMarkerFreq, false);
			string u = SA.Unit.ToString() + " )";
			string v = " : " + ((valid) ? (Math.Round(calculatedPower, 0).ToString(CultureInfo.InvariantCulture)) : "N/A");
			string u2 = " dBm";
			string b2 = "";
			// In manual mode the bandwidth shows the typed text while PMBW is edited, otherwise
			// the configured width in MHz. In auto mode it shows the measured span end - start.
			// When the result is invalid, manual mode gives " @ N/A" and auto mode gives " N/A"
			// without the "@".
			if (_powerMarkerMode == 0)
				b2 = " @ " + ((_propertyInEdit == SAProperty.PMBW) ? _valueInEdit : ((valid) ? SA.getFreqStringMhz(_powerMarkerBw, false) : "N/A"));
			else
				b2 = (valid) ? " @ " + SA.getFreqStringMhz(end - start, false) : " N/A";
			string bw = "MHz BW(" + ((_powerMarkerMode == 0) ? "Manual)" : "Auto)");

			// Editing either the frequency or the bandwidth counts as editing this row. That turns
			// on the blinking outline and the vertical edit line in drawPowerInfoLabel.
			drawPowerInfoLabel(grfx, n, l, f, u, v, u2, (_propertyInEdit == SAProperty.PMFreq) || (_propertyInEdit == SAProperty.PMBW), b2, bw, _specRect);
		}

		/// <summary>
		/// Lays the fields out left to right on one 26 px row. The row starts 60 px right of the
		/// spectrum's left edge and 14 px below its top. Offsets are fixed except that they grow
		/// with the measured widths of the frequency and bandwidth texts. Afterwards, while
		/// editing, it draws a vertical line at the frequency being edited.
		/// </summary>
		private void drawPowerInfoLabel(
			Graphics grfx,
			string name,
			string left,
			string freq,
			string unit,
			string value,
			string unitV,
			bool inEdit,
			string bwValue,
			string bwUnit,
			Rectangle _specRect)
		{
			int padY = _specRect.Y + 2 + 12;
			int padX = _specRect.X + 60;
			int H = 26;
			int fh = 0;

			Size freqSize = getStringSize(freq, _markerInfoFont);
			Size bwValueSize = getStringSize(bwValue, _markerInfoFont);
			Size bwUnitSize = getStringSize(bwUnit, _markerInfoFont);

			grfx.SmoothingMode = SmoothingMode.AntiAlias;
			grfx.DrawString(name, _markerInfoFont, _powerMarkerNameBrush, new RectangleF(padX, padY + fh, 60, H), _drawCenter);
			grfx.DrawString(left, _markerInfoFont, _labelColorUnitDark, new RectangleF(padX + 50, padY + fh, 10, H), _drawCenter);
			// The frequency field is as wide as its text plus 10 px, so every later field is
			// pushed right by freqSize.Width.
			grfx.DrawString(freq, _markerInfoFont, _labelColorUnit, new RectangleF(padX + 50, padY + fh, freqSize.Width + 10, H), _drawRight);
			// With a frequency text 40 px wide, for example, the unit box starts at padX+98, the
			// value at padX+150, the dBm label at padX+210 and the bandwidth value at padX+255.
			grfx.DrawString(unit, _markerInfoFont, _labelColorUnitDark, new RectangleF(padX + 58 + freqSize.Width, padY + fh, 70, H), _drawCenter);
			grfx.DrawString(value, _markerInfoFont, _labelColorUnit, new RectangleF(padX + 110 + freqSize.Width, padY + fh, 80, H), _drawCenter);
			grfx.DrawString(unitV, _markerInfoFont, _labelColorUnitDark, new RectangleF(padX + 170 + freqSize.Width, padY + fh, 70, H), _drawCenter);
			grfx.DrawString(bwValue, _markerInfoFont, _labelColorUnit,
				new RectangleF(padX + 215 + freqSize.Width, padY + fh, bwValueSize.Width + 10, H), _drawRight);
			// The bandwidth unit is left-aligned right after the bandwidth value: its left edge is
			// padX + 225 + bandwidth width + frequency width.
			grfx.DrawString(bwUnit, _markerInfoFont, _labelColorUnitDark,
				new RectangleF(padX + 210 + 15 + bwValueSize.Width + freqSize.Width, padY + fh, bwUnitSize.Width + 20, H), _drawLeft);
			// The outline appears only during the on phase of the blink. It spans 245 px plus the
			// three measured widths, and its colour comes from _propertyInEditState. Inflating by
			// 0 leaves the rectangle unchanged.
			if (inEdit && _blinkOn)
			{
				int r = 10;
				int inf = 0;
				Rectangle rrc = new Rectangle(new Point(padX, padY), new Size(245 + freqSize.Width + bwValueSize.Width + bwUnitSize.Width, H));
				rrc.Inflate(inf, inf);
				grfx.DrawPath(new Pen(_propertyInEditColors[_propertyInEditState], 2.0f), getRoundedRectangle(rrc, r));
			}
			grfx.SmoothingMode = SmoothingMode.None;

			if (inEdit)
			{
				// Text made only of dots counts as empty, so no edit line is drawn for it.
				if (_valueInEdit.TrimStart('.').Length > 0)
				{
					int inedit = -1;

					if (_propertyInEdit == SAProperty.PMFreq)
					{
						try
						{
							// Typed text is parsed with the invariant culture and multiplied by
							// SA.Unit's integer value. For instance, "2.4" with a unit value of
							// 1000 gives 2400. If parsing throws, inedit stays -1.
							inedit = (int)(float.Parse(_valueInEdit, CultureInfo.InvariantCulture) * (int)SA.Unit);
						}
						catch { }
					}
					else
					{
						// While the bandwidth is edited, the line marks the current band-power
						// centre frequency.
						inedit = _powerMarkerFreq;
					}

					// The line is drawn only for a frequency strictly between the start and end
					// frequencies. It spans the full power range.
					if ((inedit > SA.StartFrequency) && (inedit < SA.EndFrequency))
						using (Pen editPen = new Pen(_propertyInEditColors[_propertyInEditState], 1.0f))
						{
							grfx.DrawLine(editPen,
								specPointToScreen(new Point(inedit, (int)SA.MinimumPower), _specRect),
								specPointToScreen(new Point(inedit, (int)SA.MaximumPower), _specRect));
						}
				}
			}
		}

		/// <summary>
		/// Draws one marker row in the top-right corner, placed at row _markerLabelsDrawn. The row
		/// shows the type, a numbered coloured circle, the frequency and its unit, the level and
		/// its unit, and then one value chip for each hold mode in use. In delta mode, frequency
		/// and level are shown as differences from marker1Position.
		/// </summary>
		private void drawMarkerInfo(Graphics grfx, int markerIndex, PointF markerPosition, PointF marker1Position, Rectangle _specRect, bool delta)
		{
			string ctype = Markers[markerIndex].Type.ToString();
			string cname = markerShortName(markerIndex);
			// A marker counts as being edited when the integer value of _propertyInEdit equals 1 +
			// markerIndex. Only a FREQ-type marker under edit shows the typed text, with "Δ " in
			// front when delta is set.
			string freq = ((int)_propertyInEdit == 1 + markerIndex) && (Markers[markerIndex].Type == Marker.FREQ) ?
				(delta ? "Δ " + _valueInEdit : _valueInEdit) : (delta ? "Δ " + SA.getFreqString(markerPosition.X - marker1Position.X, false) :
				SA.getFreqString(markerPosition.X, false));
			// A delta frequency that formats exactly as "Δ 0.00" is replaced by the absolute
			// frequency.
			if (freq == "Δ 0.00") freq = SA.getFreqString(markerPosition.X, false);
			string us = SA.Unit.ToString();
			string v = delta ? "Δ " + Math.Round(markerPosition.Y - marker1Position.Y, 2).ToString(CultureInfo.InvariantCulture) : Math.Round(markerPosition.Y, 2).ToString(CultureInfo.InvariantCulture);
			string unitv = delta ? "dB" : "dBm";

			// Adds hold columns: one for MaxHold or MinHold, two for MinMaxHold, and none
			// otherwise. Each column shifts the row 60 px further left. For MinMaxHold the row
			// starts at right edge - 485.
			int holdModeMarkers = 0;
			switch (SA.HoldMode)
			{
				case ValueHoldMode.MaxHold: holdModeMarkers = 1; break;
				case ValueHoldMode.MinHold: holdModeMarkers = 1; break;
				case ValueHoldMode.MinMaxHold: holdModeMarkers = 2; break;
			}

			Point p = new Point(
				_specRect.X + _specRect.Width - 350 - 15 - 60 * holdModeMarkers,
				_specRect.Y + 2 + 12);

			int H = 26;
			int IS = 24;
			// Rows stack 26 px apart. The third row (counter 2) sits at top + 14 + 52.
			Point m = new Point(p.X, p.Y + (_markerLabelsDrawn) * H);

			grfx.SmoothingMode = SmoothingMode.AntiAlias;
			grfx.DrawString(ctype, _markerTypeFont, _labelColorUnitDark, new Rectangle(m.X, m.Y, 50, H), _drawRight);

			// The 24 px circle sits in the 26 px row with (26-24)/2 = 1 px of space above it.
			Rectangle markerNumberRect = new Rectangle(new Point(m.X + 55, m.Y + (H - IS) / 2), new Size(IS, IS));
			grfx.FillEllipse(_markerColors[markerIndex], markerNumberRect);
			markerNumberRect.Location = new Point(markerNumberRect.Location.X, markerNumberRect.Location.Y);
			// The label inside the circle is nudged 1 px down, and 1 px right as well unless it is
			// "C".
			if (cname != "C") markerNumberRect.X += 1;
			markerNumberRect.Y += 1;
			grfx.DrawString(cname, _markerLabelFont, _labelColorUnit, markerNumberRect, _drawCenter);

			// Delta texts are drawn in marker 0's colour, so they stand apart from absolute
			// values.
			if (freq.Contains("Δ"))
				grfx.DrawString(freq, _markerInfoFont, _markerColors[0], new Rectangle(m.X + 65, m.Y, 130, H), _drawRight);
			else
				grfx.DrawString(freq, _markerInfoFont, _labelColorUnit, new Rectangle(m.X + 65, m.Y, 130, H), _drawRight);

			grfx.DrawString(us, _markerInfoFont, _labelColorUnitDark, new Rectangle(m.X + 170, m.Y, 100, H), _drawCenter);

			if (v.Contains("Δ"))
				grfx.DrawString(v, _markerInfoFont, _markerColors[0], new Rectangle(m.X + 245, m.Y, 60, H), _drawRight);
			else
				grfx.DrawString(v, _markerInfoFont, _labelColorUnit, new Rectangle(m.X + 245, m.Y, 60, H), _drawRight);

			grfx.DrawString(unitv, _markerInfoFont, _labelColorUnitDark, new Rectangle(m.X + 280, m.Y, (delta) ? 80 : 100, H), _drawCenter);

			// Hold values come from the hold spectrum point whose X exactly equals the marker's X.
			// If more than one matches, the last one wins. If none match, the values stay at
			// MinimumPower and MaximumPower.
			if (holdModeMarkers != 0)
			{
				float peakminv = SA.MinimumPower, peakmaxv = SA.MaximumPower, peakminvd = SA.MinimumPower, peakmaxvd = SA.MaximumPower;
				string minv = "", maxv = "";

				if (SA.HoldMode == ValueHoldMode.MinHold)
				{
					for (int pids = 0; pids < SA.minHoldSpectrumPoints.Length; pids++)
					{
						if (SA.minHoldSpectrumPoints[pids].X == markerPosition.X)
						{
							peakminv = SA.minHoldSpectrumPoints[pids].Y;
							peakminvd = SA.minHoldSpectrumPoints[pids].Y - marker1Position.Y;
						}
					}

					minv = delta ? "Δ " + Math.Round(peakminvd, 2).ToString(CultureInfo.InvariantCulture) : Math.Round(peakminv, 2).ToString(CultureInfo.InvariantCulture);

					// Each chip is 45 px wide and 18 px tall, placed 3 px down the row and filled
					// with that hold trace's pen colour. The value is centred on it.
					Rectangle minSample = new Rectangle(m.X + 360, m.Y + 3, 45, H - 8);
					grfx.FillPath(_minSpectrumPen.Brush, getRoundedRectangle(minSample, 8));
					grfx.DrawString(minv, _markerTypeFont,
						_labelColorUnitDark, new Rectangle(m.X + 360, m.Y, 45, H), _drawCenter);
				}
				else if (SA.HoldMode == ValueHoldMode.MaxHold)
				{
					for (int pids = 0; pids < SA.maxHoldSpectrumPoints.Length; pids++)
					{
						if (SA.maxHoldSpectrumPoints[pids].X == markerPosition.X)
						{
							peakmaxv = SA.maxHoldSpectrumPoints[pids].Y;
							peakmaxvd = SA.maxHoldSpectrumPoints[pids].Y - marker1Position.Y;
						}
					}

					maxv = delta ? "Δ " + Math.Round(peakmaxvd, 2).ToString(CultureInfo.InvariantCulture) : Math.Round(peakmaxv, 2).ToString(CultureInfo.InvariantCulture);

					Rectangle maxSample = new Rectangle(m.X + 360, m.Y + 3, 45, H - 8);
					grfx.FillPath(_maxSpectrumPen.Brush, getRoundedRectangle(maxSample, 8));
					grfx.DrawString(maxv, _markerTypeFont,
						_labelColorUnitDark, new Rectangle(m.X + 360, m.Y, 45, H), _drawCenter);
				}
				else if (SA.HoldMode == ValueHoldMode.MinMaxHold)
				{
					// In this loop an index taken from the max-hold array also reads the min-hold
					// array, so that array must have at least as many points.
					for (int pids = 0; pids < SA.maxHoldSpectrumPoints.Length; pids++)
					{
						if (SA.maxHoldSpectrumPoints[pids].X == markerPosition.X)
						{
							peakminv = SA.minHoldSpectrumPoints[pids].Y;
							peakmaxv = SA.maxHoldSpectrumPoints[pids].Y;
							peakminvd = SA.minHoldSpectrumPoints[pids].Y - marker1Position.Y;
							peakmaxvd = SA.maxHoldSpectrumPoints[pids].Y - marker1Position.Y;
						}
					}

					minv = delta ? "Δ " + Math.Round(peakminvd, 2).ToString(CultureInfo.InvariantCulture) : Math.Round(peakminv, 2).ToString(CultureInfo.InvariantCulture);
					maxv = delta ? "Δ " + Math.Round(peakmaxvd, 2).ToString(CultureInfo.InvariantCulture) : Math.Round(peakmaxv, 2).ToString(CultureInfo.InvariantCulture);

					Rectangle minSample = new Rectangle(m.X + 360, m.Y + 3, 45, H - 8);
					grfx.FillPath(_minSpectrumPen.Brush, getRoundedRectangle(minSample, 8));
					grfx.DrawString(minv, _markerTypeFont,
						_labelColorUnitDark, new Rectangle(m.X + 360, m.Y, 45, H), _drawCenter);

					// The second chip sits 60 px to the right of the first, matching the 60 px of
					// row width added for each hold column.
					Rectangle maxSample = new Rectangle(m.X + 420, m.Y + 3, 45, H - 8);
					grfx.FillPath(_maxSpectrumPen.Brush, getRoundedRectangle(maxSample, 8));
					grfx.DrawString(maxv, _markerTypeFont,
						_labelColorUnitDark, new Rectangle(m.X + 420, m.Y, 45, H), _drawCenter);
				}
			}

			// The blinking outline covers 360 px plus 60 px for each hold column.
			if (((int)_propertyInEdit == 1 + markerIndex) && _blinkOn)
			{
				int r = 8;
				int inf = 0;
				Rectangle rrc = new Rectangle(m.X, m.Y, 360 + 60 * holdModeMarkers, H);
				rrc.Inflate(inf, inf);
				grfx.DrawPath(new Pen(_propertyInEditColors[_propertyInEditState], 2.0f), getRoundedRectangle(rrc, r));
			}
			grfx.SmoothingMode = SmoothingMode.None;

			// The next call draws one row lower. Nothing in this routine resets the counter.
			_markerLabelsDrawn++;
		}

		/// <summary>
		/// Draws a teardrop pin whose tip is at drawOn. When reversed is set it hangs below the
		/// point. A gradient tick at the spectrum's left edge marks the same height, and the
		/// marker's short name is written inside the pin's circle.
		/// </summary>
		private void drawMarker(Graphics grfx, PointF drawOn, int upper, int markerId, Rectangle _specRect, bool reversed)
		{
			int LR = 2, W = 12, H = 80;

			String cname = markerShortName(markerId);

			grfx.SmoothingMode = SmoothingMode.AntiAlias;

			Color baseColor = _markerColors[markerId].Color;
			Color shadeColor = Color.FromArgb(baseColor.A, (int)(baseColor.R * 0.6), (int)(baseColor.G * 0.6), (int)(baseColor.B * 0.6));





			GraphicsPath path = new GraphicsPath();

			// The tip is moved 1 px away from the trace: upward for a normal pin, downward for a
			// reversed one.
			drawOn.Y = drawOn.Y + (reversed ? 1 : -1);

			if (!reversed)
			{
				// The path curves from the tip to the left shoulder, then follows a 280° arc of
				// the circle centred 2×_markerSize above the tip, then curves back to the tip.
				path.AddBezier(drawOn, drawOn, new PointF(drawOn.X - _markerSize / 2 + 3, drawOn.Y - _markerSize + 2), new PointF(drawOn.X - _markerSize / 2, drawOn.Y - _markerSize));
				path.AddArc((int)drawOn.X - (int)_markerSize, (int)drawOn.Y - (int)_markerSize * 3, (int)_markerSize * 2, (int)_markerSize * 2, 130, 280);
				path.AddBezier(new PointF(drawOn.X + _markerSize / 2, drawOn.Y - _markerSize), new PointF(drawOn.X + _markerSize / 2 - 3, drawOn.Y - _markerSize + 2), drawOn, drawOn);
			}
			else
			{
				path.AddBezier(drawOn, drawOn, new PointF(drawOn.X - _markerSize / 2 + 3, drawOn.Y + _markerSize - 2), new PointF(drawOn.X - _markerSize / 2, drawOn.Y + _markerSize));
				// The mirrored path uses a circle centred 2×_markerSize below the tip, traced with
				// negative angles.
				path.AddArc((int)drawOn.X - (int)_markerSize, (int)drawOn.Y + (int)_markerSize, (int)_markerSize * 2, (int)_markerSize * 2, -130, -280);
				path.AddBezier(new PointF(drawOn.X + _markerSize / 2, drawOn.Y + _markerSize), new PointF(drawOn.X + _markerSize / 2 - 3, drawOn.Y + _markerSize - 2), drawOn, drawOn);
			}

			path.CloseAllFigures();

			grfx.FillPath(_markerColors[markerId], path);

			// An arrowhead 12 px wide and 12 px tall points at the left edge. A 2 px bar runs from
			// it out to 80 px, all at the tip's height.
			PointF[] labelShape = {
                                  new PointF(_specRect.X, drawOn.Y),
                                  new PointF(_specRect.X + W, drawOn.Y - W/2),
                                  new PointF(_specRect.X + W, drawOn.Y - LR/2 ),
                                  new PointF(_specRect.X + H, drawOn.Y - LR/2),
                                  new PointF(_specRect.X + H, drawOn.Y + LR/2),
                                  new PointF(_specRect.X + W, drawOn.Y + LR/2),
                                  new PointF(_specRect.X + W, drawOn.Y + W/2),
                                  new PointF(_specRect.X, drawOn.Y)
                                };

			// The brush fades from the marker colour to transparent over 90 px. The Blend keeps
			// full colour up to 20%, is 70% faded at 70%, and is fully transparent at the end.
			LinearGradientBrush lgbrush = new LinearGradientBrush(new Point(_specRect.X, (int)drawOn.Y),
				new Point(_specRect.X + H + 10, (int)drawOn.Y),
				baseColor, Color.Transparent);

			Blend bb = new Blend();
			bb.Factors = new float[] { 0, 0, 0.7f, 1 };
			bb.Positions = new float[] { 0, 0.2f, 0.7f, 1 };
			lgbrush.Blend = bb;

			grfx.FillPolygon(lgbrush, labelShape);
			lgbrush.Dispose();

			// Only the marker whose number matches 1 + _propertyInEdit's value gets the lightened
			// outline.
			if ((int)_propertyInEdit == 1 + markerId)
			{
				grfx.DrawPath(new Pen(lightenColor(baseColor, 0.4), (float)_markerOutlineWidth), path);
			}

			int cc = 0;

			if (cname != "C")
				cc = 1;

			// The label box is the same square as the arc's bounding box, so the name is centred
			// in the circle.
			if (!reversed)
			{
				grfx.DrawString(cname, _markerLabelFont, _labelColorUnit,
					new Rectangle((int)(drawOn.X) - (int)_markerSize + cc,
								1 + (int)(drawOn.Y) - (int)_markerSize * 3,
								(int)_markerSize * 2, (int)_markerSize * 2), _drawCenter);
			}
			else
			{
				grfx.DrawString(cname, _markerLabelFont, _labelColorUnit,
					new Rectangle((int)(drawOn.X) - (int)_markerSize + cc,
								1 + (int)(drawOn.Y) + (int)_markerSize,
								(int)_markerSize * 2, (int)_markerSize * 2), _drawCenter);
			}
			path.Dispose();
			grfx.SmoothingMode = SmoothingMode.None;
		}

		/// <summary>
		/// Adds inAmount × 255 to each colour channel, caps each at 255 and keeps alpha. With 0.4,
		/// a channel of 200 becomes 255 and a channel of 50 becomes 152.
		/// </summary>
		private static Color lightenColor(Color inColor, double inAmount)
		{
			return Color.FromArgb((int)inColor.A,
			  (int)Math.Min(255, inColor.R + 255 * inAmount),
			  (int)Math.Min(255, inColor.G + 255 * inAmount),
			  (int)Math.Min(255, inColor.B + 255 * inAmount));
		}

		/// <summary>
		/// Draws a box _freqInfoRectWidth wide, made of a 105 px value part in valueBg and a unit
		/// part in _labelColorBG, with the name above or below it. MiddleCenter centres the box on
		/// onLoc, MiddleRight ends it at onLoc, and any other alignment starts it at onLoc.
		/// </summary>
		private void drawFrequencyInfo(Graphics grfx, string name,
			string value, PointF onLoc,
			ContentAlignment align, bool inEdit, bool nameOnTop, Brush valueBg, string unit)
		{
			int valueBoxWidth = 105;

			Size vsize = getStringSize(value, _saPropertyValueFont);
			Size nsize = getStringSize(name, _saPropertyNameFont);
			Size usize = getStringSize(unit, _saPropertyUnitFont);

			// When the name is on top, the box moves down by the name's height and the name sits
			// at onLoc.Y. Otherwise the name goes 2 px below the box.
			Rectangle onRect = new Rectangle((int)onLoc.X, (int)onLoc.Y + (nameOnTop ? nsize.Height : 0), _freqInfoRectWidth, _freqInfoRectHeight);

			PointF nameLoc = new PointF(onRect.X, nameOnTop ? onLoc.Y : onRect.Y + _freqInfoRectHeight + 2);
			if (align == ContentAlignment.MiddleCenter)
			{
				onRect = new Rectangle((int)onLoc.X - _freqInfoRectWidth / 2, (int)onLoc.Y + (nameOnTop ? nsize.Height : 0), _freqInfoRectWidth, _freqInfoRectHeight);
				nameLoc = new PointF(onRect.X + (onRect.Width - nsize.Width) / 2, nameOnTop ? onLoc.Y : onRect.Y + _freqInfoRectHeight + 2);
			}
			else if (align == ContentAlignment.MiddleRight)
			{
				onRect = new Rectangle((int)onLoc.X - _freqInfoRectWidth, (int)onLoc.Y + (nameOnTop ? nsize.Height : 0), _freqInfoRectWidth, _freqInfoRectHeight);
				nameLoc = new PointF(onRect.X + onRect.Width - nsize.Width, nameOnTop ? onLoc.Y : onRect.Y + _freqInfoRectHeight + 2);
			}

			PointF valueLoc = new PointF(onRect.X + 4 + valueBoxWidth - vsize.Width, onRect.Y - 1 + (_freqInfoRectHeight - vsize.Height) / 2);
			// The unit is centred in the width left of the box after the 105 px value part.
			PointF unitLoc = new PointF(onRect.X + valueBoxWidth + (_freqInfoRectWidth - valueBoxWidth - usize.Width) / 2, onRect.Y + (_freqInfoRectHeight - usize.Height) / 2);

			int rad = 8;
			grfx.SmoothingMode = SmoothingMode.AntiAlias;
			// While editing, on the blink phase, a rounded rectangle in the edit colour is filled
			// 3 px larger than the box plus the name. It is then refilled with the background 1 px
			// larger than the box, which leaves a 2 px ring.
			if (inEdit)
			{
				if (_blinkOn)
				{
					int inf = 3;
					Rectangle rrc = new Rectangle(onRect.X, (int)onLoc.Y, onRect.Width, onRect.Height + nsize.Height);
					rrc.Inflate(inf, inf);
					grfx.FillPath(_propertyInEditColors[_propertyInEditState], getRoundedRectangle(rrc, rad));
					rrc.Inflate((-1 * inf) + 1, (-1 * inf) + 1);
					grfx.FillPath(_BGFillBrush, getRoundedRectangle(rrc, rad));
				}
			}
			// This first path rounds only the left corners. Its right side is a straight edge at
			// the end of the value part.
			GraphicsPath p = new GraphicsPath();

			p.AddArc(onRect.X, onRect.Y, rad, rad, 180, 90);

			p.AddLine(onRect.X + rad, onRect.Y, onRect.X + valueBoxWidth, onRect.Y);
			p.AddLine(onRect.X + valueBoxWidth, onRect.Y, onRect.X + valueBoxWidth, onRect.Y + onRect.Height);
			p.AddLine(onRect.X + valueBoxWidth, onRect.Y + onRect.Height, onRect.X + rad, onRect.Y + onRect.Height);

			p.AddArc(onRect.X, onRect.Y + onRect.Height - rad, rad, rad, 90, 90);

			p.CloseAllFigures();

			grfx.FillPath(valueBg, p);

			// This second path fills the unit part and rounds only the right corners.
			p = new GraphicsPath();

			p.AddLine(onRect.X + valueBoxWidth, onRect.Y, onRect.X + onRect.Width - rad, onRect.Y);
			p.AddArc(onRect.X + onRect.Width - rad, onRect.Y, rad, rad, 270, 90);
			p.AddLine(onRect.X + onRect.Width, onRect.Y + rad, onRect.X + onRect.Width, onRect.Y + onRect.Height - rad);
			p.AddArc(onRect.X + onRect.Width - rad, onRect.Y + onRect.Height - rad, rad, rad, 0, 90);
			p.AddLine(onRect.X + onRect.Width - rad, onRect.Y + onRect.Height, onRect.X + valueBoxWidth, onRect.Y + onRect.Height);

			p.CloseAllFigures();

			grfx.FillPath(_labelColorBG, p);

			grfx.DrawString(name, _saPropertyNameFont, _labelColorUnitDark, nameLoc);



			grfx.DrawString(unit, _saPropertyUnitFont, _labelColorUnit, unitLoc);
			grfx.DrawString(value, _saPropertyValueFont, _labelColorUnit,
				new Rectangle(onRect.X, onRect.Y, valueBoxWidth, onRect.Height), _drawRight);

			grfx.SmoothingMode = SmoothingMode.None;
		}

		/// <summary>
		/// Returns a new path that the caller must dispose. radius is passed as the arc's width and
		/// height, so the visible corner radius is half of it. The four corners are added clockwise
		/// from top-left, and CloseAllFigures joins them with straight edges.
		/// </summary>
		private GraphicsPath getRoundedRectangle(Rectangle r, int radius)
		{
			GraphicsPath p = new GraphicsPath();

			p.AddArc(r.X, r.Y, radius, radius, 180, 90);
			p.AddArc(r.X + r.Width - radius, r.Y, radius, radius, 270, 90);
			p.AddArc(r.X + r.Width - radius, r.Y + r.Height - radius, radius, radius, 0, 90);
			p.AddArc(r.X, r.Y + r.Height - radius, radius, radius, 90, 90);

			p.CloseAllFigures();

			return p;
		}
		#endregion


	}
	#endregion

}
