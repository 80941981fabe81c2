using System;
using System.Collections.Generic;
using ActiproSoftware.UIStudio.Bar;

namespace NorleNo.Framework
{
    /// <summary>
    /// A message shown in its own panel of the main window's status bar from its creation until
    /// it is disposed.
    /// </summary>
    public class CyStatusBarMessageSection : ICyStatusBarSection
    {
        private readonly NorleNoFramework m_framework;
        private readonly StatusBarPanel m_panel;

        public CyStatusBarMessageSection(NorleNoFramework framework, string message)
        {
            m_framework = framework;
            m_panel = new StatusBarPanel { Text = message };
            m_framework.pvt_RegisterStatusBarSection(this);
        }

        public event EventHandler Updated;

        /// <summary>
        /// The text shown; a change shows at once.
        /// </summary>
        public string Message
        {
            get { return m_panel.Text; }
            set
            {
                m_panel.Text = value;
                EventHandler updated = Updated;
                if (updated != null)
                {
                    updated(this, EventArgs.Empty);
                }
            }
        }

        public bool IsDisposed { get; private set; }

        public IEnumerable<StatusBarPanel> Panels
        {
            get { return new StatusBarPanel[] { m_panel }; }
        }

        public void Displayed()
        {
        }

        public void Hidden()
        {
        }

        public void Dispose()
        {
            if (!IsDisposed)
            {
                IsDisposed = true;
                m_framework.pvt_UnRegisterStatusBarSection(this);
            }
        }
    }
}
