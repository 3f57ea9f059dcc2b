/*
 * Holds a site measurement report made of a header field list, an optional logo, a template field
 * list and one field list per site. It turns these into a template text file, an HTML report and
 * an HTML map page. The constructor either parses a template file or builds the default fields.
 * addSite then clones the template fields into each new site, so every site has its own values but
 * shares tags with the template, and importTemplate brings existing sites in line with a new
 * template's fields, names, enabled flags and order. createReport and createMapsExport write HTML
 * plus image files into one directory, a tmp folder under the user's documents by default, and
 * return the HTML path or null; SMR_ATTR is one tagged field whose TAG is the key for matching
 * fields across header, template and sites.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Text;
using System.Drawing;
using System.IO;
using System.Net;
using System.ComponentModel;

namespace SpectrumAnalyzerControl
{
    /// <summary>
    /// Raises PropertyChanged with the name SITE_CHANGED when a site is added and whenever any
    /// added site reports a change, so listeners can refresh from Sites.
    /// </summary>
    public class SMR : System.ComponentModel.INotifyPropertyChanged
    {
        public static int GUI_MARGIN = 5;

        /// <summary>
        /// Property name passed in every change notification this class raises; listeners compare
        /// against it, not against a real property name.
        /// </summary>
        public static string SITE_CHANGED = "SITE_";

        /******Parse Attributes********/
        public static string FIELD_OBJECT_PREFIX = "#{";
        public static string FIELD_OBJECT_SUFFIX = "}";
        /// <summary>
        /// A template line is an object marker such as "#{SF}" followed by attributes written as
        /// "#[TAG_VALUE]:value". A value runs until the next "#[" or "#{", so a value that contains
        /// either pair is cut short on import.
        /// </summary>
        public static string FIELD_ATTR_PREFIX = "#[";
        public static string FIELD_ATTR_SUFFIX = "]:";
        /// <summary>
        /// Object kinds: HF marks a header field, LF the single logo line and SF a site field.
        /// </summary>
        public static string FIELD_HEADER = "HF";
        public static string FIELD_LOGO = "LF";
        public static string FIELD_SITE = "SF";
        public static string ATTR_TAG = "TAG_VALUE";
        public static string ATTR_DISPLAY_NAME = "DISPLAY_NAME";
        public static string ATTR_DISPLAY_VAL = "DISPLAY_VALUE";
        public static string ATTR_ENABLE_FIELD = "ENABLE_STATUS";
        /*****************************/
        public static string CUSTOM_FIELD_PREFIX = "Custom_Field_";
        /// <summary>
        /// User-added fields get one of these prefixes followed by a number as their tag, e.g.
        /// Custom_Field_0; getMaxAttrId reads the number back to pick the next one.
        /// </summary>
        public static string CUSTOM_HEADER_FIELD_PREFIX = "Custom_Header_Field_";

        /***** Attribute Descriptions ****/
        public static string FIELD_NAME = "Title";
        public static string FIELD_NOTES = "Notes";
        public static string FIELD_DEVICE = AppRes.DeviceName;
        public static string FIELD_TIME = "Time";
        public static string FIELD_LAT = "Latitude";
        public static string FIELD_LNG = "Longitude";
        public static string FIELD_ALT = "Altitude (m)";
        public static string FIELD_LEVEL = "Marker (dBm)";
        public static string FIELD_FREQ = "Marker Freq (MHz)";
        public static string HEADER_FIELD_PERSON = "Measured By :";
        public static string HEADER_FIELD_OFFICE_PHONE = "Office Phone :";
        public static string HEADER_FIELD_MOBILE_PHONE = "Mobile Phone :";
        /**********************************/
        public static string TMP_PATH = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\" + AppRes.AppName + "\\tmp";
        /// <summary>
        /// Fixed file names of the generated pages; both go into TMP_PATH unless the export methods
        /// are given another directory.
        /// </summary>
        public static string HTML_REPORT_FILE = "report.html";
        public static string HTML_MAPS_FILE = "maps.html";
        /*************************************/
        public static string[] READONLY_TAGS = { ReportObjectField.MarkerFreq.ToString(),
                                                 ReportObjectField.Level.ToString(),
                                                 ReportObjectField.Time.ToString()
                                                };
        /**************************************/
        private string _currentTemplate;
        /// <summary>
        /// A site object that is never placed in _sites. Its field list is the master list that
        /// addSite clones and that addField and removeSiteField edit, and its values are what
        /// saveTemplate writes as defaults.
        /// </summary>
        private SMR_SITE _template;
        /// <summary>
        /// Report sites in the order they were added; createReport and createMapsExport both walk
        /// them in this order.
        /// </summary>
        private List<SMR_SITE> _sites = new List<SMR_SITE>();
        /// <summary>
        /// Header fields; the one tagged ReportHeaderField.Title fills the report title, and the
        /// rest become lines in the header block.
        /// </summary>
        private List<SMR_ATTR> _header = new List<SMR_ATTR>();
        private Image _logo;
        /// <summary>
        /// Path the logo was loaded from, or null when the built-in logo is used; saveTemplate
        /// writes it as the logo's display value so importTemplate can reload it.
        /// </summary>
        private string _logoPath;
        private bool _hideLogo;
        /***********************/
        public SMR(string title, string template)
        {
            // With no template path the default fields are built. Otherwise the file is parsed,
            // and any exception from parsing, such as an enable flag that is not a boolean, falls
            // back to the defaults after a message.
            if (template != null)
            {
                try
                {
                    importTemplate(template);
                    // A file that cannot be read or is empty only shows a message there.
                    if (_template == null) loadDefaultTemplate(title);
                }
                catch
                {
                    System.Windows.Forms.MessageBox.Show("Unable to import selected report template. Default template will be used for report!",
                       "Invalid Template", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                    loadDefaultTemplate(title);
                }
            }
            else
            {
                loadDefaultTemplate(title);
            }
        }

        /// <summary>
        /// Encodes the absolute value of a coordinate as three EXIF-style rationals, each a 4-byte
        /// numerator followed by a 4-byte denominator in the machine's byte order, 24 bytes in all.
        /// Degrees and minutes use denominator 1 and seconds denominator 100, to match the
        /// seconds-times-100 from CoordinatesToDegMinSec. The sign is dropped; the hemisphere comes
        /// from getLatitudeDescriptor or getLongitudeDescriptor.
        /// </summary>
        public static Byte[] ExifGpsLocation(double coordinate)
        {
            uint[] degMinSec = CoordinatesToDegMinSec(Math.Abs(coordinate));
            List<Byte> bytes = new List<byte>();
            for (int i = 0; i < degMinSec.Length; i++)
            {
                bytes.AddRange(BitConverter.GetBytes(degMinSec[i]));
                // GetBytes receives an int here, so the denominator is also four bytes, like the
                // uint numerator.
                bytes.AddRange(BitConverter.GetBytes(i == 2 ? 100 : 1));
            }
            return bytes.ToArray();
        }

        /// <summary>
        /// Splits decimal degrees into whole degrees, whole minutes and hundredths of seconds,
        /// truncating at each step instead of rounding. Example: 30.5 gives 109800 seconds, deg 30,
        /// 1800 seconds left, min 30, 0 left, so the result is {30, 30, 0}. ExifGpsLocation passes
        /// the absolute value.
        /// </summary>
        public static uint[] CoordinatesToDegMinSec(double coord)
        {
            uint[] retVal = new uint[3];

            double dblSecs = coord * 3600;

            // get deg = hours in this case
            uint deg = (uint)((dblSecs) / 3600);

            // reduce coordinate by number of hours calculated
            dblSecs = dblSecs - (3600 * deg);

            // get minutes
            uint min = (uint)(dblSecs / 60);

            // reduce by number of minutes calculated
            dblSecs = dblSecs - (60 * min);

            // remainder is seconds times 100 with only 2 digits precision
            retVal[0] = deg;
            retVal[1] = min;
            // E.g. 45.5 remaining seconds becomes 4550; digits past the second decimal are cut off
            // by the cast.
            retVal[2] = (uint)(dblSecs * 100);

            return retVal;
        }

        /// <summary>
        /// Returns the hemisphere letter plus a terminating NUL, the form an EXIF ASCII value
        /// takes; zero counts as east.
        /// </summary>
        public static string getLongitudeDescriptor(double longitude)
        {
            return longitude >= 0 ? "E\0" : "W\0";
        }

        /// <summary>
        /// Same form as the longitude descriptor; zero counts as north.
        /// </summary>
        public static string getLatitudeDescriptor(double latitude)
        {
            return latitude >= 0 ? "N\0" : "S\0";
        }

        private void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        /// <summary>
        /// Reads the whole file as text. On any I/O error it shows a message and returns null,
        /// which importTemplate treats as nothing to import.
        /// </summary>
        private string loadTemplate(string path)
        {
            try
            {
                return System.IO.File.ReadAllText(path);
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("Failed to open report template file! Error : " + ex.Message,
                    "Template Import Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
            return null;
        }

        /// <summary>
        /// Writes the template as one line per object: the logo line first, then each header field,
        /// then each site field. importTemplate depends on this order, because it cuts the header
        /// block off at the first site marker. Enabled flags are written as bool text
        /// ("True"/"False"), which Convert.ToBoolean reads back. Write errors are shown in a
        /// message box and not rethrown.
        /// </summary>
        public void saveTemplate(string path)
        {
            StringBuilder sb = new StringBuilder();
            // The logo line keeps its path in DISPLAY_VALUE, empty for the built-in logo, and
            // stores the inverse of _hideLogo as its enable flag.
            sb.Append(FIELD_OBJECT_PREFIX + FIELD_LOGO + FIELD_OBJECT_SUFFIX +
               FIELD_ATTR_PREFIX + ATTR_TAG + FIELD_ATTR_SUFFIX + ReportHeaderField.Logo.ToString() +
               FIELD_ATTR_PREFIX + ATTR_DISPLAY_NAME + FIELD_ATTR_SUFFIX +
               FIELD_ATTR_PREFIX + ATTR_DISPLAY_VAL + FIELD_ATTR_SUFFIX + (_logoPath != null ? _logoPath : "") +
               FIELD_ATTR_PREFIX + ATTR_ENABLE_FIELD + FIELD_ATTR_SUFFIX + (!_hideLogo) + "\r\n");
            foreach (var attr in _header)
            {
                sb.Append(FIELD_OBJECT_PREFIX + FIELD_HEADER + FIELD_OBJECT_SUFFIX +
                   FIELD_ATTR_PREFIX + ATTR_TAG + FIELD_ATTR_SUFFIX + attr.TAG +
                   FIELD_ATTR_PREFIX + ATTR_DISPLAY_NAME + FIELD_ATTR_SUFFIX + attr.Name +
                   FIELD_ATTR_PREFIX + ATTR_DISPLAY_VAL + FIELD_ATTR_SUFFIX + attr.Value +
                   FIELD_ATTR_PREFIX + ATTR_ENABLE_FIELD + FIELD_ATTR_SUFFIX + attr.Enabled + "\r\n");
            }
            // When sites exist, the first site's fields are saved, so renames and order made on
            // the sites carry over. Otherwise the template's fields are saved. The values are the
            // template's own, so no site's values become defaults for the next sites.
            foreach (var attr in (_sites.Count > 0 ? _sites[0].Fields : _template.Fields))
            {
                sb.Append(FIELD_OBJECT_PREFIX + FIELD_SITE + FIELD_OBJECT_SUFFIX +
                   FIELD_ATTR_PREFIX + ATTR_TAG + FIELD_ATTR_SUFFIX + attr.TAG +
                   FIELD_ATTR_PREFIX + ATTR_DISPLAY_NAME + FIELD_ATTR_SUFFIX + attr.Name +
                   FIELD_ATTR_PREFIX + ATTR_DISPLAY_VAL + FIELD_ATTR_SUFFIX + _template.getField(attr.TAG).Value +
                   FIELD_ATTR_PREFIX + ATTR_ENABLE_FIELD + FIELD_ATTR_SUFFIX + attr.Enabled + "\r\n");
            }

            try
            {
                System.IO.File.WriteAllText(path, sb.ToString(), Encoding.UTF8);
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("Failed to save report template file! Error : " + ex.Message,
                    "Template Export Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Parses template text into the logo, the header and the template field list, then aligns
        /// any existing sites with the new fields. Each block is read record by record:
        /// getTemplateParam takes the first occurrence of each attribute in the remaining text,
        /// then the loop drops the leading marker and jumps to the next marker of the same kind.
        /// The header block is the text between the first HF marker and the first SF marker; the
        /// site block runs to the end.
        /// </summary>
        public void importTemplate(string path)
        {
            string templateData = loadTemplate(path);
            if (templateData != null)
            {
                if (templateData.Length > 0)
                {
                    _currentTemplate = templateData;
                    int logoStart = templateData.IndexOf(FIELD_OBJECT_PREFIX + FIELD_LOGO + FIELD_OBJECT_SUFFIX);
                    int headerStart = templateData.IndexOf(FIELD_OBJECT_PREFIX + FIELD_HEADER + FIELD_OBJECT_SUFFIX);
                    int siteStart = templateData.IndexOf(FIELD_OBJECT_PREFIX + FIELD_SITE + FIELD_OBJECT_SUFFIX);
                    if (logoStart > -1)
                    {
                        // The first DISPLAY_VALUE in the whole text belongs to the logo line,
                        // because saveTemplate writes that line first; an empty path selects the
                        // built-in logo.
                        if (getTemplateParam(ATTR_DISPLAY_VAL, templateData).Length > 0)
                        {
                            loadLogo(getTemplateParam(ATTR_DISPLAY_VAL, templateData));
                        }
                        else { _logo = AppRes.CompanyLogo; }
                        // The file stores whether the logo is shown, so the flag is inverted into
                        // _hideLogo.
                        _hideLogo = !Convert.ToBoolean(getTemplateParam(ATTR_ENABLE_FIELD, templateData).Trim());
                    }
                    else { _logo = AppRes.CompanyLogo; _hideLogo = false; }
                    string headerData = templateData.Substring(headerStart, siteStart - headerStart);
                    string siteData = templateData.Substring(siteStart, templateData.Length - siteStart);
                    List<SMR_ATTR> header = new List<SMR_ATTR>();
                    // Example: "#{HF}#[TAG_VALUE]:Person#[DISPLAY_NAME]:Measured By
                    // :#[DISPLAY_VALUE]:#[ENABLE_STATUS]:True" yields tag Person, name "Measured
                    // By :", an empty value and enabled true.
                    while (headerData.Length > 0)
                    {
                        header.Add(new SMR_ATTR(getTemplateParam(ATTR_TAG, headerData),
                            getTemplateParam(ATTR_DISPLAY_NAME, headerData), getTemplateParam(ATTR_DISPLAY_VAL, headerData),
                            Convert.ToBoolean(getTemplateParam(ATTR_ENABLE_FIELD, headerData).Trim())));
                        // The current marker is removed before searching, so IndexOf finds the
                        // next record and not this one again.
                        headerData = headerData.Substring((FIELD_OBJECT_PREFIX + FIELD_HEADER + FIELD_OBJECT_SUFFIX).Length,
                            headerData.Length - (FIELD_OBJECT_PREFIX + FIELD_HEADER + FIELD_OBJECT_SUFFIX).Length);
                        int nxtHead = headerData.IndexOf(FIELD_OBJECT_PREFIX + FIELD_HEADER + FIELD_OBJECT_SUFFIX);
                        if (nxtHead == -1)
                        {
                            break;
                        }
                        headerData = headerData.Substring(nxtHead, headerData.Length - nxtHead);
                    }
                    // When header fields already exist, the values entered for tags that the new
                    // template also has are kept. Names and enabled flags come from the file.
                    if (_header.Count > 0)
                    {
                        foreach (var newHeadAttr in header)
                        {
                            foreach (var attr in _header)
                            {
                                if (newHeadAttr.TAG == attr.TAG)
                                {
                                    newHeadAttr.Value = attr.Value;
                                    break;
                                }
                            }
                        }
                    }
                    // The new list replaces the old one, so header fields whose tags are absent
                    // from the file are dropped.
                    _header = header;
                    List<SMR_ATTR> siteFields = new List<SMR_ATTR>();
                    while (siteData.Length > 0)
                    {
                        siteFields.Add(new SMR_ATTR(getTemplateParam(ATTR_TAG, siteData),
                            getTemplateParam(ATTR_DISPLAY_NAME, siteData), getTemplateParam(ATTR_DISPLAY_VAL, siteData),
                            Convert.ToBoolean(getTemplateParam(ATTR_ENABLE_FIELD, siteData).Trim())));
                        // The file stores no Editable or Decimal flag, so they are recomputed from
                        // READONLY_TAGS and the Altitude tag for every site field.
                        siteFields[siteFields.Count - 1].Editable = Array.IndexOf(READONLY_TAGS, siteFields[siteFields.Count - 1].TAG) == -1;
                        siteFields[siteFields.Count - 1].Decimal = siteFields[siteFields.Count - 1].TAG == ReportObjectField.Altitude.ToString();
                        siteData = siteData.Substring((FIELD_OBJECT_PREFIX + FIELD_SITE + FIELD_OBJECT_SUFFIX).Length,
                            siteData.Length - (FIELD_OBJECT_PREFIX + FIELD_SITE + FIELD_OBJECT_SUFFIX).Length);
                        int nxtSite = siteData.IndexOf(FIELD_OBJECT_PREFIX + FIELD_SITE + FIELD_OBJECT_SUFFIX);
                        if (nxtSite == -1)
                        {
                            break;
                        }
                        siteData = siteData.Substring(nxtSite, siteData.Length - nxtSite);
                    }
                    // The template site gets no image, device or import object; only its Fields
                    // are used.
                    _template = new SMR_SITE(this, "Template", DateTime.Now, null, null, siteFields, null);
                    // Existing sites are aligned in three passes. The first adds missing fields
                    // and copies names and enabled flags, the second removes fields the template
                    // no longer has, and the third reorders fields to the template's order. Site
                    // values are kept for every field that remains.
                    if (_sites.Count > 0)
                    {
                        foreach (var attr in _template.Fields)
                        {
                            foreach (var site in _sites)
                            {
                                var tattr = site.getField(attr.TAG);
                                if (tattr == null)
                                {
                                    // A field new to a site starts from the template's default
                                    // value and takes the template's Editable flag.
                                    tattr = new SMR_ATTR(attr.TAG, attr.Name, attr.Value, attr.Enabled);
                                    tattr.Editable = attr.Editable;
                                    site.Fields.Add(tattr);
                                }
                                else
                                {
                                    site.setFieldName(attr.TAG, attr.Name);
                                    tattr.Enabled = attr.Enabled;
                                }
                            }
                        }
                        // Removed tags are looked for only on the first site, and only when its
                        // count differs from the template's. After the add pass, a differing count
                        // means that site has extra tags, and each site is taken to hold the same
                        // tags as the first.
                        if (_sites.Count > 0 && _sites[0].Fields.Count != _template.Fields.Count)
                        {
                            List<string> removedTags = new List<string>();
                            foreach (var attr in _sites[0].Fields)
                            {
                                if (_template.getField(attr.TAG) == null)
                                {
                                    removedTags.Add(attr.TAG);
                                }
                            }
                            foreach (var site in _sites)
                            {
                                foreach (var tag in removedTags)
                                {
                                    site.removeField(tag);
                                }
                            }
                        }
                        // Moves each template tag to the same index on every site. Example:
                        // template [A, B, C] and site [C, A, B]. At i=0, A moves to 0, giving [A,
                        // C, B]; at i=1, B moves to 1, giving [A, B, C]; C is already at 2. When i
                        // is the last index, the field is appended instead, which lands it at that
                        // index.
                        for (int i = 0; i < _template.Fields.Count; i++)
                        {
                            SMR_ATTR attr = _template.Fields[i];
                            foreach (var site in _sites)
                            {
                                var tattr = site.getField(attr.TAG);
                                if (site.Fields.IndexOf(tattr) != i && i < site.Fields.Count - 1)
                                {
                                    site.Fields.Remove(tattr);
                                    site.Fields.Insert(i, tattr);
                                }
                                else if (site.Fields.IndexOf(tattr) != i)
                                {
                                    site.Fields.Remove(tattr);
                                    site.Fields.Add(tattr);
                                }
                            }
                        }
                    }
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show("Template data not found in " + path,
                       "Template Import Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Returns the trimmed text after the first "#[name]:" in source, up to the next "#[", the
        /// next "#{" or the end of the text, whichever comes first. Example: for ENABLE_STATUS in
        /// "...#[ENABLE_STATUS]:True\r\n#{HF}...", the value stops at "#{" and trims to "True". An
        /// empty value gives "".
        /// </summary>
        private string getTemplateParam(string paramName, string source)
        {
            string param = "";
            int mainStart = source.IndexOf(FIELD_ATTR_PREFIX + paramName + FIELD_ATTR_SUFFIX) + (FIELD_ATTR_PREFIX + paramName + FIELD_ATTR_SUFFIX).Length;
            string sstr = source.Substring(mainStart, source.Length - mainStart);
            int end = sstr.IndexOf(FIELD_ATTR_PREFIX);
            int nextObject = sstr.IndexOf(FIELD_OBJECT_PREFIX);
            if (nextObject != -1)
            {
                // Whichever marker comes first ends the value; for the last attribute on a line,
                // that is the next line's "#{".
                end = end < nextObject ? end : nextObject;
            }
            if ((end == -1) && (nextObject == -1))
            {
                // With no marker left, the value runs to the end of the text, as for the last
                // attribute in the file.
                end = sstr.Length;
            }
            if (end > 0)
            {
                param = sstr.Substring(0, end).Trim();
            }
            return param;
        }

        /// <summary>
        /// Builds the built-in field set: eight site fields in a fixed order, six header fields and
        /// the built-in logo. The header fields are appended to _header, not put in its place.
        /// </summary>
        public void loadDefaultTemplate(String title)
        {
            //template
            List<SMR_ATTR> templateAttr = new List<SMR_ATTR>();
            // The site Title has an empty display name, so createReport shows only its value as
            // the heading.
            templateAttr.Add(new SMR_ATTR(ReportObjectField.Title.ToString(), "", "Site ?", true));
            templateAttr.Add(new SMR_ATTR(ReportObjectField.Device.ToString(),
                FIELD_DEVICE, "", true));
            templateAttr.Add(new SMR_ATTR(ReportObjectField.Notes.ToString(), FIELD_NOTES, "", true));
            templateAttr.Add(new SMR_ATTR(ReportObjectField.Latitude.ToString(), FIELD_LAT, "", true));
            // Latitude and Longitude are not in READONLY_TAGS, so they stay editable; Level and
            // MarkerFreq below are in it, so they become read-only.
            templateAttr[templateAttr.Count - 1].Editable = Array.IndexOf(READONLY_TAGS, ReportObjectField.Latitude.ToString()) == -1;
            templateAttr.Add(new SMR_ATTR(ReportObjectField.Longitude.ToString(), FIELD_LNG, "", true));
            templateAttr[templateAttr.Count - 1].Editable = Array.IndexOf(READONLY_TAGS, ReportObjectField.Longitude.ToString()) == -1;
            templateAttr.Add(new SMR_ATTR(ReportObjectField.Altitude.ToString(), FIELD_ALT, "", true));
            // Only Altitude is Decimal, so its Value setter refuses text that doesn't parse as a
            // number.
            templateAttr[templateAttr.Count - 1].Decimal = true;
            templateAttr.Add(new SMR_ATTR(ReportObjectField.Level.ToString(), FIELD_LEVEL, "", true));
            templateAttr[templateAttr.Count - 1].Editable = Array.IndexOf(READONLY_TAGS, ReportObjectField.Level.ToString()) == -1;
            templateAttr.Add(new SMR_ATTR(ReportObjectField.MarkerFreq.ToString(), FIELD_FREQ, "", true));
            templateAttr[templateAttr.Count - 1].Editable = Array.IndexOf(READONLY_TAGS, ReportObjectField.MarkerFreq.ToString()) == -1;
            _template = new SMR_SITE(this, "Template", DateTime.Now, null, null, templateAttr, null);
            //header
            _header.Add(new SMR_ATTR(ReportHeaderField.Title.ToString(), "", title != null ? title : "Report", true));
            _header.Add(new SMR_ATTR(ReportHeaderField.Person.ToString(), HEADER_FIELD_PERSON, "", true));
            _header.Add(new SMR_ATTR(ReportHeaderField.Email.ToString(), "", "", true));
            _header.Add(new SMR_ATTR(ReportHeaderField.Company.ToString(), "", "", true));
            _header.Add(new SMR_ATTR(ReportHeaderField.OfficePhone.ToString(), HEADER_FIELD_OFFICE_PHONE, "", true));
            _header.Add(new SMR_ATTR(ReportHeaderField.MobilePhone.ToString(), HEADER_FIELD_MOBILE_PHONE, "", true));
            _logo = AppRes.CompanyLogo;
        }

        /// <summary>
        /// Returns the largest number that follows prefix in the tags of attrs, or -1 when no tag
        /// has one. Tags whose remainder is not an integer are skipped by the empty catch. Example:
        /// Custom_Field_0 and Custom_Field_3 give 3, and an empty list gives -1, so the first new
        /// field gets 0.
        /// </summary>
        private int getMaxAttrId(List<SMR_ATTR> attrs, string prefix)
        {
            int retVal = -1;
            foreach (var attr in attrs)
            {
                if (attr.TAG.Contains(prefix))
                {
                    try
                    {
                        int cid = Convert.ToInt32(attr.TAG.Replace(prefix, ""));
                        if (cid > retVal)
                        {
                            retVal = cid;
                        }
                    }
                    catch
                    {

                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Each site gets clones of the template fields, so editing one site's values touches
        /// neither the template nor other sites. The site's PropertyChanged is forwarded as
        /// SITE_CHANGED, and one SITE_CHANGED is raised for the addition itself.
        /// </summary>
        public void addSite(string siteName, DateTime time, Image img, string device, SCC_IMPORT importObj)
        {
            List<SMR_ATTR> attrs = new List<SMR_ATTR>();
            foreach (var attr in _template.Fields)
            {
                attrs.Add(attr.clone());
            }
            var site = new SMR_SITE(this, siteName, time, img, device, attrs, importObj);
            site.PropertyChanged += new PropertyChangedEventHandler(site_PropertyChanged);
            _sites.Add(site);
            NotifyPropertyChanged(SITE_CHANGED);
        }

        /// <summary>
        /// Returns the first site whose BaseName equals siteName, or null when none matches.
        /// </summary>
        public SMR_SITE getSite(string siteName)
        {
            foreach (var site in _sites)
            {
                if (site.BaseName == siteName)
                    return site;
            }
            return null;
        }

        /// <summary>
        /// Creates a custom field tagged with prefix plus one more than the highest number in use,
        /// e.g. Custom_Field_4 after Custom_Field_3. A site field goes to the template and to every
        /// existing site as separate clones, so later sites also get it and no two lists share one
        /// object. A header field goes only to _header.
        /// </summary>
        private void addField(bool site, string name, string value)
        {
            string prefix = site ? CUSTOM_FIELD_PREFIX : CUSTOM_HEADER_FIELD_PREFIX;
            int ID = getMaxAttrId(site ? _template.Fields : _header, prefix) + 1;
            SMR_ATTR newField = new SMR_ATTR(prefix + ID, name, value, true);
            if (site)
            {
                _template.Fields.Add(newField.clone());
                foreach (var attr in _sites)
                {
                    attr.Fields.Add(newField.clone());
                }
            }
            else
            {
                _header.Add(newField);
            }
        }

        /// <summary>
        /// Removes the tag from every site, then from the template so later sites no longer get it.
        /// The break is needed because removing from _template.Fields inside its own foreach would
        /// make the next iteration throw.
        /// </summary>
        public void removeSiteField(string tag)
        {
            foreach (var attr in _sites)
            {
                attr.removeField(tag);
            }
            foreach (var attr in _template.Fields)
            {
                if (tag == attr.TAG)
                {
                    _template.Fields.Remove(attr);
                    break;
                }
            }
        }

        public void addHeaderField(string name, string value)
        {
            addField(false, name, value);
        }

        public void addSiteField(string name, string value)
        {
            addField(true, name, value);
        }

        /// <summary>
        /// On any load failure the built-in logo is used and _logoPath is cleared. A later
        /// saveTemplate then writes an empty path, and the next import picks the built-in logo
        /// again.
        /// </summary>
        public void loadLogo(string path)
        {
            try
            {
                _logo = Image.FromFile(path);
                _logoPath = path;
            }
            catch
            {
                _logo = AppRes.CompanyLogo;
                _logoPath = null;
            }
        }

        /// <summary>
        /// Forwards any site change as SITE_CHANGED, whatever property name the site reported.
        /// </summary>
        void site_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            NotifyPropertyChanged(SITE_CHANGED);
        }

        /// <summary>
        /// The live list is returned; sites added to it directly get neither cloned template fields
        /// nor event forwarding from addSite.
        /// </summary>
        public List<SMR_SITE> Sites
        {
            get { return _sites; }
        }

        public List<SMR_ATTR> Header
        {
            get { return _header; }
        }

        public Image Logo
        {
            get { return _logo; }
        }

        /// <summary>
        /// Read when the report is built: when true, createReport writes a blank logo image.
        /// saveTemplate stores the inverse of this flag.
        /// </summary>
        public bool HideLogo
        {
            get { return _hideLogo; }
            set { _hideLogo = value; }
        }

        private static string jsString(string s)
        {
            if (s == null)
            {
                return "";
            }
            StringBuilder sb = new StringBuilder(s.Length);
            foreach (char c in s)
            {
                switch (c)
                {
                    case '\\': sb.Append("\\\\"); break;
                    case '"': sb.Append("\\\""); break;
                    case '\'': sb.Append("\\'"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    default:
                        if (c < 0x20 || c == '<' || c == '>' || c == '&' || c == '\u2028' || c == '\u2029')
                        {
                            sb.Append("\\u").Append(((int)c).ToString("x4"));
                        }
                        else
                        {
                            sb.Append(c);
                        }
                        break;
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Creates the output directory if it is missing. An existing directory is emptied of
        /// files, not subfolders, only when its path contains TMP_PATH, so a directory the caller
        /// chose elsewhere keeps its files.
        /// </summary>
        private void prepareTmpDir(string htmlDir) {
            if (!Directory.Exists(htmlDir)) {
                Directory.CreateDirectory(htmlDir);
            }
            else {
                if (htmlDir.Contains(SMR.TMP_PATH)) {
                    string[] files = Directory.GetFiles(htmlDir);
                    foreach (string file in files) {
                        File.Delete(file);
                    }
                }
            }
        }

        /// <summary>
        /// Writes the map page and its images into dir, or into TMP_PATH when dir is null, and
        /// returns the page's path. If anything fails it shows a message and returns null. Each
        /// site becomes one JavaScript statement that pushes an array of [tag, name, value]
        /// triples. All of these statements replace the placeholder made of HtmlObj.SM_MAPS_SITES
        /// in braces within the page text from AppRes.googleMapsHTML.
        /// </summary>
        public string createMapsExport(string dir)
        {
            string path = SMR.TMP_PATH + "\\" + SMR.HTML_MAPS_FILE;
            string htmlDir = SMR.TMP_PATH;
            if (dir != null)
            {
                path = dir + "\\" + SMR.HTML_MAPS_FILE;
                htmlDir = dir;
            }
            try
            {
                prepareTmpDir(htmlDir);
                string htmlMapData = AppRes.googleMapsHTML;
                StringBuilder sites = new StringBuilder();
                foreach (var site in _sites)
                {
                    string siteData = "sites.push(new SCCSite([";
                    foreach (var siteField in site.Fields)
                    {
                        // The title is always emitted, even when disabled; an empty title falls
                        // back to the site's BaseName, so every site has a label.
                        if (siteField.TAG == ReportObjectField.Title.ToString())
                        {
                            siteData += "[\"" + jsString(siteField.TAG) + "\", \"" + jsString(siteField.Name) + "\", ";
                            if (siteField.Value.Trim().Length == 0)
                            {
                                siteData += "\"" + jsString(site.BaseName) + "\"],\r\n";
                            }
                            else
                            {
                                siteData += "\"" + jsString(siteField.Value) + "\"],\r\n";
                            }
                        }
                        else if (siteField.TAG == ReportObjectField.Latitude.ToString() ||
                            siteField.TAG == ReportObjectField.Longitude.ToString())
                        {
                            // Coordinates are always emitted as bare numbers in invariant culture,
                            // so the decimal point is '.' whatever the system locale; a value that
                            // doesn't parse becomes 0.
                            siteData += "[\"" + jsString(siteField.TAG) + "\", \"" + jsString(siteField.Name) + "\", "
                                + (Double.IsNaN(siteField.ValueAsDouble) ? "0" :
                                siteField.ValueAsDouble.ToString(System.Globalization.CultureInfo.InvariantCulture)) + "],\r\n";
                        }
                        else
                        {
                            // When enabled, Altitude, MarkerFreq and Level go out as numbers, or
                            // are left out entirely when the value doesn't parse. The continue
                            // keeps them from also being written as a string below. Disabled ones
                            // fall through and are skipped by the Enabled check.
                            if (siteField.TAG == ReportObjectField.Altitude.ToString() ||
                            siteField.TAG == ReportObjectField.MarkerFreq.ToString() ||
                            siteField.TAG == ReportObjectField.Level.ToString())
                            {
                                if (siteField.Enabled)
                                {
                                    if (!Double.IsNaN(siteField.ValueAsDouble))
                                    {
                                        siteData += "[\"" + jsString(siteField.TAG) + "\", \"" + jsString(siteField.Name) +
                                            "\", " + siteField.ValueAsDouble.ToString(System.Globalization.CultureInfo.InvariantCulture) + "],\r\n";
                                    }
                                    continue;
                                }
                            }
                            // Every other enabled field goes out as a quoted string.
                            if (siteField.Enabled)
                            {
                                siteData += "[\"" + jsString(siteField.TAG) + "\", \"" + jsString(siteField.Name) + "\", \""
                                    + jsString(siteField.Value) + "\"],\r\n";
                            }
                        }
                    }
                    // The JPEG name is built from BaseName and must match the "Image" entry on the
                    // next line.
                    // Images go through a FileStream: Image.Save(path) hands the backslash path to
                    // libgdiplus directly, past the runtime's MONO_IOMAP.
                    using (FileStream fs = new FileStream(htmlDir + "\\" + site.BaseName + ".jpg", FileMode.Create))
                    {
                        site.Image.Save(fs, System.Drawing.Imaging.ImageFormat.Jpeg);
                    }
                    siteData += "[\"Image\", \"\", \""+ jsString(site.BaseName + ".jpg") + "\"],\r\n";
                    // Trim removes the last line break so that TrimEnd can drop the final comma,
                    // and then "]));" closes the array and the call.
                    siteData = siteData.Trim().TrimEnd(',') + "]));\r\n";
                    sites.Append(siteData);
                }
                // The two marker icons are written beside the page under fixed names on every
                // export.
                using (FileStream fs = new FileStream(htmlDir + "\\safMarkerIdle.png", FileMode.Create))
                {
                    Properties.Resources.safMarkerIdle.Save(fs, System.Drawing.Imaging.ImageFormat.Png);
                }
                using (FileStream fs = new FileStream(htmlDir + "\\safMarkerSelected.png", FileMode.Create))
                {
                    Properties.Resources.safMarkerSelected.Save(fs, System.Drawing.Imaging.ImageFormat.Png);
                }
                htmlMapData = htmlMapData.Replace("{" + HtmlObj.SM_MAPS_SITES + "}", sites.ToString());
                File.WriteAllText(path, htmlMapData, Encoding.UTF8);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Failed to create " + AppRes.AppName + " report! Error : "
                    + ex.Message.ToString(), "Report Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                path = null;
            }
            return path;
        }

        /// <summary>
        /// Builds the HTML report in dir, or in TMP_PATH when dir is null, from the reportHTML
        /// resources by replacing HtmlObj placeholders. The replaced parts are the title, the
        /// header block, and one site block per site that holds one attribute snippet per shown
        /// field. Images are written next to the page. Returns the page path, or null after a
        /// message when any step throws.
        /// </summary>
        public string createReport(string dir)
        {
            string path = SMR.TMP_PATH + "\\" + SMR.HTML_REPORT_FILE;
            string htmlDir = SMR.TMP_PATH;
            if (dir != null)
            {
                path = dir + "\\" + SMR.HTML_REPORT_FILE;
                htmlDir = dir;
            }
            // Set when any shown coordinate belongs to a site whose ManualGPS is set, so the
            // footnote is added only once, after all sites.
            bool exportedManually = false;
            try
            {
                prepareTmpDir(htmlDir);
                string htmlData = Properties.Resources.reportHTML;
                // logo.png is always written, as a blank 100x100 bitmap when the logo is hidden or
                // missing, so the page's logo reference finds a file.
                if (_logo == null || _hideLogo)
                {
                    Bitmap emptyImage = new Bitmap(100, 100);
                    using (FileStream fs = new FileStream(htmlDir + "\\logo.png", FileMode.Create))
                    {
                        emptyImage.Save(fs, System.Drawing.Imaging.ImageFormat.Png);
                    }
                }
                else if (_logo != null)
                {
                    using (FileStream fs = new FileStream(htmlDir + "\\logo.png", FileMode.Create))
                    {
                        _logo.Save(fs, System.Drawing.Imaging.ImageFormat.Png);
                    }
                }
                string headerHtml = Properties.Resources.reportHTML_Header;
                string headerContents = "";
                foreach (var headerAttr in _header)
                {
                    // The Title field fills the page title as name plus value, trimmed, or as
                    // empty text when disabled; it is never listed in the header block.
                    if (headerAttr.TAG == ReportHeaderField.Title.ToString())
                    {
                        htmlData = htmlData.Replace(HtmlObj.SM_TITLE.ToString(), (headerAttr.Enabled ? WebUtility.HtmlEncode(headerAttr.Name) + " " + WebUtility.HtmlEncode(headerAttr.Value) : "").Trim());
                        continue;
                    }
                    // Fields with neither a name nor a value are left out, and so are disabled
                    // fields. The rest become "name value<br>" lines with both parts HTML-encoded.
                    if (headerAttr.Name.Trim().Length <= 0 && headerAttr.Value.Trim().Length <= 0)
                    {
                        continue;
                    }
                    else
                    {
                        if (!headerAttr.Enabled)
                        {
                            continue;
                        }
                        headerContents += WebUtility.HtmlEncode(headerAttr.Name) + " " + WebUtility.HtmlEncode(headerAttr.Value) + "<br>";
                    }
                }
                headerHtml = headerHtml.Replace(HtmlObj.SM_HEADER_CONTENTS.ToString(), headerContents);
                htmlData = htmlData.Replace(HtmlObj.SM_HEADER.ToString(), headerHtml);
                string bodyHtml = "";
                foreach (SMR_SITE site in _sites)
                {
                    string siteTemplate = Properties.Resources.reportHTML_Site;
                    string siteBody = "";
                    foreach (var attr in site.Fields)
                    {
                        if (attr.TAG == ReportObjectField.Title.ToString())
                        {
                            // As with the header title, the site Title fills the site heading and
                            // is not listed as an attribute.
                            siteTemplate = siteTemplate.Replace(HtmlObj.SM_SITE_TITLE.ToString(), (attr.Enabled ? WebUtility.HtmlEncode(attr.Name) + " " + WebUtility.HtmlEncode(attr.Value) : "").Trim());
                            continue;
                        }
                        if (attr.Name.Trim().Length <= 0 && attr.Value.Trim().Length <= 0)
                        {
                            continue;
                        }
                        else
                        {
                            // Read-only fields with no value, such as Level left empty, are
                            // dropped even when they are enabled.
                            if (!attr.Editable && attr.Value.Trim().Length == 0)
                            {
                                continue;
                            }
                            string manualField = "";
                            // An enabled latitude or longitude on a site whose ManualGPS is set
                            // gets a "*" after its name, which points to the footnote.
                            if (attr.TAG == ReportObjectField.Latitude.ToString() || attr.TAG == ReportObjectField.Longitude.ToString())
                            {
                                if (attr.Enabled && site.ManualGPS)
                                {
                                    manualField = "*"; exportedManually = true;
                                }
                            }
                            if (!attr.Enabled)
                            {
                                continue;
                            }
                            string siteAttrSpot = Properties.Resources.reportHTML_SiteAttr;
                            // "&nbsp" keeps an empty name or value cell from collapsing.
                            siteAttrSpot = siteAttrSpot.Replace(HtmlObj.SM_SITE_ATTR_NAME.ToString(), (attr.Name.Length == 0 ? "&nbsp" :
                                WebUtility.HtmlEncode(attr.Name)) + manualField);
                            siteAttrSpot = siteAttrSpot.Replace(HtmlObj.SM_SITE_ATTR_VALUE.ToString(), attr.Value.Length == 0 ? "&nbsp" : WebUtility.HtmlEncode(attr.Value));
                            siteBody += siteAttrSpot;
                        }
                    }
                    // The site image is saved as BaseName plus "_img.png", and for the last site
                    // the page-break paragraph is removed so no blank page follows. Both steps
                    // happen only when the site has an image.
                    if (site.Image != null)
                    {
                        using (FileStream fs = new FileStream(htmlDir + "\\" + site.BaseName + "_img.png", FileMode.Create))
                        {
                            site.Image.Save(fs, System.Drawing.Imaging.ImageFormat.Png);
                        }
                        siteTemplate = siteTemplate.Replace(HtmlObj.SM_SITE_IMAGE.ToString(), WebUtility.HtmlEncode(site.BaseName + "_img.png"));
                        if (_sites.IndexOf(site) == _sites.Count - 1)
                        {
                            siteTemplate = siteTemplate.Replace("<p id=\"pb\" style=\"page-break-after: always\"></p>", "");
                        }
                    }
                    bodyHtml += siteTemplate.Replace(HtmlObj.SM_SITE_BODY.ToString(), siteBody.Length > 0 ? siteBody : "");
                }
                if (exportedManually) { bodyHtml += "<p>* GPS coordinates were changed manually!</p>"; }
                htmlData = htmlData.Replace(HtmlObj.SM_BODY.ToString(), bodyHtml);
                File.WriteAllText(path, htmlData, Encoding.UTF8);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Failed to create " + AppRes.AppName + " report! Error : "
                    + ex.Message.ToString(), "Report Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                path = null;
            }
            return path;
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
    /// <summary>
    /// One report field: a TAG that identifies it across header, template and sites, a display Name
    /// and a string Value. It also carries flags for being shown (Enabled), editable by the user
    /// (Editable) and limited to numbers (Decimal). Only the Value setter checks its input.
    /// </summary>
    public class SMR_ATTR
    {
        /// <summary>
        /// Starts false, and the constructor doesn't set it, so callers set Decimal after
        /// construction, as importTemplate and loadDefaultTemplate do.
        /// </summary>
        private bool _decimal = false;
        private string _tag = "ATTR";
        private string _name = "Name";
        private string _value = "Value";
        private bool _enabled = true;
        private bool _editable = true;

        /// <summary>
        /// Stores value directly, without the numeric check that the Value setter applies.
        /// </summary>
        public SMR_ATTR(string tag, string displayName, string value, bool enabled)
        {
            _tag = tag;
            _name = displayName;
            _value = value;
            _enabled = enabled;
        }

        /// <summary>
        /// Copies all six settings, including Editable and Decimal, which the constructor cannot
        /// take; SMR uses it so each site owns its own field objects.
        /// </summary>
        public SMR_ATTR clone()
        {
            return new SMR_ATTR(this._tag, this._name, this._value, this._enabled) { Editable = this._editable, Decimal = this._decimal };
        }

        public override string ToString()
        {
            return "SM Report Attribute : Tag=" + _tag + " Name=" + _name + " Value=" + _value + " Enabled="+_enabled.ToString()+
                " Editable=" + _editable.ToString();
        }

        /// <summary>
        /// Has no setter, so the tag is fixed for the object's life; lookups, merging and ordering
        /// in SMR all match on it.
        /// </summary>
        public string TAG
        {
            get { return _tag; }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public string Value
        {
            get { return _value; }
            set {
                try
                {
                    if (_decimal)
                    {
                        Convert.ToDouble(value, System.Globalization.CultureInfo.InvariantCulture);
                    }
                    _value = value;
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// Parses Value in invariant culture and returns NaN when parsing throws; createMapsExport
        /// checks for NaN before writing a number.
        /// </summary>
        public double ValueAsDouble
        {
            get
            {
                try
                {
                    return Convert.ToDouble(_value, System.Globalization.CultureInfo.InvariantCulture);
                }
                catch
                {
                    return Double.NaN;
                }
            }
        }

        public bool Enabled
        {
            get { return _enabled; }
            set { _enabled = value; }
        }

        /// <summary>
        /// createReport uses it to drop read-only fields with no value; SMR sets it from
        /// READONLY_TAGS.
        /// </summary>
        public bool Editable
        {
            get { return _editable; }
            set { _editable = value; }
        }

        public bool Decimal
        {
            get { return _decimal; }
            set { _decimal = value; }
        }
    }
}
