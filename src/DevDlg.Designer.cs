namespace SpectrumAnalyzerControl
{
    partial class DevDlg
    {
        private System.ComponentModel.IContainer components = null;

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
            this._pgDisplay = new System.Windows.Forms.PropertyGrid();
            this.propertyGrid1 = new System.Windows.Forms.PropertyGrid();
            this._pgAnalyzer = new System.Windows.Forms.PropertyGrid();
            this._pgMainWnd = new System.Windows.Forms.PropertyGrid();
            this.SuspendLayout();
            // 
            // _pgDisplay
            // 
            this._pgDisplay.Location = new System.Drawing.Point(-1, 1);
            this._pgDisplay.Name = "_pgDisplay";
            this._pgDisplay.Size = new System.Drawing.Size(338, 483);
            this._pgDisplay.TabIndex = 0;
            // 
            // propertyGrid1
            // 
            this.propertyGrid1.Location = new System.Drawing.Point(343, 1);
            this.propertyGrid1.Name = "propertyGrid1";
            this.propertyGrid1.Size = new System.Drawing.Size(307, 483);
            this.propertyGrid1.TabIndex = 1;
            // 
            // _pgAnalyzer
            // 
            this._pgAnalyzer.Location = new System.Drawing.Point(342, 2);
            this._pgAnalyzer.Name = "_pgAnalyzer";
            this._pgAnalyzer.Size = new System.Drawing.Size(307, 483);
            this._pgAnalyzer.TabIndex = 2;
            // 
            // _pgMainWnd
            // 
            this._pgMainWnd.Location = new System.Drawing.Point(655, 2);
            this._pgMainWnd.Name = "_pgMainWnd";
            this._pgMainWnd.Size = new System.Drawing.Size(324, 483);
            this._pgMainWnd.TabIndex = 3;
            // 
            // DevDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(991, 486);
            this.Controls.Add(this._pgMainWnd);
            this.Controls.Add(this._pgAnalyzer);
            this.Controls.Add(this.propertyGrid1);
            this.Controls.Add(this._pgDisplay);
            this.Name = "DevDlg";
            this.Text = "DevDlg";
            this.Load += new System.EventHandler(this.DevDlg_Load);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.PropertyGrid _pgDisplay;
        private System.Windows.Forms.PropertyGrid propertyGrid1;
        private System.Windows.Forms.PropertyGrid _pgAnalyzer;
        private System.Windows.Forms.PropertyGrid _pgMainWnd;
    }
}
