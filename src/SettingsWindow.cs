/*
 * Edits how the program reaches the device: a local serial port, or a remote server with address,
 * port, type and login. Rows are laid out top to bottom by addRow, which moves a shared y down
 * after each row. All fields start from AppSettings. The two radio buttons decide which group of
 * fields can be edited, through updateEnabled. Save writes every field back, persists the settings
 * and sets saved, so the caller can check saved after the dialog closes. Cancel writes nothing.
 */
using System;
using System.Drawing;
using System.IO.Ports;
using System.Windows.Forms;

namespace SpectrumAnalyzerControl
{
    /// <summary>
    /// Options: how the device is reached (local serial port or remote COM server). Saves to
    /// AppSettings and sets <see cref="saved"/>.
    /// </summary>
    public class SettingsWindow : Form
    {
        /// <summary>
        /// Becomes true only when Save is clicked. It stays false after Cancel or after closing the
        /// window.
        /// </summary>
        public bool saved = false;

        private RadioButton _rbSerial = new RadioButton();
        private RadioButton _rbServer = new RadioButton();
        private ComboBox _cbPort = new ComboBox();
        private CheckBox _chAutoDetect = new CheckBox();
        private TextBox _tbAddress = new TextBox();
        private TextBox _tbUser = new TextBox();
        private TextBox _tbPassword = new TextBox();
        private NumericUpDown _nTelnetPort = new NumericUpDown();
        private ComboBox _cbServerType = new ComboBox();

        public SettingsWindow(string version)
        {
            Text = AppRes.AppName + " Options";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(400, 330);

            // Running top edge for the next row; addRow adds 30 pixels after each control.
            int y = 10;
            addRow("Device firmware", new Label() { Text = StartupDialog.getDisplayString(version), AutoSize = true }, ref y);

            _rbSerial.Text = "Local serial port";
            _rbSerial.AutoSize = true;
            _rbSerial.Location = new Point(10, y);
            _rbServer.Text = "Remote server";
            _rbServer.AutoSize = true;
            _rbServer.Location = new Point(200, y);
            Controls.Add(_rbSerial);
            Controls.Add(_rbServer);
            y += 30;

            // DropDown lets the user type a port that is not in the list. The list holds only the
            // ports present right now, while the stored port is shown even if it is absent.
            _cbPort.DropDownStyle = ComboBoxStyle.DropDown;
            _cbPort.Items.AddRange(SerialPort.GetPortNames());
            _cbPort.Text = SimpleSettings.AppSettings.Port;
            addRow("Port", _cbPort, ref y);
            _chAutoDetect.Text = "Auto detect port";
            _chAutoDetect.AutoSize = true;
            _chAutoDetect.Checked = SimpleSettings.AppSettings.AutoDetect;
            addRow("", _chAutoDetect, ref y);

            _tbAddress.Text = SimpleSettings.AppSettings.SCServerAddress;
            addRow("Server address", _tbAddress, ref y);
            _nTelnetPort.Maximum = 65535;
            // The stored value is clamped because setting NumericUpDown.Value outside its range
            // throws; an out-of-range stored port shows as 0 or 65535.
            _nTelnetPort.Value = Math.Max(0, Math.Min(65535, SimpleSettings.AppSettings.TelnetPort));
            addRow("Server port", _nTelnetPort, ref y);
            _cbServerType.DropDownStyle = ComboBoxStyle.DropDownList;
            // The items are the enum's names. If the stored string matches none of them, nothing
            // is selected, and save_Click then keeps the stored value.
            _cbServerType.Items.AddRange(Enum.GetNames(typeof(COMServerType)));
            _cbServerType.SelectedItem = SimpleSettings.AppSettings.RemoteServerType;
            addRow("Server type", _cbServerType, ref y);
            _tbUser.Text = SimpleSettings.AppSettings.SCServerUsername;
            addRow("Username", _tbUser, ref y);
            _tbPassword.Text = SimpleSettings.AppSettings.SCServerPassword;
            _tbPassword.PasswordChar = '*';
            addRow("Password", _tbPassword, ref y);

            // The handler is attached before Checked is set, so the state loaded from settings
            // already toggles the fields.
            _rbServer.CheckedChanged += delegate { updateEnabled(); };
            _rbServer.Checked = SimpleSettings.AppSettings.ActiveConnection == (int)ConnectionMethod.ActiveConnectionEnum.CM_REMOTE_SERVER;
            _rbSerial.Checked = !_rbServer.Checked;
            // This explicit call covers the case where Checked did not change from its default, so
            // no CheckedChanged event fired.
            updateEnabled();

            // Because of its DialogResult, the button closes the modal dialog, and save_Click runs
            // before ShowDialog returns.
            Button save = new Button() { Text = "Save", Location = new Point(210, y + 5), DialogResult = DialogResult.OK };
            Button cancel = new Button() { Text = "Cancel", Location = new Point(300, y + 5), DialogResult = DialogResult.Cancel };
            save.Click += new EventHandler(save_Click);
            Controls.Add(save);
            Controls.Add(cancel);
            AcceptButton = save;
            CancelButton = cancel;
        }

        private void addRow(string label, Control c, ref int y)
        {
            Controls.Add(new Label() { Text = label, Location = new Point(10, y + 3), AutoSize = true });
            c.Location = new Point(130, y);
            // Check boxes and labels keep their AutoSize width; every other control gets a fixed
            // width of 250.
            if (!(c is CheckBox) && !(c is Label)) c.Width = 250;
            Controls.Add(c);
            y += 30;
        }

        private void updateEnabled()
        {
            // Serial controls are enabled only while serial is chosen and server controls only
            // while the server is chosen, so just one group can be edited.
            _cbPort.Enabled = _chAutoDetect.Enabled = _rbSerial.Checked;
            _tbAddress.Enabled = _nTelnetPort.Enabled = _cbServerType.Enabled = _tbUser.Enabled = _tbPassword.Enabled = _rbServer.Checked;
        }

        private void save_Click(object sender, EventArgs e)
        {
            // The chosen connection is stored as the int value of the enum.
            SimpleSettings.AppSettings.ActiveConnection = (int)(_rbServer.Checked ? ConnectionMethod.ActiveConnectionEnum.CM_REMOTE_SERVER : ConnectionMethod.ActiveConnectionEnum.CM_LOCAL_SERIAL);
            // Port and address are trimmed, while username and password are stored exactly as
            // typed.
            SimpleSettings.AppSettings.Port = _cbPort.Text.Trim();
            SimpleSettings.AppSettings.AutoDetect = _chAutoDetect.Checked;
            SimpleSettings.AppSettings.SCServerAddress = _tbAddress.Text.Trim();
            SimpleSettings.AppSettings.TelnetPort = (int)_nTelnetPort.Value;
            // With nothing selected, the previous server type is kept rather than cleared.
            if (_cbServerType.SelectedItem != null)
                SimpleSettings.AppSettings.RemoteServerType = _cbServerType.SelectedItem.ToString();
            SimpleSettings.AppSettings.SCServerUsername = _tbUser.Text;
            SimpleSettings.AppSettings.SCServerPassword = _tbPassword.Text;
            // Settings are persisted before saved is set, so saved is never true for settings that
            // were not written.
            SimpleSettings.AppSettings.Save();
            saved = true;
        }
    }
}
