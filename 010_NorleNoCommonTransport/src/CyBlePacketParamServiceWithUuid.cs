/*
 * Represents a service's handle range, a start and end attribute handle, together with its UUID.
 * GetBytes writes both handles low byte first and then the UUID bytes. Parse reads two words and
 * then a UUID. Size reports 4 plus the UUID size for its type.
 */
using System;
using NorleNo.Common.Base.Containers;
using System.Text;

namespace NorleNo.Common.Transport
{
    public class CyBlePacketParamServiceWithUuid : ICyBlePacketParam
    {
        public readonly ushort StartHandle;
        public readonly ushort EndHandle;
        public readonly CyBlePacketParamUuid ServiceUUID;

        public int Size
        {
            get
            {
                // Size is computed from the UUID type rather than from GetBytes, so both must
                // agree for callers that count parsed bytes.
                return 4 + CyBlePacketParamUuid.SIZE(ServiceUUID.UuidType);
            }
        }

        public CyBlePacketParamServiceWithUuid(ushort startHandle, ushort endHandle, CyBlePacketParamUuid serviceUuid)
        {
            StartHandle = startHandle;
            EndHandle = endHandle;
            ServiceUUID = serviceUuid;
        }

        public byte[] GetBytes()
        {
            var serviceUuidBytes = ServiceUUID.GetBytes();

            var bytes = new byte[4 + serviceUuidBytes.Length];

            // For a StartHandle of 0x0120, this writes 0x20 and then 0x01.
            bytes[0] = (byte)StartHandle;
            bytes[1] = (byte)(StartHandle >> 8);
            bytes[2] = (byte)EndHandle;
            bytes[3] = (byte)(EndHandle >> 8);

            Array.Copy(serviceUuidBytes, 0, bytes, 4, serviceUuidBytes.Length);

            return bytes;
        }

        public static CyBlePacketParamServiceWithUuid Parse(CyByteStream bytes)
        {
            var startHandle = bytes.ExtractUInt16();
            var endHandle = bytes.ExtractUInt16();
            var serviceUuid = CyBlePacketParamUuid.Parse(bytes);
            return new CyBlePacketParamServiceWithUuid(startHandle, endHandle, serviceUuid);
        }
    }
}
