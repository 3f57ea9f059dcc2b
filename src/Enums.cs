namespace SpectrumAnalyzerControl
{
    /// <summary>
    /// Detector modes, in the order of their buttons in the trace menu.
    /// </summary>
    public enum Detector
    {
        MAX = 0,
        MIN = 1,
        AVG = 2
    }

    /// <summary>
    /// Remote COM server kinds; the names are parsed from the RemoteServerType setting.
    /// </summary>
    public enum COMServerType
    {
        Olimex,
        Mikrotik
    }

    /// <summary>
    /// Keys of the device's own parameters.
    /// </summary>
    public enum SAParam
    {
        MinFrequency, MaxFrequency, Family, RBW, VBW, Attenuation, Gain, LNA, DetMode, RefOffset
    }

    /// <summary>
    /// Frequency display units; each value is its size in kHz.
    /// </summary>
    public enum FrequencyUnit
    {
        MHz = 1000,
        GHz = 1000000
    }

    public enum Marker
    {
        None, MAX, MIN, FREQ
    }

    /// <summary>
    /// Placeholders of the report HTML templates.
    /// </summary>
    public enum HtmlObj
    {
        SM_BODY, SM_HEADER, SM_HEADER_CONTENTS, SM_MAPS_SITES, SM_SITE_ATTR_NAME, SM_SITE_ATTR_VALUE,
        SM_SITE_BODY, SM_SITE_IMAGE, SM_SITE_TITLE, SM_TITLE
    }

    public enum ReportHeaderField
    {
        Title, Person, Email, Company, OfficePhone, MobilePhone, Logo
    }

    public enum ReportObjectField
    {
        Title, Time, Device, Latitude, Longitude, Altitude, Level, MarkerFreq, Notes
    }

    public enum ImageFileOptions
    {
        None, NoLogo
    }

    public static class ConnectionMethod
    {
        public enum ActiveConnectionEnum
        {
            CM_LOCAL_SERIAL = 0,
            CM_REMOTE_SERVER = 1
        }
    }

    public delegate void UpdateUIHandler();

    /// <summary>
    /// Filters text read from a stream, keeping state between calls until Reset.
    /// </summary>
    public interface ITextStreamFilter
    {
        string Filter(string text);
        void Reset();
    }
}
