/*
 * Recognizes a reserved SWV packet at the start of a byte vector and keeps its payload bytes after
 * the header.
 */
using NorleNo.Common.Base;

namespace NorleNo.Common.Transport
{
    public class CySwvReservedPacket : CySwvPacket
    {
        public readonly byte[] Value;
        private const byte HEADER_MASK = 0x4;
        private const byte HEADER = 0x4;

        public static bool TryParse(CyVector<byte> data, out CySwvPacket packet)
        {
            byte[] buffer = null;
            // A header is any first byte with bit 2 set. The packet then runs to the first byte,
            // within the first five, that has its top bit clear; for example, {0x84, 0x80, 0x12}
            // gives three bytes.
            if (data.Count > 0 && (data[0] & HEADER_MASK) == HEADER)
            {
                int i = 0;
                while (buffer == null && i < 5 && i < data.Count)
                {
                    if ((data[i] & 0x80) == 0)
                    {
                        buffer = data.GetRange(0, i + 1).ToArray();
                    }
                    i++;
                }
            }
            // If none of the first five bytes ends the packet, no packet is produced.
            packet = buffer == null ? null : new CySwvReservedPacket(buffer);
            return packet != null;
        }

        public CySwvReservedPacket(byte[] data)
            : base(data, CySwvPacketType.RESERVED)
        {
            Value = new byte[data.Length - 1];
            System.Array.Copy(data,1,Value,0,Value.Length);
        }
        public override string ToString()
        {
            return "Reserved";
        }
    }
}
