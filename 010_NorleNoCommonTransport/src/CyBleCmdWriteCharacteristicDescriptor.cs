/*
 * Describes the GATT command that writes a characteristic descriptor; its parameters are the
 * connection handle, the attribute handle, a word holding the byte count, then the bytes
 * themselves.
 */
using System;

namespace NorleNo.Common.Transport
{
    public class CyBleCmdWriteCharacteristicDescriptor : CyBleCommandPacket
    {
        public const UInt16 OPCODE = 0xFE10;
        public readonly UInt16 ConnectionHandle;
        public readonly UInt16 AttributeHandle;
        public readonly byte[] Values;
        /// <summary>
        /// The count word is read from values.Length, so a null array throws before the base
        /// constructor runs, and an empty array sends a count of 0.
        /// </summary>
        public CyBleCmdWriteCharacteristicDescriptor(UInt16 connectionHandle, UInt16 attributeHandle, byte[] values)
            : base(CyBleCommandCategory.GATT, 5000, OPCODE, 
                    GetParams(new CyBlePacketParamWord(connectionHandle), 
                    new CyBlePacketParamWord(attributeHandle), 
                    new CyBlePacketParamWord((UInt16)values.Length), 
                    ConvertArray(values)))
        {
            this.ConnectionHandle = connectionHandle;
            this.AttributeHandle = attributeHandle;
            this.Values = values;
        }
    }
}
