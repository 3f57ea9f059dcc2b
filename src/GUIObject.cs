/*
 * Describes a spectrum analyzer's menus as a tree of labelled entries. Each node carries a full
 * name, short name, tooltip, help text and shortcut key, plus an optional array of child nodes.
 * Subclasses pass their texts to the base constructor by position. Top-level menus fill in their
 * children in their own constructors, while leaf entries leave the child array unset. The
 * marker-type entries build their labels from a marker index and the text of a Marker value.
 */
using System;

namespace SpectrumAnalyzerControl
{
    public class GUIObject
    {
        /// <summary>
        /// Stays null for leaf entries, so a caller walking MenuItems must check for null before
        /// iterating.
        /// </summary>
        private GUIObject[] _childObjects = null;
        /// <summary>
        /// These defaults survive for any text the constructor is not given. For example, passing
        /// two arguments keeps the default tooltip, help string and shortcut key.
        /// </summary>
        private string _fullName = "MenuName";
        private string _shortName = "Menu";
        private string _toolTip = "Opens Menu";
        private string _helpString = "Opens menu on mouseclick";
        private string _shortcutKey = "N/A";

        /// <summary>
        /// Arguments map by position: full name, short name, tooltip, help string, shortcut key.
        /// Any argument beyond the fifth is ignored. Each value is turned into text with ToString,
        /// so a null element among the used positions throws a NullReferenceException.
        /// </summary>
        public GUIObject(params object[] p)
        {
            if (p.Length > 0)
            {
                _fullName = p[0].ToString();
            }
            if (p.Length > 1)
            {
                _shortName = p[1].ToString();
            }
            if (p.Length > 2)
            {
                _toolTip = p[2].ToString();
            }
            if (p.Length > 3)
            {
                _helpString = p[3].ToString();
            }
            if (p.Length > 4)
            {
                _shortcutKey = p[4].ToString();
            }
        }

        public String FullName
        {
            get { return _fullName; }
            set { _fullName = value; }
        }
        public String ShortName
        {
            get { return _shortName; }
            set { _shortName = value; }
        }
        public String TooltipString
        {
            get { return _toolTip; }
            set { _toolTip = value; }
        }
        public String HelpString
        {
            get { return _helpString; }
            set { _helpString = value; }
        }
        public String ShortcutKey
        {
            get { return _shortcutKey; }
            set { _shortcutKey = value; }
        }
        /// <summary>
        /// Settable after construction, which is how the menu subclasses attach their children once
        /// the base constructor has run.
        /// </summary>
        public GUIObject[] MenuItems
        {
            get { return _childObjects; }
            set { _childObjects = value; }
        }
    }
    public class Menu_Frequency : GUIObject
    {
        /// <summary>
        /// Shortcut "F" opens this menu. Its children reuse F1 to F4, so a key only has meaning
        /// within the menu level it belongs to.
        /// </summary>
        public Menu_Frequency()
            : base("Frequency", "Freq", "Opens frequency menu.", "Opens menu to manage center frequency, span, start and end frequencies","F")
        {
            // The array order Center, Span, Start, End matches the F1 to F4 keys given in the
            // children's constructors.
            MenuItems = new GUIObject[] { new Edit_Center(), new Edit_Span(), new Edit_Start(), new Edit_End() };
        }
    }
    public class Edit_Center : GUIObject
    {
        public Edit_Center()
            : base("Center", "Center", "Set spectrum analyzer center frequency.", "Edits spectrum analyzer center frequency. If entered frequency value is out of range, then center frequency value is adjusted to closest allowed value. Span value may get adjusted, if given center frequency value is too close to margins, for current span. Frequency can be adjusted by holding down left mouse button and dragging to desired position on spectrum analyzer window.","F1")
        {

        }
    }
    public class Edit_Span : GUIObject
    {
        public Edit_Span()
            : base("Span", "Span", "Set spectrum analyzer span value.", "Edits spectrum analyzer span. If entered span value is out of range, then span value is adjusted to closest allowed value. Center frequency value may get adjusted, if given span value is too close to margins, for current center frequency. Span can be adjusted by holding down left mouse button and dragging to desired position on spectrum analyzer window.","F2")
        {

        }
    }
    public class Edit_Start : GUIObject
    {
        public Edit_Start()
            : base("Start", "Start", "Set spectrum analyzer sweep start frequency.", "Sets spectrum analyzer sweep start frequency. If entered frequency value is out of range, then start frequency value is adjusted to closest allowed range value. ","F3")
        {

        }
    }
    public class Edit_End : GUIObject
    {
        public Edit_End()
            : base("End", "End", "Set spectrum analyzer sweep end frequency.", "Sets spectrum analyzer end frequency. If entered frequency value is out of range, then end frequency value is adjusted to closest allowed range value. ","F4")
        {

        }
    }

