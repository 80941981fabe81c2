/*
 * Models the L2CAP event that delivers received data on a local channel. It holds the channel id,
 * a result code, and then a 16-bit length followed by that many data bytes. The constructor and
 * Parse use the same layout.
 */
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
	public class CyBleEvtCbfcDataReceivedNotification : CyBleEventPacket
	{
		public const ushort OPCODE = 0x0504;

        public readonly ushort LocalCID;
        public readonly CyBleL2capResponseCode Result;
        public readonly byte[] Data;

		/// <summary>
		/// The length word comes from data.Length cast to ushort, so the length and the byte
		/// parameters are built from the same array.
		/// </summary>
		public CyBleEvtCbfcDataReceivedNotification(ushort localCID, CyBleL2capResponseCode result, byte[] data)
			: base(CyBleCommandCategory.L2CAP, OPCODE,
                CyBlePacket.GetParams(
                    new CyBlePacketParamWord(localCID),
                    new CyBlePacketParamWord((ushort)result),
                    new CyBlePacketParamWord((ushort)data.Length),
                    CyBlePacket.ConvertArray(data)
                )
            )
		{
		    LocalCID = localCID;
            Result = result;
            Data = data;
		}

		public static CyBleEvtCbfcDataReceivedNotification Parse(CyByteStream bytes)
		{
			// 12 is six more than the six fixed parameter bytes. The variable part is then read as
			// the length word plus that many single bytes, so a length of 3 consumes 3 more bytes.
			return Parse(bytes, 12, OPCODE,
                (stream, paramBytes) =>
                {
                    var localCid = bytes.ExtractUInt16();
                    var result = (CyBleL2capResponseCode) bytes.ExtractUInt16();
                    var length = bytes.ExtractUInt16();
                    // A zero length gives an empty array, and the loop below does not run.
                    var data = new byte[length];
                    for (int i = 0; i < data.Length; i++)
                    {
                        data[i] = bytes.ExtractUInt8();
                    }
                    return new CyBleEvtCbfcDataReceivedNotification(localCid, result, data);
                });
		}
	}
}
