/*
 * Holds one site's entry in a report: its name, time, image, device, the imported trace and a list
 * of tagged attribute fields. Fields are looked up by TAG. Each successful rename, enable change,
 * value change or removal raises PropertyChanged with the tag as the property name, so bound views
 * can refresh that field.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections.Generic;

namespace SpectrumAnalyzerControl
{
    public class SMR_SITE : INotifyPropertyChanged
    {
        #region varibales
        private List<SMR_ATTR> _fields = new List<SMR_ATTR>();
        private string _baseName = "00001.scc";
        private DateTime _sccTime = DateTime.MinValue;
        private string _notes;
        private string _device;
        private string _displayName = "Site 1";
        private Image _image;
        private SMR _report;
        private bool _manualCoordinates;
        private SCC_IMPORT _sccImport;
        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The fields list is kept by reference, so changes made through this site show in the
        /// caller's list and the other way round. The name is written into the Title field only if
        /// the list holds a field with that tag.
        /// </summary>
        public SMR_SITE(SMR report, string name, DateTime sccTime, Image sccImg, string device, List<SMR_ATTR> fields, SCC_IMPORT importObj)
        {
            _baseName = _displayName = name;
            _sccTime = sccTime;
            _image = sccImg;
            _device = device;
            _fields = fields;
            _report = report;
            _sccImport = importObj;
            setFieldValue(ReportObjectField.Title.ToString(), name);
        }

        public override string ToString()
        {
            return "Site report : " + _baseName;
        }

        //Notify property change
        private void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        /// <summary>
        /// A linear scan by TAG: with duplicate tags the first match wins, and null means no field
        /// has the tag.
        /// </summary>
        public SMR_ATTR getField(string tag)
        {
            foreach (SMR_ATTR attr in _fields)
            {
                if (attr.TAG == tag)  return attr;
            }
            return null;
        }

        public bool setFieldName(string tag, string newName)
        {
            SMR_ATTR sma = getField(tag);
            if (sma != null)
            {
                sma.Name = newName;
                NotifyPropertyChanged(tag);
                return true;
            }
            return false;
        }

        public void enableField(string tag, bool enable)
        {
            SMR_ATTR sma = getField(tag);
            if (sma != null)
            {
                sma.Enabled = enable;
                NotifyPropertyChanged(tag);
            }
        }

        public bool setFieldValue(string tag, string newValue)
        {
            SMR_ATTR sma = getField(tag);
            if (sma != null)
            {
                sma.Value = newValue;
                // If reading Value back does not give newValue, no event is raised and false is
                // returned.
                if(sma.Value != newValue)
                    return false;
                NotifyPropertyChanged(tag);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Removes only the first field with the tag and then raises PropertyChanged for it; an
        /// unknown tag does nothing.
        /// </summary>
        public void removeField(string tag)
        {
            SMR_ATTR sma = getField(tag);
            if (sma != null)
            {
                _fields.Remove(sma);
                NotifyPropertyChanged(tag);
            }
        }

        #region property setters/getters
        public List<SMR_ATTR> Fields { get { return _fields; } }
        public Image Image { get { return _image; } set { _image = value; NotifyPropertyChanged("Image"); } }
        public SMR Report { get { return _report;} }
        public string BaseName { get { return _baseName; } }
        /// <summary>
        /// Unlike Image, setting this raises no PropertyChanged.
        /// </summary>
        public bool ManualGPS { get { return _manualCoordinates; } set { _manualCoordinates = value; } }
        public SCC_IMPORT SCCImport { get { return _sccImport; } }
        #endregion
    }
}
