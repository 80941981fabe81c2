/*
 * Represents the L2CAP credit-based flow control event, which gives a local channel ID and a
 * credit count as one word each. The constructor packs them in that order, and Parse reads them
 * back in the same order through the generic base Parse.
 */
using System;
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
    /// <summary>
    /// Credit-Based Flow Control
    /// </summary>
    public class CyBleEvtCbfcRxCreditIndication : CyBleEventPacket
    {
        public const UInt16 OPCODE = 0x0505;
        public readonly UInt16 LocalCID;
        public readonly UInt16 Credit;

        public CyBleEvtCbfcRxCreditIndication(UInt16 localCID, UInt16 credit)
            : base(CyBleCommandCategory.L2CAP, OPCODE, 
                new ICyBlePacketParam[]{ 
                    new CyBlePacketParamWord(localCID), 
                    new CyBlePacketParamWord(credit) 
                })
        {
            LocalCID = localCID;
            Credit = credit;
        }
        public static new CyBleEvtCbfcRxCreditIndication Parse(CyByteStream bytes)
        {
            // Reads LocalCID before Credit, matching the constructor's parameter order.
            return Parse<CyBleEvtCbfcRxCreditIndication>(bytes, 4 + 6, OPCODE, (stream, paramBytes) =>
            {
                UInt16 LocalCID = bytes.ExtractUInt16();
                UInt16 Credit = bytes.ExtractUInt16();
                return new CyBleEvtCbfcRxCreditIndication(LocalCID, Credit);
            });
        }
    }
}
