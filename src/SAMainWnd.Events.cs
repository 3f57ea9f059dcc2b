/*
 * Keeps the main window's three-level button menus in step with the display panel and the analyzer
 * object, and handles file import by drag and drop. SA_Display_PropertyChanged reacts to frequency
 * and marker clicks on the display by selecting the matching main button, showing its level-2
 * panel and highlighting the level-3 entry that matches _spectrumPanel.PropertyInEdit.
 * SA_PropertyChanged mirrors analyzer settings into button states, then enables or disables
 * controls by device family, frequency range and imported mode. The menus are reached by position:
 * pMainMenu.Controls, _level2Menu[mainId] and _level3Menu[mainId][subId], so the ID constants must
 * match the order in which the buttons were added. The drop handler loads gpx, scc and
 * monitor-settings files, then refreshes import info, geotagging and overlay once for the whole
 * drop.
 */
#region Using directives

using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Threading;


#endregion

namespace SpectrumAnalyzerControl
{
    public partial class SAMainWnd : Form
    {
        #region MainEvents

		/// <summary>
		/// Trigger a GUI update in accordance to events in the SA_display, such as freq_click, marker_click, mouse interation.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="data"></param>
        private void SA_Display_PropertyChanged(object sender, PropertyChangedEventArgs data)
        {

            // Only reacts when some property is being edited; a frequency click with
            // PropertyInEdit equal to None falls through both branches and changes nothing.
            if (_spectrumPanel.PropertyInEdit != SAProperty.None && data.PropertyName == SA_Display.FREQ_CLICK_EVENT) // freq. is in edit
            {
                // When the user clicked the display while another main menu was open, first close
                // all level-3 panels, clear level-2 selections and move the main-menu selection to
                // FREQ.
                if (!((SA_Button)pMainMenu.Controls[FREQ_ID]).IsSelected)
                {
                    // These calls reset the other menu's state before the FREQ panel is shown, so
                    // no stale selection from another menu stays visible.
                    hideLevel3Menu();
                    deselectLevel2MenuControls();

                    // Every control in pMainMenu is cast to SA_Button, so that panel must hold
                    // only SA_Button instances.
                    foreach (Control c in pMainMenu.Controls)
                    {
                        ((SA_Button)c).setSelected(false);
                    }

                    ((SA_Button)pMainMenu.Controls[FREQ_ID]).setSelected(true);

                    // Only the FREQ level-2 panel is shown here; other level-2 panels are not
                    // hidden in this branch, unlike the marker branch below.
                    _level2Menu[FREQ_ID].Visible = true;
                }

                // Layout is recalculated once after the possible menu switch and again at the end,
                // after the level-3 visibility has been settled.
                manageResize();

                // Level-2 selections are cleared every time, so that only the button for the
                // property now in edit ends up selected.
                deselectLevel2MenuControls();
                _level2Menu[FREQ_ID].Visible = true;

                // Walks the FREQ level-2 buttons to find the one whose Tag matches the property in
                // edit, compared as the enum's ToString text.
                foreach (Control c in _level2Menu[FREQ_ID].Controls)
                {
                    // The combined START/STOP button has no single tag; its level-3 submenu holds
                    // one button per property, so the match is searched there and both the submenu
                    // button and the parent button are selected.
                    if (c.Text.Equals("START\nSTOP"))
                    {
                        // The children of the start/stop submenu are checked one by one; the one
                        // matching the edited property is selected and every other one is
                        // deselected.
                        foreach (Control c2 in _level3Menu[FREQ_ID][STARTSTOP_ID].Controls)
                        {
                            // When a child matches, the submenu is shown as well, so editing a
                            // start or stop value on the display opens the start/stop submenu.
                            if (c2.Tag.Equals(_spectrumPanel.PropertyInEdit.ToString()))
                            {
                                _level3Menu[FREQ_ID][STARTSTOP_ID].Visible = true;
                                ((SA_Button)c2).setSelected(true);
                                ((SA_Button)c).setSelected(true);
                            }
                            else
                            {
                                ((SA_Button)c2).setSelected(false);
                            }
                        }
                    }
                    else
                    {
                        // Any other FREQ button is selected only if its Tag equals the property in
                        // edit.
                        if (c.Tag.Equals(_spectrumPanel.PropertyInEdit.ToString()))
                        { // Center or Span selected
                            // A direct match means the start/stop submenu is not involved, so it
                            // is hidden.
                            _level3Menu[FREQ_ID][STARTSTOP_ID].Visible = false;
                            ((SA_Button)c).setSelected(true);
                            // The loop stops at the first direct match; the START/STOP branch does
                            // not stop it, so buttons after it are still checked.
                            break;
                        }
                    }
                }

                // The marker panel is hidden so that only the frequency controls are shown while a
                // frequency is being edited.
                _level2Menu[MARKER_ID].Visible = false;
                // Frequency editing always uses value input, unlike markers, where it depends on
                // the marker type.
                setValueInput(true);

                manageResize();
            }
            else if (_spectrumPanel.PropertyInEdit != SAProperty.None && data.PropertyName.Equals(SA_Display.MARKER_CLICK_EVENT))
            { // Marker is in edit
                // The enum value of the edited property, minus one, gives the zero-based marker
                // slot; for example, a PropertyInEdit whose integer value is 1 gives index 0, the
                // first marker button, level-3 panel and Markers entry.
                int index = (int)_spectrumPanel.PropertyInEdit - 1;
                // Switching in from another main menu also hides every level-2 panel, so the
                // marker panel is the only one left visible.
                if (!((SA_Button)pMainMenu.Controls[MARKER_ID]).IsSelected)
                {
                    hideLevel3Menu();
                    deselectLevel2MenuControls();

                    // Each element of _level2Menu is treated as a Panel here.
                    foreach (Panel p in _level2Menu)
                    {
                        p.Visible = false;
                    }

                    // Clears all main-menu selections before MARKER is selected, so exactly one
                    // main button stays selected.
                    foreach (Control c in pMainMenu.Controls)
                    {
                        ((SA_Button)c).setSelected(false);
                    }

                    ((SA_Button)pMainMenu.Controls[MARKER_ID]).setSelected(true);
                }

                // These resets run even when MARKER was already selected, so moving from one
                // marker to another clears the previous marker's level-3 panel and button.
                hideLevel3Menu();
                deselectLevel2MenuControls();
                // Shows the marker panel, selects the marker's button and opens its level-3 panel,
                // all by the same index.
                _level2Menu[MARKER_ID].Visible = true;
                ((SA_Button)_level2Menu[MARKER_ID].Controls[index]).setSelected(true);
                // _level3Menu[MARKER_ID] must have one panel per marker, in the same order as the
                // level-2 marker buttons.
                _level3Menu[MARKER_ID][index].Visible = true;
                // Unit buttons are always shown for marker editing.
                setUnitButtons(true);
                // Value input is offered only for markers of type Marker.FREQ; any other type
                // turns it off.
                setValueInput(_spectrumPanel.Markers[index].Type == Marker.FREQ);
                // The sign button appears only for delta markers; the index is worked out again
                // from PropertyInEdit, giving the same slot as index.
                btn_change_sign.Visible = _spectrumPanel.Markers[(int)_spectrumPanel.PropertyInEdit - 1].Delta;
                // Layout is recalculated after all visibility changes above.
                manageResize();

            }

            
        }

