using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
    /// <summary>
    /// An event whose opcode has no decoder: the opcode and the raw parameter bytes.
    /// </summary>
    public class CyUnknownBleEventPacket : CyBleEventPacket
    {
        public readonly byte[] Data;

        public CyUnknownBleEventPacket(ushort opCode, byte[] data)
            : base(CyBleCommandCategory.GENERAL, opCode, ConvertArray(data))
        {
            Data = data;
        }

        /// <summary>
        /// Takes one whole packet off the stream, which must hold it; the length field counts the
        /// opcode and the parameters.
        /// </summary>
        public static CyUnknownBleEventPacket ParseUnknownPacket(CyByteStream bytes)
        {
            bytes.ExtractUInt16();
            ushort length = bytes.ExtractUInt16();
            ushort opCode = bytes.ExtractUInt16();
            byte[] data = new byte[length - 2];
            for (int i = 0; i < data.Length; i++)
            {
                data[i] = bytes.ExtractUInt8();
            }
            return new CyUnknownBleEventPacket(opCode, data);
        }
    }
}
