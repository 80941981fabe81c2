/*
 * Holds an L2CAP credit-based connection indication event. The constructor stores six 16-bit
 * values both as public fields and as word parameters of the base packet, in a fixed order. Parse
 * reads the same six words back from a byte stream and builds the event from them.
 */
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
    /// <summary>
    /// A peer asks for a credit-based L2CAP connection on a registered PSM, giving its MTU, MPS and first credit count.
    /// </summary>
    public class CyBleEvtCbfcConnectionIndication : CyBleEventPacket
    {
        /// <summary>
        /// Parse passes this opcode and the expected size to the base Parse.
        /// </summary>
        public const ushort OPCODE = 0x0500;

        public readonly ushort ConnectionHandle;
        public readonly ushort LocalCID;
        public readonly ushort PSM;
        public readonly ushort MTU;
        public readonly ushort MPS;
        public readonly ushort Credit;

        /// <summary>
        /// The order of the word parameters fixes their order in the packet bytes: handle, local
        /// CID, PSM, MTU, MPS, then credit.
        /// </summary>
        public CyBleEvtCbfcConnectionIndication(ushort connectionHandle, ushort localCID, ushort pSM, ushort mTU, ushort mPS, ushort credit)
            : base(CyBleCommandCategory.L2CAP, OPCODE,
                new CyBlePacketParamWord(connectionHandle),
                new CyBlePacketParamWord(localCID),
                new CyBlePacketParamWord(pSM),
                new CyBlePacketParamWord(mTU),
                new CyBlePacketParamWord(mPS),
                new CyBlePacketParamWord(credit))
        {
            ConnectionHandle = connectionHandle;
            LocalCID = localCID;
            PSM = pSM;
            MTU = mTU;
            MPS = mPS;
            Credit = credit;
        }

        public static CyBleEvtCbfcConnectionIndication Parse(CyByteStream bytes)
        {
            // Size 18 is 12 bytes of parameters plus the 6 that every event adds.
            return Parse(bytes, 18, OPCODE,
                (stream, paramBytes) =>
                {
                    // The words are read in the same order the constructor writes them. Changing
                    // one order without the other shifts every later field.
                    var connectionHandle = bytes.ExtractUInt16();
                    var localCID = bytes.ExtractUInt16();
                    var pSM = bytes.ExtractUInt16();
                    var mTU = bytes.ExtractUInt16();
                    var mPS = bytes.ExtractUInt16();
                    var credit = bytes.ExtractUInt16();
                    return new CyBleEvtCbfcConnectionIndication(connectionHandle, localCID, pSM, mTU, mPS, credit);
                });
        }
    }
}
