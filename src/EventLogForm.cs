/*
 * Shows a read-only log window. Entries from any thread are appended through addEntry, a COM-only
 * checkbox filters them, and the whole text can be copied to the clipboard.
 */
using System;
using System.Windows.Forms;

using SpectrumAnalyzerControl;

namespace SpectrumAnalyzerControl
{
    public partial class EventLogForm : Form
    {
        public EventLogForm()
        {
            InitializeComponent();
        }

        
        private void EventLogForm_Load(object sender, EventArgs e)
        {
            
        }

        public void addEntry(String msg, bool comlog)
        {
            if (!this.IsDisposed)
            {
                // Invoke runs the append on the UI thread and waits for it, so callers on other
                // threads can log.
                this.Invoke((MethodInvoker)delegate
                {
                    // When the box is checked, only entries flagged as COM pass; when unchecked,
                    // every entry is appended.
                    if ((_cbComOnly.Checked && comlog) || !_cbComOnly.Checked)
                    {
                        // No line break is added, so callers must end msg with one.
                        _tbLog.AppendText(msg);
                    }
                });
                
            }
        }

        private void _bCopy_Click(object sender, EventArgs e)
        {
            Clipboard.SetText(_tbLog.Text);
        }
    }

    
}
