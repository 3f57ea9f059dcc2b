using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using SpectrumAnalyzerControl.Properties;

namespace SpectrumAnalyzerControl
{
    /// <summary>
    /// ReportContentsEditor class provides a GUI component to edit report values
    /// </summary>
    public partial class ReportContentsEditor : UserControl
    {
        /// <summary>
        /// This is the caller's list; removeSite removes from it directly.
        /// </summary>
        List<SMR_SITE> _sites; // the reference of the list of sites
        /// <summary>
        /// Dictionary.Add throws on a repeated key, so site BaseNames must be unique. List box
        /// items are these same names.
        /// </summary>
        Dictionary<string, Control> _siteControls = new Dictionary<string, Control>(); // this maps the name of the site to its panel control

        #region Constructor
        /// <summary>
        /// The constructor fills the screen with fields
        /// </summary>
        /// <param name="sites"></param>
        public ReportContentsEditor(List<SMR_SITE> sites)
        {
            _sites = sites;
            this.DoubleBuffered = true;
            InitializeComponent();
            buildSiteGui();
            
        }
        #endregion

        /// <summary>
        /// The selected site. If none, null
        /// </summary>
        public string ActiveSite
        {
            get
            {
                if (_lbSites.SelectedIndex != -1)
                    return _lbSites.SelectedItem.ToString();
                else
                    return null;
            }
        }
        /// <summary>
        /// Responsible for filling the GUI layout according to the data structure
        /// </summary>
        private void buildSiteGui()
        {
            // One panel is built per site up front; only the selected one is placed in
            // _pSiteDetails.
            foreach (SMR_SITE site in _sites) // iterate over sites defined in the system and create site details layout
            {
                _lbSites.Items.Add(site.BaseName); // add site to the list on the left side

                Panel sp = new Panel();
                int y = 0;
                foreach (SMR_ATTR field in site.Fields) // iterate over fields to create edit GUI element on the right side
                {
                    SiteAttributeControl sac = new SiteAttributeControl(site, field.TAG);
                    sac.Location = new Point(0, y);
                    // sp still has its default width here; the right anchor stretches each field
                    // once sizeContents widens the panel.
                    sac.Width = sp.Width - SMR.GUI_MARGIN;
                    sac.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
                    sp.Controls.Add(sac);
                    y += (sac.Height + SMR.GUI_MARGIN);
                }
                // button to add another field. this is added to the last place in the panel to make it available to enumerate fields, then moved to the correct position
                Control button = createAddAttributeButton();
                // Centred below the last field.
                button.Location = new Point(sp.Width / 2 - button.Width / 2, y);
                button.MouseClick += newAttr_MouseClick;
                sp.Controls.Add(button);
                // The height formula treats Controls[0] as a field and Count - 1 as the field
                // count. Example: 3 fields of height 30 with margin 5 give 3 * 35 + 80 = 185.
                sizeContents(sp);
                _siteControls.Add(site.BaseName, sp);
                
            }
            // select first tab
            if (_lbSites.Items.Count > 0)
                _lbSites.SetSelected(0, true);
            _pSiteDetails.Focus();
        }

