/*
 * Describes the L2CAP command that registers a PSM: the PSM and the credit low watermark go in as
 * two word parameters in that order and are kept as readonly fields.
 */
using System;

namespace NorleNo.Common.Transport
{
    public class CyBleCmdRegisterPsm : CyBleCommandPacket
    {
        public const UInt16 OPCODE = 0xFD00;
        public readonly UInt16 PSM;
        public readonly UInt16 CreditLowWatermark;
        public CyBleCmdRegisterPsm(UInt16 pSM, UInt16 creditLowWatermark)
            : base(CyBleCommandCategory.L2CAP, 2000, OPCODE, 
                new ICyBlePacketParam[]{
                    new CyBlePacketParamWord(pSM), 
                    new CyBlePacketParamWord(creditLowWatermark) 
                })
        {
            PSM = pSM;
            CreditLowWatermark = creditLowWatermark;
        }
    }
}
