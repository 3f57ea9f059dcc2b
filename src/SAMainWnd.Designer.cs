namespace SpectrumAnalyzerControl
{
    partial class SAMainWnd
    {
        #region Windows Form Designer generated code

        /// <summary>
        /// Creates the numpad, the main menu, the panels the menu builders fill and the imported
        /// files panel. The spectrum display is added before this runs (addSAControl) and the
        /// menu panels and the tooltip are created after it (create*Menu, setTooltipText).
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this._controlPanel = new SpectrumAnalyzerControl.SAMainWnd.MenuColumnsPanel();
            this.pMainMenu = new SpectrumAnalyzerControl.ControlPanel();
            this.pNumpadSliderControl = new SpectrumAnalyzerControl.ControlPanel();
            this.pNumPad = new SpectrumAnalyzerControl.ControlPanel();
            this._importedFilesControlPanelLeft = new SpectrumAnalyzerControl.ControlPanel();
            this.btn_freq_menu = new SpectrumAnalyzerControl.SA_Button();
            this.btn_marker_menu = new SpectrumAnalyzerControl.SA_Button();
            this.btn_trace_menu = new SpectrumAnalyzerControl.SA_Button();
            this.btn_tools_menu = new SpectrumAnalyzerControl.SA_Button();
            this.btn_settings_menu = new SpectrumAnalyzerControl.SA_Button();
            this.btn_7 = new SpectrumAnalyzerControl.SA_Button();
            this.btn_8 = new SpectrumAnalyzerControl.SA_Button();
            this.btn_9 = new SpectrumAnalyzerControl.SA_Button();
            this.btn_4 = new SpectrumAnalyzerControl.SA_Button();
            this.btn_5 = new SpectrumAnalyzerControl.SA_Button();
            this.btn_6 = new SpectrumAnalyzerControl.SA_Button();
            this.btn_1 = new SpectrumAnalyzerControl.SA_Button();
            this.btn_2 = new SpectrumAnalyzerControl.SA_Button();
            this.btn_3 = new SpectrumAnalyzerControl.SA_Button();
            this.btn_0 = new SpectrumAnalyzerControl.SA_Button();
            this.btn_dec_point = new SpectrumAnalyzerControl.SA_Button();
            this.btn_change_sign = new SpectrumAnalyzerControl.SA_Button();
            this.btn_mhz = new SpectrumAnalyzerControl.SA_Button();
            this.btn_ghz = new SpectrumAnalyzerControl.SA_Button();
            this.btn_back_space = new SpectrumAnalyzerControl.SA_Button();
            this._bEnter = new SpectrumAnalyzerControl.SA_Button();
            this.slider1 = new SpectrumAnalyzerControl.Slider();
            this._bDevMenu = new System.Windows.Forms.Button();
            this._bPreviousFile = new SpectrumAnalyzerControl.SA_Button();
            this._bNextFile = new SpectrumAnalyzerControl.SA_Button();
            this._bRemoveImport = new SpectrumAnalyzerControl.SA_Button();
            this._lImportedFileName = new System.Windows.Forms.Label();
            this._lImportedFileTime = new System.Windows.Forms.Label();
            this._lImportedFileCounter = new System.Windows.Forms.Label();
            this._controlPanel.SuspendLayout();
            this.pMainMenu.SuspendLayout();
            this.pNumpadSliderControl.SuspendLayout();
            this.pNumPad.SuspendLayout();
            this._importedFilesControlPanelLeft.SuspendLayout();
            this.SuspendLayout();
            // 
            // _controlPanel
            // 
            this._controlPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Right)));
            this._controlPanel.BackColor = System.Drawing.Color.Transparent;
            this._controlPanel.Controls.Add(this.pMainMenu);
            this._controlPanel.Controls.Add(this.pNumpadSliderControl);
            this._controlPanel.Controls.Add(this.pNumPad);
            this._controlPanel.Location = new System.Drawing.Point(942, 0);
            this._controlPanel.Margin = new System.Windows.Forms.Padding(0);
            this._controlPanel.Name = "_controlPanel";
            this._controlPanel.Size = new System.Drawing.Size(312, 780);
            this._controlPanel.TabIndex = 1;
            // 
            // pMainMenu
            // 
            this.pMainMenu.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.pMainMenu.Controls.Add(this.btn_freq_menu);
            this.pMainMenu.Controls.Add(this.btn_marker_menu);
            this.pMainMenu.Controls.Add(this.btn_trace_menu);
            this.pMainMenu.Controls.Add(this.btn_tools_menu);
            this.pMainMenu.Controls.Add(this.btn_settings_menu);
            this.pMainMenu.Location = new System.Drawing.Point(230, 3);
            this.pMainMenu.Margin = new System.Windows.Forms.Padding(0);
            this.pMainMenu.Name = "pMainMenu";
            this.pMainMenu.Size = new System.Drawing.Size(77, 381);
            this.pMainMenu.TabIndex = 0;
            // 
            // btn_freq_menu
            // 
            this.btn_freq_menu.BackgroundHover = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_hover;
            this.btn_freq_menu.BackgroundIdle = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_idle;
            this.btn_freq_menu.BackgroundPressed = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_down;
            this.btn_freq_menu.BackgroundSelected = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_selected;
            this.btn_freq_menu.DeselectAllowed = true;
            this.btn_freq_menu.Font = new System.Drawing.Font(SAMainWnd.FontSemiBold, 11F, System.Drawing.GraphicsUnit.Point);
            this.btn_freq_menu.Location = new System.Drawing.Point(0, 0);
            this.btn_freq_menu.Name = "btn_freq_menu";
            this.btn_freq_menu.Size = new System.Drawing.Size(75, 75);
            this.btn_freq_menu.TabIndex = 0;
            this.btn_freq_menu.Text = "FREQ";
            this.btn_freq_menu.Togglable = true;
            this.btn_freq_menu.Click += new System.EventHandler(this.level_1_settings_click);
            // 
            // btn_marker_menu
            // 
            this.btn_marker_menu.BackgroundHover = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_hover;
            this.btn_marker_menu.BackgroundIdle = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_idle;
            this.btn_marker_menu.BackgroundPressed = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_down;
            this.btn_marker_menu.BackgroundSelected = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_selected;
            this.btn_marker_menu.DeselectAllowed = true;
            this.btn_marker_menu.Font = new System.Drawing.Font(SAMainWnd.FontSemiBold, 11F, System.Drawing.GraphicsUnit.Point);
            this.btn_marker_menu.Location = new System.Drawing.Point(0, 75);
            this.btn_marker_menu.Name = "btn_marker_menu";
            this.btn_marker_menu.Size = new System.Drawing.Size(75, 75);
            this.btn_marker_menu.TabIndex = 1;
            this.btn_marker_menu.Text = "MARKER";
            this.btn_marker_menu.Togglable = true;
            this.btn_marker_menu.Click += new System.EventHandler(this.level_1_settings_click);
            // 
            // btn_trace_menu
            // 
            this.btn_trace_menu.BackgroundHover = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_hover;
            this.btn_trace_menu.BackgroundIdle = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_idle;
            this.btn_trace_menu.BackgroundPressed = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_down;
            this.btn_trace_menu.BackgroundSelected = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_selected;
            this.btn_trace_menu.DeselectAllowed = true;
            this.btn_trace_menu.Font = new System.Drawing.Font(SAMainWnd.FontSemiBold, 11F, System.Drawing.GraphicsUnit.Point);
            this.btn_trace_menu.Location = new System.Drawing.Point(0, 150);
            this.btn_trace_menu.Name = "btn_trace_menu";
            this.btn_trace_menu.Size = new System.Drawing.Size(75, 75);
            this.btn_trace_menu.TabIndex = 2;
            this.btn_trace_menu.Text = "TRACE";
            this.btn_trace_menu.Togglable = true;
            this.btn_trace_menu.Click += new System.EventHandler(this.level_1_settings_click);
            // 
            // btn_tools_menu
            // 
            this.btn_tools_menu.BackgroundHover = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_hover;
            this.btn_tools_menu.BackgroundIdle = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_idle;
            this.btn_tools_menu.BackgroundPressed = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_down;
            this.btn_tools_menu.BackgroundSelected = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_selected;
            this.btn_tools_menu.DeselectAllowed = true;
            this.btn_tools_menu.Font = new System.Drawing.Font(SAMainWnd.FontSemiBold, 11F, System.Drawing.GraphicsUnit.Point);
            this.btn_tools_menu.Location = new System.Drawing.Point(0, 225);
            this.btn_tools_menu.Name = "btn_tools_menu";
            this.btn_tools_menu.Size = new System.Drawing.Size(75, 75);
            this.btn_tools_menu.TabIndex = 3;
            this.btn_tools_menu.Text = "TOOLS";
            this.btn_tools_menu.Togglable = true;
            this.btn_tools_menu.Click += new System.EventHandler(this.level_1_settings_click);
            // 
            // btn_settings_menu
            // 
            this.btn_settings_menu.BackgroundHover = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_hover;
            this.btn_settings_menu.BackgroundIdle = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_idle;
            this.btn_settings_menu.BackgroundPressed = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_down;
            this.btn_settings_menu.BackgroundSelected = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_selected;
            this.btn_settings_menu.DeselectAllowed = true;
            this.btn_settings_menu.Font = new System.Drawing.Font(SAMainWnd.FontSemiBold, 11F, System.Drawing.GraphicsUnit.Point);
            this.btn_settings_menu.Location = new System.Drawing.Point(0, 300);
            this.btn_settings_menu.Name = "btn_settings_menu";
            this.btn_settings_menu.Size = new System.Drawing.Size(75, 75);
            this.btn_settings_menu.TabIndex = 4;
            this.btn_settings_menu.Text = "SYSTEM";
            this.btn_settings_menu.Togglable = true;
            this.btn_settings_menu.Click += new System.EventHandler(this.level_1_settings_click);
            // 
            // pNumpadSliderControl
            // 
            this.pNumpadSliderControl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Right)));
            this.pNumpadSliderControl.Controls.Add(this._bDevMenu);
            this.pNumpadSliderControl.Controls.Add(this.slider1);
            this.pNumpadSliderControl.Controls.Add(this.btn_mhz);
            this.pNumpadSliderControl.Controls.Add(this.btn_ghz);
            this.pNumpadSliderControl.Controls.Add(this.btn_back_space);
            this.pNumpadSliderControl.Controls.Add(this._bEnter);
            this.pNumpadSliderControl.Location = new System.Drawing.Point(230, 387);
            this.pNumpadSliderControl.Margin = new System.Windows.Forms.Padding(0);
            this.pNumpadSliderControl.Name = "pNumpadSliderControl";
            this.pNumpadSliderControl.Size = new System.Drawing.Size(77, 390);
            this.pNumpadSliderControl.TabIndex = 1;
            // 
            // _bDevMenu
            // 
            this._bDevMenu.BackColor = System.Drawing.Color.DimGray;
            this._bDevMenu.ForeColor = System.Drawing.Color.White;
            this._bDevMenu.Location = new System.Drawing.Point(3, 8);
            this._bDevMenu.Name = "_bDevMenu";
            this._bDevMenu.Size = new System.Drawing.Size(69, 26);
            this._bDevMenu.TabIndex = 0;
            this._bDevMenu.Text = "DEV";
            this._bDevMenu.UseVisualStyleBackColor = false;
            this._bDevMenu.Visible = false;
            this._bDevMenu.Click += new System.EventHandler(this._bDevMenu_Click);
            // 
            // slider1
            // 
            this.slider1.BackgroundHover = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_hover;
            this.slider1.BackgroundIdle = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_idle;
            this.slider1.BackgroundPressed = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_down;
            this.slider1.Location = new System.Drawing.Point(1, 0);
            this.slider1.Name = "slider1";
            this.slider1.Size = new System.Drawing.Size(75, 300);
            this.slider1.TabIndex = 1;
            this.slider1.Visible = false;
            this.slider1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.slider1_MouseDown);
            this.slider1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.slider1_MouseMove);
            this.slider1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.slider1_MouseUp);
            // 
            // btn_mhz
            // 
            this.btn_mhz.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btn_mhz.BackgroundHover = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_hover;
            this.btn_mhz.BackgroundIdle = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_idle;
            this.btn_mhz.BackgroundPressed = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_down;
            this.btn_mhz.BackgroundSelected = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_selected;
            this.btn_mhz.DeselectAllowed = false;
            this.btn_mhz.Font = new System.Drawing.Font(SAMainWnd.FontSemiBold, 11.25F, System.Drawing.GraphicsUnit.Point);
            this.btn_mhz.Location = new System.Drawing.Point(0, 90);
            this.btn_mhz.Name = "btn_mhz";
            this.btn_mhz.Size = new System.Drawing.Size(75, 75);
            this.btn_mhz.TabIndex = 2;
            this.btn_mhz.Text = "MHz";
            this.btn_mhz.Togglable = true;
            this.btn_mhz.Click += new System.EventHandler(this.change_unit_click);
            // 
            // btn_ghz
            // 
            this.btn_ghz.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btn_ghz.BackgroundHover = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_hover;
            this.btn_ghz.BackgroundIdle = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_idle;
            this.btn_ghz.BackgroundPressed = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_down;
            this.btn_ghz.BackgroundSelected = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_selected;
            this.btn_ghz.DeselectAllowed = false;
            this.btn_ghz.Font = new System.Drawing.Font(SAMainWnd.FontSemiBold, 11.25F, System.Drawing.GraphicsUnit.Point);
            this.btn_ghz.Location = new System.Drawing.Point(0, 165);
            this.btn_ghz.Name = "btn_ghz";
            this.btn_ghz.Size = new System.Drawing.Size(75, 75);
            this.btn_ghz.TabIndex = 3;
            this.btn_ghz.Text = "GHz";
            this.btn_ghz.Togglable = true;
            this.btn_ghz.Click += new System.EventHandler(this.change_unit_click);
            // 
            // btn_back_space
            // 
            this.btn_back_space.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btn_back_space.BackgroundHover = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_hover;
            this.btn_back_space.BackgroundIdle = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_idle;
            this.btn_back_space.BackgroundPressed = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_down;
            this.btn_back_space.BackgroundSelected = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_selected;
            this.btn_back_space.DeselectAllowed = false;
            this.btn_back_space.Font = new System.Drawing.Font(SAMainWnd.FontSemiBold, 11.25F, System.Drawing.GraphicsUnit.Point);
            this.btn_back_space.Location = new System.Drawing.Point(0, 240);
            this.btn_back_space.Name = "btn_back_space";
            this.btn_back_space.Size = new System.Drawing.Size(75, 75);
            this.btn_back_space.TabIndex = 4;
            this.btn_back_space.Text = "DEL";
            this.btn_back_space.Togglable = false;
            this.btn_back_space.MouseClick += new System.Windows.Forms.MouseEventHandler(this.btn_back_space_MouseClick);
            // 
            // _bEnter
            // 
            this._bEnter.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this._bEnter.BackgroundHover = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_hover;
            this._bEnter.BackgroundIdle = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_idle;
            this._bEnter.BackgroundPressed = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_down;
            this._bEnter.BackgroundSelected = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_selected;
            this._bEnter.DeselectAllowed = false;
            this._bEnter.Font = new System.Drawing.Font(SAMainWnd.FontSemiBold, 11.25F, System.Drawing.GraphicsUnit.Point);
            this._bEnter.Location = new System.Drawing.Point(0, 315);
            this._bEnter.Name = "_bEnter";
            this._bEnter.Size = new System.Drawing.Size(75, 75);
            this._bEnter.TabIndex = 5;
            this._bEnter.Text = "ENTER";
            this._bEnter.Togglable = false;
            this._bEnter.Click += new System.EventHandler(this.btn_enter_Click);
            // 
            // pNumPad
            // 
            this.pNumPad.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.pNumPad.Controls.Add(this.btn_7);
            this.pNumPad.Controls.Add(this.btn_8);
            this.pNumPad.Controls.Add(this.btn_9);
            this.pNumPad.Controls.Add(this.btn_4);
            this.pNumPad.Controls.Add(this.btn_5);
            this.pNumPad.Controls.Add(this.btn_6);
            this.pNumPad.Controls.Add(this.btn_1);
            this.pNumPad.Controls.Add(this.btn_2);
            this.pNumPad.Controls.Add(this.btn_3);
            this.pNumPad.Controls.Add(this.btn_0);
            this.pNumPad.Controls.Add(this.btn_dec_point);
            this.pNumPad.Controls.Add(this.btn_change_sign);
            this.pNumPad.Location = new System.Drawing.Point(0, 477);
            this.pNumPad.Margin = new System.Windows.Forms.Padding(0);
            this.pNumPad.Name = "pNumPad";
            this.pNumPad.Size = new System.Drawing.Size(230, 300);
            this.pNumPad.TabIndex = 2;
            this.pNumPad.Visible = false;
            // 
            // btn_7
            // 
            this.btn_7.BackgroundHover = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_hover;
            this.btn_7.BackgroundIdle = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_idle;
            this.btn_7.BackgroundPressed = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_down;
            this.btn_7.BackgroundSelected = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_selected;
            this.btn_7.DeselectAllowed = false;
            this.btn_7.Font = new System.Drawing.Font(SAMainWnd.FontSemiBold, 26F, System.Drawing.GraphicsUnit.Point);
            this.btn_7.Location = new System.Drawing.Point(0, 0);
            this.btn_7.Name = "btn_7";
            this.btn_7.Size = new System.Drawing.Size(75, 75);
            this.btn_7.TabIndex = 0;
            this.btn_7.Togglable = false;
            this.btn_7.MouseClick += new System.Windows.Forms.MouseEventHandler(this.numberButtonClick);
            // 
            // btn_8
            // 
            this.btn_8.BackgroundHover = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_hover;
            this.btn_8.BackgroundIdle = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_idle;
            this.btn_8.BackgroundPressed = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_down;
            this.btn_8.BackgroundSelected = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_selected;
            this.btn_8.DeselectAllowed = false;
            this.btn_8.Font = new System.Drawing.Font(SAMainWnd.FontSemiBold, 26F, System.Drawing.GraphicsUnit.Point);
            this.btn_8.Location = new System.Drawing.Point(77, 0);
            this.btn_8.Name = "btn_8";
            this.btn_8.Size = new System.Drawing.Size(75, 75);
            this.btn_8.TabIndex = 1;
            this.btn_8.Togglable = false;
            this.btn_8.MouseClick += new System.Windows.Forms.MouseEventHandler(this.numberButtonClick);
            // 
            // btn_9
            // 
            this.btn_9.BackgroundHover = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_hover;
            this.btn_9.BackgroundIdle = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_idle;
            this.btn_9.BackgroundPressed = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_down;
            this.btn_9.BackgroundSelected = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_selected;
            this.btn_9.DeselectAllowed = false;
            this.btn_9.Font = new System.Drawing.Font(SAMainWnd.FontSemiBold, 26F, System.Drawing.GraphicsUnit.Point);
            this.btn_9.Location = new System.Drawing.Point(153, 0);
            this.btn_9.Name = "btn_9";
            this.btn_9.Size = new System.Drawing.Size(75, 75);
            this.btn_9.TabIndex = 2;
            this.btn_9.Togglable = false;
            this.btn_9.MouseClick += new System.Windows.Forms.MouseEventHandler(this.numberButtonClick);
            // 
            // btn_4
            // 
            this.btn_4.BackgroundHover = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_hover;
            this.btn_4.BackgroundIdle = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_idle;
            this.btn_4.BackgroundPressed = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_down;
            this.btn_4.BackgroundSelected = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_selected;
            this.btn_4.DeselectAllowed = false;
            this.btn_4.Font = new System.Drawing.Font(SAMainWnd.FontSemiBold, 26F, System.Drawing.GraphicsUnit.Point);
            this.btn_4.Location = new System.Drawing.Point(0, 75);
            this.btn_4.Name = "btn_4";
            this.btn_4.Size = new System.Drawing.Size(75, 75);
            this.btn_4.TabIndex = 3;
            this.btn_4.Togglable = false;
            this.btn_4.MouseClick += new System.Windows.Forms.MouseEventHandler(this.numberButtonClick);
            // 
            // btn_5
            // 
            this.btn_5.BackgroundHover = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_hover;
            this.btn_5.BackgroundIdle = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_idle;
            this.btn_5.BackgroundPressed = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_down;
            this.btn_5.BackgroundSelected = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_selected;
            this.btn_5.DeselectAllowed = false;
            this.btn_5.Font = new System.Drawing.Font(SAMainWnd.FontSemiBold, 26F, System.Drawing.GraphicsUnit.Point);
            this.btn_5.Location = new System.Drawing.Point(77, 75);
            this.btn_5.Name = "btn_5";
            this.btn_5.Size = new System.Drawing.Size(75, 75);
            this.btn_5.TabIndex = 4;
            this.btn_5.Togglable = false;
            this.btn_5.MouseClick += new System.Windows.Forms.MouseEventHandler(this.numberButtonClick);
            // 
            // btn_6
            // 
            this.btn_6.BackgroundHover = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_hover;
            this.btn_6.BackgroundIdle = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_idle;
            this.btn_6.BackgroundPressed = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_down;
            this.btn_6.BackgroundSelected = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_selected;
            this.btn_6.DeselectAllowed = false;
            this.btn_6.Font = new System.Drawing.Font(SAMainWnd.FontSemiBold, 26F, System.Drawing.GraphicsUnit.Point);
            this.btn_6.Location = new System.Drawing.Point(153, 75);
            this.btn_6.Name = "btn_6";
            this.btn_6.Size = new System.Drawing.Size(75, 75);
            this.btn_6.TabIndex = 5;
            this.btn_6.Togglable = false;
            this.btn_6.MouseClick += new System.Windows.Forms.MouseEventHandler(this.numberButtonClick);
            // 
            // btn_1
            // 
            this.btn_1.BackgroundHover = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_hover;
            this.btn_1.BackgroundIdle = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_idle;
            this.btn_1.BackgroundPressed = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_down;
            this.btn_1.BackgroundSelected = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_selected;
            this.btn_1.DeselectAllowed = false;
            this.btn_1.Font = new System.Drawing.Font(SAMainWnd.FontSemiBold, 26F, System.Drawing.GraphicsUnit.Point);
            this.btn_1.Location = new System.Drawing.Point(0, 150);
            this.btn_1.Name = "btn_1";
            this.btn_1.Size = new System.Drawing.Size(75, 75);
            this.btn_1.TabIndex = 6;
            this.btn_1.Togglable = false;
            this.btn_1.MouseClick += new System.Windows.Forms.MouseEventHandler(this.numberButtonClick);
            // 
            // btn_2
            // 
            this.btn_2.BackgroundHover = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_hover;
            this.btn_2.BackgroundIdle = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_idle;
            this.btn_2.BackgroundPressed = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_down;
            this.btn_2.BackgroundSelected = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_selected;
            this.btn_2.DeselectAllowed = false;
            this.btn_2.Font = new System.Drawing.Font(SAMainWnd.FontSemiBold, 26F, System.Drawing.GraphicsUnit.Point);
            this.btn_2.Location = new System.Drawing.Point(77, 150);
            this.btn_2.Name = "btn_2";
            this.btn_2.Size = new System.Drawing.Size(75, 75);
            this.btn_2.TabIndex = 7;
            this.btn_2.Togglable = false;
            this.btn_2.MouseClick += new System.Windows.Forms.MouseEventHandler(this.numberButtonClick);
            // 
            // btn_3
            // 
            this.btn_3.BackgroundHover = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_hover;
            this.btn_3.BackgroundIdle = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_idle;
            this.btn_3.BackgroundPressed = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_down;
            this.btn_3.BackgroundSelected = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_selected;
            this.btn_3.DeselectAllowed = false;
            this.btn_3.Font = new System.Drawing.Font(SAMainWnd.FontSemiBold, 26F, System.Drawing.GraphicsUnit.Point);
            this.btn_3.Location = new System.Drawing.Point(153, 150);
            this.btn_3.Name = "btn_3";
            this.btn_3.Size = new System.Drawing.Size(75, 75);
            this.btn_3.TabIndex = 8;
            this.btn_3.Togglable = false;
            this.btn_3.MouseClick += new System.Windows.Forms.MouseEventHandler(this.numberButtonClick);
            // 
            // btn_0
            // 
            this.btn_0.BackgroundHover = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_hover;
            this.btn_0.BackgroundIdle = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_idle;
            this.btn_0.BackgroundPressed = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_down;
            this.btn_0.BackgroundSelected = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_selected;
            this.btn_0.DeselectAllowed = false;
            this.btn_0.Font = new System.Drawing.Font(SAMainWnd.FontSemiBold, 26F, System.Drawing.GraphicsUnit.Point);
            this.btn_0.Location = new System.Drawing.Point(0, 225);
            this.btn_0.Name = "btn_0";
            this.btn_0.Size = new System.Drawing.Size(75, 75);
            this.btn_0.TabIndex = 9;
            this.btn_0.Togglable = false;
            this.btn_0.MouseClick += new System.Windows.Forms.MouseEventHandler(this.numberButtonClick);
            // 
            // btn_dec_point
            // 
            this.btn_dec_point.BackgroundHover = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_hover;
            this.btn_dec_point.BackgroundIdle = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_idle;
            this.btn_dec_point.BackgroundPressed = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_down;
            this.btn_dec_point.BackgroundSelected = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_selected;
            this.btn_dec_point.DeselectAllowed = false;
            this.btn_dec_point.Font = new System.Drawing.Font(SAMainWnd.FontSemiBold, 26F, System.Drawing.GraphicsUnit.Point);
            this.btn_dec_point.Location = new System.Drawing.Point(77, 225);
            this.btn_dec_point.Name = "btn_dec_point";
            this.btn_dec_point.Size = new System.Drawing.Size(75, 75);
            this.btn_dec_point.TabIndex = 10;
            this.btn_dec_point.Togglable = false;
            this.btn_dec_point.MouseClick += new System.Windows.Forms.MouseEventHandler(this.numberButtonClick);
            // 
            // btn_change_sign
            // 
            this.btn_change_sign.BackgroundHover = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_hover;
            this.btn_change_sign.BackgroundIdle = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_idle;
            this.btn_change_sign.BackgroundPressed = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_down;
            this.btn_change_sign.BackgroundSelected = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_selected;
            this.btn_change_sign.DeselectAllowed = false;
            this.btn_change_sign.Font = new System.Drawing.Font(SAMainWnd.FontSemiBold, 26F, System.Drawing.GraphicsUnit.Point);
            this.btn_change_sign.Location = new System.Drawing.Point(153, 225);
            this.btn_change_sign.Name = "btn_change_sign";
            this.btn_change_sign.Size = new System.Drawing.Size(75, 75);
            this.btn_change_sign.TabIndex = 11;
            this.btn_change_sign.Togglable = false;
            this.btn_change_sign.MouseClick += new System.Windows.Forms.MouseEventHandler(this.numberButtonClick);
            // 
            // _importedFilesControlPanelLeft
            // 
            this._importedFilesControlPanelLeft.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(31)))), ((int)(((byte)(31)))), ((int)(((byte)(31)))));
            this._importedFilesControlPanelLeft.Controls.Add(this._bPreviousFile);
            this._importedFilesControlPanelLeft.Controls.Add(this._lImportedFileName);
            this._importedFilesControlPanelLeft.Controls.Add(this._lImportedFileTime);
            this._importedFilesControlPanelLeft.Controls.Add(this._lImportedFileCounter);
            this._importedFilesControlPanelLeft.Controls.Add(this._bNextFile);
            this._importedFilesControlPanelLeft.Controls.Add(this._bRemoveImport);
            this._importedFilesControlPanelLeft.Location = new System.Drawing.Point(45, 2);
            this._importedFilesControlPanelLeft.Margin = new System.Windows.Forms.Padding(0);
            this._importedFilesControlPanelLeft.Name = "_importedFilesControlPanelLeft";
            this._importedFilesControlPanelLeft.Size = new System.Drawing.Size(366, 61);
            this._importedFilesControlPanelLeft.TabIndex = 2;
            this._importedFilesControlPanelLeft.Visible = false;
            // 
            // _bPreviousFile
            // 
            this._bPreviousFile.BackgroundHover = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_hover;
            this._bPreviousFile.BackgroundIdle = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_idle;
            this._bPreviousFile.BackgroundPressed = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_down;
            this._bPreviousFile.BackgroundSelected = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_selected;
            this._bPreviousFile.DeselectAllowed = false;
            this._bPreviousFile.Font = new System.Drawing.Font(SAMainWnd.FontSemiBold, 20F, System.Drawing.GraphicsUnit.Point);
            this._bPreviousFile.Location = new System.Drawing.Point(0, 0);
            this._bPreviousFile.Name = "_bPreviousFile";
            this._bPreviousFile.Size = new System.Drawing.Size(60, 60);
            this._bPreviousFile.TabIndex = 0;
            this._bPreviousFile.Text = "<";
            this._bPreviousFile.Togglable = false;
            this._bPreviousFile.Click += new System.EventHandler(this.previousFileClick);
            // 
            // _lImportedFileName
            // 
            this._lImportedFileName.BackColor = System.Drawing.Color.Transparent;
            this._lImportedFileName.Font = new System.Drawing.Font(SAMainWnd.FontSemiBold, 9F, System.Drawing.GraphicsUnit.Point);
            this._lImportedFileName.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this._lImportedFileName.Location = new System.Drawing.Point(64, 2);
            this._lImportedFileName.Name = "_lImportedFileName";
            this._lImportedFileName.Size = new System.Drawing.Size(170, 19);
            this._lImportedFileName.TabIndex = 1;
            this._lImportedFileName.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // _lImportedFileTime
            // 
            this._lImportedFileTime.BackColor = System.Drawing.Color.Transparent;
            this._lImportedFileTime.Font = new System.Drawing.Font(SAMainWnd.FontSemiBold, 9F, System.Drawing.GraphicsUnit.Point);
            this._lImportedFileTime.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(191)))), ((int)(((byte)(191)))), ((int)(((byte)(191)))));
            this._lImportedFileTime.Location = new System.Drawing.Point(64, 21);
            this._lImportedFileTime.Name = "_lImportedFileTime";
            this._lImportedFileTime.Size = new System.Drawing.Size(170, 19);
            this._lImportedFileTime.TabIndex = 2;
            this._lImportedFileTime.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // _lImportedFileCounter
            // 
            this._lImportedFileCounter.BackColor = System.Drawing.Color.Transparent;
            this._lImportedFileCounter.Font = new System.Drawing.Font(SAMainWnd.FontSemiBold, 9F, System.Drawing.GraphicsUnit.Point);
            this._lImportedFileCounter.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(180)))), ((int)(((byte)(187)))));
            this._lImportedFileCounter.Location = new System.Drawing.Point(64, 40);
            this._lImportedFileCounter.Name = "_lImportedFileCounter";
            this._lImportedFileCounter.Size = new System.Drawing.Size(170, 19);
            this._lImportedFileCounter.TabIndex = 3;
            this._lImportedFileCounter.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // _bNextFile
            // 
            this._bNextFile.BackgroundHover = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_hover;
            this._bNextFile.BackgroundIdle = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_idle;
            this._bNextFile.BackgroundPressed = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_down;
            this._bNextFile.BackgroundSelected = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_selected;
            this._bNextFile.DeselectAllowed = false;
            this._bNextFile.Font = new System.Drawing.Font(SAMainWnd.FontSemiBold, 20F, System.Drawing.GraphicsUnit.Point);
            this._bNextFile.Location = new System.Drawing.Point(238, 0);
            this._bNextFile.Name = "_bNextFile";
            this._bNextFile.Size = new System.Drawing.Size(60, 60);
            this._bNextFile.TabIndex = 4;
            this._bNextFile.Text = ">";
            this._bNextFile.Togglable = false;
            this._bNextFile.Click += new System.EventHandler(this.nextFileClick);
            // 
            // _bRemoveImport
            // 
            this._bRemoveImport.BackgroundHover = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_hover;
            this._bRemoveImport.BackgroundIdle = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_idle;
            this._bRemoveImport.BackgroundPressed = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_down;
            this._bRemoveImport.BackgroundSelected = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_selected;
            this._bRemoveImport.DeselectAllowed = false;
            this._bRemoveImport.Font = new System.Drawing.Font(SAMainWnd.FontSemiBold, 20F, System.Drawing.GraphicsUnit.Point);
            this._bRemoveImport.Location = new System.Drawing.Point(302, 0);
            this._bRemoveImport.Name = "_bRemoveImport";
            this._bRemoveImport.Size = new System.Drawing.Size(60, 60);
            this._bRemoveImport.TabIndex = 5;
            this._bRemoveImport.Text = "X";
            this._bRemoveImport.Togglable = false;
            this._bRemoveImport.Click += new System.EventHandler(this._bRemoveImport_Click);
            // 
            // SAMainWnd
            // 
            this.AllowDrop = true;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(31)))), ((int)(((byte)(31)))), ((int)(((byte)(31)))));
            this.ClientSize = new System.Drawing.Size(1264, 780);
            this.Controls.Add(this._controlPanel);
            this.Controls.Add(this._importedFilesControlPanelLeft);
            this.Icon = global::SpectrumAnalyzerControl.Properties.Resources.Tempo_Icon;
            this.KeyPreview = true;
            this.Name = "SAMainWnd";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "SAMainWnd";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SAMainWnd_FormClosing);
            this.Load += new System.EventHandler(this.SAMainWnd_Load);
            this.ResizeBegin += new System.EventHandler(this.SAMainWnd_ResizeBegin);
            this.ResizeEnd += new System.EventHandler(this.SAMainWnd_ResizeEnd);
            this.DragDrop += new System.Windows.Forms.DragEventHandler(this.SAMainWnd_DragDrop);
            this.DragEnter += new System.Windows.Forms.DragEventHandler(this.SAMainWnd_DragEnter);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.SAMainWnd_KeyDown);
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.SAMainWnd_KeyUp);
            this.pMainMenu.ResumeLayout(false);
            this.pNumpadSliderControl.ResumeLayout(false);
            this.pNumPad.ResumeLayout(false);
            this._importedFilesControlPanelLeft.ResumeLayout(false);
            this._controlPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
