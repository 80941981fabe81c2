/*
 * Connects over SPI and exchanges data with one target. ChannelConnect applies the SPI settings,
 * then takes the first target the channel lists and acquires it. Each ReadData or WriteData call
 * sends one CySpiPacket to that target and returns the channel's status.
 */
using System;
using System.Collections.Generic;
using NorleNo.Common.Base;
using NorleNo.Common.Transport.GUI;
using NorleNo.Common.Transport.Settings;

namespace NorleNo.Common.Transport.DataTransfer
{
    /// <summary>
    /// SPI implementation of the transport handler. SPI has no address space, so addr is ignored;
    /// a read clocks out zeros and returns the bytes clocked in.
    /// </summary>
    public class CySpiTransportHandler : IBrinoVexHandler
    {
        /// <summary>
        /// Reported as MaxTransferSize whatever the channel supports.
        /// </summary>
        private const int MAX_TRANSFER_SIZE = 64;

        private ICySpiChannel m_channel;
        private BrinoVexOptions m_options;
        private ICySpiSettings m_settings;
        private ICySpiTarget m_target;

        public CySpiTransportHandler(ICySpiChannel channel, BrinoVexOptions options, ICySpiSettings settings)
        {
            m_channel = channel;
            m_options = options;
            m_settings = settings;
        }

        #region IBrinoVexHandler Members

        public BrinoVexOptions Options { get { return m_options; } }
        public int MaxTransferSize { get { return MAX_TRANSFER_SIZE; } }
        public int MemoryOffsetSize { get { return 0; } }
        public string SummaryInfo { get { return String.Empty; } }

        /// <summary>
        /// Settings go to the channel when it is configurable.
        /// </summary>
        public CyErr SetParameter(string protocol, string setting, string value)
        {
            var configurableChannel = m_channel as ICyConfigurableChannel;
            if (configurableChannel == null)
            {
                return new CyErr("Channel is not configurable");
            }
            configurableChannel.SetParameter(protocol, setting, value);
            return CyErr.Ok;
        }

        /// <summary>
        /// Virtual, so a subclass can change how settings are applied. ChannelConnect calls it
        /// first.
        /// </summary>
        public virtual CyErr ApplyProperties()
        {
            return m_channel.ApplySpiSettings(m_settings);
        }

        /// <summary>
        /// Applies the settings, then acquires the first target of the channel.
        /// </summary>
        public CyErr ChannelConnect()
        {
            CyErr err = ApplyProperties();
            if (!err.IsOk)
            {
                return new CyErr(string.Format(resource.CommErrConfiguring, err.Message));
            }

            // Only the first listed target is used. An empty list, or a first target that is not
            // an ICySpiTarget, leaves m_target null.
            IEnumerator<IBrinoVexTarget> e = m_channel.Targets.GetEnumerator();
            m_target = e.MoveNext() ? e.Current as ICySpiTarget : null;
            var usableTarget = m_target as ICyUsableTarget;
            // The target must also be an ICyUsableTarget to be acquired; otherwise connecting
            // returns the no-connection error.
            return usableTarget != null ? m_channel.Acquire(usableTarget) : new CyErr(resource.CommErrNoConnection);
        }

        public CyErr ChannelDisconnect()
        {
            CyErr err = CyErr.Ok;
            if (m_target != null)
            {
                // Released through ICyUsableTarget, the same interface ChannelConnect acquired it
                // with.
                err = m_channel.Unacquire((ICyUsableTarget)m_target);
            }
            return err;
        }

        public CyErr ReadData(int addr, int size, ref byte[] data)
        {
            if (m_target == null)
            {
                return new CyErr(resource.CommErrNoConnection);
            }
            // The packet is sized for size bytes. After a successful send, the first size bytes of
            // DataOut are copied into data, which must hold at least that many.
            var packet = new CySpiPacket(size);
            CyErr err = m_channel.SendPacket(packet, m_target);
            if (err.IsOk)
            {
                Array.Copy(packet.DataOut, data, size);
            }
            return err;
        }

        public CyErr WriteData(int addr, byte[] data)
        {
            if (m_target == null)
            {
                return new CyErr(resource.CommErrNoConnection);
            }
            // A zero-length packet whose DataIn is the data to send. Only the send status is
            // returned; DataOut is not read.
            var packet = new CySpiPacket(0) { DataIn = data };
            return m_channel.SendPacket(packet, m_target);
        }

        #endregion
    }
}
