/*
 * Loads GPX tracks into the analyzer and geotags its imported captures from them. A file can come
 * from the constructor argument, from a drop on the dialog or from the browse dialog. Each file
 * that loads is followed at once by a geotag with the offset now in the three boxes. The Geotag
 * button applies the offset again after it is edited. The analyzer holds both the track and the
 * imports: the dialog only forwards calls and then rebuilds its list of imports from the analyzer.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SpectrumAnalyzerControl
{
    /// <summary>
    /// GPX import: loads a .gpx file (given, dropped on the dialog or chosen), takes the time
    /// offset between the track and the captures, and geotags the imports through geotagImports.
    /// </summary>
    public class SM_GPS_Impot : Form
    {
        /// <summary>
        /// The analyzer that owns the loaded track and the import list that loadGpx and
        /// geotagImports act on.
        /// </summary>
        private GarverenSpectrumAnalyzer SA;
        private Label _lFile = new Label();
        private NumericUpDown _nHours = new NumericUpDown();
        private NumericUpDown _nMinutes = new NumericUpDown();
        private NumericUpDown _nSeconds = new NumericUpDown();
        private ListBox _lbImports = new ListBox();

        public SM_GPS_Impot(GarverenSpectrumAnalyzer analyzer, string file)
        {
            SA = analyzer;
            Text = "Import GPS Positions From GPX";
            Icon = AppRes.AppIcon;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(520, 330);
            AllowDrop = true;
            // Only file drops are accepted, and they show the copy cursor; any other data shows
            // the no-drop cursor and never reaches DragDrop.
            DragEnter += delegate(object s, DragEventArgs e) { e.Effect = e.Data.GetDataPresent(DataFormats.FileDrop) ? DragDropEffects.Copy : DragDropEffects.None; };
            // Each dropped file is loaded in turn, so several GPX files geotag one after another
            // and the label names the last one that loaded.
            DragDrop += delegate(object s, DragEventArgs e) { foreach (string f in (string[])e.Data.GetData(DataFormats.FileDrop)) loadFile(f); };

            Button browse = new Button() { Text = "Open GPX...", Location = new Point(10, 10), Width = 100 };
            browse.Click += delegate
            {
                OpenFileDialog ofd = new OpenFileDialog();
                ofd.Filter = "GPX Files (*.gpx)|*.gpx|All Files (*.*)|*.*";
                ofd.Multiselect = true;
                if (ofd.ShowDialog() == DialogResult.OK) foreach (string f in ofd.FileNames) loadFile(f);
            };
            _lFile.Text = "No GPX file loaded (open one or drop it here)";
            _lFile.Location = new Point(120, 15);
            _lFile.Size = new Size(390, 20);

            Label offset = new Label() { Text = "Time offset (track time = capture time + offset)  h / min / s:", Location = new Point(10, 45), AutoSize = true };
            // The three boxes are added into one TimeSpan, so their signs may differ: 1 h, -30 min
            // and 0 s give an offset of 30 minutes.
            _nHours.Minimum = -24; _nHours.Maximum = 24;
            _nMinutes.Minimum = -59; _nMinutes.Maximum = 59;
            _nSeconds.Minimum = -59; _nSeconds.Maximum = 59;
            _nHours.Location = new Point(10, 68); _nHours.Width = 60;
            _nMinutes.Location = new Point(80, 68); _nMinutes.Width = 60;
            _nSeconds.Location = new Point(150, 68); _nSeconds.Width = 60;
            Button apply = new Button() { Text = "Geotag", Location = new Point(230, 66), Width = 90 };
            apply.Click += delegate { geotag(); };

            _lbImports.Location = new Point(10, 100);
            _lbImports.Size = new Size(500, 185);
            Button close = new Button() { Text = "Close", Location = new Point(420, 295), Width = 90, DialogResult = DialogResult.OK };

            Controls.AddRange(new Control[] { browse, _lFile, offset, _nHours, _nMinutes, _nSeconds, apply, _lbImports, close });
            AcceptButton = close;
            // The list is filled before any track is loaded, so it shows from the start which
            // imports have no position.
            listImports();
            // A path handed in by the caller is loaded and geotagged as soon as the dialog is
            // built.
            if (file != null) loadFile(file);
        }

        private void loadFile(string file)
        {
            try
            {
                // loadGpx returns the number of track points it read, which the label reports
                // beside the file name.
                int points = SA.loadGpx(file);
                _lFile.Text = System.IO.Path.GetFileName(file) + " : " + points + " track points";
            }
            catch (Exception e)
            {
                MessageBox.Show("Failed to load GPX file " + file + ". Error : " + e.Message, "GPX Import Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                // On a failed load the method returns before geotag, so the import list is not
                // touched.
                return;
            }
            geotag();
        }

        private void geotag()
        {
            // Each box goes through value first, so text typed but not yet committed is counted.
            SA.geotagImports(new TimeSpan(value(_nHours), value(_nMinutes), value(_nSeconds)));
            listImports();
        }

        /// <summary>
        /// The number typed in the box; Mono's NumericUpDown.Value misses typing not yet validated.
        /// </summary>
        private static int value(NumericUpDown n)
        {
            decimal v;
            // Text that parses is clamped into the box's range and written back to Value: 75 typed
            // in the minutes box becomes 59. Text that does not parse leaves Value as it was.
            if (decimal.TryParse(n.Text, out v)) n.Value = Math.Max(n.Minimum, Math.Min(n.Maximum, v));
            // The cast cuts off any fraction, toward zero: 2.7 gives 2 and -2.7 gives -2.
            return (int)n.Value;
        }

        private void listImports()
        {
            // The list is rebuilt from the analyzer on every call, so it always reflects the
            // latest geotag.
            _lbImports.Items.Clear();
            foreach (SCC_IMPORT scc in SA.ImportedFiles)
            {
                // Each row shows the file name, the capture time and either the position or "no
                // position". Coordinates use the invariant culture, so the decimal separator is
                // always a dot with six decimals.
                _lbImports.Items.Add(scc.FileName + "   " + scc.SccTime.ToString(GarverenSpectrumAnalyzer.FORMAT_DATE_TIME) + "   " +
                    (scc.IsGeotagged ? scc.Latitude.ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture) + ", " +
                    scc.Longitude.ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture) : "no position"));
            }
        }
    }
}
