using System;
using System.Windows.Forms;

namespace SpectrumAnalyzerControl
{
    public partial class DevDlg : Form
    {
        public DevDlg(SA_Display spectrumPanel,GarverenSpectrumAnalyzer SA,SAMainWnd mainWnd)
        {
            // Must run first: it creates the grids the SelectedObject assignments below use.
            InitializeComponent();
            _pg1.SelectedObject = spectrumPanel;
            _pg2.SelectedObject = SA;
            _pg3.SelectedObject = mainWnd;
        }

        private void DevDlg_Load(object sender, EventArgs e)
        {

        }
    }
}
