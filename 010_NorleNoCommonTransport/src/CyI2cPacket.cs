/*
 * Builds the raw I2C address-plus-data bytes for one transfer. When there is data to send after a
 * repeated start, it also builds a second segment. The results are stored alongside settable
 * fields for the acknowledge flag and the returned data. Encoding happens once, in the
 * constructor, so changing Data later does not rebuild PacketData.
 */
namespace NorleNo.Common.Transport
{
    public class CyI2cPacket
    {
        public const int MAX_7BIT_ADDR = 127;
        public const int MAX_10BIT_ADDR = 1023;
        public readonly bool Read;
        public readonly int Address;
        public readonly byte[] PostRestartData;

        byte[] _postRestartPacket;
        public byte[] PostRestartPacketData { get { return _postRestartPacket; } private set { _postRestartPacket = value; } }

        byte[] _packet;
        public byte[] PacketData { get { return _packet; } private set { _packet = value; } }

        byte[] _data;
        public byte[] Data { get { return _data; } set { _data = value; } }

        bool _ack;
        public bool Ack { get { return _ack; } set { _ack = value; } }

        byte[] _returnData;
        public byte[] Result { get { return _returnData; } set { _returnData = value; } }

        /// <summary>
        /// Without post-restart data the transfer has a single segment, and PostRestartPacketData
        /// is empty.
        /// </summary>
        public CyI2cPacket(int address, bool read, byte[] data)
            : this(address, read, data, new byte[0])
        { }

        public CyI2cPacket(int address, bool read, byte[] data, byte[] postRestartData)
        {
            Read = read;
            Address = address;
            Read = read;
            Data = data;
            PostRestartData = postRestartData;
            CreatePacketData();
        }

        private void CreatePacketData()
        {
            int offset;
            // Any address above 127 uses the two-byte 10-bit form.
            if (Address > MAX_7BIT_ADDR)
            {
                PacketData = new byte[Data.Length + 2];
                // With post-restart data, the first segment is always sent as a write, and the
                // read direction moves to the second segment.
                PacketData[0] = CreateUpper10BitAddr(Read && PostRestartData.Length == 0);
                PacketData[1] = (byte)(Address & 0xFF);
                offset = 2;
            }
            else
            {
                PacketData = new byte[Data.Length + 1];
                // Example: address 0x50 with Read set and no post-restart data gives 0xA1.
                PacketData[0] = (byte)((Address << 1) | (Read && PostRestartData.Length == 0 ? 1 : 0));
                offset = 1;
            }
            System.Array.Copy(Data, 0, PacketData, offset, Data.Length);

            if (PostRestartData.Length > 0)
            {
                if (Read)
                {
                    PostRestartPacketData = new byte[PostRestartData.Length + 1];
                    // A read after a repeated start sends only the first address byte, even for
                    // 10-bit addresses.
                    PostRestartPacketData[0] = Address > MAX_7BIT_ADDR ? CreateUpper10BitAddr(true) : (byte)((Address << 1) | 1);
                    offset = 1;
                }
                else
                {
                    if (Address > MAX_7BIT_ADDR)
                    {
                        PostRestartPacketData = new byte[PostRestartData.Length + 2];
                        PostRestartPacketData[0] = CreateUpper10BitAddr(false);
                        PostRestartPacketData[1] = (byte)(Address & 0xFF);
                        offset = 2;
                    }
                    else
                    {
                        PostRestartPacketData = new byte[PostRestartData.Length + 1];
                        PostRestartPacketData[0] = (byte)(Address << 1);
                        offset = 1;
                    }
                }
                System.Array.Copy(PostRestartData, 0, PostRestartPacketData, offset, PostRestartData.Length);
            }
            else
                PostRestartPacketData = new byte[0];
        }
        /// <summary>
        /// Forms the first byte of a 10-bit address, 11110 A9 A8 R/W. For 0x2A5, (0x2A5 &gt;&gt; 7)
        /// &amp; 6 is 4, so a write gives 0xF4 and the second byte is 0xA5.
        /// </summary>
        private byte CreateUpper10BitAddr(bool read)
        {
            return (byte)(0xF0 | ((Address >> 7) & 6) | (read ? 1 : 0));
        }
    }
}
