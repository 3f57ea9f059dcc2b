using System.Drawing;
using System.Linq;
using System.Reflection;
using SpectrumAnalyzerControl;
using Xunit;

namespace SpectrumAnalyzerControl.Tests
{
    public class GarverenSpectrumAnalyzerTests
    {
        // No port and no server: nothing is opened, the class keeps its offline defaults.
        static GarverenSpectrumAnalyzer Offline()
        {
            return new GarverenSpectrumAnalyzer(null, null, null, null, COMServerType.Olimex, 23);
        }

        static void AssertCoherent(GarverenSpectrumAnalyzer sa)
        {
            Assert.Equal(sa.EndFrequency - sa.StartFrequency, sa.Span);
            Assert.Equal((sa.StartFrequency + sa.EndFrequency) / 2f, sa.CenterFrequency);
            Assert.True(sa.StartFrequency >= sa.MinimalFrequency && sa.EndFrequency <= sa.MaximumFrequency, "range left the device");
            Assert.True(sa.Span >= sa.MinimumSpan, "narrower than MinimumSpan");
            Assert.Equal((int)(sa.Span / sa.FrequencyStep) + 1, sa.PointsCount);
            Assert.Equal(sa.PointsCount, sa.spectrumPoints.Length);
            Assert.Equal((int)sa.StartFrequency, sa.spectrumPoints[0].X);
            Assert.True(sa.spectrumPoints.Last().X <= sa.EndFrequency);
        }

        static Point[] Sweep(params int[] levels)
        {
            return levels.Select((y, i) => new Point(300000 + i * 540, y)).ToArray();
        }

        [Fact]
        public void EachRangeSetterKeepsTheOthersCoherentInsideTheDevice()
        {
            var sa = Offline();
            sa.CenterFrequency = 1000000;   // full span narrows to fit: 300000..1700000
            Assert.Equal(1000000f, sa.CenterFrequency);
            Assert.Equal(300000f, sa.StartFrequency);
            AssertCoherent(sa);

            sa.Span = 100;                  // below MinimumSpan, about the same center
            Assert.Equal(sa.MinimumSpan, sa.Span);
            Assert.Equal(1000000f, sa.CenterFrequency);
            AssertCoherent(sa);

            sa.StartFrequency = 2999000;    // pushes the end, which stops at the device maximum
            Assert.Equal(3000000f, sa.EndFrequency);
            Assert.Equal(3000000f - sa.MinimumSpan, sa.StartFrequency);
            AssertCoherent(sa);

            sa.EndFrequency = 100;          // pulls the start, which stops at the device minimum
            Assert.Equal(300000f, sa.StartFrequency);
            Assert.Equal(300000f + sa.MinimumSpan, sa.EndFrequency);
            AssertCoherent(sa);

            sa.CenterFrequency = 2990000;
            sa.Span = 100000;               // too wide for that center: moved back inside
            Assert.Equal(100000f, sa.Span);
            Assert.Equal(3000000f, sa.EndFrequency);
            AssertCoherent(sa);

            sa.Span = 1e9f;
            Assert.Equal(sa.MaximumFrequency - sa.MinimalFrequency, sa.Span);
            AssertCoherent(sa);
        }

        // The step per family: V1 500 kHz (two points a MHz, as the V1 .scc layout stores them),
        // Eband 2500 kHz; V2 spans keep a step that fits the 12 bits its .scc layout gives it.
        [Theory]
        [InlineData("V1", 6000000, 12000000, 500, SC_Device.SC_6_12)]
        [InlineData("Eband", 71000000, 86000000, 2500, SC_Device.SC_70_87)]
        [InlineData("V2", 24000000, 43000000, 3800, SC_Device.SC_24_43_V2)]
        public void StepAndModelFollowTheDeviceFamily(string family, int min, int max, int step, SC_Device device)
        {
            var sa = Offline();
            sa.parameters[SAParam.Family] = family;
            sa.parameters[SAParam.MinFrequency] = min;
            sa.parameters[SAParam.MaxFrequency] = max;
            sa.setStartToEndAndAdjust(min, max);
            Assert.Equal(step, sa.FrequencyStep);
            Assert.Equal(device, sa.CurrentDevice);
            AssertCoherent(sa);
            if (family != "V2")
                Assert.Equal(step, GarverenSpectrumAnalyzer.GetFreqStep(min));
        }

        // Monitoring configurations are written with getFreqString(.., true) and read back by
        // SpectrumMonitor.getFreq; the display parses the text without unit times Unit.
        [Theory]
        [InlineData(FrequencyUnit.MHz, 433920)]
        [InlineData(FrequencyUnit.GHz, 24000540)]
        public void FrequencyTextReadsBackToTheSameKHz(FrequencyUnit unit, int kHz)
        {
            var sa = Offline();
            sa.Unit = unit;
            var monitor = new SpectrumMonitor(sa);
            MethodInfo getFreq = typeof(SpectrumMonitor).GetMethod("getFreq", BindingFlags.NonPublic | BindingFlags.Instance);

            monitor.setConfig("start", sa.getFreqString(kHz, true));
            monitor.setConfig("pibbw", sa.getFreqStringMhz(kHz, true));
            Assert.Equal(kHz, getFreq.Invoke(monitor, new object[] { "start" }));
            Assert.Equal(kHz, getFreq.Invoke(monitor, new object[] { "pibbw" }));
            Assert.Equal(kHz, (int)System.Math.Round(double.Parse(sa.getFreqString(kHz, false), System.Globalization.CultureInfo.InvariantCulture) * (int)unit));
        }

