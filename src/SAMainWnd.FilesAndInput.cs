/*
 * Handles the main window's input and file work. The mouse wheel, arrow keys and a slider nudge
 * whichever spectrum property is in edit, or step through imported captures, and typed keys feed
 * digits into that edit. Menu actions save the trace as a curve file, a CSV or an image, or import
 * curve files. A held key or slider runs one background thread that repeats a step taken from the
 * shared _sliderDirection field until keyDown clears or the thread is aborted. Image saving
 * renders on one worker thread while a second one feeds a modal progress dialog, and the
 * _bitmapImage and _metafileImage fields tell saveImage whether rendering finished.
 */
using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Threading;
using System.IO;
using System.Drawing.Imaging;
using System.Net.Sockets;
using System.Net.NetworkInformation;




namespace SpectrumAnalyzerControl
{
    #region main window

    public partial class SAMainWnd : System.Windows.Forms.Form
    {
        #region mouse events
        /// <summary>
        /// Turns each wheel notch into a step of +1 or -1, ignoring the size of Delta. The step
        /// goes to the property in edit or, with nothing in edit and imports shown, moves to the
        /// neighbouring file. Increments per notch: Span moves by a twentieth of the span in the
        /// opposite direction, the reference values and level limits by SA.Unit, the power
        /// measurement values by 2000, attenuation by 1, and markers by a twentieth of the span.
        /// Any exception is swallowed.
        /// </summary>
        private void SAMainWnd_MouseWheel(object sender, MouseEventArgs e)
        {
            // A Delta of zero leaves step at 0, so the calls below still run, with a zero
            // increment.
            int step = 0;
            if (e.Delta != 0)
            {
                if (e.Delta > 0)
                {
                    step = 1;
                }
                else
                {
                    step = -1;
                }
            }


            try
            {
                if (_spectrumPanel.PropertyInEdit != SAProperty.None)//analyzer property in edit
                {

                    if (_spectrumPanel.PropertyInEdit == SAProperty.Span)
                    {
                        // The sign is flipped here: wheel up with a span of 100000 passes -5000.
                        // The cast truncates, so a span under 20 gives a step of 0.
                        _spectrumPanel.incrementValueInEdit(step * -1 * ((int)(SA.Span / 20)), true);
                    }
                    else if (_spectrumPanel.PropertyInEdit == SAProperty.RefOffset
                        || _spectrumPanel.PropertyInEdit == SAProperty.RefLineLevel)
                    {
                        // The reference properties pass true as the second argument and the level
                        // limits below pass false; both move by one SA.Unit per notch.
                        _spectrumPanel.incrementValueInEdit(step * (int)SA.Unit, true);
                    }
                    else if (_spectrumPanel.PropertyInEdit == SAProperty.MaxLevel
                        || _spectrumPanel.PropertyInEdit == SAProperty.MinLevel)
                    {
                        _spectrumPanel.incrementValueInEdit(step * (int)SA.Unit, false);
                    }
                    else if (_spectrumPanel.PropertyInEdit == SAProperty.PMFreq
                        || _spectrumPanel.PropertyInEdit == SAProperty.PMBW)
                    {
                        _spectrumPanel.incrementValueInEdit(step * 2000, true);
                    }
                    else if (_spectrumPanel.PropertyInEdit == SAProperty.Attenuation)
                    {
                        _spectrumPanel.incrementValueInEdit(step, false);
                    }
                    else//marker
                    {
                        _spectrumPanel.incrementValueInEdit(step * ((int)(SA.Span / 20)), true);
                    }
                    // Each notch is committed at once, while typed digits wait for Return.
                    _spectrumPanel.applyValueInEdit();
                }
                else if (SA.ImportedMode)//browse files
                {
                    // Browsing moves the active import by one step, and markerFromScc then loads
                    // that file's markers; the label refresh goes through Invoke.
                    SA.changeActiveFile(step); markerFromScc();
                    this.Invoke(new MethodInvoker(delegate() { setImportInfo(); }));
                    

                }
            }
            catch
            { }
        }
        #endregion


        /// <summary>
        /// With the numeric pad shown, removes the last typed digit; with the slider shown, commits
        /// the current edit instead. Otherwise it does nothing.
        /// </summary>
        private void btn_back_space_MouseClick(object sender, MouseEventArgs e)
        {


            if (this.pNumPad.Visible == true)
            {
                _spectrumPanel.removeDigit();

            }
            else if (slider1.Visible == true)
            {
                _spectrumPanel.applyValueInEdit();
                return;


            }


        }

        private void importGPS()
        {
            // Shows the dialog modally, built on SA with null as its second argument.
            SM_GPS_Impot f = new SM_GPS_Impot(SA,null);
            f.ShowDialog();
        }

