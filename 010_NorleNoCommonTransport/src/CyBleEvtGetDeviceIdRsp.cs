using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
    /// <summary>
    /// Response to a device id query: the opcode of the command it answers and the device id as a 32-bit value.
    /// </summary>
    public class CyBleEvtGetDeviceIdRsp : CyBleEventPacket
    {
        public const ushort OPCODE = 0x0400;

        public readonly ushort CommandOpCode;
        public readonly CyBleDeviceId DeviceId;

        public CyBleEvtGetDeviceIdRsp(ushort commandOpCode, CyBleDeviceId deviceId)
            : base(CyBleCommandCategory.GENERAL, OPCODE,
                new CyBlePacketParamWord(commandOpCode),
                new CyBlePacketParamDWord((uint)deviceId))
        {
            CommandOpCode = commandOpCode;
            DeviceId = deviceId;
        }

        public static CyBleEvtGetDeviceIdRsp Parse(CyByteStream bytes)
        {
            // Size 12 is 6 bytes of parameters plus the 6 that every event adds.
            return Parse(bytes, 12, OPCODE,
                (stream, paramBytes) =>
                {
                    var commandOpCode = bytes.ExtractUInt16();
                    var deviceId = (CyBleDeviceId)bytes.ExtractUInt32();
                    return new CyBleEvtGetDeviceIdRsp(commandOpCode, deviceId);
                });
        }
    }
}
