/*
 * Packs an attribute handle, an offset and a value array into one packet parameter. GetBytes
 * writes them as little-endian 16-bit fields followed by the raw value bytes.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
  [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Standard for generated files.")]
  [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1502:ElementMustNotBeOverlyComplex", Justification = "Standard for generated files.")]
  public class CyBlePacketParamCharacteristicValueWithOffset : ICyBlePacketParam
  {
    public readonly UInt16 AttributeHandle;
    public readonly UInt16 Offset;
    public readonly byte[] Values;

    public CyBlePacketParamCharacteristicValueWithOffset(UInt16 attributeHandle, UInt16 offset, byte[] values)
    {
      AttributeHandle = attributeHandle;
      Offset = offset;
      Values = values;
    }

    #region ICyBlePacketParam Members

    public byte[] GetBytes()
    {
      // Six header bytes precede the value: handle 0x0012, offset 4 and values { 0xAA, 0xBB } give
      // 12 00 04 00 02 00 AA BB. Values is first dereferenced here, so a null array fails in
      // GetBytes rather than at construction. A length above 65535 keeps only its low 16 bits.
      var data = new byte[6 + Values.Length];

      data[0] = (byte)AttributeHandle;
      data[1] = (byte)(AttributeHandle >> 8);
      data[2] = (byte)Offset;
      data[3] = (byte)(Offset >> 8);
      data[4] = (byte)Values.Length;
      data[5] = (byte)(Values.Length >> 8);
      Array.Copy(Values, 0, data, 6, Values.Length);

      return data;
    }

    #endregion
  }
}
