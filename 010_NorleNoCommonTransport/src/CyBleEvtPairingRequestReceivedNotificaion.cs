/*
 * Models the GAP event that signals a received pairing request, together with the security-level
 * and bonding enums it uses. The packet holds a 16-bit connection handle followed by four single
 * bytes: security level, bonding, encryption key size and authentication response. The constructor
 * and Parse keep this order.
 */
using NorleNo.Common.Base.Containers;
namespace NorleNo.Common.Transport
{
    /// <summary>
    /// Values group by the high nibble, 0x1 for encryption levels and 0x2 for data-signing levels.
    /// Within each group the low nibble rises with protection, so 0x22 is authenticated data
    /// signing.
    /// </summary>
    public enum CyLocalDeviceSecurityLevel : byte
    {
        NO_SECURITY                         = 0x10,
        UNAUTHENTICATED_WITH_ENCRYPTION     = 0x11,
        AUTHENTICATED_WITH_ENCRYPTION       = 0x12,

        UNAUTHENTICATED_WITH_DATA_SIGNING   = 0x21,
        AUTHENTICATED_WITH_DATA_SIGNING     = 0x22,
    }

    public enum CyLocalDeviceBonding : byte
    {
        NO_BONDING          = 0x00,
        BONDING_SUPPORTED   = 0x01,
    }

    public class CyBleEvtPairingRequestReceivedNotificaion : CyBleEventPacket
	{
		public const ushort OPCODE = 0x0692;

        public readonly ushort ConnectionHandle;
        public readonly CyLocalDeviceSecurityLevel SecurityLevel;
        public readonly CyLocalDeviceBonding Bonding;
        public readonly byte EncryptionKeySize;
        public readonly byte AuthenticationResponse;

		/// <summary>
		/// The last two casts to byte change nothing, because encryptionKeySize and
		/// authenticationResponse are already bytes.
		/// </summary>
		public CyBleEvtPairingRequestReceivedNotificaion(ushort connectionHandle, CyLocalDeviceSecurityLevel securityLevel,
			CyLocalDeviceBonding bonding, byte encryptionKeySize, byte authenticationResponse)
			: base(CyBleCommandCategory.GAP, OPCODE,
                new CyBlePacketParamWord(connectionHandle),
                new CyBlePacketParamByte((byte)securityLevel),
                new CyBlePacketParamByte((byte)bonding),
                new CyBlePacketParamByte((byte)encryptionKeySize),
                new CyBlePacketParamByte((byte)authenticationResponse))
		{
            ConnectionHandle = connectionHandle;
            SecurityLevel = securityLevel;
            Bonding = bonding;
            EncryptionKeySize = encryptionKeySize;
            AuthenticationResponse = authenticationResponse;
		}

		public static CyBleEvtPairingRequestReceivedNotificaion Parse(CyByteStream bytes)
		{
			// 12 is six more than the six parameter bytes, one word plus four bytes. The enum
			// casts accept byte values that are not declared members without raising an error.
			return Parse(bytes, 12, OPCODE,
                (stream, paramBytes) =>
                {
                    var connectionHandle = bytes.ExtractUInt16();

                    var securityLevel = (CyLocalDeviceSecurityLevel) bytes.ExtractUInt8();
                    var bonding = (CyLocalDeviceBonding) bytes.ExtractUInt8();
                    var encryptionKeySize = bytes.ExtractUInt8();
                    var authenticationResponse = bytes.ExtractUInt8();
                    return new CyBleEvtPairingRequestReceivedNotificaion(connectionHandle, securityLevel, bonding, encryptionKeySize, authenticationResponse);
                });
		}
	}
}
