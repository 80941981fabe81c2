using System;
using System.Windows.Forms;
using NorleNo.Framework;

namespace NorleNo.Common.Transport.PPDeviceIO
{
    /// <summary>
    /// Modal dialog that shows one options page with OK and Cancel.
    /// </summary>
    internal class CyConfigureChannelDialog : Form
    {
        internal CyConfigureChannelDialog(ICyOptionsControl optionsControl, string title)
        {
            Text = String.IsNullOrEmpty(title) ? cyppioresource.ConfigureChannelTitle : title;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;

            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);
            AcceptButton = ok;
            CancelButton = cancel;

            optionsControl.Control.Dock = DockStyle.Fill;
            Controls.Add(optionsControl.Control);
            Controls.Add(buttons);
        }

        protected override void Dispose(bool disposing)
        {
            // The options page belongs to its tree node, so it is taken off before the form goes.
            if (disposing && Controls.Count > 0)
            {
                Controls.RemoveAt(0);
            }
            base.Dispose(disposing);
        }
    }
}
