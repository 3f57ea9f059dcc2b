using System;
using System.Windows.Forms;

namespace SpectrumAnalyzerControl
{
    static class Program
    {
        /// <summary>
        /// With file arguments the main window opens them (each path in quotes, the form its
        /// loadFile code splits); without, the startup dialog comes first.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            SimpleSettings.AppSettings.Refresh();
            if (args.Length > 0)
                Application.Run(new SAMainWnd("\"" + string.Join("\"\"", args) + "\""));
            else
                Application.Run(new StartupDialog());
        }
    }
}
