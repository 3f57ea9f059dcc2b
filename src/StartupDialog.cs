/*
 * Finds spectrum analyzer devices on a background thread, either one remote server from the
 * settings or by probing every serial port, and lets the user open the main window in realtime
 * mode or with curve files. SC_FILE_STATUS is one device's local cache: a folder named from its
 * serial number and product code, into which sync copies .scc and .rsc files from the device
 * drive's CURVES folder that don't already match a local file by content. The detection thread
 * fills _devices, _portCache and _fileCache, and it reaches the combo boxes and progress bar only
 * through Invoke. Serial ports stay open in _portCache until a device is chosen, and releasePorts
 * closes whatever is not handed on. Each launch button shows a main window and hides this dialog.
 */
namespace SpectrumAnalyzerControl
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.IO.Ports;
    using System.Text;
    using System.Threading;
    using System.Windows.Forms;

    public class StartupDialog : Form
    {
        /// <summary>
        /// Detection worker. ReDetect won't start a second one while this is alive, and the launch
        /// buttons abort it before they take over the ports.
        /// </summary>
        private Thread _detectThread;
        private IContainer components = null;
        private ControlPanel _buttonPanel;
        private ComboBox _chDevice;
        /// <summary>
        /// Kept in the same order as the _chDevice items, so the combo's SelectedIndex indexes this
        /// list directly in openMainWnd.
        /// </summary>
        private List<GarverenSpectrumAnalyzer> _devices = new List<GarverenSpectrumAnalyzer>();
        /// <summary>
        /// Every serial port opened during probing, kept so releasePorts can close them whether or
        /// not a device answered on it.
        /// </summary>
        private List<SerialPort> _portCache = new List<SerialPort>();
        /// <summary>
        /// Local cache records, shown as the _chLocalDevices items through their ToString. Filled
        /// from disk on load and extended by detection.
        /// </summary>
        private List<SC_FILE_STATUS> _fileCache = new List<SC_FILE_STATUS>();
        private Label _lDevice;
        private ProgressBar _pbMain;
        private Label _lLocalCache;
        private ToolTip _toolTip;
        private ComboBox _chLocalDevices;
        private PictureBox _logo;

        public StartupDialog()
        {
            StartPosition = FormStartPosition.CenterScreen;
            SAMainWnd.loadFonts();
            InitializeComponent();
            // Maximum and Value are both 10, so the bar shows full until detection calls
            // setMaxProgress.
            _pbMain.Maximum = 10;

            // The index sets the x position (index times the button width), and setTooltipText
            // relies on the buttons being added in this order.
            _buttonPanel.Controls.Add(createSimpleButton("ReDetect", 0, false, new EventHandler(detectDevices), "Detect", 11, false));

            _buttonPanel.Controls.Add(createSimpleButton("Start\nRealtime", 1, false, new EventHandler(openMainWnd), "START_MAIN", 11, false));

            _buttonPanel.Controls.Add(createSimpleButton("Import\nLocal\nNew", 2, false, new EventHandler(openMainWndViewer), "START_MAIN_Viewer", 11, false));

            _buttonPanel.Controls.Add(createSimpleButton("Import\nLocal\nAll", 3, false, new EventHandler(openMainWndViewerAll), "START_MAIN_Viewer", 11, false));

            _buttonPanel.Controls.Add(createSimpleButton("Import\nFiles", 4, false, new EventHandler(openMainWndViewerFiles), "START_MAIN_Files", 11, false));

            _buttonPanel.Controls.Add(createSimpleButton("Exit", 5, false, new EventHandler(exitApp), "Exit", 11, false));



            _pbMain.Value = 10;
            setTooltipText();
        }

        private void StartupDialog_Load(object sender, EventArgs e)
        {
            // The disk cache is read before detection starts, so detection can match a connected
            // device to an existing record and only update its drive.
            _fileCache.AddRange(SC_FILE_STATUS.getLocalCache());
            if (_chLocalDevices.Items.Count > 0)
            {
                _chLocalDevices.Enabled = true;
            }

            // Background thread, so it does not keep the process alive after the windows close.
            _detectThread = new Thread(new ThreadStart(detectDevicesProcess));
            _detectThread.IsBackground = true;
            _detectThread.Start();
        }

        private void StartupDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Runs on every close, including Exit, and closes the cached ports and any server
            // connections.
            releasePorts(true);
        }

        private void setTooltipText()
        {
            _toolTip = new ToolTip();
            _toolTip.AutoPopDelay = 5000;
            _toolTip.InitialDelay = 500;
            _toolTip.ReshowDelay = 500;

            // Controls 0 to 5 are the buttons in the order the constructor added them.
            _toolTip.SetToolTip(_buttonPanel.Controls[0], "Re-Scan ports to detect any connected devices");
            _toolTip.SetToolTip(_buttonPanel.Controls[1], "Start " + AppRes.AppName + " in realtime mode with selected device");
            _toolTip.SetToolTip(_buttonPanel.Controls[2], "Start " + AppRes.AppName + " with new files imported from local cache, for selected device");
            _toolTip.SetToolTip(_buttonPanel.Controls[3], "Start " + AppRes.AppName + " with all files imported from local cahce, for selected device");
            _toolTip.SetToolTip(_buttonPanel.Controls[4], "Select files to import and start " + AppRes.AppName);
            _toolTip.SetToolTip(_buttonPanel.Controls[5], "Exit Application");
        }

        private SA_Button createSimpleButton(string text, int index, bool toggleable, EventHandler handler, String tag, float fontSize, bool deselect)
        {
            SA_Button b = new SA_Button();

            b.BackgroundHover = Properties.Resources.btn_empty_hover;
            b.BackgroundIdle = Properties.Resources.btn_empty_idle;
            b.BackgroundPressed = Properties.Resources.btn_empty_down;
            b.BackgroundSelected = Properties.Resources.btn_empty_selected;
            b.DeselectAllowed = deselect;
            b.Font = new Font(SAMainWnd.FontSemiBold, fontSize, GraphicsUnit.Point);
            b.Tag = tag;
            // Simple buttons are laid out in a row, while icon buttons below are stacked in a
            // column by height.
            b.Location = new Point((index) * b.Width, 0);
            b.Togglable = toggleable;
            b.Text = text;

            b.Click += handler;

            return b;
        }

        private SA_Button createIconButton(int index, bool toggleable, EventHandler handler, String tag, Image iconIdle, Image iconSelected, bool deselect)
        {
            SA_Button b = new SA_Button();

            b.BackgroundHover = Properties.Resources.btn_empty_hover;
            b.BackgroundIdle = Properties.Resources.btn_empty_idle;
            b.BackgroundPressed = Properties.Resources.btn_empty_down;
            b.BackgroundSelected = Properties.Resources.btn_empty_selected;
            b.IdleIcon = iconIdle;
            b.SelectedIcon = iconSelected;
            b.DeselectAllowed = deselect;
            b.Tag = tag;
            b.Location = new Point(0, (index) * b.Height);
            b.Togglable = toggleable;


            b.Click += handler;

            return b;
        }

        /// <summary>
        /// Called from the detection thread. Invoke runs the change on the UI thread. Any
        /// exception, for example once the form has no handle, is ignored. The value is reset to 0
        /// so the bar fills again from empty.
        /// </summary>
        private void setMaxProgress(int val)
        {
            if (_pbMain != null)
            {
                try
                {
                    this.Invoke(new MethodInvoker(delegate
                    {
                        _pbMain.Maximum = val;
                        _pbMain.Value = 0;
                    }));
                }
                catch { }
            }
        }

        /// <summary>
        /// Each call adds 10, so each maximum passed to setMaxProgress is the planned number of
        /// calls times 10.
        /// </summary>
        private void addProgress()
        {
            if (_pbMain != null)
            {
                try
                {
                    this.Invoke(new MethodInvoker(delegate
                    {
                        _pbMain.Value += 10;
                    }));
                }
                catch { }
            }
        }

        private void detectDevices(Object sender, EventArgs e)
        {
            // Ignores the click while a detection run is still going.
            if (_detectThread != null && _detectThread.IsAlive)
            {
                return;
            }
            // Both lists are emptied and disabled until the new run re-enables them at its end.
            _chDevice.Items.Clear();
            _chLocalDevices.Items.Clear();
            _chDevice.Enabled = _chLocalDevices.Enabled = false;
            // Runs before _devices is replaced, so server connections of the old devices are
            // closed while they can still be reached.
            releasePorts(true);
            _devices = new List<GarverenSpectrumAnalyzer>();

            _detectThread = new Thread(new ThreadStart(detectDevicesProcess));
            _detectThread.IsBackground = true;
            _detectThread.Start();
        }

        private void releasePorts(bool closeServerConnection)
        {
            // Close and Dispose each have their own catch, so a port that fails to close is still
            // disposed and the loop goes on.
            foreach (SerialPort port in _portCache)
            {
                try
                {
                    port.Close();
                }
                catch { }
                try
                {
                    port.Dispose();
                }
                catch { }
            }
            _portCache = new List<SerialPort>();

            // With false, server-based devices keep their connection. openMainWnd uses this to
            // hand the chosen device over with its link intact.
            if (closeServerConnection)
            {
                foreach (GarverenSpectrumAnalyzer d in _devices)
                {
                    if (d.UseServer)
                    {
                        if (d.server != null)
                        {
                            d.close();
                        }
                    }
                }
            }
        }

        public static String getDisplayString(String s)
        {
            // Lets a missing product code, serial number or drive appear as ??? in the display
            // strings.
            if (s == null)
            {
                return "???";
            }
            else
            {
                return s;
            }
        }

        private void detectDevicesProcess()
        {
            // Each run starts from closed ports and server connections, including runs started by
            // a second ReDetect click.
            releasePorts(true);

            if (SimpleSettings.AppSettings.ActiveConnection == (int)ConnectionMethod.ActiveConnectionEnum.CM_REMOTE_SERVER)
            {
                // Two progress steps: one before contacting the server and one after, whatever the
                // outcome.
                setMaxProgress(2 * 10);
                addProgress();
                // RemoteServerType must name a COMServerType member; Enum.Parse throws otherwise,
                // and no device is found.
                GarverenSpectrumAnalyzer sa = null;
                try
                {
                    // The settings supply the address, credentials, telnet port and server type.
                    // An exception from Enum.Parse, the constructor or openDetect leaves sa null
                    // or undetected, and then nothing is listed.
                    sa = new GarverenSpectrumAnalyzer(null, SimpleSettings.AppSettings.SCServerAddress, SimpleSettings.AppSettings.SCServerUsername, SimpleSettings.AppSettings.SCServerPassword, (COMServerType)Enum.Parse(typeof(COMServerType), SimpleSettings.AppSettings.RemoteServerType), SimpleSettings.AppSettings.TelnetPort);
                    sa.openDetect();
                }
                catch { }

                if (sa != null && sa.IsDetected)
                {
                    _devices.Add(sa);
                    // Example: prefix, " Server @ ", the address, " : ", product code and serial
                    // number. The serial number is the last word, which
                    // _chDevice_SelectedIndexChanged relies on.
                    String displayString = AppRes.DevicePrefix + " Server @ " + SimpleSettings.AppSettings.SCServerAddress + " : " + getDisplayString(sa.ProductCode) + " " + getDisplayString(sa.SerialNumber);

                    try
                    {
                        this.Invoke(new MethodInvoker(delegate
                        {
                            _chDevice.Items.Add(displayString);
                        }));
                    }
                    catch { }
                }

                addProgress();
            }
            else
            {

                String[] portNames = SerialPort.GetPortNames();
                GarverenSpectrumAnalyzer.log("COM Ports found : " + String.Join(",", portNames), false);

                // Each port takes exactly three addProgress calls: one on entry, one in whichever
                // branch follows, and one at the end of the loop. With 4 ports the maximum is 120
                // and twelve calls fill it.
                setMaxProgress(portNames.Length * 3 * 10);

                foreach (String port in portNames)
                {
                    addProgress();
                    GarverenSpectrumAnalyzer sa = new GarverenSpectrumAnalyzer(port, null, null, null, COMServerType.Olimex, 23);
                    // The port is cached before openDetect, so even a port whose probe throws is
                    // closed by the next releasePorts.
                    _portCache.Add(sa.Port);
                    try
                    {
                        sa.openDetect();
                    }
                    catch { }
                    if (sa.IsDetected)
                    {
                        _devices.Add(sa);
                        // Example: prefix, " @ COM3 (E:) : ", product code and serial number. The
                        // drive appears as ??? when the device reports none.
                        String displayString = AppRes.DevicePrefix + " @ " + port + " (" + getDisplayString(sa.Drive) + ") : " + getDisplayString(sa.ProductCode) + " " + getDisplayString(sa.SerialNumber);
                        // Only a device with both a product code and a serial number can be
                        // matched to a cache folder, because those two values name it.
                        if (sa.ProductCode != null && sa.SerialNumber != null)
                        {
                            addProgress();
                            Thread.Sleep(2000);
                            SC_FILE_STATUS record = null;
                            foreach (SC_FILE_STATUS cached in _fileCache)
                            {
                                // Records read from disk have no drive, so the matching record
                                // gets the drive now, which lets its CurvesDir resolve.
                                if (cached.Product == sa.ProductCode && cached.Sernum == sa.SerialNumber)
                                {
                                    record = cached;
                                    record.Drive = sa.Drive;
                                    break;
                                }
                            }
                            if (record == null)
                            {
                                // With no known drive no new record is made, so nothing is synced
                                // for this device, but it is still listed below.
                                if (sa.ProductCode != null && sa.SerialNumber != null && sa.Drive != null)
                                {
                                    record = new SC_FILE_STATUS(sa.ProductCode, sa.SerialNumber, sa.Drive);
                                    _fileCache.Add(record);
                                }
                            }

                            if (record != null)
                            {
                                try
                                {
                                    // A sync failure is only logged. The device stays listed and
                                    // usable for realtime mode.
                                    record.sync();
                                }
                                catch (Exception ex)
                                {
                                    GarverenSpectrumAnalyzer.log("Failed to sync spectrum files. Error : " + ex.Message, false);
                                }
                            }
                        }
                        else
                        {
                            addProgress();
                        }

                        try
                        {
                            // The device appears in the combo only after its sync has finished, so
                            // the list grows one device at a time.
                            this.Invoke(new MethodInvoker(delegate
                            {
                                _chDevice.Items.Add(displayString);
                            }));
                        }
                        catch { }
                    }
                    else
                    {
                        addProgress();
                    }

                    addProgress();
                }
            }
            try
            {
                // The local list is rebuilt from _fileCache, so records created or synced by this
                // run show their new file counts.
                this.Invoke(new MethodInvoker(delegate
                {
                    _chLocalDevices.Items.Clear();
                    _chLocalDevices.Items.AddRange(_fileCache.ToArray());
                    _chLocalDevices.Enabled = _fileCache.Count > 0;
                    if (_fileCache.Count > 0)
                    {
                        // Selecting the first record here is overridden when the device selection
                        // below raises SelectedIndexChanged and picks a matching record.
                        _chLocalDevices.SelectedIndex = 0;
                    }
                }));


                this.Invoke(new MethodInvoker(delegate
                {
                    _chDevice.Enabled = _devices.Count > 0;
                    // Setting index 0 raises _chDevice_SelectedIndexChanged, which selects the
                    // local record with the same serial number.
                    _chDevice.SelectedIndex = _devices.Count > 0 ? 0 : -1;
                }));
            }
            catch { }
        }

        private void openMainWnd(Object sender, EventArgs e)
        {

            // With no device selected, the main window opens without a device, after detection is
            // stopped and every port and server connection is released.
            if (_chDevice.SelectedIndex == -1)
            {
                if (_detectThread != null && _detectThread.IsAlive)
                {
                    _detectThread.Abort();
                    releasePorts(true);
                }

                SAMainWnd mw = new SAMainWnd(null);
                mw.Show();
            }
            else
            {
                // The chosen device's port is taken out of the cache first, so releasePorts(false)
                // closes only the other ports and leaves the server link open.
                _portCache.Remove(_devices[_chDevice.SelectedIndex].Port);
                releasePorts(false);
                SAMainWnd mw = new SAMainWnd(_devices[_chDevice.SelectedIndex], null);
                if (!_devices[_chDevice.SelectedIndex].UseServer)
                {
                    // Serial devices need their port opened before the realtime thread starts.
                    // Server devices talk over their own connection instead.
                    _devices[_chDevice.SelectedIndex].Port.Open();
                }
                _devices[_chDevice.SelectedIndex].startSCRealtimeThread();
                _devices[_chDevice.SelectedIndex].reset(true, true);
                mw.Show();

            }
            // The dialog is hidden, not closed, so StartupDialog_FormClosing and its
            // releasePorts(true) do not run on the device just handed over.
            Visible = false;
        }

        private void openMainWndViewer(Object sender, EventArgs e)
        {

            Form mw = null;
            // With no local record selected, mw stays null and the click does nothing.
            if (_chLocalDevices.SelectedIndex != -1)
            {
                SC_FILE_STATUS sr = (SC_FILE_STATUS)_chLocalDevices.SelectedItem;
                // NewFiles holds only files copied during this session's sync, so a record read
                // from disk but not synced has none.
                if (sr.NewFiles.Count > 0)
                {
                    try
                    {
                        _detectThread.Abort();
                    }
                    catch { }
                    releasePorts(true);
                    // getFileString passes the files as one string of quoted paths.
                    mw = new SAMainWnd(sr.getFileString(sr.NewFiles.ToArray()));
                }
                else
                {
                    MessageBox.Show("No new files were imported from selected device during this session. To view existing curve files please use \"Import All\".", "New Curve Files Not Found", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
            }
            if (mw == null) return;
            mw.Show();
            Visible = false;
        }

        private void openMainWndViewerAll(Object sender, EventArgs e)
        {

            Form mw = null;
            if (_chLocalDevices.SelectedIndex != -1)
            {
                SC_FILE_STATUS sr = (SC_FILE_STATUS)_chLocalDevices.SelectedItem;
                // AllFiles counts the files found on disk plus any copied this session.
                if (sr.AllFiles.Count > 0)
                {
                    try
                    {
                        _detectThread.Abort();
                    }
                    catch { }
                    releasePorts(true);
                    mw = new SAMainWnd(sr.getFileString(sr.AllFiles.ToArray()));
                }
                else
                {
                    MessageBox.Show("No local files found for selected device.", "Curve Files Not Found", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
            }
            if (mw == null) return;

            mw.Show();
            Visible = false;
        }

        private void openMainWndViewerFiles(Object sender, EventArgs e)
        {
            SC_FILE_STATUS sr = (SC_FILE_STATUS)_chLocalDevices.SelectedItem;
            try
            {
                // Detection is stopped and every port released before the file dialog opens, so a
                // cancel still leaves detection stopped.
                _detectThread.Abort();
            }
            catch { }
            releasePorts(true);
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.InitialDirectory = SimpleSettings.AppSettings.LastImportDir;
            ofd.Multiselect = true;
            ofd.Filter = AppRes.DeviceName + " Curve(*.scc)|*.scc|" + AppRes.DeviceName + " Curve Recording(*.rsc)|*.rsc";
            String files = "";
            if (ofd.ShowDialog() == DialogResult.OK)
            {
                if (ofd.FileNames.Length > 0)
                {
                    foreach (String s in ofd.FileNames)
                    {
                        // Each path is wrapped in quotes and the paths are joined with no
                        // separator, the same form getFileString builds.
                        files = files + "\"" + s + "\"";
                    }
                }
                else
                {

                    return;
                }
            }
            else
            {
                return;
            }
            SAMainWnd mw = new SAMainWnd(files);
            mw.Show();
            Visible = false;
        }

        private void exitApp(Object sender, EventArgs e)
        {
            // Closing raises FormClosing, which releases every port and server connection.
            Close();
        }

        private void _chDevice_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Takes the last space-separated word of the display string, which is the serial
            // number or ???. Example: "X @ COM3 (E:) : P1 12345" gives "12345".
            String serialNumber = _chDevice.SelectedItem.ToString().Split(new char[] { ' ' })[_chDevice.SelectedItem.ToString().Split(new char[] { ' ' }).Length - 1];

            foreach (Object o in _chLocalDevices.Items)
            {
                // Matches by substring against each record's ToString, which contains the serial
                // number. If no record matches, the local selection is left unchanged.
                if (o.ToString().Contains(serialNumber))
                {
                    _chLocalDevices.SelectedItem = o;
                    break;
                }
            }
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(StartupDialog));
            this._chDevice = new ComboBox();
            this._lDevice = new Label();
            this._pbMain = new ProgressBar();
            this._lLocalCache = new Label();
            this._chLocalDevices = new ComboBox();
            this._buttonPanel = new ControlPanel();
            this._logo = new PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this._logo)).BeginInit();
            this.SuspendLayout();
            // 
            // _chDevice
            // 
            this._chDevice.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
            this._chDevice.DropDownStyle = ComboBoxStyle.DropDownList;
            this._chDevice.Enabled = false;
            this._chDevice.FormattingEnabled = true;
            this._chDevice.Location = new Point(12, 45);
            this._chDevice.Name = "_chDevice";
            this._chDevice.Size = new Size(575, 28);
            this._chDevice.TabIndex = 1;
            this._chDevice.SelectedIndexChanged += new EventHandler(this._chDevice_SelectedIndexChanged);
            // 
            // _lDevice
            // 
            this._lDevice.AutoSize = true;
            this._lDevice.ForeColor = Color.White;
            this._lDevice.Location = new Point(200, 15);
            this._lDevice.Name = "_lDevice";
            this._lDevice.Size = new Size(226, 20);
            this._lDevice.TabIndex = 2;
            this._lDevice.Text = AppRes.DeviceName + " Device ";
            // 
            // _pbMain
            // 
            this._pbMain.Location = new Point(13, 151);
            this._pbMain.Name = "_pbMain";
            this._pbMain.Size = new Size(574, 23);
            this._pbMain.TabIndex = 3;
            // 
            // _lLocalCache
            // 
            this._lLocalCache.AutoSize = true;
            this._lLocalCache.ForeColor = Color.White;
            this._lLocalCache.Location = new Point(218, 83);
            this._lLocalCache.Name = "_lLocalCache";
            this._lLocalCache.Size = new Size(190, 20);
            this._lLocalCache.TabIndex = 5;
            this._lLocalCache.Text = "Local Spectrum Cache";
            // 
            // _chLocalDevices
            // 
            this._chLocalDevices.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
            this._chLocalDevices.DropDownStyle = ComboBoxStyle.DropDownList;
            this._chLocalDevices.Enabled = false;
            this._chLocalDevices.FormattingEnabled = true;
            this._chLocalDevices.Location = new Point(12, 113);
            this._chLocalDevices.Name = "_chLocalDevices";
            this._chLocalDevices.Size = new Size(575, 28);
            this._chLocalDevices.TabIndex = 4;
            // 
            // _buttonPanel
            // 
            this._buttonPanel.Location = new Point(72, 194);
            this._buttonPanel.Margin = new Padding(5);
            this._buttonPanel.Name = "_buttonPanel";
            this._buttonPanel.Size = new Size(455, 79);
            this._buttonPanel.TabIndex = 0;
            // 
            // _logo
            // 
            this._logo.Image = ((Image)(AppRes.CompanyLogo));
            this._logo.InitialImage = ((Image)(AppRes.CompanyLogo));
            this._logo.Location = new Point(546, 240);
            this._logo.Name = "_logo";
            this._logo.Size = new Size(52, 51);
            this._logo.TabIndex = 6;
            this._logo.TabStop = false;
            // 
            // StartupDialog
            // 
            this.AutoScaleMode = AutoScaleMode.None;
            this.BackColor = Color.FromArgb(((int)(((byte)(30)))), ((int)(((byte)(30)))), ((int)(((byte)(30)))));
            this.ClientSize = new Size(599, 293);
            this.Controls.Add(this._logo);
            this.Controls.Add(this._lLocalCache);
            this.Controls.Add(this._chLocalDevices);
            this.Controls.Add(this._pbMain);
            this.Controls.Add(this._lDevice);
            this.Controls.Add(this._chDevice);
            this.Controls.Add(this._buttonPanel);
            this.DoubleBuffered = true;
            this.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(186)));
            this.FormBorderStyle = FormBorderStyle.Fixed3D;
            this.Icon = AppRes.AppIcon;
            this.KeyPreview = true;
            this.Margin = new Padding(5);
            this.MaximizeBox = false;
            this.Name = "StartupDialog";
            this.Text = AppRes.AppName;
            this.FormClosing += new FormClosingEventHandler(this.StartupDialog_FormClosing);
            this.Load += new EventHandler(this.StartupDialog_Load);
            ((System.ComponentModel.ISupportInitialize)(this._logo)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
    /// <summary>
    /// Local cache record for one device, keyed by product code and serial number. The drive, when
    /// known, points at the device's files. Its file lists are filled only by getLocalFiles and
    /// sync.
    /// </summary>
    public class SC_FILE_STATUS
    {

        private String _product;
        private String _sernum;
        private String _drive;
        /// <summary>
        /// Default base directory, the user's Personal folder plus the app name. The constructor
        /// replaces it with a non-empty WorkingDirectory setting.
        /// </summary>
        private String _workingDir = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\" + AppRes.AppName;

        private List<FileInfo> _existingFiles = new List<FileInfo>();
        private List<FileInfo> _newFiles = new List<FileInfo>();
        public SC_FILE_STATUS(String product, String sernum, String drive)
        {
            if (SimpleSettings.AppSettings.WorkingDirectory.Length > 0)
            {
                _workingDir = SimpleSettings.AppSettings.WorkingDirectory;
            }
            _product = product;
            _sernum = sernum;
            _drive = drive;
        }

        public override string ToString()
        {
            // Example: "P1 12345 3 Files (1 New)". The new-file suffix appears only after sync has
            // copied something.
            return StartupDialog.getDisplayString(_product + " " + _sernum + " " + AllFiles.Count + " File" + (AllFiles.Count == 1 ? "" : "s") + (_newFiles.Count > 0 ? " (" + _newFiles.Count + " New)" : ""));
        }

        public static List<SC_FILE_STATUS> getLocalCache()
        {
            List<SC_FILE_STATUS> records = new List<SC_FILE_STATUS>();

            DirectoryInfo[] directories = null;
            // The same base directory rule as the constructor: the settings value, or the Personal
            // folder when the setting is blank.
            if (SimpleSettings.AppSettings.WorkingDirectory.Trim().Length == 0)
            {
                DirectoryInfo baseCache = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\" + AppRes.AppName);

                if (!baseCache.Exists)
                {
                    return records;
                }
                directories = baseCache.GetDirectories();
            }
            else
            {
                DirectoryInfo baseCache = new DirectoryInfo(SimpleSettings.AppSettings.WorkingDirectory);
                if (!baseCache.Exists)
                {
                    return records;
                }
                directories = baseCache.GetDirectories();
            }
            foreach (DirectoryInfo di in directories)
            {
                if (di.Name.StartsWith(AppRes.DevicePrefix))
                {
                    // Folders with no files at all are skipped before their names are parsed.
                    if (di.GetFiles().Length > 0)
                    {
                        // Folder names follow WorkingDir's pattern prefix_serial_product, so
                        // parts[1] is the serial and parts[2] the product. A name with fewer than
                        // three parts is ignored.
                        String[] parts = di.Name.Split(new char[] { '_' });
                        if (parts.Length > 2)
                        {
                            // No drive is known from disk, so CurvesDir stays null until detection
                            // sets Drive.
                            SC_FILE_STATUS record = new SC_FILE_STATUS(parts[2], parts[1], null);
                            record.getLocalFiles();
                            // Only folders that hold .scc or .rsc files become records.
                            if (record.LocalFiles.Count > 0)
                            {
                                records.Add(record);
                            }
                        }
                    }
                }
            }

            return records;
        }

        public String getFileString(FileInfo[] files)
        {
            StringBuilder sb = new StringBuilder();
            foreach (FileInfo fi in files)
            {
                // Example: two files give "C:\a.scc""C:\b.rsc", the form the main window is given.
                sb.Append("\"" + fi.FullName + "\"");
            }
            return sb.ToString();
        }

        /// <summary>
        /// Refills the existing-file list with the .scc files, then the .rsc files, of the device
        /// folder. Reading WorkingDir can create that folder or prompt the user. Errors are
        /// swallowed, which can leave the list partly filled.
        /// </summary>
        public void getLocalFiles()
        {
            _existingFiles.Clear();
            if (WorkingDir != null)
            {
                try
                {
                    DirectoryInfo localDir = new DirectoryInfo(WorkingDir);

                    _existingFiles.AddRange(localDir.GetFiles("*.scc"));
                    _existingFiles.AddRange(localDir.GetFiles("*.rsc"));
                }
                catch
                {

                }
            }


        }

        /// <summary>
        /// Reads both files fully into memory and returns true only when lengths and every byte
        /// match.
        /// </summary>
        private static bool FileEquals(string path1, string path2)
        {
            byte[] file1 = File.ReadAllBytes(path1);
            byte[] file2 = File.ReadAllBytes(path2);
            if (file1.Length == file2.Length)
            {
                for (int i = 0; i < file1.Length; i++)
                {
                    if (file1[i] != file2[i])
                    {
                        return false;
                    }
                }
                return true;
            }
            return false;
        }

        public void sync()
        {

            // Existing files are captured before any copy, so files copied below go only to
            // _newFiles and AllFiles does not count them twice.
            getLocalFiles();
            _newFiles.Clear();
            // Needs the device's CURVES folder and a usable local folder. Otherwise nothing is
            // copied and NewFiles stays empty.
            if (CurvesDir != null && WorkingDir != null)
            {
                DirectoryInfo localDir = new DirectoryInfo(WorkingDir);
                List<FileInfo> localFiles = new List<FileInfo>(localDir.GetFiles("*.scc"));
                localFiles.AddRange(localDir.GetFiles("*.rsc"));

                DirectoryInfo deviceDir = new DirectoryInfo(CurvesDir);
                List<FileInfo> deviceFiles = new List<FileInfo>(deviceDir.GetFiles("*.scc"));
                deviceFiles.AddRange(deviceDir.GetFiles("*.rsc"));

                foreach (FileInfo deviceFile in deviceFiles)
                {
                    bool newFile = true;
                    // A device file counts as new only when no existing local file has identical
                    // content, whatever its name.
                    foreach (FileInfo localFile in _existingFiles)
                    {
                        if (FileEquals(localFile.FullName, deviceFile.FullName))
                        {
                            newFile = false;
                            break;
                        }
                    }

                    if (newFile)
                    {
                        String targetName = deviceFile.Name;
                        // Name clashes get a numbered prefix. With A.scc and (1)A.scc already
                        // present, the copy is named (2)A.scc.
                        if (File.Exists(WorkingDir + "\\" + deviceFile.Name))
                        {
                            int i = 1;
                            while (File.Exists(WorkingDir + "\\" + "(" + i + ")" + deviceFile.Name))
                            {
                                i++;
                            }
                            targetName = "(" + i + ")" + deviceFile.Name;
                        }
                        copyFile(deviceFile, targetName);
                    }
                }
            }
        }

        private void copyFile(FileInfo from, String to)
        {
            bool success = false;
            // Retries after each failed copy until it succeeds or the user presses Cancel. A
            // cancelled file is not added to NewFiles.
            while (!success)
            {
                try
                {
                    // File.Copy here does not overwrite, so the unique name chosen by sync
                    // matters.
                    File.Copy(from.FullName, WorkingDir + "\\" + to);
                    _newFiles.Add(new FileInfo(WorkingDir + "\\" + to));
                }
                catch (Exception e)
                {
                    DialogResult dr = MessageBox.Show("Unable to copy file " + from.Name + " to " + WorkingDir + "\\" + to + ". Error : " + e.Message.ToString() + ".", "File Access Error", MessageBoxButtons.RetryCancel, MessageBoxIcon.Error);
                    if (dr == DialogResult.Cancel)
                    {
                        break;
                    }
                    continue;
                }
                success = true;
            }
        }

        public String CurvesDir
        {
            get
            {
                // Null when the drive is unknown or has no CURVES folder. sync treats that as
                // "nothing to import".
                if (_drive != null)
                {
                    if (Directory.Exists(_drive + "\\CURVES"))
                    {
                        return _drive + "\\CURVES";
                    }
                    else return null;
                }
                return null;
            }
        }

        public String WorkingDir
        {
            get
            {
                if (_product != null && _sernum != null)
                {
                    // Loops until the device folder exists or the user gives up, and returns null
                    // when the product or serial number is missing.
                    while (true)
                    {
                        if (Directory.Exists(_workingDir + "\\" + AppRes.DevicePrefix + "_" + _sernum + "_" + _product))
                        {
                            return _workingDir + "\\" + AppRes.DevicePrefix + "_" + _sernum + "_" + _product;
                        }
                        else
                        {
                            try
                            {
                                // Checked before creation so the notice appears only when the base
                                // directory itself was new.
                                bool existed = new DirectoryInfo(_workingDir).Exists;
                                Directory.CreateDirectory(_workingDir + "\\" + AppRes.DevicePrefix + "_" + _sernum + "_" + _product);
                                if (!existed)
                                {
                                    MessageBox.Show(AppRes.AppName + "'s directory was created in MyDocuments.", "Working Directory Created", MessageBoxButtons.OK, MessageBoxIcon.Information);
                                }
                            }
                            catch (Exception ex)
                            {
                                // Yes lets the user pick another base directory. No makes
                                // WorkingDir null, which makes sync and getLocalFiles skip their
                                // file work.
                                DialogResult dr = MessageBox.Show("Unable to create local spectrum file directory : " + _workingDir + "\\" + AppRes.DevicePrefix + "_" + _sernum + "_" + _product + ". Error : " + ex.Message.ToString() + ".Do you want to select alternate working directory ?", "Directory Access Error", MessageBoxButtons.YesNo, MessageBoxIcon.Error);
                                if (dr == DialogResult.No)
                                {
                                    return null;
                                }
                                FolderBrowserDialog fbd = new FolderBrowserDialog();
                                fbd.Description = "Please select new working directory";
                                fbd.ShowDialog();
                                if (fbd.SelectedPath == "" || fbd.SelectedPath == null)
                                {
                                    return null;
                                }
                                // The chosen directory is saved to the settings, so later records
                                // and getLocalCache use it, and the loop then retries there.
                                _workingDir = fbd.SelectedPath;
                                SimpleSettings.AppSettings.WorkingDirectory = _workingDir;
                                SimpleSettings.AppSettings.Save();
                            }
                        }
                    }
                }
                else
                {
                    return null;
                }
            }
        }

        public String Product
        {
            get
            {
                return _product;
            }
        }

        public String Sernum
        {
            get
            {
                return _sernum;
            }
        }

        public String Drive
        {
            get
            {
                return _drive;
            }
            set
            {
                // Set by detection when a connected device matches a record read from disk, so the
                // record can then find the device's CURVES folder.
                _drive = value;
            }
        }

        public List<FileInfo> LocalFiles
        {
            get
            {
                // Returns the record's own list, so a later getLocalFiles or sync changes what
                // callers hold.
                return _existingFiles;
            }
        }

        public List<FileInfo> NewFiles
        {
            get
            {
                return _newFiles;
            }
        }

        public List<FileInfo> AllFiles
        {
            get
            {
                // A new list on each call, existing files first, then new ones. Changing it does
                // not affect the record.
                List<FileInfo> files = new List<FileInfo>();
                files.AddRange(_existingFiles);
                files.AddRange(_newFiles);
                return files;
            }
        }


    }

}
