using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
    /// <summary>
    /// Response to establishing a connection: the opcode of the command it answers and the handle of the new connection.
    /// </summary>
    public class CyBleEvtEstablishConnectionRsp : CyBleEventPacket
    {
        public const ushort OPCODE = 0x068F;

        public readonly ushort CommandOpCode;
        public readonly ushort ConnectionHandle;

        public CyBleEvtEstablishConnectionRsp(ushort commandOpCode, ushort connectionHandle)
            : base(CyBleCommandCategory.GAP, OPCODE,
                new CyBlePacketParamWord(commandOpCode),
                new CyBlePacketParamWord(connectionHandle))
        {
            CommandOpCode = commandOpCode;
            ConnectionHandle = connectionHandle;
        }

        public static CyBleEvtEstablishConnectionRsp Parse(CyByteStream bytes)
        {
            // Size 10 is 4 bytes of parameters plus the 6 that every event adds.
            return Parse(bytes, 10, OPCODE,
                (stream, paramBytes) =>
                {
                    var commandOpCode = bytes.ExtractUInt16();
                    var connectionHandle = bytes.ExtractUInt16();
                    return new CyBleEvtEstablishConnectionRsp(commandOpCode, connectionHandle);
                });
        }
    }
}
