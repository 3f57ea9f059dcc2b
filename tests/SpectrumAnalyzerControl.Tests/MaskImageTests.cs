using System.Collections.Generic;
using System.Drawing;
using SpectrumAnalyzerControl;
using Xunit;

namespace SpectrumAnalyzerControl.Tests
{
    public class MaskImageTests
    {
        // The mask editor shows a mask through MaskImage.Draw: the line runs from the first point at
        // the plot's left edge to the last at its right edge, with Y widened to multiples of ten.
        [Fact]
        public void DrawPlacesTheMaskLineOnThePlot()
        {
            using (Bitmap bmp = new Bitmap(240, 240))
            using (Graphics g = Graphics.FromImage(bmp))
            {
                var points = new Dictionary<double, double> { { 0, -50 }, { 1000, -50 } };
                MaskImage.Draw(g, new Rectangle(0, 0, 240, 240), false, points);
                // plot area 160x160 at (40,40); Y range -60..-40, so -50 sits at y = 120
                Color mid = bmp.GetPixel(120, 120);
                Assert.True(mid.R > 100 && mid.G < 60, "mask line missing: " + mid);
                Color above = bmp.GetPixel(120, 100);
                Assert.False(above.R > 100 && above.G < 60, "mask line drawn in the wrong place");
            }
        }
    }
}
