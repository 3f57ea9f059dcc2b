namespace SpectrumAnalyzerControl
{
    partial class FWUpgradeDialog
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this._lbFiles = new System.Windows.Forms.ListBox();
            this._lSelectFile = new System.Windows.Forms.Label();
            this._bStartStopUpgrade = new System.Windows.Forms.Button();
            this._bClose = new System.Windows.Forms.Button();
            this._pbProgress = new System.Windows.Forms.ProgressBar();
            this._lWarning = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // _lbFiles
            // 
            this._lbFiles.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(186)));
            this._lbFiles.FormattingEnabled = true;
            this._lbFiles.ItemHeight = 16;
            this._lbFiles.Location = new System.Drawing.Point(12, 25);
            this._lbFiles.Name = "_lbFiles";
            this._lbFiles.Size = new System.Drawing.Size(175, 164);
            this._lbFiles.TabIndex = 0;
            this._lbFiles.SelectedIndexChanged += new System.EventHandler(this._lbFiles_SelectedIndexChanged);
            // 
            // _lSelectFile
            // 
            this._lSelectFile.AutoSize = true;
            this._lSelectFile.Location = new System.Drawing.Point(12, 9);
            this._lSelectFile.Name = "_lSelectFile";
            this._lSelectFile.Size = new System.Drawing.Size(134, 13);
            this._lSelectFile.TabIndex = 1;
            this._lSelectFile.Text = "Please select firmware file :";
            // 
            // _bStartStopUpgrade
            // 
            this._bStartStopUpgrade.Enabled = false;
            this._bStartStopUpgrade.Location = new System.Drawing.Point(193, 54);
            this._bStartStopUpgrade.Name = "_bStartStopUpgrade";
            this._bStartStopUpgrade.Size = new System.Drawing.Size(151, 37);
            this._bStartStopUpgrade.TabIndex = 2;
            this._bStartStopUpgrade.Text = "Start Upgrade";
            this._bStartStopUpgrade.UseVisualStyleBackColor = true;
            this._bStartStopUpgrade.Click += new System.EventHandler(this._bStartStopUpgrade_Click);
            // 
            // _bClose
            // 
            this._bClose.Location = new System.Drawing.Point(193, 152);
            this._bClose.Name = "_bClose";
            this._bClose.Size = new System.Drawing.Size(151, 37);
            this._bClose.TabIndex = 3;
            this._bClose.Text = "Close";
            this._bClose.UseVisualStyleBackColor = true;
            this._bClose.Click += new System.EventHandler(this._bClose_Click);
            // 
            // _pbProgress
            // 
            this._pbProgress.Location = new System.Drawing.Point(193, 25);
            this._pbProgress.Name = "_pbProgress";
            this._pbProgress.Size = new System.Drawing.Size(151, 23);
            this._pbProgress.TabIndex = 4;
            // 
            // _lWarning
            // 
            this._lWarning.AutoSize = true;
            this._lWarning.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._lWarning.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(186)));
            this._lWarning.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this._lWarning.Location = new System.Drawing.Point(3, 97);
            this._lWarning.Name = "_lWarning";
            this._lWarning.Size = new System.Drawing.Size(341, 50);
            this._lWarning.TabIndex = 5;
            this._lWarning.Text = "DO NOT DISCONNECT OR \r\nTURN OFF " + AppRes.DeviceName.ToUpper();
            this._lWarning.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this._lWarning.Visible = false;
            // 
            // FWUpgradeDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(347, 195);
            this.ControlBox = false;
            this.Controls.Add(this._lWarning);
            this.Controls.Add(this._pbProgress);
            this.Controls.Add(this._bClose);
            this.Controls.Add(this._bStartStopUpgrade);
            this.Controls.Add(this._lSelectFile);
            this.Controls.Add(this._lbFiles);
            this.Name = "FWUpgradeDialog";
            this.Text = AppRes.DeviceName + " Firmware Upgrade";
            this.Load += new System.EventHandler(this.FWUpgradeDialog_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ListBox _lbFiles;
        private System.Windows.Forms.Label _lSelectFile;
        private System.Windows.Forms.Button _bStartStopUpgrade;
        private System.Windows.Forms.Button _bClose;
        private System.Windows.Forms.ProgressBar _pbProgress;
        private System.Windows.Forms.Label _lWarning;
    }
}
