using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
    /// <summary>
    /// The peer asks for the passkey to be entered for a connection; the answer is CyBleCmdPairingPasskeyResponse.
    /// </summary>
    public class CyBleEvtPasskeyEntryRequest : CyBleEventPacket
    {
        public const ushort OPCODE = 0x068D;

        public readonly ushort CommandOpCode;
        public readonly ushort ConnectionHandle;

        public CyBleEvtPasskeyEntryRequest(ushort commandOpCode, ushort connectionHandle)
            : base(CyBleCommandCategory.GAP, OPCODE,
                new CyBlePacketParamWord(commandOpCode),
                new CyBlePacketParamWord(connectionHandle))
        {
            CommandOpCode = commandOpCode;
            ConnectionHandle = connectionHandle;
        }

        public static CyBleEvtPasskeyEntryRequest Parse(CyByteStream bytes)
        {
            // Size 10 is 4 bytes of parameters plus the 6 that every event adds.
            return Parse(bytes, 10, OPCODE,
                (stream, paramBytes) =>
                {
                    var commandOpCode = bytes.ExtractUInt16();
                    var connectionHandle = bytes.ExtractUInt16();
                    return new CyBleEvtPasskeyEntryRequest(commandOpCode, connectionHandle);
                });
        }
    }
}
