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
            this._pg1 = new System.Windows.Forms.PropertyGrid();
            this.propertyGrid1 = new System.Windows.Forms.PropertyGrid();
            this._pg2 = new System.Windows.Forms.PropertyGrid();
            this._pg3 = new System.Windows.Forms.PropertyGrid();
            this.SuspendLayout();
            // 
            // _pg1
            // 
            this._pg1.Location = new System.Drawing.Point(-1, 1);
            this._pg1.Name = "_pg1";
            this._pg1.Size = new System.Drawing.Size(338, 483);
            this._pg1.TabIndex = 0;
            // 
            // propertyGrid1
            // 
            this.propertyGrid1.Location = new System.Drawing.Point(343, 1);
            this.propertyGrid1.Name = "propertyGrid1";
            this.propertyGrid1.Size = new System.Drawing.Size(307, 483);
            this.propertyGrid1.TabIndex = 1;
            // 
            // _pg2
            // 
            this._pg2.Location = new System.Drawing.Point(342, 2);
            this._pg2.Name = "pg2";
            this._pg2.Size = new System.Drawing.Size(307, 483);
            this._pg2.TabIndex = 2;
            // 
            // _pg3
            // 
            this._pg3.Location = new System.Drawing.Point(655, 2);
            this._pg3.Name = "pg3";
            this._pg3.Size = new System.Drawing.Size(324, 483);
            this._pg3.TabIndex = 3;
            // 
            // DevDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(991, 486);
            this.Controls.Add(this._pg3);
            this.Controls.Add(this._pg2);
            this.Controls.Add(this.propertyGrid1);
            this.Controls.Add(this._pg1);
            this.Name = "DevDlg";
            this.Text = "DevDlg";
            this.Load += new System.EventHandler(this.DevDlg_Load);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.PropertyGrid _pg1;
        private System.Windows.Forms.PropertyGrid propertyGrid1;
        private System.Windows.Forms.PropertyGrid _pg2;
        private System.Windows.Forms.PropertyGrid _pg3;
    }
}
