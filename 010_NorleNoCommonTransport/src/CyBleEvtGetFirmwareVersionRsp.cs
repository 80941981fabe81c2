/*
 * Models the GENERAL event that answers a firmware version request. It holds the command opcode
 * followed by the major, minor, patch and build numbers, each a 16-bit word. The constructor and
 * Parse agree on this five-word order.
 */
using NorleNo.Common.Base.Containers;
namespace NorleNo.Common.Transport
{
	public class CyBleEvtGetFirmwareVersionRsp : CyBleEventPacket
	{
		public const ushort OPCODE = 0x0402;

		public readonly ushort CommandOpCode;
		public readonly ushort VersionMajor;
		public readonly ushort VersionMinor;
		public readonly ushort VersionPatch;
		public readonly ushort VersionBuild;

		public CyBleEvtGetFirmwareVersionRsp(ushort commandOpCode, ushort versionMajor, ushort versionMinor, ushort versionPatch, ushort versionBuild)
			: base(CyBleCommandCategory.GENERAL, OPCODE,
                new CyBlePacketParamWord(commandOpCode),
                new CyBlePacketParamWord(versionMajor),
                new CyBlePacketParamWord(versionMinor),
                new CyBlePacketParamWord(versionPatch),
                new CyBlePacketParamWord(versionBuild))
		{
			CommandOpCode = commandOpCode;
			VersionMajor = versionMajor;
			VersionMinor = versionMinor;
			VersionPatch = versionPatch;
			VersionBuild = versionBuild;
		}

		public static CyBleEvtGetFirmwareVersionRsp Parse(CyByteStream bytes)
		{
			// 16 is six more than the ten parameter bytes read here. All fields have the same
			// width, so reading them in the wrong order would silently swap version parts.
			return Parse(bytes, 16, OPCODE,
                (stream, paramBytes) =>
                {
                    var commandOpCode = bytes.ExtractUInt16();
                    var versionMajor = bytes.ExtractUInt16();
                    var versionMinor = bytes.ExtractUInt16();
                    var versionPatch = bytes.ExtractUInt16();
                    var versionBuild = bytes.ExtractUInt16();
                    return new CyBleEvtGetFirmwareVersionRsp(commandOpCode, versionMajor, versionMinor, versionPatch, versionBuild);
                });
		}
	}
}
