using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using SpectrumAnalyzerControl;
using Xunit;

public class MainWindowTests
{
    private static T field<T>(SAMainWnd w, string name)
    {
        return (T)typeof(SAMainWnd).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(w);
    }

    private static void click(Control c)
    {
        typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { EventArgs.Empty });
        Application.DoEvents();
    }

    private static void mouseClick(Control c)
    {
        MouseEventArgs e = new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0);
        typeof(Control).GetMethod("OnMouseClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { e });
        Application.DoEvents();
    }

    /// <summary>
    /// The window as a file argument opens it: no device is opened.
    /// </summary>
    private static SAMainWnd openWindow()
    {
        SAMainWnd w = new SAMainWnd("\"" + Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".scc") + "\"");
        w.Show();
        Application.DoEvents();
        return w;
    }

    [Fact]
    public void EachMainButtonOpensItsMenuBesideTheMainColumn()
    {
        SAMainWnd w = openWindow();
        try
        {
            Panel main = field<Panel>(w, "pMainMenu");
            Panel[] level2 = field<Panel[]>(w, "_level2Menu");
            for (int i = 0; i < main.Controls.Count; i++)
            {
                click(main.Controls[i]);
                for (int j = 0; j < level2.Length; j++)
                {
                    Assert.Equal(i == j, level2[j].Visible);
                }
                // The column shows in the control panel, its right edge at the main column (the
                // panel was narrowed while the menus were hidden).
                Assert.True(level2[i].Left >= 0, "menu " + i + " at " + level2[i].Left);
                Assert.InRange(level2[i].Right, main.Left - 1, main.Left + 1);

                click(main.Controls[i]);
                Assert.False(level2[i].Visible);
            }
        }
        finally
        {
            w.Dispose();
        }
    }

    [Fact]
    public void NumpadTypesTheCenterFrequencyAndEnterOrTheUnitAppliesIt()
    {
        SAMainWnd w = openWindow();
        try
        {
            Panel main = field<Panel>(w, "pMainMenu");
            Panel numpad = field<Panel>(w, "pNumPad");
            click(main.Controls[SAMainWnd.FREQ_ID]);
            click(field<Panel[]>(w, "_level2Menu")[SAMainWnd.FREQ_ID].Controls[0]);
            Assert.True(numpad.Visible);
            Assert.True(numpad.Left >= 0 && numpad.Right <= main.Left + 1);

            foreach (string key in new string[] { "btn_1", "btn_2", "btn_0", "btn_0" })
            {
                mouseClick(field<Control>(w, key));
            }
            click(field<Control>(w, "_bEnter"));
            Assert.Equal(1200000f, w.SA.CenterFrequency);

            // the unit button applies the typed value as well
            foreach (string key in new string[] { "btn_1", "btn_3", "btn_0", "btn_0" })
            {
                mouseClick(field<Control>(w, key));
            }
            click(field<Control>(w, "btn_mhz"));
            Assert.Equal(1300000f, w.SA.CenterFrequency);
        }
        finally
        {
            w.Dispose();
        }
    }

    [Fact]
    public void MenuIdsAreThePositionsOfTheirButtons()
    {
        SAMainWnd w = openWindow();
        try
        {
            Panel[] l2 = field<Panel[]>(w, "_level2Menu");
            Panel[][] l3 = field<Panel[][]>(w, "_level3Menu");
            Func<Panel, int, string> text = (p, i) => p.Controls[i].Text;

            Assert.Equal("START\nSTOP", text(l2[SAMainWnd.FREQ_ID], SAMainWnd.STARTSTOP_ID));
            Assert.Equal("VBW", text(l2[SAMainWnd.FREQ_ID], SAMainWnd.VBW_ID));
            Assert.Equal("FULL\nSPAN", text(l3[SAMainWnd.FREQ_ID][SAMainWnd.SPAN_ID], SAMainWnd.MAX_SPAN_ID));
            Assert.Equal("STOP", text(l3[SAMainWnd.FREQ_ID][SAMainWnd.STARTSTOP_ID], SAMainWnd.STOP_FREQ));
            Assert.Equal("300", text(l3[SAMainWnd.FREQ_ID][SAMainWnd.RBW_ID], SAMainWnd.RBW300));
            Assert.Equal("AUTO", text(l3[SAMainWnd.FREQ_ID][SAMainWnd.RBW_ID], SAMainWnd.RBWAUTO));
            Assert.Equal("30", text(l3[SAMainWnd.FREQ_ID][SAMainWnd.VBW_ID], SAMainWnd.VBW30));

            Assert.Equal("DETECT\nMODE", text(l2[SAMainWnd.TRACE_ID], SAMainWnd.DETECT_ID));
            Assert.Equal("SIGNAL\nID", text(l2[SAMainWnd.TRACE_ID], SAMainWnd.SIGNAL_ID_ID));
            Assert.Equal("REPORT", text(l3[SAMainWnd.TRACE_ID][4], SAMainWnd.MONITOR_STATS_ID));
            // The mode buttons set the mode of their position.
            Assert.StartsWith("MIN\nHOLD", text(l3[SAMainWnd.TRACE_ID][SAMainWnd.HOLD_ID], (int)ValueHoldMode.MinHold));
            Assert.Equal("SINGLE", text(l3[SAMainWnd.TRACE_ID][SAMainWnd.SWEEP_ID], (int)SweepMode.Single));
            Assert.Equal("AVG", text(l3[SAMainWnd.TRACE_ID][SAMainWnd.DETECT_ID], (int)Detector.AVG));

            Assert.Equal("MASK", text(l2[SAMainWnd.TOOLS_ID], SAMainWnd.REF_LINE_MENU_ID));
            Assert.Equal("IMPORT", text(l2[SAMainWnd.TOOLS_ID], SAMainWnd.IMPORT_MENU_ID));
            Assert.Equal("SELECT\nMASK", text(l3[SAMainWnd.TOOLS_ID][SAMainWnd.REF_LINE_MENU_ID], SAMainWnd.REF_SELECT_ID));
            Assert.Equal("SHOW\nSTATUS", text(l3[SAMainWnd.TOOLS_ID][SAMainWnd.REF_LINE_MENU_ID], SAMainWnd.REF_LINE_SHOW_STATUS_ID));
            Assert.Equal("SHOW\nREPORT", text(l3[SAMainWnd.TOOLS_ID][SAMainWnd.EXPORT_ID], SAMainWnd.SHOW_REPORT_ID));
            Assert.Equal("ADD\nGPS", text(l3[SAMainWnd.TOOLS_ID][SAMainWnd.IMPORT_MENU_ID], SAMainWnd.IMPORT_GPX_ID));

            Assert.Equal("PRESET", text(l2[SAMainWnd.SYSTEM_ID], SAMainWnd.PRESET_ID));
            Assert.Equal("REF", text(l2[SAMainWnd.SYSTEM_ID], SAMainWnd.REF_ID));
            Assert.Equal("MIN\nLEVEL", text(l3[SAMainWnd.SYSTEM_ID][SAMainWnd.LEVEL_SETTINGS_ID], SAMainWnd.LEVEL_MIN_ID));
            Assert.Equal("ATT", text(l3[SAMainWnd.SYSTEM_ID][SAMainWnd.LEVEL_SETTINGS_ID], SAMainWnd.ATTENUATION_ID));
            Assert.Equal("-6", text(l3[SAMainWnd.SYSTEM_ID][SAMainWnd.REF_ID], SAMainWnd.REF_MINUS_6));
        }
        finally
        {
            w.Dispose();
        }
    }

    [Fact]
    public void LoadedFontFamiliesDrawUnderTheirNames()
    {
        if (SAMainWnd.FontBold == null) SAMainWnd.loadFonts();
        // Under Mono each FontFamily made from the collection broke the ones made before it.
        Assert.Equal("Open Sans", new Font(SAMainWnd.FontBold, 10).FontFamily.Name);
        Assert.Equal("Helvetica Neue", new Font(SAMainWnd.FontCondensed, 10).FontFamily.Name);
        Assert.Equal("Open Sans Semibold", new Font(SAMainWnd.FontSemiBold, 10).FontFamily.Name);
    }
}
