/*
 * Builds the window's second and third menu tiers out of stacked buttons on hidden panels, one
 * group each for frequency, marker, trace, tools and system settings. Each create method fills one
 * level-2 panel and stores it in _level2Menu under its area ID. It then fills an array of level-3
 * panels, indexed by the position of the level-2 button that opens each one, and stores that array
 * in _level3Menu. All panels are added to _controlPanel, so _level2Menu, _level3Menu and
 * _controlPanel must already exist when these methods run. Three factory helpers place each button
 * one button height below the previous one and wire a shared click handler per group.
 * hideLevel3Menu later walks every stored array to hide the panels, and change_unit_click swaps
 * the frequency unit between GHz and MHz.
 */
using SpectrumAnalyzerControl.Properties;
using System;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml.XPath;

namespace SpectrumAnalyzerControl
{
    public partial class SAMainWnd : Form

    {

        #region Menü

        #region Level 2/3 Frequenz Einstellungen

        /// <summary>
        /// Creates the frequency level-2 panel (CENTER, SPAN, START/STOP, RBW, VBW) and its level-3
        /// panels. The level-3 array has one slot per level-2 button, but only the SPAN_ID,
        /// STARTSTOP_ID, RBW_ID and VBW_ID slots get a panel; the rest stay null, which
        /// hideLevel3Menu skips.
        /// </summary>
        private void createFrequencyMenu()
        {

            // Level 2 menu for freqency settings

            Panel freqSettings = new Panel();
            freqSettings.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
            // The level-2 column sits at x 153, to the right of the level-3 column at x 77, and
            // the anchor keeps both attached to the top right edge when the window resizes.
            freqSettings.Location = new System.Drawing.Point(153, 3);
            freqSettings.Size = new Size(77, 381);
            freqSettings.Visible = false;;
            // CENTER, SPAN, RBW and VBW carry their SAProperty name as Tag; START/STOP carries
            // null and only opens its submenu.
            freqSettings.Controls.Add(createSimpleButton("CENTER",           0, true,  new EventHandler(level_2_settings_click), SAProperty.Center.ToString() ,11f, true));
            freqSettings.Controls.Add(createSimpleButton("SPAN",             1, true,  new EventHandler(level_2_settings_click), SAProperty.Span.ToString(),11f, true));
            freqSettings.Controls.Add(createSimpleButton("START\nSTOP",      2, true,  new EventHandler(level_2_settings_click), null,11f, true));
            freqSettings.Controls.Add(createSimpleButton("RBW",              3, true,  new EventHandler(level_2_settings_click), SAProperty.RBW.ToString(),12, true));
            freqSettings.Controls.Add(createSimpleButton("VBW",              4, true,  new EventHandler(level_2_settings_click), SAProperty.VBW.ToString(),12, true));
            this._level2Menu[FREQ_ID] = freqSettings;


            // Level 3 menus for freqency settings
            Panel[] freqSubmenus = new Panel[freqSettings.Controls.Count];

            Panel span = new ControlPanel();
            span.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
            span.Location = new System.Drawing.Point(77, 3);
            span.Size = new Size(77, 381);
            span.Visible = false;;
            // MIN SPAN and FULL SPAN are not toggleable, so they act as one-shot commands rather
            // than selections.
            span.Controls.Add(createSimpleButton("MIN\nSPAN",  0, false,  new EventHandler(span_settings_click), null,11f, true));
            span.Controls.Add(createSimpleButton("FULL\nSPAN", 1, false,  new EventHandler(span_settings_click), null,11f, true));
            freqSubmenus[SPAN_ID] = span;
            this._controlPanel.Controls.Add(span);


            Panel startStop = new Panel();
            startStop.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
            startStop.Location = new System.Drawing.Point(77, 3);
            startStop.Size = new Size(77, 381);
            startStop.Visible = false;;
            // START and STOP each carry their own SAProperty tag, so one handler can serve both
            // buttons.
            startStop.Controls.Add(createSimpleButton("START",  0, true,  new EventHandler(start_stop_settings_click), SAProperty.Start.ToString(),11f, true));
            startStop.Controls.Add(createSimpleButton("STOP",   1, true,  new EventHandler(start_stop_settings_click), SAProperty.Stop.ToString(),  11f, true));
            freqSubmenus[STARTSTOP_ID] = startStop;
            this._controlPanel.Controls.Add(startStop);

            Panel rbw = new Panel();
            rbw.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
            rbw.Location = new System.Drawing.Point(77, 3);
            // Taller than the other submenus (480 instead of 381) to fit one button per RBW value
            // plus AUTO.
            rbw.Size = new Size(77, 480);
            rbw.Visible = false;;

            // One button per RBW enum member, in declaration order. The label is the member's
            // integer value, so a member valued 100 shows "100", and the button index equals the
            // enum position.
            for (int i = 0; i < Enum.GetValues(typeof(RBW)).Length; i ++ )

                rbw.Controls.Add(createSimpleButton(((int)Enum.GetValues(typeof(RBW)).GetValue(i)).ToString(), i, true, new EventHandler(rbw_settings_click), null, 13f, false));
            // AUTO is placed at index Length, directly below the last value button. With four
            // members, for example, it gets index 4 and y = 4 * button height.
            rbw.Controls.Add(createSimpleButton("AUTO", Enum.GetValues(typeof(RBW)).Length, true, new EventHandler(rbw_settings_click), null, 13f, false));

            // SA.Family is a string, so it is compared with the enum name text. Which buttons are
            // disabled depends on position in the RBW enum: index 4 for Sub3, indices 0 and 1 for
            // V2. Reordering the enum changes which values are blocked.
            if (SA.Family == SpectrumFamily.Sub3.ToString())
            {
                rbw.Controls[4].Enabled = false;
            }
            else if (SA.Family == SpectrumFamily.V2.ToString())
            {
                rbw.Controls[0].Enabled = false;
                rbw.Controls[1].Enabled = false;
            }

            freqSubmenus[RBW_ID] = rbw;
            this._controlPanel.Controls.Add(rbw);

            Panel vbw = new Panel();
            vbw.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
            vbw.Location = new System.Drawing.Point(77, 3);
            vbw.Size = new Size(77, 480);
            vbw.Visible = false;;

            // Built the same way as the RBW list: integer-valued labels in enum order, then AUTO
            // at index Length. No family-specific entries are disabled here.
            for (int i = 0; i < Enum.GetValues(typeof(VBW)).Length; i ++ )

                vbw.Controls.Add(createSimpleButton(((int)Enum.GetValues(typeof(VBW)).GetValue(i)).ToString(), i, true, new EventHandler(vbw_settings_click), null, 13f, false));
            vbw.Controls.Add(createSimpleButton("AUTO", Enum.GetValues(typeof(VBW)).Length, true, new EventHandler(vbw_settings_click), null, 13f, false));

            freqSubmenus[VBW_ID] = vbw;
            this._controlPanel.Controls.Add(vbw);

            this._level3Menu[FREQ_ID] = freqSubmenus;

            // Added after its submenus. Controls added later sit lower in the WinForms z-order, so
            // this level-2 panel is drawn behind any level-3 panel it overlaps.
            this._controlPanel.Controls.Add(freqSettings);
        }

