using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.IO.Ports;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace SpectrumAnalyzerControl
{
    /// <summary>
    /// This is the main window of the hub
    /// </summary>
	public partial class SAMainWnd : Form
	{
        /// <summary>
        /// The SpectrumAnalyzer object. This is the object we are working on
        /// </summary>
        public GarverenSpectrumAnalyzer SA;

        /// <summary>
        /// The screen where the spectrum is drawn
        /// </summary>
        private SA_Display _spectrumPanel;
        private IContainer components;

        private ControlPanel _controlPanel;
        private SA_Button btn_freq_menu;
        private SA_Button btn_1;
        private SA_Button btn_3;
        private SA_Button btn_2;
        private SA_Button _bEnter;
        private SA_Button btn_ghz;
        private SA_Button btn_mhz;
        private SA_Button btn_back_space;
        private SA_Button btn_dec_point;
        private SA_Button btn_0;
        private SA_Button btn_change_sign;
        private SA_Button btn_9;
        private SA_Button btn_8;
        private SA_Button btn_7;
        private SA_Button btn_6;
        private SA_Button btn_5;
        private SA_Button btn_4;
        private SA_Button btn_settings_menu;
        private SA_Button btn_tools_menu;
        private SA_Button btn_trace_menu;
        private SA_Button btn_marker_menu;
        private Slider slider1;
        private ControlPanel pNumPad;
        private ControlPanel pNumpadSliderControl;
        private ControlPanel pMainMenu;
        private ControlPanel _importedFilesControlPanelLeft;
        private SA_Button _bPreviousFile;
        private SA_Button _bNextFile;
        private Label _lImportedFileCounter;
        private Label _lImportedFileTime;
        private Label _lImportedFileName;
        private SA_Button _bRemoveImport;
        private Button _bDevMenu;

        /// <summary>
        /// How many markers are shown on the screen
        /// </summary>
        private int _markerCount = 10;
        /// <summary>
        /// Panels in each item of level 2(sub) menu
        /// </summary>
        private Panel[] _level2Menu = new Panel[5];
        /// <summary>
        /// Panels in each item of level 3(third) menu
        /// </summary>
        private Panel[][] _level3Menu = new Panel[5][];
        private bool num_resize;
        /// <summary>
        /// Last value of the trace slider
        /// </summary>
        private int last_scroll = 0;
        /// <summary>
        /// Tooltip controller for the GUI elements
        /// </summary>
        private System.Windows.Forms.ToolTip _toolTip;

        ///<summary>
        /// Parameter selected to change the value of if mouse is over the 
        /// slider control panel
        ///</summary>
        public SAParam saParamInEdit;
        /// <summary>
        /// Is a key pressed? used for controling number of sweeps to sent to the Spectrum Analyzer
        /// </summary>
        public bool keyDown = false;
       
        /// <summary>
        /// Thread that handles slider change
        /// </summary>
        private Thread _sliderChangeThread;
        private int _sliderDirection = 0;
        
       /// <summary>
        /// Thread that handles progress dialog
        /// </summary>
        private Thread _progressThread;

        /// <summary>
        /// Thread to handle saving image so that we can use a separate GUI for this for the user
        /// </summary>
        private Thread _imageSaveThread;
        /// <summary>
        /// The progress dialog we use when saving images
        /// </summary>
        private SAProgressBar _imageSaveProgressDialog;
        /// <summary>
        /// The bitmap image we use to save as image image
        /// </summary>
        private Bitmap _bitmapImage;
        /// <summary>
        /// The metafile we create to save image and use it in the report
        /// </summary>
        private MemoryStream _metafileImage;
        /// <summary>
        /// The time stamp we use to save files. We use it in a full session, we dont overwrite files in one session
        /// </summary>
        private DateTime _imageTime = DateTime.Now;
        /// <summary>
        /// An object to hold the data about the Spectrum Master Report
        /// </summary>
        private SMR _report;

        /// <summary>
        /// Font family for text displayed on the screens 
        /// </summary>
        public static FontFamily FontBold;
        /// <summary>
        /// Font family for text displayed on the screens 
        /// </summary>
        public static FontFamily FontCondensed;
        /// <summary>
        /// Font family for text displayed on the screens
        /// </summary>
        public static FontFamily FontSemiBold;
		
		#region Constructors
        /// <summary>
        /// Constructor for the main screen is used for importing. It will be in Offline mode. We use a SA object for it also
        /// </summary>
		public SAMainWnd (GarverenSpectrumAnalyzer sa, string loadFile)
		{
            this.SA = sa;
            this.SA.AutoDetect = SimpleSettings.AppSettings.AutoDetect;
            
            _spectrumPanel = new SA_Display(this.SA, FontBold, FontCondensed, FontSemiBold);
            addSAControl();
            _spectrumPanel.resetMarkers(_markerCount);

			this.InitializeComponent();
            _importedFilesControlPanelLeft.BringToFront();
            setButtonText();
            initButtonState();
            createFrequencyMenu();
            createMarkerMenu();
            createTraceMenu();
            createToolsMenu();
            createSettingsMenu();
            manageResize();
            setTooltipText();
            setDefaultGuiState();

            SA.PropertyChanged += new PropertyChangedEventHandler(SA_PropertyChanged);
            //Opening a file by opening an app with a double click
            if (loadFile != null)
            {
                
                loadScc(loadFile, true);
                SA.geotagImports(new TimeSpan());
            }
		}
        /// <summary>
        /// Constructor of the main window. When it is called we do not have any Spectrum Analyzer object and start to look for any
        /// spec ann attached to the computer
        /// </summary>
        public SAMainWnd(string loadFile)
        {
            // Loads the shared font families only once per process; they are static and the
            // constructors below pass them to SA_Display, so they must exist before the display is
            // created.
            if (FontBold == null || FontCondensed == null || FontSemiBold == null) { loadFonts(); }
            
            //depending on what our connection source is we are building our spec ann object differently
            if (SimpleSettings.AppSettings.ActiveConnection == 0)
            {
                // Setting value 0 selects a local serial connection; initPorts may return null
                // when no port is found.
                SA = new GarverenSpectrumAnalyzer(initPorts(), null, null, null, COMServerType.Olimex, 23);
            }
            else
            {
                // Any other setting builds the analyzer for a remote server. Enum.Parse throws if
                // RemoteServerType does not match a COMServerType name, so a bad setting stops the
                // window from being built.
                SA = new GarverenSpectrumAnalyzer(
                                                null,
                                                SimpleSettings.AppSettings.SCServerAddress,
                                                SimpleSettings.AppSettings.SCServerUsername,
                                                SimpleSettings.AppSettings.SCServerPassword,
                                                (COMServerType)Enum.Parse(typeof(COMServerType), SimpleSettings.AppSettings.RemoteServerType),
                                                SimpleSettings.AppSettings.TelnetPort
                                            );
            }
            SA.AutoDetect = SimpleSettings.AppSettings.AutoDetect;
            // The device is opened when no file is given, or for a monitoring configuration, which
            // runs on live sweeps; starting the app with traces does not open a live connection.
            if (loadFile == null || loadFile.Contains("." + SpectrumMonitor.FILE_EXTENSION)) { SA.open(); }

            // The display is created and added before InitializeComponent, so it is in Controls
            // before the designer panels. The menu panels are added later and sit on top of it.
            _spectrumPanel = new SA_Display(SA, FontBold, FontCondensed, FontSemiBold);
            addSAControl();
            _spectrumPanel.resetMarkers(_markerCount);

            // Every step after this uses controls created here (numpad, menu panels,
            // _importedFilesControlPanelLeft), so nothing below can be moved above it.
            InitializeComponent();
            _importedFilesControlPanelLeft.BringToFront();
            setButtonText();
            initButtonState();
            // The menu builders fill _level2Menu and _level3Menu. setTooltipText and
            // setDefaultGuiState index into those arrays, so these calls must come first.
            createFrequencyMenu();
            createMarkerMenu();
            createTraceMenu();
            createToolsMenu();
            createSettingsMenu();
            manageResize();
            setTooltipText();
            setDefaultGuiState();
            // Subscribed only after the GUI is fully built, so a property change cannot reach
            // controls that do not exist yet.
            SA.PropertyChanged += new PropertyChangedEventHandler(SA_PropertyChanged);
            //Helps understand what is sent when opened
            SA.log("LoadFile = " + loadFile);
            //Opening a file by opening an app with a double click
            if (loadFile != null)
            {
                // A quote character means the argument holds one or more quoted paths. Splitting
                // on quotes and removing empty entries leaves the path pieces and any spacing
                // between them. The File.Exists check below skips pieces that are not files.
                if (loadFile.Contains("\""))
                {
                    //This is a weird issue if you are in the mail and get a *.scc file from your email app it crips in the" 
                    //Splits contains a list of files if there are more than one. This scenario is also used where you select 
                    //combine and open in Visor mode
                    string[] splits = loadFile.Split(new string[] {"\""}, StringSplitOptions.RemoveEmptyEntries);
                    // Only the first existing file is loaded as the main file. Every later file is
                    // passed to loadScc with mainFile false.
                    bool mainFile = true;
                    foreach (String file in splits)
                    {
                        if (File.Exists(file))
                        {
                            // Monitoring settings files are applied to the analyzer instead of
                            // being loaded as traces. They still clear mainFile, so a trace that
                            // follows one is not treated as the main file.
                            if (file.EndsWith(SpectrumMonitor.FILE_EXTENSION))
                            {
                                SpectrumMonitor mon = null;
                                try
                                {
                                    // Trim removes the spaces left around each path by the quote
                                    // split.
                                    mon = SpectrumMonitor.FromFile(SA, file.Trim(), null);
                                    SA.log(mon.saveConfig(null));
                                }
                                catch (Exception mex)
                                {
                                    MessageBox.Show("Failed to import monitoring mode settings! Error = " + mex.Message.ToString(), "Monitoring Configuration Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                }
                                
                                // The settings are applied only when parsing succeeded; after the
                                // error message, mon is still null here.
                                if (mon != null) { mon.applyToSA(_spectrumPanel); }
                            }
                            else
                            {
                                loadScc(file.Trim(), mainFile);
                            }
                            mainFile = false;
                        }
                    }
                }
                else if (loadFile.EndsWith(SpectrumMonitor.FILE_EXTENSION))
                {
                    SpectrumMonitor mon = null;
                    try
                    {
                        mon = SpectrumMonitor.FromFile(SA, loadFile.Trim(), null);
                        SA.log(mon.saveConfig(null));
                    }
                    catch(Exception mex)
                    {
                        MessageBox.Show("Failed to import monitoring mode settings! Error = " + mex.Message.ToString(), "Monitoring Configuration Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }

                   if (mon != null) { mon.applyToSA(_spectrumPanel); }
                }
                else
                {
                    loadScc(loadFile, true);
                }
                // Imported traces are geotagged once, after every file is loaded, using a zero
                // time offset.
                SA.geotagImports(new TimeSpan());
            }
            
        }
        #endregion

        private void setDevMode()
        {
            try
            {
                // The dev menu button is shown only when the dev config file exists in the working
                // directory. It is hidden if the check throws.
                if (System.IO.File.Exists(WORKING_DIR + "\\" + SAMainWnd.DEV_CFG_FILE)) { _bDevMenu.Visible = true; }
            }
            catch { _bDevMenu.Visible = false; }
        }

        /// <summary>
        /// Finds the port name and sets the initial port accordingly
        /// </summary>
        /// <returns>The port name in a string</returns>
        private string initPorts()
        {
            string port = null;
            try 
            { 
                string[] ports = SerialPort.GetPortNames();
                // Uses the saved port when it is still present. Otherwise it falls back to the
                // first port found. It returns null when there are no ports or the lookup throws.
                if (Array.IndexOf(ports, SimpleSettings.AppSettings.Port) > -1)
                {
                    port = SimpleSettings.AppSettings.Port;
                }
                else if (ports.Length > 0)
                { 
                    port = ports[0]; 
                }
            }
            catch { }

            return port;
        }

        /// <summary>
        /// Load fonts for all screens
        /// </summary>
        public static void loadFonts()
        {
            addFont("SpectrumAnalyzerControl.Resources.OpenSans-Bold.ttf");
            addFont("SpectrumAnalyzerControl.Resources.helvetica_condensed.ttf");
            addFont("SpectrumAnalyzerControl.Resources.OpenSans-Semibold.ttf");
            // The family names must match the names stored inside the embedded font files, not the
            // resource names. A mismatch leaves the family null. All three come from one Families
            // list: under Mono each FontFamily(name, collection) rebuilds the collection's list and
            // breaks the families made from it before.
            FontFamily[] families = PrivateFontCollection.Families;
            FontBold = Array.Find(families, f => f.Name == "Open Sans");
            FontCondensed = Array.Find(families, f => f.Name == "Helvetica Neue");
            FontSemiBold = Array.Find(families, f => f.Name == "Open Sans Semibold");
        }

        /// <summary>
        /// Add a font to the private font collection
        /// </summary>
        /// <param name="file"></param>
        public static void addFont(String file)
        {
            try
            {
                Stream fontStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(file);
                Assembly.GetExecutingAssembly().GetManifestResourceNames();
                // AddMemoryFont takes an unmanaged pointer, so the font bytes are copied into
                // CoTaskMem first; the collection uses that memory for as long as it lives, so it
                // is not freed. If GetManifestResourceStream returns null for a wrong resource
                // name, the Length access throws and the catch shows the error instead.
                IntPtr data = Marshal.AllocCoTaskMem((int)fontStream.Length);
                byte[] fontdata = new byte[fontStream.Length];
                fontStream.Read(fontdata, 0, (int)fontStream.Length);
                Marshal.Copy(fontdata, 0, data, (int)fontStream.Length);
                PrivateFontCollection.AddMemoryFont(data, (int)fontStream.Length);
                fontStream.Close();
            }
            catch
            {
                MessageBox.Show("Error accessing resources!");
            }
        }

        /// <summary>
        /// Set button texts after setting fonts for the numpad
        /// </summary>
        private void setButtonText()
        {
            this.btn_0.Text = "0";
            this.btn_1.Text = "1";
            this.btn_2.Text = "2";
            this.btn_3.Text = "3";
            this.btn_4.Text = "4";
            this.btn_5.Text = "5";
            this.btn_6.Text = "6";
            this.btn_7.Text = "7";
            this.btn_8.Text = "8";
            this.btn_9.Text = "9";
            this.btn_change_sign.Text = "+/-";
            this.btn_dec_point.Text = ".";
            
            foreach (Control btn in this.pNumPad.Controls)
            {
                // This sets every numpad control to 26 pt, including the sign button. The next
                // line shrinks the sign button back down, so the two lines must stay in this
                // order.
                btn.Font = new Font(FontSemiBold, 26, GraphicsUnit.Point);
            }
            this.btn_change_sign.Font = new Font(FontSemiBold, 18, GraphicsUnit.Point);

            this.btn_mhz.Text = "MHz";
            this.btn_ghz.Text = "GHz";
            this.btn_ghz.Font = this.btn_mhz.Font = new Font(FontSemiBold, 16, GraphicsUnit.Point);

            _bRemoveImport.IdleColor = Color.DarkRed;
            _bRemoveImport.Font = new Font(FontSemiBold, 26, GraphicsUnit.Point);
        }

        /// <summary>
        /// Set texts on unit buttons for Freq and Level Min/Max/Offset mode
        /// </summary>
        /// <param name="unitTypeFreq"></param>
        private void setUnitButtons(bool unitTypeFreq)
        {
            // The sign button is hidden for frequency entry and shown only when one of the four
            // level properties that can be negative is being edited.
            this.btn_change_sign.Visible = false;
            if (unitTypeFreq)
            {
                btn_mhz.Text = FrequencyUnit.MHz.ToString();
                btn_ghz.Text = FrequencyUnit.GHz.ToString();
                btn_ghz.Visible = true;
                // In level mode the GHz button is hidden and made non-togglable, leaving "dB" as
                // the only unit. Here it is restored for frequency entry.
                btn_ghz.Togglable = true;
                if (SA.Unit == FrequencyUnit.GHz)
                {
                    btn_mhz.setSelected(false);
                    btn_ghz.setSelected(true);
                }
                else
                {
                    btn_mhz.setSelected(true);
                    btn_ghz.setSelected(false);
                }
            }
            else
            {
                this.btn_mhz.Text = "dB";
                this.btn_ghz.Visible = false;
                this.btn_mhz.setSelected(true);
                this.btn_ghz.setSelected(false);
                this.btn_ghz.Togglable = false;

                if (_spectrumPanel.PropertyInEdit == SAProperty.RefLineLevel
                    || _spectrumPanel.PropertyInEdit == SAProperty.MinLevel
                    || _spectrumPanel.PropertyInEdit == SAProperty.MaxLevel
                    || _spectrumPanel.PropertyInEdit == SAProperty.RefOffset)
                {
                    btn_change_sign.Visible = true;
                }
            }
        }

        /// <summary>
        /// Set toggle buttons initial states
        /// </summary>
        private void initButtonState()
        {
            //default frequency unit and state
            if (SA.Unit == FrequencyUnit.MHz)
            {
                btn_mhz.setSelected(true);
            }
            else if (SA.Unit == FrequencyUnit.GHz)
            {
                btn_ghz.setSelected(true);
            }
        }

        /// <summary>
        /// Pass the number button pressed as a digit
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void numberButtonClick(object sender, MouseEventArgs e)
        {
            // The sign key is matched by its text, so this depends on the "+/-" text set in
            // setButtonText.
            if (((Control)sender).Text == "+/-")
            {
                if (_spectrumPanel.PropertyInEdit == SAProperty.RefLineLevel ||
                    _spectrumPanel.PropertyInEdit == SAProperty.MinLevel ||
                    _spectrumPanel.PropertyInEdit == SAProperty.MaxLevel ||
                    _spectrumPanel.PropertyInEdit == SAProperty.RefOffset ||
                    (_spectrumPanel.PropertyInEdit > SAProperty.None && _spectrumPanel.PropertyInEdit < SAProperty.Center))
                {
                    _spectrumPanel.changeValueInEditSign(null);
                }
            }
            else
            {
                _spectrumPanel.addDigit(((Control)sender).Text);
            }
        }

        /// <summary>
        /// Sets the texts for the tooltips
        /// </summary>
        private void setTooltipText()
        {
            // Set up the ToolTip text for the Buttons and Checkbox.
            this._toolTip = new ToolTip();

            // Set up the delays for the ToolTip.
            this._toolTip.AutoPopDelay = 50 * 100;
            // The values are in milliseconds: 5000 ms before the tooltip hides and 500 ms before
            // it shows or reshows.
            this._toolTip.InitialDelay = 5 * 100;
            this._toolTip.ReshowDelay = 5 * 100;

            this._toolTip.SetToolTip(pMainMenu.Controls[SAMainWnd.FREQ_ID], "Frequency Controls");
            this._toolTip.SetToolTip(pMainMenu.Controls[SAMainWnd.MARKER_ID], "Marker Controls");
            this._toolTip.SetToolTip(pMainMenu.Controls[SAMainWnd.TRACE_ID], "Trace Controls");
            this._toolTip.SetToolTip(pMainMenu.Controls[SAMainWnd.TOOLS_ID], "Tools");
            this._toolTip.SetToolTip(pMainMenu.Controls[SAMainWnd.SYSTEM_ID], "System Settings");

            // These lookups use fixed indexes into the panels built by the create*Menu methods.
            // Changing the button order there breaks these lookups or throws.
            this._toolTip.SetToolTip(_level3Menu[SAMainWnd.FREQ_ID][SAMainWnd.SPAN_ID].Controls[SAMainWnd.MIN_SPAN_ID], "Change SPAN value to minimal value");
            this._toolTip.SetToolTip(_level3Menu[SAMainWnd.FREQ_ID][SAMainWnd.SPAN_ID].Controls[SAMainWnd.MAX_SPAN_ID], "Change SPAN value to maximum value");

            this._toolTip.SetToolTip(_level2Menu[SAMainWnd.FREQ_ID].Controls[SAMainWnd.RBW_ID], "Change Resolution Bandwidth value");
            this._toolTip.SetToolTip(_level2Menu[SAMainWnd.FREQ_ID].Controls[SAMainWnd.VBW_ID], "Change Video Bandwidth value");
                    
            this._toolTip.SetToolTip(_level2Menu[SAMainWnd.TRACE_ID].Controls[SAMainWnd.AVG_ID], "Trace Averaging Settings");
            this._toolTip.SetToolTip(_level2Menu[SAMainWnd.TRACE_ID].Controls[SAMainWnd.HOLD_ID], "Trace Hold Settings");  
            this._toolTip.SetToolTip(_level2Menu[SAMainWnd.TRACE_ID].Controls[SAMainWnd.SWEEP_ID], "Sweep Settings"); 

            foreach (Control c in _level3Menu[SAMainWnd.TRACE_ID][SAMainWnd.AVG_ID].Controls)
            {
                    this._toolTip.SetToolTip(c, "Average trace from " + c.Text + " last sweeps");
            }
            this._toolTip.SetToolTip(_level3Menu[SAMainWnd.TRACE_ID][SAMainWnd.HOLD_ID].Controls[0], "MAX Hold Trace + Current Sweep Trace");
            this._toolTip.SetToolTip(_level3Menu[SAMainWnd.TRACE_ID][SAMainWnd.HOLD_ID].Controls[1], "MIN Hold Trace + Current Sweep Trace");
            this._toolTip.SetToolTip(_level3Menu[SAMainWnd.TRACE_ID][SAMainWnd.HOLD_ID].Controls[2], "MIN/MAX Hold Traces + Current Sweep Trace");

            this._toolTip.SetToolTip(_level3Menu[SAMainWnd.TRACE_ID][SAMainWnd.SWEEP_ID].Controls[0], "Continious Sweep"); 
            this._toolTip.SetToolTip(_level3Menu[SAMainWnd.TRACE_ID][SAMainWnd.SWEEP_ID].Controls[1], "Sweeps only once; If activated after continious sweep, current sweep is finished and stopped");
            
            this._toolTip.SetToolTip(_level2Menu[SAMainWnd.TOOLS_ID].Controls[SAMainWnd.PIB_ID], "Power in Band Controls");
            this._toolTip.SetToolTip(_level3Menu[SAMainWnd.TOOLS_ID][SAMainWnd.PIB_ID].Controls[0], "Enable/Disable Power in Band Tool");
            this._toolTip.SetToolTip(_level3Menu[SAMainWnd.TOOLS_ID][SAMainWnd.PIB_ID].Controls[1], "Enable PiB Auto Bandwidth Detection");
            this._toolTip.SetToolTip(_level3Menu[SAMainWnd.TOOLS_ID][SAMainWnd.PIB_ID].Controls[2], "Enable PiB Manual Bandwidth Entry");
            this._toolTip.SetToolTip(_level3Menu[SAMainWnd.TOOLS_ID][SAMainWnd.PIB_ID].Controls[3], "Change PiB Center Frequency");

            this._toolTip.SetToolTip(_level2Menu[SAMainWnd.TOOLS_ID].Controls[SAMainWnd.OVERLAY_ID], "Enable/Disable Overlay");
            this._toolTip.SetToolTip(_level2Menu[SAMainWnd.TOOLS_ID].Controls[SAMainWnd.EXPORT_ID], "Spectrum Data Export Tools");
            this._toolTip.SetToolTip(_level3Menu[SAMainWnd.TOOLS_ID][SAMainWnd.EXPORT_ID].Controls[SAMainWnd.SAVEIMAGE_ID], "Save Current Trace To Image File");
            this._toolTip.SetToolTip(_level3Menu[SAMainWnd.TOOLS_ID][SAMainWnd.EXPORT_ID].Controls[SAMainWnd.SAVESCC_ID], "Save Current Trace To SCC File");
            this._toolTip.SetToolTip(_level3Menu[SAMainWnd.TOOLS_ID][SAMainWnd.EXPORT_ID].Controls[SAMainWnd.ADD_TO_REPORT_ID], "Add current spectrum image to report");
            this._toolTip.SetToolTip(_level3Menu[SAMainWnd.TOOLS_ID][SAMainWnd.EXPORT_ID].Controls[SAMainWnd.SHOW_REPORT_ID], "Print or edit report");
            this._toolTip.SetToolTip(_level3Menu[SAMainWnd.TOOLS_ID][SAMainWnd.EXPORT_ID].Controls[SAMainWnd.NEW_REPORT_ID], "Create new report (Will discard existing report)");

            this._toolTip.SetToolTip(_level3Menu[SAMainWnd.TOOLS_ID][SAMainWnd.IMPORT_MENU_ID].Controls[SAMainWnd.IMPORT_ID], "Open SCC File(s)");
            this._toolTip.SetToolTip(_level3Menu[SAMainWnd.TOOLS_ID][SAMainWnd.IMPORT_MENU_ID].Controls[SAMainWnd.IMPORT_GPX_ID], "Load GPS coordinates from GPX File(s)");

            this._toolTip.SetToolTip(_level3Menu[SAMainWnd.TOOLS_ID][SAMainWnd.REF_LINE_MENU_ID].Controls[SAMainWnd.REF_ENABLE_ID], "Show/Hide spectrum mask line");
            this._toolTip.SetToolTip(_level3Menu[SAMainWnd.TOOLS_ID][SAMainWnd.REF_LINE_MENU_ID].Controls[SAMainWnd.REF_SELECT_ID], "Select and Edit spectrum mask");
            this._toolTip.SetToolTip(_level3Menu[SAMainWnd.TOOLS_ID][SAMainWnd.REF_LINE_MENU_ID].Controls[SAMainWnd.REF_CENTER_ID], "Change active spectrum mask's center frequency");
            this._toolTip.SetToolTip(_level3Menu[SAMainWnd.TOOLS_ID][SAMainWnd.REF_LINE_MENU_ID].Controls[SAMainWnd.REF_LINE_LEVEL_ID], "Change active spectrum mask's level offset");
            this._toolTip.SetToolTip(_level3Menu[SAMainWnd.TOOLS_ID][SAMainWnd.REF_LINE_MENU_ID].Controls[SAMainWnd.REF_LINE_SHOW_STATUS_ID], "Show/Hide spectrum mask's Pass/Fail status");
                    
            this._toolTip.SetToolTip(_level2Menu[SYSTEM_ID].Controls[SAMainWnd.OPTIONS_ID], "Open Options Dialog");
            this._toolTip.SetToolTip(_level2Menu[SYSTEM_ID].Controls[SAMainWnd.UPDATEFW_ID], "Update " +  AppRes.DeviceName + "'s Firmware");
            this._toolTip.SetToolTip(_level2Menu[SYSTEM_ID].Controls[SAMainWnd.PRESET_ID], "Reset To Defaults");
            this._toolTip.SetToolTip(_level2Menu[SYSTEM_ID].Controls[SAMainWnd.LEVEL_SETTINGS_ID], "Edit level Min/Max, Offset, LNA and Attenuation values");
            this._toolTip.SetToolTip(_level2Menu[SYSTEM_ID].Controls[SAMainWnd.REALTIME_ID], "Enable/Disable Realtime Mode");

            this._toolTip.SetToolTip(_level3Menu[SYSTEM_ID][SAMainWnd.LEVEL_SETTINGS_ID].Controls[SAMainWnd.LEVEL_OFFSET_ID], "Change Trace Level Offset");
            this._toolTip.SetToolTip(_level3Menu[SYSTEM_ID][SAMainWnd.LEVEL_SETTINGS_ID].Controls[SAMainWnd.LEVEL_MAX_ID], "Change Max Level Value");
            this._toolTip.SetToolTip(_level3Menu[SYSTEM_ID][SAMainWnd.LEVEL_SETTINGS_ID].Controls[SAMainWnd.LEVEL_MIN_ID], "Change Min Level Value");
            this._toolTip.SetToolTip(_level3Menu[SYSTEM_ID][SAMainWnd.LEVEL_SETTINGS_ID].Controls[SAMainWnd.LNA_ID], "Enable/Disable LNA");
            this._toolTip.SetToolTip(_level3Menu[SYSTEM_ID][SAMainWnd.LEVEL_SETTINGS_ID].Controls[SAMainWnd.ATTENUATION_ID], "Change Attenuation Level Value");

            this._toolTip.SetToolTip(_level3Menu[SAMainWnd.MARKER_ID][1].Controls[3], SAMainWnd.DELTA_MARKER_TOOLTIP);
            this._toolTip.SetToolTip(_level3Menu[SAMainWnd.MARKER_ID][2].Controls[3], SAMainWnd.DELTA_MARKER_TOOLTIP);
            this._toolTip.SetToolTip(_level3Menu[SAMainWnd.MARKER_ID][3].Controls[3], SAMainWnd.DELTA_MARKER_TOOLTIP);
            this._toolTip.SetToolTip(_level3Menu[SAMainWnd.MARKER_ID][4].Controls[3], SAMainWnd.DELTA_MARKER_TOOLTIP);

            this._toolTip.SetToolTip(_bRemoveImport, "Remove selected trace from imported files");

        }

        /// <summary>
        /// Sets the state of real time mode.
        /// Button name is printed as REALTIME when enabled and OFFLINE when disabled
        /// Resolution bandwidth also changes accordingly since SA's firmware does not permit higher RBW values on realtime Mode
        /// </summary>
        /// <param name="realtime">Is realtime mode enabled?</param>
        private void setRealtimeStatus(bool realtime)
        {
            if (realtime)
            {
                // The button shows the mode it will switch to: "OFFLINE" while realtime is on,
                // "REALTIME" while it is off.
                _level2Menu[SYSTEM_ID].Controls[SAMainWnd.REALTIME_ID].Text = "OFFLINE";
                _level2Menu[SYSTEM_ID].Controls[SAMainWnd.REALTIME_ID].Font = new Font(FontSemiBold, 11, GraphicsUnit.Point);
                //overlay tool shoul be enables during real-time mode if there are more than one imported files
                _level2Menu[TOOLS_ID].Controls[OVERLAY_ID].Enabled = true;
            }
            else
            {
                _level2Menu[SYSTEM_ID].Controls[SAMainWnd.REALTIME_ID].Text = "REALTIME";
                _level2Menu[SYSTEM_ID].Controls[SAMainWnd.REALTIME_ID].Font = new Font(FontSemiBold, 10, GraphicsUnit.Point);

                // When realtime is off, overlay stays enabled only if at least two traces are
                // imported. Otherwise there is nothing to overlay.
                if (SA.TotalImportCount < 2)
                {
                    _level2Menu[TOOLS_ID].Controls[OVERLAY_ID].Enabled = false;
                }
            }
        }

        /// <summary>
        /// Sets default state of all buttons
        /// </summary>
        private void setDefaultGuiState()
        {
            //trace state
            foreach (Panel level3 in _level3Menu[TRACE_ID])
            {
                if (level3 != null)
                {
                    foreach (Control c in level3.Controls)
                    { ((SA_Button)c).setSelected(false); }
                }
            }
            //freq state
            foreach (Panel level3 in _level3Menu[FREQ_ID])
            {
                if (level3 != null)
                {
                    foreach (Control c in level3.Controls)
                    { ((SA_Button)c).setSelected(false); }
                }
            }

            //marker state
            foreach (Panel level3 in _level3Menu[MARKER_ID])
            {
                foreach (Control c in level3.Controls)
                { ((SA_Button)c).setSelected(false); }
                ((SA_Button)level3.Controls[level3.Controls.Count - 1]).setSelected(true);
            }

            //tools state
            foreach (Panel level3 in _level3Menu[TOOLS_ID])
            {
                if (level3 != null)
                {
                    foreach (Control c in level3.Controls)
                    { ((SA_Button)c).setSelected(false); }
                }
            }

            // In imported mode the trace controls and preset are disabled, while report and GPX
            // import are enabled.
            pMainMenu.Controls[TRACE_ID].Enabled = !SA.ImportedMode;
            _level3Menu[TOOLS_ID][EXPORT_ID].Controls[ADD_TO_REPORT_ID].Enabled = SA.ImportedMode;
            _level3Menu[TOOLS_ID][EXPORT_ID].Controls[SHOW_REPORT_ID].Enabled = SA.ImportedMode;

            _level2Menu[SYSTEM_ID].Controls[PRESET_ID].Enabled = !SA.ImportedMode;

            _level3Menu[TOOLS_ID][IMPORT_MENU_ID].Controls[IMPORT_GPX_ID].Enabled = SA.ImportedMode;
            _level3Menu[TOOLS_ID][EXPORT_ID].Controls[NEW_REPORT_ID].Enabled = (SA.Family != SpectrumFamily.Sub3.ToString() && SA.Family != SpectrumFamily.V2.ToString());
            //Deactivate weird Signal id marker for v2
            _level2Menu[TRACE_ID].Controls[SIGNAL_ID_ID].Enabled = (SA.Family == SpectrumFamily.V2.ToString() && !SA.ImportedMode && SA.ResolutionBandwidth == 1000) 
                                                                 || (SA.Family == SpectrumFamily.Eband.ToString() && !SA.ImportedMode)
                                                                 || (SA.Family == SpectrumFamily.V1.ToString() && !SA.ImportedMode);
            
            _level2Menu[FREQ_ID].Controls[RBW_ID].Enabled = (!SA.ImportedMode &&  (SA.Family == SpectrumFamily.Sub3.ToString() || SA.Family == SpectrumFamily.V2.ToString() ) );
            ((SA_Button)_level3Menu[FREQ_ID][RBW_ID].Controls[(SA.Family == SpectrumFamily.Sub3.ToString() 
                && Convert.ToInt32(SA.parameters[SAParam.MinFrequency]) >= 300000 
                && Convert.ToInt32(SA.parameters[SAParam.MaxFrequency]) <= 3000000) ? RBW300 : RBW1000]).setSelected(true);
            _level2Menu[FREQ_ID].Controls[VBW_ID].Enabled = (!SA.ImportedMode &&  (SA.Family == SpectrumFamily.Sub3.ToString() || SA.Family == SpectrumFamily.V2.ToString() ) );
            ((SA_Button)_level3Menu[FREQ_ID][VBW_ID].Controls[VBW100]).setSelected(true);
            _level2Menu[TRACE_ID].Controls[DETECT_ID].Enabled = (!SA.ImportedMode &&  (SA.Family != SpectrumFamily.V1.ToString() ) );
            //LNA and Attenuation values are not activated when SA is in Realtime mode for V2 cause there is no need for them
            _level3Menu[SYSTEM_ID][SAMainWnd.LEVEL_SETTINGS_ID].Controls[SAMainWnd.LNA_ID].Enabled = (!SA.ImportedMode && 
                (
                    SA.Family == SpectrumFamily.Sub3.ToString()
                    ||
                    (
                        SA.Family == SpectrumFamily.V2.ToString() && 
                        Convert.ToInt32(SA.parameters[SAParam.MinFrequency]) >= 2000000 && Convert.ToInt32(SA.parameters[SAParam.MaxFrequency]) <= 8000000
                        || Convert.ToInt32(SA.parameters[SAParam.MinFrequency]) >= 5925000 && Convert.ToInt32(SA.parameters[SAParam.MaxFrequency]) <= 20000000
                    ) 
                )
            );
            _level3Menu[SYSTEM_ID][SAMainWnd.LEVEL_SETTINGS_ID].Controls[SAMainWnd.ATTENUATION_ID].Enabled = (!SA.ImportedMode && 
                (
                    SA.Family == SpectrumFamily.Sub3.ToString()
                    ||
                    (
                        SA.Family == SpectrumFamily.V2.ToString() && 
                        Convert.ToInt32(SA.parameters[SAParam.MinFrequency]) >= 2000000 && Convert.ToInt32(SA.parameters[SAParam.MaxFrequency]) <= 8000000
                        || Convert.ToInt32(SA.parameters[SAParam.MinFrequency]) >= 5925000 && Convert.ToInt32(SA.parameters[SAParam.MaxFrequency]) <= 20000000
                    ) 
                )
            );
            _level2Menu[SAMainWnd.SYSTEM_ID].Controls[SAMainWnd.REF_ID].Enabled = (!SA.ImportedMode && (SA.Family == SpectrumFamily.Sub3.ToString() ||
                                                                 (SA.Family == SpectrumFamily.V2.ToString() && 
                                                                  Convert.ToInt32(SA.parameters[SAParam.MinFrequency]) >= 2000000 &&
                                                                  Convert.ToInt32(SA.parameters[SAParam.MaxFrequency]) <= 8000000) ||
                                                                 (Convert.ToInt32(SA.parameters[SAParam.MinFrequency]) >= 5925000 &&
                                                                  Convert.ToInt32(SA.parameters[SAParam.MaxFrequency]) <= 20000000) ));

            _level2Menu[SAMainWnd.SYSTEM_ID].Controls[SAMainWnd.UPDATEFW_ID].Enabled = (!SA.ImportedMode &&  (SA.Family == SpectrumFamily.V1.ToString() ) );

            _toolTip.SetToolTip(pMainMenu.Controls[TRACE_ID], SA.ImportedMode ? "Trace Controls : N/A In Imported Mode" : "Trace Controls");
            _toolTip.SetToolTip(_level2Menu[SYSTEM_ID].Controls[SAMainWnd.PRESET_ID], SA.ImportedMode ? "Reset To Defaults : N/A In Imported Mode" : "Reset To Defaults");

            //REf line initial button statements
            ((SA_Button)_level3Menu[TOOLS_ID][REF_LINE_MENU_ID].Controls[REF_LINE_SHOW_STATUS_ID]).setSelected(_spectrumPanel.ShowMaskStatus);
            if (SA.RefLine != null)
            {
                ((SA_Button)_level3Menu[TOOLS_ID][REF_LINE_MENU_ID].Controls[REF_ENABLE_ID]).setSelected(SA.RefLine.Visible);
                // Level offset can be edited only for a visible mask that is relative. With no
                // mask, all mask controls are disabled.
                _level3Menu[TOOLS_ID][REF_LINE_MENU_ID].Controls[REF_LINE_LEVEL_ID].Enabled = SA.RefLine.Visible ? SA.RefLine.IsRelative : false;
                _level3Menu[TOOLS_ID][REF_LINE_MENU_ID].Controls[REF_CENTER_ID].Enabled = SA.RefLine.Visible;
                _level3Menu[TOOLS_ID][REF_LINE_MENU_ID].Controls[REF_LINE_SHOW_STATUS_ID].Enabled = SA.RefLine.Visible;
            }
            else
            {
                ((SA_Button)_level3Menu[TOOLS_ID][REF_LINE_MENU_ID].Controls[REF_ENABLE_ID]).setSelected(false);
                _level3Menu[TOOLS_ID][REF_LINE_MENU_ID].Controls[REF_LINE_LEVEL_ID].Enabled = false;
                _level3Menu[TOOLS_ID][REF_LINE_MENU_ID].Controls[REF_CENTER_ID].Enabled = false;
                _level3Menu[TOOLS_ID][REF_LINE_MENU_ID].Controls[REF_LINE_SHOW_STATUS_ID].Enabled = false;
            }
        }

        /// <summary>
        /// Adding SA_Display to main screen
        /// </summary>
        private void addSAControl()
        {
            this._spectrumPanel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this._spectrumPanel.Location = new Point(0, 0);
            this._spectrumPanel.Margin = new Padding(0);
            this._spectrumPanel.Name = "sA_Display1";
            this._spectrumPanel.Size = new Size(1000, 780);
            this._spectrumPanel.TabIndex = 0;
            this.Controls.Add(this._spectrumPanel);

            // Controls.Owner is this form, so this hooks the form's own Resize event.
            this.Controls.Owner.Resize += new EventHandler(_MainWnd_Resize);
            _spectrumPanel.PropertyChanged += new PropertyChangedEventHandler(SA_Display_PropertyChanged);
            MouseWheel += new MouseEventHandler(SAMainWnd_MouseWheel);
        }
        

        /// <summary>
        /// Resize MainWindow either due to single, dual window mode or a different resolution of the app
        /// </summary>
        private void _MainWnd_Resize(object sender, EventArgs e)
        {        
            (sender as SAMainWnd).AutoScroll = ((sender as SAMainWnd).Height > 798) ? false : true;
        }
    }
}
