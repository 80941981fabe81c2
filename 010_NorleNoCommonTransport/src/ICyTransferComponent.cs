/*
 * Holds a set of transport packet and target types. These are a placeholder target for an
 * unrecognised silicon ID, decoding of SWV time-stamp packets from a byte vector, and BLE
 * parameter, event and command packets. Each BLE event class builds its base packet from the same
 * values it stores, in a fixed field order, and its static Parse reads the fields back in that
 * order inside a lambda handed to CyBleEventPacket.Parse. Scan parameters serialise advertisement
 * data as length-type-data records and read them back the same way. Command classes only pass a
 * category, a number, an opcode and their parameters to CyBleCommandPacket.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO.Ports;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Containers;
using NorleNo.Common.Transport.DataTransfer;
using NorleNo.Common.Transport.GUI;
using NorleNo.Common.Transport.Settings;

namespace NorleNo.Common.Transport
{
    /// <summary>
    /// Stands in for a target whose silicon ID is not recognised. It can be shown to the user but
    /// is reported as unusable.
    /// </summary>
    public class CyUnknownTarget : IBrinoVexTarget
    {
        public string DisplayName
        {
            // Formats the ID as lowercase hex with a 0x prefix, so an ID of 6699 becomes "0x1a2b"
            // before being placed into the resource text.
            get { return string.Format(resource.UnknownTargetName, "0x" + SiliconID.ToString("x")); }
        }

        public string Description
        {
            get { return resource.UnknownTargetDesc; }
        }

        public string Serialize
        {
            get { return string.Empty; }
        }
    
        public IBrinoVexChannel Channel { get; private set; }
        public uint SiliconID { get; private set; }
        public bool CanUse
        {
            // The setter ignores its value, so CanUse reads false no matter what is assigned.
            set { }
            get { return false; }
        }
        public CyUnknownTarget(uint siliconId, IBrinoVexChannel channel)
        {
            SiliconID = siliconId;
            Channel = channel;
        }

    }

    /// <summary>
    /// Wraps raw bytes as a packet parameter when no typed parameter class applies.
    /// </summary>
    public class CyUnknownParameters : ICyBlePacketParam
    {
        private readonly byte[] Data;

        public CyUnknownParameters(byte[] data)
        {
            Data = data;
        }

        public byte[] GetBytes()
        {
            // Returns the stored array itself, so the caller and this object share the same bytes.
            return Data;
        }
    }

    /// <summary>
    /// Base for SWV packets. It keeps the raw bytes the packet was decoded from together with its
    /// kind, and the debugger shows only the kind.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("{Type}")]
    public abstract class CySwvPacket
    {
        public enum CySwvPacketType
        {
            SYNCHRONIZATION,
            OVERFLOW,
            TIME_STAMP,
            RESERVED,
            SWIT
        }

        /// <summary>
        /// The top bit of each byte marks that another byte follows. Mask and expected value are
        /// the same, so a byte continues exactly when (b &amp; mask) == CONTINUATION.
        /// </summary>
        protected const byte CONTINUATION_MASK = 0x80;
        protected const byte CONTINUATION = 0x80;

        protected const int NIBBLE_SIZE = 4;

        public readonly byte[] Data;

        public readonly CySwvPacketType Type;

        internal CySwvPacket(byte[] data, CySwvPacketType type)
        {
            Data = data;
            Type = type;
        }
    }

    /// <summary>
    /// Time-stamp packet. It has a header byte whose low nibble is zero, up to four continuation
    /// bytes, and a value built from 7-bit groups.
    /// </summary>
    public class CySwvTimeStampPacket : CySwvPacket
    {
        public enum CyTCControl
        {
            RESERVED = 0,
            ITM_SYNCHRONOUS = 1,
            ITM_OVERFLOW = 2,
            ITM_DELAYED = 3,
            PACKET_DELAYED = 4,
            PACKET_TC_DELAYED = 5,
        }

        #region static members

        private const byte CONTROL_MASK = 0x70;
        private const byte HEADER_MASK = 0x0F;
        private const byte HEADER = 0x00;

        /// <summary>
        /// Returns false without consuming anything when the vector is empty, the header's low
        /// nibble is not zero, or no byte with a clear top bit appears within the first five bytes
        /// or before the data runs out.
        /// </summary>
        public static bool TryParse(CyVector<byte> data, out CySwvPacket packet)
        {
            byte[] packetData = null;
            if (data.Count > 0 && (data[0] & HEADER_MASK) == HEADER)
            {
                int index = 0;
                // The search stops at the first byte with the top bit clear, and that byte ends
                // the packet. For bytes C0 05 77, byte 0 continues and byte 1 does not, so the
                // packet is C0 05.
                while (packetData == null && index < 5 && index < data.Count)
                {
                    if ((data[index] & CONTINUATION_MASK) == 0)
                    {
                        packetData = data.GetRange(0, index + 1).ToArray();
                    }
                    index++;
                }
            }
            packet = (packetData != null) ? new CySwvTimeStampPacket(packetData) : null;
            return packet != null;
        }

        #endregion

        public readonly byte[] Value;

        public readonly CyTCControl Control;

        public readonly uint TimeStamp;

        /// <summary>
        /// Value gets every byte after the header; a one-byte packet leaves Value empty.
        /// </summary>
        public CySwvTimeStampPacket(byte[] data) : base(data, CySwvPacketType.TIME_STAMP)
        {
            Value = new byte[data.Length - 1];
            Array.Copy(data, 1, Value, 0, Value.Length);

            // Bits 4 to 6 of the header select the control kind, and the table used depends on
            // whether the header itself has the continuation bit set.
            byte control = (byte)((data[0] & CONTROL_MASK) >> NIBBLE_SIZE);
            if ((data[0] & CONTINUATION_MASK) == CONTINUATION)
            {
                switch (control)
                {
                    case 0x04:
                        Control = CyTCControl.ITM_SYNCHRONOUS;
                        break;
                    case 0x05:
                        Control = CyTCControl.ITM_DELAYED;
                        break;
                    case 0x06:
                        Control = CyTCControl.PACKET_DELAYED;
                        break;
                    case 0x07:
                        Control = CyTCControl.PACKET_TC_DELAYED;
                        break;
                    default:
                        Control = CyTCControl.RESERVED;
                        break;
                }
            }
            else
            {
                switch (control)
                {
                    case 0x00:
                        Control = CyTCControl.RESERVED;
                        break;
                    case 0x07:
                        Control = CyTCControl.ITM_OVERFLOW;
                        break;
                    default:
                        Control = CyTCControl.ITM_SYNCHRONOUS;
                        break;
                }

            }
            // The header supplies the lowest three bits, and each following byte adds seven more
            // above them. For C0 05 that gives (0xC0 >> 4) & 7 = 4, then 5 << 3 = 40, so TimeStamp
            // is 44. TryParse caps packets at five bytes, or 3 + 4 * 7 = 31 bits, which fits in a
            // uint.
            int bitsWritten = 3;
            TimeStamp = (uint)((data[0] >> NIBBLE_SIZE) & 0x07);
            for (int index = 1; index < data.Length; index++)
            {
                // Only the low seven bits of each byte are taken, so the continuation bit never
                // leaks into the value.
                TimeStamp |= ((uint)data[index] & 0x7F) << bitsWritten;
                bitsWritten += 7;
            }
        }

        public override string ToString()
        {
            return string.Format("Time Stamp: {0} {1}", Control.ToString(), TimeStamp.ToString());
        }
    }

    public class CyIsspPacket
    {
    }

    public class CyBlePacketParamWord : ICyBlePacketParam
    {
        public const int SIZE = 2;

        public readonly ushort Value;

        public CyBlePacketParamWord(ushort value)
        {
            Value = value;
        }

        public byte[] GetBytes()
        {
            // Returns two bytes in the machine order reported by BitConverter.IsLittleEndian.
            return BitConverter.GetBytes(Value);
        }
    }

    /// <summary>
    /// Scan-report parameter. It holds an event type, peer address, RSSI and a list of
    /// advertisement records, and converts to and from bytes.
    /// </summary>
    public class CyBlePacketParamScan : ICyBlePacketParam
    {
        #region enums

        public enum CyAdvertisementEventType : byte
        {
            CONNECTABLE_UNDIRECTED_ADVERTISING = 0x00,
            CONNECTABLE_DIRECTED_ADVERTISING = 0x01,
            SCANNABLE_UNDIRECTED_ADVERTISING = 0x02,
            NON_CONNECTABLE_UNDIRECTED_ADVERTISING = 0x03,
            SCAN_RESPONSE = 0x04,
            UNKNOWN = 0xFF
        }

        public enum CyBleADType : byte
        {
            FLAGS = 0x01,
            INCOMPLETE_16_BIT_SERVICE_UUID = 0x02,
            COMPLETE_16_BIT_SERVICE_UUID = 0x03,
            INCOMPLETE_32_BIT_SERVICE_UUID = 0x04,
            COMPLETE_32_BIT_SERVICE_UUID = 0x05,
            INCOMPLETE_128_BIT_SERVICE_UUID = 0x06,
            COMPLETE_128_BIT_SERVICE_UUID = 0x07,
            SHORTENED_LOCAL_NAME = 0x08,
            COMPLETE_LOCAL_NAME = 0x09,
            TX_POWER_LEVEL = 0x0A,
            DEVICE_ID = 0x10,
            SLAVE_CONNECTION_INTERVAL_RANGE = 0x12,
            SERVICE_SOLICITATION_16_BIT_UUID = 0x14,
            SERVICE_SOLICITATION_32_BIT_UUID = 0x1f,
            SERVICE_SOLICITATION_128_BIT_UUID = 0x15,
            SERVICE_DATA_16_BIT_UUID = 0x16,
            PUBLIC_TARGET_ADDRESS = 0x17,
            RANDOM_ADDRESS = 0x18,
            APPEARANCE = 0x19,
            ADVERTISING_INTERVAL = 0x1A,
            LE_BLUETOOTH_DEVICE_ADDRESS = 0x1B,
            LE_ROLE = 0x1C,
            SERVICE_DATA_32_BIT_UUID = 0x20,
            SERVICE_DATA_128_BIT_UUID = 0x21,
            MANUFACTURER_SPECIFIC_DATA = 0xff,
        }

        #endregion

        public class AdvertisementDataItem
        {
            public readonly CyBleADType Type;

            public readonly byte[] Data;

            public AdvertisementDataItem(CyBleADType type, byte[] data)
            {
                Type = type;
                Data = data;
            }

            /// <summary>
            /// Emits one record as a length byte, a type byte and the data. The length counts the
            /// type byte too, so a 3-byte COMPLETE_LOCAL_NAME becomes 04 09 d0 d1 d2.
            /// </summary>
            public byte[] GetBytes()
            {
                byte[] retVal = new byte[Data.Length + 2];
                retVal[0] = (byte)(Data.Length + 1);
                retVal[1] = (byte)Type;
                Array.Copy(Data, 0, retVal, 2, Data.Length);
                return retVal;
            }
        }

        private const int BASE_SIZE = 3;

        public readonly CyAdvertisementEventType AdvEventType;

        public readonly CyBlePacketParamAddr PeerBDAddr;

        public readonly byte Rssi;

        public readonly AdvertisementDataItem[] AdvertisementData;

        /// <summary>
        /// Sums each record's data plus its length and type bytes, which equals the total size that
        /// AdvertisementDataItem.GetBytes produces for all records.
        /// </summary>
        private int AdvertisementDataLength
        {
            get
            {
                int retVal = 0;
                foreach (AdvertisementDataItem data in AdvertisementData)
                {
                    retVal += data.Data.Length + 2;
                }
                return retVal;
            }
        }

        public int Size
        {
            // Counts ten fixed bytes ahead of the advertisement records.
            get { return 10 + AdvertisementDataLength; }
        }

        public CyBlePacketParamScan(CyAdvertisementEventType advEventType, CyBlePacketParamAddr peerBDAddr, byte rssi, AdvertisementDataItem[] data)
        {
            AdvEventType = advEventType;
            PeerBDAddr = peerBDAddr;
            Rssi = rssi;
            AdvertisementData = data;
        }

        /// <summary>
        /// Layout is the event type byte, the address bytes, the RSSI byte, a single total-length
        /// byte, then each record in list order.
        /// </summary>
        public byte[] GetBytes()
        {
            byte[] peerBDAddr = PeerBDAddr.GetBytes();
            ushort length = (ushort)AdvertisementDataLength;

            // BASE_SIZE covers the event type, RSSI and length bytes that surround the address.
            byte[] retVal = new byte[BASE_SIZE + peerBDAddr.Length + length];
            retVal[0] = (byte)AdvEventType;
            Array.Copy(peerBDAddr, 0, retVal, 1, peerBDAddr.Length);
            retVal[1 + peerBDAddr.Length] = Rssi;
            retVal[2 + peerBDAddr.Length] = (byte)length;

            int index = BASE_SIZE + peerBDAddr.Length;
            foreach (AdvertisementDataItem data in AdvertisementData)
            {
                byte[] dataArray = data.GetBytes();
                Array.Copy(dataArray, 0, retVal, index, dataArray.Length);
                index += dataArray.Length;
            }

            return retVal;
        }

        /// <summary>
        /// Reads the fields in the order GetBytes writes them. The length byte bounds how many
        /// record bytes are consumed, not how many records there are.
        /// </summary>
        public static CyBlePacketParamScan Parse(CyByteStream bytes)
        {
            CyAdvertisementEventType advEventType = (CyAdvertisementEventType)bytes.ExtractUInt8();
            CyBlePacketParamAddr peerBDAddr = CyBlePacketParamAddr.Parse(bytes);
            byte rssi = bytes.ExtractUInt8();
            byte length = bytes.ExtractUInt8();

            List<AdvertisementDataItem> advDataItems = new List<AdvertisementDataItem>();
            // Each record uses len + 1 bytes: its length byte plus len bytes of type and data. The
            // loop therefore adds len here and one more in its own increment. With length 7 and
            // records of len 3 and len 2, index goes 0, 4, 7 and the loop ends.
            for (int index = 0; index < length; index++)
            {
                byte len = bytes.ExtractUInt8();
                CyBleADType adType = (CyBleADType)bytes.ExtractUInt8();
                // len includes the type byte, so the data is one shorter. A len of 0 gives a
                // negative size, and the array creation throws.
                byte[] adData = new byte[len - 1];
                for (int subInd = 0; subInd < adData.Length; subInd++)
                {
                    adData[subInd] = bytes.ExtractUInt8();
                }
                advDataItems.Add(new AdvertisementDataItem(adType, adData));
                index += len;
            }

            return new CyBlePacketParamScan(advEventType, peerBDAddr, rssi, advDataItems.ToArray());
        }
    }

    /// <summary>
    /// Event from the general category. Its parameters are an event code word, a data length word
    /// and the data bytes.
    /// </summary>
    public class CyBleEvtMiscNotification : CyBleEventPacket
    {
        #region enums

        public enum CyBleMiscEventStatusCode : ushort
        {
            HARDWARE_ERROR = 0x0003,
            STACK_BUSY_STATUS = 0x0005,
            GAP_KEYINFO_EXCHANGE_COMPLETE = 0x0024,
            GAP_ENCRYPT_CHANGE = 0x002A,
        }

        #endregion

        public const ushort OPCODE = 0x0404;

        public readonly ushort EventCode;

        public readonly byte[] EventData;

        public CyBleEvtMiscNotification(ushort eventCode, byte[] eventData) :
            base(CyBleCommandCategory.GENERAL, OPCODE, CyBlePacket.GetParams(new CyBlePacketParamWord(eventCode),
            new CyBlePacketParamWord((ushort) eventData.Length), ConvertArray(eventData)))
        {
            EventCode = eventCode;
            EventData = eventData;
        }

        public static CyBleEvtMiscNotification Parse(CyByteStream bytes)
        {
            // Reads the code, then a 16-bit length, then exactly that many data bytes, mirroring
            // the order the constructor hands to the base packet.
            return CyBleEventPacket.Parse<CyBleEvtMiscNotification>(bytes, 4 + 6, OPCODE, (stream, paramBytes) =>
                                                        {
                                                            ushort eventCode = bytes.ExtractUInt16();
                                                            ushort eventLength = bytes.ExtractUInt16();
                                                            byte[] eventData = new byte[eventLength];
                                                            for (int index = 0; index < eventData.Length; index++)
                                                            {
                                                                eventData[index] = bytes.ExtractUInt8();
                                                            }
                                                            return new CyBleEvtMiscNotification(eventCode, eventData);
                                                        });
        }
    }

    /// <summary>
    /// GAP response event whose twelve fields are passed to the base packet and stored in the same
    /// order.
    /// </summary>
    public class CyBleEvtGetConnectionParametersRsp : CyBleEventPacket
    {
        public const ushort OPCODE = 0x0685;

        public readonly ushort CommandOpCode;

        public readonly ushort ConnectionScanInterval;

        public readonly ushort ConnectionScanWindow;

        public readonly CyInitiatorFilterPolicy InitiatorFilterPolicy;

        public readonly CyBlePacketParamAddr PeerBdAddr;

        public readonly CyBlePacketParamAddr.CyBleAutoBdAddrType LocalBDAddrType;

        public readonly ushort ConnectionIntervalMin;

        public readonly ushort ConnectionIntervalMax;

        public readonly ushort SlaveLatency;

        public readonly ushort SupervisionTimeout;

        public readonly ushort MinimumCeLength;

        public readonly ushort MaximumCeLength;


        public CyBleEvtGetConnectionParametersRsp(ushort commandOpCode, ushort connectionScanInterval, ushort connectionScanWindow, CyInitiatorFilterPolicy initiatorFilterPolicy, CyBlePacketParamAddr peerBdAddr, CyBlePacketParamAddr.CyBleAutoBdAddrType localBDAddrType, ushort connectionIntervalMin, ushort connectionIntervalMax, ushort slaveLatency, ushort supervisionTimeout, ushort minimumCeLength, ushort maximumCeLength) :
            base(CyBleCommandCategory.GAP, OPCODE, new CyBlePacketParamWord(commandOpCode),
            new CyBlePacketParamWord(connectionScanInterval), new CyBlePacketParamWord(connectionScanWindow),
            new CyBlePacketParamByte((byte)initiatorFilterPolicy), peerBdAddr, new CyBlePacketParamByte((byte)localBDAddrType),
            new CyBlePacketParamWord(connectionIntervalMin), new CyBlePacketParamWord(connectionIntervalMax),
            new CyBlePacketParamWord(slaveLatency), new CyBlePacketParamWord(supervisionTimeout),
            new CyBlePacketParamWord(minimumCeLength), new CyBlePacketParamWord(maximumCeLength))
        {
            CommandOpCode = commandOpCode;
            ConnectionScanInterval = connectionScanInterval;
            ConnectionScanWindow = connectionScanWindow;
            InitiatorFilterPolicy = initiatorFilterPolicy;
            PeerBdAddr = peerBdAddr;
            LocalBDAddrType = localBDAddrType;
            ConnectionIntervalMin = connectionIntervalMin;
            ConnectionIntervalMax = connectionIntervalMax;
            SlaveLatency = slaveLatency;
            SupervisionTimeout = supervisionTimeout;
            MinimumCeLength = minimumCeLength;
            MaximumCeLength = maximumCeLength;
        }

        public static CyBleEvtGetConnectionParametersRsp Parse(CyByteStream bytes)
        {
            // Fields are read back in the constructor's parameter order, with the peer address
            // read by CyBlePacketParamAddr.Parse between the filter policy and local address type
            // bytes.
            return CyBleEventPacket.Parse<CyBleEvtGetConnectionParametersRsp>(bytes, 1 + 12 + 20, OPCODE, (stream, paramBytes) =>
                                                                     {
                                                                         ushort commandOpCode = bytes.ExtractUInt16();
                                                                         ushort connectionScanInterval = bytes.ExtractUInt16();
                                                                         ushort connectionScanWindow = bytes.ExtractUInt16();
                                                                         CyInitiatorFilterPolicy initiatorFilterPolicy = (CyInitiatorFilterPolicy)bytes.ExtractUInt8();
                                                                         CyBlePacketParamAddr peerBdAddr = CyBlePacketParamAddr.Parse(bytes);
                                                                         CyBlePacketParamAddr.CyBleAutoBdAddrType localBDAddrType = (CyBlePacketParamAddr.CyBleAutoBdAddrType)bytes.ExtractUInt8();
                                                                         ushort connectionIntervalMin = bytes.ExtractUInt16();
                                                                         ushort connectionIntervalMax = bytes.ExtractUInt16();
                                                                         ushort slaveLatency = bytes.ExtractUInt16();
                                                                         ushort supervisionTimeout = bytes.ExtractUInt16();
                                                                         ushort minimumCeLength = bytes.ExtractUInt16();
                                                                         ushort maximumCeLength = bytes.ExtractUInt16();

                                                                         return new CyBleEvtGetConnectionParametersRsp(commandOpCode, connectionScanInterval, connectionScanWindow, initiatorFilterPolicy, peerBdAddr, localBDAddrType, connectionIntervalMin, connectionIntervalMax, slaveLatency, supervisionTimeout, minimumCeLength, maximumCeLength);
                                                                     });
        }
    }

    /// <summary>
    /// GAP notification carrying a connection handle, HCI status and three connection timing words.
    /// </summary>
    public class CyBleEvtCurrentConnectionParametersNotification : CyBleEventPacket
    {
        public const ushort OPCODE = 0x0684;

        public readonly ushort ConnectionHandle;

        public readonly byte HciStatus;

        public readonly ushort ConnectionInterval;

        public readonly ushort ConnectionLatency;

        public readonly ushort SupervisionTimeout;

        public CyBleEvtCurrentConnectionParametersNotification(ushort connectionHandle, byte hciStatus, ushort connectionInterval, ushort connectionLatency, ushort supervisionTimeout) :
            base(CyBleCommandCategory.GAP, OPCODE, new CyBlePacketParamWord(connectionHandle),
            new CyBlePacketParamByte(hciStatus), new CyBlePacketParamWord(connectionInterval),
            new CyBlePacketParamWord(connectionLatency), new CyBlePacketParamWord(supervisionTimeout))
        {
            ConnectionHandle = connectionHandle;
            HciStatus = hciStatus;
            ConnectionInterval = connectionInterval;
            ConnectionLatency = connectionLatency;
            SupervisionTimeout = supervisionTimeout;
        }

        public static CyBleEvtCurrentConnectionParametersNotification Parse(CyByteStream bytes)
        {
            // The size expression evaluates to 15. The lambda reads a word, a byte and three words
            // in the same order the constructor writes them.
            return CyBleEventPacket.Parse<CyBleEvtCurrentConnectionParametersNotification>(bytes, 2 + 1 + 3*2 + 6, OPCODE, (stream, paramBytes) =>
                                                              {
                                                                  ushort connectionHandle = bytes.ExtractUInt16();
                                                                  byte hciStatus = bytes.ExtractUInt8();
                                                                  ushort connectionInterval = bytes.ExtractUInt16();
                                                                  ushort connectionLatency = bytes.ExtractUInt16();
                                                                  ushort supervisionTimeout = bytes.ExtractUInt16();
                                                                  return new CyBleEvtCurrentConnectionParametersNotification(connectionHandle, hciStatus, connectionInterval, connectionLatency, supervisionTimeout);
                                                              });
        }
    }

    /// <summary>
    /// GATT command whose three words go to the base packet in the order connection handle,
    /// attribute handle, offset.
    /// </summary>
    public class CyBleCmdReadLongCharacteristicValue : CyBleCommandPacket
    {
        public const ushort OPCODE = 0xFE08;

        public readonly ushort ConnectionHandle;

        public readonly ushort AttributeHandle;

        public readonly ushort Offset;

        public CyBleCmdReadLongCharacteristicValue(ushort connectionHandle, ushort attributeHandle, ushort offset) :
            base(CyBleCommandCategory.GATT, 5000, OPCODE, 
            new CyBlePacketParamWord(connectionHandle), new CyBlePacketParamWord(attributeHandle), new CyBlePacketParamWord(offset))
        {
            ConnectionHandle = connectionHandle;
            AttributeHandle = attributeHandle;
            Offset = offset;
        }
    }

    public class CyBleCmdGetLocalBDAddr : CyBleCommandPacket
    {
        public const ushort OPCODE = 0xFE82;

        /// <summary>
        /// The only parameter is the address type, sent as one byte.
        /// </summary>
        public CyBleCmdGetLocalBDAddr(CyBlePacketParamAddr.CyBleAutoBdAddrType type) : base(CyBleCommandCategory.GAP, 2000, OPCODE, new CyBlePacketParamByte((byte)type))
        {
        }
    }

    public class CyBleCmdGetCurrentGapRole : CyBleCommandPacket
    {
        public const ushort OPCODE = 0xFC04;

        /// <summary>
        /// Sends the opcode with no parameters.
        /// </summary>
        public CyBleCmdGetCurrentGapRole() : base(CyBleCommandCategory.GENERAL, 1000, OPCODE)
        {
        }
    }

    public class CyBleCmdCbfcSendDisconnect : CyBleCommandPacket
    {
        public const ushort OPCODE = 0xFD06;

        public readonly ushort LocalCID;

        /// <summary>
        /// The local channel ID is the sole parameter, sent as one word.
        /// </summary>
        public CyBleCmdCbfcSendDisconnect(ushort localCID) :
            base(CyBleCommandCategory.L2CAP, 0, OPCODE, new CyBlePacketParamWord(localCID))
        {
            LocalCID = localCID;
        }
    }

    public class CyBleCmdAddDeviceToWhiteList : CyBleCommandPacket
    {
        public const ushort OPCODE = 0xFE90;

        public readonly CyBlePacketParamAddr PeerBDAddr;

        /// <summary>
        /// The peer address object is itself the parameter, so its own GetBytes decides the encoded
        /// bytes.
        /// </summary>
        public CyBleCmdAddDeviceToWhiteList(CyBlePacketParamAddr peerBDAddr) :
            base(CyBleCommandCategory.GAP, 2000, OPCODE, peerBDAddr)
        {
            PeerBDAddr = peerBDAddr;
        }
    }
}
