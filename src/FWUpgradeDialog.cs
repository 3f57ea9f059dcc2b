using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Threading;
namespace SpectrumAnalyzerControl
{
    /// <summary>
    /// This class is used for upgrading firmware of SA
    /// </summary>
    public partial class FWUpgradeDialog : Form
    {
        private Thread _thread;
        private GarverenSpectrumAnalyzer SA;
        /// <summary>
        /// This counts 100 ms steps plus extra increments, not wall-clock time. A closed port adds
        /// 1100 per pass, so the budget drains in about 37 passes, roughly 3.7 s.
        /// </summary>
        private int _upgradeTimeout = 40000; // milliseconds to wait for the upload to finish

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="files">A list of available firmware versions</param>
        /// <param name="sa">The reference of current SA</param>
        public FWUpgradeDialog(List<string> files, GarverenSpectrumAnalyzer sa)
        {
            InitializeComponent();
            _lbFiles.Items.AddRange(files.ToArray());
            SA = sa;
        }
        /// <summary>
        /// compatibility
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FWUpgradeDialog_Load(object sender, EventArgs e)
        {

        }
        /// <summary>
        /// When the close button is clicked, the dialog gets closed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _bClose_Click(object sender, EventArgs e)
        {
            // The analyzer is put back into continuous sweep and reopened before the dialog
            // closes.
            SA.SweepMode = SweepMode.Continuous;
            SA.open();
            Close();
        }
        /// <summary>
        /// when the start upgrade button is clicked upgrade process initialized in a new thread
        /// and the fields gets disabled
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _bStartStopUpgrade_Click(object sender, EventArgs e)
        {
            // Close is disabled here and enabled again only at the end of upgradeProcess.
            _bClose.Enabled = false;
            _lbFiles.Enabled = false;
            _bStartStopUpgrade.Enabled = false;
            _lWarning.Visible = true;
            _thread = new Thread(upgradeProcess); // upgradeProcess
            // A background thread does not keep the process alive on exit.
            _thread.IsBackground = true;
            _thread.Start();
            // 80 = 20 upload dots + 60 one-second restart steps. The worker's first Invoke waits
            // for this handler to return, so this is set before any progress update.
            _pbProgress.Maximum = 80;
        }
        /// <summary>
        /// if there is no selection on file list then the start upgrade button will be disabled
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _lbFiles_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_lbFiles.SelectedIndex > -1)
                _bStartStopUpgrade.Enabled = true;
            else
                _bStartStopUpgrade.Enabled = false;
        }

        /// <summary>
        /// Set progress bar's value from another thread
        /// </summary>
        /// <param name="value">The value to set</param>
        private void setProgress(int value)
        {
            try
            {
                // Errors from Invoke or from the progress value are ignored, so progress reporting
                // never stops the upgrade.
                this.Invoke((MethodInvoker)(() => { _pbProgress.Value = value; }));
            }
            catch { }
        }

        /// <summary>
        /// This function runs in a separate thread and executes every step of the upgrade process
        /// On every step of the process, the progress bar gets updated, since the process may
        /// even take 30-40 seconds.
        /// </summary>
        private void upgradeProcess()
        {
            string file = ""; // selected file
            // Invoke blocks until the UI thread has read the selection.
            this.Invoke((MethodInvoker)(() => {file = _lbFiles.SelectedItem.ToString(); })); // read the selected value on the UI thread
            SA.startUpgrade(file); // start upgrade
            int timer = 0; 
            int requiredDotCount = 20; // number of "." characters expected while reading response after sending "DN_RUN"
            int dotCount = 0; // number of "." characters got while reading response after sending "DN_RUN"
            // Dots count only after the "==|" marker. The check runs before counting, so dots in
            // the same chunk as the marker are counted.
            bool startCounting = false;
            for (; timer < _upgradeTimeout; timer += 100)
            {
                if (!SA.Port.IsOpen) // if port closes, it means device will resume normal work, so wait a little longer
                {
                    timer += 1000;
                    Thread.Sleep(100);
                    continue;
                }
                // ReadExisting returns whatever is buffered, which may be part of a line. It is
                // not called with nothing buffered, where Mono's waits and throws a timeout.
                string str = SA.Port.BytesToRead > 0 ? SA.Port.ReadExisting() : "";
                if (str.Length > 0)
                {
                    GarverenSpectrumAnalyzer.log("readable port", false);
                    if (str.Contains("==|"))
                    {
                        startCounting = true;
                        GarverenSpectrumAnalyzer.log("counting points", false);
                    }
                    if (startCounting)
                    {
                        string[] lines = str.Split(new char[] { '\r', '\n' });
                        GarverenSpectrumAnalyzer.log("lines length - " + lines.Length, false);
                        Console.Write(lines);
                        foreach (string line in lines)
                        {
                            GarverenSpectrumAnalyzer.log(line, false);
                            // get dot count from lines that begin with '.'
                            if (line.Trim().Length > 0 && line[0] == '.')
                            {
                                for (int i = 0; i < line.Length; ++i)
                                    if (line[i] == '.')
                                    {
                                        ++dotCount;
                                        setProgress(dotCount);
                                        // Each dot also sleeps and advances the timer, so the bar
                                        // steps visibly.
                                        Thread.Sleep(100);
                                        timer += 100;
                                    }
                            }
                        }
                    }
                    // break if required amount of dots received
                    if (dotCount >= requiredDotCount)
                    {
                        GarverenSpectrumAnalyzer.log("breaking after" + dotCount + " out of " + requiredDotCount + " timer :" + timer, false);
                        break;
                    }
                }
                Thread.Sleep(100);
            }
            bool failed = dotCount < requiredDotCount; // the upload timed out
            // restart port
            try
            {
                // The port is reopened whether the loop ended by dots or by timeout; failing to
                // reopen it fails the upgrade.
                if (!SA.Port.IsOpen)
                    SA.Port.Open();
                if (!failed)
                    setProgress(requiredDotCount); // upload part done
            }
            catch { failed = true; }
            if (failed)
            {
                this.Invoke((MethodInvoker)(() => { _bClose.Enabled = true; _lbFiles.Enabled = true; _lWarning.Visible = false; }));
                MessageBox.Show("The firmware upload to the " + AppRes.DeviceName + " device did not complete.",
                    "Software Update Failed",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
                return;
            }
            // at this point the device is restarting.
            // wait for 60 seconds. Amount of time may change!
            timer = 0;
            // Sixty one-second steps move the bar from 21 to 80.
            for (; timer < 60; )
            {
                Thread.Sleep(1000);
                ++timer;
                setProgress(requiredDotCount + timer);
            }
            // enable dialog controls
            this.Invoke((MethodInvoker)(() => { _bClose.Enabled = true; _lbFiles.Enabled = true; _lWarning.Visible = false; }));
            // show upgrade completed message
            MessageBox.Show("Switch " + AppRes.DeviceName + " device OFF and ON, and then press OK to resume normal device working state.", 
                "Software Update Complete", 
                MessageBoxButtons.OK, 
                MessageBoxIcon.Information);
            // Runs after the user confirms the power cycle. The device is then polled up to 10
            // times, one second apart.
            SA.SweepMode = SweepMode.Continuous;
            SA.open();
            for (int i = 0; i < 10; ++i)
            {
                if (SA.IsDetected)
                {
                    if (SA.Version != null)
                    {
                        MessageBox.Show(
                            "Current " + AppRes.DeviceName + "'s firmware version is " + SA.Version,
                            "Firmware Update Complete",
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Information
                        );
                    }
                    // The loop stops on detection even when no version is known.
                    break;
                }

                Thread.Sleep(1000);
            }
            // close the window
            try
            {
                // Close must run on the UI thread; the call is ignored if the form is already
                // gone.
                this.Invoke((MethodInvoker)(() => { Close(); }));
            }
            catch { }
        }
    }
}
