using System;
using System.Drawing;

namespace SpectrumAnalyzerControl
{
    /// <summary>
    /// A marker on the spectrum. LocationOnSpectrum holds the marked point (X in kHz, Y in dBm) and
    /// FrequencyIndex the index of that point in the sweep, or -1 while the display has not yet
    /// snapped the marker to a point. A delta marker reads its frequency relative to its Parent.
    /// </summary>
    public class SA_Marker
    {
        private int _index;
        private SA_Marker _parent;
        private Marker _type = Marker.None;
        private bool _delta;
        private Point _location = Point.Empty;
        private int _frequencyIndex = -1;

        public SA_Marker(int index, string name, SA_Marker parent)
        {
            _index = index;
            _parent = parent;
        }

        public int Index
        {
            get { return _index; }
        }

        public SA_Marker Parent
        {
            get { return _parent; }
        }

        public Marker Type
        {
            get { return _type; }
        }

        public bool Delta
        {
            get { return _delta; }
            set { _delta = value; }
        }

        public Point LocationOnSpectrum
        {
            get { return _location; }
            set { _location = value; }
        }

        public int FrequencyIndex
        {
            get { return _frequencyIndex; }
            set { _frequencyIndex = value; }
        }

        /// <summary>
        /// The marker's frequency as it is typed in: for a delta marker whose parent is on, the
        /// offset from the parent's frequency, otherwise the absolute frequency.
        /// </summary>
        public int getAdjustedFrequency()
        {
            if (_delta && _parent != null && _parent.Type != Marker.None)
            {
                return _location.X - _parent.LocationOnSpectrum.X;
            }
            return _location.X;
        }

        /// <summary>
        /// Sets the type only; the display snaps the marker to a point on its next pass. None also
        /// clears the location, so a switched-off marker is no delta reference.
        /// </summary>
        public void set(Marker type)
        {
            _type = type;
            _frequencyIndex = -1;
            if (type == Marker.None)
            {
                _location = Point.Empty;
            }
        }

        public void set(Marker type, Point location)
        {
            _location = location;
            set(type);
        }

        /// <summary>
        /// Places the marker on the points: MAX at the highest level, MIN at the lowest, FREQ at the
        /// point nearest freq when it lies less than freqStep away (or exactly on it). When no point
        /// fits, the marker stays at freq and is snapped by the display later.
        /// </summary>
        public void set(Marker type, int freq, Point[] points, int freqStep)
        {
            set(type, new Point(freq, 0));
            if (points == null || type == Marker.None) return;

            int found = -1;
            for (int i = 0; i < points.Length; i++)
            {
                switch (type)
                {
                    case Marker.MAX:
                        if (found == -1 || points[i].Y > points[found].Y) found = i;
                        break;
                    case Marker.MIN:
                        if (found == -1 || points[i].Y < points[found].Y) found = i;
                        break;
                    case Marker.FREQ:
                        int distance = Math.Abs(points[i].X - freq);
                        if ((distance < freqStep || distance == 0) && (found == -1 || distance < Math.Abs(points[found].X - freq))) found = i;
                        break;
                }
            }

            if (found > -1)
            {
                _frequencyIndex = found;
                _location = points[found];
            }
        }
    }
}
