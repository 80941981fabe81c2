/*
 * Connects over BLE and moves data through a notification queue. ChannelConnect applies the
 * settings, takes the target selected in the options, empties the queue, subscribes to
 * notifications and acquires the target. The notification handler, running on the channel's side,
 * appends each value's bytes to the queue and wakes any reader. ReadData blocks on the same lock
 * until enough bytes have arrived or the time runs out. ChannelDisconnect unsubscribes and
 * releases the target, and reads and writes fail until the next connect.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using NorleNo.Common.Base;
using NorleNo.Common.Transport.GUI;

namespace NorleNo.Common.Transport.DataTransfer
{
    /// <summary>
    /// BLE implementation of the transport handler. Writes go to the channel as data; reads take
    /// the values of the characteristic notifications that the connected device sends back.
    /// addr is ignored because the link has no address space.
    /// </summary>
    public class CyBleTransportHandler : IBrinoVexHandler
    {
        private readonly ICyBleChannel m_channel;
        private readonly CyBleOptions m_options;
        /// <summary>
        /// Shared between the notification handler and ReadData. It serves as both the lock and the
        /// Monitor wait object.
        /// </summary>
        private readonly Queue<byte> m_received = new Queue<byte>();
        /// <summary>
        /// Non-null only between a connect that got a usable target and a disconnect. Reads and
        /// writes check it first.
        /// </summary>
        private ICyUsableTarget m_target;

        public CyBleTransportHandler(ICyBleChannel channel, CyBleOptions options)
        {
            m_channel = channel;
            m_options = options;
        }

        #region IBrinoVexHandler Members

        public BrinoVexOptions Options { get { return m_options; } }
        /// <summary>
        /// Comes from the channel's negotiated value, not from a constant.
        /// </summary>
        public int MaxTransferSize { get { return m_channel.NegotiatedMaxTransferSize; } }
        public int MemoryOffsetSize { get { return 0; } }
        public string SummaryInfo { get { return String.Empty; } }

        public CyErr SetParameter(string protocol, string setting, string value)
        {
            // A channel that cannot be configured gets an error rather than having the setting
            // silently dropped.
            var configurableChannel = m_channel as ICyConfigurableChannel;
            if (configurableChannel == null)
            {
                return new CyErr("Channel is not configurable");
            }
            configurableChannel.SetParameter(protocol, setting, value);
            return CyErr.Ok;
        }

        public virtual CyErr ApplyProperties()
        {
            // Virtual, so a subclass can change how settings reach the channel. ChannelConnect
            // calls it before anything else.
            return m_channel.ApplyBleSettings(m_options.Settings);
        }

        /// <summary>
        /// Applies the settings, then acquires the device selected in the options.
        /// </summary>
        public CyErr ChannelConnect()
        {
            CyErr err = ApplyProperties();
            if (!err.IsOk)
            {
                return new CyErr(string.Format(resource.CommErrConfiguring, err.Message));
            }

            // When nothing is selected, or the selection is not an ICyUsableTarget, the cast gives
            // null and connecting fails.
            m_target = m_options.SelectedTarget as ICyUsableTarget;
            if (m_target == null)
            {
                return new CyErr(resource.CommErrNoConnection);
            }
            // Discards bytes left over from an earlier connection so they are not returned by the
            // next read.
            lock (m_received)
            {
                m_received.Clear();
            }
            // Subscribing before Acquire means notifications that arrive as soon as the target is
            // acquired are already queued.
            m_channel.OnNotificationReceived += Channel_OnNotificationReceived;
            return m_channel.Acquire(m_target);
        }

        public CyErr ChannelDisconnect()
        {
            CyErr err = CyErr.Ok;
            // When not connected, nothing is called and Ok is returned, so a repeated disconnect
            // is harmless.
            if (m_target != null)
            {
                m_channel.OnNotificationReceived -= Channel_OnNotificationReceived;
                err = m_channel.Unacquire(m_target);
                // Cleared even when Unacquire fails, so later reads and writes report no
                // connection.
                m_target = null;
            }
            return err;
        }

        /// <summary>
        /// Waits up to the very long command timeout for size bytes of notified data.
        /// </summary>
        public CyErr ReadData(int addr, int size, ref byte[] data)
        {
            if (m_target == null)
            {
                return new CyErr(resource.CommErrNoConnection);
            }
            lock (m_received)
            {
                // The deadline is fixed once. After a wake-up that brings too few bytes, the loop
                // waits only for the time remaining. For example, if 10 bytes are wanted and 4
                // arrive, the loop waits again with a shorter span.
                DateTime end = DateTime.Now.AddMilliseconds(CyBleCommandPacket.TIMEOUT_VERY_VERY_LONG);
                while (m_received.Count < size)
                {
                    TimeSpan left = end - DateTime.Now;
                    // Monitor.Wait releases the lock so the handler can enqueue, and it returns
                    // false if the span runs out.
                    if (left <= TimeSpan.Zero || !Monitor.Wait(m_received, left))
                    {
                        return new CyErr("Timed out waiting for BLE data.");
                    }
                }
                // Exactly size bytes are taken; any extra stays queued for the next read. data
                // must have room for size bytes.
                for (int i = 0; i < size; i++)
                {
                    data[i] = m_received.Dequeue();
                }
            }
            return CyErr.Ok;
        }

        public CyErr WriteData(int addr, byte[] data)
        {
            if (m_target == null)
            {
                return new CyErr(resource.CommErrNoConnection);
            }
            return m_channel.SendPacket(data);
        }

        #endregion

        private void Channel_OnNotificationReceived(object sender, CyBleEventPacket e)
        {
            // Events other than characteristic value notifications are ignored.
            var notification = e as CyBleEvtCharacteristicValueNotification;
            if (notification != null)
            {
                lock (m_received)
                {
                    foreach (byte b in notification.Value)
                    {
                        m_received.Enqueue(b);
                    }
                    // The pulse comes after the whole value is queued. PulseAll wakes every
                    // waiting reader, and each one rechecks the count.
                    Monitor.PulseAll(m_received);
                }
            }
        }
    }
}
