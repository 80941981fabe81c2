/*
 * Builds and parses framed BLE command and event packets. A packet holds a two-byte header that
 * marks it as a command or an event, an opcode and a list of parameters. GetBytes writes them out
 * with a 16-bit length field patched in at the end, and the helper methods flatten fixed
 * parameters and arrays into one parameter list. Event types rebuild themselves through the shared
 * generic Parse, which checks the header, length and expected opcode inside a stream transaction
 * and hands the remaining bytes to a per-type reader. Command types add a timeout and a slot for
 * the events that answer them.
 */
using System.Collections.Generic;
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
    public class CyBlePacket : System.EventArgs
    {
        /// <summary>
        /// A packet with no parameters is exactly six bytes long. Both GetBytes and the parsers
        /// subtract this value, or this value less the two opcode bytes, to find the counted
        /// length.
        /// </summary>
        protected const int MIN_PACKET_SIZE = 6; //2(header) + 2(# bytes) + 2(opcode)

        /// <summary>
        /// Timeout of the GATT operations, in milliseconds.
        /// </summary>
        public const int DEFAULT_OPERATION_TIMEOUT = 5000;

        /// <summary>
        /// The header value decides the packet kind: IsCommand compares against the command header,
        /// so any other value reads as an event.
        /// </summary>
        public const ushort GALDENIA_EVENT_HEADER = 0xA7BD;
        public const ushort GALDENIA_COMMAND_HEADER = 0x5943;

        public readonly ushort GaldeniaHeader;
        public readonly CyBleCommandCategory Category;
        public readonly ushort OpCode;
        public readonly ICyBlePacketParam[] Params;

        public bool IsCommand
        {
            get { return this.GaldeniaHeader == GALDENIA_COMMAND_HEADER; }
        }

        /// <summary>
        /// The params array lets callers pass parameters one by one or as a prepared array, such as
        /// one built by GetParams; the array is stored as given.
        /// </summary>
        public CyBlePacket(bool isCommand, CyBleCommandCategory category,
            ushort opCode, params ICyBlePacketParam[] parameters)
        {
            this.GaldeniaHeader = isCommand ? GALDENIA_COMMAND_HEADER : GALDENIA_EVENT_HEADER;
            this.Category = category;
            this.OpCode = opCode;
            this.Params = parameters;
        }

        /// <summary>
        /// A command is laid out as header, opcode, length, parameters, and an event as header,
        /// length, opcode, parameters, with the header and opcode in host byte order from
        /// BitConverter. Two zero bytes hold the length's place until every parameter is appended.
        /// The length counts only parameter bytes for a command, but opcode plus parameters for an
        /// event, so six-byte framing plus two parameter bytes gives length 2 at offsets 4 and 5
        /// for a command and length 4 at offsets 2 and 3 for an event.
        /// </summary>
        public byte[] GetBytes()
        {
            var bytes = new List<byte>();

            bytes.AddRange(System.BitConverter.GetBytes(this.GaldeniaHeader));
            if (this.IsCommand)
            {
                bytes.AddRange(System.BitConverter.GetBytes(this.OpCode));
            }

            //Data Length
            bytes.Add(0);
            bytes.Add(0);

            if (this.IsCommand == false)
            {
                bytes.AddRange(System.BitConverter.GetBytes(this.OpCode));
            }

            foreach (ICyBlePacketParam param in this.Params)
            {
                bytes.AddRange(param.GetBytes());
            }

            //Get the length and correct the array value.
            ushort dataLen = (ushort)(bytes.Count - (this.IsCommand ? MIN_PACKET_SIZE : (MIN_PACKET_SIZE - 2)));
            // The length is stored low byte first over the placeholders; because of the cast to
            // ushort, a body above 65535 bytes keeps only its low 16 bits.
            bytes[this.IsCommand ? 4 : 2] = (byte)(dataLen);
            bytes[this.IsCommand ? 5 : 3] = (byte)(dataLen >> 8);

            return bytes.ToArray();
        }

        /// <summary>
        /// Wraps each byte as its own parameter, keeping order; an empty array gives an empty
        /// parameter list.
        /// </summary>
        protected static ICyBlePacketParam[] ConvertArray(byte[] data)
        {
            var p = new ICyBlePacketParam[data.Length];
            for (int i = 0; i < data.Length; ++i)
            {
                p[i] = new CyBlePacketParamByte(data[i]);
            }

            return p;
        }

        /// <summary>
        /// Works like the byte overload but wraps each value as a 16-bit word parameter.
        /// </summary>
        protected static ICyBlePacketParam[] ConvertArray(ushort[] data)
        {
            var p = new ICyBlePacketParam[data.Length];
            for (int i = 0; i < data.Length; ++i)
            {
                p[i] = new CyBlePacketParamWord(data[i]);
            }

            return p;
        }

        /// <summary>
        /// Each of these overloads puts the fixed parameters first and appends the array after
        /// them, so the result has the fixed count plus the array length.
        /// </summary>
        protected static ICyBlePacketParam[] GetParams(ICyBlePacketParam one, ICyBlePacketParam[] data)
        {
            var p = new ICyBlePacketParam[1 + data.Length];
            p[0] = one;

            for (int i = 0; i < data.Length; ++i)
            {
                p[1 + i] = data[i];
            }

            return p;
        }

        protected static ICyBlePacketParam[] GetParams(ICyBlePacketParam one, ICyBlePacketParam two, ICyBlePacketParam[] data)
        {
            var p = new ICyBlePacketParam[2 + data.Length];
            p[0] = one;
            p[1] = two;

            for (int i = 0; i < data.Length; ++i)
            {
                p[2 + i] = data[i];
            }

            return p;
        }

        protected static ICyBlePacketParam[] GetParams(ICyBlePacketParam one, ICyBlePacketParam two, ICyBlePacketParam three, ICyBlePacketParam[] data)
        {
            var p = new ICyBlePacketParam[3 + data.Length];
            p[0] = one;
            p[1] = two;
            p[2] = three;

            for (int i = 0; i < data.Length; ++i)
            {
                p[3 + i] = data[i];
            }

            return p;
        }

        protected static ICyBlePacketParam[] GetParams(ICyBlePacketParam one, ICyBlePacketParam two, ICyBlePacketParam three, ICyBlePacketParam four, ICyBlePacketParam[] data)
        {
            var p = new ICyBlePacketParam[4 + data.Length];
            p[0] = one;
            p[1] = two;
            p[2] = three;
            p[3] = four;

            for (int i = 0; i < data.Length; ++i)
            {
                p[4 + i] = data[i];
            }

            return p;
        }

        /// <summary>
        /// Interleaves one array between fixed parameters: one, two, then data1, then three, then
        /// data2. With data1 of length 2 and data2 of length 1, three lands at index 4 and data2 at
        /// index 5 of a six-element list.
        /// </summary>
        protected static ICyBlePacketParam[] GetParams(ICyBlePacketParam one, ICyBlePacketParam two, ICyBlePacketParam[] data1, ICyBlePacketParam three, ICyBlePacketParam[] data2)
        {
            var p = new ICyBlePacketParam[3 + data1.Length + data2.Length];
            p[0] = one;
            p[1] = two;

            for (int i = 0; i < data1.Length; ++i)
            {
                p[2 + i] = data1[i];
            }
            p[2 + data1.Length] = three;

            for (int i = 0; i < data2.Length; ++i)
            {
                p[3 + data1.Length + i] = data2[i];
            }

            return p;
        }
    }

    /// <summary>
    /// An event built here gets the event header; received events are rebuilt through the Parse
    /// methods of the subclasses.
    /// </summary>
    public class CyBleEventPacket : CyBlePacket
    {
        public CyBleEventPacket(CyBleCommandCategory category, ushort opCode, params ICyBlePacketParam[] parameters)
            : base(false, category, opCode, parameters)
        {
        }

        /// <summary>
        /// minSize is the full packet size including the six framing bytes. The reader func gets
        /// the stream positioned on the first parameter, plus the length field value, which still
        /// counts the two opcode bytes. When the header, length or opcode do not match, or the
        /// reader throws, the result is default(T), which is null for these packet classes.
        /// </summary>
        protected static T Parse<T>(CyByteStream bytes, int minSize, ushort expectedOpCode, System.Func<CyByteStream, ushort, T> func)
        {
            T packet = default(T);
            if (bytes.Count >= minSize)
            {
                // Everything read from here on is either committed or aborted below, depending on
                // whether a packet was built.
                bytes.TransactionStart();
                try
                {
                    if ((bytes.Count >= minSize) &&
                        (bytes.PeekUInt16() == GALDENIA_EVENT_HEADER))
                    {
                        // The header was only peeked, so it is consumed here before the length is
                        // read.
                        bytes.ExtractUInt16();

                        ushort bytesLeft = bytes.ExtractUInt16();
                        // bytesLeft counts the opcode too, so it is compared against the parameter
                        // minimum plus the opcode, which is minSize minus 4.
                        if ((bytesLeft >= minSize - (MIN_PACKET_SIZE - 2)) &&
                            (bytes.PeekUInt16() == expectedOpCode))
                        {
                            // The opcode matched on peek; it is consumed so the reader starts at
                            // the parameters.
                            bytes.ExtractUInt16();

                            packet = func(bytes, bytesLeft);
                        }
                    }
                }
                catch (System.Exception)
                {
                }

                // A null packet covers both a mismatch and a swallowed exception, so both end in
                // an abort.
                if (packet != null)
                {
                    bytes.TransactionCommit();
                }
                else
                {
                    bytes.TransactionAbort();
                }
            }

            return packet;
        }
    }

    public class CyBleEvtPasskeyDisplayRequest : CyBleEventPacket
    {
        public const ushort OPCODE = 0x068E;

        public readonly ushort CommandOpCode;
        public readonly ushort ConnectionHandle;

        public readonly uint DisplayData;

        public CyBleEvtPasskeyDisplayRequest(ushort commandOpCode, ushort connectionHandle, uint displayData)
            :
            base(CyBleCommandCategory.GAP, OPCODE, new CyBlePacketParamWord(commandOpCode), new CyBlePacketParamWord(connectionHandle), new CyBlePacketParamDWord(displayData))
        {
            this.CommandOpCode = commandOpCode;
            this.ConnectionHandle = connectionHandle;

            this.DisplayData = displayData;
        }

        /// <summary>
        /// 14 bytes is the six framing bytes plus two 16-bit words and one 32-bit value. The reader
        /// uses bytes rather than its stream argument; they are the same object, since Parse passes
        /// its own stream to the reader.
        /// </summary>
        public static CyBleEvtPasskeyDisplayRequest Parse(CyByteStream bytes)
        {
            return Parse(bytes, 14, OPCODE,
                (stream, paramBytes) =>
                {
                    ushort commandOpCode = bytes.ExtractUInt16();
                    ushort connectionHandle = bytes.ExtractUInt16();

                    uint displayData = bytes.ExtractUInt32();

                    return new CyBleEvtPasskeyDisplayRequest(commandOpCode, connectionHandle, displayData);
                }
            );
        }
    }

    public class CyBleEvtInternalScanStopInProgressNotification : CyBleEventPacket
    {
        public const ushort OPCODE = 0x06FF;

        public CyBleEvtInternalScanStopInProgressNotification()
            : base(CyBleCommandCategory.GAP, OPCODE)
        {
        }
        
        /// <summary>
        /// A minimum of six bytes means the event has no parameters, so the reader consumes nothing
        /// and only the framing is checked.
        /// </summary>
        public static CyBleEvtInternalScanStopInProgressNotification Parse(CyByteStream bytes)
        {
            return Parse<CyBleEvtInternalScanStopInProgressNotification>(bytes, 6, OPCODE,
                (stream, paramBytes) =>
                    {
                        return new CyBleEvtInternalScanStopInProgressNotification();
                    }
                );
        }
    }

    public class CyBleEvtGetPeerBDAddrRsp : CyBleEventPacket
    {
        public const ushort OPCODE = 0x0682;

        public readonly ushort CommandOpCode;
        public readonly ushort ConnectionHandle;

        public readonly CyBlePacketParamAddr PeerBDAddr;

        public CyBleEvtGetPeerBDAddrRsp(ushort commandOpCode, ushort connectionHandle, CyBlePacketParamAddr peerBDAddr)
            :
            base(CyBleCommandCategory.GAP, OPCODE, new CyBlePacketParamWord(commandOpCode), new CyBlePacketParamWord(connectionHandle), peerBDAddr)
        {
            this.CommandOpCode = commandOpCode;
            this.ConnectionHandle = connectionHandle;

            this.PeerBDAddr = peerBDAddr;
        }

        /// <summary>
        /// 17 bytes is the framing and two 16-bit words, with seven bytes left for what
        /// CyBlePacketParamAddr.Parse reads.
        /// </summary>
        public static CyBleEvtGetPeerBDAddrRsp Parse(CyByteStream bytes)
        {
            return Parse(bytes, 17, OPCODE,
                (stream, paramBytes) =>
                {
                    ushort commandOpCode = bytes.ExtractUInt16();
                    ushort connectionHandle = bytes.ExtractUInt16();

                    CyBlePacketParamAddr addr = CyBlePacketParamAddr.Parse(bytes);

                    return new CyBleEvtGetPeerBDAddrRsp(commandOpCode, connectionHandle, addr);
                }
            );
        }
    }

    public class CyBleEvtDiscoverCharacteristicsByUUIDResultProgress : CyBleEventPacket
    {
        public const ushort OPCODE = 0x0604;

        public readonly ushort CommandOpCode;
        public readonly ushort ConnectionHandle;

        public readonly CyBlePacketParamCharacteristic[] Characteristics;

        /// <summary>
        /// The characteristic array is accepted where a parameter array is expected through C#
        /// array covariance, so its elements follow the two words in GetBytes.
        /// </summary>
        public CyBleEvtDiscoverCharacteristicsByUUIDResultProgress(ushort commandOpCode, ushort connectionHandle, CyBlePacketParamCharacteristic[] characteristics)
            :
            base(CyBleCommandCategory.GATT, OPCODE, GetParams(new CyBlePacketParamWord(commandOpCode), new CyBlePacketParamWord(connectionHandle), characteristics))
        {
            this.CommandOpCode = commandOpCode;
            this.ConnectionHandle = connectionHandle;

            this.Characteristics = characteristics;
        }

        /// <summary>
        /// 10 bytes covers the framing and the two words, so an event carrying no characteristics
        /// still parses.
        /// </summary>
        public static CyBleEvtDiscoverCharacteristicsByUUIDResultProgress Parse(CyByteStream bytes)
        {
            return Parse(bytes, 10, OPCODE,
                (stream, paramBytes) =>
                {
                    ushort commandOpCode = bytes.ExtractUInt16();
                    ushort connectionHandle = bytes.ExtractUInt16();

                    List<CyBlePacketParamCharacteristic> characteristics = new List<CyBlePacketParamCharacteristic>();
                    // paramBytes counts the opcode, so the opcode and the two words make six bytes
                    // already consumed, and each characteristic adds five. With paramBytes 16 the
                    // loop runs at 6 and 11 and stops at 16, giving two characteristics.
                    int curBytes = MIN_PACKET_SIZE;
                    while (paramBytes > curBytes)
                    {
                        CyBlePacketParamCharacteristic characteristic = CyBlePacketParamCharacteristic.Parse(stream);
                        curBytes += 5;
                        characteristics.Add(characteristic);
                    }

                    return new CyBleEvtDiscoverCharacteristicsByUUIDResultProgress(commandOpCode, connectionHandle, characteristics.ToArray());
                }
            );
        }
    }

    public class CyBleCommandPacket : CyBlePacket
    {
        public const int TIMEOUT_NONE = 0;
        public const int TIMEOUT_SHORT = 500;
        public const int TIMEOUT_STANDARD = 1000;
        public const int TIMEOUT_LONG = 2000;
        public const int TIMEOUT_VERY_LONG = 3000;
        public const int TIMEOUT_VERY_VERY_LONG = 5000;

        /// <summary>
        /// Set once by the constructor; the commands here pass TIMEOUT_VERY_VERY_LONG or
        /// TIMEOUT_LONG.
        /// </summary>
        public readonly uint TimeOutMs;

        /// <summary>
        /// The constructor does not set this, so it stays null until a caller assigns the list of
        /// events received for this command.
        /// </summary>
        IList<CyBleEventPacket> m_responses;

        public IList<CyBleEventPacket> Responses
        {
            get { return this.m_responses; }
            set { this.m_responses = value; }
        }

        public CyBleCommandPacket(CyBleCommandCategory category, uint timeoutMilliseconds, ushort opcode, params ICyBlePacketParam[] params_)
            : base(true, category, opcode, params_)
        {
            this.TimeOutMs = timeoutMilliseconds;
        }
    }

    public class CyBleCmdTerminateConnection : CyBleCommandPacket
    {
        public const ushort OPCODE = 0xFE98;

        public readonly ushort ConnectionHandle;

        public CyBleCmdTerminateConnection(ushort connectionHandle)
            : base(CyBleCommandCategory.GAP, CyBleCommandPacket.TIMEOUT_VERY_VERY_LONG, OPCODE, new CyBlePacketParamWord(connectionHandle))
        {
            this.ConnectionHandle = connectionHandle;
        }
    }

    public class CyBleCmdReadUsingCharacteristicUUID : CyBleCommandPacket
    {
        public const ushort OPCODE = 0xFE07;

        public readonly ushort ConnectionHandle;
        public readonly CyBlePacketParamUuid CharacteristicUUID;

        public readonly ushort StartHandle;
        public readonly ushort EndHandle;

        /// <summary>
        /// Parameters go out in constructor order: connection handle, UUID, start handle, end
        /// handle.
        /// </summary>
        public CyBleCmdReadUsingCharacteristicUUID(ushort connectionHandle, CyBlePacketParamUuid characteristicUUID, 
            ushort startHandle, ushort endHandle)
            : base(CyBleCommandCategory.GATT, CyBleCommandPacket.TIMEOUT_VERY_VERY_LONG, OPCODE, new CyBlePacketParamWord(connectionHandle), 
            characteristicUUID, new CyBlePacketParamWord(startHandle), new CyBlePacketParamWord(endHandle))
        {
            this.ConnectionHandle = connectionHandle;
            this.CharacteristicUUID = characteristicUUID;

            this.StartHandle = startHandle;
            this.EndHandle = endHandle;
        }
    }

    public class CyBleCmdReadMultipleCharacteristicValues : CyBleCommandPacket
    {
        public const ushort OPCODE = 0xFE09;

        public readonly ushort ConnectionHandle;
        public readonly ushort[] AttributeHandles;

        /// <summary>
        /// The connection handle leads, followed by one word parameter per attribute handle, so two
        /// handles give a three-parameter list and an empty array leaves only the connection
        /// handle.
        /// </summary>
        public CyBleCmdReadMultipleCharacteristicValues(ushort connectionHandle, ushort[] attributeHandles)
            : base(CyBleCommandCategory.GATT, CyBleCommandPacket.TIMEOUT_VERY_VERY_LONG, OPCODE, 
            GetParams(new CyBlePacketParamWord(connectionHandle), ConvertArray(attributeHandles)))
        {
            this.ConnectionHandle = connectionHandle;
            this.AttributeHandles = attributeHandles;
        }
    }

    public class CyBleCmdGetWhiteList : CyBleCommandPacket
    {
        public const ushort OPCODE = 0xFE8F;

        /// <summary>
        /// With no parameters, GetBytes writes only the six framing bytes with a length of zero.
        /// </summary>
        public CyBleCmdGetWhiteList()
            : base(CyBleCommandCategory.GAP, CyBleCommandPacket.TIMEOUT_LONG, OPCODE)
        {
        }
    }
}
