/*
 * Builds a GATT command with two 16-bit word parameters, connection handle first and MTU size
 * second; the base receives them in that order along with 2000, and the fields keep the raw
 * values.
 */
using NorleNo.Common.Base.Containers;
namespace NorleNo.Common.Transport
{
	public class CyBleCmdExchangeGattMtuSize : CyBleCommandPacket
	{
		public const ushort OPCODE = 0xFE12;

        public readonly ushort ConnectionHandle;
        public readonly ushort MtuSize;

		public CyBleCmdExchangeGattMtuSize(ushort connectionHandle, ushort mtuSize)
			: base(CyBleCommandCategory.GATT, 2000, OPCODE,
                new CyBlePacketParamWord(connectionHandle),
                new CyBlePacketParamWord(mtuSize))
		{
            ConnectionHandle = connectionHandle;
            MtuSize = mtuSize;
		}
	}
}
