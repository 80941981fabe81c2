/*
 * Describes the GATT command that reads a characteristic descriptor: the connection handle and the
 * attribute handle become two 16-bit word parameters, in that order, and are also kept as readonly
 * fields.
 */
using System;

namespace NorleNo.Common.Transport
{
    public class CyBleCmdReadCharacteristicDescriptor : CyBleCommandPacket
    {
        public const UInt16 OPCODE = 0xFE0E;
        public readonly UInt16 ConnectionHandle;
        public readonly UInt16 AttributeHandle;
        public CyBleCmdReadCharacteristicDescriptor(UInt16 connectionHandle, UInt16 attributeHandle)
            : base(CyBleCommandCategory.GATT, 5000, OPCODE, new ICyBlePacketParam[]{new CyBlePacketParamWord(connectionHandle), new CyBlePacketParamWord(attributeHandle)})
        {
            this.ConnectionHandle = connectionHandle;
            this.AttributeHandle = attributeHandle;
        }
    }
}
