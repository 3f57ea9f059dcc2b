/*
 * Tests SA_Button selection toggling and the SMR report. They check that the report's HTML fills
 * every template placeholder, that an empty or missing template falls back to the default, and
 * that the SM_Report_Form editor can remove sites and add a header field. The button tests raise
 * Click directly through a subclass, so handlers run synchronously. The editor test reaches
 * private controls by name through the MainWindowTests helpers and drives them with simulated
 * mouse clicks.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using SpectrumAnalyzerControl;
using Xunit;

public class ResourcesAndButtonTests
{
    /// <summary>
    /// Exposes the protected OnClick so a test can raise Click without real mouse input.
    /// </summary>
    private class ClickableButton : SA_Button
    {
        public void click() { OnClick(EventArgs.Empty); }
    }

    [Fact]
    public void ClickTogglesAfterHandlersAndDeselectsOnlyWhenAllowed()
    {
        var btn = new ClickableButton { Togglable = true, DeselectAllowed = true };
        bool seen = true;
        // Records IsSelected as the handler sees it; the assertion that it is still false shows
        // the toggle happens only after handlers have run.
        btn.Click += (s, e) => seen = btn.IsSelected;
        btn.click();
        Assert.False(seen);
        Assert.True(btn.IsSelected);
        btn.click();
        Assert.False(btn.IsSelected);

        // With deselection forbidden, the first click selects the button and the second leaves it
        // selected.
        btn.DeselectAllowed = false;
        btn.click();
        btn.click();
        Assert.True(btn.IsSelected);

        // With default properties a click leaves the button unselected.
        var plain = new ClickableButton();
        plain.click();
        Assert.False(plain.IsSelected);
    }

    [Fact]
    public void StateSetWithKeepDuringClickIsNotToggled()
    {
        // As the LNA button: the handler deselects it and re-syncs it from the device with keep.
        var btn = new ClickableButton { Togglable = true, DeselectAllowed = true };
        btn.setSelected(true);
        // The second call passes keep, which marks the state set during the click as final, so the
        // click does not toggle it afterwards.
        btn.Click += (s, e) => { btn.setSelected(false); btn.setSelected(false, true); };
        btn.click();
        Assert.False(btn.IsSelected);

        // As the reference line enable button: a plain setSelected is toggled by the click.
        var refEnable = new ClickableButton { Togglable = true, DeselectAllowed = true };
        // A plain setSelected inside the handler is still toggled by the click, so false becomes
        // true.
        refEnable.Click += (s, e) => refEnable.setSelected(false);
        refEnable.click();
        Assert.True(refEnable.IsSelected);
    }

    [Fact]
    public void ReportFillsEveryTemplatePlaceholder()
    {
        // Unique temporary path; the finally block deletes this directory and any sibling files
        // whose names start with it.
        string dir = Path.Combine(Path.GetTempPath(), "smr_" + Guid.NewGuid().ToString("N"));
        var report = new SMR("Survey", null);
        report.addSite("site1", DateTime.Now, new Bitmap(10, 10), "dev", null);
        report.addSite("site2", DateTime.Now, new Bitmap(10, 10), "dev", null);
        // Setting a latitude together with ManualGPS should make the report include the manual GPS
        // change note.
        report.Sites[0].setFieldValue(ReportObjectField.Latitude.ToString(), "46.5");
        report.Sites[0].ManualGPS = true;
        try
        {
            string path = report.createReport(dir);
            Assert.NotNull(path);
            string html = File.ReadAllText(path);
            // A leftover "SM_" token would mean a template placeholder was not replaced.
            Assert.DoesNotContain("SM_", html);
            Assert.Contains("GPS coordinates were changed manually", html);
            Assert.Contains("site2_img.png", html);
            Assert.Contains("<title>Survey</title>", html);
            Assert.Contains("logo.png", html);
            // Only the last site drops its page break.
            Assert.Equal(2, html.Split(new[] { "page-break-after" }, StringSplitOptions.None).Length);
        }
        finally
        {
            foreach (string f in Directory.GetFiles(Path.GetDirectoryName(dir), Path.GetFileName(dir) + "*")) File.Delete(f);
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
        }
    }

    // A template that cannot be read or is empty leaves the report on the default template.
    [Fact]
    public void UnreadableOrEmptyTemplateFallsBackToTheDefault()
    {
        // GetTempFileName creates an empty file, and appending ".none" gives a path that does not
        // exist, so both failure cases are covered.
        string empty = Path.GetTempFileName();
        Timer t = new Timer { Interval = 50 };
        // Every 50 ms, closes any "Template Import Error" dialog so a modal message cannot block
        // the test.
        t.Tick += delegate { foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Text == "Template Import Error").ToList()) f.Close(); };
        t.Start();
        try
        {
            foreach (string template in new[] { empty, empty + ".none" })
            {
                var report = new SMR("Survey", template);
                report.addSite("site1", DateTime.Now, new Bitmap(10, 10), "dev", null);
                // The title in the first header field shows that the default template was loaded.
                Assert.Equal("Survey", report.Header[0].Value);
            }
        }
        finally
        {
            t.Dispose();
            File.Delete(empty);
        }
    }

    // The editor: removing the sites in turn, Image with none left, a header field added to an empty header.
    [Fact]
    public void EditorRemovesEachSiteAndAddsAHeaderFieldAtFullWidth()
    {
        var report = new SMR("Survey", null);
        report.addSite("site1", DateTime.Now, new Bitmap(10, 10), "dev", null);
        report.addSite("site2", DateTime.Now, new Bitmap(10, 10), "dev", null);
        // Empties the header so the add-field button later acts on a header with no fields.
        report.Header.Clear();
        var form = new SM_Report_Form(report);
        form.Show();
        try
        {
            var body = MainWindowTests.field<ReportContentsEditor>(form, "_reportBody");
            var details = MainWindowTests.field<Panel>(body, "_pSiteDetails");
            MainWindowTests.mouseClick(MainWindowTests.field<Control>(form, "_bRemoveSite"));
            // Resizing after the first removal makes the editor lay out again with one site left.
            body.Width += 10;
            Assert.Equal("site2", body.ActiveSite);
            MainWindowTests.mouseClick(MainWindowTests.field<Control>(form, "_bRemoveSite"));
            Assert.Empty(report.Sites);
            Assert.Empty(details.Controls);
            // Showing the image with no sites left must not throw.
            MainWindowTests.mouseClick(MainWindowTests.field<Control>(form, "_bShowImage"));

            Panel header = (Panel)MainWindowTests.field<Panel>(form, "_reportHeader").Controls[0];
            MainWindowTests.mouseClick(header.Controls.OfType<SA_Button>().Single());
            // A field added to an empty header should span the header's full width.
            Assert.Equal(header.Width, header.Controls.OfType<SiteAttributeControl>().Single().Width);
        }
        finally
        {
            form.Dispose();
        }
    }
}
