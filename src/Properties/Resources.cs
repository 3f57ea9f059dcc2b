/*
 * Reads images, an icon and HTML text from resources embedded in this assembly. Every embedded
 * name is built as "SpectrumAnalyzerControl.Resources." plus a file name, and the file extension
 * (.png, .html or .ico) is fixed by the helper used. Each property getter opens a new resource
 * stream and builds a new object from it, with no caching, so every read repeats the work and the
 * caller owns the result. Bitmaps and the icon keep their streams open. HTML text is read in full
 * and its stream is closed.
 */
using System.Drawing;
using System.IO;
using System.Reflection;

namespace SpectrumAnalyzerControl.Properties
{
    /// <summary>
    /// The images, icon and HTML templates embedded from src/Resources. Each read returns a new
    /// object.
    /// </summary>
    internal class Resources
    {
        /// <summary>
        /// The name must match the embedded resource exactly, including case. A missing resource
        /// gives null, which is then passed straight to the constructor that uses it.
        /// </summary>
        private static Stream open(string file)
        {
            return Assembly.GetExecutingAssembly().GetManifestResourceStream("SpectrumAnalyzerControl.Resources." + file);
        }

        // The stream stays open: GDI+ reads from it for the bitmap's lifetime.
        private static Bitmap image(string name)
        {
            // Each call decodes the PNG into a new Bitmap, and disposing that Bitmap is up to the
            // caller.
            return new Bitmap(open(name + ".png"));
        }

        private static string html(string name)
        {
            // The using block closes both the reader and the resource stream once the whole text
            // has been read.
            using (StreamReader reader = new StreamReader(open(name + ".html")))
            {
                return reader.ReadToEnd();
            }
        }

        internal static Icon Tempo_Icon
        {
            // A new Icon is built on each read, so reading the property twice gives two separate
            // Icon objects.
            get { return new Icon(open("Tempo_Icon.ico")); }
        }

        internal static Bitmap Tempo_Icon_Small
        {
            get { return image("Tempo_Icon_Small"); }
        }

        internal static Bitmap Tempo_Icon_Large
        {
            get { return image("Tempo_Icon_Large"); }
        }

        /// <summary>
        /// The btn_empty_* backgrounds are read separately for every button that uses them, so each
        /// button holds its own copies of the bitmaps.
        /// </summary>
        internal static Bitmap btn_empty_hover
        {
            get { return image("btn_empty_hover"); }
        }

        internal static Bitmap btn_empty_idle
        {
            get { return image("btn_empty_idle"); }
        }

        internal static Bitmap btn_empty_down
        {
            get { return image("btn_empty_down"); }
        }

        internal static Bitmap btn_empty_selected
        {
            get { return image("btn_empty_selected"); }
        }

        /// <summary>
        /// btn_m1_color to btn_m10_color differ only in the number in the resource name.
        /// </summary>
        internal static Bitmap btn_m1_color
        {
            get { return image("btn_m1_color"); }
        }

        internal static Bitmap btn_m2_color
        {
            get { return image("btn_m2_color"); }
        }

        internal static Bitmap btn_m3_color
        {
            get { return image("btn_m3_color"); }
        }

        internal static Bitmap btn_m4_color
        {
            get { return image("btn_m4_color"); }
        }

        internal static Bitmap btn_m5_color
        {
            get { return image("btn_m5_color"); }
        }

        internal static Bitmap btn_m6_color
        {
            get { return image("btn_m6_color"); }
        }

        internal static Bitmap btn_m7_color
        {
            get { return image("btn_m7_color"); }
        }

        internal static Bitmap btn_m8_color
        {
            get { return image("btn_m8_color"); }
        }

        internal static Bitmap btn_m9_color
        {
            get { return image("btn_m9_color"); }
        }

        internal static Bitmap btn_m10_color
        {
            get { return image("btn_m10_color"); }
        }

        /// <summary>
        /// The icons come in pairs, a _normal one and a _selected one, one for each of the two
        /// states.
        /// </summary>
        internal static Bitmap btn_markernone_icon_normal
        {
            get { return image("btn_markernone_icon_normal"); }
        }

        internal static Bitmap btn_markernone_icon_selected
        {
            get { return image("btn_markernone_icon_selected"); }
        }

        internal static Bitmap btn_delta_icon_normal
        {
            get { return image("btn_delta_icon_normal"); }
        }

        internal static Bitmap btn_delta_icon_selected
        {
            get { return image("btn_delta_icon_selected"); }
        }

        internal static Bitmap btn_plus_icon_normal
        {
            get { return image("btn_plus_icon_normal"); }
        }

        internal static Bitmap btn_plus_icon_selected
        {
            get { return image("btn_plus_icon_selected"); }
        }

        internal static Bitmap btn_up_icon_normal
        {
            get { return image("btn_up_icon_normal"); }
        }

        internal static Bitmap btn_up_icon_selected
        {
            get { return image("btn_up_icon_selected"); }
        }

        internal static Bitmap btn_down_icon_normal
        {
            get { return image("btn_down_icon_normal"); }
        }

        internal static Bitmap btn_down_icon_selected
        {
            get { return image("btn_down_icon_selected"); }
        }

        internal static Bitmap safMarkerIdle
        {
            get { return image("safMarkerIdle"); }
        }

        internal static Bitmap safMarkerSelected
        {
            get { return image("safMarkerSelected"); }
        }

        /// <summary>
        /// Each read returns the full template text again, so code that fills a template many times
        /// can read it once and reuse the string.
        /// </summary>
        internal static string googleMapsHTML_Tempo
        {
            get { return html("googleMapsHTML_Tempo"); }
        }

        internal static string reportHTML
        {
            get { return html("reportHTML"); }
        }

        internal static string reportHTML_Header
        {
            get { return html("reportHTML_Header"); }
        }

        internal static string reportHTML_Site
        {
            get { return html("reportHTML_Site"); }
        }

        internal static string reportHTML_SiteAttr
        {
            get { return html("reportHTML_SiteAttr"); }
        }

        internal static string MonitoringDetailsReport
        {
            get { return html("MonitoringDetailsReport"); }
        }

        /// <summary>
        /// Resource names are case-sensitive, so this name starts with a lower-case m while
        /// MonitoringDetailsReport starts with an upper-case M.
        /// </summary>
        internal static string monitoringSummaryReport
        {
            get { return html("monitoringSummaryReport"); }
        }
    }
}
