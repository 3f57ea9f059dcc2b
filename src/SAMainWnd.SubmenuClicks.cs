/*
 * Handles clicks on the window's submenu buttons by turning each press into changes on SA, the
 * spectrum panel, the report object or monitoring configuration files. Every handler finds which
 * button was pressed by its index in the parent panel's Controls, so the order of buttons in each
 * panel must match the *_ID constants and the casts to enums. Many groups behave as radio sets:
 * the handler acts on the clicked button and calls setSelected(false) on its siblings. The code
 * reads a false IsSelected as "this click switches the button on". _spectrumPanel.PropertyInEdit
 * chooses what the numeric pad edits, setValueInput shows or hides that pad, and manageResize must
 * run afterwards so the panel widths follow what is visible.
 */
namespace SpectrumAnalyzerControl {
	using System;
	using System.Collections;
	using System.Configuration;
	using System.Drawing;
	using System.IO;
	using System.Windows.Forms;
    using System.Globalization;

	public partial class SAMainWnd : System.Windows.Forms.Form {

        /// <summary>
        /// Every click first restores the unit buttons, hides the numeric pad and clears the edited
        /// property, so each branch starts with nothing in edit. Centre and level editing exclude
        /// each other: choosing one deselects the other.
        /// </summary>
        private void ref_line_menu_click(object sender, EventArgs e) {
            // The button's position among its siblings picks the branch, so reordering the panel's
            // buttons changes which branch runs.
            int btnId = ((Control)sender).Parent.Controls.IndexOf((Control)sender);
            SA_Button btn = (SA_Button)sender;
            
            setUnitButtons(true);
            setValueInput(false);
            _spectrumPanel.PropertyInEdit = SAProperty.None;
            if (btnId == REF_ENABLE_ID) {
                ((SA_Button)_level3Menu[TOOLS_ID][REF_LINE_MENU_ID].Controls[REF_LINE_LEVEL_ID]).setSelected(false);
                ((SA_Button)_level3Menu[TOOLS_ID][REF_LINE_MENU_ID].Controls[REF_CENTER_ID]).setSelected(false);

                // Enabling with no mask loaded opens the mask picker first; if the operator
                // closes it without a mask, its "Mask" change deselects the enable button again.
                if (SA.RefLine == null) {
                    // The picker is the only action taken when no mask is loaded; the enable
                    // button's final state is left to the mask-change handling.
                    selectMask();
                }
                else if (!SA.RefLine.Visible) {
                    SA.setMask(true);
                    ((SA_Button)_level3Menu[TOOLS_ID][REF_LINE_MENU_ID].Controls[REF_ENABLE_ID]).setSelected(false);
                }
                else {
                    SA.setMask(false);
                    ((SA_Button)_level3Menu[TOOLS_ID][REF_LINE_MENU_ID].Controls[REF_ENABLE_ID]).setSelected(true);
                }
            }
            else if (btnId == REF_SELECT_ID) {
                // Selecting a mask works whether or not one is already loaded.
                selectMask();
            }
            else if (btnId == REF_CENTER_ID && !btn.IsSelected) {
                ((SA_Button)_level3Menu[TOOLS_ID][REF_LINE_MENU_ID].Controls[REF_LINE_LEVEL_ID]).setSelected(false);

                // The branch runs only when the centre button was not already selected; a second
                // click on it leaves the pad hidden by the reset above, which ends editing.
                setValueInput(true);
                _spectrumPanel.PropertyInEdit = SAProperty.RefLineFreq;
            }
            else if (btnId  == REF_LINE_LEVEL_ID && !btn.IsSelected) {
                ((SA_Button)_level3Menu[TOOLS_ID][REF_LINE_MENU_ID].Controls[REF_CENTER_ID]).setSelected(false);

                // Level editing also hides the unit buttons, which the centre-frequency branch
                // leaves visible.
                _spectrumPanel.PropertyInEdit = SAProperty.RefLineLevel;
                setValueInput(true);
                setUnitButtons(false);
            }
            else if (btnId == REF_LINE_SHOW_STATUS_ID) {
                // The status display takes the opposite of the button's current selection, so each
                // click toggles it.
                _spectrumPanel.ShowMaskStatus = !btn.IsSelected;
            }
            // Runs after every branch because the pad's visibility may have changed above.
            manageResize();
        }

        /// <summary>
        /// Handles the import submenu, where one button loads capture files and another loads GPS
        /// data.
        /// </summary>
        private void import_menu_click(object sender, EventArgs e) {
            int btnId = ((Control)sender).Parent.Controls.IndexOf((Control)sender);

            if (btnId == IMPORT_ID) {
                importScc();

                // The remaining steps run only if at least one file was imported, so a cancelled
                // or empty import leaves live operation untouched. Otherwise the code sends
                // "stop\r\n", drops the overlay, sets imported mode and resets the GUI.
                if (SA.TotalImportCount > 0) {
                    SA.sendCmd("stop\r\n");
                    SA.Overlay = null;
                    SA.ImportedMode = true;
                    setRealtimeStatus(false);
                    setDefaultGuiState();
                }
            } else if (btnId == IMPORT_GPX_ID) {
                importGPS();
            }
        }

