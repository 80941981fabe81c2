/*
 * Represents the L2CAP Cbfc disconnect confirmation event, both for building one and for reading
 * one from a byte stream. Its payload is three words: the opcode of the command it answers, the
 * local channel id and the result code. Parse hands framing to the shared CyBleEventPacket.Parse
 * together with this OPCODE and a lambda that reads the fields.
 */
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
    public class CyBleEvtCbfcDisconnectConfirmation : CyBleEventPacket
    {
        public const ushort OPCODE = 0x0503;

        public readonly ushort CommandOpCode;
        public readonly ushort LocalCID;
        public readonly CyBleL2capResponseCode Result;

        public CyBleEvtCbfcDisconnectConfirmation(ushort commandOpCode, ushort localCID, CyBleL2capResponseCode result)
            : base(CyBleCommandCategory.L2CAP, OPCODE, new ICyBlePacketParam[] { 
                new CyBlePacketParamWord(commandOpCode),
                new CyBlePacketParamWord(localCID),
                new CyBlePacketParamWord((ushort)result)})
        {
            CommandOpCode = commandOpCode;
            LocalCID = localCID;
            Result = result;
        }

        public static CyBleEvtCbfcDisconnectConfirmation Parse(CyByteStream bytes)
        {
            return CyBleEventPacket.Parse<CyBleEvtCbfcDisconnectConfirmation>(
                bytes, 12, OPCODE, 
                (stream, paramBytes) =>
                {
                    // The three words are read in the same order the constructor writes them;
                    // changing either order breaks round-tripping.
                    ushort commandOpCode = bytes.ExtractUInt16();
                    ushort localCID = bytes.ExtractUInt16();
                    // The raw word is cast to CyBleL2capResponseCode without a range check, so a
                    // code with no named member is kept as an unnamed enum value.
                    CyBleL2capResponseCode result = (CyBleL2capResponseCode)bytes.ExtractUInt16();
                    return new CyBleEvtCbfcDisconnectConfirmation(commandOpCode, localCID, result);
                });
        }

    }
}
