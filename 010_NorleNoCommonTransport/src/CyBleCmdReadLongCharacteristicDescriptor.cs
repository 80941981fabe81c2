/*
 * Builds a GATT command that names a connection, an attribute handle and an offset, each wrapped
 * as a word parameter. The three values are also kept in readonly fields, so callers can read back
 * what the packet holds.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
  [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Standard for generated files.")]
  [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1502:ElementMustNotBeOverlyComplex", Justification = "Standard for generated files.")]
  public class CyBleCmdReadLongCharacteristicDescriptor : CyBleCommandPacket
  {
    public const UInt16 OPCODE = 65039;

    public readonly UInt16 ConnectionHandle;
    public readonly UInt16 AttributeHandle;
    public readonly UInt16 Offset;

    /// <summary>
    /// The parameters go to the base in the order connection, attribute, offset, and nothing is
    /// range-checked. The fields are assigned only after the base constructor has run.
    /// </summary>
    public CyBleCmdReadLongCharacteristicDescriptor(UInt16 connectionHandle,
                                                    UInt16 attributeHandle,
                                                    UInt16 offset) :
      base(CyBleCommandCategory.GATT, 5000, OPCODE, new CyBlePacketParamWord(connectionHandle),
                                                    new CyBlePacketParamWord(attributeHandle),
                                                    new CyBlePacketParamWord(offset))
    {
      ConnectionHandle = connectionHandle;
      AttributeHandle = attributeHandle;
      Offset = offset;
    }
  }
}
