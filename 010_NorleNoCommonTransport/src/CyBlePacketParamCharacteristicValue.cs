/*
 * Encodes an attribute handle together with a variable-length value as one packet parameter: a
 * handle word, a length word, then the value bytes. Size and GetBytes both work out to four plus
 * the value length, and Parse reads the same layout from a stream.
 */
using System;
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
    public class CyBlePacketParamCharacteristicValue : ICyBlePacketParam
    {
        private const int MIN_SIZE = 4;

        public readonly ushort AttributeHandle;
        public readonly byte[] Values;

        public int Size
        {
            get { return MIN_SIZE + Values.Length; }
        }

        public CyBlePacketParamCharacteristicValue(ushort attributeHandle, byte[] values)
        {
            AttributeHandle = attributeHandle;
            Values = values;
        }

        public byte[] GetBytes()
        {
            // Both words are written low byte first: handle 0x0102 with three value bytes gives 02
            // 01 03 00, followed by the three bytes, seven in all.
            var bytes = new byte[MIN_SIZE + Values.Length];
            bytes[0] = (byte)(this.AttributeHandle);
            bytes[1] = (byte)(this.AttributeHandle >> 8);
            bytes[2] = (byte)Values.Length;
            bytes[3] = (byte)(Values.Length >> 8);
            Array.Copy(Values, 0, bytes, 4, Values.Length);

            return bytes;
        }

        public static CyBlePacketParamCharacteristicValue Parse(CyByteStream bytes)
        {
            ushort attributeHandle = bytes.ExtractUInt16();
            ushort size = bytes.ExtractUInt16();
            // A size of 0 gives an empty value, and only the four header bytes are consumed.
            byte[] values = new byte[size];
            for (int i = 0; i < values.Length; i++)
            {
                values[i] = bytes.ExtractUInt8();
            }

            return new CyBlePacketParamCharacteristicValue(attributeHandle, values);
        }

    }
}