        /// <summary>
        /// Trigger a GUI update in accordance to sa properties.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="data"></param>
		private void SA_PropertyChanged(object sender, PropertyChangedEventArgs data)
        {
            // A change to the realtime property is handled inside Invoke, so the GUI updates run
            // on the thread that owns the form.
            if (data.PropertyName == GarverenSpectrumAnalyzer.TITLE_REALTIME)
            {
                // Any exception from Invoke or from the delegate is swallowed here, so a realtime
                // change that arrives while the window cannot be invoked is silently ignored.
                try
                {
                    // Control.Invoke runs the delegate on the UI thread and blocks the caller
                    // until the delegate has finished.
                    this.Invoke((MethodInvoker)delegate()
                    {
                        // The condition reduces to "realtime is on, or no device is detected"; for
                        // example, Realtime false with IsDetected true leads to
                        // setRealtimeStatus(false) without resetting the GUI.
                        if ((!SA.Realtime) && !SA.IsDetected || ((SA.Realtime)))
                        {
                            // The default GUI state is set before the status, so the realtime
                            // status is applied on top of the reset.
                            setDefaultGuiState();
                            setRealtimeStatus(true);
                        }
                        else
                        {
                            // Realtime is off while a device is detected, so only the status is
                            // updated and the rest of the GUI is kept.
                            setRealtimeStatus(false);
                        }
                        ((SA_Button)_level2Menu[SYSTEM_ID].Controls[REALTIME_ID]).Invalidate();
                    });
                }
                catch
                { }
            }
            // The LNA button is selected only when SA.Lna equals 1; any other value deselects it.
            if (data.PropertyName == "LNA")
            {
                ((SA_Button)_level3Menu[SYSTEM_ID][LEVEL_SETTINGS_ID].Controls[LNA_ID]).setSelected(SA.Lna == 1, true);
            }
            // The SignalID button follows SA.SignID in the same way: selected only for the value
            // 1.
            if (data.PropertyName == "SignalID")
            {
                ((SA_Button)_level2Menu[TRACE_ID].Controls[SIGNAL_ID_ID]).setSelected(SA.SignID == 1, true);
            }
            // The Mask notification syncs the reference-line submenu: the enable button reflects
            // whether SA.RefLine exists, and the dependent buttons are enabled from its state.
            if (data.PropertyName == "Mask")
            {
                // While a reference line exists, the level button is usable only if the line is
                // visible and relative, the center button is always enabled and the show-status
                // button follows visibility.
                if (SA.RefLine != null)
                {
                    ((SA_Button)_level3Menu[TOOLS_ID][REF_LINE_MENU_ID].Controls[REF_ENABLE_ID]).setSelected(true, true);
                    // A hidden reference line disables the level button whatever IsRelative is.
                    if (SA.RefLine.Visible)
                    {
                        ((SA_Button)_level3Menu[TOOLS_ID][REF_LINE_MENU_ID].Controls[REF_LINE_LEVEL_ID]).Enabled = SA.RefLine.IsRelative;
                    }
                    else
                    {
                        ((SA_Button)_level3Menu[TOOLS_ID][REF_LINE_MENU_ID].Controls[REF_LINE_LEVEL_ID]).Enabled = false;
                    }
                    ((SA_Button)_level3Menu[TOOLS_ID][REF_LINE_MENU_ID].Controls[REF_CENTER_ID]).Enabled = true;
                    ((SA_Button)_level3Menu[TOOLS_ID][REF_LINE_MENU_ID].Controls[REF_LINE_SHOW_STATUS_ID]).Enabled = SA.RefLine.Visible;
                    // Returning here skips the family-based enabling block below, which therefore
                    // does not run for a Mask change while a reference line exists.
                    return;
                }
                else
                {
                    ((SA_Button)_level3Menu[TOOLS_ID][REF_LINE_MENU_ID].Controls[REF_ENABLE_ID]).setSelected(false, true);
                    ((SA_Button)_level3Menu[TOOLS_ID][REF_LINE_MENU_ID].Controls[REF_LINE_LEVEL_ID]).Enabled = false;
                    ((SA_Button)_level3Menu[TOOLS_ID][REF_LINE_MENU_ID].Controls[REF_CENTER_ID]).Enabled = false;
                    ((SA_Button)_level3Menu[TOOLS_ID][REF_LINE_MENU_ID].Controls[REF_LINE_SHOW_STATUS_ID]).Enabled = false;
                }

            }
            // The Monitor notification resynchronizes marker, power, trace-hold, averaging and
            // detector buttons from the current panel and analyzer state.
            if (data.PropertyName == "Monitor")
            {
                // Each marker's Index is one-based and picks its level-3 panel at Index - 1; the
                // Relative and Absolut buttons are always cleared.
                foreach (SA_Marker m in _spectrumPanel.Markers)
                {
                    ((SA_Button)_level3Menu[MARKER_ID][m.Index - 1].Controls[0]).setSelected(false, true); // Relative
                    ((SA_Button)_level3Menu[MARKER_ID][m.Index - 1].Controls[1]).setSelected(false, true); // Absolut
                    // Frequency markers select the Frequency button and clear the value button;
                    // any other type does the opposite.
                    if (m.Type == Marker.FREQ)
                    {
                        ((SA_Button)_level3Menu[MARKER_ID][m.Index - 1].Controls[2]).setSelected(true, true); // Frequency
                        // Marker 1's panel has its value button at position 3 (-dBw), while the
                        // panels of the other markers have it at position 4 (Power).
                        if (m.Index > 1)
                        {
                            ((SA_Button)_level3Menu[MARKER_ID][m.Index - 1].Controls[4]).setSelected(false, true); // Power
                        }
                        else
                        {
                            ((SA_Button)_level3Menu[MARKER_ID][m.Index - 1].Controls[3]).setSelected(false, true); // -dBw
                        }
                    }
                    else
                    {
                        ((SA_Button)_level3Menu[MARKER_ID][m.Index - 1].Controls[2]).setSelected(false, true); // Frequency
                        // Same position split as above, with the selection reversed for markers
                        // that are not of frequency type.
                        if (m.Index > 1)
                        {
                            ((SA_Button)_level3Menu[MARKER_ID][m.Index - 1].Controls[4]).setSelected(true, true); // Power
                        }
                        else
                        {
                            ((SA_Button)_level3Menu[MARKER_ID][m.Index - 1].Controls[3]).setSelected(true, true); // -dBw
                        }
                    }
                }

                ((SA_Button)_level3Menu[TOOLS_ID][PIB_ID].Controls[0]).setSelected(_spectrumPanel.PM, true); // PM
                ((SA_Button)_level3Menu[TOOLS_ID][PIB_ID].Controls[2]).setSelected(true, true); // MHz
                ((SA_Button)_level3Menu[TRACE_ID][HOLD_ID].Controls[0]).setSelected(SA.HoldMode == ValueHoldMode.MaxHold, true);
                ((SA_Button)_level3Menu[TRACE_ID][HOLD_ID].Controls[1]).setSelected(SA.HoldMode == ValueHoldMode.MinHold, true);
                ((SA_Button)_level3Menu[TRACE_ID][HOLD_ID].Controls[2]).setSelected(SA.HoldMode == ValueHoldMode.MinMaxHold, true);
                ((SA_Button)_level3Menu[TRACE_ID][AVG_ID].Controls[0]).setSelected(SA.SampleCount == 2, true);
                ((SA_Button)_level3Menu[TRACE_ID][AVG_ID].Controls[1]).setSelected(SA.SampleCount == 4, true);
                ((SA_Button)_level3Menu[TRACE_ID][AVG_ID].Controls[2]).setSelected(SA.SampleCount == 8, true);
                ((SA_Button)_level3Menu[TRACE_ID][AVG_ID].Controls[3]).setSelected(SA.SampleCount == 16, true);
                ((SA_Button)_level3Menu[TRACE_ID][DETECT_ID].Controls[0]).setSelected(SA.Detect_mode == Detector.MAX, true);
                ((SA_Button)_level3Menu[TRACE_ID][DETECT_ID].Controls[1]).setSelected(SA.Detect_mode == Detector.MIN, true);
                ((SA_Button)_level3Menu[TRACE_ID][DETECT_ID].Controls[2]).setSelected(SA.Detect_mode == Detector.AVG, true);
            }
         
            // This block runs for every property name, the realtime one included, unless the Mask
            // branch returned early; it enables controls by device family and range.
            try
            {
                // This Invoke also blocks until the UI thread has finished; exceptions are caught
                // below and written to the console.
                this.Invoke((MethodInvoker)delegate()
                {
                    // The branches are checked in order and only the first match applies. Each
                    // compares SA.Family with an enum name and checks that MinimalFrequency and
                    // MaximumFrequency, converted to Int32, lie inside fixed bounds. If no branch
                    // matches, these buttons keep the enabled state they had before.
                    if (SA.Family == SpectrumFamily.Sub3.ToString() && 
                        Convert.ToInt32(SA.MinimalFrequency) >= 300000 && Convert.ToInt32(SA.MaximumFrequency) <= 3000000)
                    {
                        ((SA_Button)_level2Menu[FREQ_ID].Controls[RBW_ID]).Enabled = !SA.ImportedMode;
                        ((SA_Button)_level2Menu[FREQ_ID].Controls[VBW_ID]).Enabled = !SA.ImportedMode;
                        ((SA_Button)_level3Menu[SYSTEM_ID][LEVEL_SETTINGS_ID].Controls[LNA_ID]).Enabled = true;
                        ((SA_Button)_level3Menu[SYSTEM_ID][LEVEL_SETTINGS_ID].Controls[ATTENUATION_ID]).Enabled = true;
                        ((SA_Button)_level2Menu[SYSTEM_ID].Controls[REF_ID]).Enabled = true;

                        // Level 3 Menu freq_id => RBW:  
                        ((SA_Button)_level3Menu[FREQ_ID][RBW_ID].Controls[0]).Enabled = true;
                        ((SA_Button)_level3Menu[FREQ_ID][RBW_ID].Controls[1]).Enabled = true;
                        ((SA_Button)_level3Menu[FREQ_ID][RBW_ID].Controls[2]).Enabled = true;
                        ((SA_Button)_level3Menu[FREQ_ID][RBW_ID].Controls[3]).Enabled = true;
                        ((SA_Button)_level3Menu[FREQ_ID][RBW_ID].Controls[4]).Enabled = false;
                    }
                    else if (SA.Family == SpectrumFamily.V2.ToString() && 
                        Convert.ToInt32(SA.MinimalFrequency) >= 5925000 && Convert.ToInt32(SA.MaximumFrequency) <= 20000000)
                    {
                        ((SA_Button)_level2Menu[FREQ_ID].Controls[RBW_ID]).Enabled = !SA.ImportedMode;
                        ((SA_Button)_level2Menu[FREQ_ID].Controls[VBW_ID]).Enabled = !SA.ImportedMode;
                        ((SA_Button)_level3Menu[SYSTEM_ID][LEVEL_SETTINGS_ID].Controls[LNA_ID]).Enabled = true;
                        ((SA_Button)_level3Menu[SYSTEM_ID][LEVEL_SETTINGS_ID].Controls[ATTENUATION_ID]).Enabled = true;
                        // Level 3 Menu freq_id => RBW:  
                        ((SA_Button)_level3Menu[FREQ_ID][RBW_ID].Controls[0]).Enabled = false;
                        ((SA_Button)_level3Menu[FREQ_ID][RBW_ID].Controls[1]).Enabled = true;
                        ((SA_Button)_level3Menu[FREQ_ID][RBW_ID].Controls[2]).Enabled = true;
                        ((SA_Button)_level3Menu[FREQ_ID][RBW_ID].Controls[3]).Enabled = true;
                        ((SA_Button)_level3Menu[FREQ_ID][RBW_ID].Controls[4]).Enabled = true;
                    }
                    else if (SA.Family == SpectrumFamily.V2.ToString() &&
                        Convert.ToInt32(SA.MinimalFrequency) >= 2000000 && Convert.ToInt32(SA.MaximumFrequency) <= 8000000)
                    {
                        ((SA_Button)_level2Menu[FREQ_ID].Controls[RBW_ID]).Enabled = !SA.ImportedMode;
                        ((SA_Button)_level2Menu[FREQ_ID].Controls[VBW_ID]).Enabled = !SA.ImportedMode;
                        ((SA_Button)_level3Menu[SYSTEM_ID][LEVEL_SETTINGS_ID].Controls[LNA_ID]).Enabled = true;
                        ((SA_Button)_level3Menu[SYSTEM_ID][LEVEL_SETTINGS_ID].Controls[ATTENUATION_ID]).Enabled = true;
                        // Level 3 Menu freq_id => RBW:  
                        ((SA_Button)_level3Menu[FREQ_ID][RBW_ID].Controls[0]).Enabled = false;
                        ((SA_Button)_level3Menu[FREQ_ID][RBW_ID].Controls[1]).Enabled = true;
                        ((SA_Button)_level3Menu[FREQ_ID][RBW_ID].Controls[2]).Enabled = true;
                        ((SA_Button)_level3Menu[FREQ_ID][RBW_ID].Controls[3]).Enabled = true;
                        ((SA_Button)_level3Menu[FREQ_ID][RBW_ID].Controls[4]).Enabled = true;
                    }
                    else if (SA.Family == SpectrumFamily.V2.ToString() &&
                        Convert.ToInt32(SA.MinimalFrequency) >= 24000000 && Convert.ToInt32(SA.MaximumFrequency) <= 43000000)
                    {
                        ((SA_Button)_level2Menu[FREQ_ID].Controls[RBW_ID]).Enabled = !SA.ImportedMode;
                        ((SA_Button)_level2Menu[FREQ_ID].Controls[VBW_ID]).Enabled = !SA.ImportedMode;
                        ((SA_Button)_level3Menu[SYSTEM_ID][LEVEL_SETTINGS_ID].Controls[LNA_ID]).Enabled = true;
                        ((SA_Button)_level3Menu[SYSTEM_ID][LEVEL_SETTINGS_ID].Controls[ATTENUATION_ID]).Enabled = true;
                        ((SA_Button)_level2Menu[SYSTEM_ID].Controls[REF_ID]).Enabled = true;
                        // Level 3 Menu freq_id => RBW:  
                        ((SA_Button)_level3Menu[FREQ_ID][RBW_ID].Controls[0]).Enabled = false;
                        ((SA_Button)_level3Menu[FREQ_ID][RBW_ID].Controls[1]).Enabled = false;
                        ((SA_Button)_level3Menu[FREQ_ID][RBW_ID].Controls[2]).Enabled = true;
                        ((SA_Button)_level3Menu[FREQ_ID][RBW_ID].Controls[3]).Enabled = true;
                        ((SA_Button)_level3Menu[FREQ_ID][RBW_ID].Controls[4]).Enabled = true;
                    }
                    else if (SA.Family == SA.parameters[SAParam.Family].ToString() && !(SA.ImportedMode))
                    {
                        // The last outer branch applies when the family equals the one stored in
                        // SA.parameters and nothing is imported. RBW and VBW stay enabled only for
                        // the V2 range checked here or for Sub3; any other family disables both.
                        // LNA, attenuation and REF are disabled in every case of this branch.
                        if (SA.Family == SpectrumFamily.V2.ToString() &&
                        Convert.ToInt32(SA.MinimalFrequency) >= 24000000 && Convert.ToInt32(SA.MaximumFrequency) <= 40000000)
                        {
                            ((SA_Button)_level2Menu[FREQ_ID].Controls[RBW_ID]).Enabled = !SA.ImportedMode;
                            ((SA_Button)_level2Menu[FREQ_ID].Controls[VBW_ID]).Enabled = !SA.ImportedMode;
                            ((SA_Button)_level3Menu[FREQ_ID][RBW_ID].Controls[0]).Enabled = false;
                            ((SA_Button)_level3Menu[FREQ_ID][RBW_ID].Controls[1]).Enabled = false;
                            ((SA_Button)_level3Menu[FREQ_ID][RBW_ID].Controls[2]).Enabled = true;
                            ((SA_Button)_level3Menu[FREQ_ID][RBW_ID].Controls[3]).Enabled = true;
                            ((SA_Button)_level3Menu[FREQ_ID][RBW_ID].Controls[4]).Enabled = true;
                        }
                        else if (SA.Family == SpectrumFamily.Sub3.ToString())
                        {
                            ((SA_Button)_level2Menu[FREQ_ID].Controls[RBW_ID]).Enabled = !SA.ImportedMode;
                            ((SA_Button)_level2Menu[FREQ_ID].Controls[VBW_ID]).Enabled = !SA.ImportedMode;
                            ((SA_Button)_level3Menu[FREQ_ID][RBW_ID].Controls[0]).Enabled = true;
                            ((SA_Button)_level3Menu[FREQ_ID][RBW_ID].Controls[1]).Enabled = true;
                            ((SA_Button)_level3Menu[FREQ_ID][RBW_ID].Controls[2]).Enabled = true;
                            ((SA_Button)_level3Menu[FREQ_ID][RBW_ID].Controls[3]).Enabled = true;
                            ((SA_Button)_level3Menu[FREQ_ID][RBW_ID].Controls[4]).Enabled = false;
                        }
                        else
                        {
                            ((SA_Button)_level2Menu[FREQ_ID].Controls[RBW_ID]).Enabled = false;
                            ((SA_Button)_level2Menu[FREQ_ID].Controls[VBW_ID]).Enabled = false;
                        }

                        ((SA_Button)_level3Menu[SYSTEM_ID][LEVEL_SETTINGS_ID].Controls[LNA_ID]).Enabled = false;
                        ((SA_Button)_level3Menu[SYSTEM_ID][LEVEL_SETTINGS_ID].Controls[ATTENUATION_ID]).Enabled = false;
                        ((SA_Button)_level2Menu[SYSTEM_ID].Controls[REF_ID]).Enabled = false;

                        
                    }

                    // Signal-ID is enabled for V2 only when ResolutionBandwidth is exactly 1000,
                    // and for Eband and V1, always outside imported mode. Otherwise it is hidden
                    // and disabled; the enabling branches do not set Visible back to true.
                    if (SA.Family == SpectrumFamily.V2.ToString() && !(SA.ImportedMode) && SA.ResolutionBandwidth == 1000)
                    {
                        ((SA_Button)_level2Menu[TRACE_ID].Controls[SIGNAL_ID_ID]).Enabled = true;
                    }
                    else if (SA.Family == SpectrumFamily.Eband.ToString() && !(SA.ImportedMode))
                    {
                        ((SA_Button)_level2Menu[TRACE_ID].Controls[SIGNAL_ID_ID]).Enabled = true;
                    }
                    else if ((SA.Family == SpectrumFamily.V1.ToString()) && !(SA.ImportedMode))
                    {
                        ((SA_Button)_level2Menu[TRACE_ID].Controls[SIGNAL_ID_ID]).Enabled = true;
                    }
                    else
                    {
                        ((SA_Button)_level2Menu[TRACE_ID].Controls[SIGNAL_ID_ID]).Visible = false;
                        ((SA_Button)_level2Menu[TRACE_ID].Controls[SIGNAL_ID_ID]).Enabled = false;
                    }
                    
                    
                    // The firmware-update button is enabled only for a V1 device outside imported
                    // mode.
                    if (SA.Family == SpectrumFamily.V1.ToString() && !SA.ImportedMode)
                    {
                        ((SA_Button)_level2Menu[SYSTEM_ID].Controls[UPDATEFW_ID]).Enabled = true;
                    }
                    else
                    {
                        ((SA_Button)_level2Menu[SYSTEM_ID].Controls[UPDATEFW_ID]).Enabled = false;
                    }

                    // The detector button needs a family equal to the one in SA.parameters, not
                    // V1, and no imported mode.
                    if (SA.Family == SA.parameters[SAParam.Family].ToString() && (SA.Family != SpectrumFamily.V1.ToString()) && !(SA.ImportedMode))
                    {
                        ((SA_Button)_level2Menu[TRACE_ID].Controls[DETECT_ID]).Enabled = true;
                    }
                    else
                    {
                        ((SA_Button)_level2Menu[TRACE_ID].Controls[DETECT_ID]).Enabled = false;
                    }


                    
                });
            }
            catch (Exception e)
            {
                // Exceptions from the family-based update, such as an Invoke made while the window
                // handle is unavailable, are only written to the console.
                Console.WriteLine(e);
            }
        }



