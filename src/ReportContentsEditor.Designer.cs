namespace SpectrumAnalyzerControl
{
    partial class ReportContentsEditor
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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this._lbSites = new System.Windows.Forms.ListBox();
            this._lSites = new System.Windows.Forms.Label();
            this._pSiteDetails = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // _lbSites
            // 
            this._lbSites.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this._lbSites.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(186)));
            this._lbSites.FormattingEnabled = true;
            this._lbSites.ItemHeight = 16;
            this._lbSites.Location = new System.Drawing.Point(3, 34);
            this._lbSites.Name = "_lbSites";
            this._lbSites.Size = new System.Drawing.Size(168, 356);
            this._lbSites.TabIndex = 0;
            this._lbSites.SelectedIndexChanged += new System.EventHandler(this._lbSites_SelectedIndexChanged);
            // 
            // _lSites
            // 
            this._lSites.AutoSize = true;
            this._lSites.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(186)));
            this._lSites.ForeColor = System.Drawing.Color.White;
            this._lSites.Location = new System.Drawing.Point(62, 11);
            this._lSites.Name = "_lSites";
            this._lSites.Size = new System.Drawing.Size(50, 20);
            this._lSites.TabIndex = 4;
            this._lSites.Text = "Sites";
            // 
            // _pSiteDetails
            // 
            this._pSiteDetails.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._pSiteDetails.AutoScroll = true;
            this._pSiteDetails.Location = new System.Drawing.Point(175, 3);
            this._pSiteDetails.Name = "_pSiteDetails";
            this._pSiteDetails.Size = new System.Drawing.Size(677, 403);
            this._pSiteDetails.TabIndex = 5;
            // 
            // ReportContentsEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(30)))), ((int)(((byte)(30)))), ((int)(((byte)(30)))));
            this.Controls.Add(this._pSiteDetails);
            this.Controls.Add(this._lSites);
            this.Controls.Add(this._lbSites);
            this.Name = "ReportContentsEditor";
            this.Size = new System.Drawing.Size(855, 410);
            this.Resize += new System.EventHandler(this.ReportContentsEditor_Resize);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ListBox _lbSites;
        private System.Windows.Forms.Label _lSites;
        private System.Windows.Forms.Panel _pSiteDetails;
    }
}
