/*
 * Models a GAP event that carries only the opcode of the command it refers to, held as one 16-bit
 * word. Parse reads that word back and passes 8 to the base parser.
 */
using NorleNo.Common.Base.Containers;
namespace NorleNo.Common.Transport
{
	public class CyBleEvtConnectionCancelledNotification : CyBleEventPacket
	{
		public const ushort OPCODE = 0x0694;

        public readonly ushort CommandOpCode;

		public CyBleEvtConnectionCancelledNotification(ushort commandOpCode)
			: base(CyBleCommandCategory.GAP, OPCODE,
                new CyBlePacketParamWord(commandOpCode))
		{
             CommandOpCode = commandOpCode;
		}

		public static CyBleEvtConnectionCancelledNotification Parse(CyByteStream bytes)
		{
			return Parse(bytes, 8, OPCODE,
                (stream, paramBytes) =>
                {
                    var commandOpCode = bytes.ExtractUInt16();
                    return new CyBleEvtConnectionCancelledNotification(commandOpCode);
                });
		}
	}
}
