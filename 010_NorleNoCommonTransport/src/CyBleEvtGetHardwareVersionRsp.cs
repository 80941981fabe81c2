using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
    /// <summary>
    /// Response to a hardware version query: the opcode of the command it answers and the version as a word.
    /// </summary>
    public class CyBleEvtGetHardwareVersionRsp : CyBleEventPacket
    {
        public const ushort OPCODE = 0x040B;

        public readonly ushort CommandOpCode;
        public readonly ushort HardwareVersion;

        public CyBleEvtGetHardwareVersionRsp(ushort commandOpCode, ushort hardwareVersion)
            : base(CyBleCommandCategory.GENERAL, OPCODE,
                new CyBlePacketParamWord(commandOpCode),
                new CyBlePacketParamWord(hardwareVersion))
        {
            CommandOpCode = commandOpCode;
            HardwareVersion = hardwareVersion;
        }

        public static CyBleEvtGetHardwareVersionRsp Parse(CyByteStream bytes)
        {
            // Size 10 is 4 bytes of parameters plus the 6 that every event adds.
            return Parse(bytes, 10, OPCODE,
                (stream, paramBytes) =>
                {
                    var commandOpCode = bytes.ExtractUInt16();
                    var hardwareVersion = bytes.ExtractUInt16();
                    return new CyBleEvtGetHardwareVersionRsp(commandOpCode, hardwareVersion);
                });
        }
    }
}
