/*
 * Describes one USB transfer on a pipe: either a read holding a zero-filled buffer of the
 * requested length, or a write holding the caller's bytes.
 */
namespace NorleNo.Common.Transport
{
    public class CyUsbPacket
    {
        public readonly bool Read;
        public readonly CyUsbPipe Pipe;
        byte[] _data;
        public byte[] Data { get { return _data; } set { _data = value; } }

        public CyUsbPacket(CyUsbPipe pipe, int length)
        {
            Pipe = pipe;
            Read = true;
            Data = new byte[length];
        }

        public CyUsbPacket(CyUsbPipe pipe, byte[] data)
        {
            Pipe = pipe;
            Data = data;
            Read = false;
        }
    }
}
