/*
 * Builds a GAP command that sets the local security level, bonding mode, encryption key size and
 * authentication response. Each value is sent as a single byte parameter, and the four inputs are
 * kept in readonly fields.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
  [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Standard for generated files.")]
  [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1502:ElementMustNotBeOverlyComplex", Justification = "Standard for generated files.")]
  public class CyBleCmdSetLocalDeviceSecurity : CyBleCommandPacket
  {
    public const UInt16 OPCODE = 65165;

    public readonly CyLocalDeviceSecurityLevel SecurityLevel;
    public readonly CyLocalDeviceBonding Bonding;
    public readonly byte EncryptionKeySize;
    public readonly byte AuthenticationResponse;

    /// <summary>
    /// The two enums are cast to byte, so only their low eight bits are sent. The two plain bytes,
    /// EncryptionKeySize included, pass with no range check. The order is level, bonding, key size,
    /// response.
    /// </summary>
    public CyBleCmdSetLocalDeviceSecurity(CyLocalDeviceSecurityLevel securityLevel,
                                          CyLocalDeviceBonding bonding,
                                          byte encryptionKeySize,
                                          byte authenticationResponse) :
      base(CyBleCommandCategory.GAP, 2000, OPCODE, new CyBlePacketParamByte((byte)securityLevel),
                                                   new CyBlePacketParamByte((byte)bonding),
                                                   new CyBlePacketParamByte(encryptionKeySize),
                                                   new CyBlePacketParamByte(authenticationResponse))
    {
      SecurityLevel = securityLevel;
      Bonding = bonding;
      EncryptionKeySize = encryptionKeySize;
      AuthenticationResponse = authenticationResponse;
    }
  }
}