        #endregion

        #region Level 2/3 Marker Einstellungen

        /// <summary>
        /// Creates the marker grid and one level-3 panel per marker. Unlike the other groups, the
        /// level-3 array is sized by _markerCount instead of by the level-2 button count.
        /// </summary>
        private void createMarkerMenu()
        {
            // Level 2 menu for Marker settings


            Panel mSettings = new ControlPanel();
            mSettings.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
            mSettings.Location = new System.Drawing.Point(76, 3);
            // Twice the usual width because createMarkerButton lays the ten marker buttons out in
            // two columns of five.
            mSettings.Size = new Size(154, 381);
            mSettings.Visible = false;;
            // Buttons are lettered A to K without J. Each gets its own colour overlay image, and
            // its index sets its grid cell.
            mSettings.Controls.Add(createMarkerButton("A", 0, true, new EventHandler(level_2_settings_click), Resources.btn_m1_color));
            mSettings.Controls.Add(createMarkerButton("B", 1, true, new EventHandler(level_2_settings_click), Resources.btn_m2_color));
            mSettings.Controls.Add(createMarkerButton("C", 2, true, new EventHandler(level_2_settings_click), Resources.btn_m3_color));
            mSettings.Controls.Add(createMarkerButton("D", 3, true, new EventHandler(level_2_settings_click), Resources.btn_m4_color));
            mSettings.Controls.Add(createMarkerButton("E", 4, true, new EventHandler(level_2_settings_click), Resources.btn_m5_color));
            mSettings.Controls.Add(createMarkerButton("F", 5, true, new EventHandler(level_2_settings_click), Resources.btn_m6_color));
            mSettings.Controls.Add(createMarkerButton("G", 6, true, new EventHandler(level_2_settings_click), Resources.btn_m7_color));
            mSettings.Controls.Add(createMarkerButton("H", 7, true, new EventHandler(level_2_settings_click), Resources.btn_m8_color));
            mSettings.Controls.Add(createMarkerButton("I", 8, true, new EventHandler(level_2_settings_click), Resources.btn_m9_color));
            mSettings.Controls.Add(createMarkerButton("K", 9, true, new EventHandler(level_2_settings_click), Resources.btn_m10_color));
            this._level2Menu[MARKER_ID] = mSettings;
            this._controlPanel.Controls.Add(mSettings);


            // Level 3 menus for Marker settings
            Panel[] mSubmenus = new Panel[this._markerCount];

            for (int i = 0; i < this._markerCount; i++ )
            {
                Panel marker = new ControlPanel();
                marker.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
                // Placed at x 0, left of the wide marker grid, not at x 77 like the other level-3
                // panels.
                marker.Location = new System.Drawing.Point(0, 3);
                marker.Size = new Size(77, 381);
                marker.Visible = false;;
                // Every button of marker i carries Tag "M" + (i + 1); for example, i = 2 gives
                // "M3". This lets the shared marker handler tell the markers apart.
                marker.Controls.Add(createSimpleButton("MAX",    0, true, new EventHandler(marker_settings_click), "M" + (i + 1).ToString(), 15f, false));
                marker.Controls.Add(createSimpleButton("MIN",    1, true, new EventHandler(marker_settings_click), "M" + (i + 1).ToString(), 15f, false));
                marker.Controls.Add(createSimpleButton("FREQ",   2, true, new EventHandler(marker_settings_click), "M" + (i + 1).ToString(), 15f, false));
               

                // The first marker gets no delta button, so its "none" icon button sits at index
                // 3. Every later marker gets a delta button at index 3 and the "none" button at
                // index 4. The "none" button starts selected and cannot be deselected by clicking
                // it.
                if(i == 0)
                {
                    marker.Controls.Add(createIconButton(3, true, new EventHandler(marker_settings_click), "M" + (i + 1).ToString(), Resources.btn_markernone_icon_normal, Resources.btn_markernone_icon_selected, false));
                    ((SA_Button)marker.Controls[3]).setSelected(true);
                }
                else
                {
                    // Only the delta button allows deselection (last argument true), so it can be
                    // switched off again by a second click.
                    marker.Controls.Add(createIconButton(3, true, new EventHandler(marker_settings_click), "M" + (i + 1).ToString(), Resources.btn_delta_icon_normal, Resources.btn_delta_icon_selected, true));
                    marker.Controls.Add(createIconButton(4, true, new EventHandler(marker_settings_click), "M" + (i + 1).ToString(), Resources.btn_markernone_icon_normal, Resources.btn_markernone_icon_selected, false));
                    ((SA_Button)marker.Controls[4]).setSelected(true);
                }
                mSubmenus[i] = marker;
                this._controlPanel.Controls.Add(marker);
            }

            this._level3Menu[MARKER_ID] = mSubmenus;
        }

