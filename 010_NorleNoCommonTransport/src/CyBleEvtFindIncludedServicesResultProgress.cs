/*
 * Models the GATT event that lists the included services found on a connection. It holds a command
 * opcode, a connection handle and a variable-length run of included-service entries. Parse reads
 * the two fixed words and then keeps parsing entries until its running byte count reaches the
 * parameter length that the base parser supplies.
 */
using System.Collections.Generic;
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
    public class CyBleEvtFindIncludedServicesResultProgress : CyBleEventPacket
	{
		public const ushort OPCODE = 0x0602;

        public readonly ushort CommandOpCode;
        public readonly ushort ConnectionHandle;
        public readonly CyBlePacketParamIncludedService[] IncludedServices;

		public CyBleEvtFindIncludedServicesResultProgress(ushort commandOpCode, ushort connectionHandle, CyBlePacketParamIncludedService[] includedServices)
			: base(CyBleCommandCategory.GATT, OPCODE,
                CyBlePacket.GetParams(
                    new CyBlePacketParamWord(commandOpCode),
                    new CyBlePacketParamWord(connectionHandle),
                    includedServices
                ))
		{
		    CommandOpCode = commandOpCode;
            ConnectionHandle = connectionHandle;
            IncludedServices = includedServices;
		}

		public static CyBleEvtFindIncludedServicesResultProgress Parse(CyByteStream bytes)
		{
			return Parse(bytes, 10, OPCODE,
                (stream, paramBytes) =>
                {
                    var commandOpCode = bytes.ExtractUInt16();
                    var connectionHandle = bytes.ExtractUInt16();

                    var includedServices = new List<CyBlePacketParamIncludedService>();
                    // The counter starts at 6 and grows by each entry's Size. If paramBytes is 6
                    // or less, no entry is parsed and the list comes back empty.
                    var parsed = 6;
                    while (paramBytes > parsed)
                    {
                        // Entries are read from the lambda's stream argument, while the two fixed
                        // words above come from the captured bytes.
                        var incService = CyBlePacketParamIncludedService.Parse(stream);
                        parsed += incService.Size;
                        includedServices.Add(incService);
                    }
                    
                    return new CyBleEvtFindIncludedServicesResultProgress(commandOpCode, connectionHandle, includedServices.ToArray());
                });
		}
	}
}