    public class Menu_Markers : GUIObject
    {
        public Menu_Markers()
            : base("Marker", "Marker", "Opens markers menu.", "Opens marker management menu, where is possible to enable/disable markers and edit marker settings","A")
        {
            // Indexes 1 to 4 produce four marker entries whose shortcut keys come out as F1 to F4.
            MenuItems = new GUIObject[] { new Edit_Marker(1), new Edit_Marker(2), new Edit_Marker(3), new Edit_Marker(4) };
        }
    }
    public class Edit_Marker : GUIObject
    {
        /// <summary>
        /// Every text is built from the index. For example, index 3 gives full name "Marker 3",
        /// short name "M3", tooltip "Manage Marker 3 parameters." and shortcut "F3". No range check
        /// is made, so index 0 or a negative index produces labels such as "M0".
        /// </summary>
        public Edit_Marker(int index)
            : base("Marker " + index, "M" + index, "Manage Marker " + index + " parameters.", "Enables Marker " + index + ", edits marker type and frequency. If marker frequency is set out of current spectrum analyzers span, it will be adjusted to span range. Marker frequency (Freq marker mode only) can be adjusted by holding down left mouse button and dragging to desired position on spectrum analyzer window.","F"+index)
        {
            
        }
    }
    public class Edit_MarkerType_None : GUIObject
    {
        /// <summary>
        /// The label joins the index and the text of Marker.None with " : ". For example, index 2
        /// gives a short name of "M2 : " followed by that text. The shortcut "F"+index matches the
        /// one on the Edit_Marker with the same index.
        /// </summary>
        public Edit_MarkerType_None(int index)
            : base("Marker " + index + " : " + Marker.None.ToString(), "M"+index+" : " +Marker.None.ToString() , "Disable Marker " + index, "Disables Marker " + index + ".","F"+index)
        {

        }
    }

    public class Edit_MarkerType_Max : GUIObject
    {
        /// <summary>
        /// Built the same way as the None entry but with Marker.MAX, so the four marker-type
        /// entries for one index differ only in their Marker text and descriptions.
        /// </summary>
        public Edit_MarkerType_Max(int index)
            : base("Marker "+index +" : "+Marker.MAX.ToString(), "M"+index+" : " + Marker.MAX.ToString(), "Set Marker "+index+" to detect maximum peaks in spectrum", "Sets Marker "+index+" to detect maximum peak points in current spectrum.","F"+index)
        {

        }
    }

    public class Edit_MarkerType_Min : GUIObject
    {
        public Edit_MarkerType_Min(int index)
            : base("Marker " + index + " : " + Marker.MIN.ToString(), "M"+index+" : " + Marker.MIN.ToString(), "Set Marker " + index + " to detect minimum values in spectrum", "Sets Marker " + index + " to detect minimum values in current spectrum","F"+index)
        {

        }
    }

    public class Edit_MarkerType_Freq : GUIObject
    {
        /// <summary>
        /// Shares the "F"+index shortcut with the other type entries for the same marker index.
        /// </summary>
        public Edit_MarkerType_Freq(int index)
            : base("Marker " + index + " : " + Marker.FREQ.ToString(), "M"+index+" : " + Marker.FREQ.ToString(), "Set Marker " + index + " to detect power level at given frequency point", "Sets Marker " + index + " to detect power level at given frequency point on spectru. If frequency value is out of sweep range, then it will be adjusted to closest valid frequency value.","F"+index)
        {

        }
    }

}