        #endregion

        #region Level 2/3 Trace Einstellungen

        /// <summary>
        /// Creates the trace level-2 panel with six buttons and level-3 panels for the first five.
        /// The SIGNAL ID button (index 5) carries its SAProperty tag and has no submenu, so its
        /// slot stays null.
        /// </summary>
        private void createTraceMenu()
        {
            // Level 2 menu for Trace settings

            Panel trace = new ControlPanel();
            trace.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
            trace.Location = new System.Drawing.Point(153, 3);
            trace.Size = new Size(77, 480);
            trace.Visible = false;;
            trace.Controls.Add(createSimpleButton("AVG",                  0, true, new EventHandler(level_2_settings_click), null,11, true));
            trace.Controls.Add(createSimpleButton("HOLD",                 1, true, new EventHandler(level_2_settings_click), null,11, true));
            trace.Controls.Add(createSimpleButton("SWEEP\nMODE",          2, true, new EventHandler(level_2_settings_click), null,11f, true));
            // The two-line labels get smaller fonts (9f) so the longer words fit the button width.
            trace.Controls.Add(createSimpleButton("DETECT\nMODE",         3, true, new EventHandler(level_2_settings_click), null,9f, true));
            trace.Controls.Add(createSimpleButton("SPECTRUM\nMONITOR",    4, true, new EventHandler(level_2_settings_click), null, 9f, true));
            trace.Controls.Add(createSimpleButton("SIGNAL\nID",           5, true, new EventHandler(level_2_settings_click), SAProperty.SignalID.ToString() ,10f, true));

            this._level2Menu[TRACE_ID] = trace;
            this._controlPanel.Controls.Add(trace);

            // Level 3 menus for Trace settings

            Panel[] traceSubmenus = new Panel[trace.Controls.Count];

            Panel avg = new ControlPanel();
            avg.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
            avg.Location = new System.Drawing.Point(77, 3);
            avg.Size = new Size(77, 381);
            avg.Visible = false;;

            // One averaging button per entry of SA.sampleCntValues, labelled with the entry's text
            // and positioned by list index. An empty list leaves the panel without buttons.
            for (int i = 0; i < SA.sampleCntValues.Count; i++)
            {
                avg.Controls.Add(createSimpleButton(SA.sampleCntValues[i].ToString(), i, true, new EventHandler(sample_settings_click), null,15f, true));
            }

            traceSubmenus[AVG_ID] = avg;
            this._controlPanel.Controls.Add(avg);

            Panel hold = new ControlPanel();
            hold.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
            hold.Location = new System.Drawing.Point(77, 3);
            hold.Size = new Size(77, 381);
            hold.Visible = false;;
            // One button per string in _holdModes, in array order; the index becomes both the
            // position and the order the handler sees.
            for (int i = 0; i < _holdModes.Length; i++)
            {
                hold.Controls.Add(createSimpleButton(_holdModes[i], i, true, new EventHandler(hold_settings_click), null,12f, true));
            }

            traceSubmenus[HOLD_ID] = hold;
            this._controlPanel.Controls.Add(hold);

            Panel sweepMode = new Panel();
            sweepMode.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
            sweepMode.Location = new System.Drawing.Point(77, 3);
            sweepMode.Size = new Size(77, 381);
            sweepMode.Visible = false;;
            // The loop count comes from the SweepMode enum, but the labels come from
            // _sweepModes[i]. The array therefore needs at least as many entries as the enum, or
            // indexing throws IndexOutOfRangeException.
            for (int i = 0; i < Enum.GetValues(typeof(SweepMode)).Length; i++)
            {
                sweepMode.Controls.Add(createSimpleButton(_sweepModes[i], i, true, new EventHandler(sweep_settings_click), null,12f, false));
            }
            ((SA_Button)sweepMode.Controls[0]).setSelected(true);

            traceSubmenus[SWEEP_ID] = sweepMode;
            this._controlPanel.Controls.Add(sweepMode);


            Panel detectorMode = new Panel();
            detectorMode.Location = new System.Drawing.Point(77, 3);
            detectorMode.Size = new Size(77, 381);
            detectorMode.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
            detectorMode.Visible = false; ;
            // Uses the same pattern as sweep mode: the count comes from the Detector enum and the
            // labels from _detectorModes. The first entry is preselected, and clicking cannot
            // clear the selection.
            for (int i = 0; i < Enum.GetValues(typeof(Detector)).Length; i++)
            {
                detectorMode.Controls.Add(createSimpleButton(_detectorModes[i], i, true, new EventHandler(detector_settings_click),null, 12f, false));
            }
            ((SA_Button)detectorMode.Controls[0]).setSelected(true);

            traceSubmenus[DETECT_ID] = detectorMode;
            this._controlPanel.Controls.Add(detectorMode);


            Panel monitorMode = new Panel();
            monitorMode.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
            monitorMode.Location = new System.Drawing.Point(77, 3);
            monitorMode.Size = new Size(77, 381);
            monitorMode.Visible = false; ;
            
            // The button positions come from the MONITOR_* constants rather than 0..3. All four
            // buttons are non-toggleable commands handled by monitor_settings_click.
            monitorMode.Controls.Add(createSimpleButton("LOAD\nCFG",   MONITOR_LOAD_ID,  false, new EventHandler(monitor_settings_click),null, 12f, false));
            monitorMode.Controls.Add(createSimpleButton("SAVE\nCFG",   MONITOR_SAVE_ID,  false, new EventHandler(monitor_settings_click),null, 12f, false));
            monitorMode.Controls.Add(createSimpleButton("EDIT\nCFG",   MONITOR_EDIT_ID,  false, new EventHandler(monitor_settings_click), null, 12f, false));
            monitorMode.Controls.Add(createSimpleButton("REPORT",      MONITOR_STATS_ID, false, new EventHandler(monitor_settings_click),null, 12f, false));

            // Slot 4 is the literal index of the SPECTRUM MONITOR button created above at position
            // 4.
            traceSubmenus[4] = monitorMode;
            this._controlPanel.Controls.Add(monitorMode);

            this._level3Menu[TRACE_ID] = traceSubmenus;
        }

