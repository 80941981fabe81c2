/*
 * Holds the L2CAP event with opcode 0x0502, which carries one 16-bit local channel ID. The
 * constructor stores the value in LocalCID and also wraps it as the packet's only word parameter.
 */
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
    public class CyBleEvtCbfcDisconnectIndication : CyBleEventPacket
    {
        public const ushort OPCODE = 0x0502;

        public readonly ushort LocalCID;

        public CyBleEvtCbfcDisconnectIndication(ushort localCID)
            : base(CyBleCommandCategory.L2CAP, OPCODE, new ICyBlePacketParam[] { new CyBlePacketParamWord(localCID) })
        {
            LocalCID = localCID;
        }

        public static CyBleEvtCbfcDisconnectIndication Parse(CyByteStream bytes)
        {
            // The base Parse gets 8 and the opcode, and the callback reads a single 16-bit word as
            // the local channel ID.
            return Parse(bytes, 8, OPCODE, (stream, paramBytes) =>
            {
                ushort localCID = bytes.ExtractUInt16();
                return new CyBleEvtCbfcDisconnectIndication(localCID);
            });
        }
    }
}
