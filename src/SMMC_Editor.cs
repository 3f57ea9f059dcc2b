/*
 * Builds a monitoring configuration from the analyzer and the display panel, then shows it as
 * editable text. Lines containing "=" are shown in bold and lines containing "#" in italics. Apply
 * and Save both re-parse the edited text with SpectrumMonitor.FromFile first. If parsing throws,
 * an error box is shown and nothing else happens. Otherwise Apply pushes the settings to the panel
 * and Save writes them to a chosen .smmc file.
 */
using System;
using System.Windows.Forms;

namespace SpectrumAnalyzerControl
{
    public partial class SMMC_Editor : Form
    {
        private GarverenSpectrumAnalyzer SA;
        private SA_Display _saPanel;

        public SMMC_Editor(GarverenSpectrumAnalyzer sa, SA_Display panel)
        {
            SA = sa;
            _saPanel = panel;
            // InitializeComponent must come before setText and before any use of _rtbCfg, since it
            // creates those controls.
            InitializeComponent();
            setText();
            // When panel.PM is false, -1 is passed in place of both PMFreq and PMBw.
            SpectrumMonitor smc = SpectrumMonitor.FromSM(sa, panel.Markers, panel.PM ? panel.PMFreq : -1, panel.PM ? panel.PMBw : -1);
            // With a null file name, the returned string becomes the editor's starting text; Save
            // passes a real path instead.
            _rtbCfg.Text = smc.saveConfig(null);
            formatCfg();

            _bSave.Click += (_, __) => { _bSave_Click(); };
            _bClose.Click += (_, e) => Close();
            _bApply.Click += (_, __) => { _bApply_Click(); };
        }

        private void _bApply_Click()
        {
            SpectrumMonitor smc;

            try
            {
                // Parsing doubles as validation; the parsed object is only used if no exception
                // escapes.
                smc = SpectrumMonitor.FromFile(SA, null, _rtbCfg.Text);
            }
            catch (Exception ee)
            {
                MessageBox.Show("Monitoring configuration validation failed! Error : " + ee.Message.ToString(), "Configuration Validation Failed", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            smc.applyToSA(_saPanel);
        }

        private void formatCfg()
        {
            _rtbCfg.SelectionStart = 0;
            _rtbCfg.SelectionLength = 0;
            int pos = 0;
            foreach (string line in _rtbCfg.Lines)
            {
                // The search starts at pos, so repeated identical lines map to successive
                // occurrences rather than all to the first one.
                pos = _rtbCfg.Text.IndexOf(line, pos);
                // "=" is tested first, so a line holding both "=" and "#" ends up bold, not
                // italic.
                if (line.Contains("="))
                {
                    _rtbCfg.SelectionStart = pos;
                    _rtbCfg.SelectionLength = line.Length;
                    _rtbCfg.SelectionFont = new System.Drawing.Font(_rtbCfg.Font, System.Drawing.FontStyle.Bold);
                }
                else if (line.Contains("#"))
                {
                    _rtbCfg.SelectionStart = pos;
                    _rtbCfg.SelectionLength = line.Length;
                    _rtbCfg.SelectionFont = new System.Drawing.Font(_rtbCfg.Font.FontFamily, 10, System.Drawing.FontStyle.Italic);
                }
                pos += line.Length;
            }
            // Clearing the selection and scrolling leaves the view at the top, with the caret at
            // the start.
            _rtbCfg.SelectionStart = 0;
            _rtbCfg.SelectionLength = 0;
            _rtbCfg.ScrollToCaret();
        }

        private void _bSave_Click()
        {
            SpectrumMonitor smc;

            try
            {
                smc = SpectrumMonitor.FromFile(SA, null, _rtbCfg.Text);
            }
            catch (Exception ee)
            {
                MessageBox.Show("Monitoring configuration validation failed! Error : " + ee.Message.ToString(), "Configuration Validation Failed", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // The dialog opens only after validation passes; cancelling it writes nothing.
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.InitialDirectory = SAMainWnd.WORKING_DIR;
            sfd.Filter = "Spectrum Manger Monitoring Configuration|*.smmc";
            sfd.FilterIndex = 0;

            if (sfd.ShowDialog() != DialogResult.OK)
                return;
            smc.saveConfig(sfd.FileName);
        }

        private void setText()
        {
            _bSave.Text = "Save";
            _bClose.Text = "Close";
            _bApply.Text = "Apply";

            _toolTip = new ToolTip();
            _toolTip.AutoPopDelay = 5000; //default 5000
            _toolTip.InitialDelay = 500;//default 500
            _toolTip.ReshowDelay = 500;
            _toolTip.SetToolTip(_bSave, "Save edited configuration file contents to .smmc file");
            _toolTip.SetToolTip(_bClose, "Close editor dialog");
            _toolTip.SetToolTip(_bApply, "Apply monitoring settings to current session");
        }
    }
}
