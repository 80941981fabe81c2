/*
 * Represents the general event that gives the minimum and recommended tool versions, each as a
 * major and a minor word, after the command opcode word. The constructor writes the five words in
 * the order opcode, minimum major, minimum minor, recommended major, recommended minor, and Parse
 * reads them back in the same sequence.
 */
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
    public class CyBleEvtGetSupportedToolVersionRsp : CyBleEventPacket
    {
        public const ushort OPCODE = 0x0401;

        public readonly ushort CommandOpCode;
        public readonly ushort VersionMinimumMajor;
        public readonly ushort VersionMinimumMinor;
        public readonly ushort VersionRecommendedMajor;
        public readonly ushort VersionRecommendedMinor;

        public CyBleEvtGetSupportedToolVersionRsp(ushort commandOpCode, ushort versionMinimumMajor, ushort versionMinimumMinor, ushort versionRecommendedMajor, ushort versionRecommendedMinor)
            : base(CyBleCommandCategory.GENERAL, OPCODE, new ICyBlePacketParam[] { 
                new CyBlePacketParamWord(commandOpCode),
                new CyBlePacketParamWord(versionMinimumMajor),
                new CyBlePacketParamWord(versionMinimumMinor),
                new CyBlePacketParamWord(versionRecommendedMajor),
                new CyBlePacketParamWord(versionRecommendedMinor)})
        {
            CommandOpCode = commandOpCode;
            VersionMinimumMajor = versionMinimumMajor;
            VersionMinimumMinor = versionMinimumMinor;
            VersionRecommendedMajor = versionRecommendedMajor;
            VersionRecommendedMinor = versionRecommendedMinor;
        }

        /// <summary>
        /// Only decodes the fields; it does not check that the minimum version is below the
        /// recommended one.
        /// </summary>
        public static CyBleEvtGetSupportedToolVersionRsp Parse(CyByteStream bytes)
        {
            return CyBleEventPacket.Parse<CyBleEvtGetSupportedToolVersionRsp>(
                bytes, 16, OPCODE, 
                (stream, paramBytes) =>
                {
                    // All five fields are 16-bit, so ten bytes are read here. A response with
                    // minimum 1.2 and recommended 3.4 carries the words 1, 2, 3, 4 after the
                    // opcode.
                    ushort commandOpCode = bytes.ExtractUInt16();
                    ushort versionMinimumMajor = bytes.ExtractUInt16();
                    ushort versionMinimumMinor = bytes.ExtractUInt16();
                    ushort versionRecommendedMajor = bytes.ExtractUInt16();
                    ushort versionRecommendedMinor = bytes.ExtractUInt16();

                    return new CyBleEvtGetSupportedToolVersionRsp(commandOpCode, versionMinimumMajor, versionMinimumMinor, versionRecommendedMajor, versionRecommendedMinor);
                });
        }
    }
}
