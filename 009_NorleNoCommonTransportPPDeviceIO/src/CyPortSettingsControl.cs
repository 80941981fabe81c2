/*
 * Binds one UI control to a single port type and transfer protocol of a port manager wrapper. The
 * manager's control-changed notifications are relayed as a setting-change event only when both the
 * port type and the protocol match this instance. Saving and loading go through the manager using
 * a fixed XML file under the application data folder, and each result is reduced to a bool. Adding
 * and removing event handlers is serialized under the shared transport lock. Dispose undoes the
 * subscription made in the constructor.
 */
using System;
using NorleNo.Common.Transport;
using NorleNo.Common.Base;
using PP_Accessor;
using NorleNo.Common.Transport.GUI;
using System.IO;
using System.Windows.Forms;

namespace NorleNo.Common.Transport.PPDeviceIO
{
    class CyPortSettingsControl
    {
        internal CyPortSettingsControl(CyPPIOPortMgrWrapper ppio, string portType, PP_Accessor.CyTransferProtocol protocol, Control ctrl)
        {
            m_ppio = ppio;
            m_portType = portType;
            m_protocol = protocol;

            Control = ctrl;

            m_ppio.OnControlChanged += new DelegateControlChanged(m_ppio_OnControlChanged);
        }

        void m_ppio_OnControlChanged(string portType, PP_Accessor.CyTransferProtocol protocol)
        {
            // Both checks must pass: a change for the same port type over JTAG is ignored by a
            // control created for I2C.
            if (portType != m_portType)
                return;
            if (protocol != m_protocol)
                return;
            CyBasic.RaiseEvent(m_onSettingsChange, this, EventArgs.Empty);
        }

        public Control Control { get; private set; }

        private const string PROGRAMMER_SETTINGS_FILE = "ppdeviceio.xml";

        public static string SettingsFilePath
        {
            get
            {
                // Shared by SaveSettings and LoadSettings, so both use the same file.
                return Path.Combine(CyApp.AppDataPath, PROGRAMMER_SETTINGS_FILE);
            }
        }
        public bool SaveSettings()
        {
            CyErr err = m_ppio.SaveSettings(SettingsFilePath);
            return err.IsOk;
        }

        public bool RestoreDefaults()
        {
            // Differs from LoadSettings only in passing an empty path instead of SettingsFilePath.
            CyErr err = m_ppio.RestoreSettings(String.Empty);
            return err.IsOk;
        }

        public bool LoadSettings()
        {
            CyErr err = m_ppio.RestoreSettings(SettingsFilePath);
            return err.IsOk;
        }

        private event EventHandler m_onSettingsChange;
        private CyPPIOPortMgrWrapper m_ppio;
        private string m_portType;
        private PP_Accessor.CyTransferProtocol m_protocol;

        public event EventHandler OnSettingChange
        {
            add
            {
                // Uses the same lock the transport code holds, so subscription changes do not
                // interleave with transport operations.
                lock (BrinoVexUtils.TransportLock)
                {
                    m_onSettingsChange += value;
                }
            }
            remove
            {
                lock (BrinoVexUtils.TransportLock)
                {
                    m_onSettingsChange -= value;
                }
            }
        }

        protected void Dispose()
        {
            m_ppio.OnControlChanged -= new DelegateControlChanged(m_ppio_OnControlChanged);
        }
    }
}
