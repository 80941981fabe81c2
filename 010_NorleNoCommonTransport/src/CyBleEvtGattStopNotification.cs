/*
 * Models a GATT event that holds only a command opcode as one 16-bit word. The constructor and
 * Parse keep that single parameter, and Parse gives the base parser 8.
 */
using NorleNo.Common.Base.Containers;
namespace NorleNo.Common.Transport
{
	public class CyBleEvtGattStopNotification : CyBleEventPacket
	{
		public const ushort OPCODE = 0x0610;

        public readonly ushort CommandOpCode;

		public CyBleEvtGattStopNotification(ushort commandOpCode)
			: base(CyBleCommandCategory.GATT, OPCODE,
                new CyBlePacketParamWord(commandOpCode))
		{
            CommandOpCode = commandOpCode;
		}

		public static CyBleEvtGattStopNotification Parse(CyByteStream bytes)
		{
			return Parse(bytes, 8, OPCODE,
                (stream, paramBytes) =>
                {
                    var commandOpCode = bytes.ExtractUInt16();
                    return new CyBleEvtGattStopNotification(commandOpCode);
                });
		}
	}
}
