/*
 * A vertical press-and-drag control that turns pointer distance into a signed step value. A press
 * is accepted only in the middle band, between 40% and 60% of the height. Dragging above or below
 * that band sets Increment, which is positive upward and negative downward and grows tenfold per
 * 50 pixels, capped at ±500. Releasing the button resets all press state. Painting layers a
 * state-dependent background, a pressed icon that follows the pointer, an idle icon, optional
 * centred text and a plus or minus icon. Callers read IsPressed and Increment.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;


namespace SpectrumAnalyzerControl
{
    public class Slider : UserControl
    {
        private Color _idleColor = ColorTranslator.FromHtml("#ffffff");
        private Color _selectedColor = ColorTranslator.FromHtml("#00b4bb");

        private Image _bgImageIdle;
        private Image _bgImageHover;
        private Image _bgImagePressed;

        private Image _idleIcon;
        private Image _plusPressedIcon;
        private Image _minusPressedIcon;
        private Image _pressedIcon;

        /// <summary>
        /// volatile, so reads from another thread see the latest pressed state.
        /// </summary>
        private volatile bool _pressed;
        private bool _mouseHover;

        /// <summary>
        /// Far off-screen point used as "no press"; OnMouseUp restores it.
        /// </summary>
        private Point _pressedLocation = new Point(-9999, -9999);

        private int _increment;
        private int _distanceToCenter;

        private IContainer components;

        public Slider()
        {

            InitializeComponent();
            // With standard double-click off, fast repeated clicks arrive as separate presses.
            this.SetStyle(ControlStyles.StandardDoubleClick, false);
            this.UpdateStyles();
        }

        public Color IdleColor
        {
            get { return _idleColor; }
            set { _idleColor = value; Invalidate(); }
        }

        public Color SelectedColor
        {
            get { return _selectedColor; }
            set { _selectedColor = value; Invalidate(); }
        }

        public Image BackgroundIdle
        {
            get { return _bgImageIdle; }
            set { _bgImageIdle = value; Invalidate(); }
        }

        public Image BackgroundHover
        {
            get { return _bgImageHover; }
            set { _bgImageHover = value; Invalidate(); }
        }

        public Image BackgroundPressed
        {
            get { return _bgImagePressed; }
            set { _bgImagePressed = value; Invalidate(); }
        }

        public Image IdleIcon
        {
            get { return _idleIcon; }
            set { _idleIcon = value; Invalidate(); }
        }

        public Image PlusPressedIcon
        {
            get { return _plusPressedIcon; }
            set { _plusPressedIcon = value; Invalidate(); }
        }

        public Image MinusPressedIcon
        {
            get { return _minusPressedIcon; }
            set { _minusPressedIcon = value; Invalidate(); }
        }

        public Image PressedIcon
        {
            get { return _pressedIcon; }
            set { _pressedIcon = value; Invalidate(); }
        }

        public bool IsPressed
        { get { return _pressed; } }

        public int Increment
        { get { return _increment; } }

        /// <summary>
        /// Left and Right are treated as input keys, so they reach key events instead of moving
        /// focus.
        /// </summary>
        protected override bool IsInputKey(Keys keyData)
        {
            if (keyData == Keys.Right || keyData == Keys.Left)
            {
                return true;
            }
            return base.IsInputKey(keyData);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

            if (_pressed)
            {
                if (_bgImagePressed != null)
                {
                    e.Graphics.DrawImage(_bgImagePressed, 0, 0, this.Width, this.Height);

                    if (_pressedIcon != null)
                    {
                        float padding = 0.2f;
                        int heightOffset = 0;

                        // The pressed icon follows the pointer but is clamped to ±20% of the
                        // height. With Height 300, a press at Y = 250 gives offset 60, and Y = 170
                        // gives offset 20.
                        if (_pressedLocation.Y > Height / 2 + padding * Height)
                        { heightOffset = (int)(padding * Height); }
                        else if (_pressedLocation.Y < Height / 2 - padding * Height)
                        { heightOffset = (int)(-1.0f * padding * Height); }
                        else
                        { heightOffset = _pressedLocation.Y - Height / 2; }

                        e.Graphics.DrawImage(_pressedIcon, 0, heightOffset, this.Width, this.Height);
                    }
                }
                else
                {
                    // Without a background image for a state, a solid BackColor is set instead.
                    this.BackColor = Color.DarkBlue;
                }
            }
            else if (_mouseHover)
            {
                if (_bgImageHover != null)
                { e.Graphics.DrawImage(_bgImageHover, 0, 0, this.Width, this.Height); }
                else
                { this.BackColor = Color.LightGreen; }
            }
            else
            {
                if (_bgImageIdle != null)
                { e.Graphics.DrawImage(_bgImageIdle, 0, 0, this.Width, this.Height); }
                else
                { this.BackColor = Color.Black; }
            }


            // The idle icon is drawn on top of every state's background.
            if (_idleIcon != null)
            { e.Graphics.DrawImage(_idleIcon, 0, 0, this.Width, this.Height); }

            if (this.Text != "")
            { drawText(e.Graphics,_idleColor ); }

            if(_pressed)
            {

                if (_increment < 0)
                {
                    if (_minusPressedIcon != null)
                    { e.Graphics.DrawImage(_minusPressedIcon, 0, 0, Width, Height); }
                }
                else if( _increment > 0 )
                {
                    if (_plusPressedIcon != null)
                    { e.Graphics.DrawImage(_plusPressedIcon, 0, 0, Width, Height); }
                }

                // While pressed, the text is drawn a second time in the selected colour over the
                // idle-colour text.
                if (this.Text.Trim().Length > 0)
                { drawText(e.Graphics, _selectedColor); }
            }

            base.OnPaint(e);
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            _mouseHover = true;
            this.Invalidate();
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            // While pressed, leaving keeps the hover look and does not raise MouseLeave.
            if (!_pressed)
            {
                _mouseHover = false;
                this.Invalidate();
                base.OnMouseLeave(e);
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // With Height 300, only presses with 120 < Y < 180 start a drag; a press outside the
            // band clears state and skips base OnMouseDown.
            if (e.Location.Y > Height * 0.4 && e.Location.Y < Height * 0.6)
            {
                _increment = 0;
                _pressed = true;
                _pressedLocation = e.Location;
                base.OnMouseDown(e);
            }
            else
            {
                _pressed = false;
                _increment = 0;
            }
            

            Invalidate();
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            _pressed = false;
            _increment = 0;
            _distanceToCenter = 0;
            _pressedLocation = new Point(-9999, -9999);

            Invalidate();
            base.OnMouseUp(e);
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {

            int increment_Max = 500;
            
            if (_pressed)
            {
                _pressedLocation = e.Location;
                int _tmp_increment = 0;

                if (e.Location.Y < Height * 0.4)
                {
                    // Distance is measured from the band edge. With Height 300, Y = 70 gives 150 -
                    // 70 - 30 = 50, so the increment is 10^1 = 10; Y = 20 gives 100, so the
                    // increment is 100.
                    _distanceToCenter = (Height / 2) - e.Location.Y - (int)(Height * 0.1);
                    // Negative distances, and those above 200, become 200, which is the maximum.
                    // 10^4 then exceeds the 500 cap.
                    if (_distanceToCenter > (200) || _distanceToCenter < 0)
                    { _distanceToCenter = 200; }

                    // The int cast truncates, so a point just outside the band gives 1. Distances
                    // of 135 or more give over 500 and are capped.
                    _tmp_increment = (int)Math.Pow(10, _distanceToCenter / 50.0);
                    
                }
                else if (e.Location.Y > Height * 0.6)
                {
                    _distanceToCenter = e.Location.Y - (Height / 2) - (int)(Height * 0.1);
                    if (_distanceToCenter > (200) || _distanceToCenter < 0)
                    { _distanceToCenter = 200; }

                    _tmp_increment = -1 * (int)Math.Pow(10, _distanceToCenter / 50.0);
                    
                }
                else
                {
                    _distanceToCenter = 0;
                    _tmp_increment = 0;
                }

                if (Math.Abs(_tmp_increment) > increment_Max)
                { _increment = (_tmp_increment > 0) ? increment_Max : -1 * increment_Max; }
                else
                { _increment = _tmp_increment; }
                
            }

            base.OnMouseMove(e);
            this.Invalidate();
        }

        /// <summary>
        /// Measures the text and centres it in the client area.
        /// </summary>
        private void drawText(Graphics g, Color c)
        {
            SizeF textSize = g.MeasureString(this.Text, Font);
            using (SolidBrush brush = new SolidBrush(c))
            {
                g.DrawString(
                    Text,
                    Font,
                    brush,
                    (ClientSize.Width - textSize.Width) / 2,
                    (ClientSize.Height - textSize.Height) / 2);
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
            this.SuspendLayout();
            // 
            // Slider
            // 
            this.AutoScaleMode = AutoScaleMode.None;
            this.BackColor = Color.Transparent;
            this.DoubleBuffered = true;
            this.Font = new Font("Microsoft Sans Serif", 15.75F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(186)));
            this.Margin = new Padding(0);
            this.Name = "Slider";
            this.Size = new Size(75, 300);
            this.ResumeLayout(false);
        }
    }
}
