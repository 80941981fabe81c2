using System;
using System.Collections.Generic;
using System.IO;
using NorleNo.Common.Base;

namespace NorleNo.Common.Transport.PPDeviceIO
{
    /// <summary>
    /// Channel manager of the programmer ports: one CyPPIOChannel per probe port found; the port
    /// settings are restored from the settings file when one exists.
    /// </summary>
    public class CyPPIOChannelMgr : ICyChannelMgr
    {
        private static readonly Guid m_guid = new Guid("{0D4F3A61-2C4B-4B8E-9F67-5E1A8C3D2B70}");
        private readonly List<IBrinoVexChannel> m_channels = new List<IBrinoVexChannel>();

        /// <summary>
        /// Ports are listed at once, so forceWaitLoad needs no waiting here.
        /// </summary>
        public CyPPIOChannelMgr(CyThreadSynchronizer sync, bool forceWaitLoad, bool logIOActivity, out CyErr err)
        {
            PortMgrWrapper = new CyPPIOPortMgrWrapper(logIOActivity);
            err = File.Exists(SettingsFilePath) ? PortMgrWrapper.RestoreSettings(SettingsFilePath) : CyErr.Ok;
            foreach (string port in PortMgrWrapper.GetPorts())
            {
                m_channels.Add(new CyPPIOChannel(this, port));
            }
        }

        public CyPPIOPortMgrWrapper PortMgrWrapper { get; private set; }

        public string Serialize { get { return "PPIO"; } }

        public Guid Guid { get { return m_guid; } }

        public bool IsSimulation { get { return false; } }

        public IEnumerable<IBrinoVexChannel> Channels
        {
            get { return m_channels.ToArray(); }
        }

        public string SettingsFilePath
        {
            get { return CyPortSettingsControl.SettingsFilePath; }
        }

        public event EventHandler<EventArgs> ChannelAddedEvent;
        public event EventHandler<EventArgs> ChannelRemovedEvent;

        public void Dispose()
        {
            foreach (CyPPIOChannel channel in m_channels)
            {
                channel.Dispose();
            }
        }
    }
}
