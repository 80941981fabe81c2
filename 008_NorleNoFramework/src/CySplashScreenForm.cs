/*
 * A borderless, centred window that shows the product name above a single status line at its
 * bottom, which SetText changes.
 */
using System.Drawing;
using System.Windows.Forms;

namespace NorleNo.Framework
{
    /// <summary>
    /// The splash window shown while the program starts, with a line telling what it is doing.
    /// </summary>
    public class CySplashScreenForm : Form
    {
        private readonly Label m_text = new Label { Dock = DockStyle.Bottom, Height = 24, TextAlign = ContentAlignment.MiddleLeft };

        public CySplashScreenForm()
        {
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterScreen;
            ShowInTaskbar = false;
            Size = new Size(420, 240);
            BackColor = Color.FromArgb(40, 60, 100);
            ForeColor = Color.White;
            Controls.Add(new Label { Text = "NorleNo", Dock = DockStyle.Fill, Font = new Font(FontFamily.GenericSansSerif, 28), TextAlign = ContentAlignment.MiddleCenter });
            Controls.Add(m_text);
        }

        public string MessageText { get { return m_text.Text; } }

        public void SetText(string text)
        {
            // SetText may be called from a thread other than the window's. BeginInvoke queues the
            // change on the window's thread and returns without waiting.
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(() => SetText(text)));
                return;
            }
            m_text.Text = text;
        }
    }
}
