/*
 * Builds a GAP command with no parameters, made of just its category, the value 2000 and its
 * opcode.
 */
using NorleNo.Common.Base.Containers;
namespace NorleNo.Common.Transport
{
	public class CyBleCmdGetLocalDeviceSecurity : CyBleCommandPacket
	{
		public const ushort OPCODE = 0xFE8C;

		public CyBleCmdGetLocalDeviceSecurity()
			: base(CyBleCommandCategory.GAP, 2000, OPCODE)
		{
		}
	}
}
