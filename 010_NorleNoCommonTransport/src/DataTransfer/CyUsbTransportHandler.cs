/*
 * Moves raw byte blocks over a USB channel as single interrupt-pipe packets. ChannelConnect must
 * run first: it picks the channel's first target, acquires it and keeps it in m_target. ReadData
 * and WriteData then send to that target, and ChannelDisconnect releases it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using NorleNo.Common.Transport;
using NorleNo.Common.Base;
using NorleNo.Common.Transport.GUI;

namespace NorleNo.Common.Transport.DataTransfer
{
    public class CyUsbTransportHandler : IBrinoVexHandler
    {
        #region properties

        /// <summary>
        /// Reported through MaxTransferSize; neither ReadData nor WriteData splits data into chunks
        /// of this size.
        /// </summary>
        const int MAX_TRANSFER_SIZE = 64;

        public BrinoVexOptions Options { get { return null; } }
        public int MaxTransferSize { get { return MAX_TRANSFER_SIZE; } }
        public int MemoryOffsetSize { get { return 0; } }

        public string SummaryInfo { get { return String.Empty; } }

        #endregion

        #region ctors
        ICyUsbChannel m_channel;
        ICyUsbTarget m_target;

        public CyUsbTransportHandler(ICyUsbChannel channel, object lck)
        { m_channel = channel; }

        #endregion

        #region IBrinoVexHandler Members

        public CyErr SetParameter(string protocol, string setting, string value)
        {
            return CyErr.Ok;
        }

        public CyErr ApplyProperties()
        {
            return CyErr.Ok;
        }

        public CyErr ChannelConnect()
        {
            IEnumerator<IBrinoVexTarget> e = m_channel.Targets.GetEnumerator();
            e.MoveNext();
            m_target = (ICyUsbTarget)e.Current;
            return m_channel.Acquire((ICyUsableTarget)m_target);
        }

        /// <summary>
        /// Without a prior connect m_target is null, so no release is attempted and Ok is returned.
        /// </summary>
        public CyErr ChannelDisconnect()
        {
            CyErr err = CyErr.Ok;
            if (m_target != null)
            {
                err = m_channel.Unacquire((ICyUsableTarget)m_target);
            }
            return err;
        }

        /// <summary>
        /// Sends one packet of size bytes on the interrupt pipe, then copies size bytes from its
        /// Data into result, which must already hold at least that many.
        /// </summary>
        public CyErr ReadData(int addr, int size, ref byte[] result)
        {
            CyUsbPacket r = new CyUsbPacket(CyUsbPipe.INTERRUPT, size);
            CyErr err = m_channel.SendPacket(m_target, new CyUsbPacket[] { r });
            Array.Copy(r.Data, 0, result, 0, size);

            return err;
        }

        public CyErr WriteData(int addr, byte[] data)
        {
            CyUsbPacket w = new CyUsbPacket(CyUsbPipe.INTERRUPT, data);
            return m_channel.SendPacket(m_target, new CyUsbPacket[] { w });
        }

        #endregion
    }
}
