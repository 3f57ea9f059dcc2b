using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;
using System.Windows.Forms.Layout;

namespace SpectrumAnalyzerControl
{
    public partial class SAMainWnd : Form
    {
        #region Fonts and folders

        /// <summary>
        /// Holds the fonts loaded from the embedded resources by loadFonts
        /// </summary>
        public static PrivateFontCollection PrivateFontCollection = new PrivateFontCollection();

        /// <summary>
        /// The program's working folder, Documents\AppName, where the settings file also lives
        /// </summary>
        public static string WORKING_DIR = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\" + AppRes.AppName;
        /// <summary>
        /// Report template files
        /// </summary>
        public static string TEMPLATE_DIR = WORKING_DIR + "\\Templates";
        /// <summary>
        /// Report pages made for preview; the same folder as SMR.TMP_PATH, so it is emptied before each report
        /// </summary>
        public static string TEMP_DIR = WORKING_DIR + "\\tmp";
        /// <summary>
        /// Reference line (mask) files
        /// </summary>
        public static string REF_LINES_DIR = WORKING_DIR + "\\Reference Lines";
        /// <summary>
        /// A file of this name in WORKING_DIR shows the dev menu button
        /// </summary>
        public static string DEV_CFG_FILE = "dev.cfg";

        #endregion

        #region Button texts and tags

        public static string DELTA_MARKER_TOOLTIP = "Show marker as delta to marker A";
        public static string TITLE_ON = "ON";
        /// <summary>
        /// Tag of a level 2 button whose selection is kept when a sibling is clicked
        /// </summary>
        public static string TAG_DISABLE_AUTO_DESELECT = "DisableAutoDeselect";
        /// <summary>
        /// Tag of a level 3 button that is deselected whenever the level 3 menus are hidden
        /// </summary>
        private static string _deselectTag = "AutoDeselect";

        /// <summary>
        /// Button texts in SweepMode order
        /// </summary>
        private string[] _sweepModes = new string[] { "CONT", "SINGLE", "STOP" };
        /// <summary>
        /// Button texts in Detector order
        /// </summary>
        private string[] _detectorModes = new string[] { "MAX", "MIN", "AVG" };
        /// <summary>
        /// Button texts in ValueHoldMode order (MaxHold, MinHold, MinMaxHold)
        /// </summary>
        private string[] _holdModes = new string[] { "MAX\nHOLD", "MIN\nHOLD", "MIN\nMAX" };

        #endregion

        #region Menu ids (each is the button's position in its panel)

        // main menu (pMainMenu) and the _level2Menu / _level3Menu slots
        public const int FREQ_ID = 0;
        public const int MARKER_ID = 1;
        public const int TRACE_ID = 2;
        public const int TOOLS_ID = 3;
        public const int SYSTEM_ID = 4;

        // frequency menu
        public const int SPAN_ID = 1;
        public const int STARTSTOP_ID = 2;
        public const int RBW_ID = 3;
        public const int VBW_ID = 4;
        public const int MIN_SPAN_ID = 0;
        public const int MAX_SPAN_ID = 1;
        public const int START_FREQ = 0;
        public const int STOP_FREQ = 1;
        // RBW and VBW buttons follow the RBW and VBW enums, AUTO comes last
        public const int RBW10 = 0;
        public const int RBW30 = 1;
        public const int RBW100 = 2;
        public const int RBW300 = 3;
        public const int RBW1000 = 4;
        public const int RBWAUTO = 5;
        public const int VBW1 = 0;
        public const int VBW3 = 1;
        public const int VBW10 = 2;
        public const int VBW30 = 3;
        public const int VBW100 = 4;
        public const int VBWAUTO = 5;

        // trace menu
        public const int AVG_ID = 0;
        public const int HOLD_ID = 1;
        public const int SWEEP_ID = 2;
        public const int DETECT_ID = 3;
        public const int SIGNAL_ID_ID = 5;
        public const int MONITOR_LOAD_ID = 0;
        public const int MONITOR_SAVE_ID = 1;
        public const int MONITOR_EDIT_ID = 2;
        public const int MONITOR_STATS_ID = 3;

