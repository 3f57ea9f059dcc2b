using System.Drawing;
using System.Drawing.Drawing2D;

namespace SpectrumAnalyzerControl
{
    /// <summary>
    /// The display's copy of the sweep: the points (X in kHz, Y in dBm), their screen path, the
    /// mask path, and the extremes the MAX and MIN markers follow. The display thread writes it
    /// under WriteLock and rebuilds SpectrumPath under a lock on SpectrumPath itself, so
    /// SpectrumPath is one object for the buffer's whole life.
    /// </summary>
    public class SpectrumBuffer
    {
        public readonly object WriteLock = new object();
        private readonly GraphicsPath _spectrumPath = new GraphicsPath();

        public Point[] Points;
        public bool IsReady;
        /// <summary>
        /// When set, reset keeps Max, Min and MaxPeak.
        /// </summary>
        public bool KeepMarkers;
        public Point Max, Min, MaxPeak, MaxInSweep, MinInSweep, MaxPeakInSweep;
        public int MaxMarkerLevel;
        /// <summary>
        /// Index of the next sweep point to copy in.
        /// </summary>
        public int Position;
        public PointF[] PathPoints = new PointF[0];
        public byte[] PathTypes = new byte[0];
        public GraphicsPath RefLine = new GraphicsPath();

        private Rectangle _spectrumArea;

        public GraphicsPath SpectrumPath
        {
            get { return _spectrumPath; }
        }

        public Rectangle SpectrumArea
        {
            get { return _spectrumArea; }
        }

        /// <summary>
        /// Takes a new point array and spectrum area and starts again from the first point. With
        /// clearPaths the trace and mask paths are emptied for the caller to rebuild. The extremes
        /// start over unless KeepMarkers is set.
        /// </summary>
        public void reset(Point[] points, Rectangle spectrumArea, bool clearPaths)
        {
            Points = points;
            _spectrumArea = spectrumArea;
            Position = 0;
            if (!KeepMarkers)
            {
                Max = new Point(0, -1000);
                MaxPeak = new Point(0, -1000);
                Min = new Point(0, 1000);
            }
            if (clearPaths)
            {
                lock (_spectrumPath) _spectrumPath.Reset();
                RefLine.Reset();
                PathPoints = new PointF[0];
                PathTypes = new byte[0];
            }
        }

        /// <summary>
        /// Rebuilds SpectrumPath from PathPoints and PathTypes.
        /// </summary>
        public void updatePath()
        {
            _spectrumPath.Reset();
            if (PathPoints.Length == 0) return;
            using (GraphicsPath path = new GraphicsPath(PathPoints, PathTypes))
            {
                _spectrumPath.AddPath(path, false);
            }
        }
    }
}
