/*
 * Models the L2CAP event that reports the outcome of a credit-based connection: command opcode,
 * connection handle, local channel id, response code, MTU, MPS and credit count, each a 16-bit
 * word. The constructor builds the base packet's parameter list from these seven words in a fixed
 * order. Parse reads them back in that same order, so both must change together.
 */
using NorleNo.Common.Base.Containers;
namespace NorleNo.Common.Transport
{
	/// <summary>
	/// The enum is ushort-backed, so a code casts straight to and from the 16-bit word it travels
	/// in.
	/// </summary>
	public enum CyBleL2capResponseCode : ushort
	{
		L2CAP_CONNECTION_SUCCESSFUL                     = 0x0000,
        L2CAP_CONNECTION_PENDING                        = 0x0001, /* Connection Pending */
        L2CAP_CONNECTION_REFUSED_PSM_UNSUPPORTED        = 0x0002, /* Refused because PSM is not supported */
        L2CAP_CONNECTION_REFUSED_SECURITY_BLOCK         = 0x0003, /* Refused due to security constraints */
        L2CAP_CONNECTION_REFUSED_NO_RESOURCE            = 0x0004, /* Refused due to Source CID not assigned */
	}

	public class CyBleEvtCbfcConnectionConfirmation : CyBleEventPacket
	{
		public const ushort OPCODE = 0x0501;

		public readonly ushort CommandOpCode;
		public readonly ushort ConnectionHandle;
		public readonly ushort LocalCID;
        public readonly CyBleL2capResponseCode ResponseCode;
		public readonly ushort MTU;
		public readonly ushort MPS;
		public readonly ushort Credit;

		public CyBleEvtCbfcConnectionConfirmation(ushort commandOpCode, ushort connectionHandle, ushort localCID, CyBleL2capResponseCode responseCode,
			ushort mTU, ushort mPS, ushort credit)
			: base(CyBleCommandCategory.L2CAP, OPCODE,
                new CyBlePacketParamWord(commandOpCode),
                new CyBlePacketParamWord(connectionHandle),
                new CyBlePacketParamWord(localCID),
                new CyBlePacketParamWord((ushort)responseCode),
                new CyBlePacketParamWord(mTU),
                new CyBlePacketParamWord(mPS),
                new CyBlePacketParamWord(credit))
		{
		    CommandOpCode = commandOpCode;
            ConnectionHandle = connectionHandle;
            LocalCID = localCID;
            ResponseCode = responseCode;
            MTU = mTU;
            MPS = mPS;
            Credit = credit;
		}

		public static CyBleEvtCbfcConnectionConfirmation Parse(CyByteStream bytes)
		{
			// 20 is six more than the 14 parameter bytes this lambda reads, seven words in
			// constructor order. The fields come from the captured bytes stream, not from the
			// lambda's stream argument.
			return Parse(bytes, 20, OPCODE,
                (stream, paramBytes) =>
                {
                    var commandOpCode = bytes.ExtractUInt16();
                    var connectionHandle = bytes.ExtractUInt16();
                    var localCid = bytes.ExtractUInt16();
                    // This cast accepts any 16-bit value. A code outside the declared members is
                    // kept as an unnamed enum value and is not rejected.
                    var responseCode = (CyBleL2capResponseCode) bytes.ExtractUInt16();
                    var mtu = bytes.ExtractUInt16();
                    var mps = bytes.ExtractUInt16();
                    var credit = bytes.ExtractUInt16();
                    return new CyBleEvtCbfcConnectionConfirmation(commandOpCode, connectionHandle, localCid, responseCode, mtu, mps, credit);
                });
		}
	}
}
