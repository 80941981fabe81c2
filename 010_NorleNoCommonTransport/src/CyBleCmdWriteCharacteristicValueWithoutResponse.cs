/*
 * Builds a GATT write command from a connection handle and an attribute handle, followed by a
 * length word and the value bytes. It keeps the three inputs in readonly fields.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
  [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Standard for generated files.")]
  [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1502:ElementMustNotBeOverlyComplex", Justification = "Standard for generated files.")]
  public class CyBleCmdWriteCharacteristicValueWithoutResponse : CyBleCommandPacket
  {
    public const UInt16 OPCODE = 65034;

    public readonly UInt16 ConnectionHandle;
    public readonly UInt16 AttributeHandle;
    public readonly byte[] Values;

    /// <summary>
    /// values must not be null, because its Length is read while the base arguments are built,
    /// before the body runs. A length above 65535 wraps in the ushort cast. Values shares the
    /// caller's array rather than copying it.
    /// </summary>
    public CyBleCmdWriteCharacteristicValueWithoutResponse(UInt16 connectionHandle,
                                                           UInt16 attributeHandle,
                                                           byte[] values) :
      base(CyBleCommandCategory.GATT, 5000, OPCODE, GetParams(new CyBlePacketParamWord(connectionHandle),
                                                              new CyBlePacketParamWord(attributeHandle),
                                                              new CyBlePacketParamWord((ushort)values.Length),
                                                              ConvertArray(values)))
    {
      ConnectionHandle = connectionHandle;
      AttributeHandle = attributeHandle;
      Values = values;
    }
  }
}