        #endregion

        #region Level 2/3 Tools Einstellungen

        /// <summary>
        /// Creates the tools level-2 panel and level-3 panels for power-in-band, mask, export and
        /// import. Button positions and array slots both use the same *_ID constants, so the
        /// constants must be distinct and smaller than the level-2 button count.
        /// </summary>
        private void createToolsMenu()
        {
            // Level 2 menu for tools

            Panel tool = null;
            // One local panel variable is reused for every submenu below; each panel is stored
            // into the array and _controlPanel before the variable is reassigned.
            Panel[] toolsSubmenus;


            Panel toolsMenu = new ControlPanel();
            toolsMenu.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
            toolsMenu.Location = new System.Drawing.Point(153, 3);
            toolsMenu.Size = new Size(77, 381);
            toolsMenu.Visible = false;;
            toolsMenu.Controls.Add(createSimpleButton("POWER\nIN\nBAND", PIB_ID, true, new EventHandler(level_2_settings_click), null,11f, true));
            // OVERLAY carries TAG_DISABLE_AUTO_DESELECT as its Tag instead of a property name, and
            // no level-3 panel is built for it here.
            toolsMenu.Controls.Add(createSimpleButton("OVERLAY",        OVERLAY_ID, true, new EventHandler(level_2_settings_click), TAG_DISABLE_AUTO_DESELECT,11f, true));
            toolsMenu.Controls.Add(createSimpleButton("MASK",           REF_LINE_MENU_ID, true, new EventHandler(level_2_settings_click), null,11f, true));
            toolsMenu.Controls.Add(createSimpleButton("EXPORT",         EXPORT_ID, true, new EventHandler(level_2_settings_click), null,11f, true));
            toolsMenu.Controls.Add(createSimpleButton("IMPORT",         IMPORT_MENU_ID, true, new EventHandler(level_2_settings_click), null,11f, true));

            // Allocated after the five level-2 buttons exist, so it has one slot per tools button.
            toolsSubmenus = new Panel[toolsMenu.Controls.Count];

            this._level2Menu[TOOLS_ID] = toolsMenu;
            this._controlPanel.Controls.Add(toolsMenu);

            // Level 3 menus for tools - POWER IN BAND

            tool = new ControlPanel();
            tool.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
            tool.Location = new System.Drawing.Point(77, 3);
            tool.Size = new Size(77, 381);
            tool.Visible = false;;
            // The first power-in-band button shows the TITLE_ON text. The BW Manual and FREQ
            // buttons are tagged _deselectTag, so hideLevel3Menu clears their selection whenever
            // level-3 menus are hidden.
            tool.Controls.Add(createSimpleButton(TITLE_ON,   0, true, new EventHandler(pm_settings_click), null,13f, true));
            tool.Controls.Add(createSimpleButton("BW\nAuto", 1, true, new EventHandler(pm_settings_click), null,13f, true));
            tool.Controls.Add(createSimpleButton("BW\nManual",       2, true, new EventHandler(pm_settings_click), _deselectTag, 13f, true));
            tool.Controls.Add(createSimpleButton("FREQ",             3, true, new EventHandler(pm_settings_click), _deselectTag, 13f, true));
            toolsSubmenus[PIB_ID] = tool;
            this._controlPanel.Controls.Add(tool);
            this._controlPanel.Controls.Add(null);

            // Level 3 menus for Ref lines
            tool = new ControlPanel();
            tool.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
            tool.Location = new System.Drawing.Point(77, 3);
            tool.Size = new Size(77, 381);
            tool.Visible = false;;

            // Mask buttons are positioned by the REF_* constants. SELECT MASK is the only
            // non-toggleable one, and SHOW STATUS starts selected.
            tool.Controls.Add(createSimpleButton(TITLE_ON,       REF_ENABLE_ID, true, new EventHandler(ref_line_menu_click), null, 11f, true));
            tool.Controls.Add(createSimpleButton("SELECT\nMASK", REF_SELECT_ID, false, new EventHandler(ref_line_menu_click), null,11f, true));
            tool.Controls.Add(createSimpleButton("MASK\nCENTER", REF_CENTER_ID, true, new EventHandler(ref_line_menu_click), null, 11f, true));
            tool.Controls.Add(createSimpleButton("MASK\nLEVEL",  REF_LINE_LEVEL_ID, true, new EventHandler(ref_line_menu_click), null, 11f, true));
            tool.Controls.Add(createSimpleButton("SHOW\nSTATUS", REF_LINE_SHOW_STATUS_ID, true, new EventHandler(ref_line_menu_click), null, 11f, true));
            ((SA_Button)tool.Controls[REF_LINE_SHOW_STATUS_ID]).setSelected(true);

            toolsSubmenus[REF_LINE_MENU_ID] = tool;
            this._controlPanel.Controls.Add(tool);

            // Level 3 menus for Export
            tool = new ControlPanel();
            tool.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
            tool.Location = new System.Drawing.Point(77, 3);
            tool.Size = new Size(77, 381);
            tool.Visible = false;;

            // All five export entries are one-shot commands (not toggleable), dispatched by
            // export_settings_click using their *_ID positions.
            tool.Controls.Add(createSimpleButton("SAVE\nIMAGE",  SAVEIMAGE_ID,     false, new EventHandler(export_settings_click), null, 11f, true));
            tool.Controls.Add(createSimpleButton("SAVE\nSCC",    SAVESCC_ID,       false, new EventHandler(export_settings_click), null, 11f, true));
            tool.Controls.Add(createSimpleButton("ADD\nTO\nREPORT",  ADD_TO_REPORT_ID, false, new EventHandler(export_settings_click), null, 11f, true));
            tool.Controls.Add(createSimpleButton("SHOW\nREPORT", SHOW_REPORT_ID,   false, new EventHandler(export_settings_click), null, 11f, true));
            tool.Controls.Add(createSimpleButton("NEW\nREPORT",  NEW_REPORT_ID,    false, new EventHandler(export_settings_click), null, 11f, true));
            toolsSubmenus[EXPORT_ID] = tool;
            this._controlPanel.Controls.Add(tool);

            // Level 3 menus for Import
            tool = new ControlPanel();
            tool.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
            tool.Location = new System.Drawing.Point(77, 3);
            tool.Size = new Size(77, 381);
            tool.Visible = false;;

            // The import panel holds only two buttons, so it leaves empty space below them in its
            // 381-pixel height.
            tool.Controls.Add(createSimpleButton("OPEN\nSCC",  IMPORT_ID,     false, new EventHandler(import_menu_click), null, 11f, false));
            tool.Controls.Add(createSimpleButton("ADD\nGPS",    IMPORT_GPX_ID,       false, new EventHandler(import_menu_click), null, 11f, false));

            toolsSubmenus[IMPORT_MENU_ID] = tool;
            this._controlPanel.Controls.Add(tool);

            this._level3Menu[TOOLS_ID] = toolsSubmenus;
        }