        /// <summary>
        /// Builds a fresh report and replaces any existing _report outright. The template is null
        /// unless the operator picks a file.
        /// </summary>
        private void createNewReport() {
            string templateFile = null;

            try {
                OpenFileDialog dlog = new OpenFileDialog();
                // A failure to create the folder is ignored here; the GetFiles call below would
                // then throw and the outer catch falls back to a null template.
                if (!Directory.Exists(TEMPLATE_DIR)) {
                    try {
                        Directory.CreateDirectory(TEMPLATE_DIR);
                    } catch {
                    }
                }

                // The picker is offered only when the template folder already holds files; with an
                // empty folder the report is built straight away with no template.
                if (new DirectoryInfo(TEMPLATE_DIR).GetFiles().Length > 0) {
                    dlog.Title = "Select Report Template File (Cancel to use default template)";
                    dlog.InitialDirectory = TEMPLATE_DIR;
                    dlog.Filter = "Text Files (*.txt)|*.txt|All Files (*.*)|*.*";
                    dlog.Multiselect = false;

                    if (dlog.ShowDialog() == DialogResult.OK) {
                        templateFile = dlog.FileName;
                    }
                }
            } catch {
                // Any error while preparing or showing the dialog gives the same result as
                // pressing Cancel.
                templateFile = null;
            }

            // A null templateFile is passed through as is, which the dialog title describes as
            // using the default template.
            _report = new SMR("Spectrum Report", templateFile);
        }

