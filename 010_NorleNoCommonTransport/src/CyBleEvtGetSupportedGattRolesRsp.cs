/*
 * Represents the general event that reports which GATT roles are supported, as a command opcode
 * word followed by one flag byte. Parse reads the two fields in that order and casts the byte to
 * CyGattRolesFlags.
 */
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
    public class CyBleEvtGetSupportedGattRolesRsp : CyBleEventPacket
    {
        public const ushort OPCODE = 0x0407;

        public readonly ushort CommandOpCode;
        public readonly CyGattRolesFlags SupportedGattRolesFlag;

        public CyBleEvtGetSupportedGattRolesRsp(ushort commandOpCode, CyGattRolesFlags supportedGattRolesFlag)
            : base(CyBleCommandCategory.GENERAL, OPCODE, new ICyBlePacketParam[] { 
                new CyBlePacketParamWord(commandOpCode),
                new CyBlePacketParamByte((byte)supportedGattRolesFlag)})
        {
            CommandOpCode = commandOpCode;
            SupportedGattRolesFlag = supportedGattRolesFlag;
        }

        public static CyBleEvtGetSupportedGattRolesRsp Parse(CyByteStream bytes)
        {
            return CyBleEventPacket.Parse<CyBleEvtGetSupportedGattRolesRsp>(
                bytes, 9, OPCODE, 
                (stream, paramBytes) =>
                {
                    ushort commandOpCode = bytes.ExtractUInt16();
                    // The byte is cast without validation, so set bits that match no named flag
                    // are kept in the value unchanged.
                    CyGattRolesFlags gattRolls = (CyGattRolesFlags)bytes.ExtractUInt8();
                    return new CyBleEvtGetSupportedGattRolesRsp(commandOpCode, gattRolls);
                });
        }

    }
}
