/*
 * Each call is passed to the library port held in Port, and its int result goes through the
 * manager wrapper's Check, so errors come from the shared manager's LastError. The send methods
 * log the outgoing bytes first when IO logging is on; replies are not logged. GetPortType and
 * IsProgramming hand back the library's values directly, without Check.
 */
using System;
using System.Collections.Generic;
using NorleNo.Common.Base;
using PP_Accessor;

namespace NorleNo.Common.Transport.PPDeviceIO
{
    /// <summary>
    /// One open probe port; every call returns a CyErr and, with IO logging on, logs the packets sent.
    /// </summary>
    public class CyPPIOPortWrapper
    {
        private readonly CyPPIOPortMgrWrapper m_mgr;

        internal CyPPIOPortWrapper(CyPPIOPortMgrWrapper mgr, CyPPPort port)
        {
            m_mgr = mgr;
            Port = port;
        }

        /// <summary>
        /// Kept internal so the manager wrapper's ClosePort can pass the library port back to the
        /// library.
        /// </summary>
        internal CyPPPort Port { get; private set; }

        public event DelegateProgrammingStatusChanged OnProgrammingStatusChanged
        {
            add { Port.OnProgrammingStatusChanged += value; }
            remove { Port.OnProgrammingStatusChanged -= value; }
        }

        public string GetPortType()
        {
            return Port.PortType;
        }

        public CyErr SetParameter(CyTransferProtocol protocol, string name, object value)
        {
            return m_mgr.Check(Port.SetParameter(protocol, name, value));
        }

        public CyErr SetParameter(string name, object value)
        {
            return m_mgr.Check(Port.SetParameter(name, value));
        }

        public CyErr ApplySettings(CyTransferProtocol protocol)
        {
            return m_mgr.Check(Port.ApplySettings(protocol));
        }

        public CyErr GetStatus(out Dictionary<string, object> status)
        {
            return m_mgr.Check(Port.GetStatus(out status));
        }

        public CyErr GetPortVersion(out CyVersionStatus status, out string msg)
        {
            string version;
            bool upToDate;
            CyErr err = m_mgr.Check(Port.GetFirmwareVersion(out version, out upToDate));
            // status and msg are set whether or not the call succeeded, so err decides whether
            // they mean anything; msg puts the port name and version into the resource format.
            status = upToDate ? CyVersionStatus.UP_TO_DATE : CyVersionStatus.OUT_OF_DATE;
            msg = String.Format(cyppioresource.PortVersion, Port.Name, version);
            return err;
        }

        public CyErr EnumerateDevices(out string[] siliconIds)
        {
            return m_mgr.Check(Port.EnumerateDevices(out siliconIds));
        }

        public CyErr PortAcquire(CyAcquireTarget target)
        {
            return m_mgr.Check(Port.Acquire(target));
        }

        public CyErr ToggleReset(bool hold, int milliseconds)
        {
            return m_mgr.Check(Port.ToggleReset(hold, milliseconds));
        }

        public CyErr SendSwdPacket(byte[] data, out byte[] result)
        {
            // The packet is logged before it is sent, so a packet whose send fails still shows in
            // the log.
            LogData("SWD", data);
            return m_mgr.Check(Port.SendSwd(data, out result));
        }

        public CyErr SendJtagPacket(byte[] data, out byte[] result)
        {
            LogData("JTAG", data);
            return m_mgr.Check(Port.SendJtag(data, out result));
        }

        public CyErr SendI2CPacket(byte[] data, int restartIndex, out byte[] result)
        {
            LogData("I2C", data);
            // restartIndex is passed to the library unchanged.
            return m_mgr.Check(Port.SendI2C(data, restartIndex, out result));
        }

        public CyErr SendSpiPacket(int timeout, byte[] data, out byte[] result)
        {
            LogData("SPI", data);
            return m_mgr.Check(Port.SendSpi(timeout, data, out result));
        }

        public CyErr RequestSwvPackets(out byte[] data)
        {
            return m_mgr.Check(Port.RequestSwvData(out data));
        }

        public CyErr Program(string file, int index, int[] irPattern)
        {
            return m_mgr.Check(Port.Program(file, index, irPattern));
        }

        public CyErr AbortProgramming()
        {
            return m_mgr.Check(Port.AbortProgramming());
        }

        public bool IsProgramming()
        {
            // The library's flag comes back as it is, with no CyErr.
            return Port.IsProgramming();
        }

        /// <summary>
        /// BitConverter.ToString writes the bytes as hex pairs joined by hyphens, so bytes 0x01 and
        /// 0xAB on SWD give "name SWD: 01-AB". Log checks LoggingEnabled again and also needs a
        /// message manager.
        /// </summary>
        private void LogData(string protocol, byte[] data)
        {
            if (m_mgr.LoggingEnabled)
            {
                m_mgr.Log("{0} {1}: {2}", Port.Name, protocol, BitConverter.ToString(data));
            }
        }
    }
}
