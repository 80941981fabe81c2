/*
 * Encodes an included-service entry: the include, start and end handles as three words, followed
 * by the service UUID parameter. GetBytes writes each handle low byte first into a six-byte header
 * and copies the UUID bytes after it. Parse reads the fields back in the same order and leaves
 * decoding of the UUID to CyBlePacketParamUuid.Parse.
 */
using System;
using System.Text;
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
    public class CyBlePacketParamIncludedService : ICyBlePacketParam
    {
        /// <summary>
        /// Six bytes hold the three 16-bit handles that come before the UUID.
        /// </summary>
        private const int BASE_SIZE = 6; 
        public readonly ushort IncludeHandle;
        public readonly ushort StartHandle;
        public readonly ushort EndHandle;
        public readonly CyBlePacketParamUuid ServiceUUID;



        public int Size
        {
            // The size depends on the UUID type through CyBlePacketParamUuid.SIZE, so the length
            // of the entry varies with the form of the UUID.
            get { return BASE_SIZE + CyBlePacketParamUuid.SIZE(ServiceUUID.UuidType); }
        }

        public CyBlePacketParamIncludedService(ushort includeHandle, ushort startHandle, ushort endHandle, CyBlePacketParamUuid serviceUuid)
        {
            IncludeHandle = includeHandle;
            StartHandle = startHandle;
            EndHandle = endHandle;
            ServiceUUID = serviceUuid;
        }

        public byte[] GetBytes()
        {
            var uuidBytes = this.ServiceUUID.GetBytes();
            // If the UUID encodes to 2 bytes, the buffer is 8 long, with the handles at 0 to 5 and
            // the UUID at 6 to 7.
            var bytes = new byte[BASE_SIZE + uuidBytes.Length];
            bytes[0] = (byte)(this.IncludeHandle);
            bytes[1] = (byte)(this.IncludeHandle >> 8);
            bytes[2] = (byte)(this.StartHandle);
            bytes[3] = (byte)(this.StartHandle >> 8);
            bytes[4] = (byte)(this.EndHandle);
            bytes[5] = (byte)(this.EndHandle >> 8);
            Array.Copy(uuidBytes, 0, bytes, BASE_SIZE, uuidBytes.Length);

            return bytes;
        }

        public static CyBlePacketParamIncludedService Parse(CyByteStream bytes)
        {
            ushort includeHandle = bytes.ExtractUInt16();
            ushort startHandle = bytes.ExtractUInt16();
            ushort endHandle = bytes.ExtractUInt16();
            CyBlePacketParamUuid serviceUuid = CyBlePacketParamUuid.Parse(bytes);

            return new CyBlePacketParamIncludedService(includeHandle, startHandle, endHandle, serviceUuid);
        }

    }
}
