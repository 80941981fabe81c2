/*
 * Describes the GATT command that reads a characteristic value, differing from the descriptor read
 * only in its opcode; the connection handle and then the attribute handle go in as two word
 * parameters and stay readable as fields.
 */
using System;

namespace NorleNo.Common.Transport
{
    public class CyBleCmdReadCharacteristicValue : CyBleCommandPacket
    {
        public const UInt16 OPCODE = 0xFE06;
        public readonly UInt16 ConnectionHandle;
        public readonly UInt16 AttributeHandle;
        public CyBleCmdReadCharacteristicValue(UInt16 connectionHandle, UInt16 attributeHandle)
            : base(CyBleCommandCategory.GATT, 5000, OPCODE, new ICyBlePacketParam[]{new CyBlePacketParamWord(connectionHandle), new CyBlePacketParamWord(attributeHandle)})
        {
            this.ConnectionHandle = connectionHandle;
            this.AttributeHandle = attributeHandle;
        }
    }
}
