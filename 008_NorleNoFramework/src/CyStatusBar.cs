/*
 * Keeps the status bar's panels as four ordered groups and rebuilds the whole panel list whenever
 * any group changes. The order is the message panel, then the context-sensitive panels, then each
 * registered section's panels in registration order, then the permanent panels. Sections raise
 * Updated to trigger the same rebuild.
 */
using System;
using System.Collections.Generic;
using ActiproSoftware.UIStudio.Bar;

namespace NorleNo.Framework
{
    /// <summary>
    /// The main window's status bar: a message panel, then the panels of the focused window (the
    /// context-sensitive area), the registered sections, and the permanent panels.
    /// </summary>
    public class CyStatusBar : StatusBar
    {
        private readonly StatusBarPanel m_messagePanel = new StatusBarPanel { Text = "Ready", Spring = true };
        private readonly List<StatusBarPanel> m_permanent = new List<StatusBarPanel>();
        private readonly List<ICyStatusBarSection> m_sections = new List<ICyStatusBarSection>();
        private List<StatusBarPanel> m_contextSensitive = new List<StatusBarPanel>();

        public CyStatusBar()
        {
            UpdatePanels();
        }

        public StatusBarPanel MessagePanel { get { return m_messagePanel; } }

        public void ShowInPermanentArea(StatusBarPanel panel)
        {
            m_permanent.Add(panel);
            UpdatePanels();
        }

        public void ShowInContextSensitiveArea(IEnumerable<StatusBarPanel> panels)
        {
            // The panels are copied into a new list, so later changes to the caller's sequence do
            // not show; null clears the area.
            m_contextSensitive = new List<StatusBarPanel>(panels ?? new StatusBarPanel[0]);
            UpdatePanels();
        }

        public void RegisterStatusBarSection(ICyStatusBarSection section)
        {
            m_sections.Add(section);
            // The section's panels are on the bar before Displayed is called; registering one
            // section twice adds its panels twice.
            section.Updated += Section_Updated;
            UpdatePanels();
            section.Displayed();
        }

        public void UnregisterStatusBarSection(ICyStatusBarSection section)
        {
            // A section that was never registered is ignored: there is no Hidden call and no
            // rebuild.
            if (m_sections.Remove(section))
            {
                section.Updated -= Section_Updated;
                section.Hidden();
                UpdatePanels();
            }
        }

        private void Section_Updated(object sender, EventArgs e)
        {
            UpdatePanels();
        }

        private void UpdatePanels()
        {
            // Clearing and refilling keeps the group order fixed, however the groups changed.
            Panels.Clear();
            Panels.Add(m_messagePanel);
            m_contextSensitive.ForEach(Panels.Add);
            foreach (ICyStatusBarSection section in m_sections)
            {
                foreach (StatusBarPanel panel in section.Panels)
                {
                    Panels.Add(panel);
                }
            }
            m_permanent.ForEach(Panels.Add);
        }
    }
}
