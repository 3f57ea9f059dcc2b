/*
 * Shows a generated HTML report in an embedded web browser and offers actions on it: print, edit,
 * open in the default browser or HTML editor, export sites to maps, and close. The constructor
 * builds the controls, then sets their captions, handlers and tooltips, and then loads the URL.
 * The report object is shared with the editor dialog, which changes it in place. After an edit,
 * the edited GPS fields are copied into each site's import data, the analyzer's GPS cache is
 * refreshed, the report is rebuilt and the browser reloads.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System;

namespace SpectrumAnalyzerControl
{
    public class SM_Report_Preview :Form
    {
        /// <summary>
        /// Report being previewed. The editor dialog, the maps export and the rebuild all act on
        /// this one instance.
        /// </summary>
        SMR _report = null;
        /// <summary>
        /// The same path is loaded into the browser and handed to the shell for the open-in-browser
        /// and open-in-editor actions.
        /// </summary>
        string _url = null;
        ToolTip _toolTip;
        GarverenSpectrumAnalyzer SA;
        private System.ComponentModel.IContainer components = null;
        private Panel _pControls;
        private SA_Button _bOpenInBrowser;
        private SA_Button _bEdit;
        private SA_Button _bPrint;
        private WebBrowser _webBrowser;
        private SA_Button _bClose;
        private SA_Button _bOpenInExtEditor;
        private SA_Button _bMapsExport;

        public SM_Report_Preview(SMR report, String url, GarverenSpectrumAnalyzer analyzer)
        {
            _url = url;
            _report = report;
            this.SA = analyzer;
            // Must run first: it creates the buttons that setControls and setTooltips dereference.
            InitializeComponent();
            setControls();
            setTooltips();
            // The Uri constructor throws on a null or relative string, so _url must be an absolute
            // path or URL.
            _webBrowser.Url = new Uri(_url);
            this.StartPosition = FormStartPosition.CenterScreen;
        }





        private void setTooltips()
        {
            this._toolTip = new ToolTip();
            // initial settings
            this._toolTip.AutoPopDelay = 5000;
            this._toolTip.InitialDelay = 500;
            this._toolTip.ReshowDelay = 500;

            _toolTip.SetToolTip(_bPrint, "Open print dialog");
            _toolTip.SetToolTip(_bEdit, "Edit report contents, using " + AppRes.AppName + "'s report editor");
            _toolTip.SetToolTip(_bOpenInBrowser, "Open report in default web browser");
            _toolTip.SetToolTip(_bOpenInExtEditor, "Open report in default HTML editor");
            _toolTip.SetToolTip(_bClose, "Close report preview dialog");
            _toolTip.SetToolTip(_bMapsExport, "View/manage report sites in google maps.(Only for sites, that have GPS location present)");
        }


        void setControls()
        {
            _bPrint.Text = "Print";
            _bEdit.Text = "Edit";
            // The newlines split the caption across lines on the 75x75 buttons.
            _bOpenInBrowser.Text = "Open\nIn\nBrowser";
            _bOpenInExtEditor.Text = "Open\nIn\nEditor";
            _bClose.Text = "Close";
            _bMapsExport.Text = "Maps\nExport";
           
            _bPrint.MouseClick += _bPrint_MouseClick;
            _bEdit.MouseClick += _bEdit_MouseClick;
            _bOpenInBrowser.MouseClick += _bOpenInBrowser_MouseClick;
            _bOpenInExtEditor.MouseClick += _bOpenInExtEditor_MouseClick;
            _bClose.MouseClick += _bClose_MouseClick;
            _bMapsExport.Click += _bMapsExport_Click;
        }

        void _bMapsExport_Click(object sender, EventArgs e)
        {
            // A null result means nothing was exported, so nothing is opened. Errors from the
            // shell launch are swallowed.
            string output = _report.createMapsExport(SMR.TMP_PATH + "\\maps");
            if (output != null)
            {
                try
                {
                    System.Diagnostics.Process.Start(output);
                }
                catch (Exception)
                {
                }
            }
        }

        void _bClose_MouseClick(object sender, MouseEventArgs e)
        {
            this.Close();
        }

        void _bOpenInExtEditor_MouseClick(object sender, MouseEventArgs e)
        {
            try
            {
                System.Diagnostics.Process process = new System.Diagnostics.Process();
                // Configure the process using the StartInfo properties.
                process.StartInfo.FileName = _url;
                process.StartInfo.UseShellExecute = true;
                // The "edit" verb asks the shell for the file type's registered editor. This
                // button is hidden in InitializeComponent.
                process.StartInfo.Verb = "edit";
                process.Start();
            }
            catch (Exception)
            {
            }
        }

        void _bOpenInBrowser_MouseClick(object sender, MouseEventArgs e)
        {
            try
            {
                System.Diagnostics.Process.Start(_url);

            }
            catch (Exception)
            {
            }
        }

        void _bEdit_MouseClick(object sender, MouseEventArgs e)
        {
            // Modal: the loop below runs only after the editor closes and reads the values it
            // changed.
            SM_Report_Form form = new SM_Report_Form(_report);          
            form.ShowDialog();
            form.Dispose();
            GC.Collect();


            foreach (SMR_SITE site in _report.Sites)
            {
                // Coordinates are copied only when both latitude and longitude are numbers. For
                // example, an edited latitude of 45.1 against an imported 45.0 sets ManualGPS and
                // overwrites both.
                if (!Double.IsNaN(site.getField(ReportObjectField.Latitude.ToString()).ValueAsDouble))
                {
                    if (!Double.IsNaN(site.getField(ReportObjectField.Longitude.ToString()).ValueAsDouble))
                    {
                        double Lat = site.SCCImport.Latitude;
                        double Lon = site.SCCImport.Longitude;

                        if ((site.getField(ReportObjectField.Latitude.ToString()).ValueAsDouble != Lat) ||
                            (site.getField(ReportObjectField.Longitude.ToString()).ValueAsDouble != Lon))
                        {    
                            site.ManualGPS = true;
                            site.SCCImport.Latitude = site.getField(ReportObjectField.Latitude.ToString()).ValueAsDouble;
                            site.SCCImport.Longitude = site.getField(ReportObjectField.Longitude.ToString()).ValueAsDouble;
                        }
                    }
                }
                // Equals treats NaN as equal to NaN, so two empty altitudes count as unchanged.
                // The NaN check below keeps an empty field from overwriting a numeric import.
                if (!site.getField(ReportObjectField.Altitude.ToString()).ValueAsDouble.Equals(site.SCCImport.Altitude))
                {
                    if (!Double.IsNaN(site.getField(ReportObjectField.Altitude.ToString()).ValueAsDouble))
                    {
                        site.SCCImport.Altitude = site.getField(ReportObjectField.Altitude.ToString()).ValueAsDouble;
                    } 
                }
            }
            // The cache is refreshed from the updated coordinates before the report is rebuilt and
            // the browser reloads.
            this.SA.updateGPSCache();
            _report.createReport(SAMainWnd.TEMP_DIR);
            _webBrowser.Refresh();
        }

        void _bPrint_MouseClick(object sender, MouseEventArgs e)
        {
            try
            {
                // Mono's WebBrowser has no printing (NotImplementedException).
                _webBrowser.ShowPrintDialog();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Wired in InitializeComponent but does nothing, so closing is never cancelled.
        /// </summary>
        private void SM_Report_Preview_FormClosing(object sender, FormClosingEventArgs e)
        {
            
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Six buttons in a panel across the top, with the browser below it anchored to all four
        /// edges so it resizes with the form.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SM_Report_Preview));
            this._pControls = new System.Windows.Forms.Panel();
            this._bMapsExport = new SA_Button();
            this._bOpenInExtEditor = new SA_Button();
            this._bClose = new SA_Button();
            this._bOpenInBrowser = new SA_Button();
            this._bEdit = new SA_Button();
            this._bPrint = new SA_Button();
            this._webBrowser = new System.Windows.Forms.WebBrowser();
            this._pControls.SuspendLayout();
            this.SuspendLayout();
            // 
            // _pControls
            // 
            this._pControls.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._pControls.AutoScroll = true;
            this._pControls.Controls.Add(this._bMapsExport);
            this._pControls.Controls.Add(this._bOpenInExtEditor);
            this._pControls.Controls.Add(this._bClose);
            this._pControls.Controls.Add(this._bOpenInBrowser);
            this._pControls.Controls.Add(this._bEdit);
            this._pControls.Controls.Add(this._bPrint);
            this._pControls.Location = new System.Drawing.Point(1, 3);
            this._pControls.Name = "_pControls";
            this._pControls.Size = new System.Drawing.Size(942, 87);
            this._pControls.TabIndex = 2;
            // 
            // _bMapsExport
            // 
            this._bMapsExport.BackColor = System.Drawing.Color.Transparent;
            this._bMapsExport.BackgroundHover = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_hover;
            this._bMapsExport.BackgroundIdle = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_idle;
            this._bMapsExport.BackgroundPressed = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_down;
            this._bMapsExport.BackgroundSelected = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_selected;
            this._bMapsExport.DeselectAllowed = false;
            this._bMapsExport.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(186)));
            this._bMapsExport.IdleColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this._bMapsExport.IdleIcon = null;
            this._bMapsExport.Location = new System.Drawing.Point(244, 6);
            this._bMapsExport.Margin = new System.Windows.Forms.Padding(0);
            this._bMapsExport.Name = "_bMapsExport";
            this._bMapsExport.OverlayImages = new System.Drawing.Image[0];
            this._bMapsExport.SelectedColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(180)))), ((int)(((byte)(187)))));
            this._bMapsExport.SelectedIcon = null;
            this._bMapsExport.Size = new System.Drawing.Size(75, 75);
            this._bMapsExport.TabIndex = 18;
            this._bMapsExport.Togglable = false;
            // 
            // _bOpenInExtEditor
            // 
            this._bOpenInExtEditor.BackColor = System.Drawing.Color.Transparent;
            this._bOpenInExtEditor.BackgroundHover = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_hover;
            this._bOpenInExtEditor.BackgroundIdle = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_idle;
            this._bOpenInExtEditor.BackgroundPressed = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_down;
            this._bOpenInExtEditor.BackgroundSelected = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_selected;
            this._bOpenInExtEditor.DeselectAllowed = false;
            this._bOpenInExtEditor.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(186)));
            this._bOpenInExtEditor.IdleColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this._bOpenInExtEditor.IdleIcon = null;
            this._bOpenInExtEditor.Location = new System.Drawing.Point(542, 6);
            this._bOpenInExtEditor.Margin = new System.Windows.Forms.Padding(0);
            this._bOpenInExtEditor.Name = "_bOpenInExtEditor";
            this._bOpenInExtEditor.OverlayImages = new System.Drawing.Image[0];
            this._bOpenInExtEditor.SelectedColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(180)))), ((int)(((byte)(187)))));
            this._bOpenInExtEditor.SelectedIcon = null;
            this._bOpenInExtEditor.Size = new System.Drawing.Size(75, 75);
            this._bOpenInExtEditor.TabIndex = 17;
            this._bOpenInExtEditor.Togglable = false;
            this._bOpenInExtEditor.Visible = false;
            // 
            // _bClose
            // 
            this._bClose.BackColor = System.Drawing.Color.Transparent;
            this._bClose.BackgroundHover = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_hover;
            this._bClose.BackgroundIdle = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_idle;
            this._bClose.BackgroundPressed = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_down;
            this._bClose.BackgroundSelected = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_selected;
            this._bClose.DeselectAllowed = false;
            this._bClose.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(186)));
            this._bClose.IdleColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this._bClose.IdleIcon = null;
            this._bClose.Location = new System.Drawing.Point(323, 6);
            this._bClose.Margin = new System.Windows.Forms.Padding(0);
            this._bClose.Name = "_bClose";
            this._bClose.OverlayImages = new System.Drawing.Image[0];
            this._bClose.SelectedColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(180)))), ((int)(((byte)(187)))));
            this._bClose.SelectedIcon = null;
            this._bClose.Size = new System.Drawing.Size(75, 75);
            this._bClose.TabIndex = 16;
            this._bClose.Togglable = false;
            // 
            // _bOpenInBrowser
            // 
            this._bOpenInBrowser.BackColor = System.Drawing.Color.Transparent;
            this._bOpenInBrowser.BackgroundHover = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_hover;
            this._bOpenInBrowser.BackgroundIdle = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_idle;
            this._bOpenInBrowser.BackgroundPressed = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_down;
            this._bOpenInBrowser.BackgroundSelected = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_selected;
            this._bOpenInBrowser.DeselectAllowed = false;
            this._bOpenInBrowser.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(186)));
            this._bOpenInBrowser.IdleColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this._bOpenInBrowser.IdleIcon = null;
            this._bOpenInBrowser.Location = new System.Drawing.Point(165, 6);
            this._bOpenInBrowser.Margin = new System.Windows.Forms.Padding(0);
            this._bOpenInBrowser.Name = "_bOpenInBrowser";
            this._bOpenInBrowser.OverlayImages = new System.Drawing.Image[0];
            this._bOpenInBrowser.SelectedColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(180)))), ((int)(((byte)(187)))));
            this._bOpenInBrowser.SelectedIcon = null;
            this._bOpenInBrowser.Size = new System.Drawing.Size(75, 75);
            this._bOpenInBrowser.TabIndex = 15;
            this._bOpenInBrowser.Togglable = false;
            // 
            // _bEdit
            // 
            this._bEdit.BackColor = System.Drawing.Color.Transparent;
            this._bEdit.BackgroundHover = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_hover;
            this._bEdit.BackgroundIdle = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_idle;
            this._bEdit.BackgroundPressed = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_down;
            this._bEdit.BackgroundSelected = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_selected;
            this._bEdit.DeselectAllowed = false;
            this._bEdit.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(186)));
            this._bEdit.IdleColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this._bEdit.IdleIcon = null;
            this._bEdit.Location = new System.Drawing.Point(86, 6);
            this._bEdit.Margin = new System.Windows.Forms.Padding(0);
            this._bEdit.Name = "_bEdit";
            this._bEdit.OverlayImages = new System.Drawing.Image[0];
            this._bEdit.SelectedColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(180)))), ((int)(((byte)(187)))));
            this._bEdit.SelectedIcon = null;
            this._bEdit.Size = new System.Drawing.Size(75, 75);
            this._bEdit.TabIndex = 14;
            this._bEdit.Togglable = false;
            // 
            // _bPrint
            // 
            this._bPrint.BackColor = System.Drawing.Color.Transparent;
            this._bPrint.BackgroundHover = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_hover;
            this._bPrint.BackgroundIdle = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_idle;
            this._bPrint.BackgroundPressed = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_down;
            this._bPrint.BackgroundSelected = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_selected;
            this._bPrint.DeselectAllowed = false;
            this._bPrint.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(186)));
            this._bPrint.IdleColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this._bPrint.IdleIcon = null;
            this._bPrint.Location = new System.Drawing.Point(7, 6);
            this._bPrint.Margin = new System.Windows.Forms.Padding(0);
            this._bPrint.Name = "_bPrint";
            this._bPrint.OverlayImages = new System.Drawing.Image[0];
            this._bPrint.SelectedColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(180)))), ((int)(((byte)(187)))));
            this._bPrint.SelectedIcon = null;
            this._bPrint.Size = new System.Drawing.Size(75, 75);
            this._bPrint.TabIndex = 13;
            this._bPrint.Togglable = false;
            // 
            // _webBrowser
            // 
            this._webBrowser.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._webBrowser.Location = new System.Drawing.Point(8, 99);
            this._webBrowser.MinimumSize = new System.Drawing.Size(20, 20);
            this._webBrowser.Name = "_webBrowser";
            this._webBrowser.Size = new System.Drawing.Size(925, 475);
            this._webBrowser.TabIndex = 3;
            // 
            // SM_Report_Preview
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(30)))), ((int)(((byte)(30)))), ((int)(((byte)(30)))));
            this.ClientSize = new System.Drawing.Size(945, 583);
            this.Controls.Add(this._webBrowser);
            this.Controls.Add(this._pControls);
            this.Icon = AppRes.AppIcon;
            this.MinimumSize = new System.Drawing.Size(650, 450);
            this.Name = "SM_Report_Preview";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Report Preview";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SM_Report_Preview_FormClosing);
            this._pControls.ResumeLayout(false);
            this.ResumeLayout(false);

        }
      
    }
}
