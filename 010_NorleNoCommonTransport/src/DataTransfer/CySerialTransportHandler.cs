/*
 * Adapts a serial channel to the IBrinoVexHandler interface. SetParameter turns name/value strings
 * into changes on the handler's CySerialOptions, and ApplyProperties pushes the separate settings
 * object to the channel. ChannelConnect must run before any transfer: it picks the channel's first
 * target, applies the settings and acquires that target. ChannelDisconnect releases the target
 * again. ReadData and WriteData each wrap one buffer in a CySerialPacket and hand it to the
 * channel's SendPacket.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using NorleNo.Common.Base;
using NorleNo.Common.Transport;
using NorleNo.Common.Transport.GUI;
using NorleNo.Common.Transport.Settings;

namespace NorleNo.Common.Transport.DataTransfer
{
    public class CySerialTransportHandler : IBrinoVexHandler
    {
        /// <summary>
        /// Reported as MaxTransferSize; ReadData and WriteData send whatever size they are given as
        /// a single packet.
        /// </summary>
        const int MAX_TRANSFER_DATA = 32;
        #region Class Data
        private ICySerialChannel m_channel;
        private BrinoVexOptions m_options;

        /// <summary>
        /// Set by ChannelConnect and checked for null by ChannelDisconnect, so disconnecting before
        /// any connect returns OK without touching the channel.
        /// </summary>
        private ICySerialTarget m_target;

        private ICySerialSettings m_settings;

        #endregion
        #region Properties
        public BrinoVexOptions Options
        {
            get { return m_options; }
        }
        #endregion

        public int MaxTransferSize
        {
            get { return MAX_TRANSFER_DATA; }
        }

        public int MemoryOffsetSize
        {
            get { return 0; }
        }

        public string SummaryInfo
        {
            get { return string.Empty; }
        }

        #region Constructor
        /// <summary>
        /// Options are stored as the base BrinoVexOptions type. SetParameter changes serial
        /// settings only when they are actually CySerialOptions.
        /// </summary>
        public CySerialTransportHandler(ICySerialChannel channel, ICySerialSettings settings, CySerialOptions options)
        {
            m_channel = channel;
            m_options = options;
            m_settings = settings;
        }

        /// <summary>
        /// Builds the options from the same settings object and passes err through to the
        /// CySerialOptions constructor.
        /// </summary>
        public CySerialTransportHandler(ICySerialChannel channel, ICySerialSettings settings, CyErr err) :
            this(channel, settings, new CySerialOptions(settings, err))
        {
        }

        #endregion

        #region IBrinoVexHandler Members

        public CyErr SetParameter(string protocol, string setting, string value)
        {
            CyErr err;

            int intValue;
            // The value is parsed before the options type is checked, so when both fail the
            // returned error is the later "No Serial Option" message.
            if (CyBasic.ParseIntegerStrict(value, out intValue))
            {
                err = CyErr.Ok;
            }
            else
            {
                err = new CyErr("Failed to parse to int");
            }

            CySerialOptions serialOptions = m_options as CySerialOptions;
            if (serialOptions == null)
            {
                err = new CyErr("No Serial Option");
            }

            if (err.IsOk)
            {
                switch (setting)
                {
                    // Values are raw integers. Stop bits and parity are cast straight to the
                    // System.IO.Ports enums, so "1" for uartStopBits gives StopBits.One and "2"
                    // for uartParity gives Parity.Even.
                    case "uartBaud":
                        serialOptions.Baud = intValue;
                        break;
                    case "uartDataBits":
                        serialOptions.DataBits = intValue;
                        break;
                    case "uartStopBits":
                        serialOptions.StopBits = (System.IO.Ports.StopBits)intValue;
                        break;
                    case "uartParity":
                        serialOptions.Parity = (System.IO.Ports.Parity)intValue;
                        break;
                    // An unknown setting name returns an error and leaves the options unchanged.
                    default:
                        err = new CyErr("Not a valid serial setting");
                        break;
                }
            }

            return err;
        }

        public virtual CyErr ApplyProperties()
        {
            // Sends m_settings, not the options object that SetParameter edits, to the channel.
            return m_channel.ApplySerialSettings(m_settings);
        }

        public CyErr ChannelConnect()
        {
            CyErr err = CyErr.Ok;

            // The target is chosen before anything else so that Acquire and a later
            // ChannelDisconnect both work on the same target; each later step runs only if the one
            // before returned OK.
            m_target = GetTarget(m_channel);

            if (err.IsOK)
            {
                err = ApplyProperties();
            }

            if (err.IsOK)
            {
                err = m_channel.Acquire(m_target);
            }

            return err;
        }

        public CyErr ChannelDisconnect()
        {
            CyErr err = CyErr.OK;
            if (m_target != null)
            {
                err = m_channel.Unacquire(m_target);
            }
            return err;
        }

        public CyErr ReadData(int addr, int size, ref byte[] data)
        {
            // The packet is created with the requested size and filled by SendPacket. The copy
            // runs even if SendPacket fails, and data must hold at least size bytes or Array.Copy
            // throws.
            CySerialPacket packet = new CySerialPacket(size);
            CyErr err = m_channel.SendPacket(packet);
            Array.Copy(packet.Data, 0, data, 0, size);
            return err;
        }

        public CyErr WriteData(int addr, byte[] data)
        {
            CySerialPacket packet = new CySerialPacket(data);
            return m_channel.SendPacket(packet);
        }

        #endregion

        private static ICySerialTarget GetTarget(ICySerialChannel channel)
        {
            // Takes the first target the channel enumerates.
            IEnumerator<IBrinoVexTarget> target = channel.Targets.GetEnumerator();
            target.MoveNext();
            return (ICySerialTarget)target.Current;
        }
    }
}
