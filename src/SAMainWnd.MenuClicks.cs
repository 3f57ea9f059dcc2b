/*
 * Click handlers for the main window's layered button menus. A top-level button chooses which
 * level-2 panel is shown. A level-2 button can open a level-3 panel, arm a property for numeric
 * entry, or run an action such as overlay, reconnect after options, preset or firmware upgrade.
 * The RBW, VBW, span and start/stop handlers write to the shared SA object and keep resolution
 * bandwidth, video bandwidth and minimum span consistent with each other. Buttons are identified
 * by their index inside their parent panel, so the panel order must match the ID constants.
 * _spectrumPanel.PropertyInEdit and the buttons' selected states are the shared state every
 * handler resets and re-arms.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.IO.Ports;
using System.Xml.Serialization;
using System.Net.NetworkInformation;
using Microsoft.Win32;
using System.Linq;
using System.Media;

namespace SpectrumAnalyzerControl
{
    /// <summary>
    /// SpectrumAnalyzerControl 
    /// </summary>
    public partial class SAMainWnd : System.Windows.Forms.Form
    {
        /// <summary>
        /// Clears the selection on every button in every level-2 panel, then sets the signal-ID
        /// button from SA.SignID, since that button shows a setting rather than a menu choice. Each
        /// child is cast to SA_Button, so a panel holding any other control type throws
        /// InvalidCastException.
        /// </summary>
        private void deselectLevel2MenuControls()
        {
            foreach (Panel lp in _level2Menu)
            {
                foreach (Control c in lp.Controls)
                {
                    ((SA_Button)c).setSelected(false);
                }
            }
            // Only 0 counts as off. Any other SignID value shows the button as selected and
            // enables signal ID on the panel.
            if (SA.SignID == 0)
            {
                ((SA_Button)_level2Menu[TRACE_ID].Controls[SIGNAL_ID_ID]).setSelected(false, true);
                _spectrumPanel.SignalIdEnabled = false;
            }
            else
            {
                ((SA_Button)_level2Menu[TRACE_ID].Controls[SIGNAL_ID_ID]).setSelected(true, true);
                _spectrumPanel.SignalIdEnabled = true;
            }
        }

        /// <summary>
        /// Returns the hold setting to None and unselects every button in the trace menu's hold
        /// panel, so the buttons match the new state.
        /// </summary>
        private void disableHoldMode()
        {
            SA.HoldMode = ValueHoldMode.None;
            foreach (Control c in _level3Menu[TRACE_ID][HOLD_ID].Controls)
            {
                ((SA_Button)c).setSelected(false);
            }
        }

        /// <summary>
        /// Sets the sample count back to 1 and unselects every button in the trace menu's averaging
        /// panel.
        /// </summary>
        private void disableAveraging()
        {
            SA.SampleCount = 1;
            foreach (Control c in _level3Menu[TRACE_ID][AVG_ID].Controls)
            {
                ((SA_Button)c).setSelected(false);
            }
        }

        /// <summary>
        /// Clears the reference-line level and center buttons so that neither looks active next to
        /// the mask, then opens the mask editor on SA.RefLine.
        /// </summary>
        private void selectMask()
        {
            ((SA_Button)_level3Menu[TOOLS_ID][REF_LINE_MENU_ID].Controls[REF_LINE_LEVEL_ID]).setSelected(false);
            ((SA_Button)_level3Menu[TOOLS_ID][REF_LINE_MENU_ID].Controls[REF_CENTER_ID]).setSelected(false);

            // Show is modeless, so this method returns at once while the editor stays open and
            // works on the same RefLine and SA objects.
            MaskEditor me = new MaskEditor(SA.RefLine, SA);
            me.Show();
        }

        /// <summary>
        /// The clicked button's position in pMainMenu.Controls is also its index into _level2Menu,
        /// so both collections must stay in the same order. IndexOf gives -1 for a sender outside
        /// pMainMenu; then no j matches and every level-2 panel is hidden.
        /// </summary>
        private void level_1_settings_click(object sender, EventArgs e)
        {
            int i = pMainMenu.Controls.IndexOf((Control)sender);

            // Deeper menus are collapsed and level-2 selections cleared first, so a newly opened
            // top menu shows no stale level-3 panel or selected button.
            hideLevel3Menu();

            deselectLevel2MenuControls();

            //reset level4Menupanel
            _spectrumPanel.PropertyInEdit = SAProperty.None;

            // Unit buttons are restored to their default state whenever the top menu changes, in
            // the same way as at the start of every level-2 click.
            setUnitButtons(true);

            //show appropriate level2Menupanel
            for (int j = 0; j < pMainMenu.Controls.Count; j++)
            {
                // For the clicked menu, the panel is shown when its button reads as not selected
                // and hidden when it reads as selected, so a second click on an open menu closes
                // it.
                if (j == i)
                {
                    // A top menu without a level-2 panel has a null slot and only changes its
                    // button state.
                    if (_level2Menu[j] != null)
                    {
                        if (i == MARKER_ID)
                        {
                            _level2Menu[j].Visible = !((SA_Button)pMainMenu.Controls[j]).IsSelected;
                        }
                        else
                        {
                            _level2Menu[j].Visible = !((SA_Button)pMainMenu.Controls[j]).IsSelected;
                        }
                    }

                } 
                else
                {
                    ((SA_Button)pMainMenu.Controls[j]).setSelected(false);
                    // Every other top-level button is unselected and its panel hidden, so at most
                    // one level-2 panel is visible after the loop.
                    if (_level2Menu[j] != null) _level2Menu[j].Visible = false;
                }
            }

            // On opening Tools, the overlay button mirrors whether an overlay exists, and the PIB
            // button is disabled while one does. This is the same rule level_2_settings_click
            // applies, so overlay and PIB stay exclusive.
            if (i == TOOLS_ID)
            {
                ((SA_Button)_level2Menu[TOOLS_ID].Controls[OVERLAY_ID]).setSelected(SA.Overlay != null);
                _level2Menu[TOOLS_ID].Controls[PIB_ID].Enabled = (SA.Overlay == null);
            }
                

            // Numeric input is closed because PropertyInEdit was reset above. manageResize then
            // lays out the form again after the visibility changes.
            setValueInput(false);
            manageResize();
        }

        /// <summary>
        /// menuId is the index of the sender's parent panel in _level2Menu, and btnId is the
        /// sender's position in that panel. Together they address _level3Menu[menuId][btnId]. A
        /// parent missing from _level2Menu gives menuId -1, and the indexing below would then
        /// throw.
        /// </summary>
        private void level_2_settings_click(object sender, EventArgs e)
        {
            int menuId = Array.IndexOf(_level2Menu, ((Control)sender).Parent);
            int btnId = ((Control)sender).Parent.Controls.IndexOf((Control)sender);

            // Every level-2 click starts with no property in edit and the input box closed. The
            // branches below arm them again where needed.
            _spectrumPanel.PropertyInEdit = SAProperty.None;
            setValueInput(false);
            setUnitButtons(true);

            // Togglable buttons act like tabs within their panel. Non-togglable buttons skip this
            // block and go straight to the marker, tools and system handling below.
            if (((SA_Button)sender).Togglable)
            {
                // Any open level-3 panel is hidden before the pressed button's own panel is shown
                // again, so only one level-3 panel is visible.
                hideLevel3Menu();

                //loop trough deselecting all controls except the one pressed
                for (int i = 0; i < ((Control)sender).Parent.Controls.Count; i++)
                {
                    if (i == btnId)
                    {
                        //show/hide appropriate level3Menupanel
                        if (_level3Menu[menuId] != null && _level3Menu[menuId][btnId] != null)
                            _level3Menu[menuId][btnId].Visible = !((SA_Button)sender).IsSelected;

                        //check if the level2 button has Property Tag to activate the input box
                        if (!((SA_Button)sender).IsSelected && ((SA_Button)sender).Tag != null &&
                            ((SA_Button)sender).Tag.ToString() != "RBW" &&
                            ((SA_Button)sender).Tag.ToString() != "VBW" &&
                            ((SA_Button)sender).Tag.ToString() != "Gain" &&
                            ((SA_Button)sender).Tag.ToString() != TAG_DISABLE_AUTO_DESELECT)
                        {
                            // The tag must name an SAProperty member; Enum.Parse throws
                            // ArgumentException otherwise. RBW, VBW, Gain and the auto-deselect
                            // tag are excluded, so those buttons never arm numeric entry here.
                            // Input is armed only when the button reads as not yet selected.
                            _spectrumPanel.PropertyInEdit = (SAProperty)Enum.Parse(typeof(SAProperty), ((SA_Button)sender).Tag.ToString());
                            setValueInput(true);
                        }

                        //for trace buttons
                        if (btnId == 5)
                        {
                            // For the button at position 5 in a togglable panel, numeric input is
                            // closed again and the unit buttons are restored, even if the tag
                            // check above had armed them.
                            setUnitButtons(true);
                            setValueInput(false);

                            // The signal-ID button toggles SA.SignID between 0 and 1 and copies
                            // the result to the panel. Any non-zero value counts as on and is
                            // switched to 0.
                            if (((SA_Button)sender).Equals((SA_Button)_level2Menu[TRACE_ID].Controls[SIGNAL_ID_ID]))
                            {
                                if (SA.SignID == 0)
                                {
                                    SA.SignID = 1;
                                    _spectrumPanel.SignalIdEnabled = true;
                                }
                                else
                                {
                                    SA.SignID = 0;
                                    _spectrumPanel.SignalIdEnabled = false;
                                }
                            }

                            // The layout is redone after the signal-ID toggle, because the panel's
                            // SignalIdEnabled state has changed.
                            manageResize();
                        }
                    }
                    else
                    {
                        // A sibling button is unselected only if it allows deselection and is not
                        // tagged TAG_DISABLE_AUTO_DESELECT. Untagged siblings that allow it are
                        // always cleared. Buttons with that tag keep their state when a neighbour
                        // is clicked.
                        if (((SA_Button)_level2Menu[menuId].Controls[i]).DeselectAllowed)
                        {
                            if (((SA_Button)_level2Menu[menuId].Controls[i]).Tag == null) ((SA_Button)_level2Menu[menuId].Controls[i]).setSelected(false);
                            else if (((SA_Button)_level2Menu[menuId].Controls[i]).Tag.ToString() != TAG_DISABLE_AUTO_DESELECT)
                            {
                                ((SA_Button)_level2Menu[menuId].Controls[i]).setSelected(false);
                            }
                        }
                    }
                }
                // The signal-ID button is synced again after the loop, because the loop may have
                // just cleared it as a sibling in the trace panel.
                if (SA.SignID == 0)
                {
                    ((SA_Button)_level2Menu[TRACE_ID].Controls[SIGNAL_ID_ID]).setSelected(false, true);
                    _spectrumPanel.SignalIdEnabled = false;
                }
                else
                {
                    ((SA_Button)_level2Menu[TRACE_ID].Controls[SIGNAL_ID_ID]).setSelected(true, true);
                    _spectrumPanel.SignalIdEnabled = true;
                }
            }

            // Marker button b arms SAProperty value 1 + b, so the marker entries must follow
            // directly after value 0 in that enum. Example: btnId 2 gives (SAProperty)3.
            // _spectrumPanel.Markers must have at least as many entries as the marker panel has
            // buttons.
            if (menuId == MARKER_ID && !((SA_Button)sender).IsSelected)
            {
                _spectrumPanel.PropertyInEdit = (SAProperty)(1 + btnId);

                // The sign-change button is shown only for a frequency marker that is a delta
                // marker.
                if (_spectrumPanel.Markers[btnId].Type == Marker.FREQ)
                {
                    btn_change_sign.Visible = _spectrumPanel.Markers[btnId].Delta;

                    // A marker that is unset (Point.Empty) or whose X frequency lies outside
                    // StartFrequency..EndFrequency is moved to X = (int)SA.CenterFrequency, Y = 0.
                    // Example: with the sweep ending at 2500000, a marker at X 2600000 is moved to
                    // the center before numeric input opens.
                    if (_spectrumPanel.Markers[btnId].LocationOnSpectrum == Point.Empty ||
                        _spectrumPanel.Markers[btnId].LocationOnSpectrum.X < SA.StartFrequency ||
                        _spectrumPanel.Markers[btnId].LocationOnSpectrum.X > SA.EndFrequency)
                        _spectrumPanel.Markers[btnId].LocationOnSpectrum = new Point((int)SA.CenterFrequency, 0);

                    // Numeric input is opened only for frequency markers. Other marker types arm
                    // PropertyInEdit but leave the box closed.
                    setValueInput(true);
                }

                // Marker 0 is skipped. For every other marker, control 3 of its level-3 panel is
                // set to mirror the marker's Delta flag.
                if (btnId > 0)
                {
                    ((SA_Button)(_level3Menu[MARKER_ID][btnId].Controls[3])).setSelected(_spectrumPanel.Markers[btnId].Delta);
                }
            }
            
            // The layout runs here for every level-2 click. The Tools PIB branch below may run it
            // again before returning early.
            manageResize();

            if (menuId == TOOLS_ID)
            {
                if (btnId == PIB_ID)
                {
                    // If PIB is clicked while PM is already active, the edit that matches PM_Mode
                    // is armed again: mode 0 arms PMBW and selects level-3 button 2, any other
                    // mode arms PMFreq and selects button 3. The overlay button is cleared, and
                    // the method returns so nothing below runs.
                    if (_spectrumPanel.PM)
                    {
                        if (_spectrumPanel.PM_Mode == 0)
                        {
                            _spectrumPanel.PropertyInEdit = SAProperty.PMBW;
                            ((SA_Button)_level3Menu[TOOLS_ID][PIB_ID].Controls[2]).setSelected(true);
                        }
                        else
                        {
                            _spectrumPanel.PropertyInEdit = SAProperty.PMFreq;
                            ((SA_Button)_level3Menu[TOOLS_ID][PIB_ID].Controls[3]).setSelected(true);
                        }
                        ((SA_Button)_level2Menu[TOOLS_ID].Controls[OVERLAY_ID]).setSelected(false);
                        setValueInput(true);
                        manageResize();
                        return;
                    }
                }
                else if (btnId == OVERLAY_ID)
                {
                    // Overlay is computed for live data, or for imported data only when more than
                    // one import exists. Example: ImportedMode with TotalImportCount 1 clears the
                    // overlay and sets the overlay button selected.
                    if ((SA.ImportedMode && (SA.TotalImportCount > 1)) || !SA.ImportedMode)
                    {
                        // A button that reads as not selected means overlay is being turned on. It
                        // is computed, PM is switched off, and PIB level-3 button 0 is unselected.
                        // A selected button means overlay is being turned off.
                        if (!((SA_Button)sender).IsSelected)
                        {
                            SA.calculateOverlay(SCCCompilerType.Overlay);
                            _spectrumPanel.PM = false;
                            ((SA_Button)_level3Menu[TOOLS_ID][PIB_ID].Controls[0]).setSelected(false);
                        }
                        else SA.Overlay = null;
                    }
                    else
                    {
                        SA.Overlay = null;
                        ((SA_Button)sender).setSelected(true);
                    }
                    // PIB stays disabled while an overlay exists, the same rule
                    // level_1_settings_click applies on opening Tools.
                    _level2Menu[TOOLS_ID].Controls[PIB_ID].Enabled = (SA.Overlay == null);
                }
                else if (btnId == REF_LINE_MENU_ID)
                {
                    ((SA_Button)_level3Menu[TOOLS_ID][REF_LINE_MENU_ID].Controls[REF_LINE_LEVEL_ID]).setSelected(false);
                    ((SA_Button)_level3Menu[TOOLS_ID][REF_LINE_MENU_ID].Controls[REF_CENTER_ID]).setSelected(false);
                }
            }
            else if (menuId == SYSTEM_ID)
            {
                // Buttons other than level settings and ref are one-shot actions. Their level-3
                // panel is closed and those two buttons are unselected so neither menu stays open
                // behind the action.
                if (btnId != LEVEL_SETTINGS_ID && btnId != REF_ID)
                {
                    hideLevel3Menu();
                    ((SA_Button)_level2Menu[SYSTEM_ID].Controls[LEVEL_SETTINGS_ID]).setSelected(false);
                    ((SA_Button)_level2Menu[SYSTEM_ID].Controls[REF_ID]).setSelected(false);
                    manageResize();
                }

                // Every level-settings button is unselected, then the LNA button is selected again
                // when SA.Lna is 1, so it always shows the device state.
                for (int j = 0; j < _level3Menu[SYSTEM_ID][LEVEL_SETTINGS_ID].Controls.Count; j++)
                {
                    ((SA_Button)_level3Menu[SYSTEM_ID][LEVEL_SETTINGS_ID].Controls[j]).setSelected(false);
                    if (j == LNA_ID && SA.Lna == 1)  ((SA_Button)_level3Menu[SYSTEM_ID][LEVEL_SETTINGS_ID].Controls[LNA_ID]).setSelected(true, true);
                }

                if (btnId == OPTIONS_ID)
                {
                    // ShowDialog blocks until the settings window closes, so dialog.saved is
                    // already final when it is read below.
                    SettingsWindow dialog = new SettingsWindow(SA.Version);
                    dialog.ShowDialog();
                    //If options saved then special case is
                    //run connect method only if there is no settings
                    //else it should be already connected.
                    if (dialog.saved && !SA.ImportedMode)
                    {
                        // The first branch that matches decides whether the link must be rebuilt.
                        // Each branch compares the live connection in SA with the saved
                        // ActiveConnection.
                        bool doReinit = false;
                        // Case: a server link is open but the saved settings no longer choose the
                        // remote server.
                        if (SA.UseServer && SimpleSettings.AppSettings.ActiveConnection != (int)ConnectionMethod.ActiveConnectionEnum.CM_REMOTE_SERVER)
                        {
                            doReinit = true;
                        }
                        else if (!SA.UseServer && SA.Port == null)
                        {
                            // Case: serial is in use but no port is open.
                            doReinit = true;
                        }
                        else if (SA.server == null && SimpleSettings.AppSettings.ActiveConnection == (int) ConnectionMethod.ActiveConnectionEnum.CM_REMOTE_SERVER)
                        {
                            // Case: remote server is chosen but no server object exists yet.
                            doReinit = true;
                        }
                        else if (SA.Port == null && SimpleSettings.AppSettings.ActiveConnection == (int)ConnectionMethod.ActiveConnectionEnum.CM_LOCAL_SERIAL)
                        {
                            // Case: local serial is chosen but no port exists.
                            doReinit = true;
                        }
                        else
                        {
                            // The connection type is unchanged, so only its details are compared.
                            // Because of the branches above, UseServer here means the remote
                            // server is active and SA.server is not null.
                            if (SA.UseServer)
                            {
                                if (SA.server.ipAddress != SimpleSettings.AppSettings.SCServerAddress ||
                                    SA.server.user != SimpleSettings.AppSettings.SCServerUsername ||
                                    SA.server.password != SimpleSettings.AppSettings.SCServerPassword) doReinit = true;
                            }

                            if (SA.Port != null)
                            {
                                // A different port name forces a reconnect only while auto-detect
                                // is off in the saved settings.
                                if (SA.Port.PortName != SimpleSettings.AppSettings.Port && !SimpleSettings.AppSettings.AutoDetect)
                                {
                                    doReinit = true;
                                }
                            }
                        }

                        // A change of the auto-detect flag alone also forces a reconnect, even
                        // when doReinit is false.
                        if (doReinit || SA.AutoDetect != SimpleSettings.AppSettings.AutoDetect)
                        {
                            try
                            {
                                // The old link is closed before the new one is created, so that
                                // the serial port or server session is released first. A failure
                                // shows as not connected, and the GUI is reset either way.
                                SA.close();
                                // For serial, the server object is dropped and the port chosen by
                                // initPorts is set before open.
                                if (SimpleSettings.AppSettings.ActiveConnection == (int)ConnectionMethod.ActiveConnectionEnum.CM_LOCAL_SERIAL)
                                {
                                    SA.server = null;
                                    SA.setPort(initPorts());
                                }
                                else if (SimpleSettings.AppSettings.ActiveConnection == (int)ConnectionMethod.ActiveConnectionEnum.CM_REMOTE_SERVER)
                                {
                                    // For remote, the port is cleared and a new ComServer is built
                                    // from the saved address, user, password, type and telnet
                                    // port. An unknown RemoteServerType makes Enum.Parse throw,
                                    // and the catch below then reports the device as not
                                    // responding.
                                    SA.Port = null;
                                    SA.server = new ComServer(SimpleSettings.AppSettings.SCServerAddress, SA,
                                        SimpleSettings.AppSettings.SCServerUsername, SimpleSettings.AppSettings.SCServerPassword,
                                        (COMServerType)Enum.Parse(typeof(COMServerType), SimpleSettings.AppSettings.RemoteServerType), SimpleSettings.AppSettings.TelnetPort);
                                }
                                // AutoDetect is copied from the settings before open is called.
                                SA.AutoDetect = SimpleSettings.AppSettings.AutoDetect;
                                SA.open();
                            }
                            catch { SA.SAError = ComServer.MSG_NOT_RESPONDING; }

                            setDefaultGuiState();
                            // After reconnecting, the GUI and all markers are reset, because the
                            // new device can have a different range.
                            _spectrumPanel.resetMarkers(_markerCount);
                        }
                    }
                }
                else if (btnId == PRESET_ID)
                {
                    // Preset asks for confirmation. Only Yes calls resetSA(true); any other answer
                    // leaves the sweep settings unchanged.
                    DialogResult dr = MessageBox.Show("Do you really want to return to the default sweep settings?", AppRes.DeviceName + " RESET"
                                                        , MessageBoxButtons.YesNo, MessageBoxIcon.Question);

                    if (dr == DialogResult.Yes)
                    {
                        resetSA(true);
                    }
                }
                else if (btnId == UPDATEFW_ID)
                {
                    // Firmware upgrade runs only with a detected device in live mode. Otherwise an
                    // error box is shown and nothing changes.
                    if (SA.IsDetected && !SA.ImportedMode)
                    {
                        // Without a known drive, the user must copy the file by hand. Cancel ends
                        // the upgrade; OK goes on to the loader.
                        if (SA.Drive == null)
                        {
                            if (MessageBox.Show("Please copy firmware file to - " + AppRes.DeviceName + "'s \"\\\\FIRMWARE\" directory and then press OK to"
                                + " proceed with firmware upgrade. Press Cancel if you want to abort firmware upgrade process.", AppRes.DeviceName + " Firmware Upgrade", MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk) == DialogResult.Cancel) return;
                        }
                        else
                        {
                            // With a known drive, Yes picks a file and copies it, No uses files
                            // already in the folder, and Cancel or closing the box returns.
                            DialogResult yesno = MessageBox.Show("Do you want to upload new firmware file to " + AppRes.DeviceName + " device?\r\n (Press NO if desired firmware files already exists in " + AppRes.DeviceName + "'s \"\\\\FIRMWARE\" directory)",
                                "Firmware File Upload", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                            if (yesno == DialogResult.Yes)
                            {
                                OpenFileDialog theDialog = new OpenFileDialog();
                                // The file filter lists only files with the .fw extension.
                                theDialog.Filter = AppRes.DeviceName + " Firmware(*.fw)|*.fw";
                                if (theDialog.ShowDialog() == DialogResult.OK)
                                {
                                    try
                                    {
                                        // Check directory exists
                                        if (!Directory.Exists(SA.Drive + "FIRMWARE"))
                                        {
                                            // SA.Drive is joined directly to "FIRMWARE", so it
                                            // must end with a path separator. Example: drive "E:\"
                                            // gives "E:\FIRMWARE\name.fw".
                                            Directory.CreateDirectory(SA.Drive + "FIRMWARE");
                                        }

                                        // The file keeps its own name and overwrites any existing
                                        // copy. A copy failure is shown and ends the upgrade.
                                        File.Copy(theDialog.FileName, SA.Drive + "FIRMWARE" + '\\' + new FileInfo(theDialog.FileName).Name, true);
                                    }
                                    catch (Exception ex)
                                    {
                                        // The error message is shown and the method returns, so
                                        // the sweep is not stopped and the loader does not start.
                                        MessageBox.Show("Firmware file copy failed. Error : " + ex.Message, "Firmware File Upload", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                        return;
                                    }
                                }
                            }
                            else if (yesno != DialogResult.No) return;
                        }

                        // start firmware loader

                        SA.SweepMode = SweepMode.Stop;

                        // The UI thread pauses for one second between stopping the sweep and
                        // reading the firmware file list. The window does not respond during this
                        // pause.
                        System.Threading.Thread.Sleep(1000);

                        // This error text stays set after this method, including when no firmware
                        // file is found below.
                        SA.SAError = "FIRMWARE UPGRADE IN PROGRESS";

                        // The upgrade dialog opens only when at least one firmware file is listed.
                        // It is modal and centered on the main window.
                        List<string> fwFiles = SA.getFwFiles();
                        if (fwFiles.Count > 0)
                        {
                            FWUpgradeDialog fwu = new FWUpgradeDialog(fwFiles, SA);
                            fwu.StartPosition = FormStartPosition.CenterParent;
                            fwu.ShowDialog();
                        }
                    }
                    else MessageBox.Show(AppRes.DeviceName + " device not connected!\r\nPlease connect " + AppRes.DeviceName + " device and try again, to run upgrade process.", "Firmware Upgrade", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else if (btnId == REALTIME_ID)
                {
                    // Realtime calls resetSA(false), the same reset as preset but with false and
                    // without confirmation.
                    resetSA(false);
                }
            }
        }

        /// <summary>
        /// The sender's position in its panel selects the RBW, and every other button in the panel
        /// is unselected. Each choice turns auto RBW off and sets MinimumSpan to RBW × 50 or × 100,
        /// depending on the device family and the parameter frequency range. When auto VBW is on,
        /// VBW becomes RBW / 10 (1 for RBW 10). A choice the family does not support shows a
        /// message, and RBW 10 and 30 then fall back to 300.
        /// </summary>
        private void rbw_settings_click(object sender, EventArgs e)
        {
            int i = ((Control)sender).Parent.Controls.IndexOf((Control)sender);
            System.Console.WriteLine(((Control)sender).Parent.Controls.Count);
            for (int j = 0; j < ((Control)sender).Parent.Controls.Count; j++)
            {
                if (j == i)
                {
                    // RBW 10 is accepted only for Sub3. Any other family gets 300, a minimum span
                    // of 30000, VBW 30 when auto, signal ID off, and a two-second message.
                    if (i == RBW10)
                    {
                        if (SA.Family != SpectrumFamily.Sub3.ToString())
                        {
                            SA.ResolutionBandwidth = 300;
                            _spectrumPanel.AutoRbw = false;
                            SA.RbwAuto = false;
                            SA.MinimumSpan = SA.ResolutionBandwidth * 100;
                            if (_spectrumPanel.AutoVbw) SA.VideoBandwidth = 30;
                            if (SA.SignID == 1) SA.SignID = 0;
                            SA.TemporaryMessage = new object[] { "RBW value not supported with this device! ", 2000 };
                        }
                        else
                        {
                            SA.ResolutionBandwidth = 10;
                            _spectrumPanel.AutoRbw = false;
                            SA.RbwAuto = false;
                            // Factor 50 applies only when MinFrequency ≥ 300000 and MaxFrequency ≤
                            // 3000000; otherwise it is 100. Example: 300000–3000000 gives 10 × 50
                            // = 500.
                            SA.MinimumSpan = SA.ResolutionBandwidth * (Convert.ToInt32(SA.parameters[SAParam.MinFrequency]) >= 300000 && Convert.ToInt32(SA.parameters[SAParam.MaxFrequency]) <= 3000000 ? 50 : 100);
                            if (_spectrumPanel.AutoVbw) SA.VideoBandwidth = 1;
                        }
                    }
                    else if (i == RBW30)
                    {
                        // RBW 30 is accepted for every Sub3 device, and for V2 only with
                        // MinFrequency ≥ 2000000 and MaxFrequency ≤ 80000000. Example: 30 × 50 =
                        // 1500. Unlike other fallbacks, the fallback here turns signal ID off.
                        if (SA.Family == SpectrumFamily.Sub3.ToString() ||
                            (SA.Family == SpectrumFamily.V2.ToString() && 
                            Convert.ToInt32(SA.parameters[SAParam.MinFrequency]) >= 2000000 &&
                            Convert.ToInt32(SA.parameters[SAParam.MaxFrequency]) <= 80000000))
                        {
                            SA.ResolutionBandwidth = 30;
                            _spectrumPanel.AutoRbw = false;
                            SA.RbwAuto = false;
                            SA.MinimumSpan = SA.ResolutionBandwidth * 50f;
                            if (_spectrumPanel.AutoVbw) SA.VideoBandwidth = 3;
                        }
                        else
                        {
                            SA.ResolutionBandwidth = 300;
                            _spectrumPanel.AutoRbw = false;
                            SA.RbwAuto = false;
                            SA.MinimumSpan = SA.ResolutionBandwidth * 100;
                            if (_spectrumPanel.AutoVbw) SA.VideoBandwidth = 30;
                            if (SA.SignID == 1) SA.SignID = 0;
                            SA.TemporaryMessage = new object[] { "RBW value not supported with this device! ", 2000 };
                        }
                    }
                    else if (i == RBW100)
                    {
                        // RBW 100 is kept for every family. Sub3 and V2 use factor 50 inside the
                        // listed frequency ranges and turn signal ID off. Example: 2400000–6000000
                        // lies in 2000000–8000000, so the minimum span is 5000. Other families use
                        // factor 100, show the message and leave signal ID as it is.
                        if (SA.Family == SpectrumFamily.Sub3.ToString() || SA.Family == SpectrumFamily.V2.ToString())
                        {
                            SA.ResolutionBandwidth = 100;
                            _spectrumPanel.AutoRbw = false;
                            SA.RbwAuto = false;
                            SA.MinimumSpan = SA.ResolutionBandwidth * 
                                    ((Convert.ToInt32(SA.parameters[SAParam.MinFrequency]) >= 5925000 && Convert.ToInt32(SA.parameters[SAParam.MaxFrequency]) <= 20000000) ||
                                     (Convert.ToInt32(SA.parameters[SAParam.MinFrequency]) >= 2000000 && Convert.ToInt32(SA.parameters[SAParam.MaxFrequency]) <= 8000000) ||
                                     (Convert.ToInt32(SA.parameters[SAParam.MinFrequency]) >= 24000000 && Convert.ToInt32(SA.parameters[SAParam.MaxFrequency]) <= 40000000) ||
                                     (Convert.ToInt32(SA.parameters[SAParam.MinFrequency]) >= 24000000 && Convert.ToInt32(SA.parameters[SAParam.MaxFrequency]) <= 43000000)||
                                     ((Convert.ToInt32(SA.parameters[SAParam.MinFrequency]) >= 300000 && Convert.ToInt32(SA.parameters[SAParam.MaxFrequency]) <= 3000000)) ? 50 : 100);
                            if (_spectrumPanel.AutoVbw) SA.VideoBandwidth = 10;
                            if (SA.SignID == 1) SA.SignID = 0;
                        }
                        else
                        {
                            SA.ResolutionBandwidth = 100;
                            _spectrumPanel.AutoRbw = false;
                            SA.RbwAuto = false;
                            SA.MinimumSpan = SA.ResolutionBandwidth * 100;
                            if (_spectrumPanel.AutoVbw) SA.VideoBandwidth = 10;
                            SA.TemporaryMessage = new object[] { "RBW value not supported with this device! ", 2000 };
                        }
                    }
                    else if (i == RBW300)
                    {
                        // && binds tighter than ||, so each min/max pair forms its own range.
                        // Example: V2 with 5925000–20000000 gives 300 × 50 = 15000; a range
                        // outside every pair gives 30000.
                        if (SA.Family == SpectrumFamily.Sub3.ToString() || SA.Family == SpectrumFamily.V2.ToString())
                        {
                            SA.ResolutionBandwidth = 300;
                            _spectrumPanel.AutoRbw = false;
                            SA.RbwAuto = false;
                            SA.MinimumSpan = SA.ResolutionBandwidth *
                                (Convert.ToInt32(SA.parameters[SAParam.MinFrequency]) >= 300000 && Convert.ToInt32(SA.parameters[SAParam.MaxFrequency]) <= 3000000 ||
                                Convert.ToInt32(SA.parameters[SAParam.MinFrequency]) >= 2000000 && Convert.ToInt32(SA.parameters[SAParam.MaxFrequency]) <= 8000000 ||
                                Convert.ToInt32(SA.parameters[SAParam.MinFrequency]) >= 5925000 && Convert.ToInt32(SA.parameters[SAParam.MaxFrequency]) <= 20000000 ||
                                Convert.ToInt32(SA.parameters[SAParam.MinFrequency]) >= 24000000 && Convert.ToInt32(SA.parameters[SAParam.MaxFrequency]) <= 43000000 ? 50 : 100);
                            if (_spectrumPanel.AutoVbw) SA.VideoBandwidth = 30;
                            if (SA.SignID == 1) SA.SignID = 0;
                        }
                        else
                        {
                            SA.ResolutionBandwidth = 300;
                            _spectrumPanel.AutoRbw = false;
                            SA.RbwAuto = false;
                            SA.MinimumSpan = SA.ResolutionBandwidth * 100;
                            if (_spectrumPanel.AutoVbw) SA.VideoBandwidth = 30;
                            SA.TemporaryMessage = new object[] { "RBW value not supported with this device! ", 2000 };
                        }
                    }
                    else if (i == RBW1000)
                    {
                        // Inside this branch, factor 50 applies to every Sub3 device, to V2 within
                        // 24000000–43000000, and to either family within 2000000–8000000. Example:
                        // V2 with 24000000–40000000 gives 1000 × 50 = 50000.
                        if (SA.Family == SpectrumFamily.Sub3.ToString() || SA.Family == SpectrumFamily.V2.ToString())
                        {
                            SA.ResolutionBandwidth = 1000;
                            _spectrumPanel.AutoRbw = false;
                            SA.RbwAuto = false;
                            SA.MinimumSpan = SA.ResolutionBandwidth * 
                                            (((SA.Family == SpectrumFamily.Sub3.ToString()) ||
                                            ((SA.Family == SpectrumFamily.V2.ToString()) && 
                                            ((Convert.ToInt32(SA.parameters[SAParam.MinFrequency]) >= 24000000 && Convert.ToInt32(SA.parameters[SAParam.MaxFrequency]) <= 40000000) || 
                                            (Convert.ToInt32(SA.parameters[SAParam.MinFrequency]) >= 24000000 && Convert.ToInt32(SA.parameters[SAParam.MaxFrequency]) <= 43000000)))) ||
                                            (Convert.ToInt32(SA.parameters[SAParam.MinFrequency]) >= 2000000 && Convert.ToInt32(SA.parameters[SAParam.MaxFrequency]) <= 8000000) ? 50 : 100);
                            if (_spectrumPanel.AutoVbw) SA.VideoBandwidth = 100;
                            if (SA.SignID == 1) SA.SignID = 0;
                        }
                        else
                        {
                            SA.ResolutionBandwidth = 1000;
                            _spectrumPanel.AutoRbw = false;
                            SA.RbwAuto = false;
                            SA.MinimumSpan = SA.ResolutionBandwidth * 100;
                            if (_spectrumPanel.AutoVbw) SA.VideoBandwidth = 100;
                            SA.TemporaryMessage = new object[] { "RBW value not supported with this device! ", 2000 };
                        }
                    }
                    else if (i == RBWAUTO)
                    {
                        // If auto is already on, the click clears only _spectrumPanel.AutoRbw.
                        // Otherwise both flags are set and RBW is derived from the current span.
                        if (SA.RbwAuto)
                        {
                            _spectrumPanel.AutoRbw = false;                            
                        }
                        else
                        {
                            _spectrumPanel.AutoRbw = true;
                            SA.RbwAuto = true;

                            // Sub3 steps: span ≥ 30000 gives 300, ≥ 10000 gives 100, ≥ 3000 gives
                            // 30, and anything smaller gives 10. Example: span 12000 gives RBW
                            // 100.
                            if (SA.Family == SpectrumFamily.Sub3.ToString())
                            {
                                if (SA.Span >= 30000)
                                {
                                    SA.ResolutionBandwidth = 300;
                                }
                                else if (SA.Span >= 10000)
                                {
                                    SA.ResolutionBandwidth = 100;
                                }
                                else if (SA.Span >= 3000)
                                {
                                    SA.ResolutionBandwidth = 30;
                                }
                                else
                                {
                                    SA.ResolutionBandwidth = 10;
                                }
                            }
                            else if (SA.Family == SpectrumFamily.V2.ToString())
                            {
                                // V2 steps: span ≥ 100000 gives 1000, ≥ 30000 gives 300, ≥ 10
                                // gives 100, and anything smaller gives 30. Example: span 50000
                                // gives 300. MinimumSpan is not recalculated in the auto branch.
                                if (SA.Span >= 100000)
                                {
                                    SA.ResolutionBandwidth = 1000;
                                }
                                else if (SA.Span >= 30000)
                                {
                                    SA.ResolutionBandwidth = 300;
                                }
                                else if (SA.Span >= 10)
                                {
                                    SA.ResolutionBandwidth = 100;
                                }
                                else
                                {
                                    SA.ResolutionBandwidth = 30;
                                }
                            }
                        }
                        // The auto button always leaves signal ID off, whichever way it toggled.
                        if (SA.SignID == 1) SA.SignID = 0;
                    }
                }
                else ((SA_Button)((Control)sender).Parent.Controls[j]).setSelected(false);
            }

            // A span below the RBW's MinimumSpan (50 or 100 × RBW, by the range rule above) is
            // widened to it. Example: RBW 100 with span 4000 becomes 5000 or 10000.
            if (SA.Span < SA.MinimumSpan)
            {
                SA.TemporaryMessage = new object[] { "Span changed", 2000 };
                SA.Span = SA.MinimumSpan;
            }

            // RBW is armed as the property in edit after every RBW click, after any span widening
            // above.
            _spectrumPanel.PropertyInEdit = SAProperty.RBW;
        }

        /// <summary>
        /// The sender's position in its panel picks VBW, and every other button in the panel is
        /// unselected. The fixed values 1, 3, 10, 30 and 100 are set for any family and turn auto
        /// VBW off. They are not checked against RBW.
        /// </summary>
        private void vbw_settings_click(object sender, EventArgs e)
        {
            int i = ((Control)sender).Parent.Controls.IndexOf((Control)sender);
            for (int j = 0; j < ((Control)sender).Parent.Controls.Count; j++)
            {
                if (j == i)
                {
                    if (i == VBW1)
                    {
                        SA.VideoBandwidth = 1;
                        _spectrumPanel.AutoVbw = false;
                        SA.VbwAuto = false;
                    }
                    else if (i == VBW3)
                    {
                        SA.VideoBandwidth = 3;
                        _spectrumPanel.AutoVbw = false;
                        SA.VbwAuto = false;
                    }
                    else if (i == VBW10)
                    {
                        SA.VideoBandwidth = 10;
                        _spectrumPanel.AutoVbw = false;
                        SA.VbwAuto = false;
                    }
                    else if (i == VBW30)
                    {
                        SA.VideoBandwidth = 30;
                        _spectrumPanel.AutoVbw = false;
                        SA.VbwAuto = false;
                    }
                    else if (i == VBW100)
                    {
                        SA.VideoBandwidth = 100;
                        _spectrumPanel.AutoVbw = false;
                        SA.VbwAuto = false;
                    }
                    else if (i == VBWAUTO)
                    {
                        // As with RBW, a click while auto is on clears only the panel's flag.
                        // Turning auto on derives VBW from the current RBW.
                        if (SA.VbwAuto)
                        {
                            _spectrumPanel.AutoVbw = false;
                        }
                        else
                        {
                            _spectrumPanel.AutoVbw = true;
                            SA.VbwAuto = true;

                            // Sub3 uses RBW / 10 for 300, 100 and 30. Any other RBW, including 10,
                            // gives 1. Example: RBW 100 gives VBW 10.
                            if (SA.Family == SpectrumFamily.Sub3.ToString())
                            {
                                if (SA.ResolutionBandwidth == 300)
                                {
                                    SA.VideoBandwidth = 30;
                                }
                                else if (SA.ResolutionBandwidth == 100)
                                {
                                    SA.VideoBandwidth = 10;
                                }
                                else if (SA.ResolutionBandwidth == 30)
                                {
                                    SA.VideoBandwidth = 3;
                                }
                                else
                                {
                                    SA.VideoBandwidth = 1;
                                }
                            }
                            else if (SA.Family == SpectrumFamily.V2.ToString())
                            {
                                // V2 maps RBW 1000 to 100 and 300 to 30. Every other RBW gives 10.
                                if (SA.ResolutionBandwidth == 1000)
                                {
                                    SA.VideoBandwidth = 100;
                                }
                                else if (SA.ResolutionBandwidth == 300)
                                {
                                    SA.VideoBandwidth = 30;
                                }
                                else
                                {
                                    SA.VideoBandwidth = 10;
                                }
                            }
                        }
                    }
                }
                else ((SA_Button)((Control)sender).Parent.Controls[j]).setSelected(false);
            }
            // VBW is armed as the property in edit after every VBW click.
            _spectrumPanel.PropertyInEdit = SAProperty.VBW;

        }

        /// <summary>
        /// The min-span button sets the span to SA.MinimumSpan, and the max-span button sets it to
        /// the full device range, MaximumFrequency − MinimalFrequency. Any other button in the
        /// panel changes no span and only runs the auto recalculation below. RBW is set before VBW
        /// because the VBW step reads the new RBW.
        /// </summary>
        private void span_settings_click(object sender, EventArgs e)
        {
            int i = ((Control)sender).Parent.Controls.IndexOf((Control)sender);

            if (i == MIN_SPAN_ID)
            {
                SA.Span = SA.MinimumSpan;
            }
            else if (i == MAX_SPAN_ID)
            {
                SA.Span = SA.MaximumFrequency - SA.MinimalFrequency;
            }

            if (SA.RbwAuto)
            {
                // Sub3 uses the same span steps as the RBW auto button. Example: span 5000 gives
                // RBW 30, and then auto VBW gives 3.
                if (SA.Family == SpectrumFamily.Sub3.ToString())
                {
                    if (SA.Span >= 30000)
                    {
                        SA.ResolutionBandwidth = 300;
                    }
                    else if (SA.Span >= 10000)
                    {
                        SA.ResolutionBandwidth = 100;
                    }
                    else if (SA.Span >= 3000)
                    {
                        SA.ResolutionBandwidth = 30;
                    }
                    else
                    {
                        SA.ResolutionBandwidth = 10;
                    }
                }
                else if (SA.Family == SpectrumFamily.V2.ToString())
                {
                    // The V2 steps here have no 30 Hz step: any span below 30000 gives RBW 100.
                    // This differs from the RBW auto button, which uses 30 below a span of 10.
                    if (SA.Span >= 100000)
                    {
                        SA.ResolutionBandwidth = 1000;
                    }
                    else if (SA.Span >= 30000)
                    {
                        SA.ResolutionBandwidth = 300;
                    }
                    else
                    {
                        SA.ResolutionBandwidth = 100;
                    }
                }
            }
            // VBW follows the same RBW-to-VBW table as the VBW auto button, using the RBW just set
            // above.
            if (SA.VbwAuto)
            {
                if (SA.Family == SpectrumFamily.Sub3.ToString())
                {
                    if (SA.ResolutionBandwidth == 300)
                    {
                        SA.VideoBandwidth = 30;
                    }
                    else if (SA.ResolutionBandwidth == 100)
                    {
                        SA.VideoBandwidth = 10;
                    }
                    else if (SA.ResolutionBandwidth == 30)
                    {
                        SA.VideoBandwidth = 3;
                    }
                    else
                    {
                        SA.VideoBandwidth = 1;
                    }
                }
                else if (SA.Family == SpectrumFamily.V2.ToString())
                {
                    if (SA.ResolutionBandwidth == 1000)
                    {
                        SA.VideoBandwidth = 100;
                    }
                    else if (SA.ResolutionBandwidth == 300)
                    {
                        SA.VideoBandwidth = 30;
                    }
                    else
                    {
                        SA.VideoBandwidth = 10;
                    }
                }
            }
        }

        /// <summary>
        /// Start and stop each arm their frequency for numeric entry. Clicking the one already in
        /// edit disarms it and closes the box. The other button is always unselected, so at most
        /// one of them is active.
        /// </summary>
        private void start_stop_settings_click(object sender, EventArgs e)
        {
            int i = ((Control)sender).Parent.Controls.IndexOf((Control)sender);

            //set the number input settings for start or stop
            setValueInput(true);

            // START_FREQ and STOP_FREQ are positions in the start/stop level-3 panel. Any other
            // position leaves the input box open with PropertyInEdit unchanged.
            if (i == START_FREQ)
            {
                if (_spectrumPanel.PropertyInEdit == SAProperty.Start)
                {
                    _spectrumPanel.PropertyInEdit = SAProperty.None;
                    setValueInput(false);
                }
                else _spectrumPanel.PropertyInEdit = SAProperty.Start;

                ((SA_Button)_level3Menu[FREQ_ID][STARTSTOP_ID].Controls[STOP_FREQ]).setSelected(false);
            }
            else if (i == STOP_FREQ)
            {
                if (_spectrumPanel.PropertyInEdit == SAProperty.Stop)
                {
                    _spectrumPanel.PropertyInEdit = SAProperty.None;
                    setValueInput(false);
                }
                else _spectrumPanel.PropertyInEdit = SAProperty.Stop;

                ((SA_Button)_level3Menu[FREQ_ID][STARTSTOP_ID].Controls[START_FREQ]).setSelected(false);
            }

            // The layout runs after every click, because the input box may have opened or closed.
            manageResize();
        }
    }
}
