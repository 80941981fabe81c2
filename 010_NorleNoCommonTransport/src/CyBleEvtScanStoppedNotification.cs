/*
 * Represents a GAP notification that carries no parameters. The constructor passes an empty
 * parameter array, and Parse returns a new instance without reading any field, so anything done
 * with the stream happens in the base Parse.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
  [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Standard for generated files.")]
  [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1502:ElementMustNotBeOverlyComplex", Justification = "Standard for generated files.")]
  public class CyBleEvtScanStoppedNotification : CyBleEventPacket
  {
    public const UInt16 OPCODE = 1681;

    public CyBleEvtScanStoppedNotification()
      : base(CyBleCommandCategory.GAP, OPCODE, new ICyBlePacketParam[0])
    {
    }

    public static CyBleEvtScanStoppedNotification Parse(CyByteStream bytes)
    {
      // Both lambda arguments are ignored.
      return Parse(bytes, 6, OPCODE, (stream, paramBytes) => new CyBleEvtScanStoppedNotification());
    }
  }
}
