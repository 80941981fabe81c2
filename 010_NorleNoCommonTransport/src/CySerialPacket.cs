namespace NorleNo.Common.Transport
{
    /// <summary>
    /// A transfer on a serial link; Read is true only for the length constructor, which allocates
    /// an empty buffer to be filled.
    /// </summary>
    public class CySerialPacket
    {
        public readonly bool Read;
        byte[] _data;
        public byte[] Data { get { return _data; } set { _data = value; } }

        public CySerialPacket(int length)
        {
            Read = true;
            Data = new byte[length];
        }

        /// <summary>
        /// Write transfer: the caller's array is kept as Data and sent as is.
        /// </summary>
        public CySerialPacket(byte[] data)
        {
            Data = data;
            Read = false;
        }
    }
}
