using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace SpectrumAnalyzerControl
{
    public partial class GarverenSpectrumAnalyzer
    {
        /// <summary>
        /// Monitoring step for each sweep while a configuration is applied: checks the sweep against
        /// the mask and the power in band, saves the trace (.scc, and an image) on an alert and at its
        /// end no more often than the save interval, and keeps the HTML reports in ResultsDir.
        /// </summary>
        partial void monitorSweep()
        {
            SpectrumMonitor mon = monitor;
            if (mon == null || ImportedMode || spectrumPoints == null) return;
            try
            {
                // applyToSA builds the report tables last. It stops early when it (re)connects the
                // device; the first sweep of that connection applies the rest on the window's thread.
                if (mon.ResultSummary.Columns.Count == 0)
                {
                    if (mon.SAPanel != null && mon.SAPanel.IsHandleCreated)
                        mon.SAPanel.BeginInvoke((MethodInvoker)delegate
                        {
                            if (monitor == mon && mon.ResultSummary.Columns.Count == 0)
                                mon.applyToSA(mon.SAPanel);
                        });
                    return;
                }

                Point[] sweep = HoldMode == ValueHoldMode.MaxHold || HoldMode == ValueHoldMode.MinMaxHold ? maxHoldSpectrumPoints : spectrumPoints;
                bool maskFail = mon.CheckMask && RefLine != null && RefLine.CompiledPoints != null && RefLine.CompiledPoints.Length > 0
                    && !RefLine.isPassing(sweep, (int)FrequencyStep);
                // The display measures the power in band while it draws the sweep before this one;
                // -1 means not measured, and before the first monitored sweep it measured none.
                float pib = mon.SAPanel != null && mon.SAPanel.PM && (int)mon.Statistics["Sweeps"] > 0 ? mon.SAPanel.PiBValue : -1;
                bool pibFail = mon.PibTarget != null && pib != -1 && Math.Abs(pib - (int)mon.PibTarget) > (int)mon.PibDelta;

                mon.Statistics["Sweeps"] = (int)mon.Statistics["Sweeps"] + 1;
                if (maskFail) mon.Statistics["Mask Fails"] = (int)mon.Statistics["Mask Fails"] + 1;
                if (pibFail) mon.Statistics["PiB Fails"] = (int)mon.Statistics["PiB Fails"] + 1;

                bool failed = mon.SaveMode == "pib" ? pibFail : mon.SaveMode == "mask" ? maskFail : maskFail || pibFail;
                bool save = failed || mon.SaveMode == "all" || (mon.LastSweepFailed && mon.SaveAtAlertEnd);
                DateTime now = DateTime.Now;
                bool due = (now - mon.LastSave).TotalSeconds >= mon.SaveInterval;
                // An alert's end that the interval holds back is saved with the first sweep after it.
                mon.LastSweepFailed = failed || (mon.LastSweepFailed && mon.SaveAtAlertEnd && !due);

                if (save && due)
                {
                    string dir = mon.ResultsDir + "\\" + now.ToString(SpectrumMonitor.DIR_FORMAT);
                    Directory.CreateDirectory(dir);
                    string file = dir + "\\" + AppRes.DevicePrefix + "_" + now.ToString(SpectrumMonitor.SCC_FORMAT);

                    float markerFreq = float.NaN, pibFreq = float.NaN, pibBw = float.NaN;
                    if (mon.SAPanel != null && mon.SAPanel.Markers[0].Type != Marker.None)
                        markerFreq = mon.SAPanel.Markers[0].LocationOnSpectrum.X;
                    if (mon.SAPanel != null && mon.SAPanel.PM)
                    {
                        pibFreq = mon.SAPanel.PMFreq;
                        pibBw = mon.SAPanel.PMBw;
                    }
                    writeSccFile(file + ".scc", markerFreq, pibFreq, pibBw);
                    string saved = file + ".scc";
                    if (mon.SaveImages && mon.SAPanel != null)
                    {
                        // Once the display has taken the sweep, the image is rendered on the window's
                        // thread, posted, so no action of the window waits on it.
                        SA_Display panel = mon.SAPanel;
                        string jpg = saved = file + ".jpg";
                        MethodInvoker render = delegate
                        {
                            try
                            {
                                // Through a FileStream: Bitmap.Save(path) hands the path to the native library unmapped.
                                using (Bitmap image = panel.getSpectrumImageForFile(now.ToString(FORMAT_DATE_TIME), double.NaN, double.NaN, double.NaN))
                                {
                                    using (FileStream fs = File.Create(jpg))
                                    {
                                        image.Save(fs, ImageFormat.Jpeg);
                                    }
                                }
                            }
                            catch (Exception e) { log("Monitoring image error : " + e.Message); }
                        };
                        new Thread(() =>
                        {
                            Thread.Sleep(200);
                            try { panel.BeginInvoke(render); }
                            catch (Exception e) { log("Monitoring image error : " + e.Message); }
                        }) { IsBackground = true }.Start();
                    }

                    if (mon.LastSave.Date != now.Date) mon.Statistics["Files Saved Today"] = 0;
                    mon.Statistics["Files Saved"] = (int)mon.Statistics["Files Saved"] + 1;
                    mon.Statistics["Files Saved Today"] = (int)mon.Statistics["Files Saved Today"] + 1;
                    mon.LastSave = now;

                    // Frequency and delta pairs of the worst mask violations, then the PiB miss.
                    List<string> violations = new List<string>();
                    if (maskFail)
                        foreach (DataRow row in RefLine.getMaskViolations(sweep, FrequencyStep).Select("", "Delta DESC"))
                            if (violations.Count < mon.MaxViolations * 2)
                                violations.AddRange(new string[] { ((float)row["Freq"] / 1000f).ToString("0.000", CultureInfo.InvariantCulture), row["Delta"].ToString() });
                    if (pibFail && violations.Count < mon.MaxViolations * 2)
                        violations.AddRange(new string[] { (mon.SAPanel.PMFreq / 1000f).ToString("0.000", CultureInfo.InvariantCulture), ((int)(pib - (int)mon.PibTarget)).ToString() });
                    mon.pushResult(now, violations, saved, !failed);
                }
                Directory.CreateDirectory(mon.ResultsDir);
                mon.pushSummary();
            }
            catch (Exception e)
            {
                log("Monitoring error : " + e.Message);
            }
        }
    }
}
