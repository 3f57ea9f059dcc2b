/*
 * Edits a spectrum mask as a name, a relative flag and a grid of whole-number points, and redraws
 * the points on a side panel at every paint. show fills the controls from a line with _filling
 * set, so its own control changes are not taken as edits. Any later edit clears _fullPath and
 * repaints. getPoints parses and sorts the grid, and makeLine checks it and builds the line that
 * Save writes under SAMainWnd.REF_LINES_DIR and Apply hands to SA. Closing the window always
 * raises "Mask" on SA.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace SpectrumAnalyzerControl
{
    /// <summary>
    /// Loads, edits, saves and applies a spectrum mask. Points are kHz and dBm; a relative mask
    /// holds offsets from the mask centre and level, an absolute one the values themselves.
    /// </summary>
    public class MaskEditor : Form
    {
        private GarverenSpectrumAnalyzer SA;
        /// <summary>
        /// Path of the file the shown mask was loaded from or saved to; empty once the user edits
        /// anything. makeLine passes it into every line it builds.
        /// </summary>
        private string _fullPath = "";
        /// <summary>
        /// True only inside show, while it writes the controls itself.
        /// </summary>
        private bool _filling;

        private TextBox _tbName = new TextBox();
        private CheckBox _cbRelative = new CheckBox();
        private DataGridView _grid = new DataGridView();
        private Panel _maskPanel = new Panel();

        public MaskEditor(SCRefLine refLine, GarverenSpectrumAnalyzer sa)
        {
            SA = sa;
            Text = "Mask Editor";
            ClientSize = new Size(900, 480);
            StartPosition = FormStartPosition.CenterScreen;

            Label name = new Label();
            name.Text = "Name";
            name.SetBounds(10, 13, 45, 20);
            _tbName.SetBounds(60, 10, 180, 24);
            _cbRelative.Text = "Relative";
            _cbRelative.SetBounds(255, 10, 90, 24);

            _grid.SetBounds(10, 44, 335, 380);
            _grid.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
            _grid.Columns.Add("freq", "");
            _grid.Columns.Add("level", "");
            _grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;

            _maskPanel.SetBounds(355, 10, 535, 414);
            _maskPanel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            // Each paint re-reads the grid, so unparsable rows are never drawn and the picture
            // follows every accepted edit.
            _maskPanel.Paint += (s, e) => MaskImage.Draw(e.Graphics, _maskPanel.ClientRectangle, _cbRelative.Checked, getDrawPoints());
            _maskPanel.Resize += (s, e) => _maskPanel.Invalidate();

            Controls.AddRange(new Control[] { name, _tbName, _cbRelative, _grid, _maskPanel,
                createButton("Load", 10, loadMask), createButton("Save", 100, saveMask),
                createButton("Apply", 190, applyMask), createButton("Close", 280, (s, e) => Close()) });

            // Every kind of edit (cell, removed row, name, relative flag) goes through edited.
            _grid.CellValueChanged += (s, e) => edited();
            _grid.RowsRemoved += (s, e) => edited();
            _tbName.TextChanged += (s, e) => edited();
            _cbRelative.CheckedChanged += (s, e) => { setHeaders(); edited(); };
            // The window syncs its mask buttons with SA.RefLine on "Mask", also when none was applied.
            FormClosed += (s, e) => SA.NotifyPropertyChanged("Mask");

            // Without a line, a four-point default named Mask#1 is shown, spanning -3000 to 3000
            // kHz.
            if (refLine != null)
                show(refLine);
            else
                show(new SCRefLine("Mask#1", true, new Point[] { new Point(-3000, -40), new Point(-1000, 0), new Point(1000, 0), new Point(3000, -40) }, 0, "", 0, SC_Device.SC_24_40));
        }

        private Button createButton(string text, int x, EventHandler click)
        {
            Button b = new Button();
            b.Text = text;
            b.SetBounds(x, 440, 80, 28);
            b.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            b.Click += click;
            return b;
        }

        private void setHeaders()
        {
            _grid.Columns[0].HeaderText = _cbRelative.Checked ? "Offset, kHz" : "Frequency, kHz";
            _grid.Columns[1].HeaderText = _cbRelative.Checked ? "Level, dB" : "Level, dBm";
        }

        /// <summary>
        /// An edited mask no longer matches the file it came from.
        /// </summary>
        private void edited()
        {
            // Suppresses the changes that show makes itself, so loading keeps the loaded path.
            if (_filling) return;
            _fullPath = "";
            _maskPanel.Invalidate();
        }

        private void show(SCRefLine line)
        {
            // Rows.Clear raises RowsRemoved and setting the name or flag raises their handlers;
            // the flag makes all of them return early.
            _filling = true;
            _tbName.Text = line.Name;
            _cbRelative.Checked = line.IsRelative;
            _grid.Rows.Clear();
            foreach (Point p in line.BasePoints)
                _grid.Rows.Add(p.X.ToString(), p.Y.ToString());
            // A line without a path shows as not coming from a file.
            _fullPath = line.FullPath ?? "";
            _filling = false;
            // Called directly because CheckedChanged does not fire when the flag keeps its value,
            // which would leave the headers unset.
            setHeaders();
            _maskPanel.Invalidate();
        }

        /// <summary>
        /// The grid's points in frequency order; rows that are not two whole numbers are skipped.
        /// </summary>
        private List<Point> getPoints()
        {
            List<Point> points = new List<Point>();
            foreach (DataGridViewRow row in _grid.Rows)
            {
                int f, l;
                // The blank append row is excluded, and a cell that is empty or not an integer
                // makes the whole row drop out.
                if (!row.IsNewRow && int.TryParse(Convert.ToString(row.Cells[0].Value), out f) && int.TryParse(Convert.ToString(row.Cells[1].Value), out l))
                    points.Add(new Point(f, l));
            }
            // Frequency order is imposed here, whatever order the rows were typed in.
            points.Sort((a, b) => a.X.CompareTo(b.X));
            return points;
        }

        private Dictionary<double, double> getDrawPoints()
        {
            Dictionary<double, double> points = new Dictionary<double, double>();
            // Points with the same frequency collapse to one key, the last in sorted order
            // winning; rows (100, -10) and (100, -20) draw as a single point.
            foreach (Point p in getPoints())
                points[p.X] = p.Y;
            return points;
        }

        private SCRefLine makeLine()
        {
            List<Point> points = getPoints();
            // Fewer than two parsed points, or a blank or all-space name, shows an error and
            // yields no line.
            if (points.Count < 2 || _tbName.Text.Trim().Length == 0)
            {
                MessageBox.Show("A mask needs a name and at least two points.", "Mask Editor", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return null;
            }
            // The top level starts at -120, so points -40, 0, 0, -40 give 0, but a mask lying
            // wholly below -120 still reports -120.
            int max = -120;
            foreach (Point p in points)
                if (p.Y > max) max = p.Y;
            // The name is trimmed and SA.FrequencyStep is truncated to int.
            return new SCRefLine(_tbName.Text.Trim(), _cbRelative.Checked, points.ToArray(), max, _fullPath, (int)SA.FrequencyStep, SA.CurrentDevice);
        }

        private void loadMask(object sender, EventArgs e)
        {
            // A null result leaves the editor unchanged.
            SCRefLine line = SCRefLine.LoadRefLine(SA);
            if (line != null)
                show(line);
        }

        private void saveMask(object sender, EventArgs e)
        {
            SCRefLine line = makeLine();
            if (line == null) return;
            if (!Directory.Exists(SAMainWnd.REF_LINES_DIR))
                Directory.CreateDirectory(SAMainWnd.REF_LINES_DIR);
            // The file name is the trimmed mask name plus .txt, so a mask named Mask#1 goes to
            // REF_LINES_DIR\Mask#1.txt.
            string path = SAMainWnd.REF_LINES_DIR + "\\" + line.Name + ".txt";
            line.saveReferenceLine(path);
            // Assigned directly rather than through edited, so the editor now tracks the saved
            // file.
            _fullPath = path;
        }

        private void applyMask(object sender, EventArgs e)
        {
            SCRefLine line = makeLine();
            if (line == null) return;
            // The line is handed over first and the mask switched on afterwards.
            SA.setMask(line);
            SA.setMask(true);
        }
    }
}
