/*
 * Builds a GENERAL-category command packet that carries only OPCODE and no parameters. The
 * constructor takes no arguments and passes an empty parameter array, so every instance holds the
 * same payload.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
  [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Standard for generated files.")]
  [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1502:ElementMustNotBeOverlyComplex", Justification = "Standard for generated files.")]
  public class CyBleCmdGetSupportedGapRoles : CyBleCommandPacket
  {
    public const UInt16 OPCODE = 64515;

    public CyBleCmdGetSupportedGapRoles()
      : base(CyBleCommandCategory.GENERAL, 1000, OPCODE, new ICyBlePacketParam[0])
    {
    }
  }
}
