/*
 * Represents a GATT indication event carrying a connection handle, a characteristic value handle,
 * a status word and a variable-length value. The constructor lays these out as word parameters,
 * then a length word, then the value bytes. Parse reads them back in that order, using the length
 * word to size the value array, so both sides must change together.
 */
using System;
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
  public class CyBleEvtCharacteristicValueIndication : CyBleEventPacket
  {
    public const UInt16 OPCODE = 1549;

    public readonly UInt16 ConnectionHandle;
    public readonly UInt16 CharacteristicValueHandle;
    public readonly CyBleEvtCmdStatus.StatusCode Status;
    public readonly byte[] IndicatedValue;

    /// <summary>
    /// indicatedValue must not be null, because its Length is read while the base arguments are
    /// built. A length above 65535 wraps when cast to ushort.
    /// </summary>
    public CyBleEvtCharacteristicValueIndication(UInt16 connectionHandle,
                                                 UInt16 characteristicValueHandle,
                                                 CyBleEvtCmdStatus.StatusCode status,
                                                 byte[] indicatedValue) :
      base(CyBleCommandCategory.GATT, OPCODE, GetParams(new CyBlePacketParamWord(connectionHandle),
                                                        new CyBlePacketParamWord(characteristicValueHandle),
                                                        new CyBlePacketParamWord((ushort)status),
                                                        new CyBlePacketParamWord((ushort)indicatedValue.Length),
                                                        ConvertArray(indicatedValue)))
    {
      ConnectionHandle = connectionHandle;
      CharacteristicValueHandle = characteristicValueHandle;
      Status = status;
      IndicatedValue = indicatedValue;
    }

    public static CyBleEvtCharacteristicValueIndication Parse(CyByteStream bytes)
    {
      return Parse(bytes, 14, OPCODE, (stream, paramBytes) =>
        {
          ushort connectionHandle = bytes.ExtractUInt16();
          ushort characteristiceValueHandle = bytes.ExtractUInt16();
          var status = (CyBleEvtCmdStatus.StatusCode)bytes.ExtractUInt16();
          // The length word alone decides how many bytes follow: 3 reads exactly three bytes, and
          // 0 leaves an empty array. paramBytes plays no part in this read.
          ushort length = bytes.ExtractUInt16();
          var indicatedValue = new byte[length];
          for (int i = 0 ; i < indicatedValue.Length ; ++i)
          {
            indicatedValue[i] = bytes.ExtractUInt8();
          }

          return new CyBleEvtCharacteristicValueIndication(connectionHandle, characteristiceValueHandle, status, indicatedValue);
        });
    }
  }
}
