/*
 * Edits the RightClickSelectPage setting through one check box. A change raises Dirty, OnApplyOk
 * writes the box back and saves the settings, and ResetToDefaults resets the stored setting and
 * reloads the box.
 */
using System;
using System.Windows.Forms;
using NorleNo.Framework.Properties;

namespace NorleNo.Framework
{
    /// <summary>
    /// The Environment/General options page: the document tab settings.
    /// </summary>
    public class CyDocumentOptions : UserControl, ICyOptionsControl
    {
        private readonly CyDocumentManagerSettings m_settings;
        private readonly CheckBox m_rightClickSelectPage = new CheckBox { Text = "Right click on a document tab selects it", AutoSize = true, Left = 10, Top = 10 };

        public CyDocumentOptions(CyDocumentManagerSettings settings)
        {
            m_settings = settings;
            // Loaded before the handler is hooked, so filling in the box does not mark the page
            // dirty.
            m_rightClickSelectPage.Checked = settings.RightClickSelectPage;
            m_rightClickSelectPage.CheckedChanged += delegate { Dirty?.Invoke(this, EventArgs.Empty); };
            Controls.Add(m_rightClickSelectPage);
        }

        public event EventHandler Dirty;

        public CheckBox RightClickSelectPage { get { return m_rightClickSelectPage; } }

        public Control Control { get { return this; } }

        public void OnApplyOk()
        {
            m_settings.RightClickSelectPage = m_rightClickSelectPage.Checked;
            m_settings.Save();
        }

        public void ResetToDefaults()
        {
            // Resets the settings object at once. The box then raises Dirty only if its value
            // changes, and OK saves it.
            m_settings.ResetSetting("RightClickSelectPage");
            m_rightClickSelectPage.Checked = m_settings.RightClickSelectPage;
        }
    }
}
