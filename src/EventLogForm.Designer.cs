namespace SpectrumAnalyzerControl
{
    partial class EventLogForm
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
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EventLogForm));
            this._tbLog = new System.Windows.Forms.TextBox();
            this._cbComOnly = new System.Windows.Forms.CheckBox();
            this._bCopy = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // _tbLog
            // 
            this._tbLog.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._tbLog.Location = new System.Drawing.Point(4, 30);
            this._tbLog.Multiline = true;
            this._tbLog.Name = "_tbLog";
            this._tbLog.ReadOnly = true;
            this._tbLog.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this._tbLog.Size = new System.Drawing.Size(827, 380);
            this._tbLog.TabIndex = 0;
            // 
            // _cbComOnly
            // 
            this._cbComOnly.AutoSize = true;
            this._cbComOnly.Location = new System.Drawing.Point(12, 7);
            this._cbComOnly.Name = "_cbComOnly";
            this._cbComOnly.Size = new System.Drawing.Size(74, 17);
            this._cbComOnly.TabIndex = 1;
            this._cbComOnly.Text = "COM Only";
            this._cbComOnly.UseVisualStyleBackColor = true;
            // 
            // _bCopy
            // 
            this._bCopy.Location = new System.Drawing.Point(92, 3);
            this._bCopy.Name = "_bCopy";
            this._bCopy.Size = new System.Drawing.Size(147, 23);
            this._bCopy.TabIndex = 2;
            this._bCopy.Text = "Copy to clipboard";
            this._bCopy.UseVisualStyleBackColor = true;
            this._bCopy.Click += new System.EventHandler(this._bCopy_Click);
            // 
            // EventLogForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(833, 413);
            this.Controls.Add(this._bCopy);
            this.Controls.Add(this._cbComOnly);
            this.Controls.Add(this._tbLog);
            this.Icon = AppRes.AppIcon;
            this.Name = "EventLogForm";
            this.Text = "Log";
            this.Load += new System.EventHandler(this.EventLogForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TextBox _tbLog;
        private System.Windows.Forms.CheckBox _cbComOnly;
        private System.Windows.Forms.Button _bCopy;
    }
}
