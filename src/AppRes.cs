/*
 * Holds branding values in static fields set from fixed strings or embedded resources. The log
 * window takes its icon from AppIcon, and AppName names the settings folder under the user's
 * documents.
 */
using System.Drawing;

namespace SpectrumAnalyzerControl
{
    class AppRes
    {
        public static string OEM = "Tempo";
        
        public static string AppName = "AirScout Spectrum Manager";
        public static string DeviceName = "AirScout Spectrum";
        public static string DevicePrefix = "SA";
        
        public static Bitmap CompanyLogo = Properties.Resources.Tempo_Icon_Small;
        public static Bitmap AppLogo = Properties.Resources.Tempo_Icon_Large;

        public static System.Drawing.Icon AppIcon = Properties.Resources.Tempo_Icon;

        public static string googleMapsHTML = Properties.Resources.googleMapsHTML_Tempo;
    }
}
