/*
 * Recognizes and holds an SWIT data packet taken from a byte vector. TryParse treats the two low
 * bits of the first byte as a size code: 1, 2 or 3 mean 1, 2 or 4 payload bytes after it. If
 * enough bytes are present, it copies the header and payload. The constructor then puts the
 * header's upper bits into Address and the bytes after the header into Value.
 */
using System;
using System.Text;
using NorleNo.Common.Base;

namespace NorleNo.Common.Transport
{
    public class CySwvDataPacket : CySwvPacket
    {
        private const Byte HEADER_MASK = 0x04;
        private const Byte HEADER = 0x04;

        private const Byte ADDRESS_MASK = 0xF8;

        private const Byte SIZE_MASK = 0x03;

        public readonly Byte[] Value;
        public readonly Byte Address;

        public static bool TryParse(CyVector<Byte> data, out CySwvPacket packet)
        {
            Byte[] return_data = null;
            
            // An empty vector or a size code of 0 gives no packet. For example, a first byte of
            // 0x0B has size code 3 and needs five bytes in total.
            if ((data.Count > 0) && ((data[0] & SIZE_MASK) > 0))
            {
                switch (data[0] & SIZE_MASK)
                {
                    case 0x01:
                        if (data.Count >= 2)
                        {
                            return_data = new Byte[2];
                            return_data[0] = data[0];
                            return_data[1] = data[1];
                        }
                        break;
                    case 0x02:
                        if (data.Count >= 3)
                        {
                            return_data = new Byte[3];
                            return_data[0] = data[0];
                            return_data[1] = data[1];
                            return_data[2] = data[2];
                        }
                        break;
                    case 0x03:
                        if (data.Count >= 5)
                        {
                            return_data = new Byte[5];
                            return_data[0] = data[0];
                            return_data[1] = data[1];
                            return_data[2] = data[2];
                            return_data[3] = data[3];
                            return_data[4] = data[4];
                        }
                        break;
                }
            }

            // The constructor runs only when enough bytes were found. Otherwise packet is null and
            // false is returned.
            packet = return_data == null ? null : new CySwvDataPacket(return_data);
            return (packet != null);
        }

        public CySwvDataPacket(Byte[] data) : base(data, CySwvPacketType.SWIT)
        {
            // Masking with 0xF8 keeps bits 3 to 7 without shifting them, so a header of 0x0B gives
            // an Address of 0x08.
            Address = (Byte)(data[0] & ADDRESS_MASK);

            Value = new Byte[data.Length-1];
            Array.Copy(data, 1, Value, 0, Value.Length);
        }

        public override string ToString()
        {
            // Payload bytes are decoded as ASCII text, whatever values they hold.
            return "Data: " + System.Text.Encoding.ASCII.GetString(Value);
        }
    }
}
