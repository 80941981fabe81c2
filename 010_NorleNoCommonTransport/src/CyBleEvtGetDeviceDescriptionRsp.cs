/*
 * Represents the general event that describes the device with a manufacturer string and a product
 * string, both kept as raw byte arrays. After the command opcode word, each string travels as a
 * one-byte length followed by that many bytes. The constructor writes this layout through
 * GetParams, and Parse reads it back in the same order through the shared event parser.
 */
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
    public class CyBleEvtGetDeviceDescriptionRsp : CyBleEventPacket
    {
        public const ushort OPCODE = 0x040a;

        public readonly ushort CommandOpCode;
        public readonly byte[] ManufacturerString;
        public readonly byte[] ProductString;

        /// <summary>
        /// Both arrays must be non-null, and each length is cast to a byte, so each string is
        /// expected to be at most 255 bytes long.
        /// </summary>
        public CyBleEvtGetDeviceDescriptionRsp(ushort commandOpCode, byte[] manufacturerString, byte[] productString)
            : base(CyBleCommandCategory.GENERAL, OPCODE,
            CyBlePacket.GetParams(new CyBlePacketParamWord(commandOpCode),
                                  new CyBlePacketParamByte((byte)manufacturerString.Length),
                                  CyBlePacket.ConvertArray(manufacturerString),
                                  new CyBlePacketParamByte((byte)productString.Length),
                                  CyBlePacket.ConvertArray(productString)))
        {
            CommandOpCode = commandOpCode;
            ManufacturerString = manufacturerString;
            ProductString = productString;
        }

        public static CyBleEvtGetDeviceDescriptionRsp Parse(CyByteStream bytes)
        {
            return CyBleEventPacket.Parse<CyBleEvtGetDeviceDescriptionRsp>(
                bytes, 10, OPCODE,
                (stream, paramBytes) =>
                {
                    ushort commandOpCode = bytes.ExtractUInt16();
                    // A zero length gives an empty array and the loop reads nothing; the next byte
                    // read is then the product length.
                    byte manufacturerStringLen = bytes.ExtractUInt8();
                    byte[] manufacturerString = new byte[manufacturerStringLen];
                    for (var i = 0; i < manufacturerString.Length; i++)
                    {
                        manufacturerString[i] = bytes.ExtractUInt8();
                    }

                    // The product length is read only after every manufacturer byte has been
                    // consumed, so the second string cannot be located without reading the first.
                    byte productStrLen = bytes.ExtractUInt8();
                    byte[] productString = new byte[productStrLen];
                    for (var i = 0; i < productString.Length; i++)
                    {
                        productString[i] = bytes.ExtractUInt8();
                    }

                    return new CyBleEvtGetDeviceDescriptionRsp(commandOpCode, manufacturerString, productString);
                }
                );
        }

    }
}
