using NorleNo.Common.Base.Containers;
namespace NorleNo.Common.Transport
{
    /// <summary>
    /// En uint16 opCode;
    /// Command opcode
    /// 
    /// Stat conHandle;
    /// Connection handle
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
    public class CyBleEvtGetPeerDeviceSecurityRsp : CyBleEventPacket
    {
        /// <summary>
        /// Opcode of this event, checked by Parse against the incoming packet; the new modifier
        /// hides the base class constant so each packet type carries its own value.
        /// </summary>
        new public const ushort OPCODE = 0x0688;

        /// <summary>
        /// Command opcode
        /// </summary>
        public readonly ushort CommandOpCode;
        /// <summary>
        /// Connection handle
        /// </summary>
        public readonly ushort ConnectionHandle;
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
        /// The parameter array order is the wire order: opcode word, handle word, then four bytes,
        /// eight parameter bytes in all. Reordering these entries changes the bytes sent and breaks
        /// Parse.
        /// </summary>
        public CyBleEvtGetPeerDeviceSecurityRsp(ushort commandOpCode, ushort connectionHandle, CyLocalDeviceSecurityLevel securityLevel, CyLocalDeviceBonding bonding, byte encryptionKeySize, byte authenticationResponse)
            : base(CyBleCommandCategory.GAP, OPCODE,
            new ICyBlePacketParam[]
            {
                new CyBlePacketParamWord(commandOpCode),
                new CyBlePacketParamWord(connectionHandle),
                new CyBlePacketParamByte((byte)securityLevel),
                new CyBlePacketParamByte((byte)bonding),
                new CyBlePacketParamByte(encryptionKeySize),
                new CyBlePacketParamByte(authenticationResponse)
            })
        {
            CommandOpCode = commandOpCode;
            ConnectionHandle = connectionHandle;
            SecurityLevel = securityLevel;
            Bonding = bonding;
            EncryptionKeySize = encryptionKeySize;
            AuthenticationResponse = authenticationResponse;
        }

        public static CyBleEvtGetPeerDeviceSecurityRsp Parse(CyByteStream bytes)
        {
            // The 14 is the total packet length checked by the base parser, six more than the
            // eight parameter bytes. It must change if a field is added or resized.
            return CyBleEventPacket.Parse<CyBleEvtGetPeerDeviceSecurityRsp>(bytes, 14, OPCODE, (stream, paramBytes) =>
            {
                // Fields are read from the shared stream in the same order the constructor writes
                // them; each extract advances the stream, so the read order is significant.
                var commandOpCode = bytes.ExtractUInt16();
                var connectionHandle = bytes.ExtractUInt16();
                // The casts do not validate, so a byte outside the enum range still yields an enum
                // value with no named member.
                var securityLevel = (CyLocalDeviceSecurityLevel) bytes.ExtractUInt8();
                var bonding = (CyLocalDeviceBonding) bytes.ExtractUInt8();
                var encryptionKeySize = bytes.ExtractUInt8();
                var authenticationResponse = bytes.ExtractUInt8();
                return new CyBleEvtGetPeerDeviceSecurityRsp(commandOpCode, connectionHandle, securityLevel, bonding, encryptionKeySize, authenticationResponse);
            });
        }
    }
}
