using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
    /// <summary>
    /// Response to an IO capabilities query: the opcode of the command it answers and the capabilities as one byte.
    /// </summary>
    public class CyBleEvtGetDeviceIoCapabilitiesRsp : CyBleEventPacket
    {
        public const ushort OPCODE = 0x0680;

        public readonly ushort CommandOpCode;
        public readonly CyDeviceIoCapabilities IoCapabilities;

        public CyBleEvtGetDeviceIoCapabilitiesRsp(ushort commandOpCode, CyDeviceIoCapabilities ioCapabilities)
            : base(CyBleCommandCategory.GAP, OPCODE,
                new CyBlePacketParamWord(commandOpCode),
                new CyBlePacketParamByte((byte)ioCapabilities))
        {
            CommandOpCode = commandOpCode;
            IoCapabilities = ioCapabilities;
        }

        public static CyBleEvtGetDeviceIoCapabilitiesRsp Parse(CyByteStream bytes)
        {
            // Size 9 is 3 bytes of parameters plus the 6 that every event adds.
            return Parse(bytes, 9, OPCODE,
                (stream, paramBytes) =>
                {
                    var commandOpCode = bytes.ExtractUInt16();
                    var ioCapabilities = (CyDeviceIoCapabilities)bytes.ExtractUInt8();
                    return new CyBleEvtGetDeviceIoCapabilitiesRsp(commandOpCode, ioCapabilities);
                });
        }
    }
}