        #endregion // MainEvents

        #region Private Methods

        private void btn_slider_numpad_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Removes the active import only when SA exists, imported mode is on and more than one
        /// file is imported, so this handler never removes the last remaining file.
        /// </summary>
        private void _bRemoveImport_Click(object sender, EventArgs e)
        {
            // With a null SA the click does nothing.
            if (SA != null)
            {
                if (SA.ImportedMode && SA.ImportedFiles.Count > 1)
                {
                    // After removal, the active file is changed by the argument -1, then markers
                    // are rebuilt from the scc data and the import info is refreshed, in that
                    // order.
                    SA.removeActiveImport();
                    SA.changeActiveFile(-1);
                    markerFromScc();
                    setImportInfo();
                }
            }
        }

        #endregion

        

        #region DragDropEvents

        /// <summary>
        /// Event handler for the Drop event
        /// Imports files.
        /// Currently supported file formats are:
        /// - GPX
        /// - SCC files
        /// - RTSM monitor settings
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SAMainWnd_DragDrop(object sender, DragEventArgs e)
        {
            // The drop is logged before any file is handled, including drops that do not carry
            // file-list data.
            SA.log("Drag & Drop data " + e.Data.ToString());
            // Only file-list drops are processed; other data formats are ignored after logging.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                // The dropped paths are handled in the order the drag source gave them.
                String[] files = (String[])e.Data.GetData(DataFormats.FileDrop);
                // loadFirst is passed to loadScc and is true only when no imported files are
                // present yet.
                bool loadFirst = true;
                // A null or empty ImportedFiles list, or imported mode being off, leaves loadFirst
                // true.
                if (SA.ImportedMode && SA.ImportedFiles != null && SA.ImportedFiles.Count > 0)
                {
                    loadFirst = false;
                }
                // Tracks whether at least one scc file loaded, so the active file and markers are
                // updated once after the loop rather than once per file.
                bool loadedNewSCC = false;
                // Each file is routed by its extension, compared case-insensitively.
                foreach (String file in files)
                {
                    SA.log("Importing : " + file);
                    // The extension is the text after the last dot, so "trace.old.SCC" yields
                    // "scc"; a path with no dot yields the whole path, which matches no type and
                    // is skipped.
                    String[] ending = file.Split('.');
                    if (ending[ending.Length - 1].ToLower() == "gpx")
                    {
                        // GPX files are used only in imported mode; otherwise they are dropped
                        // without any message.
                        if (SA.ImportedMode)
                        {
                            // Open geotagging dialog                            
                            SM_GPS_Impot dlgGpsImport = new SM_GPS_Impot(SA, file);
                            // The geotagging dialog is modal, so later files in the same drop wait
                            // until it is closed, and it is disposed right after.
                            dlgGpsImport.ShowDialog();
                            dlgGpsImport.Dispose();
                        }
                    }
                    else if (ending[ending.Length - 1].ToLower() == "scc")
                    {
                        // load SCC
                        if (loadScc(file, loadFirst))
                        {
                            // Only a true result from loadScc counts as a load; a failed scc load
                            // does not change the active file.
                            loadedNewSCC = true;
                        }
                    }
                    else if (ending[ending.Length - 1].ToLower() == SpectrumMonitor.FILE_EXTENSION)
                    {
                        // load RTMON
                        SpectrumMonitor monitor = null;
                        // A failure to read the monitor file shows an error box and leaves monitor
                        // null, so nothing is applied and the remaining files are still processed.
                        try { monitor = SpectrumMonitor.FromFile(SA, file, null); }
                        catch (Exception ex) { 
                            MessageBox.Show("Failed to import monitoring mode settings! Error = " + ex.Message.ToString(), "Monitoring Configuration Error", MessageBoxButtons.OK, MessageBoxIcon.Error); 
                        }
                        if (monitor != null)
                        {
                            // A monitor file that parsed is applied to the display panel straight
                            // away, in drop order.
                            monitor.applyToSA(_spectrumPanel);
                        }
                    }


                }
                // After new scc data, the active file is changed by the argument
                // ImportedFiles.Count - ActiveImportId - 1; for example, 3 imported files with
                // ActiveImportId 0 pass 2.
                if (loadedNewSCC)
                {
                    // This change runs before markerFromScc, so the markers are rebuilt from the
                    // file that has just become active.
                    SA.changeActiveFile(SA.ImportedFiles.Count - SA.ActiveImportId - 1);
                    markerFromScc();
                }
                // Import info, geotagging with a zero time offset and the overlay are refreshed
                // once per drop, even when no file was loaded.
                setImportInfo();
                SA.geotagImports(new TimeSpan(0, 0, 0));
                // The overlay is recalculated with its current Type only when one exists.
                if (SA.Overlay != null) SA.calculateOverlay(SA.Overlay.Type);
            }
        }

