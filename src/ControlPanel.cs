using System.Windows.Forms;

namespace SpectrumAnalyzerControl
{
    /// <summary>
    /// The panel the menu and numpad buttons (SA_Button) sit on.
    /// </summary>
    public class ControlPanel : Panel
    {
    }
}
