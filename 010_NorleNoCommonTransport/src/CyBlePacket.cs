/*
 * Defines BLE packet parameters and packets: a UUID parameter that serializes as a one-byte type
 * tag followed by the UUID bytes, two response events, and two commands. Each event serializes a
 * 16-bit command opcode plus one further parameter and can rebuild itself from a byte stream. The
 * event and command classes hand an ordered ICyBlePacketParam array to their base class, and each
 * event's Parse callback reads its fields in that same order.
 */
using System;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
    public class CyBlePacketParamUuid : ICyBlePacketParam
    {
        /// <summary>
        /// Built once by the static constructor through the params byte[] constructor, so it is
        /// tagged UUID_128, and any byte not set there stays zero.
        /// </summary>
        public static readonly CyBlePacketParamUuid BLUETOOTH_SIG_BASE_UUID;

        public enum CyBleCommandParamUuidType : byte
        {
            UUID_16 = 0x01,
            UUID_32 = 0x00,
            UUID_128 = 0x02,
        }
        public readonly CyBleCommandParamUuidType UuidType;
        public readonly byte[] Uuid;
        readonly byte[] Bytes;

        private const int UUID16_LENGTH = 0x2;
        private const int UUID32_LENGTH = 0x4;
        private const int UUID128_LENGTH = 0x10;
        /// <summary>
        /// Gives the serialized length of a UUID parameter including its one type byte: 2+1, 4+1 or
        /// 16+1. Any other type value gives 0.
        /// </summary>
        public static int SIZE(CyBleCommandParamUuidType type)
        {
            switch (type)
            {
                case CyBleCommandParamUuidType.UUID_32:
                    return 5;
                case CyBleCommandParamUuidType.UUID_16:
                    return 3;
                case CyBleCommandParamUuidType.UUID_128:
                    return 17;
                default:
                    return 0;
            }
        } 

        static CyBlePacketParamUuid()
        {
            byte[] tempData = new byte[UUID128_LENGTH];
            tempData[0x0] = 0xFB;
            tempData[0x1] = 0x34;
            tempData[0x2] = 0x9b;
            tempData[0x3] = 0x5F;
            tempData[0x4] = 0x80;
            tempData[0x7] = 0x80;
            tempData[0x9] = 0x10;
            BLUETOOTH_SIG_BASE_UUID = new CyBlePacketParamUuid(tempData);
        }

        /// <summary>
        /// BitConverter orders bytes by machine endianness; on a little-endian machine 0x180D gives
        /// Uuid {0x0D, 0x18} and Bytes {0x01, 0x0D, 0x18}.
        /// </summary>
        public CyBlePacketParamUuid(ushort uuid16)
            : this(CyBleCommandParamUuidType.UUID_16, BitConverter.GetBytes(uuid16))
        {
        }

        public CyBlePacketParamUuid(uint uuid32)
            : this(CyBleCommandParamUuidType.UUID_32, BitConverter.GetBytes(uuid32))
        {
        }

        /// <summary>
        /// Tags any given array as UUID_128, and its length is taken as it is.
        /// </summary>
        public CyBlePacketParamUuid(params byte[] uuid128)
            : this(CyBleCommandParamUuidType.UUID_128, uuid128)
        {
        }

        /// <summary>
        /// Uuid keeps the caller's array, while Bytes is a new array holding the type tag followed
        /// by a copy of those bytes.
        /// </summary>
        private CyBlePacketParamUuid(CyBleCommandParamUuidType uuidType, byte[] bytes)
        {
            UuidType = uuidType;
            Uuid = bytes;
            Bytes = new byte[bytes.Length + 1];
            Bytes[0x0] = (byte)uuidType;
            Array.Copy(bytes, 0x0, Bytes, 0x1, bytes.Length);
        }

        /// <summary>
        /// Returns the internal array itself, so changes to it change what this parameter
        /// serializes.
        /// </summary>
        public byte[] GetBytes()
        {
            return Bytes;
        }

        /// <summary>
        /// Reads the type byte, then SIZE minus one bytes: a tag of 0x02 reads 16 more bytes. An
        /// unknown tag gives a length of -1, and allocating an array of that size throws
        /// OverflowException.
        /// </summary>
        public static CyBlePacketParamUuid Parse(CyByteStream bytes)
        {
            CyBlePacketParamUuid.CyBleCommandParamUuidType uuidType = (CyBlePacketParamUuid.CyBleCommandParamUuidType)bytes.ExtractUInt8();
            int byteCount = SIZE(uuidType) - 0x1;
            byte[] data = new byte[byteCount];
            for (int i = 0x0; i < data.Length; i++)
            {
                data[i] = bytes.ExtractUInt8();
            }
            return new CyBlePacketParamUuid(uuidType, data);
        }
    }

    public class CyBleEvtGetLocalBDAddrRsp : CyBleEventPacket
    {
        public const ushort OPCODE = 0x0681;

        public readonly ushort CommandOpCode;
        public readonly CyBlePacketParamAddr LocalBDAddr;

        public CyBleEvtGetLocalBDAddrRsp(ushort commandOpCode,
                    CyBlePacketParamAddr localBDAddr)
            : base(CyBleCommandCategory.GAP, OPCODE, new ICyBlePacketParam[] 
            { 
                new CyBlePacketParamWord(commandOpCode),
                localBDAddr
            })
        {
            CommandOpCode = commandOpCode;
            LocalBDAddr = localBDAddr;
        }

        public static CyBleEvtGetLocalBDAddrRsp Parse(CyByteStream bytes)
        {
            // The lambda reads the opcode word and then the address, the same order in which the
            // constructor places them.
            return Parse<CyBleEvtGetLocalBDAddrRsp>(bytes, 0xD + 0x2, OPCODE,
                (stream, paramBytes) =>
                {
                    ushort commandOpCode = bytes.ExtractUInt16();
                    CyBlePacketParamAddr localBDAddr = CyBlePacketParamAddr.Parse(bytes);
                    return new CyBleEvtGetLocalBDAddrRsp(commandOpCode, localBDAddr);
                });
        }
    }

    public class CyBleEvtGetCurrentGapRoleRsp : CyBleEventPacket
    {
        public const ushort OPCODE = 0x0406;

        public readonly ushort CommandOpCode;
        public readonly CyBleGapRolls CurrentGapRole;

        public CyBleEvtGetCurrentGapRoleRsp(ushort commandOpCode, CyBleGapRolls currentGapRole)
            : base(CyBleCommandCategory.GENERAL, OPCODE, new ICyBlePacketParam[] 
            { 
                new CyBlePacketParamWord(commandOpCode),
                new CyBlePacketParamByte((byte)currentGapRole)
            })
        {
            CommandOpCode = commandOpCode;
            CurrentGapRole = currentGapRole;
        }

        public static CyBleEvtGetCurrentGapRoleRsp Parse(CyByteStream bytes)
        {
            // Reads the opcode word and then one byte cast to CyBleGapRolls; that byte is not
            // checked against the enum's members.
            return Parse<CyBleEvtGetCurrentGapRoleRsp>(bytes, 0x7 + 0x2, OPCODE,
                (stream, paramBytes) =>
                {
                    ushort commandOpCode = bytes.ExtractUInt16();
                    CyBleGapRolls currentGapRole = (CyBleGapRolls)bytes.ExtractUInt8();
                    return new CyBleEvtGetCurrentGapRoleRsp(commandOpCode, currentGapRole);
                });
        }
    }

    public class CyBleCmdSetLocalBDAddr : CyBleCommandPacket
    {
        public const ushort OPCODE = 0xFE83;

        public readonly CyBlePacketParamAddr LocalBDAddr;
        
        /// <summary>
        /// Carries only the address parameter, and unlike the events here it has no Parse.
        /// </summary>
        public CyBleCmdSetLocalBDAddr(CyBlePacketParamAddr localBDAddr)
            : base(CyBleCommandCategory.GAP, 0x7d0, OPCODE, new ICyBlePacketParam[] 
            { 
                localBDAddr 
            })
        {
            LocalBDAddr = localBDAddr;
        }
    }

    public class CyBleCmdGetSupportedToolVersion : CyBleCommandPacket
    {
        public const ushort OPCODE = 0xFC01;
        /// <summary>
        /// Sends an empty parameter array, so the packet carries no parameters.
        /// </summary>
        public CyBleCmdGetSupportedToolVersion()
            : base(CyBleCommandCategory.GENERAL, 0x3E8, OPCODE, new ICyBlePacketParam[] 
            { 
            })
        {
        }
    }
}
