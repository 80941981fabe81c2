/*
 * Holds the GAP scan progress event with opcode 0x068A: the command opcode followed by the devices
 * found so far. Parse reads the opcode word and then parses scan entries until the parameter bytes
 * are used up.
 */
using System.Collections.Generic;
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
    public class CyBleEvtScanProgressResult : CyBleEventPacket
    {
        public const ushort OPCODE = 0x068A;

        public readonly ushort CommandOpCode;
        public readonly CyBlePacketParamScan[] ScanDevices;

        public CyBleEvtScanProgressResult (ushort commandOpCode, CyBlePacketParamScan[] scanDevices)
            : base(CyBleCommandCategory.GAP, OPCODE, CyBlePacket.GetParams(new CyBlePacketParamWord(commandOpCode), scanDevices))
        {
            CommandOpCode = commandOpCode;
            ScanDevices = scanDevices;
        }

        public static CyBleEvtScanProgressResult Parse(CyByteStream bytes)
        {
            return Parse(bytes, 9, OPCODE, (stream, paramBytes) =>
            {
                ushort commandOpCode = bytes.ExtractUInt16();
                var scanDevicesList = new List<CyBlePacketParamScan>();

                CyBlePacketParamScan deviceFound;

                // The counter starts at 4 and adds each entry's Size after that entry is parsed,
                // so paramBytes of 4 or less gives no devices. For example, paramBytes 40 with
                // 12-byte entries parses three (4 → 16 → 28 → 40).
                for (int i = 4; i < paramBytes; i += deviceFound.Size)
                {
                    deviceFound = CyBlePacketParamScan.Parse(stream);
                    scanDevicesList.Add(deviceFound);
                }

                return new CyBleEvtScanProgressResult(commandOpCode, scanDevicesList.ToArray());
            });
        }
    }
}