        #endregion

        #region Level 2/3 Systemeinstellungen

        /// <summary>
        /// Creates the system level-2 panel and level-3 panels for LEVEL and REF only. OPTIONS,
        /// UPDATE FW, PRESET and OFFLINE are non-toggleable buttons without a submenu, so their
        /// slots stay null.
        /// </summary>
        private void createSettingsMenu()
        {
            // Level 2 menu for Settings

            Panel settingsMenu = new ControlPanel();
            settingsMenu.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
            settingsMenu.Location = new System.Drawing.Point(153, 2);
            settingsMenu.Size = new Size(77, 470);
            settingsMenu.Visible = false;;
            settingsMenu.Controls.Add(createSimpleButton("OPTIONS",  OPTIONS_ID,           false, new EventHandler(level_2_settings_click), null, 11f, false));
            // This label uses "\r\n" as its line break, while the other labels use "\n".
            settingsMenu.Controls.Add(createSimpleButton("UPDATE\r\nFW",  UPDATEFW_ID,           false, new EventHandler(level_2_settings_click), null, 11f, false));
            
            
            settingsMenu.Controls.Add(createSimpleButton("LEVEL",    LEVEL_SETTINGS_ID, true,  new EventHandler(level_2_settings_click), null, 11f, true));
            settingsMenu.Controls.Add(createSimpleButton("PRESET",   PRESET_ID,         false, new EventHandler(level_2_settings_click), null, 11f, false));
            settingsMenu.Controls.Add(createSimpleButton("OFFLINE", REALTIME_ID,      false, new EventHandler(level_2_settings_click), null, 11f, false));
            // REF carries the Gain property name as its Tag and is one of the two toggleable
            // entries that open a level-3 panel.
            settingsMenu.Controls.Add(createSimpleButton("REF",      REF_ID,            true, new EventHandler(level_2_settings_click), SAProperty.Gain.ToString(), 13f, true));
            
            
            this._level2Menu[SYSTEM_ID] = settingsMenu;

            // Level 3 menus for Settings

            Panel[] settingsSubmenus = new Panel[settingsMenu.Controls.Count];

            // Matches the level-2 panel's 470-pixel height to hold five level buttons. Each button
            // is tagged with the SAProperty it edits and handled by level_settings_click.
            Panel generalSettings = new ControlPanel();
            generalSettings.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
            generalSettings.Location = new System.Drawing.Point(77, 3);
            generalSettings.Size = new Size(77, 470);
            generalSettings.Name = "Levels submenu";
            generalSettings.Visible = false;;
            generalSettings.Controls.Add(createSimpleButton("OFFSET",   LEVEL_OFFSET_ID, true, new EventHandler(level_settings_click), SAProperty.RefOffset.ToString(), 13f, true));
            generalSettings.Controls.Add(createSimpleButton("MAX\nLEVEL",   LEVEL_MAX_ID,    true, new EventHandler(level_settings_click), SAProperty.MaxLevel.ToString(), 13f, true));
            generalSettings.Controls.Add(createSimpleButton("MIN\nLEVEL",   LEVEL_MIN_ID,    true, new EventHandler(level_settings_click), SAProperty.MinLevel.ToString(), 13f, true));
            generalSettings.Controls.Add(createSimpleButton("LNA",       LNA_ID,          true, new EventHandler(level_settings_click), SAProperty.LNA.ToString(), 13f, true));
            generalSettings.Controls.Add(createSimpleButton("ATT",       ATTENUATION_ID,  true, new EventHandler(level_settings_click), SAProperty.Attenuation.ToString(), 13f, true));
            settingsSubmenus[LEVEL_SETTINGS_ID] = generalSettings;
            this._controlPanel.Controls.Add(generalSettings);

            Panel ref_ = new ControlPanel();
            ref_.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
            ref_.Location = new System.Drawing.Point(77, 3);
            ref_.Size = new Size(77, 381);
            ref_.Name = "REF submenu";
            ref_.Visible = false;;
            // The five REF step buttons are stacked by the REF_* constants and all go to
            // gain_settings_click. The label text is the only visible distinction between them.
            ref_.Controls.Add(createSimpleButton("+12",       REF_PLUS_12, true, new EventHandler(gain_settings_click), null, 13f, true));
            ref_.Controls.Add(createSimpleButton("+6",        REF_PLUS_6,  true, new EventHandler(gain_settings_click), null, 13f, true));
            ref_.Controls.Add(createSimpleButton("DEF",       REF_DEF,     true, new EventHandler(gain_settings_click), null, 13f, true));
            ref_.Controls.Add(createSimpleButton("-6",        REF_MINUS_6, true, new EventHandler(gain_settings_click), null, 13f, true));
            ref_.Controls.Add(createSimpleButton("-12",       REF_MINUS_12,  true, new EventHandler(gain_settings_click), null, 13f, true));








            settingsSubmenus[REF_ID] = ref_;
            this._controlPanel.Controls.Add(ref_);



            this._level3Menu[SYSTEM_ID] = settingsSubmenus;
            // As in the frequency menu, the level-2 panel is added after its submenus, so it ends
            // up lower in the z-order than them.
            this._controlPanel.Controls.Add(settingsMenu);

        }



