/*
 * Asks for a name and a JTAG IR size for a silicon ID and registers them with the transport
 * manager as a user-defined device. Configure must be called before the dialog is shown, since it
 * stores the ID that the OK handler uses and displays it; without that call the ID is 0. On OK, a
 * blank name is reported through the message manager and the dialog stays open. Otherwise the
 * device is added, saved only when the check box is set, and the dialog closes with OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.Transport;

namespace NorleNo.Common.Debugger
{
    /// <summary>
    /// Names a device whose silicon ID the catalog does not know, so the probe can list it as a
    /// user-defined device. Kept for this session only, or saved in the settings.
    /// </summary>
    public class CyConfigureDeviceDialog : CyDialog
    {
        private readonly CyStsMsgMgr m_msgMgr;
        private readonly Label m_lblId = new Label();
        private readonly TextBox m_txtName = new TextBox();
        /// <summary>
        /// Left at the NumericUpDown defaults, so the IR size is a whole number from 0 to 100.
        /// </summary>
        private readonly NumericUpDown m_numIrSize = new NumericUpDown();
        private readonly CheckBox m_chkSave = new CheckBox();
        private uint m_siliconId;

        public CyConfigureDeviceDialog(CyStsMsgMgr msgMgr)
        {
            m_msgMgr = msgMgr;
            Text = "Configure Device";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ClientSize = new Size(300, 160);
            m_lblId.SetBounds(10, 10, 280, 20);
            Controls.Add(new Label { Text = "Name:", Location = new Point(10, 43), AutoSize = true });
            Controls.Add(new Label { Text = "JTAG IR size:", Location = new Point(10, 73), AutoSize = true });
            m_txtName.SetBounds(90, 40, 200, 20);
            m_numIrSize.SetBounds(90, 70, 200, 20);
            m_chkSave.SetBounds(10, 100, 280, 20);
            m_chkSave.Text = "Remember this device";
            Button ok = new Button { Text = cydebugviewmsg.generic_menu_ok, Location = new Point(134, 130) };
            ok.Click += Ok_Click;
            Button cancel = new Button { Text = cydebugviewmsg.generic_menu_cancel, Location = new Point(215, 130), DialogResult = DialogResult.Cancel };
            Controls.AddRange(new Control[] { m_lblId, m_txtName, m_numIrSize, m_chkSave, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public void Configure(uint siliconId)
        {
            m_siliconId = siliconId;
            // X8 pads to eight hex digits, for example 0xE34 is shown as 0x00000E34.
            m_lblId.Text = "Silicon ID: 0x" + siliconId.ToString("X8");
        }

        /// <summary>
        /// An IR size of 0 means the device has no JTAG options.
        /// </summary>
        private void Ok_Click(object sender, EventArgs e)
        {
            string name = m_txtName.Text.Trim();
            if (name.Length == 0)
            {
                dbg.DeviceConfigureError(m_msgMgr);
                return;
            }
            // The decimal Value is cast to uint, for example 4 gives new CyJtagOptions(4).
            CySavedDevice.CyJtagOptions jtag = m_numIrSize.Value == 0 ? CySavedDevice.CyJtagOptions.NOT_AVAILABLE
                : new CySavedDevice.CyJtagOptions((uint)m_numIrSize.Value);
            // The check box decides whether the device is kept beyond this session.
            BrinoVexPlugin.GetAppPlugin().TransportManager.AddUserDefinedDevice(new CySavedDevice(name, m_siliconId, jtag), m_chkSave.Checked);
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
