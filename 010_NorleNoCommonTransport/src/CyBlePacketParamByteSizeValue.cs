/*
 * Serializes a byte array as a one-byte length prefix followed by the bytes, and parses the same
 * layout back.
 */
using System;
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
    public class CyBlePacketParamByteSizeValue : ICyBlePacketParam
    {
        public readonly byte[] Value;

        public CyBlePacketParamByteSizeValue(byte[] value)
        {
            Value = value;
        }

        public byte[] GetBytes()
        {
            var bytes = new byte[Value.Length + 1];
            // The length is truncated to a byte, so only arrays of up to 255 bytes round-trip. A
            // 3-byte value produces 4 bytes that start with 0x03.
            bytes[0] = (byte)Value.Length;

            Array.Copy(Value, 0, bytes, 1, Value.Length);

            return bytes;
        }

        public static CyBlePacketParamByteSizeValue Parse(CyByteStream bytes)
        {
            var length = bytes.ExtractUInt8();
            var value = new byte[length];
            for (int i = 0; i < length; i++)
            {
                value[i] = bytes.ExtractUInt8();
            }

            return new CyBlePacketParamByteSizeValue(value);
        }
    }
}
