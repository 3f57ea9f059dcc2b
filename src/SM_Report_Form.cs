/*
 * Provides a report editor window over one SMR report, switching a single content panel between a
 * site-contents editor and a header-field editor built from the report's header attributes. The
 * constructor builds both editors, shows the contents view first, then labels and wires the
 * buttons. Button handlers change the report (template import and save, logo file and visibility,
 * site removal, new header fields) and then rebuild, swap or resize the views. Both editors work
 * on the same _report instance. _pContent holds at most one view at Controls[0], and the view
 * switch and image button depend on that.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using System.Drawing.Imaging;
using SpectrumAnalyzerControl;




namespace SpectrumAnalyzerControl
{
    public class SM_Report_Form : Form
    {
        #region Class Variables

        /// <summary>
        /// Report model shared by every handler and by both editors; it is replaced only through
        /// its own methods, never reassigned after construction.
        /// </summary>
        private SMR _report;
        /// <summary>
        /// Site-contents view; recreated from _report.Sites whenever a template is imported, so
        /// references to the old instance go stale.
        /// </summary>
        private ReportContentsEditor _reportBody;
        /// <summary>
        /// Header view: a scrolling panel whose single child panel holds one SiteAttributeControl
        /// per header attribute plus the add-field button.
        /// </summary>
        private Panel _reportHeader;
        private ToolTip _toolTip;
        private System.ComponentModel.IContainer components;
        private Panel _pControls;
        private Panel _pViewButtons;
        /// <summary>
        /// Host for whichever view is shown; sized by the designer, and both views derive their
        /// size from it minus a margin on each side.
        /// </summary>
        private Panel _pContent;
        private SA_Button _bShowImage;
        private SA_Button _bShowHeader;
        private SA_Button _bShowContents;
        private SA_Button _bHideLogo;
        private SA_Button _bSetLogo;
        private SA_Button _bSaveTemplate;
        private SA_Button _bChangeTemplate;
        private SA_Button _bRemoveSite;
        #endregion Class Variables

        #region Construction and Setup

        public SM_Report_Form(SMR report)
        {
            _report = report;

            // Must run before the editors are built, because showContents and
            // buildReportHeaderEditor size their controls from _pContent's width and height.
            InitializeComponent();

            _reportBody = new ReportContentsEditor(_report.Sites);
            buildReportHeaderEditor();
            // Puts the contents view into _pContent first, matching setControls, which marks the
            // Contents button as selected.
            showContents();
            setControls();
            setTooltips();
            
        }

        /// <summary>
        /// setTooltips
        /// </summary>
        private void setTooltips()
        {

            _toolTip = new ToolTip();
            _toolTip.AutoPopDelay = 5000;
            _toolTip.InitialDelay = 500;
            _toolTip.ReshowDelay = 500;

            _toolTip.SetToolTip(_bShowContents, "Edit report contents");
            _toolTip.SetToolTip(_bShowHeader, "Edit report header");
            _toolTip.SetToolTip(_bShowImage, "View site spectrum image");

            _toolTip.SetToolTip(_bSetLogo, "Select report header logo image");
            _toolTip.SetToolTip(_bHideLogo, "Show/Hide logo image in report header");
            _toolTip.SetToolTip(_bRemoveSite, "Remove selected site");

            _toolTip.SetToolTip(_bChangeTemplate, "Change report template. May cause data loss if custom field count doesn't match!!!");
            _toolTip.SetToolTip(_bSaveTemplate, "Save current first site + header setup for later reuse");
        }

        /// <summary>
        /// setControls
        /// </summary>
        private void setControls()
        {
            _bShowContents.Text = "Contents";
            _bShowHeader.Text = "Header";
            _bShowImage.Text = "Image";

            _bSetLogo.Text = "Set\nLogo";
            _bHideLogo.Text = "Hide\nLogo";
            _bRemoveSite.Text = "Remove\nSite";
            _bChangeTemplate.Text = "Change\nTemplate";
            _bSaveTemplate.Text = "Save\nTemplate";

            // With deselect disabled, clicking the already selected view button leaves it
            // selected, so exactly one of Contents and Header stays highlighted.
            _bShowContents.DeselectAllowed = _bShowHeader.DeselectAllowed = false;
            _bHideLogo.setSelected(_report.HideLogo);

            // The designer creates these buttons non-togglable; turning toggling on here lets them
            // keep a selected state, which _bHideLogo_MouseClick reads through IsSelected.
            _bShowHeader.Togglable = _bShowContents.Togglable = _bHideLogo.Togglable  = true;
            _bHideLogo.DeselectAllowed = true;

            _bShowContents.setSelected(true);

            _bShowContents.MouseClick += new MouseEventHandler(_switchDisplayClick);
            _bShowHeader.MouseClick += new MouseEventHandler(_switchDisplayClick);
            _bShowImage.MouseClick += new MouseEventHandler(_bShowImage_MouseClick);

            _bSetLogo.MouseClick += new MouseEventHandler(_bSetLogo_MouseClick);
            _bHideLogo.MouseClick += new MouseEventHandler(_bHideLogo_MouseClick);
            _bRemoveSite.MouseClick += new MouseEventHandler(_bRemoveSite_MouseClick);
            _bChangeTemplate.MouseClick += new MouseEventHandler(_bChangeTemplate_MouseClick);
            _bSaveTemplate.MouseClick += new MouseEventHandler(_bSaveTemplate_MouseClick);
        

            _bHideLogo.setSelected(_report.HideLogo);


            // Moves keyboard focus to the content panel rather than the first button.
            _pContent.Focus();
        }

        void _bChangeTemplate_MouseClick(object sender, MouseEventArgs e)
        {
            // Clicking No returns before any file dialog or rebuild takes place.
            if(MessageBox.Show("You are about to change report template." +
       "This may cause some data loss if report attribute count doesn't match current template." +
       "\r\nDo you want to continue?", "Template Change", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == 
       DialogResult.No)
            {
                return;
            }

            string fileName = "";
            try
            {
                OpenFileDialog loadDialog = new OpenFileDialog();
                loadDialog.Title = "Select Report Ttemplate File";
                loadDialog.InitialDirectory = SAMainWnd.TEMPLATE_DIR;
                loadDialog.Filter = "Text Files (*.txt)|*.txt|All Files (*.*)|*.*";
                loadDialog.Multiselect = false;
                if (loadDialog.ShowDialog() == DialogResult.OK)
                {
                    fileName = loadDialog.FileName;
                }
            }
            catch { }


            if(fileName != null && fileName.Length > 0)
            {
                _report.importTemplate(fileName);
            }

            // Rebuild runs even when no file was chosen; the body is released before its removal
            // and disposal, and the header is disposed before buildReportHeaderEditor replaces the
            // field.
            _reportBody.release();
            _pContent.Controls.Clear();
            _reportBody.Dispose();
            _reportHeader.Dispose();

            _reportBody = new ReportContentsEditor(_report.Sites);
            buildReportHeaderEditor();
            // Resets the view buttons to match showContents, which always shows the contents view
            // after a rebuild.
            _bShowContents.setSelected(true);
            _bShowHeader.setSelected(false);
            showContents();
            // Re-syncs the toggle with HideLogo, which the imported template may have changed.
            _bHideLogo.setSelected(_report.HideLogo);
        }

        void _bRemoveSite_MouseClick(object sender, MouseEventArgs e)
        {
            // Nothing is removed when the report has no sites or no site is active in the editor.
            if (_report.Sites.Count == 0 || _reportBody.ActiveSite == null)
            {
                return;
            }
            // ActiveSite is turned into the site object through _report.getSite, and the editor
            // performs the removal.
            _reportBody.removeSite(_report.getSite(_reportBody.ActiveSite));
        }

        void _bSaveTemplate_MouseClick(object sender, MouseEventArgs e)
        {
            
            SaveFileDialog saveDialog = new SaveFileDialog();
            saveDialog.InitialDirectory = SAMainWnd.TEMPLATE_DIR;
            saveDialog.FileName = "Report_Template.txt";
            saveDialog.Filter = "Text Files (*.txt)|*.txt|All Files (*.*)|*.*";
            
            if (saveDialog.ShowDialog() == DialogResult.OK)
            {
                // A blank or whitespace-only name skips saving.
                if (saveDialog.FileName.Trim().Length > 0)
                {
                    _report.saveTemplate(saveDialog.FileName);
                }
            }
        }



        void _bMapsExport_MouseClick(object sender, MouseEventArgs e)
        {
           
        }



        /// <summary>
        /// _bCreateReport_MouseClick
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void _bCreateReport_MouseClick(object sender, MouseEventArgs e)
        {

            string report = _report.createReport(null);
            if (report != null)
            {
                System.Diagnostics.Process.Start(report);
            }
        }

        void _bHideLogo_MouseClick(object sender, MouseEventArgs e)
        {
            // The button has already toggled by the time MouseClick fires, so its new selected
            // state becomes the report's HideLogo flag.
            _report.HideLogo = _bHideLogo.IsSelected;
        }

        /// <summary>
        /// _bSetLogo_MouseClick
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void _bSetLogo_MouseClick(object sender, MouseEventArgs e)
        {
            OpenFileDialog loadDialog = new OpenFileDialog();
            // Starts browsing in a folder named after the application inside the user's documents
            // folder.
            loadDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\" + AppRes.AppName;

         
            ImageCodecInfo[] codecs = ImageCodecInfo.GetImageEncoders();

         
            String separator = String.Empty;
            int fileTypesIdx = 0;
            foreach (ImageCodecInfo codec in codecs)
            {
         
                // Drops the first eight characters of the encoder name, turns "Codec" into "Files"
                // and trims, producing a filter label followed by the encoder's extension list.
                String codecName = codec.CodecName.Substring(8).Replace("Codec", "Files").Trim();
                loadDialog.Filter = String.Format("{0}{1}{2} ({3})|{3}", loadDialog.Filter, 
                    separator, codecName, codec.FilenameExtension);
                // The counter stops growing once a PNG entry is in the filter string; if PNG is
                // the third encoder, it ends at 2.
                if (!loadDialog.Filter.Contains("PNG")) fileTypesIdx++;
                separator = "|";
            }

            loadDialog.Filter = String.Format("{0}{1}{2} ({3})|{3}", loadDialog.Filter,
                    separator, "All Files", "*.*");

            // FilterIndex is one-based, so in that example a counter of 2 selects entry 3, the PNG
            // entry; without a PNG encoder it points at the trailing All Files entry.
            loadDialog.FilterIndex = fileTypesIdx+1; //preselect PNG file type

            if (loadDialog.ShowDialog() == DialogResult.OK)
            {
                // Only a confirmed dialog loads a logo; cancelling leaves the current logo in
                // place.
                _report.loadLogo(loadDialog.FileName);
            }
        }

        void _bShowImage_MouseClick(object sender, MouseEventArgs e)
        {
            // Controls[0] is the view on display. The header view shows the logo, and any other
            // view shows the active site's image, if a site is selected.
            if (_pContent.Controls[0].Equals(_reportHeader))
            {
                ImageViewer iv = new ImageViewer(AppRes.AppName + " Report Logo", _report.Logo);
                iv.ShowDialog();

            }
            else if (_reportBody.ActiveSite != null)
            {
                // The dialog title uses the active site's string form, and the image comes from
                // the matching site object in the report.
                ImageViewer iv = new ImageViewer(_reportBody.ActiveSite + " Spectrum Image",
                    _report.getSite(_reportBody.ActiveSite).Image);
                iv.ShowDialog();
            }
        }

        /// <summary>
        /// _switchDisplayClick
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void _switchDisplayClick(object sender, MouseEventArgs e)
        {
            // Defaults to the contents view; only the Header button's sender chooses the header
            // view.
            Control display = _reportBody;
            if (sender.Equals(_bShowHeader))
            {
                _bShowContents.setSelected(false);
                display = _reportHeader;

                // The Image button's meaning follows the view, so its tooltip is switched along
                // with it.
                _toolTip.SetToolTip(_bShowImage, "View header logo image");
            }
            else
            {
                _bShowHeader.setSelected(false);
                _toolTip.SetToolTip(_bShowImage, "View site spectrum image");
            }

            // Resized on every switch so a view that was hidden while the window was resized still
            // fits the panel.
            display.Width = _pContent.Width - 2 * SMR.GUI_MARGIN;
            display.Height = _pContent.Height - 2 * SMR.GUI_MARGIN;
            if (_pContent.Controls.Count > 0)
            {
                // Swapping Controls[0] keeps a single view in the panel; clicking the view already
                // shown changes nothing.
                if (!_pContent.Controls[0].Equals(display))
                {
                    _pContent.Controls.RemoveAt(0);
                    _pContent.Controls.Add(display);
                }
            }
            else
            {
                _pContent.Controls.Add(display);
            }
        }

        /// <summary>
        /// showContents
        /// </summary>
        private void showContents()
        {
            // Anchoring all four sides makes the contents view grow and shrink with the window
            // after this initial sizing.
            _reportBody.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            _reportBody.Width = _pContent.Width - 2 * SMR.GUI_MARGIN;
            _reportBody.Height = _pContent.Height - 2 * SMR.GUI_MARGIN;
            _pContent.Controls.Add(_reportBody); 
        }

        /// <summary>
        /// buildReportHeaderEditor
        /// </summary>
        private void buildReportHeaderEditor()
        {
            // _reportHeader scrolls and holds exactly one inner panel at Controls[0].
            // addHeaderField_MouseClick and FormClosing reach the field controls through that index.
            _reportHeader = new Panel();
            _reportHeader.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            _reportHeader.Location = new Point(0, 0);
            _reportHeader.Width = _pContent.Width - 2 * SMR.GUI_MARGIN;
            _reportHeader.Height = _pContent.Height - 2 * SMR.GUI_MARGIN;


            _reportHeader.AutoScroll = true;
            _reportHeader.VerticalScroll.Visible = true;

            Panel panel = new Panel();
            // Inner panel is narrower than the scroller by three margins, leaving room beside it
            // for the vertical scrollbar.
            panel.Width = _reportHeader.Width - 3 * SMR.GUI_MARGIN;
            panel.Location = new Point(SMR.GUI_MARGIN, 2 * SMR.GUI_MARGIN-1);
            panel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
           
            int y = 0;

            foreach (SMR_ATTR attr in _report.Header)
            {
                SiteAttributeControl sac = new SiteAttributeControl(_report.Header, attr);
                sac.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
                sac.Width = panel.Width;
                sac.Location = new Point(0, y);

                panel.Controls.Add(sac);

                // Fields stack downward, each placed one control height plus one margin below the
                // previous field.
                y += sac.Height + SMR.GUI_MARGIN;
            }

            Control ctrl = ReportContentsEditor.createAddAttributeButton();
            // Add button is centred horizontally just below the last field.
            ctrl.Location = new Point(panel.Width / 2 - ctrl.Width / 2,y);
            ctrl.MouseClick += new MouseEventHandler(addHeaderField_MouseClick);
            panel.Controls.Add(ctrl);

            // Count minus one excludes the add button, so with 3 fields 30 high and a margin of 5
            // the height is 3 × 35 + 80 = 185; the 80 leaves room for the button.
            panel.Height = (panel.Controls.Count - 1) * (panel.Controls[0].Height + SMR.GUI_MARGIN)+80;
            _reportHeader.Controls.Add(panel);
            
        }

        /// <summary>
        /// addHeaderField_MouseClick
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void addHeaderField_MouseClick(object sender, MouseEventArgs e)
        {
            // A new empty header attribute is appended to the report first, and the new control
            // below is bound to that last entry.
            _report.addHeaderField("","");

            Control ctrlAdd = null;
            // The add button is found by type, since it is the only SA_Button among the header
            // fields.
            foreach (Control c in _reportHeader.Controls[0].Controls)
            {
                if (c is SA_Button)
                {
                    ctrlAdd = c;
                    break;
                }
            }

            SiteAttributeControl sac =
                new SiteAttributeControl(_report.Header, _report.Header[_report.Header.Count - 1]);
            sac.Width = _reportHeader.Controls[0].Width;
            sac.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            sac.Location = new Point(0, 0);
            _reportHeader.Controls[0].Controls.Add(sac);

            foreach (Control c in _reportHeader.Controls[0].Controls)
            {
                if (c is SiteAttributeControl)
                {
                    ((SiteAttributeControl)c).refreshAttr();
                }
            }

            // Count minus one is the number of field controls now present, so the button moves one
            // row further down.
            ctrlAdd.Location = new Point(
                    _reportHeader.Controls[0].Width /2 - ctrlAdd.Width/2,
                    (_reportHeader.Controls[0].Controls.Count - 1) * 
                    (sac.Height + SMR.GUI_MARGIN));

                // Same height formula as buildReportHeaderEditor, so the inner panel grows by one
                // row per added field.
                _reportHeader.Controls[0].Height = 
                    (_reportHeader.Controls[0].Controls.Count - 1) * 
                    (_reportHeader.Controls[0].Controls[0].Height + SMR.GUI_MARGIN)+80;

                // Scrolls to the bottom so the newly added field and the button are visible.
                _reportHeader.VerticalScroll.Value = _reportHeader.VerticalScroll.Maximum;
                _reportHeader.Refresh();


                
        }
        #endregion Construction and Setup

        #region Form Events
        /// <summary>
        /// SM_Report_Form_FormClosing
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SM_Report_Form_FormClosing(object sender, FormClosingEventArgs e)
        {
           
            // Releases the contents editor, then each header field control, when the window
            // closes.
            _reportBody.release();

            // The guard skips the loop if the header panel has no inner panel.
            if (_reportHeader.Controls.Count > 0)
            {
                foreach (Control c in _reportHeader.Controls[0].Controls)
                {
                    if (c is SiteAttributeControl)
                    {
                        ((SiteAttributeControl)c).release();
                    }
                }
            }

            // Forces a collection immediately after the editor controls have been released.
            GC.Collect();
        }
        #endregion Form Events

        #region Construction and Setup

        /// <summary>
        /// Dispose
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Disposes designer-held components only during explicit disposal; the base call then
            // disposes the form and its child controls.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// InitializeComponent
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SM_Report_Form));
            this._pControls = new System.Windows.Forms.Panel();
            this._bChangeTemplate = new SpectrumAnalyzerControl.SA_Button();
            this._bRemoveSite = new SpectrumAnalyzerControl.SA_Button();
            this._bSaveTemplate = new SpectrumAnalyzerControl.SA_Button();
            this._bHideLogo = new SpectrumAnalyzerControl.SA_Button();
            this._bSetLogo = new SpectrumAnalyzerControl.SA_Button();
            this._bShowImage = new SpectrumAnalyzerControl.SA_Button();
            this._pViewButtons = new System.Windows.Forms.Panel();
            this._bShowHeader = new SpectrumAnalyzerControl.SA_Button();
            this._bShowContents = new SpectrumAnalyzerControl.SA_Button();
            this._pContent = new System.Windows.Forms.Panel();
            this._pControls.SuspendLayout();
            this._pViewButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // _pControls
            // 
            this._pControls.AutoScroll = true;
            this._pControls.Controls.Add(this._bChangeTemplate);
            this._pControls.Controls.Add(this._bRemoveSite);
            this._pControls.Controls.Add(this._bSaveTemplate);
            this._pControls.Controls.Add(this._bHideLogo);
            this._pControls.Controls.Add(this._bSetLogo);
            this._pControls.Controls.Add(this._bShowImage);
            this._pControls.Controls.Add(this._pViewButtons);
            this._pControls.Location = new System.Drawing.Point(2, 3);
            this._pControls.Name = "_pControls";
            this._pControls.Size = new System.Drawing.Size(977, 105);
            this._pControls.TabIndex = 1;
            // 
            // _bChangeTemplate
            // 
            this._bChangeTemplate.BackColor = System.Drawing.Color.Transparent;
            this._bChangeTemplate.BackgroundHover = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_hover;
            this._bChangeTemplate.BackgroundIdle = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_idle;
            this._bChangeTemplate.BackgroundPressed = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_down;
            this._bChangeTemplate.BackgroundSelected = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_selected;
            this._bChangeTemplate.DeselectAllowed = false;
            this._bChangeTemplate.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(186)));
            this._bChangeTemplate.IdleColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this._bChangeTemplate.IdleIcon = null;
            this._bChangeTemplate.Location = new System.Drawing.Point(485, 7);
            this._bChangeTemplate.Margin = new System.Windows.Forms.Padding(0);
            this._bChangeTemplate.Name = "_bChangeTemplate";
            this._bChangeTemplate.OverlayImages = new System.Drawing.Image[0];
            this._bChangeTemplate.SelectedColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(180)))), ((int)(((byte)(187)))));
            this._bChangeTemplate.SelectedIcon = null;
            this._bChangeTemplate.Size = new System.Drawing.Size(75, 75);
            this._bChangeTemplate.TabIndex = 20;
            this._bChangeTemplate.Togglable = false;
            // 
            // _bRemoveSite
            // 
            this._bRemoveSite.BackColor = System.Drawing.Color.Transparent;
            this._bRemoveSite.BackgroundHover = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_hover;
            this._bRemoveSite.BackgroundIdle = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_idle;
            this._bRemoveSite.BackgroundPressed = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_down;
            this._bRemoveSite.BackgroundSelected = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_selected;
            this._bRemoveSite.DeselectAllowed = false;
            this._bRemoveSite.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(186)));
            this._bRemoveSite.IdleColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this._bRemoveSite.IdleIcon = null;
            this._bRemoveSite.Location = new System.Drawing.Point(406, 7);
            this._bRemoveSite.Margin = new System.Windows.Forms.Padding(0);
            this._bRemoveSite.Name = "_bRemoveSite";
            this._bRemoveSite.OverlayImages = new System.Drawing.Image[0];
            this._bRemoveSite.SelectedColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(180)))), ((int)(((byte)(187)))));
            this._bRemoveSite.SelectedIcon = null;
            this._bRemoveSite.Size = new System.Drawing.Size(75, 75);
            this._bRemoveSite.TabIndex = 19;
            this._bRemoveSite.Togglable = false;
            // 
            // _bSaveTemplate
            // 
            this._bSaveTemplate.BackColor = System.Drawing.Color.Transparent;
            this._bSaveTemplate.BackgroundHover = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_hover;
            this._bSaveTemplate.BackgroundIdle = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_idle;
            this._bSaveTemplate.BackgroundPressed = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_down;
            this._bSaveTemplate.BackgroundSelected = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_selected;
            this._bSaveTemplate.DeselectAllowed = false;
            this._bSaveTemplate.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(186)));
            this._bSaveTemplate.IdleColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this._bSaveTemplate.IdleIcon = null;
            this._bSaveTemplate.Location = new System.Drawing.Point(564, 7);
            this._bSaveTemplate.Margin = new System.Windows.Forms.Padding(0);
            this._bSaveTemplate.Name = "_bSaveTemplate";
            this._bSaveTemplate.OverlayImages = new System.Drawing.Image[0];
            this._bSaveTemplate.SelectedColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(180)))), ((int)(((byte)(187)))));
            this._bSaveTemplate.SelectedIcon = null;
            this._bSaveTemplate.Size = new System.Drawing.Size(75, 75);
            this._bSaveTemplate.TabIndex = 18;
            this._bSaveTemplate.Togglable = false;
            // 
            // _bHideLogo
            // 
            this._bHideLogo.BackColor = System.Drawing.Color.Transparent;
            this._bHideLogo.BackgroundHover = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_hover;
            this._bHideLogo.BackgroundIdle = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_idle;
            this._bHideLogo.BackgroundPressed = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_down;
            this._bHideLogo.BackgroundSelected = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_selected;
            this._bHideLogo.DeselectAllowed = false;
            this._bHideLogo.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(186)));
            this._bHideLogo.IdleColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this._bHideLogo.IdleIcon = null;
            this._bHideLogo.Location = new System.Drawing.Point(327, 7);
            this._bHideLogo.Margin = new System.Windows.Forms.Padding(0);
            this._bHideLogo.Name = "_bHideLogo";
            this._bHideLogo.OverlayImages = new System.Drawing.Image[0];
            this._bHideLogo.SelectedColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(180)))), ((int)(((byte)(187)))));
            this._bHideLogo.SelectedIcon = null;
            this._bHideLogo.Size = new System.Drawing.Size(75, 75);
            this._bHideLogo.TabIndex = 15;
            this._bHideLogo.Togglable = false;
            // 
            // _bSetLogo
            // 
            this._bSetLogo.BackColor = System.Drawing.Color.Transparent;
            this._bSetLogo.BackgroundHover = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_hover;
            this._bSetLogo.BackgroundIdle = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_idle;
            this._bSetLogo.BackgroundPressed = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_down;
            this._bSetLogo.BackgroundSelected = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_selected;
            this._bSetLogo.DeselectAllowed = false;
            this._bSetLogo.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(186)));
            this._bSetLogo.IdleColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this._bSetLogo.IdleIcon = null;
            this._bSetLogo.Location = new System.Drawing.Point(248, 7);
            this._bSetLogo.Margin = new System.Windows.Forms.Padding(0);
            this._bSetLogo.Name = "_bSetLogo";
            this._bSetLogo.OverlayImages = new System.Drawing.Image[0];
            this._bSetLogo.SelectedColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(180)))), ((int)(((byte)(187)))));
            this._bSetLogo.SelectedIcon = null;
            this._bSetLogo.Size = new System.Drawing.Size(75, 75);
            this._bSetLogo.TabIndex = 14;
            this._bSetLogo.Togglable = false;
            // 
            // _bShowImage
            // 
            this._bShowImage.BackColor = System.Drawing.Color.Transparent;
            this._bShowImage.BackgroundHover = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_hover;
            this._bShowImage.BackgroundIdle = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_idle;
            this._bShowImage.BackgroundPressed = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_down;
            this._bShowImage.BackgroundSelected = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_selected;
            this._bShowImage.DeselectAllowed = false;
            this._bShowImage.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(186)));
            this._bShowImage.IdleColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this._bShowImage.IdleIcon = null;
            this._bShowImage.Location = new System.Drawing.Point(169, 7);
            this._bShowImage.Margin = new System.Windows.Forms.Padding(0);
            this._bShowImage.Name = "_bShowImage";
            this._bShowImage.OverlayImages = new System.Drawing.Image[0];
            this._bShowImage.SelectedColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(180)))), ((int)(((byte)(187)))));
            this._bShowImage.SelectedIcon = null;
            this._bShowImage.Size = new System.Drawing.Size(75, 75);
            this._bShowImage.TabIndex = 13;
            this._bShowImage.Togglable = false;
            // 
            // _pViewButtons
            // 
            this._pViewButtons.AutoScroll = true;
            this._pViewButtons.Controls.Add(this._bShowHeader);
            this._pViewButtons.Controls.Add(this._bShowContents);
            this._pViewButtons.Location = new System.Drawing.Point(3, 3);
            this._pViewButtons.Name = "_pViewButtons";
            this._pViewButtons.Size = new System.Drawing.Size(165, 83);
            this._pViewButtons.TabIndex = 2;
            // 
            // _bShowHeader
            // 
            this._bShowHeader.BackColor = System.Drawing.Color.Transparent;
            this._bShowHeader.BackgroundHover = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_hover;
            this._bShowHeader.BackgroundIdle = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_idle;
            this._bShowHeader.BackgroundPressed = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_down;
            this._bShowHeader.BackgroundSelected = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_selected;
            this._bShowHeader.DeselectAllowed = false;
            this._bShowHeader.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(186)));
            this._bShowHeader.IdleColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this._bShowHeader.IdleIcon = null;
            this._bShowHeader.Location = new System.Drawing.Point(86, 4);
            this._bShowHeader.Margin = new System.Windows.Forms.Padding(0);
            this._bShowHeader.Name = "_bShowHeader";
            this._bShowHeader.OverlayImages = new System.Drawing.Image[0];
            this._bShowHeader.SelectedColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(180)))), ((int)(((byte)(187)))));
            this._bShowHeader.SelectedIcon = null;
            this._bShowHeader.Size = new System.Drawing.Size(75, 75);
            this._bShowHeader.TabIndex = 14;
            this._bShowHeader.Togglable = false;
            // 
            // _bShowContents
            // 
            this._bShowContents.BackColor = System.Drawing.Color.Transparent;
            this._bShowContents.BackgroundHover = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_hover;
            this._bShowContents.BackgroundIdle = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_idle;
            this._bShowContents.BackgroundPressed = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_down;
            this._bShowContents.BackgroundSelected = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_selected;
            this._bShowContents.DeselectAllowed = false;
            this._bShowContents.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(186)));
            this._bShowContents.IdleColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this._bShowContents.IdleIcon = null;
            this._bShowContents.Location = new System.Drawing.Point(6, 4);
            this._bShowContents.Margin = new System.Windows.Forms.Padding(0);
            this._bShowContents.Name = "_bShowContents";
            this._bShowContents.OverlayImages = new System.Drawing.Image[0];
            this._bShowContents.SelectedColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(180)))), ((int)(((byte)(187)))));
            this._bShowContents.SelectedIcon = null;
            this._bShowContents.Size = new System.Drawing.Size(75, 75);
            this._bShowContents.TabIndex = 13;
            this._bShowContents.Togglable = false;
            // 
            // _pContent
            // 
            this._pContent.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._pContent.AutoScroll = true;
            this._pContent.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._pContent.Location = new System.Drawing.Point(3, 114);
            this._pContent.Name = "_pContent";
            this._pContent.Size = new System.Drawing.Size(977, 497);
            this._pContent.TabIndex = 2;
            // 
            // SM_Report_Form
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(30)))), ((int)(((byte)(30)))), ((int)(((byte)(30)))));
            this.ClientSize = new System.Drawing.Size(984, 612);
            this.Controls.Add(this._pContent);
            this.Controls.Add(this._pControls);
            this.DoubleBuffered = true;
            this.Icon = global::SpectrumAnalyzerControl.AppRes.AppIcon;
            this.MinimumSize = new System.Drawing.Size(700, 300);
            this.Name = "SM_Report_Form";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Report Editor";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SM_Report_Form_FormClosing);
            this._pControls.ResumeLayout(false);
            this._pViewButtons.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion Construction and Setup

       
    }
}
