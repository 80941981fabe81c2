/*
 * Represents a GAP response made of a command opcode word followed by a list of address
 * parameters, with no count field between them. The constructor flattens the two into one
 * parameter list through GetParams. Parse recovers the entries from the size it is given.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
  [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Standard for generated files.")]
  [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1502:ElementMustNotBeOverlyComplex", Justification = "Standard for generated files.")]
  public class CyBleEvtGetWhiteListRsp : CyBleEventPacket
  {
    public const UInt16 OPCODE = 1673;

    public readonly UInt16 CommandOpCode;
    public readonly CyBlePacketParamAddr[] WhiteList;

    /// <summary>
    /// The array is passed to GetParams as is and kept by reference in WhiteList.
    /// </summary>
    public CyBleEvtGetWhiteListRsp(UInt16 commandOpCode,
                                   CyBlePacketParamAddr[] whiteList) :
      base(CyBleCommandCategory.GAP, OPCODE, GetParams(new CyBlePacketParamWord(commandOpCode),
                                                       whiteList))
    {
      CommandOpCode = commandOpCode;
      WhiteList = whiteList;
    }

    public static CyBleEvtGetWhiteListRsp Parse(CyByteStream bytes)
    {
      return Parse(bytes, 10, OPCODE, (stream, paramBytes) =>
        {
          ushort commandOpCode = bytes.ExtractUInt16();

          var whiteList = new List<CyBlePacketParamAddr>();
          // The entry count comes only from paramBytes. The loop starts at 4 and steps by 7 per
          // address, so paramBytes 18 reads two entries (i = 4 and 11), and paramBytes 4 or less
          // yields an empty array.
          for (uint i = 4 ; i < paramBytes ; i += 7)
          {
            whiteList.Add(CyBlePacketParamAddr.Parse(bytes));
          }

          return new CyBleEvtGetWhiteListRsp(commandOpCode, whiteList.ToArray());
        });
    }
  }
}
