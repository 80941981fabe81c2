using System;
using System.Collections.Generic;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Framework;
using PP_Accessor;

namespace NorleNo.Common.Transport.PPDeviceIO
{
    /// <summary>
    /// Options page of one port type: a tab per protocol holding that protocol's settings control.
    /// Edits reach the port manager at once; OK saves them to the settings file and Cancel reloads it.
    /// </summary>
    internal class CyPPIOOptions : ICyLiveOptionsControl
    {
        private readonly CyDictionary<CyTransferProtocol, CyPortSettingsControl> m_settings;
        private readonly TabControl m_tabs = new TabControl();

        public CyPPIOOptions(string portType, CyDictionary<CyTransferProtocol, CyPortSettingsControl> settings)
        {
            m_settings = settings;
            foreach (KeyValuePair<CyTransferProtocol, CyPortSettingsControl> kvp in settings)
            {
                var page = new TabPage(kvp.Key.ToString());
                kvp.Value.Control.Dock = DockStyle.Fill;
                page.Controls.Add(kvp.Value.Control);
                m_tabs.TabPages.Add(page);
                kvp.Value.OnSettingChange += OnSettingChange;
            }
        }

        public event EventHandler Dirty;

        public Control Control
        {
            get { return m_tabs; }
        }

        /// <summary>
        /// Saves the protocol chosen for a port type in the plug-in's settings.
        /// </summary>
        public static void ApplySetting(string portType, CyTransferProtocol protocol)
        {
            SolmeRexSettings settings = SolmeRexPlugin.GetAppPlugin().GeneralSettings;
            settings.SetAssociatedProtocol(portType, protocol);
            settings.Save();
        }

        public void OnApplyOk()
        {
            foreach (CyPortSettingsControl ctrl in m_settings.Values)
            {
                ctrl.SaveSettings();
            }
        }

        public void OnApplyCancel()
        {
            foreach (CyPortSettingsControl ctrl in m_settings.Values)
            {
                ctrl.LoadSettings();
            }
        }

        public void ResetToDefaults()
        {
            foreach (CyPortSettingsControl ctrl in m_settings.Values)
            {
                ctrl.RestoreDefaults();
            }
        }

        private void OnSettingChange(object sender, EventArgs e)
        {
            CyBasic.RaiseEvent(Dirty, this, EventArgs.Empty);
        }
    }
}
