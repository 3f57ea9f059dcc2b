/*
 * Spectrum analyzer display control for WinForms. It owns the drawing resources (fonts, pens and
 * brushes chosen per style), the marker list, the power marker's center and bandwidth, and the
 * state of the analyzer property being edited. The constructor subscribes to the analyzer's
 * PropertyChanged before building resources and markers. Each later analyzer change marks the
 * spectrum buffer not ready under its write lock and refreshes the edit text. Loading the control
 * starts two background threads, one running procDrawGraphics and one running
 * procUpdateSpectrumBuffer. Helper methods convert between frequency/power values and pixel
 * positions and interpolate along trace segments.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;
using System.Drawing.Printing;
using System.IO;
using System.Xml.Serialization;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Drawing.Text;

namespace SpectrumAnalyzerControl
{
    public partial class SA_Display : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Raised through NotifyPropertyChanged; in this code the only name sent is
        /// "property_in_edit", whenever PropertyInEdit is assigned.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        // Streams and buffers
        MemoryStream strm = new MemoryStream();
        MemoryStream _spectrumBufferStream = new MemoryStream();
        public int fps;
        //Grid
        float horizontalMinorGrid = 10;
        string[] horizontalMinorGridNames;
        //Units
        private int _rightMargin = 20;
        float verticalMinorGrid = 8;
        int[] _verticalMinorGridNames;
        //Axis units
        string _yAxisUnit = "dBm";
        //Cursor position
        PointF _mousePosition = PointF.Empty;
        Point _mouseDownPos = Point.Empty;
        //Tracking
        PointF _trackingPos = PointF.Empty;
        PointF[] _trackingPoly = new PointF[] { };
        //Markers
        public List<SA_Marker> Markers = new List<SA_Marker>();
        //Colors
        SolidBrush[] _markerColors;
        //Pens
        Pen _borderPen;
        Pen _minorGridPen;
        Pen _spectrumPen;
        Pen _minSpectrumPen;
        Pen _maxSpectrumPen;
        Pen _maskPen;
        Pen _spectrumPenOverlay;
        Pen _cursorPen;
        Pen _trackingLinePen;
        Pen _editOutlinePen;//extra lines around values on editing
        //Brushes
        SolidBrush _unitBrush;
        SolidBrush _errorBrush;
        SolidBrush _successBrush;
        SolidBrush _REFBrush;
        SolidBrush _BGFillBrush;
        SolidBrush _trackingPolygonFillBrush;
        SolidBrush _powerMarkerFillBrush;
        SolidBrush _powerMarkerNameBrush;
        SolidBrush _avgIndicatorBrush;
        SolidBrush _labelColorBGDark;
        SolidBrush _labelColorBG;
        SolidBrush _labelColorBGLight;
        SolidBrush _labelColorAxisUnit;
        SolidBrush _labelColorUnitDark;
        SolidBrush _labelColorUnit;
        private bool _powerMarkerEnabled = false;//Power marker is on
        private bool _LNAEnabled = false;//LNA toggle
        private bool _SignalIDEnabled = false;//SignalID Toggle
        private bool _AUTORBWEnabled = false;//AUTORBWEnabled toggle
        private bool _AUTOVBWEnabled = false;//AUTOVBWEnabled toggle
        /// <summary>
        /// Power marker bandwidth, in the same units as SA frequencies and span; adjustPmMarkerBw
        /// and the PMBW case of getPropertyInEditValue clamp it.
        /// </summary>
        private int _powerMarkerBw = 10000;
        /// <summary>
        /// Set to true by every change of power marker center or bandwidth here; nothing in this
        /// code resets it to false.
        /// </summary>
        private bool _powerMarkerFreqChanged = false;//if "power marker" or it's BW is been changed
        private int _powerMarkerMode;//power marker mode
        /// <summary>
        /// Zero means no frequency has been chosen yet: the PM setter then seeds it from the
        /// analyzer's center frequency.
        /// </summary>
        private int _powerMarkerFreq = 0;//power marker frequency
        private int _markerLabelsDrawn;
        private int _horizontalAxisValuesShown;
        private bool _showFreqOnMousePos;
        float _markerSize = 12;//12
        int _markerOutlineWidth = 2;
        //Localization
        PointF _powerLabelLocation = new PointF(30, 15);//Power marker on graph label
        int _freqInfoRectWidth = 160;//message box on the right to show selected\tracked\mouse point
        int _freqInfoRectHeight = 29;
        int _bwMarginDetectorUpSlopeThreshold = 10;
        int _graphicsThreadTimeout = 20;//Ms to wait for spectrum thread lock
        bool _showMiddleFreqLine = true;
        public float PiBValue = -1;//Value of power integration bw +-steps
        StringFormat _drawCenter;
        StringFormat _drawRight;
        StringFormat _drawLeft;

        GarverenSpectrumAnalyzer SA;
        /// <summary>
        /// Spectrum buffer whose IsReady flag is changed only inside its WriteLock; it has no
        /// initializer, so SA_PropertyChanged does nothing while it is null.
        /// </summary>
        SpectrumBuffer _buffer;
        Size currentSize;

        FontFamily _fontBold;
        FontFamily _fontCondensed;
        FontFamily _fontSemibold;

        Font _unitFont;
        Font _markerLabelFont;
        Font _markerTypeFont;
        Font _markerInfoFont;
        Font _unitLabelFont;
        Font _errorMsgFont;
        Font _legendFont;
        Font _saPropertyValueFont;
        Font _saPropertyUnitFont;
        Font _saPropertyNameFont;
        Font _tmpErrorMsgFont;

        float _blinkOnSeconds = 0.5f;
        float _blinkOffSeconds = 0.25f;
        bool _blinkOn = true;
        private DateTime _lastBlinkChange = DateTime.Now;

        /// <summary>
        /// The PropertyInEdit setter resets this to 0 on every assignment.
        /// </summary>
        private int _propertyInEditState = 0;//0 - just open, 1 - start editing, 2 - editing

        Bitmap _minMaxHoldImg;

        SAProperty _propertyInEdit;
        string _valueInEdit = "";

        Thread _graphicsThread;
        Thread _bufferUpdateThread;
        private bool _editStart;

        PrivateFontCollection privateFontCollection = new PrivateFontCollection();
        private bool _resizing;
        SolidBrush[] _propertyInEditColors = new SolidBrush[] { new SolidBrush(Color.FromArgb(255, 0, 180, 187)),new SolidBrush(ColorTranslator.FromHtml("#14b70c")),new SolidBrush(ColorTranslator.FromHtml("#8300ae")),new SolidBrush(ColorTranslator.FromHtml("#c10e0e"))  };

        Thread _overlayDrawProcess;
        Bitmap _overlay;
        Bitmap _exportOverlay;
        /// <summary>
        /// Volatile, so a value written by one thread is visible to others without a lock;
        /// OverlayDrawProgress exposes it.
        /// </summary>
        volatile int _overlayProgress = 0;
        /// <summary>
        /// Volatile for the same reason as _overlayProgress: it is shared between threads without a
        /// lock.
        /// </summary>
        volatile int _activeOverlayThreads = 0;
        float[] _overlayParams = new float[8];
        /// <summary>
        /// Volatile stop flag that can be set from one thread and polled by another; starts true.
        /// </summary>
        volatile bool _stopOverlayCalc = true;
        int _activeImportId = -1;
        bool _maskPassed = true;
        bool _showMaskStatus = true;
        SpectrumStyle _style;

        private IContainer components;

        /// <summary>
        /// Subscribes to the analyzer's PropertyChanged first. The order of the setup calls
        /// matters: fonts, pens, brushes, marker colors, string formats and axis units all exist
        /// before InitializeComponent, and resetMarkers(5) then builds five markers. _buffer is
        /// still null during construction, so an analyzer change raised now has no effect.
        /// </summary>
        public SA_Display(GarverenSpectrumAnalyzer ElneRix, FontFamily bold, FontFamily condensed, FontFamily semibold)
        {
            _fontBold = bold;
            _fontCondensed = condensed;
            _fontSemibold = semibold;

            SA = ElneRix;
            SA.PropertyChanged += new PropertyChangedEventHandler(SA_PropertyChanged);

            // Any type other than 0 selects the pixel-sized fonts built from the three families
            // passed to the constructor.
            setFonts(1);

            // Starts with the dark on-screen scheme; setPensAndBrushes also records it in _style.
            setPensAndBrushes(SpectrumStyle.Dark);
            
            setMarkerColors();

            setDrawFormats();

            setAxisUnits();

            InitializeComponent();

            // Five markers; markers 2 to 5 take marker 1 as their related marker.
            resetMarkers(5);

            currentSize = this.Size;
        }

        void log(string msg)
        {
            SA.log(msg);
        }

        #region Control events
        /// <summary>
        /// Runs on whatever thread raised the analyzer's event, and holds the buffer's WriteLock so
        /// the IsReady change is serialized with other users of that lock. A "Points" change only
        /// invalidates the buffer. Any other change also assigns PropertyInEdit to itself. That
        /// assignment rebuilds _valueInEdit from the analyzer's new values, discards any partly
        /// typed value, resets the edit state to 0, and raises property_in_edit while the lock is
        /// still held.
        /// </summary>
        public void SA_PropertyChanged(object sender, PropertyChangedEventArgs data)
        {
            if (_buffer != null)
            {
                lock (_buffer.WriteLock)
                {
                    if (data.PropertyName == "Points")
                    {
                        _buffer.IsReady = false;
                        return;
                    }

                    _buffer.IsReady = false;

                    PropertyInEdit = _propertyInEdit;
                }
            }
        }

        #endregion Control events

        #region Inizialization

        /// <summary>
        /// Type 0 builds bold "Microsoft Sans Serif" fonts sized in points. Any other value builds
        /// fonts from _fontBold, _fontCondensed and _fontSemibold sized in pixels. _legendFont is
        /// assigned only in that second branch.
        /// </summary>
        void setFonts(int type)
        {
            string family = "Microsoft Sans Serif";
            if (type == 0)
            {
                _unitFont = new Font(family, 10, FontStyle.Bold);
                _markerLabelFont = new Font(family, 8, FontStyle.Bold);
                _markerTypeFont = new Font(family, 10, FontStyle.Bold);
                _markerInfoFont = new Font(family, 14, FontStyle.Bold);
                _unitLabelFont = new Font(family, 11, FontStyle.Bold);
                _errorMsgFont = new Font(family, 25, FontStyle.Bold);
                _saPropertyValueFont = new Font(family, 18, FontStyle.Bold);
                _saPropertyUnitFont = new Font(family, 16, FontStyle.Bold);
                _saPropertyNameFont = new Font(family, 8, FontStyle.Bold);
                _tmpErrorMsgFont = new Font(family, 22);
            }
            else
            {
                _unitFont = new Font(_fontSemibold, 12, GraphicsUnit.Pixel);
                _markerLabelFont = new Font(_fontBold, 17, FontStyle.Bold, GraphicsUnit.Pixel);
                _markerTypeFont = new Font(_fontBold, 15, FontStyle.Bold, GraphicsUnit.Pixel);
                _markerInfoFont = new Font(_fontSemibold, 21, GraphicsUnit.Pixel);
                _unitLabelFont = new Font(_fontCondensed, 16, GraphicsUnit.Pixel);
                _errorMsgFont = new Font(_fontSemibold, 24, GraphicsUnit.Pixel);
                _saPropertyValueFont = new Font(_fontBold, 24, FontStyle.Bold, GraphicsUnit.Pixel);
                _saPropertyUnitFont = new Font(_fontCondensed, 20, GraphicsUnit.Pixel);
                _legendFont = new Font(_fontBold, 20, FontStyle.Bold, GraphicsUnit.Pixel);
                _saPropertyNameFont = new Font(_fontSemibold, 12, GraphicsUnit.Pixel);
                _tmpErrorMsgFont = new Font(_fontSemibold, 24, GraphicsUnit.Pixel);
            }
        }

        /// <summary>
        /// Dark gives light text and lines on a near-black background. File gives black text and
        /// trace on a white background with light-gray label fills. Every call allocates new pens
        /// and brushes. For any other style value nothing is rebuilt, but _style is still updated.
        /// </summary>
        void setPensAndBrushes(SpectrumStyle style)
        {
           
            if (style == SpectrumStyle.Dark)
            {
                _borderPen = new Pen(new SolidBrush(ColorTranslator.FromHtml("#646464")), 2);
                _minorGridPen = new Pen(new SolidBrush(ColorTranslator.FromHtml("#2e2e2e")),1);
                _spectrumPen = new Pen(new SolidBrush(Color.Yellow), 1f);
                _minSpectrumPen = new Pen(new SolidBrush(Color.Blue),1);
                _maxSpectrumPen = new Pen(new SolidBrush(Color.DarkRed),1);
                _maskPen = new Pen(new SolidBrush(ColorTranslator.FromHtml("#ea00ff")),2f);
                _spectrumPenOverlay = new Pen(new SolidBrush(Color.FromArgb(255, Color.Yellow)), 1f);
                _cursorPen = new Pen(new SolidBrush(ColorTranslator.FromHtml("#ff4e00")), 1f);
                _trackingLinePen = new Pen(new SolidBrush(Color.Red), 1f);
                _editOutlinePen = new Pen(new SolidBrush(Color.Red), 2);

                _unitBrush = new SolidBrush(Color.White);
                _REFBrush = new SolidBrush(ColorTranslator.FromHtml("#83e2be"));
                _errorBrush = new SolidBrush(ColorTranslator.FromHtml("#c71717"));
                _successBrush = new SolidBrush(ColorTranslator.FromHtml("#22FF22"));
                _BGFillBrush = new SolidBrush(ColorTranslator.FromHtml("#1f1f1f"));
                _trackingPolygonFillBrush = new SolidBrush(Color.FromArgb(50, Color.White));
                _powerMarkerFillBrush = new SolidBrush(Color.FromArgb(180, ColorTranslator.FromHtml("#2e4e66")));
                _powerMarkerNameBrush = new SolidBrush(ColorTranslator.FromHtml("#689fc8"));
                _avgIndicatorBrush = new SolidBrush(Color.Yellow);
                _labelColorBGDark = new SolidBrush(ColorTranslator.FromHtml("#404040"));
                _labelColorBG = new SolidBrush(ColorTranslator.FromHtml("#545454"));
                _labelColorBGLight = new SolidBrush(ColorTranslator.FromHtml("#446665"));
                _labelColorAxisUnit = new SolidBrush(ColorTranslator.FromHtml("#60bab8"));
                _labelColorUnitDark = new SolidBrush(ColorTranslator.FromHtml("#bfbfbf"));
                _labelColorUnit = new SolidBrush(Color.White);
            }
            else if (style == SpectrumStyle.File)
            {
                _borderPen = new Pen(new SolidBrush(ColorTranslator.FromHtml("#646464")), 2);
                _minorGridPen = new Pen(new SolidBrush(ColorTranslator.FromHtml("#646464")), 1);
                _spectrumPen = new Pen(new SolidBrush(ColorTranslator.FromHtml("#000000")), 1f);
                _minSpectrumPen = new Pen(new SolidBrush(Color.Blue), 1);
                _maxSpectrumPen = new Pen(new SolidBrush(Color.DarkRed), 1);

                _maskPen = new Pen(new SolidBrush(ColorTranslator.FromHtml("#ea00ff")), 2f);
                _spectrumPenOverlay = new Pen(new SolidBrush(ColorTranslator.FromHtml("#ffb400")), 1f);
                _cursorPen = new Pen(new SolidBrush(ColorTranslator.FromHtml("#ff4e00")), 1f);
                _trackingLinePen = new Pen(new SolidBrush(Color.Red), 1f);
                _editOutlinePen = new Pen(new SolidBrush(Color.Red), 2);

                _unitBrush = new SolidBrush(Color.Black);
                _REFBrush = new SolidBrush(Color.Black);
                _errorBrush = new SolidBrush(ColorTranslator.FromHtml("#c71717"));
                _successBrush = new SolidBrush(ColorTranslator.FromHtml("#22FF22"));
                _BGFillBrush = new SolidBrush(ColorTranslator.FromHtml("#FFFFFF"));
                _trackingPolygonFillBrush = new SolidBrush(Color.FromArgb(50, Color.Gray));
                _powerMarkerFillBrush = new SolidBrush(Color.FromArgb(180, ColorTranslator.FromHtml("#2e4e66")));
                _powerMarkerNameBrush = new SolidBrush(ColorTranslator.FromHtml("#689fc8"));
                _avgIndicatorBrush = new SolidBrush(Color.DarkGoldenrod);
                _labelColorBGDark = new SolidBrush(ColorTranslator.FromHtml("#D4D4D4"));
                _labelColorBG = new SolidBrush(ColorTranslator.FromHtml("#D4D4D4"));
                _labelColorBGLight = new SolidBrush(ColorTranslator.FromHtml("#D4D4D4"));
                _labelColorAxisUnit = new SolidBrush(ColorTranslator.FromHtml("#60bab8"));
                _labelColorUnit = new SolidBrush(Color.Black);
                _labelColorUnitDark = new SolidBrush(Color.Black);
            }

            _style = style;
        }

       

        #endregion Inizialization

        #region Properties
        /// <summary>
        /// The seeding below runs on every assignment, enable or disable, but only while the
        /// frequency is still 0. The center frequency is truncated to int.
        /// </summary>
        public bool PM
        {
            get { return _powerMarkerEnabled; }
            set
            {
                _powerMarkerEnabled = value;
                if (_powerMarkerFreq == 0)
                {
                    _powerMarkerFreq = (int)SA.CenterFrequency;
                    _powerMarkerFreqChanged = true;
                }
                
            }
        }

        public bool AutoRbw
        {
            get { return _AUTORBWEnabled; }
            set
            {
                _AUTORBWEnabled = value;
           
            }
        }


        public bool AutoVbw
        {
            get { return _AUTOVBWEnabled; }
            set
            {
                _AUTOVBWEnabled = value;
           
            }
        }

        public bool LnaEnabled
        {
            get { return _LNAEnabled; }
            set {
                _LNAEnabled = value;
            }
        }

        public bool SignalIdEnabled
        {
            get { return _SignalIDEnabled; }
            set
            {
                _SignalIDEnabled = value;
            }
        }

        public int PM_Mode
        {
            get { return _powerMarkerMode; }
            set { _powerMarkerMode = value; }
        }

        /// <summary>
        /// No range check here; adjustPmMarkerCenter and adjustPmMarkerBw do the clamping to the
        /// sweep.
        /// </summary>
        public int PMFreq
        {
            get { return _powerMarkerFreq; }
            set
            {
                _powerMarkerFreq = value;
                _powerMarkerFreqChanged = true;
            }
        }

        public int PMBw
        {
            get { return _powerMarkerBw; }
            set
            {
                _powerMarkerBw = value;
            }
        }

        public int OverlayDrawProgress
        {
            get { return _overlayProgress; }
        }

        /// <summary>
        /// _propertyInEdit must be set before getPropertyInEditValue is called, because that method
        /// switches on it. Each assignment clears _editStart and sets the edit state back to 0,
        /// even when the same property is assigned again.
        /// </summary>
        public SAProperty PropertyInEdit
        {
            get { return _propertyInEdit; }
            set
            {
                _propertyInEdit = value;
                _editStart = false;
                // For PMBW this call can also change _powerMarkerBw and the power marker center.
                _valueInEdit = getPropertyInEditValue();
                _propertyInEditState = 0;

                NotifyPropertyChanged("property_in_edit");
            }
        }

        public SpectrumBuffer Buffer
        {
            get { return _buffer; }
        }

        public bool Resizing
        {
            get { return _resizing; }
            set { _resizing = value; }
        }

        public bool ShowMaskStatus
        {
            get { return _showMaskStatus; }
            set { _showMaskStatus = value; }
        }
        #endregion Properties

        #region Service functions
        /// <summary>
        /// Keeps the bandwidth and moves the center so that the window [freq - bw/2, freq + bw/2]
        /// fits inside StartFrequency..EndFrequency. bw/2 is integer division. The low edge is
        /// tested first, so if the window is wider than the sweep, only the low edge is aligned.
        /// Example: start 100000, bw 10000, freq 102000; 102000 - 5000 = 97000 is below the start,
        /// so freq becomes 105000.
        /// </summary>
        void adjustPmMarkerCenter()
        {
            if (_powerMarkerFreq - _powerMarkerBw / 2 < SA.StartFrequency)
            {
                _powerMarkerFreq = (int)SA.StartFrequency + _powerMarkerBw / 2;
                _powerMarkerFreqChanged = true;
            }
            else if (_powerMarkerFreq + _powerMarkerBw / 2 > SA.EndFrequency)
            {
                _powerMarkerFreq = (int)SA.EndFrequency - _powerMarkerBw / 2;
                _powerMarkerFreqChanged = true;
            }
        }

        /// <summary>
        /// Keeps the center and shrinks the bandwidth to twice the distance to whichever sweep edge
        /// it crosses. The high edge is tested first. Example: end 1000000, freq 998000, bw 10000;
        /// 998000 + 5000 is past the end, so bw becomes (1000000 - 998000) * 2 = 4000.
        /// </summary>
        void adjustPmMarkerBw()
        {
            if (_powerMarkerFreq + _powerMarkerBw / 2 > SA.EndFrequency)
            {
                _powerMarkerBw = ((int)SA.EndFrequency - _powerMarkerFreq) * 2;
            }
            else if (_powerMarkerFreq - _powerMarkerBw / 2 < SA.StartFrequency)
            {
                _powerMarkerBw = (_powerMarkerFreq - (int)SA.StartFrequency) * 2;
            }

            // A bandwidth below 2000 is raised to 2000 unless the family is Sub3 or V2, which keep
            // the smaller value.
            if (_powerMarkerBw < 2000)
            {
                if (SA.Family != SpectrumFamily.Sub3.ToString())
                {
                    if (SA.Family != SpectrumFamily.V2.ToString())
                    {
                        _powerMarkerBw = 2000;
                    }
                }
            }

            // Flagged as changed even when neither edge nor the minimum applied.
            _powerMarkerFreqChanged = true;
        }

        /// <summary>
        /// Returns the current value of the edited property as text. Frequencies are formatted with
        /// SA.getFreqString and the power marker bandwidth with SA.getFreqStringMhz. M1–M10 read
        /// Markers[0]–Markers[9], so each case needs resetMarkers to have created at least that
        /// many markers; otherwise List indexing throws. Any property not listed returns "0".
        /// </summary>
        string getPropertyInEditValue()
        {
            switch (_propertyInEdit)
            {
                case SAProperty.M1: return SA.getFreqString(Markers[0].getAdjustedFrequency(), false);
                case SAProperty.M2: return SA.getFreqString(Markers[1].getAdjustedFrequency(), false);
                case SAProperty.M3: return SA.getFreqString(Markers[2].getAdjustedFrequency(), false);
                case SAProperty.M4: return SA.getFreqString(Markers[3].getAdjustedFrequency(), false);
                case SAProperty.M5: return SA.getFreqString(Markers[4].getAdjustedFrequency(), false);
                case SAProperty.M6: return SA.getFreqString(Markers[5].getAdjustedFrequency(), false);
                case SAProperty.M7: return SA.getFreqString(Markers[6].getAdjustedFrequency(), false);
                case SAProperty.M8: return SA.getFreqString(Markers[7].getAdjustedFrequency(), false);
                case SAProperty.M9: return SA.getFreqString(Markers[8].getAdjustedFrequency(), false);
                case SAProperty.M10: return SA.getFreqString(Markers[9].getAdjustedFrequency(), false);
                case SAProperty.PMFreq: return SA.getFreqString(PMFreq, false);
                // When _powerMarkerMode is 0, reading this value also clamps _powerMarkerBw and
                // recenters the marker.
                case SAProperty.PMBW:
                    if (_powerMarkerMode == 0)
                    {
                        // The span cap comes before the 17e6 cap. Example: span 20e6 and bw 25e6
                        // give 20e6 first, then 17e6.
                        if (_powerMarkerBw > SA.Span)
                        {
                            _powerMarkerBw = (int)SA.Span;
                        }
                       if (_powerMarkerBw > 17e6)
                        {
                            _powerMarkerBw = 17000000;
                        }
                       // Example: V1 with bw 500 becomes 1000. Sub3 or V2 with bw 500 and RBW 3000
                       // becomes 3000. Sub3 or V2 with bw 500 and RBW 300 keeps 500. Other
                       // families are left unchanged.
                       if (_powerMarkerBw < 1e3)
                        {
                            if (SA.Family == SpectrumFamily.V1.ToString())
                            {
                                _powerMarkerBw = 1000;
                            }
                            else if (SA.Family == SpectrumFamily.Sub3.ToString() || SA.Family == SpectrumFamily.V2.ToString())
                            {
                                if (_powerMarkerBw < SA.ResolutionBandwidth)
                                {
                                    _powerMarkerBw = SA.ResolutionBandwidth;
                                }
                            }
                        }
                        // Runs after the bandwidth is final, so the window is checked against the
                        // sweep with the clamped width.
                        adjustPmMarkerCenter();
                    }
                    return SA.getFreqStringMhz(_powerMarkerBw,false);
                case SAProperty.Center: return SA.getFreqString(SA.CenterFrequency, false);
                case SAProperty.Span: return SA.getFreqString(SA.Span, false);
                case SAProperty.Start: return SA.getFreqString(SA.StartFrequency, false);
                case SAProperty.Stop: return SA.getFreqString(SA.EndFrequency, false);
                case SAProperty.RefOffset: return SA.RefOffset.ToString();
                case SAProperty.MaxLevel: return SA.MaximumPower.ToString();
                case SAProperty.MinLevel: return SA.MinimumPower.ToString();
                // With no reference line, the start frequency is shown for its frequency and the
                // maximum level for its level.
                case SAProperty.RefLineFreq: if (SA.RefLine != null) { return (SA.getFreqString(SA.RefLine.LocationOnSpectrum.X, false)); } else { return (SA.getFreqString(SA.StartFrequency, false)); }
                case SAProperty.RefLineLevel: if (SA.RefLine != null) { return SA.RefLine.LocationOnSpectrum.Y.ToString(); } else { return SA.MaximumPower.ToString(); }
                case SAProperty.RBW: return SA.ResolutionBandwidth.ToString();
                case SAProperty.VBW: return SA.VideoBandwidth.ToString();
                case SAProperty.Attenuation: return SA.Attenuation.ToString();
                case SAProperty.LNA: return SA.Lna.ToString();
                case SAProperty.SignalID: return SA.SignID.ToString();
                case SAProperty.Gain: return SA.Gain.ToString();
                default: return "0";
                    
            }
        }

        /// <summary>
        /// Ten brushes, the same count as the names in markerShortName.
        /// </summary>
        void setMarkerColors()
        {
            _markerColors = new SolidBrush[]{new SolidBrush(ColorTranslator.FromHtml("#0061d8"))    //1 #0061d8
                                           ,new SolidBrush(ColorTranslator.FromHtml("#44a100")) //2 #44a100
                                           ,new SolidBrush(ColorTranslator.FromHtml("#ef2700")) //3 #ef2700
                                           ,new SolidBrush(ColorTranslator.FromHtml("#ea00ff")) //4 #ea00ff
                                           ,new SolidBrush(ColorTranslator.FromHtml("#00b2b4")) //5 #00b2b4
                                           ,new SolidBrush(ColorTranslator.FromHtml("#ee780f")) //6 #ee780f
                                           ,new SolidBrush(ColorTranslator.FromHtml("#5d2bee")) //7 #5d2bee
                                           ,new SolidBrush(ColorTranslator.FromHtml("#bcd200")) //8 #bcd200
                                           ,new SolidBrush(ColorTranslator.FromHtml("#327276")) //9 #327276
                                           ,new SolidBrush(ColorTranslator.FromHtml("#64002f"))}; //10 #64002f
        }

        /// <summary>
        /// All three formats center text vertically; horizontally they align to the center, the far
        /// (right) side and the near (left) side.
        /// </summary>
        void setDrawFormats()
        {
            _drawCenter = new StringFormat();
            _drawCenter.Alignment = StringAlignment.Center;
            _drawCenter.LineAlignment = StringAlignment.Center;
            _drawRight = new StringFormat();
            _drawRight.Alignment = StringAlignment.Far;
            _drawRight.LineAlignment = StringAlignment.Center;
            _drawLeft = new StringFormat();
            _drawLeft.Alignment = StringAlignment.Near;
            _drawLeft.LineAlignment = StringAlignment.Center;
        }

        /// <summary>
        /// Replaces the list with a new one instead of clearing it, so code holding the old list
        /// keeps the old markers. Ids are 1-based, while names come from markerName with the
        /// 0-based index. The marker with id 1 is therefore named "Marker0". Count 0 gives an empty
        /// list.
        /// </summary>
        public void resetMarkers(int Count)
        {
            Markers = new List<SA_Marker>();

            for (int i = 0; i < Count; i++)
            {
                SA_Marker relatedMarker = null;
                if (i > 0)
                {
                    relatedMarker = Markers[0];
                }

                // Every marker after the first references the first marker of this new list.
                Markers.Add(new SA_Marker(i + 1, markerName(i), relatedMarker));
            }
        }

        /// <summary>
        /// Example: markerFreq(3) returns "Marker3Frequency".
        /// </summary>
        public static string markerFreq(int markerId)
        {
            return "Marker" + markerId.ToString() + "Frequency";
        }

        /// <summary>
        /// Example: markerType(2) returns "Marker2Type".
        /// </summary>
        public static string markerType(int markerId)
        {
            return "Marker" + markerId.ToString() + "Type";
        }

        public static string markerName(int markerId)
        {
            // -1 gives the bare prefix with no number.
            if (markerId == -1)
            {
                return "Marker";
            }
            else
            {
                return "Marker" + markerId;
            }
        }
        
        /// <summary>
        /// The index is 0-based from 0 to 9; any other value throws IndexOutOfRangeException from
        /// the array access.
        /// </summary>
        public static string markerShortName(int markerId)
        {
            string[] names = new string[] { "A", "B", "C", "D", "E", "F", "G", "H", "I", "K" };
            return (names[markerId]);
        }
        #endregion Service functions

        #region Service functions for drawing

        /// <summary>
        /// Maps a spectrum point (frequency, power) to pixels with the origin at the rectangle's
        /// bottom-left corner. X is linear from StartFrequency at the left edge to EndFrequency at
        /// the right edge and is not clamped. The input is a Point, so frequency and power arrive
        /// as whole numbers.
        /// </summary>
        Point specPointToScreen(Point pointOnSpectrum, Rectangle _specRect)
        {
            Point res = new Point();
            Point zero = new Point(_specRect.X, _specRect.Y + _specRect.Height);

            res.X = zero.X + (int)((_specRect.Width / (SA.EndFrequency - SA.StartFrequency)) * (float)((pointOnSpectrum.X - SA.StartFrequency)));
            // Power above MaximumPower is pinned to the top edge and power below MinimumPower to
            // the bottom edge, so the Y value always stays within the rectangle.
            if (pointOnSpectrum.Y > SA.MaximumPower)
            {
                res.Y = zero.Y - _specRect.Height;
            }
            else if (pointOnSpectrum.Y < SA.MinimumPower)
            {
                res.Y = zero.Y;
            }
            else
            {
                res.Y = zero.Y - (int)((float)(_specRect.Height / (SA.MaximumPower - SA.MinimumPower)) * (pointOnSpectrum.Y - SA.MinimumPower));
            }

            return res;
        }

        /// <summary>
        /// Inverse of specPointToScreen, with no clamping: a pixel outside the rectangle yields a
        /// frequency or power outside the displayed range. Example: rect X 50, width 400, mouse X
        /// 150 gives relativeX 0.25; with a sweep from 100 MHz to 200 MHz that is 125 MHz.
        /// </summary>
        PointF pointFromScreen(PointF pointOnScreen, Rectangle _specRect)
        {


            float relativeX = (pointOnScreen.X - _specRect.X) / _specRect.Width;
            // The screen's Y axis points down, so the value is flipped. Example: rect Y 20, height
            // 300, mouse Y 95 gives (300 - 75) / 300 = 0.75; with levels from -120 to 0 dBm the
            // power is -30 dBm.
            float relativeY = (_specRect.Height - (pointOnScreen.Y - _specRect.Y)) / _specRect.Height;

            float frequency = (SA.StartFrequency + ((SA.EndFrequency - SA.StartFrequency) * relativeX));
            float power = SA.MinimumPower + ((SA.MaximumPower - SA.MinimumPower) * relativeY);

            return new PointF(frequency, power);
        }

        /// <summary>
        /// Returns the point on the line through p1 and p2 that has the given Y. Example: p1 (0,0),
        /// p2 (10,20), y 5 gives x = 0 + (10/20) * 5 = 2.5.
        /// </summary>
        PointF getInterpolatedPointByValue(PointF p1, PointF p2, float y)
        {
            PointF res = new PointF();
            res.Y = y;
            float oppositeX = p2.X - p1.X;
            float oppositeY = p2.Y - p1.Y;

            res.X = p1.X + ((oppositeX / oppositeY) * (y - p1.Y));

            // If the slope division makes X infinite (a horizontal segment with y off that line),
            // the empty point (0,0) is returned, so callers receive (0,0) in that case.
            if (float.IsInfinity(res.X) == true)
            {
                return new PointF();
            }
            else
            {
                return res;
            }
        }

        /// <summary>
        /// Returns the point on the line through p1 and p2 that has the given X. Example: p1
        /// (100,-80), p2 (200,-60), x 150 gives y = -80 + (20/100) * 50 = -70.
        /// </summary>
        PointF getInterpolatedPointByFrequency(PointF p1, PointF p2, float x)
        {
            PointF res = new PointF();
            res.X = x;
            float oppositeX = p2.X - p1.X;
            float oppositeY = p2.Y - p1.Y;

            res.Y = p1.Y + ((oppositeY / oppositeX) * (x - p1.X));

            // A vertical segment can make Y infinite; the empty point (0,0) is then returned in
            // its place.
            if (float.IsInfinity(res.Y) == true)
            {
                return new PointF();
            }
            else
            {
                return res;
            }
        }

        #endregion Service functions for drawing

        #region Buffering

        /// <summary>
        /// Both threads are background threads, so they do not keep the process alive once the
        /// foreground threads end.
        /// </summary>
        private void SA_Display_Load(object sender, EventArgs e)
        {
            _graphicsThread = new Thread(procDrawGraphics);
            _graphicsThread.IsBackground = true;
            _graphicsThread.Start();

            _bufferUpdateThread = new Thread(procUpdateSpectrumBuffer);
            _bufferUpdateThread.IsBackground = true;
            _bufferUpdateThread.Start();
        }

        /// <summary>
        /// Left and Right arrows are normally navigation keys in WinForms; returning true here
        /// delivers them to this control's key events instead of moving the focus.
        /// </summary>
        protected override bool IsInputKey(Keys keyData)
        {
            if (keyData == Keys.Right || keyData == Keys.Left)
            {
                return true;
            }

            return base.IsInputKey(keyData);
        }
        #endregion Buffering

        #region PropertyChanged
        /// <summary>
        /// Raises the event synchronously on the caller's thread. When it is reached from
        /// SA_PropertyChanged, that means the analyzer's thread, with the buffer's WriteLock still
        /// held.
        /// </summary>
        private void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
        #endregion PropertyChanged
    }
}