        // tools menu
        public const int PIB_ID = 0;
        public const int OVERLAY_ID = 1;
        public const int REF_LINE_MENU_ID = 2;
        public const int EXPORT_ID = 3;
        public const int IMPORT_MENU_ID = 4;
        public const int REF_ENABLE_ID = 0;
        public const int REF_SELECT_ID = 1;
        public const int REF_CENTER_ID = 2;
        public const int REF_LINE_LEVEL_ID = 3;
        public const int REF_LINE_SHOW_STATUS_ID = 4;
        public const int SAVEIMAGE_ID = 0;
        public const int SAVESCC_ID = 1;
        public const int ADD_TO_REPORT_ID = 2;
        public const int SHOW_REPORT_ID = 3;
        public const int NEW_REPORT_ID = 4;
        public const int IMPORT_ID = 0;
        public const int IMPORT_GPX_ID = 1;

        // system menu
        public const int OPTIONS_ID = 0;
        public const int UPDATEFW_ID = 1;
        public const int LEVEL_SETTINGS_ID = 2;
        public const int PRESET_ID = 3;
        public const int REALTIME_ID = 4;
        public const int REF_ID = 5;
        public const int LEVEL_OFFSET_ID = 0;
        public const int LEVEL_MAX_ID = 1;
        public const int LEVEL_MIN_ID = 2;
        public const int LNA_ID = 3;
        public const int ATTENUATION_ID = 4;
        public const int REF_PLUS_12 = 0;
        public const int REF_PLUS_6 = 1;
        public const int REF_DEF = 2;
        public const int REF_MINUS_6 = 3;
        public const int REF_MINUS_12 = 4;

        #endregion

        #region Control panel layout

        /// <summary>
        /// The panel of the menu columns and the numpad (_controlPanel). Its children keep their
        /// anchored distances whether they are shown or hidden, as in .NET: Mono moves only the
        /// shown ones when the panel is resized and then keeps a hidden menu panel where it was
        /// left, outside its column.
        /// </summary>
        private class MenuColumnsPanel : ControlPanel
        {
            private AnchorLayout _layout = new AnchorLayout();

            public override LayoutEngine LayoutEngine
            {
                get { return _layout; }
            }
        }

        private class AnchorLayout : LayoutEngine
        {
            /// <summary>
            /// Each child's distance to the left, top, right and bottom edge of its parent
            /// </summary>
            private Dictionary<Control, Padding> _distances = new Dictionary<Control, Padding>();

            public override void InitLayout(object child, BoundsSpecified specified)
            {
                Control c = (Control)child;
                if (c.Parent != null)
                {
                    Size s = c.Parent.ClientSize;
                    _distances[c] = new Padding(c.Left, c.Top, s.Width - c.Right, s.Height - c.Bottom);
                }
            }

            public override bool Layout(object container, LayoutEventArgs layoutEventArgs)
            {
                Control parent = (Control)container;
                Size s = parent.ClientSize;
                foreach (Control c in parent.Controls)
                {
                    Padding d;
                    if (!_distances.TryGetValue(c, out d)) continue;
                    Rectangle b = c.Bounds;
                    if ((c.Anchor & AnchorStyles.Right) != 0)
                    {
                        if ((c.Anchor & AnchorStyles.Left) != 0) b.Width = s.Width - d.Right - b.X;
                        else b.X = s.Width - d.Right - b.Width;
                    }
                    if ((c.Anchor & AnchorStyles.Bottom) != 0)
                    {
                        if ((c.Anchor & AnchorStyles.Top) != 0) b.Height = s.Height - d.Bottom - b.Y;
                        else b.Y = s.Height - d.Bottom - b.Height;
                    }
                    if (b != c.Bounds) c.Bounds = b;
                }
                return false;
            }
        }

        #endregion
    }
}