        /// <summary>
        /// Handles the export submenu: saving an image or capture file, adding the active import to
        /// the report, previewing the report and starting a new one.
        /// </summary>
        private void export_settings_click(object sender, EventArgs e) {
            int btnId = ((Control)sender).Parent.Controls.IndexOf((Control)sender);

            if (btnId == SAVEIMAGE_ID) {
                saveImage();
                return;
            } else if (btnId == SAVESCC_ID) {
                saveScc();
                return;
            } else if (btnId == ADD_TO_REPORT_ID) {

                // The report is created lazily, so the first "add" may prompt for a template.
                if (_report == null) {
                    createNewReport();
                }

                // Report sites are keyed by the active import's file name; this branch expects
                // SA.ActiveImport to be set.
                SMR_SITE site = _report.getSite(SA.ActiveImport.FileName);

                bool addNew = false;

                // For a file already in the report, answering Yes to the first question creates a
                // second entry. Answering No leads to a second question, where Yes updates the
                // existing site and No cancels the whole add.
                if (site != null) {
                    if (MessageBox.Show("Selected site already is in report. Do you want to create another report entry using this site?", "New Report Site", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes) {
                        addNew = true;
                        site = null;
                    }
                
                    if (!addNew && MessageBox.Show("Selected site already is in report. Do you want to update report contents, for this site?", "Site Update", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No) {
                        return;
                    }
                }

                string key = SA.ActiveImport.FileName;

                // Finds the first free key of the form "(i)" plus the file name. For example, with
                // "a.scc" and "(1)a.scc" already present, i=1 is taken, so the loop moves to i=2
                // and the key becomes "(2)a.scc".
                if (addNew) {
                    int i = 1;
                    string newKey;

                    while (true) {
                        newKey = "(" + i + ")" + key;
                        if (_report.getSite(newKey) == null) {
                            break;
                        }
                        i++;
                    }

                    key = newKey;
                }

                // A new site is added with an image rendered from the import's timestamp and
                // position. It is then fetched again by key so the field writes below have a site
                // object to write to.
                if (site == null) {
                    _report.addSite(key, SA.ActiveImport.DateModified, _spectrumPanel.getSpectrumImageForFile(SA.ActiveImport.DateModified.ToString(), SA.ActiveImport.Latitude,
                        SA.ActiveImport.Longitude, SA.ActiveImport.Altitude), "", SA.ActiveImport);
                    site = _report.getSite(key);
                } else {
                    // When an existing site is updated, its image is replaced here and its fields
                    // are overwritten by the writes below.
                    site.Image = _spectrumPanel.getSpectrumImageForFile(SA.ActiveImport.DateModified.ToString(), SA.ActiveImport.Latitude, SA.ActiveImport.Longitude, SA.ActiveImport.Altitude);
                }


                // Marker 0 supplies the Level (its spectrum Y) and the marker frequency. With no
                // marker, both fields are blanked so values from an earlier update do not remain.
                if (_spectrumPanel.Markers[0].Type != Marker.None) {
                    site.setFieldValue(ReportObjectField.Level.ToString(), _spectrumPanel.Markers[0].LocationOnSpectrum.Y.ToString());
                    site.setFieldValue(ReportObjectField.MarkerFreq.ToString(), SA.getFreqStringMhz(_spectrumPanel.Markers[0].LocationOnSpectrum.X, false));
                } else {
                    site.setFieldValue(ReportObjectField.Level.ToString(), "");
                    site.setFieldValue(ReportObjectField.MarkerFreq.ToString(), "");
                }

                // NaN in either coordinate is treated as "no position", and both fields are then
                // cleared together.
                if (!Double.IsNaN(SA.ActiveImport.Latitude) && !Double.IsNaN(SA.ActiveImport.Longitude)) {
                    // Invariant culture keeps the decimal point fixed regardless of the system
                    // locale; "R" keeps every digit, so the report editor reads back the same
                    // value and does not take it for a manual change.
                    site.setFieldValue(ReportObjectField.Latitude.ToString(), SA.ActiveImport.Latitude.ToString("R", CultureInfo.InvariantCulture));
                    site.setFieldValue(ReportObjectField.Longitude.ToString(), SA.ActiveImport.Longitude.ToString("R", CultureInfo.InvariantCulture));
                } else {
                    site.setFieldValue(ReportObjectField.Latitude.ToString(), "");
                    site.setFieldValue(ReportObjectField.Longitude.ToString(), "");
                }

                // Altitude is checked on its own, so a position can be reported without an
                // altitude.
                if (!Double.IsNaN(SA.ActiveImport.Altitude)) {
                    site.setFieldValue(ReportObjectField.Altitude.ToString(), SA.ActiveImport.Altitude.ToString("R", CultureInfo.InvariantCulture));
                } else {
                    site.setFieldValue(ReportObjectField.Altitude.ToString(), "");
                }

                site.setFieldValue(ReportObjectField.Device.ToString(), SA.ActiveImport.getDeviceInfoString());
                // Posts a confirmation naming the key actually used, which includes any "(i)"
                // prefix.
                SA.TemporaryMessage = new object[] { GarverenSpectrumAnalyzer.FormatTmpMsg("{0} added to report", key), 1000 };
                return;
            } else if (btnId == SHOW_REPORT_ID) {
                if (_report != null) {
                    // The report is rendered into TEMP_DIR and the preview opens modally on the
                    // returned path. With no report yet, the click does nothing.
                    string path = _report.createReport(TEMP_DIR);
                    SM_Report_Preview prev = new SM_Report_Preview(_report, path, SA);
                    prev.ShowDialog();
                    return;
                }
            } else if (btnId == NEW_REPORT_ID) {
                // Confirmation is asked for only when a report exists. With none, nothing happens
                // here, because the next "add" creates one.
                if (_report != null && MessageBox.Show("Do you want to discard existing report and create new empty report?", "New Report", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes) {
                    createNewReport();
                }
            }
        }

        /// <summary>
        /// Handles one marker's submenu. Buttons 0 to 4 select max, min, a frequency marker, delta
        /// and off. Marker 0 has no delta button, so its button 3 turns the marker off.
        /// </summary>
        private void marker_settings_click(object sender, EventArgs e) {
            // The Tag text without its first character is parsed as a 1-based marker number. For
            // example, a tag whose text after the first character is "2" gives id 1. A tag with a
            // non-numeric tail makes Convert.ToInt32 throw.
            int id = Convert.ToInt32((((SA_Button)sender).Tag.ToString().Substring(1)))-1;
            int btnId = ((Control)sender).Parent.Controls.IndexOf((Control)sender);
            
            setValueInput(false);

            for (int i = 0; i < ((Control)sender).Parent.Controls.Count; i++) {
                if (i == btnId) {
                    if (btnId == 0) {
                        _spectrumPanel.Markers[id].set(Marker.MAX);
                        // PropertyInEdit is set by casting id+1, so the SAProperty values starting
                        // at 1 must follow marker order.
                        _spectrumPanel.PropertyInEdit = (SAProperty)(id+1);
                    } else if (btnId == 1) {
                        _spectrumPanel.Markers[id].set(Marker.MIN);
                        _spectrumPanel.PropertyInEdit = (SAProperty)(id + 1);
                    } else if (btnId == 2) {
                        _spectrumPanel.PropertyInEdit = (SAProperty)(id + 1);
                        
                        // A marker that was never placed (Point.Empty) or that lies outside the
                        // current span is moved to the centre frequency. For example, with a span
                        // of 1000–2000 and the marker at 500, it jumps to the centre, so a new
                        // frequency marker always starts on screen.
                        if (_spectrumPanel.Markers[id].LocationOnSpectrum == Point.Empty || (_spectrumPanel.Markers[id].LocationOnSpectrum.X < SA.StartFrequency || _spectrumPanel.Markers[id].LocationOnSpectrum.X > SA.EndFrequency) ) {
                            _spectrumPanel.Markers[id].LocationOnSpectrum = new Point((int)SA.CenterFrequency, 0);
                        }
                        // When spectrum data exists, the marker is set from the buffer's points
                        // and the frequency step. Without data, only its type is set.
                        if (_spectrumPanel.Buffer != null) {
                            _spectrumPanel.Markers[id].set(Marker.FREQ, _spectrumPanel.Markers[id].LocationOnSpectrum.X, _spectrumPanel.Buffer.Points, (int)SA.FrequencyStep);
                        } else {
                            _spectrumPanel.Markers[id].set(Marker.FREQ);
                        }


                        // The sign button is shown only for delta markers.
                        btn_change_sign.Visible = _spectrumPanel.Markers[id].Delta;

                        setValueInput(true);
                    } else if (btnId == 3 && id > 0) {
                        // Delta is set to the opposite of the delta button's current selection. If
                        // the marker is a frequency marker, the pad reopens so its offset can be
                        // entered.
                        _spectrumPanel.Markers[id].Delta = !((SA_Button)_level3Menu[MARKER_ID][id].Controls[i]).IsSelected;
                        btn_change_sign.Visible = _spectrumPanel.Markers[id].Delta;

                        if (_spectrumPanel.Markers[id].Type == Marker.FREQ) {
                            setValueInput(true);
                            _spectrumPanel.PropertyInEdit = (SAProperty)(1 + id);
                        }
                    } else if (btnId == 4 || (btnId == 3 && id == 0)) {
                        // The second condition makes button 3 act as "off" for marker 0, which has
                        // no delta option.
                        _spectrumPanel.Markers[id].set(Marker.None);
                        _spectrumPanel.PropertyInEdit = (SAProperty)(id + 1);
                    } 
                } else {
                    // Radio behaviour for every marker except this: on markers after the first,
                    // the delta button (index 3) is never cleared by other buttons, and clicking
                    // it clears nothing, so delta can be combined with any marker type.
                    if (btnId != 3 || id == 0) {
                        if (i != 3 || id == 0) {
                            ((SA_Button)_level3Menu[MARKER_ID][id].Controls[i]).setSelected(false);
                        }
                    }
                }

                // Runs on every loop pass and overrides the visibility set above whenever the
                // marker is not a frequency marker.
                if (_spectrumPanel.Markers[id].Type != Marker.FREQ) {
                    btn_change_sign.Visible = false;
                }
            }
            manageResize();
        }

        /// <summary>
        /// Handles the PM submenu. Button 0 switches PM on and off, button 1 switches PM_Mode,
        /// button 2 edits PMBW and button 3 edits PMFreq. Buttons 2 and 3 reach their siblings by
        /// fixed offsets from btnId.
        /// </summary>
        private void pm_settings_click(object sender, EventArgs e) {
            int btnId = ((Control)sender).Parent.Controls.IndexOf((Control)sender);
            SA_Button btn = (SA_Button)sender;

            // While an overlay is set, any click is refused and the pressed button is reselected.
            if (SA.Overlay != null) {
                btn.setSelected(true);
                return;
            }

            if (btnId == 0) {
                _spectrumPanel.PM = !btn.IsSelected;
                if (!btn.IsSelected) {
                    
                    // Turning PM on opens editing on the value that matches the current mode: the
                    // bandwidth button (index 2) in mode 0, otherwise the frequency button (index
                    // 3).
                    if (_spectrumPanel.PM_Mode == 0) {
                        _spectrumPanel.PropertyInEdit = SAProperty.PMBW;
                        ((SA_Button)((Control)sender).Parent.Controls[btnId + 2]).setSelected(true);
                    } else {
                        _spectrumPanel.PropertyInEdit = SAProperty.PMFreq;
                        ((SA_Button)((Control)sender).Parent.Controls[btnId + 3]).setSelected(true);
                    }

                    setValueInput(true);
                }
            } else if (btnId == 1) {
                // Convert.ToInt32 on the negated selection gives 1 when the mode button was
                // unselected and 0 when it was selected, so each click flips the mode.
                _spectrumPanel.PM_Mode = Convert.ToInt32(!btn.IsSelected);

                if (_spectrumPanel.PM_Mode == 0) {
                    _spectrumPanel.PropertyInEdit = SAProperty.PMBW;
                    ((SA_Button)((Control)sender).Parent.Controls[btnId + 1]).Togglable = true;
                    ((SA_Button)((Control)sender).Parent.Controls[btnId + 1]).setSelected(true);
                    ((SA_Button)((Control)sender).Parent.Controls[btnId + 2]).setSelected(false);
                } else {
                    _spectrumPanel.PropertyInEdit = SAProperty.PMFreq;
                    ((SA_Button)((Control)sender).Parent.Controls[btnId + 2]).setSelected(true);
                    ((SA_Button)((Control)sender).Parent.Controls[btnId + 1]).setSelected(false);
                    // Choosing frequency mode also switches PM on if button 0 was off, keeping
                    // that button and the panel flag in step.
                    if (!((SA_Button)((Control)sender).Parent.Controls[0]).IsSelected) {
                        ((SA_Button)((Control)sender).Parent.Controls[0]).setSelected(true);
                        _spectrumPanel.PM = true;
                    }
                }
                setValueInput(true);

            } else if (btnId == 2) {
                // Selecting the bandwidth button forces mode 0, switches PM on if needed and
                // clears the mode and frequency buttons. Clicking it again ends editing.
                if (!btn.IsSelected) {
                    btn.Togglable = true;
                    _spectrumPanel.PM_Mode = 0;
                    _spectrumPanel.PropertyInEdit = SAProperty.PMBW;
                    setValueInput(true);
                    if (!((SA_Button)((Control)sender).Parent.Controls[0]).IsSelected) {
                        ((SA_Button)((Control)sender).Parent.Controls[0]).setSelected(true);
                        _spectrumPanel.PM = true;
                    }
                    ((SA_Button)((Control)sender).Parent.Controls[btnId - 1]).setSelected(false);
                    ((SA_Button)((Control)sender).Parent.Controls[btnId + 1]).setSelected(false);
                } else {
                    _spectrumPanel.PropertyInEdit = SAProperty.None;
                    setValueInput(false);
                }
            } else if (btnId == 3) {
                // Both outcomes clear the bandwidth button, so the two value buttons are never
                // left selected together by this branch.
                if (!btn.IsSelected) {
                    _spectrumPanel.PropertyInEdit = SAProperty.PMFreq;
                    setValueInput(true);
                    if (!((SA_Button)((Control)sender).Parent.Controls[0]).IsSelected) {
                        ((SA_Button)((Control)sender).Parent.Controls[0]).setSelected(true);
                        _spectrumPanel.PM = true;
                    }
                } else {
                    _spectrumPanel.PropertyInEdit = SAProperty.None;
                    setValueInput(false);
                }
                ((SA_Button)((Control)sender).Parent.Controls[btnId - 1]).setSelected(false);
            }

            manageResize();
        }

        /// <summary>
        /// Sample count works as a radio set. Selecting a button takes its count from
        /// sampleCntValues at the same index, and deselecting falls back to a count of 1.
        /// </summary>
        private void sample_settings_click(object sender, EventArgs e) {
            int btnId = ((Control)sender).Parent.Controls.IndexOf((Control)sender);
            SA_Button btn = (SA_Button)sender;

            for (int i = 0; i < ((Control)sender).Parent.Controls.Count; i++) {
                if (i == btnId) {
                    if (!btn.IsSelected) {
                        SA.SampleCount = SA.sampleCntValues[btnId];
                    } else {
                        SA.SampleCount = 1;
                    }             
                } else {
                    ((SA_Button)((Control)sender).Parent.Controls[i]).setSelected(false);
                }
            }
            // Hold mode is switched off after any sample-count click, so the two are never active
            // at once.
            disableHoldMode();
        }

        private void hold_settings_click(object sender, EventArgs e) {
            int btnId = ((Control)sender).Parent.Controls.IndexOf((Control)sender);
            SA_Button btn = (SA_Button)sender;

            for (int i = 0; i < ((Control)sender).Parent.Controls.Count; i++) {
                if (i == btnId) {
                    if (!btn.IsSelected) {
                        // The button index is cast straight to ValueHoldMode, so the enum order
                        // must match the button order.
                        SA.HoldMode = (ValueHoldMode)btnId;
                    } else {
                        SA.HoldMode = ValueHoldMode.None;
                    }
                } else {
                    ((SA_Button)((Control)sender).Parent.Controls[i]).setSelected(false);
                }
            }
            // The reverse of the sample handler: choosing or clearing a hold mode switches
            // averaging off.
            disableAveraging();
        }

        /// <summary>
        /// Unlike the sample and hold groups, there is no "none" state: the clicked index always
        /// becomes the sweep mode, even on a second click.
        /// </summary>
        private void sweep_settings_click(object sender, EventArgs e) {
            int btnId = ((Control)sender).Parent.Controls.IndexOf((Control)sender);
            SA_Button btn = (SA_Button)sender;
            
            for (int i = 0; i < ((Control)sender).Parent.Controls.Count; i++) {
                if (i == btnId) {
                    SA.SweepMode = (SweepMode)btnId;
                } else {
                    ((SA_Button)((Control)sender).Parent.Controls[i]).setSelected(false);
                }
            }
        }

        private void detector_settings_click(object sender, EventArgs e) {
            int btnId = ((Control)sender).Parent.Controls.IndexOf((Control)sender);
            SA_Button btn = (SA_Button)sender;
            for (int i = 0; i < ((Control)sender).Parent.Controls.Count; i++) {
                if (i == btnId) {
                    // As with sweep, the index is cast to Detector, so the enum order must match
                    // the button order.
                    SA.Detect_mode = (Detector)btnId;
                } else {
                    ((SA_Button)((Control)sender).Parent.Controls[i]).setSelected(false);
                }
            }
        }

        private void monitor_settings_click(object sender, EventArgs e) {

            int btnId = ((Control)sender).Parent.Controls.IndexOf((Control)sender);
            SA_Button btn = (SA_Button)sender;

            // A failed load shows the exception message and applies nothing; a successful load is
            // applied to the spectrum panel.
            if (btnId == MONITOR_LOAD_ID) {
                OpenFileDialog dlg = new OpenFileDialog();
                dlg.InitialDirectory = WORKING_DIR;
                dlg.Multiselect = false;

                dlg.Filter = AppRes.AppName + " Monitoring Configuration(*.smmc)|*.smmc";

                if (dlg.ShowDialog() == DialogResult.OK) {

                    SpectrumMonitor mon = null;
                    try {
                        mon = SpectrumMonitor.FromFile(SA, dlg.FileName, null);
                    } catch (Exception ex) {
                        MessageBox.Show("Failed to import monitoring mode settings! Error = " + ex.Message.ToString(), "Monitoring Configuration Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    if (mon != null) {
                        mon.applyToSA(_spectrumPanel);
                    }
				}
            } else if (btnId == MONITOR_SAVE_ID) {
                // PM frequency and bandwidth are saved only while PM is on, and -1 is passed for
                // each otherwise.
                SpectrumMonitor mon = SpectrumMonitor.FromSM(SA, _spectrumPanel.Markers, _spectrumPanel.PM ? _spectrumPanel.PMFreq : -1, _spectrumPanel.PM ? _spectrumPanel.PMBw : -1);
                SaveFileDialog dlg = new SaveFileDialog();
                dlg.InitialDirectory = WORKING_DIR;
                dlg.Filter = "Spectrum Manger Monitoring Configuration|*.smmc";
                dlg.FilterIndex = 0;

                if (dlg.ShowDialog() == DialogResult.OK) {
                    mon.saveConfig(dlg.FileName);
                }
            } else if (btnId == MONITOR_EDIT_ID) {
                SMMC_Editor editor = new SMMC_Editor(SA, _spectrumPanel);
                editor.ShowDialog();
                return;
            } else if (btnId == MONITOR_STATS_ID) {
                if (SA.monitor != null) {
                    try {
                        // The stats page path is built from the monitor's results folder and its
                        // start time formatted with SCC_FORMAT. Any failure to open the file is
                        // ignored, as is a click with no monitor running.
                        System.Diagnostics.Process.Start(SA.monitor.ResultsDir + "\\MONITORING_" + SA.monitor.StartTime.ToString(SpectrumMonitor.SCC_FORMAT) + ".html");
                    } catch {
                    }
                }
            }
        }

        /// <summary>
        /// Gain buttons form a radio set that maps indices 0 to 4 to -12, -6, 0, 6 and 12. Any
        /// other index leaves the gain unchanged but still clears the siblings.
        /// </summary>
        private void gain_settings_click(object sender, EventArgs e) {
            int btnId = ((Control)sender).Parent.Controls.IndexOf((Control)sender);
            SA_Button btn = (SA_Button)sender;

            for (int i = 0; i < ((Control)sender).Parent.Controls.Count; i++) {
                if (i == btnId) {
                    if (btnId == 0) {
                        SA.Gain = -12;
                    } else if (btnId == 1) {
                        SA.Gain = -6;
                    } else if (btnId == 2) {
                        SA.Gain = 0;
                    } else if (btnId == 3) {
                        SA.Gain = 6;
                    } else if (btnId == 4) {
                        SA.Gain = 12;
                    }
                } else{
                    ((SA_Button)((Control)sender).Parent.Controls[i]).setSelected(false);
                }
            }
        }

        private void level_settings_click(object sender, EventArgs e) {
            int btnId = ((Control)sender).Parent.Controls.IndexOf((Control)sender);
            SA_Button btn = (SA_Button)sender;

            if (!btn.IsSelected) {
                // The button's Tag must name an SAProperty member, because Enum.Parse throws
                // otherwise. A second click on the selected button clears editing.
                _spectrumPanel.PropertyInEdit = (SAProperty)Enum.Parse(typeof(SAProperty), btn.Tag.ToString());
            } else {
                _spectrumPanel.PropertyInEdit = SAProperty.None;
            }

            for (int i = 0; i < ((Control)sender).Parent.Controls.Count; i++) {
                if (i == btnId) {
                    // The LNA button flips SA.Lna between 0 and 1 and mirrors the value into the
                    // panel, independent of the value-editing logic below.
                    if (btnId == LNA_ID) {
                        if (SA.Lna == 0) {
                            SA.Lna = 1;
                            _spectrumPanel.LnaEnabled = true;
                        } else {
                            ((SA_Button)((Control)sender).Parent.Controls[i]).setSelected(false);
                            SA.Lna = 0;
                            _spectrumPanel.LnaEnabled = false;
                        }
                        manageResize();
                    } else {
                        // Unit buttons are shown only when nothing is being edited, and the pad is
                        // shown whenever the edited property's numeric value is nonzero.
                        setUnitButtons(_spectrumPanel.PropertyInEdit == SAProperty.None);
                        setValueInput((uint)_spectrumPanel.PropertyInEdit != 0);
                        manageResize();
                    }
                } else {
                    ((SA_Button)((Control)sender).Parent.Controls[i]).setSelected(false);
                }
            }

            // The loop above clears the LNA button whenever another button is clicked, so its
            // selection is restored here from SA.Lna.
            if (SA.Lna == 0) {
                ((SA_Button)btn.Parent.Controls[LNA_ID]).setSelected(false, true);
            } else {
                ((SA_Button)btn.Parent.Controls[LNA_ID]).setSelected(true, true);
            }
        }

        private void btn_enter_Click(object sender, EventArgs e) {
            // The layout is updated before the value is applied.
            manageResize();
            _spectrumPanel.applyValueInEdit();
        }

        private void previousFileClick(object sender, EventArgs e) {
            if (SA != null) { 
                // Steps to the previous imported file. The following calls refresh the shown file
                // info, recentre PMFreq on the new centre frequency and restore marker and PM
                // state saved with that file.
                SA.changeActiveFile(-1);
                setImportInfo();
                _spectrumPanel.PMFreq = (int)SA.CenterFrequency;
                // Assigning PropertyInEdit to itself runs its setter again for the newly active
                // file.
                _spectrumPanel.PropertyInEdit = _spectrumPanel.PropertyInEdit;
                markerFromScc();
            }
        }

        private void nextFileClick(object sender, EventArgs e) {
            if (SA != null) {
                // The same sequence as previousFileClick, moving one file forward.
                SA.changeActiveFile(1);
                setImportInfo();
                _spectrumPanel.PMFreq = (int)SA.CenterFrequency;
                _spectrumPanel.PropertyInEdit = _spectrumPanel.PropertyInEdit;
                markerFromScc();
            }
        }

        /// <summary>
        /// Copies the marker and PM settings stored in the active import onto the panel and the
        /// menu buttons. With no active import, nothing changes.
        /// </summary>
        private void markerFromScc() {
            if (SA.ActiveImport != null) {

                // The stored marker is used only if it lies inside the current span. For example,
                // 1500 in a 1000–2000 span sets marker 0 to a frequency marker at 1500 and selects
                // button 2, while 2500 turns the marker off and selects button 3.
                if (SA.ActiveImport.MarkerFrequency >= SA.StartFrequency && SA.ActiveImport.MarkerFrequency <= SA.EndFrequency) {

                    // The marker is reset only when its position or type differs, so an unchanged
                    // marker is left as it is.
                    if (_spectrumPanel.Markers[0].LocationOnSpectrum.X != (int)SA.ActiveImport.MarkerFrequency || _spectrumPanel.Markers[0].Type != Marker.FREQ) {
                        _spectrumPanel.Markers[0].set(Marker.FREQ, (int)SA.ActiveImport.MarkerFrequency, SA.spectrumPoints, (int)SA.FrequencyStep);
                    }

                    ((SA_Button)_level3Menu[MARKER_ID][0].Controls[2]).setSelected(true);
                    ((SA_Button)_level3Menu[MARKER_ID][0].Controls[0]).setSelected(false);
                    ((SA_Button)_level3Menu[MARKER_ID][0].Controls[1]).setSelected(false);
                    ((SA_Button)_level3Menu[MARKER_ID][0].Controls[3]).setSelected(false);
                    _spectrumPanel.PropertyInEdit = _spectrumPanel.PropertyInEdit;
                } else {
                    _spectrumPanel.Markers[0].set(Marker.None);

                    ((SA_Button)_level3Menu[MARKER_ID][0].Controls[0]).setSelected(false);
                    ((SA_Button)_level3Menu[MARKER_ID][0].Controls[1]).setSelected(false);
                    ((SA_Button)_level3Menu[MARKER_ID][0].Controls[2]).setSelected(false);
                    ((SA_Button)_level3Menu[MARKER_ID][0].Controls[3]).setSelected(true);
                }

                // The file's stored values are applied only when both are present (not NaN). PM is
                // then switched on with the bandwidth button selected; otherwise PM is switched
                // off.
                if (!float.IsNaN(SA.ActiveImport.PiBBw) && !float.IsNaN(SA.ActiveImport.PiBFreq)) {
                    ((SA_Button)_level3Menu[TOOLS_ID][PIB_ID].Controls[0]).setSelected(true);
                    ((SA_Button)_level3Menu[TOOLS_ID][PIB_ID].Controls[1]).setSelected(false);
                    ((SA_Button)_level3Menu[TOOLS_ID][PIB_ID].Controls[2]).setSelected(true);
                    ((SA_Button)_level3Menu[TOOLS_ID][PIB_ID].Controls[3]).setSelected(false);
                    _spectrumPanel.PM = true;
                    _spectrumPanel.PMFreq = (int)SA.ActiveImport.PiBFreq;
                    _spectrumPanel.PMBw = (int)SA.ActiveImport.PiBBw;
                } else {
                    ((SA_Button)_level3Menu[TOOLS_ID][PIB_ID].Controls[0]).setSelected(false);
                    _spectrumPanel.PM = false;
                }
            }
        }

        /// <summary>
        /// Chooses one of four layouts from what is visible: w3 (the pad, or a marker menu with its
        /// submenu) reserves pad width plus slider width, w2 three slider widths, w1 two, and w0
        /// one. The spectrum panel takes the client width minus that reserve, 10 px padding and a
        /// 15 px margin. For example, with a client width of 1200 and a slider width of 100, w2
        /// gives the spectrum 875 px and puts the control panel at x=885 with width 305.
        /// </summary>
        private void manageResize() {
            int buttonPadding = 10;
            bool l2Visible = false;
            bool l3Visible = false;
            bool markerVisible = false;

            // Only the first visible level-2 panel is considered. It counts as the marker menu
            // when its array index equals MARKER_ID.
            foreach (Panel p in _level2Menu) {
                if (p.Visible) {
                    l2Visible = true;

                    if (Array.IndexOf(_level2Menu, p) == MARKER_ID) {
                        markerVisible = true;
                    }
                    
                    break;
                }
            }

            // Any visible level-3 panel counts, and null slots in the jagged array are skipped.
            foreach (Panel[] ps in _level3Menu) {
                if (ps != null) {
                    foreach (Panel menu in ps) {
                        if (menu != null && menu.Visible) {
                            l3Visible = true;
                        }
                    }
                }
            }

            // The visible children are recorded so they can be shown again after the panel is
            // moved and resized while hidden.
            ArrayList visiblePanels = new ArrayList();
            foreach (Control c in _controlPanel.Controls) {
                if (c.Visible) {
                    visiblePanels.Add(c);
                }
            }

            // && binds tighter than ||, so this reads as "pad visible, or marker menu together
            // with a submenu".
            if (pNumPad.Visible || markerVisible && l3Visible) {
                //w3
                _controlPanel.Visible = false;

                foreach (Control c in visiblePanels) {
                    c.Visible = false;
                }

                _spectrumPanel.Width = ClientRectangle.Width - pNumPad.Width - pNumpadSliderControl.Width - buttonPadding - 15;

                _controlPanel.Location = new Point( ClientRectangle.Width - (pNumpadSliderControl.Width) - pNumPad.Width - 15, _controlPanel.Location.Y);
                _controlPanel.Width = pNumpadSliderControl.Width + pNumPad.Width + buttonPadding / 2;

                _controlPanel.Visible = true;
                foreach (Control c in visiblePanels) {
                    c.Visible = true;
                }
            } else if ((l2Visible && l3Visible) || markerVisible) {
                //w2

                _controlPanel.Visible = false;
                foreach (Control c in visiblePanels) {
                    c.Visible = false;
                }

                _spectrumPanel.Width = ClientRectangle.Width - (pNumpadSliderControl.Width*3) - buttonPadding - 15;

                _controlPanel.Location = new Point(ClientRectangle.Width - (pNumpadSliderControl.Width * 3) - 15, _controlPanel.Location.Y);
                _controlPanel.Width = pNumpadSliderControl.Width * 3 + buttonPadding / 2;

                _controlPanel.Visible = true;
                foreach (Control c in visiblePanels) {
                    c.Visible = true;
                }
            } else if (l2Visible && !l3Visible) {
                //w1
                _controlPanel.Visible = false;
                // This branch hides every child, not just the visible ones, but the loop below
                // restores only those recorded earlier, so the outcome matches the other branches.
                foreach (Control c in _controlPanel.Controls) {
                    c.Visible = false;
                }

                _spectrumPanel.Width = ClientRectangle.Width - (pNumpadSliderControl.Width * 2) - buttonPadding - 15;

                _controlPanel.Location = new Point(ClientRectangle.Width - (pNumpadSliderControl.Width * 2) - 15, _controlPanel.Location.Y);
                _controlPanel.Width = pNumpadSliderControl.Width * 2 + buttonPadding / 2;

                _controlPanel.Visible = true;
                foreach (Control c in visiblePanels) {
                    c.Visible = true;
                }
            } else if (!l2Visible && !l3Visible && !slider1.Visible && !pNumPad.Visible) {
                //w0
                _controlPanel.Visible = false;
                
                foreach (Control c in visiblePanels) {
                    c.Visible = false;
                }

                _spectrumPanel.Width = ClientRectangle.Width - pNumpadSliderControl.Width - buttonPadding - 15;

                _controlPanel.Location = new Point(ClientRectangle.Width - pNumpadSliderControl.Width - 15, _controlPanel.Location.Y);
                _controlPanel.Width = pNumpadSliderControl.Width + buttonPadding / 2;

                _controlPanel.Visible = true;
                foreach (Control c in visiblePanels) {
                    c.Visible = true;
                }
            }
            Invalidate();
        }
		#region Value-input functions
		/// <summary>
		/// Only toggles the pad's visibility. Callers run manageResize afterwards so the control
		/// panel is resized to fit.
		/// </summary>
		private void setValueInput(bool on) {
            pNumPad.Visible = on;
		}
        #endregion
	}
}