        #endregion

        #region Hilfsfunktionen zur Erstellung der Menüknöpfe

        /// <summary>
        /// Shared factory for text buttons. It sets the same four background images, a SemiBold
        /// font at the given point size, and the caller's Tag. toggleable decides whether a click
        /// keeps the button selected, and deselect whether a second click may clear it.
        /// </summary>
        private SA_Button createSimpleButton(string text, int index, bool toggleable, EventHandler handler, string tag, float fontSize, bool deselect)
        {
            SA_Button btn = new SA_Button();
            btn.BackgroundHover = Resources.btn_empty_hover;
            btn.BackgroundIdle = Resources.btn_empty_idle;
            btn.BackgroundPressed = Resources.btn_empty_down;
            btn.BackgroundSelected = Resources.btn_empty_selected;
            btn.DeselectAllowed =deselect;
            btn.Font = new Font(FontSemiBold, fontSize, GraphicsUnit.Point);
            btn.Tag = tag;
            // Stacks buttons by index using the button's own Height before any text is set. For
            // example, index 3 lands at y = 3 * Height, directly under index 2.
            btn.Location = new System.Drawing.Point(0, index * btn.Height);
            btn.Togglable = toggleable;
            btn.Text = text;
            btn.Click += handler;
            return btn;
        }

