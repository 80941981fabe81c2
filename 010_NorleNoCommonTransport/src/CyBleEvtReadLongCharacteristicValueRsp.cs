/*
 * Represents the GATT response to a long characteristic read: a command opcode word, a connection
 * handle word, a length word and then that many value bytes. The constructor builds this layout
 * and Parse reads it back in the same order, so the two must change together.
 */
using System;
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
  public class CyBleEvtReadLongCharacteristicValueRsp : CyBleEventPacket
  {
    public const UInt16 OPCODE = 1544;

    public readonly UInt16 CommandOpCode;
    public readonly UInt16 ConnectionHandle;
    public readonly byte[] Value;

    /// <summary>
    /// value must not be null, and its length is cast to ushort for the length word.
    /// </summary>
    public CyBleEvtReadLongCharacteristicValueRsp(UInt16 commandOpCode,
                                                  UInt16 connectionHandle,
                                                  byte[] value) :
      base(CyBleCommandCategory.GATT, OPCODE, GetParams(new CyBlePacketParamWord(commandOpCode),
                                                        new CyBlePacketParamWord(connectionHandle),
                                                        new CyBlePacketParamWord((ushort)value.Length),
                                                        ConvertArray(value)))
    {
      CommandOpCode = commandOpCode;
      ConnectionHandle = connectionHandle;
      Value = value;
    }

    public static CyBleEvtReadLongCharacteristicValueRsp Parse(CyByteStream bytes)
    {
      return Parse(bytes, 12, OPCODE, (stream, paramBytes) =>
        {
          ushort commandOpCode = bytes.ExtractUInt16();
          ushort connectionHandle = bytes.ExtractUInt16();
          // The length word sets both the array size and the number of bytes consumed, so 0 gives
          // an empty Value.
          ushort length = bytes.ExtractUInt16();
          var value = new byte[length];
          for (int i = 0 ; i < value.Length ; ++i)
          {
            value[i] = bytes.ExtractUInt8();
          }

          return new CyBleEvtReadLongCharacteristicValueRsp(commandOpCode, connectionHandle, value);
        });
    }
  }
}
