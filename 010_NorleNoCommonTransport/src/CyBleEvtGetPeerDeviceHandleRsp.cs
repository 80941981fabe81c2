/*
 * Represents a GAP event packet that answers a peer-device-handle request. It carries the echoed
 * command opcode, a connection handle and the peer's Bluetooth device address. The constructor
 * passes these to the base packet as parameters in that order, and Parse reads them back from the
 * byte stream in the same order.
 */
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
	public class CyBleEvtGetPeerDeviceHandleRsp : CyBleEventPacket
	{
		public const ushort OPCODE = 0x0683;

		public readonly ushort CommandOpCode;

		public readonly ushort ConnectionHandle;

		public readonly CyBlePacketParamAddr PeerBDAddr;

		public CyBleEvtGetPeerDeviceHandleRsp(ushort commandOpCode, ushort connectionHandle, CyBlePacketParamAddr peerBDAddr) :
			base(CyBleCommandCategory.GAP, OPCODE, new ICyBlePacketParam[] { new CyBlePacketParamWord(commandOpCode), new CyBlePacketParamWord(connectionHandle), peerBDAddr })
		{
			CommandOpCode = commandOpCode;
			ConnectionHandle = connectionHandle;
			PeerBDAddr = peerBDAddr;
		}

		public static CyBleEvtGetPeerDeviceHandleRsp Parse(CyByteStream bytes)
		{
			return Parse(bytes, 17, OPCODE, (stream, paramBytes) =>
			{
				// The read order must match the parameter order given to the base constructor, so
				// change the two together.
				var commandOpCode = bytes.ExtractUInt16();
				var connectionHandle = bytes.ExtractUInt16();
				var peerBDAddr = CyBlePacketParamAddr.Parse(bytes);

				return new CyBleEvtGetPeerDeviceHandleRsp(commandOpCode, connectionHandle, peerBDAddr);
			});
		}
	}
}
