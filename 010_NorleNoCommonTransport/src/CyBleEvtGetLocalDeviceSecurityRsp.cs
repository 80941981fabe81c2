using NorleNo.Common.Base.Containers;
namespace NorleNo.Common.Transport
{
    /// <summary>
    /// En uint16 opCode;
    /// Command opcode
    /// 
    /// En uint8 level; enum { Unauthenticated = 0x00, AuthenticatedLowSecurity = 0x01, AuthenticatedMediumSecurity = 0x02, AuthenticatedHighSecurity = 0x03, AuthenticatedFipsCertification = 0x04 };
    /// Security level of the connection
    /// 
    /// En uint8 bonding; enum { NoBonding = 0x00, RetainForConnection = 0x01, RetainPermenentlyForApplicationRestart = 0x02 };
    /// Bonding status of the connection. Note: Possible values for GAP Peripheral/GAP Central":  Stack level 2.0: NoBonding only Stack level 3.0: NoBonding or RetainPermanently."
    /// 
    /// uint8 encKeySize;
    /// Encryption key size
    /// 
    /// En uint8 authResponse; enum { InsufficientKeyLength = 0x00, SufficientKeyLength = 0x01 };
    /// Authentication Error Response
    /// </summary>
    public class CyBleEvtGetLocalDeviceSecurityRsp : CyBleEventPacket
    {
        /// <summary>
        /// Differs from the peer variant's opcode by one; the two layouts differ, so the opcode is
        /// what keeps Parse from reading one as the other.
        /// </summary>
        new public const ushort OPCODE = 0x0687;
        
        /// <summary>
        /// Command opcode
        /// </summary>
        public readonly ushort CommandOpCode;
        /// <summary>
        /// Security level of the connection
        /// </summary>
        public readonly CyLocalDeviceSecurityLevel SecurityLevel;
        /// <summary>
        /// Bonding status of the connection. Note: Possible values for GAP Peripheral/GAP Central":  Stack level 2.0: NoBonding only Stack level 3.0: NoBonding or RetainPermanently.
        /// </summary>
        public readonly CyLocalDeviceBonding Bonding;
        /// <summary>
        /// Encryption key size
        /// </summary>
        public readonly byte EncryptionKeySize;
        /// <summary>
        /// Authentication Error Response
        /// </summary>
        public readonly byte AuthenticationResponse;

        /// <summary>
        /// Same layout as the peer variant without the connection handle: opcode word followed by
        /// four bytes, six parameter bytes.
        /// </summary>
        public CyBleEvtGetLocalDeviceSecurityRsp(ushort commandOpCode, CyLocalDeviceSecurityLevel securityLevel, CyLocalDeviceBonding bonding, byte encryptionKeySize, byte authenticationResponse)
            : base(CyBleCommandCategory.GAP, OPCODE,
            new ICyBlePacketParam[]
            {
                new CyBlePacketParamWord(commandOpCode),
                new CyBlePacketParamByte((byte)securityLevel),
                new CyBlePacketParamByte((byte)bonding),
                new CyBlePacketParamByte(encryptionKeySize),
                new CyBlePacketParamByte(authenticationResponse)
            })
        {
            CommandOpCode = commandOpCode;
            SecurityLevel = securityLevel;
            Bonding = bonding;
            EncryptionKeySize = encryptionKeySize;
            AuthenticationResponse = authenticationResponse;
        }

        public static CyBleEvtGetLocalDeviceSecurityRsp Parse(CyByteStream bytes)
        {
            // The expected length of 12 is two less than the peer variant because the two-byte
            // handle is absent. Both values rise and fall together with the parameter size.
            return CyBleEventPacket.Parse<CyBleEvtGetLocalDeviceSecurityRsp>(bytes, 12, OPCODE, (stream, paramBytes) =>
            {
                // Read order must match the constructor's parameter order, since the stream is
                // consumed sequentially.
                var commandOpCode = bytes.ExtractUInt16();
                var securityLevel = (CyLocalDeviceSecurityLevel)bytes.ExtractUInt8();
                var bonding = (CyLocalDeviceBonding)bytes.ExtractUInt8();
                var encryptionKeySize = bytes.ExtractUInt8();
                var authenticationResponse = bytes.ExtractUInt8();
                return new CyBleEvtGetLocalDeviceSecurityRsp(commandOpCode, securityLevel, bonding, encryptionKeySize, authenticationResponse);
            });
        }
    }
}
