// Stand-in for the UI library's wizard: pages shown one at a time with Back, Next, Finish,
// Cancel and Help buttons along the bottom; Finish and Cancel close the hosting form.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace ActiproSoftware.Wizard
{
    public enum WizardAcceptButtonDefault { None, Next, Finish, Custom }

    public enum WizardCancelButtonDefault { None, Cancel, Custom }

    public class WizardPage : Panel
    {
    }

    public class Wizard : UserControl
    {
        private readonly List<WizardPage> m_pages = new List<WizardPage>();
        private readonly Panel m_buttons = new Panel();
        private readonly Button m_back = new Button(), m_next = new Button(), m_finish = new Button(), m_cancel = new Button(), m_help = new Button();
        private int m_index = -1;

        public event EventHandler FinishButtonClick;
        public event EventHandler CancelButtonClick;
        public event EventHandler HelpButtonClick;
        public event EventHandler SelectedPageChanged;

        public Wizard()
        {
            m_back.Text = "< Back";
            m_next.Text = "Next >";
            m_finish.Text = "Finish";
            m_cancel.Text = "Cancel";
            m_help.Text = "Help";
            m_buttons.Dock = DockStyle.Bottom;
            foreach (Button b in new Button[] { m_help, m_cancel, m_finish, m_next, m_back })
            {
                b.Dock = DockStyle.Right;
                m_buttons.Controls.Add(b);
            }
            m_back.Click += delegate { SelectedIndex = m_index - 1; };
            m_next.Click += delegate { SelectedIndex = m_index + 1; };
            m_finish.Click += delegate { Close(FinishButtonClick, DialogResult.OK); };
            m_cancel.Click += delegate { Close(CancelButtonClick, DialogResult.Cancel); };
            m_help.Click += delegate { if (HelpButtonClick != null) HelpButtonClick(this, EventArgs.Empty); };
            Controls.Add(m_buttons);
            ButtonHeight = 23;
            UpdateButtons();
        }

        public IList<WizardPage> Pages { get { return m_pages; } }

        public WizardPage SelectedPage
        {
            get { return m_index >= 0 && m_index < m_pages.Count ? m_pages[m_index] : null; }
            set { SelectedIndex = m_pages.IndexOf(value); }
        }

        private int SelectedIndex
        {
            set
            {
                if (value < 0 || value >= m_pages.Count || value == m_index)
                {
                    return;
                }
                if (SelectedPage != null)
                {
                    Controls.Remove(SelectedPage);
                }
                m_index = value;
                SelectedPage.Dock = DockStyle.Fill;
                Controls.Add(SelectedPage);
                SelectedPage.BringToFront();
                UpdateButtons();
                if (SelectedPageChanged != null)
                {
                    SelectedPageChanged(this, EventArgs.Empty);
                }
            }
        }

        public int ButtonHeight
        {
            get { return m_buttons.Height; }
            set { m_buttons.Height = value; }
        }

        public string BackButtonText { get { return m_back.Text; } set { m_back.Text = value; } }
        public int BackButtonWidth { get { return m_back.Width; } set { m_back.Width = value; } }
        public string NextButtonText { get { return m_next.Text; } set { m_next.Text = value; } }
        public int NextButtonWidth { get { return m_next.Width; } set { m_next.Width = value; } }
        public string FinishButtonText { get { return m_finish.Text; } set { m_finish.Text = value; } }
        public int FinishButtonWidth { get { return m_finish.Width; } set { m_finish.Width = value; } }
        public string HelpButtonText { get { return m_help.Text; } set { m_help.Text = value; } }
        public int HelpButtonWidth { get { return m_help.Width; } set { m_help.Width = value; } }
        public int CancelButtonWidth { get { return m_cancel.Width; } set { m_cancel.Width = value; } }
        /// <summary>
        /// Both values are only stored in this stub and never change the hosting form's
        /// AcceptButton or CancelButton, unlike the library's wizard, which uses them to pick those
        /// buttons on its form.
        /// </summary>
        public WizardAcceptButtonDefault FormAcceptButton { get; set; }
        public WizardCancelButtonDefault FormCancelButton { get; set; }

        private void UpdateButtons()
        {
            m_back.Enabled = m_index > 0;
            m_next.Enabled = m_index + 1 < m_pages.Count;
            m_finish.Enabled = m_pages.Count == 0 || m_index == m_pages.Count - 1;
        }

        private void Close(EventHandler handler, DialogResult result)
        {
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
            Form form = FindForm();
            if (form != null && form.Modal)
            {
                form.DialogResult = result;
            }
        }
    }
}
