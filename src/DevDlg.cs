/*
 * Shows a display panel, an analyzer and a main window side by side in property grids, so their
 * properties can be inspected and edited live.
 */
using System;
using System.Windows.Forms;

namespace SpectrumAnalyzerControl
{
    public partial class DevDlg : Form
    {
        public DevDlg(SA_Display spectrumPanel,GarverenSpectrumAnalyzer SA,SAMainWnd mainWnd)
        {
            // Must run first: it creates the grids, which are null until then.
            InitializeComponent();
            _pgDisplay.SelectedObject = spectrumPanel;
            _pgAnalyzer.SelectedObject = SA;
            _pgMainWnd.SelectedObject = mainWnd;
        }

        private void DevDlg_Load(object sender, EventArgs e)
        {

        }
    }
}
