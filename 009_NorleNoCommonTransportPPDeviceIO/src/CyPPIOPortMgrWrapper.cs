/*
 * Every int result from the probe library goes through Check, where zero means success and any
 * other value becomes a CyErr holding the manager's LastError. The one CyPPPortMgr is made with
 * the wrapper and shared by every port it opens. OpenPort and GetSettings wrap what the library
 * hands back in CyPPIOPortWrapper or CyPPIOSettingsControl objects that point back here, so their
 * own calls use the same Check and logging.
 */
using System;
using System.Windows.Forms;
using NorleNo.Common.Base;
using PP_Accessor;

namespace NorleNo.Common.Transport.PPDeviceIO
{
    /// <summary>
    /// Turns the probe library's port manager into CyErr results: opens and closes ports, lists port
    /// types and protocols, hands out settings controls and saves or restores the settings file.
    /// </summary>
    public class CyPPIOPortMgrWrapper
    {
        private readonly CyPPPortMgr m_mgr = new CyPPPortMgr();

        internal CyPPIOPortMgrWrapper(bool loggingEnabled)
        {
            LoggingEnabled = loggingEnabled;
        }

        public bool LoggingEnabled { get; private set; }

        /// <summary>
        /// Subscribers are attached straight to the library manager's event, so removing needs the
        /// same delegate that was added.
        /// </summary>
        public event DelegateControlChanged OnControlChanged
        {
            add { m_mgr.OnControlChanged += value; }
            remove { m_mgr.OnControlChanged -= value; }
        }

        /// <summary>
        /// LastError is read when Check runs, so Check is called straight after the library call
        /// whose result it turns into a CyErr.
        /// </summary>
        internal CyErr Check(int result)
        {
            return (result == 0) ? CyErr.Ok : new CyErr(m_mgr.LastError);
        }

        /// <summary>
        /// Nothing is written unless logging was turned on at construction and the app has a
        /// current message manager.
        /// </summary>
        public void Log(string fmt, params object[] args)
        {
            CyStsMsgMgr msgMgr = CyApp.CurrentMsgMgr;
            if (LoggingEnabled && msgMgr != null)
            {
                msgMgr.WriteLine(fmt, args);
            }
        }

        public string[] GetPorts()
        {
            return m_mgr.GetPorts();
        }

        public CyErr OpenPort(string name, out CyPPIOPortWrapper port)
        {
            CyPPPort ppPort;
            CyErr err = Check(m_mgr.OpenPort(name, out ppPort));
            // On failure the out port is null, so callers test err.IsOk before using it.
            port = err.IsOk ? new CyPPIOPortWrapper(this, ppPort) : null;
            return err;
        }

        public CyErr ClosePort(CyPPIOPortWrapper port)
        {
            return Check(m_mgr.ClosePort(port.Port));
        }

        public CyErr GetPortTypes(CyTransferProtocol protocol, out string[] portTypes)
        {
            // The library's result is not checked here, so this always reports Ok.
            portTypes = m_mgr.GetPortTypes(protocol);
            return CyErr.Ok;
        }

        public CyErr GetProtocols(string portType, out CyTransferProtocol protocols)
        {
            return Check(m_mgr.GetProtocols(portType, out protocols));
        }

        internal CyErr GetSettings(string portType, CyTransferProtocol protocol, out CyPortSettingsControl settings)
        {
            Control ctrl;
            CyErr err = Check(m_mgr.GetSettingsControl(portType, protocol, out ctrl));
            // As with OpenPort, the out control is null when the library call fails.
            settings = err.IsOk ? new CyPortSettingsControl(this, portType, protocol, ctrl) : null;
            return err;
        }

        public CyErr SaveSettings(string path)
        {
            return Check(m_mgr.SaveSettings(path));
        }

        /// <summary>
        /// An empty path restores the defaults.
        /// </summary>
        public CyErr RestoreSettings(string path)
        {
            return Check(m_mgr.RestoreSettings(path));
        }
    }
}