        /// <summary>
        /// This function makes every site control release all resources it uses.
        /// </summary>
        public void release()
        {
            // Only field controls are released; the add button is skipped.
            foreach(Control sp in _siteControls.Values)
            {
                foreach(Control c in sp.Controls)
                {
                    if (c is SiteAttributeControl)
                        ((SiteAttributeControl)c).release();
                }
            }
        }
        /// <summary>
        /// Called when new attr button is clicked in one of the site's GUI context
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void newAttr_MouseClick(object sender, MouseEventArgs e)
        {
            // add empty field to report configuration
            _sites[0].Report.addSiteField("", "");
            // redraw everything
            foreach (SMR_SITE site in _sites)
            {
                // find add button control
                Control originalButton = null;
                // The add button is found by type, so each panel must hold exactly one SA_Button.
                foreach (Control cnt in _siteControls[site.BaseName].Controls)
                    if (cnt is SA_Button)
                    {
                        originalButton = cnt;
                        break;
                    }
                // The field is added once through the first site's report, yet each site's last
                // field is read here, so every site's Fields list is expected to gain the new
                // entry.
                SiteAttributeControl sac = new SiteAttributeControl(site, site.Fields[site.Fields.Count - 1].TAG);
                sac.Width = _siteControls[site.BaseName].Width - SMR.GUI_MARGIN;
                sac.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
                _siteControls[site.BaseName].Controls.Add(sac);

                foreach (Control c in _siteControls[site.BaseName].Controls)
                {
                    if (c is SiteAttributeControl)
                        ((SiteAttributeControl)c).refreshAttr();
                }
                // Placed below all Count - 1 field rows.
                originalButton.Location = new Point(
                    _siteControls[site.BaseName].Width / 2 - (originalButton.Width / 2),
                    (_siteControls[site.BaseName].Controls.Count - 1) *(sac.Height + SMR.GUI_MARGIN)
                );
                ((Panel)_siteControls[site.BaseName]).VerticalScroll.Value = ((Panel)_siteControls[site.BaseName]).VerticalScroll.Maximum;
                _siteControls[site.BaseName].Refresh();
            }
        }
        /// <summary>
        /// Creates am add button control
        /// </summary>
        /// <returns></returns>
        public static Control createAddAttributeButton()
        {
            
            SA_Button addAttrButton = new SA_Button()
            {
                BackgroundHover = Resources.btn_empty_hover,
                BackgroundIdle = Resources.btn_empty_idle,
                BackgroundPressed = Resources.btn_empty_down,
                BackgroundSelected = Resources.btn_empty_selected,
                IdleIcon = Resources.btn_plus_icon_normal,
                SelectedIcon = Resources.btn_plus_icon_selected,
                Togglable = false,
                Anchor = AnchorStyles.Top,
                Font = new Font("Microsoft Sans Serif", 52, FontStyle.Bold, GraphicsUnit.Point)
            };
            return addAttrButton;
        }
        /// <summary>
        /// This function resizes GUI elements
        /// </summary>
        /// <param name="sp"></param>
        private void sizeContents(Control sp)
        {
            sp.Width = _pSiteDetails.Width - (SMR.GUI_MARGIN * 5);
            sp.Height = (sp.Controls.Count - 1) * (sp.Controls[0].Height + SMR.GUI_MARGIN) + 80; // don't delete '80'. no, really.
            sp.Location = new Point(SMR.GUI_MARGIN, SMR.GUI_MARGIN);
        }
        /// <summary>
        /// This function is called when a different site is selected
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _lbSites_SelectedIndexChanged(object sender, EventArgs e)
        {
            // _pSiteDetails holds at most one site panel. The old one is detached but kept in
            // _siteControls for reuse.
            if (_pSiteDetails.Controls.Count > 0)
            {
                _pSiteDetails.Controls[0].Visible = false;
                _pSiteDetails.Controls.RemoveAt(0);

            }
            if (_lbSites.SelectedIndex > -1)
            {
                // The panel stays hidden while it is added and resized, so it appears only at its
                // final size.
                _siteControls[_lbSites.SelectedItem.ToString()].Visible = false;
                _pSiteDetails.Controls.Add(_siteControls[_lbSites.SelectedItem.ToString()]);
                sizeContents(_siteControls[_lbSites.SelectedItem.ToString()]);
                _siteControls[_lbSites.SelectedItem.ToString()].Visible = true;
                Panel sp = _siteControls[_lbSites.SelectedItem.ToString()] as Panel;
                _pSiteDetails.Focus();
                foreach (Control c in sp.Controls)
                {
                    if (c is SiteAttributeControl)
                        ((SiteAttributeControl)c).refreshAttr();
                    else if (c is SA_Button)
                    {
                        // Same layout rule as newAttr_MouseClick: the button goes below all field
                        // rows.
                        c.Location = new Point(
                        sp.Width / 2 - (c.Width / 2),
                        (sp.Controls.Count - 1) * (sp.Controls[0].Height + SMR.GUI_MARGIN) );
                        sp.Height = (sp.Controls.Count - 1) * (sp.Controls[0].Height + SMR.GUI_MARGIN) + 80;
                    }
                }
            }
        }

        private void ReportContentsEditor_Resize(object sender, EventArgs e)
        {
            // Keeps the shown panel's width in step with _pSiteDetails.
            if (_lbSites.Items.Count > 0)
                sizeContents(_siteControls[_lbSites.SelectedItem.ToString()]);
        }
        
        public void removeSite(SMR_SITE site)
        {
            if (_lbSites.Items.Count == 0)
                return;
            _lbSites.Items.Remove(site.BaseName);
            // Selecting index 0 swaps in the first remaining site's panel.
            if (_lbSites.Items.Count > 0)
                _lbSites.SelectedIndex = 0;
            else
            {
                // With no sites left, the details area is emptied.
                _pSiteDetails.Controls.Clear();
            }
            // The site is removed from its report, the list box and the shared list.
            if (site.Report != null)
                site.Report.Sites.Remove(site);
            _lbSites.Items.Remove(site.BaseName);
            _sites.Remove(site);
        }
    }
}
