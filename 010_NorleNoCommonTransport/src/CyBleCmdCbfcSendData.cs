/*
 * Builds the L2CAP command with opcode 0xFD05. Its parameters are the connection handle, LocalCID,
 * payload length and payload bytes, in that order, and the inputs are also kept as read-only
 * fields.
 */
using NorleNo.Common.Base;
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
  public class CyBleCmdCbfcSendData : CyBleCommandPacket
  {
    public const ushort OPCODE = 0xFD05;
    public readonly ushort ConnectionHandle;
    public readonly ushort LocalCID;
    public readonly byte[] Data;

    /// <summary>
    /// The length word is data.Length cast to ushort.
    /// </summary>
    public CyBleCmdCbfcSendData(ushort connectionHandle, ushort localCID, byte[] data)
      : base(CyBleCommandCategory.L2CAP, 0, OPCODE, 
            CyBlePacket.GetParams(new CyBlePacketParamWord(connectionHandle),
                                new CyBlePacketParamWord(localCID),
                                new CyBlePacketParamWord((ushort)data.Length),
                                CyBlePacket.ConvertArray(data)))
    {
      ConnectionHandle = connectionHandle;
      LocalCID = localCID;
      Data = data;
    }
  }
}
