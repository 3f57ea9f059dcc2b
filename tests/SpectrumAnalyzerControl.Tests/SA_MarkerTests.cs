using System.Drawing;
using SpectrumAnalyzerControl;
using Xunit;

namespace SpectrumAnalyzerControl.Tests
{
    public class SA_MarkerTests
    {
        // a sweep 1000..1400 kHz in 100 kHz steps; peak at 1200, minimum at 1400
        static readonly Point[] Sweep =
        {
            new Point(1000, -80), new Point(1100, -70), new Point(1200, -30), new Point(1300, -75), new Point(1400, -90)
        };

        [Fact]
        public void SetPlacesMaxMinAndFreqOnThePoints()
        {
            var m = new SA_Marker(1, "Marker0", null);

            m.set(Marker.MAX, 0, Sweep, 100);
            Assert.Equal(new Point(1200, -30), m.LocationOnSpectrum);
            Assert.Equal(2, m.FrequencyIndex);

            m.set(Marker.MIN, 0, Sweep, 100);
            Assert.Equal(new Point(1400, -90), m.LocationOnSpectrum);
            Assert.Equal(4, m.FrequencyIndex);

            // 1280 is nearer 1300 than 1200
            m.set(Marker.FREQ, 1280, Sweep, 100);
            Assert.Equal(Marker.FREQ, m.Type);
            Assert.Equal(new Point(1300, -75), m.LocationOnSpectrum);
            Assert.Equal(3, m.FrequencyIndex);
        }

        // With no point within a step (no sweep yet) the marker stays at its frequency, unsnapped,
        // and the display snaps it when the buffer is rebuilt.
        [Fact]
        public void FreqWithoutAMatchingPointStaysUnsnapped()
        {
            var m = new SA_Marker(1, "Marker0", null);
            m.set(Marker.FREQ, 1250, new Point[5], 100);
            Assert.Equal(new Point(1250, 0), m.LocationOnSpectrum);
            Assert.Equal(-1, m.FrequencyIndex);
        }

        // A delta marker's frequency is read (and typed) as the offset from its parent, as long as
        // the parent is on; switching the parent off makes it absolute again.
        [Fact]
        public void DeltaMarkerReadsOffsetFromAnActiveParent()
        {
            var parent = new SA_Marker(1, "Marker0", null);
            var m = new SA_Marker(2, "Marker1", parent);
            parent.set(Marker.FREQ, 1100, Sweep, 100);
            m.set(Marker.FREQ, 1300, Sweep, 100);

            Assert.Equal(1300, m.getAdjustedFrequency());
            m.Delta = true;
            Assert.Equal(200, m.getAdjustedFrequency());

            parent.set(Marker.None);
            Assert.Equal(Point.Empty, parent.LocationOnSpectrum);
            Assert.Equal(1300, m.getAdjustedFrequency());
        }
    }
}
