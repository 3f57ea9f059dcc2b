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
        private static Stream open(string file)
        {
            return Assembly.GetExecutingAssembly().GetManifestResourceStream("SpectrumAnalyzerControl.Resources." + file);
        }

        // The stream stays open: GDI+ reads from it for the bitmap's lifetime.
        private static Bitmap image(string name)
        {
            return new Bitmap(open(name + ".png"));
        }

        private static string html(string name)
        {
            using (StreamReader reader = new StreamReader(open(name + ".html")))
            {
                return reader.ReadToEnd();
            }
        }

        internal static Icon Tempo_Icon => new Icon(open("Tempo_Icon.ico"));

        internal static Bitmap Tempo_Icon_Small => image("Tempo_Icon_Small");
        internal static Bitmap Tempo_Icon_Large => image("Tempo_Icon_Large");
        internal static Bitmap btn_empty_hover => image("btn_empty_hover");
        internal static Bitmap btn_empty_idle => image("btn_empty_idle");
        internal static Bitmap btn_empty_down => image("btn_empty_down");
        internal static Bitmap btn_empty_selected => image("btn_empty_selected");
        internal static Bitmap btn_m1_color => image("btn_m1_color");
        internal static Bitmap btn_m2_color => image("btn_m2_color");
        internal static Bitmap btn_m3_color => image("btn_m3_color");
        internal static Bitmap btn_m4_color => image("btn_m4_color");
        internal static Bitmap btn_m5_color => image("btn_m5_color");
        internal static Bitmap btn_m6_color => image("btn_m6_color");
        internal static Bitmap btn_m7_color => image("btn_m7_color");
        internal static Bitmap btn_m8_color => image("btn_m8_color");
        internal static Bitmap btn_m9_color => image("btn_m9_color");
        internal static Bitmap btn_m10_color => image("btn_m10_color");
        internal static Bitmap btn_markernone_icon_normal => image("btn_markernone_icon_normal");
        internal static Bitmap btn_markernone_icon_selected => image("btn_markernone_icon_selected");
        internal static Bitmap btn_delta_icon_normal => image("btn_delta_icon_normal");
        internal static Bitmap btn_delta_icon_selected => image("btn_delta_icon_selected");
        internal static Bitmap btn_plus_icon_normal => image("btn_plus_icon_normal");
        internal static Bitmap btn_plus_icon_selected => image("btn_plus_icon_selected");
        internal static Bitmap btn_up_icon_normal => image("btn_up_icon_normal");
        internal static Bitmap btn_up_icon_selected => image("btn_up_icon_selected");
        internal static Bitmap btn_down_icon_normal => image("btn_down_icon_normal");
        internal static Bitmap btn_down_icon_selected => image("btn_down_icon_selected");
        internal static Bitmap safMarkerIdle => image("safMarkerIdle");
        internal static Bitmap safMarkerSelected => image("safMarkerSelected");

        internal static string googleMapsHTML_Tempo => html("googleMapsHTML_Tempo");
        internal static string reportHTML => html("reportHTML");
        internal static string reportHTML_Header => html("reportHTML_Header");
        internal static string reportHTML_Site => html("reportHTML_Site");
        internal static string reportHTML_SiteAttr => html("reportHTML_SiteAttr");
        internal static string MonitoringDetailsReport => html("MonitoringDetailsReport");
        internal static string monitoringSummaryReport => html("monitoringSummaryReport");
    }
}
