/*
 * Pairs one channel with one debug protocol and exposes operations for that pair.
 * CreateTranportFromChannel produces a port for each protocol the channel lists that the caller
 * also supports. Each port can then build a protocol-specific transport handler from settings,
 * test itself against a protocol filter, and pass acquire, release and status requests on to its
 * channel. Two ports are equal when they hold the same channel reference and the same protocol.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorleNo.Common.Transport.DataTransfer;
using NorleNo.JalneMex;
using NorleNo.Common.Transport.Settings;

namespace NorleNo.Common.Transport
{
    /// <summary>
    /// A logical grouping differentiated by channel and protocol.
    /// </summary>
    public class CyPort
    {
        #region Properties
        private readonly IBrinoVexChannel m_channel;
        private readonly CyAutoDbgProtocol m_protocol;
        /// <summary>
        /// Channel name, a dash, then the protocol enum's name; a channel called A gives "A -
        /// PROTOCOL_SPI".
        /// </summary>
        public String Name
        {
            get
            {
                return m_channel.Name + " - " + m_protocol;
            }
        }
        public IBrinoVexChannel Channel
        {
            get { return m_channel; }
        }
        public CyAutoDbgProtocol Protocol
        {
            get { return m_protocol; }
        }
        #endregion

        /// <summary>
        /// This creates the various programming ports that are allowed for a given channel.
        /// A channel will know what types of protocols it supports; only those that are also
        /// in the supplied collection produce a port.
        /// </summary>
        public static IEnumerable<CyPort> CreateTranportFromChannel(IBrinoVexChannel channel, ICollection<CyAutoDbgProtocol> supportedProtocol)
        {
            // Runs lazily through yield, so channel.SupportedTransferTypes is read only when the
            // result is enumerated, and again on every fresh enumeration. Ports come out in the
            // channel's order.
            foreach (CyAutoDbgProtocol protocol in channel.SupportedTransferTypes)
            {
                if (supportedProtocol.Contains(protocol))
                {
                    yield return new CyPort(channel, protocol);
                }
            }
        }

        public CyPort(IBrinoVexChannel channel, CyAutoDbgProtocol protocol)
        {
            m_channel = channel;
            m_protocol = protocol;
        }

        /// <summary>
        /// Returns null unless the channel implements the interface for this port's protocol and
        /// the settings object is of the matching settings type; a UART port, for example, needs
        /// both ICySerialChannel and ICySerialSettings.
        /// </summary>
        public IBrinoVexHandler CreateTransportHandler(IBrinoVexSettings settings)
        {
            IBrinoVexHandler rv = null;
            switch (m_protocol)
            {
                case CyAutoDbgProtocol.PROTOCOL_I2C:
                    if (m_channel is ICyI2cChannel && settings is ICyI2cSettings)
                    {
                        rv = (m_channel as ICyI2cChannel).GetTransportHandler(settings as ICyI2cSettings);
                    }
                    break;
                case CyAutoDbgProtocol.PROTOCOL_SPI:
                    if (m_channel is ICySpiChannel && settings is ICySpiSettings)
                    {
                        rv = (m_channel as ICySpiChannel).GetTransportHandler(settings as ICySpiSettings);
                    }
                    break;
                case CyAutoDbgProtocol.PROTOCOL_USB:
                    if (m_channel is ICyUsbChannel && settings is ICyUsbSettings)
                    {
                        rv = (m_channel as ICyUsbChannel).GetTransportHandler(settings as ICyUsbSettings);
                    }
                    break;
                case CyAutoDbgProtocol.PROTOCOL_UART:
                    if (m_channel is ICySerialChannel && settings is ICySerialSettings)
                    {
                        rv = (m_channel as ICySerialChannel).GetTransportHandler(settings as ICySerialSettings);
                    }
                    break;
                case CyAutoDbgProtocol.PROTOCOL_BLE:
                    if (m_channel is ICyBleChannel && settings is ICyBleSettings)
                    {
                        rv = (m_channel as ICyBleChannel).GetTransportHandler(settings as ICyBleSettings);
                    }
                    break;
                default:
                    break;
            }
            return rv;
        }
        
        /// <summary>
        /// Asks the channel for its full report rather than the version-only form.
        /// </summary>
        public string GetStatusReport()
        {
            return m_channel.GetStatusReport(justVersion: false);
        }
        /// <summary>
        /// Both acquire and release go straight to the channel, so they act on the one channel
        /// object that every port built from it shares.
        /// </summary>
        public NorleNo.Common.Base.CyErr UnacquireChannel()
        {
            return m_channel.UnacquireChannel();
        }
        public NorleNo.Common.Base.CyErr AcquireChannel()
        {
            return m_channel.AcquireChannel();
        }

        /// <summary>
        /// Non-USB protocols simply return the filter's show flag for that protocol. For USB, the
        /// port matches if any ICyUsbTarget on the channel passes; a channel with no such target
        /// never matches, even when FilterShowUsb is set.
        /// </summary>
        public bool MatchFilter(ICyProtocolFilterSetting filter)
        {
            bool rv = false;
            switch(m_protocol)
            {
                case CyAutoDbgProtocol.PROTOCOL_I2C:
                    rv |= filter.FilterShowI2c;
                    break;
                case CyAutoDbgProtocol.PROTOCOL_SPI:
                    rv |= filter.FilterShowSpi;
                    break;
                case CyAutoDbgProtocol.PROTOCOL_USB:
                    uint outValue;
                    foreach (IBrinoVexTarget target in m_channel.Targets)
                    {
                        ICyUsbTarget t = target as ICyUsbTarget;
                        if (null != t)
                        {
                            bool usbResult = filter.FilterShowUsb;
                            // PID and VID filters are hex text without a prefix, so "0x" is added
                            // before parsing; a PID filter of "1A2B" keeps the result true only
                            // for a target whose ProductID is 0x1A2B. An empty filter skips its
                            // check.
                            if (!String.IsNullOrEmpty(filter.FilterUsbPid))
                            {
                                NorleNo.Common.Base.CyBasic.ParseUnsignedIntegerStrict("0x" + filter.FilterUsbPid, out outValue);
                                usbResult &= (outValue == t.ProductID);
                            }
                            if (!String.IsNullOrEmpty(filter.FilterUsbVid))
                            {
                                NorleNo.Common.Base.CyBasic.ParseUnsignedIntegerStrict("0x" + filter.FilterUsbVid, out outValue);
                                usbResult &= (outValue == t.VendorID);
                            }
                            // OR across the targets: one passing target is enough.
                            rv |= usbResult;
                        }
                    }
                    break;
                case CyAutoDbgProtocol.PROTOCOL_UART:
                    rv |= filter.FilterShowUart;
                    break;
                case CyAutoDbgProtocol.PROTOCOL_BLE:
                    rv |= filter.FilterShowBle;
                    break;
                default:
                    break;
            }
            return rv;
        }

        public override bool Equals(object other)
        {
            CyPort p = other as CyPort;
            // The channel is compared by reference, because == on an interface-typed value uses no
            // overloaded comparison.
            return null != p && m_channel == p.m_channel && m_protocol == p.m_protocol;
        }

        public override int GetHashCode()
        {
            // Combines the same two values that Equals compares, so equal ports hash alike.
            return m_channel.GetHashCode() ^ m_protocol.GetHashCode();
        }
    }
}