        /// <summary>
        /// Event Handler for the Drag + Hover Event.
        /// Just an allowance check for Dragged files.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SAMainWnd_DragEnter(object sender, DragEventArgs e)
        {
            // Decides the drag cursor: Copy only when every dragged path ends in gpx, scc or the
            // monitor-file extension.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                // Paths are read here only to check their extensions; loading happens in the drop
                // handler.
                String[] files = (String[])e.Data.GetData(DataFormats.FileDrop);
                // A single file with another extension rejects the whole drag; an empty file list
                // leaves this true and allows Copy.
                bool allFilesValid = true;
                foreach (String file in files)
                {
                    // Same last-dot extension rule as the drop handler, compared
                    // case-insensitively.
                    String[] ending = file.Split('.');
                    if (ending[ending.Length - 1].ToLower() != "gpx" &&
                        ending[ending.Length - 1].ToLower() != "scc" &&
                        ending[ending.Length - 1].ToLower() != SpectrumMonitor.FILE_EXTENSION)
                    {
                        // The loop keeps going after a failure, but the result cannot turn true
                        // again.
                        allFilesValid = false;
                    }
                }
                if (allFilesValid)
                {
                    // Copy lets Windows Forms raise the DragDrop event when the user releases the
                    // files.
                    e.Effect = DragDropEffects.Copy;
                }
                else
                {
                    // None shows the no-drop cursor and no DragDrop event is raised for this drag.
                    e.Effect = DragDropEffects.None;
                }
            }
            else
            {
                // Data that is not a file list is refused in the same way.
                e.Effect = DragDropEffects.None;
            }
        }
        #endregion

        private void _bDevMenu_Click(object sender, EventArgs e)
        {
            // The developer dialog is modeless and is given the panel, the analyzer and this
            // window.
            DevDlg devDialog = new DevDlg(_spectrumPanel, SA, this);
            // Show returns at once, so the main window stays usable while the dialog is open.
            devDialog.Show();
            // The shared event log window is shown next to the developer dialog.
            GarverenSpectrumAnalyzer.EventLog.Show();
        }

        /// <summary>
        /// Releases all resources used by this form.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            // Designer components are disposed only on an explicit dispose, not during
            // finalization.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // The base Form dispose always runs, whatever the value of disposing.
            base.Dispose(disposing);
        }
    }
}