        /// <summary>
        /// Asks for a target file and writes one of three formats, chosen by the name the user
        /// picks: a CSV of all imported captures, a CSV of the live trace, or a curve file through
        /// SA.writeSccFile. The curve file also stores marker 1 and the power measurement settings.
        /// The default name is the device prefix plus a yyyy_MM_dd_HH_mm_ss timestamp, with an
        /// overlay tag when an overlay is active.
        /// </summary>
        private void saveScc()
        {
            DateTime n = DateTime.Now;
            string fileName = AppRes.DevicePrefix+ "_" + n.ToString("yyyy_MM_dd_HH_mm_ss");

            if (SA.Overlay != null)
            {
                fileName = AppRes.DevicePrefix + "_Overlay_Max_Hold_" + n.ToString("yyyy_MM_dd_HH_mm_ss");
            }

            // The default folder is an app-named folder under the user's documents, and a
            // remembered LastFilePath replaces it when set. This method only reads LastFilePath;
            // saveImage is where it is stored.
            string path = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\" + AppRes.AppName;

            if (SimpleSettings.AppSettings.LastFilePath != "")
            {
                path = SimpleSettings.AppSettings.LastFilePath;
            }

            string fullPath = path + "\\" + fileName;
            SaveFileDialog saveDlg = new SaveFileDialog();
            saveDlg.FileName = fileName;
            saveDlg.InitialDirectory = path;                    
            // The branch below is chosen from the file name the user ends up with, not from the
            // filter index.
            saveDlg.Filter = AppRes.DeviceName + " Curve(*.scc)|*.scc|Comma separated doc(*.csv)|*.csv";
            saveDlg.FilterIndex = 0;
            if (saveDlg.ShowDialog() != DialogResult.OK) return;
            fullPath = saveDlg.FileName;

            // NaN means "not set" for each of these three values passed to writeSccFile. The
            // marker frequency is filled only when marker 0 exists, and the power values only
            // while PM is on.
            float markerFreq = float.NaN;
            float pmFreq = float.NaN;
            float pmBw = float.NaN;

            if (_spectrumPanel.Markers[0].Type != Marker.None)
            {
                markerFreq = _spectrumPanel.Markers[0].LocationOnSpectrum.X;
            }
            if (_spectrumPanel.PM)
            {
                pmFreq = _spectrumPanel.PMFreq;
                pmBw = _spectrumPanel.PMBw;
            }




            // Imported CSV layout: a "sep=," line so spreadsheet programs split on commas, a
            // header row with the frequencies of the first import, then one row per import.
            if (saveDlg.FileName.Contains(".csv") && SA.ImportedMode)//save result (imported) in csv and exit
            {
                StringBuilder sb = new StringBuilder();
                string div = ",";
                sb.Append("\"sep=" + div + "\"");
                sb.Append("\r\n");
                sb.Append("file name" + div + "time" + div + "trace");

                // Frequencies are divided by 1000 and formatted with the invariant culture, so the
                // decimal mark is a dot. The Sub3 family gets three decimals and the others one: X
                // = 433920 becomes 433.920 or 433.9.
                for (int i = 0; i < SA.ImportedFiles[0].Points.Length; i++)
                {
                    if (SA.Family == SpectrumFamily.Sub3.ToString())
                    {
                        sb.Append(div + (SA.ImportedFiles[0].Points[i].X / 1000f).ToString("0.000", System.Globalization.CultureInfo.InvariantCulture));
                    }
                    else
                    {
                        sb.Append(div + (SA.ImportedFiles[0].Points[i].X / 1000f).ToString("0.0", System.Globalization.CultureInfo.InvariantCulture));
                    }
                    Console.WriteLine(SA.ImportedFiles[0].Points[SA.ImportedFiles[0].Points.Length - 1].X);

                }
                Console.WriteLine(SA.ImportedFiles[0].Points[SA.ImportedFiles[0].Points.Length - 1].X);

                sb.Append("\r\n");


                foreach (SCC_IMPORT s in SA.ImportedFiles)
                {

                    // Only imports with the same first frequency and point count as the first
                    // import are written, because only they line up with the header columns. The
                    // rest are logged and left out.
                    if (s.Points[0].X == SA.ImportedFiles[0].Points[0].X && s.Points.Length == SA.ImportedFiles[0].Points.Length)
                    {

                        sb.Append("\"" + (s.FileName) + "\"" + div);
                        sb.Append("\"" + (s.SccTime.ToString()) + "\"" + div);
                        // Levels here are shifted by SA.RefOffset. The trace label follows the
                        // hold mode, and MinMaxHold writes three rows per file, the last two with
                        // blank name and time cells.
                        if (SA.HoldMode == ValueHoldMode.None)
                        {
                            sb.Append("\"normal\"");
                            for (int i = 0; i < s.Points.Length; i++)
                            {
                                sb.Append(div + (s.Points[i].Y + SA.RefOffset));
                            }
                        }
                        else if (SA.HoldMode == ValueHoldMode.MaxHold)
                        {
                            sb.Append("\"maxhold\"");
                            for (int i = 0; i < s.MaxHoldPoints.Length; i++)
                            {
                                sb.Append(div + (s.MaxHoldPoints[i].Y + SA.RefOffset));
                            }

                        }
                        else if (SA.HoldMode == ValueHoldMode.MinHold)
                        {
                            sb.Append("\"minhold\"");
                            for (int i = 0; i < s.MinHoldPoints.Length; i++)
                            {
                                sb.Append(div + (s.MinHoldPoints[i].Y + SA.RefOffset));
                            }
                        }
                        else if (SA.HoldMode == ValueHoldMode.MinMaxHold)
                        {
                            sb.Append("\"normal\"");
                            for (int i = 0; i < s.Points.Length; i++)
                            {
                                sb.Append(div + (s.Points[i].Y + SA.RefOffset));
                            }
                            sb.Append("\r\n");
                            sb.Append(" " + div + " " + div + "maxhold");
                            for (int i = 0; i < s.MaxHoldPoints.Length; i++)
                            {
                                sb.Append(div + (s.MaxHoldPoints[i].Y + SA.RefOffset));
                            }
                            sb.Append("\r\n");
                            sb.Append(" " + div + " " + div + "minhold");
                            for (int i = 0; i < s.MinHoldPoints.Length; i++)
                            {
                                sb.Append(div + (s.MinHoldPoints[i].Y + SA.RefOffset));
                            }
                        }
                        sb.Append("\r\n");
                    }
                    else
                    {
                        Console.WriteLine("DISCARDING : " + s.FileName + " FROM CSV!");
                    }
                }
                File.WriteAllText(fullPath, sb.ToString());
            }
            else if (saveDlg.FileName.Contains(".csv"))
            {
                // Live-trace CSV uses the same layout, with a blank file-name cell, the current
                // time, and levels written without RefOffset. Here MaxHold and MinHold also write
                // the plain trace first and add the hold row under it.
                StringBuilder sb = new StringBuilder();
                string div = ",";
                sb.Append("\"sep=" + div + "\"");
                sb.Append("\r\n");
                sb.Append("  " + div + "time" + div + "trace");

                for (int i = 0; i < SA.spectrumPoints.Length; i++)
                {
                    // Overwrites the last point's X with EndFrequency, truncated to int, so the
                    // final header column shows the configured stop frequency. This changes
                    // SA.spectrumPoints itself.
                    if (SA.EndFrequency != SA.spectrumPoints[SA.spectrumPoints.Length - 1].X)
                    {
                        SA.spectrumPoints[SA.spectrumPoints.Length - 1].X = (int)SA.EndFrequency;

                    }
                    if (SA.Family == SpectrumFamily.Sub3.ToString())
                    {
                        sb.Append(div + (SA.spectrumPoints[i].X / 1000f).ToString("0.000", System.Globalization.CultureInfo.InvariantCulture));
                    }
                    else
                    {
                        sb.Append(div + (SA.spectrumPoints[i].X / 1000f).ToString("0.0", System.Globalization.CultureInfo.InvariantCulture));
                    }
                }
                Console.WriteLine(SA.spectrumPoints[SA.spectrumPoints.Length - 1].X);
                sb.Append("\r\n");
                DateTime t = DateTime.Now;
                sb.Append("\"  \"" + div);
                sb.Append("\"" + (t.ToString()) + "\"" + div);
                if (SA.HoldMode == ValueHoldMode.None)
                {
                    sb.Append("\"normal\"");
                    for (int i = 0; i < SA.spectrumPoints.Length; i++)
                    {
                        sb.Append(div + (SA.spectrumPoints[i].Y));
                    }
                }
                else if (SA.HoldMode == ValueHoldMode.MaxHold)
                {
                    sb.Append("\"normal\"");
                    for (int i = 0; i < SA.spectrumPoints.Length; i++)
                    {
                        sb.Append(div + (SA.spectrumPoints[i].Y));
                    }
                    sb.Append("\r\n");
                    sb.Append(" " + div + " " + div + "maxhold");
                    for (int i = 0; i < SA.maxHoldSpectrumPoints.Length; i++)
                    {
                        sb.Append(div + (SA.maxHoldSpectrumPoints[i].Y));
                    }
                }
                else if (SA.HoldMode == ValueHoldMode.MinHold)
                {
                    sb.Append("\"normal\"");
                    for (int i = 0; i < SA.spectrumPoints.Length; i++)
                    {
                        sb.Append(div + (SA.spectrumPoints[i].Y));
                    }
                    sb.Append("\r\n");
                    sb.Append(" " + div + " " + div + "minhold");
                    for (int i = 0; i < SA.minHoldSpectrumPoints.Length; i++)
                    {
                        sb.Append(div + (SA.minHoldSpectrumPoints[i].Y));
                    }

                }
                else if (SA.HoldMode == ValueHoldMode.MinMaxHold)
                {
                    sb.Append("\"normal\"");
                    for (int i = 0; i < SA.spectrumPoints.Length; i++)
                    {
                        sb.Append(div + (SA.spectrumPoints[i].Y));
                    }
                    sb.Append("\r\n");
                    sb.Append(" " + div + " " + div + "maxhold");
                    for (int i = 0; i < SA.maxHoldSpectrumPoints.Length; i++)
                    {
                        sb.Append(div + (SA.maxHoldSpectrumPoints[i].Y));
                    }
                    sb.Append("\r\n");
                    sb.Append(" " + div + " " + div + "minhold");
                    for (int i = 0; i < SA.minHoldSpectrumPoints.Length; i++)
                    {
                        sb.Append(div + (SA.minHoldSpectrumPoints[i].Y));
                    }
                }
                sb.Append("\r\n");
                File.WriteAllText(fullPath, sb.ToString());
            }
            else
            {
                // Any other name goes to writeSccFile, and a false return shows an error box. The
                // two CSV branches have no handler of their own, so a write exception there passes
                // to the caller.
                if (!SA.writeSccFile(fullPath, markerFreq, pmFreq, pmBw))
                {
                    MessageBox.Show("Failed to save "+AppRes.DeviceName+" curve file.", "File Save Error", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                }
            }
        }

        /// <summary>
        /// Lets the user pick one or more curve or recording files and loads each through loadScc.
        /// When imports already exist, the user is asked whether to keep them. Answering No clears
        /// them only after files were actually picked, so cancelling the file dialog keeps
        /// everything.
        /// </summary>
        private void importScc()
        {
            bool dropExisting = false;
            if (SA.TotalImportCount > 0 && MessageBox.Show("Do you want to keep existing imported files, for this session?", "Clear Imported Files?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
            {
                dropExisting = true;
            }
        
        
            OpenFileDialog openDlg = new OpenFileDialog();
            openDlg.InitialDirectory = SimpleSettings.AppSettings.LastImportDir; 
            openDlg.Multiselect = true;
            openDlg.Filter = AppRes.DeviceName + " Curve(*.scc)|*.scc|" + AppRes.DeviceName + " Curve Recording(*.rsc)|*.rsc";

            if (openDlg.ShowDialog() == DialogResult.OK)
            {
                // init is true only for the first file, so loadScc stores the folder and resets
                // the GUI once per batch.
                bool init = true;

                if ((openDlg.FileNames.Length > 0) && dropExisting)
                {
                    SA.clearImports();
                }

                foreach (string scc in openDlg.FileNames)
                {
                    loadScc(scc, init);
                    init = false;
                }
                // Geotagging runs once for the whole batch, with a zero time offset.
                SA.geotagImports(new TimeSpan(0, 0, 0));

                // An active overlay is recomputed so that it includes the new files.
                if (SA.Overlay != null)
                {
                    SA.calculateOverlay(SA.Overlay.Type);
                }
                // A single pick moves the active file by Count - ActiveImportId - 1 and refreshes
                // the labels. For example, 4 imports with active id 0 give a step of 3.
                if (openDlg.FileNames.Length == 1)
                {
                    SA.changeActiveFile(SA.ImportedFiles.Count - SA.ActiveImportId - 1);
                    setImportInfo();
                    
                }
            }
        }

        #region SAVE IMAGE


        /// <summary>
        /// Runs on a background thread. After a one-second delay, it copies the panel's
        /// OverlayDrawProgress into the progress dialog every half second, through Invoke on the UI
        /// thread. The loop ends when _imageSaveProgressDialog becomes null, which saveImage does
        /// once the dialog has closed. Exceptions inside the loop are swallowed.
        /// </summary>
        private void procWaitImageGet()
        {
            System.Threading.Thread.Sleep(1000);
            
            if (_imageSaveProgressDialog == null)
            {
                return;
            }

            while (true)
            {
                try
                {
                    if (_imageSaveProgressDialog == null)
                    {
                        break;
                    }
                    this.Invoke(new MethodInvoker(delegate() { try { _imageSaveProgressDialog.setProgress(_spectrumPanel.OverlayDrawProgress); } catch { } }));
                    System.Threading.Thread.Sleep(500);
                }
                catch
                {
                }

            }
        }





        /// <summary>
        /// Worker for saveImage. It renders the spectrum twice, stamped with _imageTime: as a
        /// bitmap and as a metafile stream. The bitmap carries the active import's latitude,
        /// longitude and altitude in imported mode, and NaN for each otherwise. It then sets the
        /// dialog to PointsCount + 1, the maximum saveImage created the dialog with.
        /// </summary>
        private void procImageGet()
        {
            System.Threading.Thread.Sleep(1000);
            double lat = double.NaN, lon = double.NaN; double alt = double.NaN;
            if (SA.ImportedMode && SA.ActiveImport != null)
            {
                lat = SA.ActiveImport.Latitude;
                lon = SA.ActiveImport.Longitude;
                alt = SA.ActiveImport.Altitude;
            }
            _bitmapImage = _spectrumPanel.getSpectrumImageForFile(_imageTime.ToString(GarverenSpectrumAnalyzer.FORMAT_DATE_TIME), lat, lon, alt);
            _metafileImage = _spectrumPanel.getSpectrumImageStream(_imageTime.ToString(GarverenSpectrumAnalyzer.FORMAT_DATE_TIME));
            this.Invoke(new MethodInvoker(delegate()
            {
                if (_imageSaveProgressDialog != null)
                {
                    try
                    {
                        _imageSaveProgressDialog.setProgress((int)SA.PointsCount + 1);
                    }
                    catch
                    {
                    }
                }
            }));
        }
        /// <summary>
        /// Renders the current view on a worker thread under a modal progress dialog, then writes
        /// it as JPEG or EMF. Cancelling aborts both threads and clears the images, which leads to
        /// the failure message below. With QuickSave on, no file dialog appears and a .jpg goes
        /// straight to the remembered or default folder.
        /// </summary>
        private void saveImage()
        {
            // Imported captures keep their own timestamp, both in the image and in the file name.
            _imageTime = System.DateTime.Now;
            if (SA.ImportedMode)
            {
                _imageTime = SA.ImportedTime;
            }

            // Both images start as null, so the check after the dialog can tell whether rendering
            // completed.
            _bitmapImage = null; _metafileImage = null;
            // The maximum of PointsCount + 1 matches the final value that procImageGet sets.
            _imageSaveProgressDialog = new SAProgressBar((int)SA.PointsCount+1);
            _imageSaveProgressDialog.TopLevel = true;
            _imageSaveProgressDialog.StartPosition = FormStartPosition.CenterParent;
            _imageSaveProgressDialog.BringToFront();
                                    
            // Both threads are background threads, so neither keeps the process alive on exit.
            _progressThread = new System.Threading.Thread(new System.Threading.ThreadStart(procWaitImageGet));
            _progressThread.IsBackground = true;
            _progressThread.Start();
            
            _imageSaveThread = new System.Threading.Thread(new System.Threading.ThreadStart(procImageGet));
            _imageSaveThread.IsBackground = true;
            _imageSaveThread.Start();
            Application.DoEvents();
            
            if (_imageSaveProgressDialog.ShowDialog()== DialogResult.Cancel)
            {

                try
                {
                    _imageSaveThread.Abort();
                }
                catch
                {
                }

                try
                {
                    _progressThread.Abort();
                }
                catch
                {
                }
                
                _imageSaveThread = null;
                _bitmapImage = null;
                _metafileImage = null;
                System.Threading.Thread.Sleep(100);
            }
            
            // Setting the dialog field to null is what ends the loop in procWaitImageGet.
            _imageSaveProgressDialog.Dispose();
            _imageSaveProgressDialog = null;

            // Both images must exist, because the chosen extension decides later which one is
            // written.
            if (_bitmapImage == null || _metafileImage == null)
            {
                System.Windows.Forms.MessageBox.Show("Failed to create spectrum image!", "Image Save Error", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                return;
            }
            string fileName = AppRes.DevicePrefix+"_Image_" + _imageTime.ToString("yyyy_MM_dd_HH_mm_ss");


            string path = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\" + AppRes.AppName;

            if (SimpleSettings.AppSettings.LastFilePath != "")
            {
                path = SimpleSettings.AppSettings.LastFilePath;
            }
            string fullPath = path + "\\" + fileName;
            if (!SimpleSettings.AppSettings.QuickSave)
            {
                SaveFileDialog saveDlg = new SaveFileDialog();
                saveDlg.FileName = fileName;
                saveDlg.InitialDirectory = path;
                saveDlg.Filter = "Jpg Image|*.jpg|Metafile(*.emf)|*.emf";
                
                saveDlg.FilterIndex = 0;


                if (saveDlg.ShowDialog() != DialogResult.OK) return;
                fullPath = saveDlg.FileName;
            }
            else
            {
                fullPath += ".jpg";
            }
            FileStream fs = null;
            try
            {
                // Takes the last four characters and compares them without regard to case.
                // Anything other than ".jpg" is written as the metafile stream.
                if (fullPath.Substring(fullPath.Length - 4, 4).ToLower() == ".jpg")
                {
                    // Through a stream, so the QuickSave path's backslashes pass MONO_IOMAP.
                    using (FileStream jpg = new FileStream(fullPath, FileMode.Create))
                    {
                        _bitmapImage.Save(jpg, System.Drawing.Imaging.ImageFormat.Jpeg);
                    }
                }
                else
                {
                    fs = new FileStream(fullPath, FileMode.Create);
                    _metafileImage.WriteTo(fs);
                    fs.Close();
                }
                // Only a folder chosen in the dialog is remembered. After any save error, the
                // remembered folder is cleared, so the next save starts from the default.
                if (!SimpleSettings.AppSettings.QuickSave)
                {
                    SimpleSettings.AppSettings.LastFilePath = new FileInfo(fullPath).DirectoryName;
                    SimpleSettings.AppSettings.Save();
                }
                
            }
            catch (Exception e)
            {
                if (fs != null)
                {
                    fs.Close();
                }

                System.Windows.Forms.MessageBox.Show("Failed to save spectrum image!" + "\r\n" + "Error : " + e.Message.ToString(), "Image Save Error", MessageBoxButtons.OK, MessageBoxIcon.Stop);   
                SimpleSettings.AppSettings.LastFilePath = "";
                SimpleSettings.AppSettings.Save();
            }
            // The references are dropped after the save; the images are not disposed here.
            _bitmapImage = null;
            _metafileImage = null;




        }
        #endregion

        /// <summary>
        /// Reads one capture file fully into memory and hands it to SA.importFromFile with its
        /// name, last-write time and path. Returns true when the import gives a non-null result. A
        /// read failure sets a temporary message, with 5000 as its second element, and returns
        /// false before any GUI change. The overlay menu item is disabled while fewer than two
        /// imports exist and is enabled again once there are more than one.
        /// </summary>
        private Boolean loadScc(string file, bool init)
        {
            bool retVal = false;
            if (SA.TotalImportCount < 2)
            {
                _level2Menu[TOOLS_ID].Controls[OVERLAY_ID].Enabled = false;
            }
            byte[] b = null;
            try
            {
                // The length is converted to int, so a file longer than int.MaxValue bytes fails
                // in Convert and takes the catch path.
                FileStream s = File.OpenRead(file);
                b = new byte[s.Length];
                s.Read(b, 0, Convert.ToInt32(s.Length));
                s.Close();
            }
            catch
            {
                SA.TemporaryMessage = new object[] { "Failed to read capture file!", 5000 };
                return retVal;
            }


            // Only the first file of a batch stores its folder as LastImportDir for the next open
            // dialog.
            if (init == true)
            {
                SimpleSettings.AppSettings.LastImportDir = new FileInfo(file).DirectoryName;
                SimpleSettings.AppSettings.Save();
            }
            retVal=SA.importFromFile(new FileInfo(file).Name, b, System.IO.File.GetLastWriteTime(file), file, true)!=null;
            // The GUI reset runs for the first file of a batch, or whenever exactly one import
            // exists, once the file was read (a file that is no capture leaves no active import).
            if (retVal && (init || SA.TotalImportCount == 1))
            {
                _spectrumPanel.resetMarkers(_markerCount);
                _spectrumPanel.PM = false;
                _spectrumPanel.PropertyInEdit = SAProperty.None;
                setDefaultGuiState();
                _importedFilesControlPanelLeft.Visible = true;
                // A negative id means no file is active yet. Stepping by 1 selects one before the
                // index arithmetic below.
                if (SA.ActiveImportId < 0)
                {
                    SA.changeActiveFile(1);
                }
               

                // A file without a reference line turns the mask off. Errors here, such as having
                // no active import, are ignored.
                try
                {
                    if (SA.ActiveImport.RefLine == null)
                    {
                        SA.setMask(false);  
                    }
                }
                catch { }
                SA.changeActiveFile(SA.ImportedFiles.Count - SA.ActiveImportId - 1);
                markerFromScc();
                Console.WriteLine(SA.ActiveImport.PiBFreq);
                
            }
            // The labels and the realtime status are refreshed even when the import failed.
            setImportInfo();
            setRealtimeStatus(false);
            if (SA.TotalImportCount > 1)
            {
                _level2Menu[TOOLS_ID].Controls[OVERLAY_ID].Enabled = true;
            }
            return retVal;
        }
        
        #region "Slider Events"

        
        /// <summary>
        /// Starts the repeat thread for a held slider. It refuses to start while a repeat thread is
        /// alive, when nothing is in edit, and for a marker edit unless that marker is a frequency
        /// marker. The marker edits are PropertyInEdit values M1 through M1 + Count - 1, and the
        /// list index used is (int)PropertyInEdit - 1.
        /// </summary>
        private void slider1_MouseDown(object sender, MouseEventArgs e)
        {

            if (_sliderChangeThread != null)
            {
                if (_sliderChangeThread.IsAlive)
                {
                    return;
                }
            }

            if (_spectrumPanel.PropertyInEdit == SAProperty.None)
            {
                return;
            }
            if (_spectrumPanel.PropertyInEdit >= SAProperty.M1 && _spectrumPanel.PropertyInEdit <= SAProperty.M1 + (_spectrumPanel.Markers.Count - 1))
            {
                //only the frequency marker can change using slider
                if (_spectrumPanel.Markers[(int)_spectrumPanel.PropertyInEdit - 1].Type != Marker.FREQ)
                {
                    return;
                }
            }
            // _sliderDirection is shared with the thread, and MouseMove keeps updating it while
            // the button is held.
            _sliderDirection = slider1.Increment;
            _sliderChangeThread = new System.Threading.Thread(new System.Threading.ThreadStart(procSliderChange));
            _sliderChangeThread.IsBackground = true;
            _sliderChangeThread.Start();
        }

        /// <summary>
        /// Ends the repeat by aborting the thread, then commits the value built up so far. When
        /// there is no thread, the null access throws inside the try and is ignored.
        /// </summary>
        private void slider1_MouseUp(object sender, MouseEventArgs e)
        {
            try
            {
                _sliderChangeThread.Abort();

            }
            catch
            {
            }
            _spectrumPanel.applyValueInEdit();
        }

        /// <summary>
        /// Every 300 ms, adds 1000 times the slider increment to the value in edit. RefOffset
        /// instead uses the increment divided by 50, with at least one step in its sign. Increment
        /// 120 gives 2000 for RefOffset and 120000 otherwise; 20 gives 1000, and -20 gives -1000.
        /// The loop runs until the thread is aborted, and it commits nothing itself.
        /// </summary>
        private void procSliderChange()
        {
            const int pause = 300; 

            while (true)
        {
            try
            {
                    if (_sliderDirection != 0)
                    {
                        if (_spectrumPanel.PropertyInEdit == SAProperty.RefOffset)
                        {


                            int div = _sliderDirection / 50;
                            if (div == 0)
                            {
                                div = (_sliderDirection < 0) ? -1 : 1;
                            }

                            _spectrumPanel.incrementValueInEdit(div * 1000, false);
                        }
                        else
                        {
                            _spectrumPanel.incrementValueInEdit(1000 * _sliderDirection, false);
                        }
                    }
                    System.Threading.Thread.Sleep(pause);
                }
                catch
                {
                }
            }
        }

        #endregion


        /// <summary>
        /// With presetButton true and the device in realtime, resets SA, the overlay, the markers
        /// and the GUI to defaults; a preset press outside realtime does nothing. With presetButton
        /// false, it switches between imported browsing and live mode according to the realtime
        /// button's text.
        /// </summary>
        private void resetSA(bool presetButton)
        {


            if (SA.Realtime && presetButton)
            {
                Console.WriteLine("Realtime Preset");
                SA.reset(true, true);
                SA.Overlay = null;
                _spectrumPanel.resetMarkers(_markerCount);
                _spectrumPanel.PM = false;
                _spectrumPanel.PropertyInEdit = SAProperty.None;
                _spectrumPanel.PM_Mode = 0;
                setDefaultGuiState();
            }
            else if (!presetButton)
            {
                SA_Button realtimeButton = ((SA_Button)_level2Menu[SYSTEM_ID].Controls[REALTIME_ID]);

                if (realtimeButton.Text == "OFFLINE")
                {
                    // Going offline from realtime with no imports first opens the import dialog.
                    // The switch happens only when at least one import exists afterwards.
                    if (SA.Realtime && SA.TotalImportCount == 0)
                    {
                        importScc();

                    }
                    if (SA.TotalImportCount > 0)
                    {
                        // Sends the stop command to the device before entering imported mode.
                        SA.sendCmd("stop\r\n");
                        SA.Overlay = null;
                        _importedFilesControlPanelLeft.Visible = true;
                        SA.ImportedMode = true;
                        setImportInfo();
                        _spectrumPanel.resetMarkers(_markerCount);
                        _spectrumPanel.PM = false;
                        _spectrumPanel.PropertyInEdit = SAProperty.None;
                        _spectrumPanel.PM_Mode = 0;
                        setDefaultGuiState();
                        setRealtimeStatus(false);
                    }
                }
                else if (realtimeButton.Text == "REALTIME")
                {
                    _importedFilesControlPanelLeft.Visible = false;

                    // Closing and reopening SA returns the window to live data.
                    setRealtimeStatus(true);
                    SA.ImportedMode = false;
                    SA.Overlay = null;
                    SA.close();
                    SA.open();
                    _spectrumPanel.resetMarkers(_markerCount);
                    _spectrumPanel.PM = false;
                    _spectrumPanel.PropertyInEdit = SAProperty.None;
                    _spectrumPanel.PM_Mode = 0;
                    setDefaultGuiState();
                }
            }
        }

        
        /// <summary>
        /// A name of 12 or more characters keeps its first 12, loses any trailing dots and gains
        /// "...". For example, "capture_0001.scc" shows as "capture_0001...". The counter is
        /// 1-based: id 0 of 3 imports reads "File 1 of 3", and it is blank outside imported mode.
        /// </summary>
        private void setImportInfo()
        {
            if (SA.ActiveImport != null)
            {
                _lImportedFileName.Text = SA.ActiveImport.FileName.Length < 12 ? (SA.ActiveImport.FileName) : (SA.ActiveImport.FileName.Substring(0, 12).TrimEnd('.') + "...");
                _lImportedFileTime.Text = SA.ActiveImport.SccTime.ToString(GarverenSpectrumAnalyzer.FORMAT_DATE_TIME);
            }
            if (SA.ImportedMode)
            {
                _lImportedFileCounter.Text = "File " + (SA.ActiveImportId + 1) + " of " + SA.TotalImportCount;
            }
            else
            {
                _lImportedFileCounter.Text = "";
            }

        }


        /// <summary>
        /// While the slider is pressed, copies its increment so that the repeat thread's step
        /// follows the pointer.
        /// </summary>
        private void slider1_MouseMove(object sender, MouseEventArgs e)
        {
            if (slider1.IsPressed)
            {
                _sliderDirection = slider1.Increment;
            }
        }

        /// <summary>
        /// The Resizing flag on the panel is set for the length of a drag-resize and cleared at its
        /// end.
        /// </summary>
        private void SAMainWnd_ResizeBegin(object sender, EventArgs e)
        {
            _spectrumPanel.Resizing = true;
        }

        private void SAMainWnd_ResizeEnd(object sender, EventArgs e)
        {
            _spectrumPanel.Resizing = false;
        }

        

        /// <summary>
        /// The title shows the application name and product version, and setDevMode runs once at
        /// load.
        /// </summary>
        private void SAMainWnd_Load(object sender, EventArgs e)
        {
            this.Text = AppRes.AppName + " v" + Application.ProductVersion;
            setDevMode();
        }

        /// <summary>
        /// Closes the device connection, ignoring any failure, then ends the application unless the
        /// close came from Application.Exit itself.
        /// </summary>
        private void SAMainWnd_FormClosing(object sender, FormClosingEventArgs e)
        {
                try
                {
                    SA.close();
                }
                catch
                {
                }

                
                // Application.Exit raises FormClosing again (ApplicationExitCall); under Mono
                // exiting once more from there recursed without end.
                if (e.CloseReason != CloseReason.ApplicationExitCall) Application.Exit();


        }

        /// <summary>
        /// Repeat loop for a held arrow key. It applies a step based on _sliderDirection and
        /// commits it at once. Span moves by a twentieth of the span against the key direction,
        /// RefOffset by 1, and PMFreq by 2000 only when PM_Mode is 0. Everything else, PMFreq in
        /// other modes included, moves by a twentieth of the span. With nothing in edit in imported
        /// mode, the key steps through the files instead.
        /// </summary>
        private void longKeyPressChange()
        {
            const int pause = 500; ;

            while (true)
            {
                try
                {
                    
                    if (_sliderDirection!=0)
                    {
                        if (_spectrumPanel.PropertyInEdit != SAProperty.None)
                        {
                            if (_spectrumPanel.PropertyInEdit == SAProperty.Span)
                            {
                                _spectrumPanel.incrementValueInEdit(_sliderDirection * -1 * ((int)(SA.Span / 20)), true);
                            }
                            else if (_spectrumPanel.PropertyInEdit == SAProperty.RefOffset)
                            {
                                _spectrumPanel.incrementValueInEdit(_sliderDirection, true);
                            }
                            else if (_spectrumPanel.PropertyInEdit == SAProperty.PMFreq
                                && _spectrumPanel.PM_Mode == 0)
                            {
                                _spectrumPanel.incrementValueInEdit(_sliderDirection * 2000, true);
                            }
                            else
                            {
                                
                                _spectrumPanel.incrementValueInEdit(_sliderDirection * ((int)(SA.Span / 20)), true);
                            }
                            _spectrumPanel.applyValueInEdit();
                        }
                        else if (SA.ImportedMode)//browse files
                        {
                            SA.changeActiveFile(_sliderDirection);
                            
                            this.Invoke(new MethodInvoker(delegate() { setImportInfo(); }));

                        }
                    }
                    // Waits 500 ms in 50 ms slices and checks keyDown in each, so a KeyUp ends the
                    // thread within about 50 ms, without an abort.
                    for (int i = 0; i < pause; i += 50)
                    {
                        if (!keyDown)
                        {
                            return;
                        }
                        System.Threading.Thread.Sleep(50);
                    }
                }
                catch { }
            }
        }





        /// <summary>
        /// Arrow keys start the repeat thread: Left and Down step -1, Right and Up +1. A start is
        /// refused while a repeat thread is alive, when SA is null, in live mode with nothing or
        /// RefOffset in edit, and for markers that are not frequency markers. Keyboard auto-repeat
        /// KeyDown events are refused the same way, so one thread serves the whole press. Ctrl+S
        /// saves an image.
        /// </summary>
        private void SAMainWnd_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Right
                    || e.KeyCode == Keys.Left
                    || e.KeyCode == Keys.Up
                    || e.KeyCode == Keys.Down)
            {
                if (_sliderChangeThread != null)
                {
                    if (_sliderChangeThread.IsAlive)
                    {
                        return;
                    }
                }
                if (SA == null)
                {
                    return;
                }
                if (!SA.ImportedMode)
                {
                    if (_spectrumPanel.PropertyInEdit == SAProperty.None || _spectrumPanel.PropertyInEdit == SAProperty.RefOffset)
                    {
                        return;
                    }
                }
                if (_spectrumPanel.PropertyInEdit >= SAProperty.M1 && _spectrumPanel.PropertyInEdit <= SAProperty.M1 + (_spectrumPanel.Markers.Count - 1))
                {
                    //only the frequency marker can change using keyboard
                    if (_spectrumPanel.Markers[(int)_spectrumPanel.PropertyInEdit - 1].Type != Marker.FREQ)
                    {
                        return;
                    }
                }
                if (e.KeyCode == Keys.Left || e.KeyCode == Keys.Down)
                {
                    _sliderDirection = -1;
                }
                else if (e.KeyCode == Keys.Right || e.KeyCode == Keys.Up)
                {
                    _sliderDirection = 1;
                }
                keyDown = true;
                _sliderChangeThread = new System.Threading.Thread(new System.Threading.ThreadStart(longKeyPressChange));
                _sliderChangeThread.IsBackground = true;
                _sliderChangeThread.Start();



            }

            else if (e.KeyCode == Keys.S && e.Control)
            {
                saveImage();
            }
        }


        /// <summary>
        /// Any key release clears keyDown, which stops a running repeat loop. Key values 48–57 are
        /// the top-row digits and 96–105 the numpad digits; both add that digit. Period, comma and
        /// the numpad decimal all add ".". Numpad plus clears the sign, and minus sets "-", except
        /// for Span, Start, Center and Stop, which never get a minus sign here.
        /// </summary>
        private void SAMainWnd_KeyUp(object sender, KeyEventArgs e)
        {
            keyDown = false;
            if (e.KeyCode == Keys.Return)
            {
                _spectrumPanel.applyValueInEdit();
            }
            else if (e.KeyCode == Keys.Back)
            {
                _spectrumPanel.removeDigit();
            }
            else if (e.KeyValue >= 48 && e.KeyValue <= 57)
            {
                _spectrumPanel.addDigit((e.KeyValue - 48).ToString());
            }
            else if (e.KeyValue >= 96 && e.KeyValue <= 105)
            {
                _spectrumPanel.addDigit((e.KeyValue - 96).ToString());

            }
            else if (e.KeyCode == Keys.Decimal || e.KeyCode == Keys.OemPeriod || e.KeyCode == Keys.Oemcomma)
            {
                _spectrumPanel.addDigit(".");
            }
            else if (e.KeyCode == Keys.Add)
            {
                _spectrumPanel.changeValueInEditSign("");
            }
            else if (e.KeyCode == Keys.OemMinus || e.KeyCode == Keys.Subtract)
            {
                if (_spectrumPanel.PropertyInEdit != SAProperty.Span && _spectrumPanel.PropertyInEdit != SAProperty.Start && _spectrumPanel.PropertyInEdit != SAProperty.Center && _spectrumPanel.PropertyInEdit != SAProperty.Stop)
                {
                    _spectrumPanel.changeValueInEditSign("-");
                }
            }

        }

    }
    #endregion main window
}
