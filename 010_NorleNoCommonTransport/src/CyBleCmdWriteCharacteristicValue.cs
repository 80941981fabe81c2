/*
 * Describes the GATT command that writes a characteristic value, laid out like the descriptor
 * write: connection handle, attribute handle, a count word, then the bytes.
 */
using System;

namespace NorleNo.Common.Transport
{
    public class CyBleCmdWriteCharacteristicValue : CyBleCommandPacket
    {
        public const UInt16 OPCODE = 0xFE0B;
        public readonly UInt16 ConnectionHandle;
        public readonly UInt16 AttributeHandle;
        public readonly byte[] Values;
        /// <summary>
        /// A null values array throws when the count word is built from values.Length; Values keeps
        /// the caller's array itself, so later changes to it show through that field.
        /// </summary>
        public CyBleCmdWriteCharacteristicValue( UInt16 connectionHandle, UInt16 attributeHandle, byte[] values)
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
