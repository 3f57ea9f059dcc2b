using System.Windows.Forms;
using System.Drawing;

namespace SpectrumAnalyzerControl
{
    /// <summary>
    /// ImageViewer class shows the considered image of the graphic on a separate form
    /// </summary>
    public class ImageViewer : Form
    {
        private System.ComponentModel.IContainer components = null;
        private PictureBox _pbImage;

        #region Constructor

        /// <summary>
        /// Constructs form and components
        /// </summary>
        /// <param name="title">The title of the window</param>
        /// <param name="image">An Image object that contains the image to be shown</param>
        public ImageViewer(string title, Image image)
        {
            InitializeComponent();
            // A null title keeps the default "Image Viewer".
            if (title != null)
                Text = title;
            if (image != null)
            {
                _pbImage.Image = image;
                // The window is made 20 and 40 px larger than the image to leave room for the
                // frame and caption.
                Size = new Size(image.Width + 20, image.Height + 40);
                // ClientRectangle is read after Size is set, so the picture box fills at least the
                // new client area. An image larger than a window the screen limits keeps its size,
                // and the form scrolls.
                _pbImage.MinimumSize = new Size(ClientRectangle.Width, ClientRectangle.Height);
                _pbImage.Size = image.Size;
            }
            else
                _pbImage.Image = _pbImage.ErrorImage;
        }
        #endregion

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

        /// <summary>
        /// Creates and lays out the form's controls
        /// </summary>
        private void InitializeComponent()
        {
            this._pbImage = new PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this._pbImage)).BeginInit();
            this.SuspendLayout();
            // 
            // _pbImage
            // 
            this._pbImage.Location = new Point(0, 0);
            this._pbImage.Name = "_pbImage";
            this._pbImage.Size = new Size(984, 662);
            this._pbImage.SizeMode = PictureBoxSizeMode.CenterImage;
            this._pbImage.TabIndex = 0;
            this._pbImage.TabStop = false;
            // 
            // ImageViewer
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AutoScroll = true;
            this.ClientSize = new Size(984, 662);
            this.Controls.Add(this._pbImage);
            this.MinimumSize = new Size(300, 300);
            this.Name = "ImageViewer";
            this.ShowIcon = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Image Viewer";
            ((System.ComponentModel.ISupportInitialize)(this._pbImage)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
