/*
 * Builds a GAP command packet whose only parameter is one peer address; the base receives the
 * category, the value 5000, the opcode and that address.
 */
using NorleNo.Common.Base.Containers;
namespace NorleNo.Common.Transport
{
	public class CyBleCmdEstablishConnection : CyBleCommandPacket
	{
		public const ushort OPCODE = 0xFE97;

        public readonly CyBlePacketParamAddr PeerBDAddr;

		public CyBleCmdEstablishConnection(CyBlePacketParamAddr peerBDAddr)
			: base(CyBleCommandCategory.GAP, 5000, OPCODE, peerBDAddr)
		{
            // The address is kept as a field so it can be read back without decoding the packet
            // parameters.
            PeerBDAddr = peerBDAddr;
		}
	}
}
