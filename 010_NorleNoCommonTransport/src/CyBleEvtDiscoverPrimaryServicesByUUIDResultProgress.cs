/*
 * Represents the GATT event with opcode 0x0601, which carries a command opcode, a connection
 * handle and a list of discovered primary services. The constructor serializes these fields
 * through GetParams. Parse delegates to CyBleEventPacket.Parse with a callback that reads the
 * fields back in the order the constructor writes them.
 */
using System.Collections.Generic;
using System.Linq;
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
  /// <summary>
  /// This is a parsed packet. 
  /// </summary>
  public class CyBleEvtDiscoverPrimaryServicesByUUIDResultProgress : CyBleEventPacket
  {
    public const ushort OPCODE = 0x0601;
    public readonly ushort CommandOpCode;
    public readonly ushort ConnectionHandle;
    public readonly CyBlePacketParamService[] Services;

    public CyBleEvtDiscoverPrimaryServicesByUUIDResultProgress(
      ushort commandOpCode,
      ushort connectionHandle,
      CyBlePacketParamService[] services)
      : base(CyBleCommandCategory.GATT, OPCODE, CyBlePacket.GetParams(new CyBlePacketParamWord(commandOpCode),
           new CyBlePacketParamWord(connectionHandle), services))
    {
      CommandOpCode = commandOpCode;
      ConnectionHandle = connectionHandle;
      Services = services;
    }

    public new static CyBleEvtDiscoverPrimaryServicesByUUIDResultProgress Parse(CyByteStream bytes)
    {
      return CyBleEventPacket.Parse(bytes, 10, OPCODE, (stream, paramBytes) =>
      {
        var commandOpCode = bytes.ExtractUInt16();
        var connectionHandle = bytes.ExtractUInt16();
        var services = new List<CyBlePacketParamService>();
        // One service is parsed per 4 bytes, from cursor 6 up to paramBytes. A paramBytes of 14
        // gives cursors 6 and 10, so two services; 6 or less gives an empty array.
        for (int cursor = 6; cursor < paramBytes; cursor += 4)
        {
          var service = CyBlePacketParamService.Parse(stream);
          services.Add(service);
        }
        return new CyBleEvtDiscoverPrimaryServicesByUUIDResultProgress(commandOpCode,
          connectionHandle,
          services.ToArray());
      });
    }
  }
}
