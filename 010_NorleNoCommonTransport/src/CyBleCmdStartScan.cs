/*
 * Describes the GAP start-scan command, which carries only its opcode and no parameters.
 */
using System;

namespace NorleNo.Common.Transport
{
    public class CyBleCmdStartScan : CyBleCommandPacket
    {
        public const UInt16 OPCODE = 0xFE93;
        public CyBleCmdStartScan()
            : base(CyBleCommandCategory.GAP, 0, OPCODE, new ICyBlePacketParam[0])
        {
        }
    }
}
