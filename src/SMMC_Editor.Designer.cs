namespace SpectrumAnalyzerControl
{
    partial class SMMC_Editor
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
            this._rtbCfg = new System.Windows.Forms.RichTextBox();
            this._bSave = new SA_Button();
            this._bClose = new SA_Button();
            this._bApply = new SA_Button();
            this.SuspendLayout();
            // 
            // _rtbCfg
            // 
            this._rtbCfg.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._rtbCfg.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(186)));
            this._rtbCfg.Location = new System.Drawing.Point(12, 12);
            this._rtbCfg.Name = "_rtbCfg";
            this._rtbCfg.Size = new System.Drawing.Size(763, 451);
            this._rtbCfg.TabIndex = 0;
            this._rtbCfg.Text = "";
            // 
            // _bSave
            // 
            this._bSave.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this._bSave.BackColor = System.Drawing.Color.Transparent;
            this._bSave.BackgroundHover = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_hover;
            this._bSave.BackgroundIdle = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_idle;
            this._bSave.BackgroundPressed = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_down;
            this._bSave.BackgroundSelected = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_selected;
            this._bSave.DeselectAllowed = false;
            this._bSave.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(186)));
            this._bSave.IdleColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this._bSave.IdleIcon = null;
            this._bSave.Location = new System.Drawing.Point(356, 477);
            this._bSave.Margin = new System.Windows.Forms.Padding(0);
            this._bSave.Name = "_bSave";
            this._bSave.OverlayImages = new System.Drawing.Image[] {};
            this._bSave.SelectedColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(180)))), ((int)(((byte)(187)))));
            this._bSave.SelectedIcon = null;
            this._bSave.Size = new System.Drawing.Size(75, 75);
            this._bSave.TabIndex = 14;
            this._bSave.Togglable = false;
            // 
            // _bClose
            // 
            this._bClose.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this._bClose.BackColor = System.Drawing.Color.Transparent;
            this._bClose.BackgroundHover = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_hover;
            this._bClose.BackgroundIdle = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_idle;
            this._bClose.BackgroundPressed = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_down;
            this._bClose.BackgroundSelected = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_selected;
            this._bClose.DeselectAllowed = false;
            this._bClose.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(186)));
            this._bClose.IdleColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this._bClose.IdleIcon = null;
            this._bClose.Location = new System.Drawing.Point(442, 477);
            this._bClose.Margin = new System.Windows.Forms.Padding(0);
            this._bClose.Name = "_bClose";
            this._bClose.OverlayImages = new System.Drawing.Image[] {};
            this._bClose.SelectedColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(180)))), ((int)(((byte)(187)))));
            this._bClose.SelectedIcon = null;
            this._bClose.Size = new System.Drawing.Size(75, 75);
            this._bClose.TabIndex = 15;
            this._bClose.Togglable = false;
            // 
            // _bApply
            // 
            this._bApply.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this._bApply.BackColor = System.Drawing.Color.Transparent;
            this._bApply.BackgroundHover = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_hover;
            this._bApply.BackgroundIdle = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_idle;
            this._bApply.BackgroundPressed = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_down;
            this._bApply.BackgroundSelected = global::SpectrumAnalyzerControl.Properties.Resources.btn_empty_selected;
            this._bApply.DeselectAllowed = false;
            this._bApply.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(186)));
            this._bApply.IdleColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this._bApply.IdleIcon = null;
            this._bApply.Location = new System.Drawing.Point(269, 477);
            this._bApply.Margin = new System.Windows.Forms.Padding(0);
            this._bApply.Name = "_bApply";
            this._bApply.OverlayImages = new System.Drawing.Image[] {};
            this._bApply.SelectedColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(180)))), ((int)(((byte)(187)))));
            this._bApply.SelectedIcon = null;
            this._bApply.Size = new System.Drawing.Size(75, 75);
            this._bApply.TabIndex = 16;
            this._bApply.Togglable = false;
            // 
            // SMMC_Editor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(30)))), ((int)(((byte)(30)))), ((int)(((byte)(30)))));
            this.ClientSize = new System.Drawing.Size(787, 562);
            this.Controls.Add(this._bApply);
            this.Controls.Add(this._bClose);
            this.Controls.Add(this._bSave);
            this.Controls.Add(this._rtbCfg);
            this.MinimumSize = new System.Drawing.Size(700, 600);
            this.Name = "SMMC_Editor";
            this.ShowIcon = false;
            this.Text = "Monitoring Configuration Editor";
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.RichTextBox _rtbCfg;
        private SA_Button _bSave;
        private SA_Button _bClose;
        private System.Windows.Forms.ToolTip _toolTip;
        private SA_Button _bApply;
    }
}
