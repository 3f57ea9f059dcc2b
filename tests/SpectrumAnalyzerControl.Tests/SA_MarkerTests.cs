using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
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
    
        // The marker menu on an imported trace: MAX and MIN follow its extremes, FREQ takes the
        // typed frequency, and a delta marker reads its offset from marker A.
        [Fact]
        public void MarkerMenuPlacesMaxMinFreqAndDeltaOnTheTrace()
        {
            string scc = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".scc");
            ImportTests.writeScc(scc, SpectrumFamily.Sub3, ImportTests.trace(433000, 100, 51, 0)
                .Select(p => new Point(p.X, p.X == 435000 ? -30 : p.X == 437000 ? -100 : -80)).ToArray());
            SAMainWnd w = MainWindowTests.openWindow(scc);
            try
            {
                List<SA_Marker> m = MainWindowTests.display(w).Markers;
                MainWindowTests.menu(w, SAMainWnd.MARKER_ID, 0, 1);              // A: MIN
                Assert.True(MainWindowTests.waitFor(() => m[0].LocationOnSpectrum == new Point(437000, -100)), "MIN at " + m[0].LocationOnSpectrum);
                MainWindowTests.click(MainWindowTests.level3(w)[SAMainWnd.MARKER_ID][0].Controls[0]);   // A: MAX
                Assert.True(MainWindowTests.waitFor(() => m[0].LocationOnSpectrum == new Point(435000, -30)), "MAX at " + m[0].LocationOnSpectrum);

                MainWindowTests.menu(w, SAMainWnd.MARKER_ID, 1, 2);              // B: FREQ
                MainWindowTests.type(w, "434.5");
                Assert.True(MainWindowTests.waitFor(() => m[1].LocationOnSpectrum == new Point(434500, -80)), "FREQ at " + m[1].LocationOnSpectrum);
                MainWindowTests.click(MainWindowTests.level3(w)[SAMainWnd.MARKER_ID][1].Controls[3]);   // B: delta
                Assert.True(m[1].Delta);
                Assert.Equal(-500, m[1].getAdjustedFrequency());
            }
            finally
            {
                w.Dispose();
                File.Delete(scc);
            }
        }
    }
}