        /// <summary>
        /// Icon variant of createSimpleButton. It takes idle and selected icons instead of text and
        /// font, and uses the same index-based vertical placement.
        /// </summary>
        private SA_Button createIconButton(int index, bool toggleable, EventHandler handler, string tag, Image iconIdle, Image iconSelected,bool deselect)
        {
            SA_Button btn = new SA_Button();
            btn.BackgroundHover = Resources.btn_empty_hover;
            btn.BackgroundIdle = Resources.btn_empty_idle;
            btn.BackgroundPressed = Resources.btn_empty_down;
            btn.BackgroundSelected = Resources.btn_empty_selected;
            btn.IdleIcon = iconIdle;
            btn.SelectedIcon = iconSelected;
            btn.DeselectAllowed = deselect;
            btn.Tag = tag;
            btn.Location = new System.Drawing.Point(0, index * btn.Height);
            btn.Togglable = toggleable;
            btn.Click += handler;
            return btn;
        }

        /// <summary>
        /// Marker variant. It always allows deselection, uses a 22-point font and adds one colour
        /// overlay image.
        /// </summary>
        private SA_Button createMarkerButton(string text, int index, bool toggleable, EventHandler handler, Image overlay)
        {
            SA_Button btn = new SA_Button();
            btn.BackgroundHover = Resources.btn_empty_hover;
            btn.BackgroundIdle = Resources.btn_empty_idle;
            btn.BackgroundPressed = Resources.btn_empty_down;
            btn.BackgroundSelected = Resources.btn_empty_selected;
            btn.OverlayImages = new Image[] { overlay };
            btn.DeselectAllowed = true;
            btn.Font = new Font(FontSemiBold, 22f, GraphicsUnit.Point);
            // Indices 0-4 fill the left column. Indices 5 and up move one button width plus 1
            // pixel right and restart at the top; for example, index 7 lands at (Width + 1, 2 *
            // Height).
            if (index >= 5) btn.Location = new System.Drawing.Point(btn.Width+1, (index-5) * btn.Height);
            else btn.Location = new System.Drawing.Point(0, index * btn.Height);
            btn.Togglable = toggleable;
            btn.Text = text;
            btn.Click += handler;
            return btn;
        }

