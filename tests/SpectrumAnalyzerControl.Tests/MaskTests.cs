using System.Drawing;
using System.IO;
using System.Linq;
using SpectrumAnalyzerControl;
using Xunit;

namespace SpectrumAnalyzerControl.Tests
{
    public class MaskTests
    {
        // A symmetric relative mask: 0 dB over +-1 MHz, falling to -40 dB at +-3 MHz.
        internal static SCRefLine Relative(string fullPath = "")
        {
            return new SCRefLine("m", true, new[] { new Point(-3000, -40), new Point(-1000, 0), new Point(1000, 0), new Point(3000, -40) },
                0, fullPath, 20, SC_Device.SC_0_3_3);
        }

        // Offline Sub3 analyzer on 950..1050 MHz (20 kHz steps) with the mask on at 1 GHz, -50 dBm.
        internal static GarverenSpectrumAnalyzer WithMask()
        {
            var sa = new GarverenSpectrumAnalyzer(null, null, null, null, COMServerType.Olimex, 23);
            sa.setStartToEndAndAdjust(950000, 1050000);
            sa.setMask(Relative());
            sa.setMask(true);
            sa.setMask(1000000, -50);
            return sa;
        }

        // The sweep's points at a floor of -100 dBm, with one carrier.
        internal static Point[] Sweep(GarverenSpectrumAnalyzer sa, int carrierKHz, int carrierDbm)
        {
            return sa.spectrumPoints.Select(p => new Point(p.X, p.X == carrierKHz ? carrierDbm : -100)).ToArray();
        }

        static bool Passes(GarverenSpectrumAnalyzer sa, int carrierKHz, int carrierDbm)
        {
            return sa.RefLine.isPassing(Sweep(sa, carrierKHz, carrierDbm), (int)sa.FrequencyStep);
        }

        // SHOW STATUS: a carrier fails the mask only above it; between two mask points the limit
        // is the straight line joining them (-70 dBm at 998 MHz).
        [Fact]
        public void SweepFailsOnlyWhereACarrierCrossesTheCompiledMask()
        {
            var sa = WithMask();
            Assert.True(Passes(sa, 1000000, -55));
            Assert.False(Passes(sa, 1000000, -45));
            Assert.True(Passes(sa, 998000, -75));
            Assert.False(Passes(sa, 998000, -65));
            Assert.False(Passes(sa, 1002000, -65));
            Assert.True(Passes(sa, 1010000, -30));   // outside the mask
        }

        // An absolute mask is compiled to one point a sweep step, the straight line between its
        // points (-49 dBm at 1004 MHz); MASK CENTER moves it off the carrier.
        [Fact]
        public void AbsoluteMaskFailsWhereACarrierCrossesItAndMovesWithItsCenter()
        {
            var sa = new GarverenSpectrumAnalyzer(null, null, null, null, COMServerType.Olimex, 23);
            sa.setStartToEndAndAdjust(960000, 1160000);
            sa.setMask(new SCRefLine("abs", false, new[] { new Point(1000000, -50), new Point(1020000, -45), new Point(1040000, -50) },
                -45, "", 40, SC_Device.SC_0_3_3));
            Assert.False(Passes(sa, 1020000, -40));
            Assert.True(Passes(sa, 1020000, -46));
            Assert.False(Passes(sa, 1004000, -48));
            Assert.True(Passes(sa, 1004000, -50));

            sa.setMask(1100000, 0);
            Assert.True(Passes(sa, 1020000, -40));
            Assert.False(Passes(sa, 1100000, -40));
        }

        // MASK CENTER off the whole-MHz grid: an asymmetric mask keeps its last level up to the
        // MHz end it is compiled to, so a quiet sweep still passes. One whose inner pair alone
        // is mirrored is not mirrored either: -60 dBm at +2 MHz.
        [Fact]
        public void AsymmetricMaskOffTheMegahertzGridPassesAQuietSweep()
        {
            var sa = WithMask();
            sa.setMask(new SCRefLine("a", true, new[] { new Point(-1000, 0), new Point(1000, 0), new Point(2000, -20) }, 0, "", 20, SC_Device.SC_0_3_3));
            sa.setMask(1000360, -50);
            Assert.True(Passes(sa, 1000000, -55));
            Assert.False(Passes(sa, 1000000, -45));

            sa.setMask(new SCRefLine("b", true, new[] { new Point(-3000, -40), new Point(-1000, 0), new Point(1000, 0), new Point(3000, -20) }, 0, "", 20, SC_Device.SC_0_3_3));
            sa.setMask(1000000, -50);
            Assert.True(Passes(sa, 1002000, -65));
            Assert.False(Passes(sa, 1002000, -55));
        }

        // MASK CENTER near the sweep start: the mask begins before the sweep, and its points
        // above the center are still checked and reported.
        [Fact]
        public void MaskStartingBeforeTheSweepChecksItsTail()
        {
            var sa = WithMask();
            sa.setMask(951000, -50);
            Assert.True(Passes(sa, 953000, -75));
            Assert.False(Passes(sa, 953000, -65));
            Assert.Equal(953000f, sa.RefLine.getMaskViolations(Sweep(sa, 953000, -65), sa.FrequencyStep).Rows[0]["Freq"]);
        }

        // Save then load through the dialog-free paths: same points, same kind, and the loaded
        // mask knows its file (SpectrumMonitor.FromSM writes it as maskfile).
        [Fact]
        public void SavedMaskLoadsBackWithItsPath()
        {
            string path = Path.Combine(Path.GetTempPath(), "mask_rt_" + System.Guid.NewGuid().ToString("N") + ".txt");
            try
            {
                Relative().saveReferenceLine(path);
                Assert.StartsWith("MaskRelative=True\r\nMaskPoints\r\n-3000\t-40\r\n", File.ReadAllText(path));

                var sa = new GarverenSpectrumAnalyzer(null, null, null, null, COMServerType.Olimex, 23);
                SCRefLine loaded = SCRefLine.LoadRefLine(sa, path);
                Assert.True(loaded.IsRelative);
                Assert.Equal(Relative().BasePoints, loaded.BasePoints);
                Assert.Equal(path, loaded.FullPath);
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
