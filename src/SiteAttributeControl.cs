/*
 * A row editor for one report field (SMR_ATTR), meant to be stacked with sibling rows inside a
 * shared parent control. It works in one of two modes, chosen by the constructor. In site mode,
 * edits go through SMR_SITE methods, and the site's PropertyChanged event re-renders the row. In
 * list mode, edits change the attribute objects and the list directly. refreshAttr positions the
 * row by its index in the backing list, resizes the parent and removes the row once its field has
 * left the list. Move and remove refresh every sibling row so the positions stay in step with the
 * list order.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using System.Drawing;

namespace SpectrumAnalyzerControl
{
    public class SiteAttributeControl : UserControl
    {
        /// <summary>
        /// The field this row shows; in site mode it is looked up by tag through the site.
        /// </summary>
        private SMR_ATTR _attr;
        private SMR_SITE _site;
        /// <summary>
        /// Backing list used only in list mode; in site mode it stays null and the site's Fields
        /// list is used instead.
        /// </summary>
        private List<SMR_ATTR> _attributeList;
        private ToolTip _toolTip;

        private System.ComponentModel.IContainer components;
        private Label _lTag;
        private TextBox _tbName;
        private Label _lName;
        private Label _lValue;
        private TextBox _tbValue;
        private SA_Button _bEnableField;
        private SA_Button _bRemove;
        private SA_Button _bMoveDown;
        private SA_Button _bMoveUp;
        private TableLayoutPanel _tlpAttrContent;

        /// <summary>
        /// Site-mode constructor; the PropertyChanged subscription keeps the row alive with the
        /// site until release() is called.
        /// </summary>
        public SiteAttributeControl(SMR_SITE site, String attribute)
        {
            _site = site;
            _attr = site.getField(attribute);

            InitializeComponent();
            DoubleBuffered = true;
            // setButtons and refreshAttr write to child controls, so they must run after
            // InitializeComponent.
            setButtons();
            refreshAttr();
            setTooltips();

            _site.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(_site_PropertyChanged);
            
        }

        /// <summary>
        /// A new delegate for the same method and target unsubscribes the handler added in the
        /// constructor. List-mode rows have no site and nothing to unsubscribe.
        /// </summary>
        public void release()
        { if (_site != null) _site.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(_site_PropertyChanged); }

        private void setTooltips()
        {

            _toolTip = new ToolTip();

            // Set up the delays for the ToolTip.
            _toolTip.AutoPopDelay = 5000;
            _toolTip.InitialDelay = 500;
            _toolTip.ReshowDelay = 500;

            _toolTip.SetToolTip(this._bEnableField, "If Enabled : \"" + _attr.TAG + "\" field will be added to the report output");
            _toolTip.SetToolTip(this._bMoveDown, "Move field down by one row");
            _toolTip.SetToolTip(this._bMoveUp, "Move field up by one row");
            _toolTip.SetToolTip(this._bRemove, "Remove \"" + _attr.TAG + "\" field from template");
        }

        public SMR_ATTR Attr
        {
            get{return _attr;}
        }

        /// <summary>
        /// List-mode constructor: no site subscription and no tooltips.
        /// </summary>
        public SiteAttributeControl(List<SMR_ATTR> attributes, SMR_ATTR attribute)
        {
            _attr = attribute;
            _attributeList = attributes;

            InitializeComponent();
            DoubleBuffered = true;
            setButtons();
            refreshAttr();
        }

        private void _site_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            refreshAttr();
        }

        private void setButtons()
        {
            this._bEnableField.Text = "Enable";
            this._bEnableField.Togglable = true;
            this._bEnableField.DeselectAllowed = true;
            this._bEnableField.setSelected(_attr.Enabled);

            // Only tags containing one of the custom prefixes get a remove button; other fields
            // cannot be removed.
            if (!_attr.TAG.Contains(SMR.CUSTOM_FIELD_PREFIX) &&
                !_attr.TAG.Contains(SMR.CUSTOM_HEADER_FIELD_PREFIX))
            {
                this._bRemove.Enabled = false;
                this._bRemove.Visible = false;
            }            
        }

        public void refreshAttr()
        {
            List<SMR_ATTR> l = _site != null ? _site.Fields : _attributeList;

            // A row whose field has left the list releases its site, removes itself from its
            // parent and skips the rest.
            if (!l.Contains(_attr) && this.Parent != null)
            {
                release();
                this.Parent.Controls.Remove(this);
                return;
            }
            
            
            this._lTag.Text = _attr.TAG;
            this._tbName.Text = _attr.Name;
            this._tbValue.Text = _attr.Value;
            this._tbName.Enabled = _attr.Enabled;
            this._tbValue.Enabled = _attr.Enabled;
            this._tbValue.ReadOnly = !_attr.Editable;

            this._lTag.ForeColor = _attr.Enabled ? Color.FromArgb(0, 180, 187) : Color.Silver;
            this.BackColor = _attr.Enabled ? Color.FromArgb(30, 30, 30) : Color.FromArgb(40, 40, 40);

            // Rows are laid out top to bottom by list index; index 2 with Height 104 gives Y = 2 ×
            // (104 + GUI_MARGIN).
            this.Location = new Point(this.Location.X, l.IndexOf(_attr) * (this.Height + SMR.GUI_MARGIN));

            if (this.Parent != null)
            { this.Parent.Height = l.Count * (this.Height + SMR.GUI_MARGIN) + 80; }

            // Down is disabled on the last row and always for the Title field.
            if (l.IndexOf(_attr) == l.Count - 1 || _attr.TAG == ReportObjectField.Title.ToString())
            { this._bMoveDown.Enabled = false; }
            else
            { this._bMoveDown.Enabled = true; }

            // Up is disabled for indexes 0 and 1, so nothing can move above the first entry.
            if (l.IndexOf(_attr) < 2)
            { this._bMoveUp.Enabled = false; }
            else
            { this._bMoveUp.Enabled = true; }
        }

        private void _bRemove_MouseClick(object sender, MouseEventArgs e)
        {
            List<SMR_ATTR> l = _site != null ? _site.Fields : _attributeList;

            // The parent is captured first because Controls.Remove detaches this row and clears
            // Parent.
            Control p = this.Parent;
            

            // Site mode removes the field through the report by tag; list mode removes the object
            // from the list.
            if (_site != null)
            { _site.Report.removeSiteField(_attr.TAG); }
            else
            { l.Remove(this._attr); }

            p.Controls.Remove(this);

            // Remaining rows re-read their index to close the gap. Any SA_Button in the parent is
            // centred and placed at slot (Controls.Count - 1), which is below the last row when it
            // is the only non-row child.
            foreach (Control c in p.Controls)
            {
                if (c is SiteAttributeControl && !c.Equals(this))
                { ((SiteAttributeControl)c).refreshAttr();}

                if (c is SA_Button)
                { c.Location = new Point(p.Width / 2 - c.Width / 2, (p.Controls.Count - 1) * (this.Height + SMR.GUI_MARGIN)); }
            }
        }

        private void _bMoveDown_MouseClick(object sender, MouseEventArgs e)
        {
            moveAttr(+1);
        }

        private void _bMoveUp_MouseClick(object sender, MouseEventArgs e)
        {
            moveAttr(-1);
        }

        /// <summary>
        /// to is +1 or -1. For example, i = 2 and to = -1 removes the field and reinserts it at
        /// index 1. Every row is then refreshed so the positions and button states follow the new
        /// order.
        /// </summary>
        private void moveAttr(int to)
        {
            List<SMR_ATTR> l = _site != null ? _site.Fields : _attributeList;

            int i = l.IndexOf(_attr);

            if ((i < l.Count - 1 && to > 0) || (i > 0 && to < 0))
            {
                l.Remove(_attr);
                l.Insert(i + to, _attr);

                foreach (Control c in this.Parent.Controls)
                {
                    if (c is SiteAttributeControl)
                    { ((SiteAttributeControl)c).refreshAttr(); }
                }
            }
        }

        private void _bEnableField_MouseClick(object sender, MouseEventArgs e)
        {
            // List mode flips the flag and redraws itself. In site mode, enableField is expected
            // to raise PropertyChanged, which calls refreshAttr.
            if (_site == null)
            {
                _attr.Enabled = !_attr.Enabled;
                refreshAttr();
                return;
            }

            _site.enableField(_attr.TAG, !_attr.Enabled);
        }

        private void _tbValue_TextChanged(object sender, EventArgs e)
        {
            if (_site != null)
            {
                // A rejected non-blank value turns the box dark red; blank text is shown white
                // even if the site rejects it.
                if (!_site.setFieldValue(_attr.TAG, _tbValue.Text) && _tbValue.Text.Trim().Length > 0)
                {
                    _tbValue.BackColor = Color.DarkRed;
                    return;
                }

                _tbValue.BackColor = Color.White;
                return;
            }

            _attr.Value = _tbValue.Text;
        }

        private void _tbName_TextChanged(object sender, EventArgs e)
        {
            _attr.Name = _tbName.Text;
        }

        /// <summary>
        /// Clicking the row background or a label moves focus to an ancestor, taking it off the
        /// text boxes.
        /// </summary>
        private void SiteAttributeControl_Click(object sender, EventArgs e)
        {
            if (this.Parent != null)
            {this.Parent.Focus();}
        }

        private void label_Click(object sender, EventArgs e)
        {
            if (this.Parent.Parent != null)
            { this.Parent.Parent.Focus(); }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this._lTag = new Label();
            this._tbName = new TextBox();
            this._lName = new Label();
            this._lValue = new Label();
            this._tbValue = new TextBox();
            this._tlpAttrContent = new TableLayoutPanel();
            this._bMoveDown = new SA_Button();
            this._bMoveUp = new SA_Button();
            this._bRemove = new SA_Button();
            this._bEnableField = new SA_Button();
            this._tlpAttrContent.SuspendLayout();
            this.SuspendLayout();
            // 
            // _lTag
            // 
            this._lTag.AutoSize = true;
            this._lTag.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(186)));
            this._lTag.ForeColor = Color.FromArgb(0, 180, 187);
            this._lTag.Location = new Point(5, 4);
            this._lTag.Name = "_lTag";
            this._lTag.Size = new Size(218, 20);
            this._lTag.TabIndex = 0;
            this._lTag.Text = "Custom_Header_Field_99";
            this._lTag.Click += new EventHandler(this.label_Click);
            // 
            // _tbName
            // 
            this._tbName.Dock = DockStyle.Fill;
            this._tbName.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(186)));
            this._tbName.Location = new Point(3, 23);
            this._tbName.Multiline = true;
            this._tbName.Name = "_tbName";
            this._tbName.ScrollBars = ScrollBars.Vertical;
            this._tbName.Size = new Size(200, 47);
            this._tbName.TabIndex = 1;
            this._tbName.TextChanged += new EventHandler(this._tbName_TextChanged);
            // 
            // _lName
            // 
            this._lName.AutoSize = true;
            this._lName.Dock = DockStyle.Fill;
            this._lName.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(186)));
            this._lName.ForeColor = Color.Silver;
            this._lName.Location = new Point(3, 0);
            this._lName.Name = "_lName";
            this._lName.Size = new Size(200, 20);
            this._lName.TabIndex = 3;
            this._lName.Text = "Name";
            this._lName.TextAlign = ContentAlignment.MiddleCenter;
            this._lName.Click += new EventHandler(this.label_Click);
            // 
            // _lValue
            // 
            this._lValue.AutoSize = true;
            this._lValue.Dock = DockStyle.Fill;
            this._lValue.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(186)));
            this._lValue.ForeColor = Color.Silver;
            this._lValue.Location = new Point(209, 0);
            this._lValue.Name = "_lValue";
            this._lValue.Size = new Size(201, 20);
            this._lValue.TabIndex = 4;
            this._lValue.Text = "Value";
            this._lValue.TextAlign = ContentAlignment.MiddleCenter;
            this._lValue.Click += new EventHandler(this.label_Click);
            // 
            // _tbValue
            // 
            this._tbValue.Dock = DockStyle.Fill;
            this._tbValue.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(186)));
            this._tbValue.Location = new Point(209, 23);
            this._tbValue.Multiline = true;
            this._tbValue.Name = "_tbValue";
            this._tbValue.ScrollBars = ScrollBars.Vertical;
            this._tbValue.Size = new Size(201, 47);
            this._tbValue.TabIndex = 5;
            this._tbValue.TextChanged += new EventHandler(this._tbValue_TextChanged);
            // 
            // _tlpAttrContent
            // 
            this._tlpAttrContent.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right)));
            this._tlpAttrContent.ColumnCount = 2;
            this._tlpAttrContent.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            this._tlpAttrContent.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            this._tlpAttrContent.Controls.Add(this._lName, 0, 0);
            this._tlpAttrContent.Controls.Add(this._tbName, 0, 1);
            this._tlpAttrContent.Controls.Add(this._tbValue, 1, 1);
            this._tlpAttrContent.Controls.Add(this._lValue, 1, 0);
            this._tlpAttrContent.Location = new Point(3, 27);
            this._tlpAttrContent.Name = "_tlpAttrContent";
            this._tlpAttrContent.RowCount = 2;
            this._tlpAttrContent.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            this._tlpAttrContent.RowStyles.Add(new RowStyle());
            this._tlpAttrContent.Size = new Size(413, 73);
            this._tlpAttrContent.TabIndex = 15;
            // 
            // _bMoveDown
            // 
            this._bMoveDown.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this._bMoveDown.BackColor = Color.Transparent;
            this._bMoveDown.BackgroundHover = Properties.Resources.btn_empty_hover;
            this._bMoveDown.BackgroundIdle = Properties.Resources.btn_empty_idle;
            this._bMoveDown.BackgroundPressed = Properties.Resources.btn_empty_down;
            this._bMoveDown.BackgroundSelected = Properties.Resources.btn_empty_selected;
            this._bMoveDown.DeselectAllowed = false;
            this._bMoveDown.Font = new Font("Microsoft Sans Serif", 20.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(186)));
            this._bMoveDown.IdleColor = Color.FromArgb(255, 255, 255);
            this._bMoveDown.IdleIcon = Properties.Resources.btn_down_icon_normal;
            this._bMoveDown.Location = new Point(500, 15);
            this._bMoveDown.Margin = new Padding(0);
            this._bMoveDown.Name = "_bMoveDown";
            this._bMoveDown.OverlayImages = new Image[0];
            this._bMoveDown.SelectedColor = Color.FromArgb(0, 180, 187);
            this._bMoveDown.SelectedIcon = Properties.Resources.btn_down_icon_selected;
            this._bMoveDown.Size = new Size(75, 75);
            this._bMoveDown.TabIndex = 14;
            this._bMoveDown.Togglable = false;
            this._bMoveDown.MouseClick += new MouseEventHandler(this._bMoveDown_MouseClick);
            // 
            // _bMoveUp
            // 
            this._bMoveUp.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this._bMoveUp.BackColor = Color.Transparent;
            this._bMoveUp.BackgroundHover = Properties.Resources.btn_empty_hover;
            this._bMoveUp.BackgroundIdle = Properties.Resources.btn_empty_idle;
            this._bMoveUp.BackgroundPressed = Properties.Resources.btn_empty_down;
            this._bMoveUp.BackgroundSelected = Properties.Resources.btn_empty_selected;
            this._bMoveUp.DeselectAllowed = false;
            this._bMoveUp.Font = new Font("Microsoft Sans Serif", 20.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(186)));
            this._bMoveUp.IdleColor = Color.FromArgb(255, 255, 255);
            this._bMoveUp.IdleIcon = Properties.Resources.btn_up_icon_normal;
            this._bMoveUp.Location = new Point(578, 15);
            this._bMoveUp.Margin = new Padding(0);
            this._bMoveUp.Name = "_bMoveUp";
            this._bMoveUp.OverlayImages = new Image[0];
            this._bMoveUp.SelectedColor = Color.FromArgb(0, 180, 187);
            this._bMoveUp.SelectedIcon = Properties.Resources.btn_up_icon_selected;
            this._bMoveUp.Size = new Size(75, 75);
            this._bMoveUp.TabIndex = 13;
            this._bMoveUp.Togglable = false;
            this._bMoveUp.MouseClick += new MouseEventHandler(this._bMoveUp_MouseClick);
            // 
            // _bRemove
            // 
            this._bRemove.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this._bRemove.BackColor = Color.Transparent;
            this._bRemove.BackgroundHover = Properties.Resources.btn_empty_hover;
            this._bRemove.BackgroundIdle = Properties.Resources.btn_empty_idle;
            this._bRemove.BackgroundPressed = Properties.Resources.btn_empty_down;
            this._bRemove.BackgroundSelected = Properties.Resources.btn_empty_selected;
            this._bRemove.DeselectAllowed = false;
            this._bRemove.Font = new Font("Microsoft Sans Serif", 20.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(186)));
            this._bRemove.IdleColor = Color.FromArgb(255, 255, 255);
            this._bRemove.IdleIcon = Properties.Resources.btn_markernone_icon_normal;
            this._bRemove.Location = new Point(656, 15);
            this._bRemove.Margin = new Padding(0);
            this._bRemove.Name = "_bRemove";
            this._bRemove.OverlayImages = new Image[0];
            this._bRemove.SelectedColor = Color.FromArgb(0, 180, 187);
            this._bRemove.SelectedIcon = Properties.Resources.btn_markernone_icon_selected;
            this._bRemove.Size = new Size(75, 75);
            this._bRemove.TabIndex = 12;
            this._bRemove.Togglable = false;
            this._bRemove.MouseClick += new MouseEventHandler(this._bRemove_MouseClick);
            // 
            // _bEnableField
            // 
            this._bEnableField.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this._bEnableField.BackColor = Color.Transparent;
            this._bEnableField.BackgroundHover = Properties.Resources.btn_empty_hover;
            this._bEnableField.BackgroundIdle = Properties.Resources.btn_empty_idle;
            this._bEnableField.BackgroundPressed = Properties.Resources.btn_empty_down;
            this._bEnableField.BackgroundSelected = Properties.Resources.btn_empty_selected;
            this._bEnableField.DeselectAllowed = false;
            this._bEnableField.Font = new Font("Microsoft Sans Serif", 14.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(186)));
            this._bEnableField.IdleColor = Color.FromArgb(255, 255, 255);
            this._bEnableField.IdleIcon = null;
            this._bEnableField.Location = new Point(422, 15);
            this._bEnableField.Margin = new Padding(0);
            this._bEnableField.Name = "_bEnableField";
            this._bEnableField.OverlayImages = new Image[0];
            this._bEnableField.SelectedColor = Color.FromArgb(0, 180, 187);
            this._bEnableField.SelectedIcon = null;
            this._bEnableField.Size = new Size(75, 75);
            this._bEnableField.TabIndex = 11;
            this._bEnableField.Togglable = false;
            this._bEnableField.MouseClick += new MouseEventHandler(this._bEnableField_MouseClick);
            // 
            // SiteAttributeControl
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.FromArgb(30, 30, 30);
            this.BorderStyle = BorderStyle.FixedSingle;
            this.Controls.Add(this._tlpAttrContent);
            this.Controls.Add(this._bMoveDown);
            this.Controls.Add(this._bMoveUp);
            this.Controls.Add(this._bRemove);
            this.Controls.Add(this._bEnableField);
            this.Controls.Add(this._lTag);
            this.Name = "SiteAttributeControl";
            this.Size = new Size(737, 104);
            this.Click += new EventHandler(this.SiteAttributeControl_Click);
            this._tlpAttrContent.ResumeLayout(false);
            this._tlpAttrContent.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