        #endregion

        #region Handler für Frequenzeinheiten Änderung der Buttons

        /// <summary>
        /// Shared handler for the GHz and MHz buttons. A branch runs only when the sender is that
        /// button and its Text still equals the enum name.
        /// </summary>
        private void change_unit_click(object sender, EventArgs e)
        {

            if (sender.Equals(btn_ghz) && ((SA_Button)sender).Text == FrequencyUnit.GHz.ToString())
            {
                SA.Unit = FrequencyUnit.GHz;
                // The pending edit value is rescaled only when the other unit was selected: 1000
                // when moving from MHz to GHz, 0.001 the other way. The other unit's button is
                // then deselected, so only one stays highlighted.
                if (btn_mhz.IsSelected) _spectrumPanel.changeValueInEditUnit(1000);
                btn_mhz.setSelected(false);
            }
            else if (sender.Equals(btn_mhz) && ((SA_Button)sender).Text == FrequencyUnit.MHz.ToString())
            {
                SA.Unit = FrequencyUnit.MHz;
                if (btn_ghz.IsSelected) _spectrumPanel.changeValueInEditUnit(0.001f);
                btn_ghz.setSelected(false);
            }

            // Runs even when neither branch matched, so the pending edit value is applied on every
            // click.
            _spectrumPanel.applyValueInEdit();
        }

        #endregion

        #region Change between menues

        /// <summary>
        /// Hides every level-3 panel in every group. Null arrays and null slots are skipped, since
        /// several level-2 buttons have no submenu.
        /// </summary>
        private void hideLevel3Menu()
        {
            foreach (Panel [] menu in _level3Menu)
            {

                if (menu != null)
                {
                    foreach (Panel submenu in menu)
                    {
                        if (submenu != null)
                        {
                            submenu.Visible = false;
                            // Every child is cast to SA_Button, so a level-3 panel holding any
                            // other control type would throw InvalidCastException here.
                            foreach (Control c in submenu.Controls)
                            {
                                // Only buttons whose Tag equals _deselectTag lose their selection.
                                // Other selections, such as the preselected sweep and detector
                                // modes, survive hiding.
                                if(((SA_Button)c).Tag != null && ((SA_Button)c).Tag.Equals(_deselectTag))
                                    ((SA_Button)c).setSelected(false);
                            }
                        }

                    }
                }
            }
        }

        #endregion
	#endregion
    }
}
