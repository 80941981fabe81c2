/*
 * Represents the general event that reports which GAP roles are supported, as a command opcode
 * word followed by one flag byte. Parse reads the two fields in that order and casts the byte to
 * CyBleGapRolls.
 */
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
    public class CyBleEvtGetSupportedGapRolesRsp : CyBleEventPacket
    {
        public const ushort OPCODE = 0x0405;

        public readonly ushort CommandOpCode;
        public readonly CyBleGapRolls SupporetedGapRolesFlag;

        public CyBleEvtGetSupportedGapRolesRsp(ushort commandOpCode, CyBleGapRolls supporetedGapRolesFlag)
            : base(CyBleCommandCategory.GENERAL, OPCODE, new ICyBlePacketParam[] { 
                new CyBlePacketParamWord(commandOpCode),
                new CyBlePacketParamByte((byte)supporetedGapRolesFlag)})
        {
            CommandOpCode = commandOpCode;
            SupporetedGapRolesFlag = supporetedGapRolesFlag;
        }

        public static CyBleEvtGetSupportedGapRolesRsp Parse(CyByteStream bytes)
        {
            return CyBleEventPacket.Parse<CyBleEvtGetSupportedGapRolesRsp>(
                bytes, 9, OPCODE, 
                (stream, paramBytes) =>
                {
                    ushort commandOpCode = bytes.ExtractUInt16();
                    // The cast does not check the bits, so combinations and values without a named
                    // member are kept unchanged.
                    CyBleGapRolls gapRolls = (CyBleGapRolls)bytes.ExtractUInt8();
                    return new CyBleEvtGetSupportedGapRolesRsp(commandOpCode, gapRolls);
                });
        }

    }
}
