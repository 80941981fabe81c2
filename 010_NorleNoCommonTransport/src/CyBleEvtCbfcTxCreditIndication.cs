/*
 * Represents an L2CAP event that reports a local channel identifier, a result code and a credit
 * value, laid out as three word parameters. The constructor both stores the fields and builds the
 * parameter list. Parse reads the same three words back in the same order and hands them to that
 * constructor.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
  [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Standard for generated files.")]
  [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1502:ElementMustNotBeOverlyComplex", Justification = "Standard for generated files.")]
  public class CyBleEvtCbfcTxCreditIndication : CyBleEventPacket
  {
    public const UInt16 OPCODE = 1286;

    public readonly UInt16 LocalCID;
    /// <summary>
    /// Read as a 16-bit value and cast, so a code the enum does not name still becomes a Result
    /// value rather than failing.
    /// </summary>
    public readonly CyBleL2capResponseCode Result;
    public readonly UInt16 Credit;

    public CyBleEvtCbfcTxCreditIndication(UInt16 localCID,
                                          CyBleL2capResponseCode result,
                                          UInt16 credit) :
      base(CyBleCommandCategory.L2CAP, OPCODE, new CyBlePacketParamWord(localCID),
                                                       new CyBlePacketParamWord((ushort)result),
                                                       new CyBlePacketParamWord(credit))
    {
      LocalCID = localCID;
      Result = result;
      Credit = credit;
    }

    /// <summary>
    /// The builder lambda extracts from the captured bytes stream, three UInt16 reads in a row.
    /// </summary>
    public static CyBleEvtCbfcTxCreditIndication Parse(CyByteStream bytes)
    {
      return Parse(bytes, 12, OPCODE, (stream, paramBytes) =>
        {
          ushort localCID = bytes.ExtractUInt16();
          var result = (CyBleL2capResponseCode)bytes.ExtractUInt16();
          ushort credit = bytes.ExtractUInt16();

          return new CyBleEvtCbfcTxCreditIndication(localCID, result, credit);
        });
    }
  }
}