        [Fact]
        public void HoldTracesKeepEachPointsExtremesSinceHoldModeWasSet()
        {
            var sa = Offline();
            sa.processSweep(Sweep(-50, -50));          // HoldMode None: not held
            Assert.Equal(0, sa.HoldSampleCount);

            sa.HoldMode = ValueHoldMode.MinMaxHold;
            sa.processSweep(Sweep(-80, -60));
            sa.processSweep(Sweep(-70, -90));
            sa.processSweep(Sweep(-75, -75));
            Assert.Equal(new[] { -70, -60 }, sa.maxHoldSpectrumPoints.Select(p => p.Y));
            Assert.Equal(new[] { -80, -90 }, sa.minHoldSpectrumPoints.Select(p => p.Y));
            Assert.Equal(new[] { 300000, 300540 }, sa.maxHoldSpectrumPoints.Select(p => p.X));
            Assert.Equal(3, sa.HoldSampleCount);

            sa.HoldMode = ValueHoldMode.MaxHold;        // a new hold starts from the next sweep
            sa.processSweep(Sweep(-100, -100));
            Assert.Equal(new[] { -100, -100 }, sa.maxHoldSpectrumPoints.Select(p => p.Y));
            Assert.Equal(1, sa.HoldSampleCount);
        }

        // The display shows "Average " + avgStack.Count and the trace (sum of avgStack +
        // spectrumPoints) / (count + 1): the SampleCount sweeps before the current one, with it.
        [Fact]
        public void AverageFoldsTheSampleCountSweepsBeforeTheCurrentOne()
        {
            var sa = Offline();
            int points = 0;
            sa.PropertyChanged += (s, e) => { if (e.PropertyName == "Points") points++; };
            sa.SampleCount = 4;
            for (int k = 1; k <= 6; k++)
                sa.processSweep(Sweep(-10 * k, -20 * k));
            Assert.Equal(6, points);

            int[] shown = Enumerable.Range(0, 2).Select(i =>
                (sa.avgStack.Sum(p => p[i].Y) + sa.spectrumPoints[i].Y) / (sa.avgStack.Count + 1)).ToArray();
            Assert.Equal(sa.SampleCount, sa.avgStack.Count);
            Assert.Equal(new[] { -40, -80 }, shown);    // sweeps 2..6

            sa.processSweep(Sweep(-10, -10, -10));      // another grid: nothing of the old one is mixed in
            Assert.Empty(sa.avgStack);

            sa.SampleCount = 1;
            sa.processSweep(Sweep(-10, -10, -10));
            Assert.Empty(sa.avgStack);
        }

        [Fact]
        public void RangeChangeRestartsTheTracesOnTheNewPoints()
        {
            var sa = Offline();
            sa.SampleCount = 2;
            sa.processSweep(Sweep(-50, -50));
            sa.processSweep(Sweep(-40, -40));
            Assert.Single(sa.avgStack);
            sa.Span = 1000000;
            Assert.Empty(sa.avgStack);

            sa.HoldMode = ValueHoldMode.MaxHold;
            sa.processSweep(Sweep(-30, -30));
            Assert.Equal(1, sa.HoldSampleCount);
            sa.CenterFrequency = 2000000;
            Assert.Equal(0, sa.HoldSampleCount);
            Assert.Equal(sa.PointsCount, sa.maxHoldSpectrumPoints.Length);
            AssertCoherent(sa);
        }

        // The three setMask forms: take a mask compiled for the range, show/hide it, move it.
        [Fact]
        public void SetMaskCompilesShowsAndMovesTheMask()
        {
            var sa = Offline();
            string raised = null;
            sa.PropertyChanged += (s, e) => raised = e.PropertyName;
            var points = new[] { new Point(1000000, -60), new Point(1010000, -40), new Point(1020000, -60) };
            sa.setMask(new SCRefLine("m", false, points, -40, "", 500, SC_Device.SC_0_3_3));
            Assert.Equal("Mask", raised);
            Assert.Equal(points, sa.RefLine.DisplayPoints);

            sa.setMask(true);
            Assert.True(sa.RefLine.Visible);
            sa.setMask(1110000, 0);
            Assert.Equal(points.Select(p => new Point(p.X + 100000, p.Y)), sa.RefLine.DisplayPoints);
            sa.setMask(false);
            Assert.False(sa.RefLine.Visible);
        }
    }
}
