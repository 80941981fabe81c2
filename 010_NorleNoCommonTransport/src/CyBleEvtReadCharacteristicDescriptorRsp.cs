/*
 * Represents the GATT response that carries a characteristic descriptor's value. Its parameters
 * are the command opcode word, the connection handle word, a word with the value's length, then
 * the value bytes; Parse reads the same layout back into a new instance.
 */
using System;
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
    public class CyBleEvtReadCharacteristicDescriptorRsp : CyBleEventPacket
    {
        public const UInt16 OPCODE = 0x060A;
        public readonly UInt16 CommandOpCode;
        public readonly UInt16 ConnectionHandle;
        public readonly byte[] DescriptorValue;
        /// <summary>
        /// The length word is taken from descriptorValue.Length, so a null array throws and an
        /// empty one gives a length of 0.
        /// </summary>
        public CyBleEvtReadCharacteristicDescriptorRsp(UInt16 commandOpCode, UInt16 connectionHandle, byte[] descriptorValue)
            : base(CyBleCommandCategory.GATT, OPCODE, GetParams(new CyBlePacketParamWord(commandOpCode), new CyBlePacketParamWord(connectionHandle), new CyBlePacketParamWord((UInt16)descriptorValue.Length), ConvertArray(descriptorValue)))
        {
            CommandOpCode = commandOpCode;
            ConnectionHandle = connectionHandle;
            DescriptorValue = descriptorValue;
        }
        public static new CyBleEvtReadCharacteristicDescriptorRsp Parse(CyByteStream bytes)
        {
            return Parse<CyBleEvtReadCharacteristicDescriptorRsp>(bytes, 6 + 6, OPCODE, (stream, paramBytes) =>
            {
                UInt16 CommandOpCode = bytes.ExtractUInt16();
                UInt16 ConnectionHandle = bytes.ExtractUInt16();
                UInt16 DescriptorValueLength = bytes.ExtractUInt16();
                // The length word sizes the array and drives the loop. For a length of 3 the loop
                // calls ExtractUInt8 three times; for 0 it reads nothing more and passes an empty
                // array on.
                byte[] DescriptorValue = new byte[DescriptorValueLength];
                for (int index = 0; index < DescriptorValue.Length; index++)
                {
                    DescriptorValue[index] = bytes.ExtractUInt8();
                }
                return new CyBleEvtReadCharacteristicDescriptorRsp(CommandOpCode, ConnectionHandle, DescriptorValue);
            });
        }
    }
}
