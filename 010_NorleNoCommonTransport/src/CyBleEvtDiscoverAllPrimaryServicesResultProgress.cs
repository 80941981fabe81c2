/*
 * Holds a GATT progress event with opcode 0x0600: the opcode of the command it answers, a
 * connection handle and a run of discovered services. Parse reads the two words and then parses
 * services until the parameter byte count is used up.
 */
using System.Collections.Generic;
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
    public class CyBleEvtDiscoverAllPrimaryServicesResultProgress : CyBleEventPacket
    {
        public const ushort OPCODE = 0x0600;

        public readonly ushort CommandOpCode;
        public readonly ushort ConnectionHandle;
        public readonly CyBlePacketParamServiceWithUuid[] Services;

        public CyBleEvtDiscoverAllPrimaryServicesResultProgress(ushort commandOpCode, ushort connectionHandle, CyBlePacketParamServiceWithUuid[] services)
            : base(CyBleCommandCategory.GATT, OPCODE, CyBlePacket.GetParams(new CyBlePacketParamWord(commandOpCode), new CyBlePacketParamWord(connectionHandle), services))
        {
            CommandOpCode = commandOpCode;
            ConnectionHandle = connectionHandle;
            Services = services;
        }

        public static CyBleEvtDiscoverAllPrimaryServicesResultProgress Parse(CyByteStream bytes)
        {
            return Parse(bytes, 10, OPCODE, (stream, paramBytes) =>
            {
                ushort commandOpCode = bytes.ExtractUInt16();
                ushort connectionHandle = bytes.ExtractUInt16();

                var servicesList = new List<CyBlePacketParamServiceWithUuid>();

                // The counter starts at 6 and grows by each service's Size until it reaches
                // paramBytes, so a paramBytes of 6 or less gives an empty array. For example,
                // paramBytes 26 with one 20-byte service stops after one pass (6 + 20 = 26). A
                // service whose Size is 0 would keep the loop from advancing.
                for (int i = 6; paramBytes > i; )
                {
                    var service = CyBlePacketParamServiceWithUuid.Parse(stream);
                    i += service.Size;
                    servicesList.Add(service);
                }

                return new CyBleEvtDiscoverAllPrimaryServicesResultProgress(commandOpCode, connectionHandle, servicesList.ToArray());
            });
        }
    }
}
