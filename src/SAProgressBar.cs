/*
 * Shows a borderless, dark dialog with a title, a progress bar and a Cancel button, and closes
 * itself with a DialogResult when the bar fills or Cancel is pressed. The constructor sets the
 * bar's maximum, initProgressBar can later reset the range and value, and addProgress or
 * setProgress move the bar. Either of those closes the form with OK once Value reaches Maximum,
 * while the Cancel button closes it with Cancel.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Security.Principal;

namespace SpectrumAnalyzerControl
{
    public class SAProgressBar : Form
    {
        private IContainer components = null;
        private System.Windows.Forms.ProgressBar _pbMain;
        private Label _lblTitle;

        public SAProgressBar(int maxProgress)
        {
            InitializeComponent();
            _pbMain.Maximum = maxProgress;

            // The Cancel button is built in code rather than in InitializeComponent, using the
            // shared semi-bold font from SAMainWnd, and is placed to the right of the bar.
            SA_Button bCancel = new SA_Button();
            bCancel.BackgroundHover = Properties.Resources.btn_empty_hover;
            bCancel.BackgroundIdle = Properties.Resources.btn_empty_idle;
            bCancel.BackgroundPressed = Properties.Resources.btn_empty_down;
            bCancel.BackgroundSelected = Properties.Resources.btn_empty_selected;
            bCancel.Font = new System.Drawing.Font(SAMainWnd.FontSemiBold, 12, GraphicsUnit.Point);
            bCancel.Location = new System.Drawing.Point(478, 4);
            bCancel.Text = "Cancel";
            bCancel.Click += new EventHandler(_bAbort_Click);
            this.Controls.Add(bCancel);

        }

        private void SAProgressBar_Load(object sender, EventArgs e)
        {
        }

        private void _bAbort_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        public void initProgressBar(int max)
        {
            // Invoke runs the reset on the thread that owns the form and blocks the caller until
            // it finishes, so a worker thread can call this method.
            this.Invoke(new MethodInvoker(delegate()
            {
                Console.WriteLine("Progress bar init in invoke!");
                _pbMain.Maximum = max;
                _pbMain.Minimum = 0;
                _pbMain.Value = 0;
            }));
        }
        
        public void addProgress(int value)
        {
            // The sum is clamped at Maximum, so with Maximum 10 and Value 8, addProgress(5) sets
            // the value to 10 and the form closes with OK.
            _pbMain.Value = Math.Min(_pbMain.Value + value, _pbMain.Maximum);
            if (_pbMain.Value >= _pbMain.Maximum)
            {
                DialogResult = DialogResult.OK;
                Close();
            }
        }

        public void setProgress(int value)
        {
            if (value < _pbMain.Maximum)
                _pbMain.Value = value;
            else
                _pbMain.Value = _pbMain.Maximum;
            if (_pbMain.Value >= _pbMain.Maximum)
            {
                DialogResult = DialogResult.OK;
                Close();
            }

        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this._pbMain = new System.Windows.Forms.ProgressBar();
            this._lblTitle = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // _pbMain
            // 
            this._pbMain.Location = new System.Drawing.Point(12, 32);
            this._pbMain.Name = "_pbMain";
            this._pbMain.Size = new System.Drawing.Size(454, 41);
            this._pbMain.TabIndex = 0;
            // 
            // _lblTitle
            // 
            this._lblTitle.AutoSize = true;
            this._lblTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(186)));
            this._lblTitle.ForeColor = System.Drawing.Color.White;
            this._lblTitle.Location = new System.Drawing.Point(135, 9);
            this._lblTitle.Name = "_lblTitle";
            this._lblTitle.Size = new System.Drawing.Size(230, 20);
            this._lblTitle.TabIndex = 12;
            this._lblTitle.Text = "Building Spectrum Image ...";
            // 
            // SAProgressBar
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(50)))), ((int)(((byte)(50)))), ((int)(((byte)(50)))));
            this.ClientSize = new System.Drawing.Size(560, 85);
            this.ControlBox = false;
            this.Controls.Add(this._lblTitle);
            this.Controls.Add(this._pbMain);
            this.DoubleBuffered = true;
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(186)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "SAProgressBar";
            this.ShowInTaskbar = false;
            this.Text = "SAProgressBar";
            this.Load += new System.EventHandler(this.SAProgressBar_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
