/*
 * Represents the event with opcode 0x0403 that reports the BLE stack version: a 16-bit command
 * opcode followed by four one-byte version parts. Parse reads these from a byte stream through the
 * generic base parser and passes them to the constructor, which packs them back as one word and
 * four bytes.
 */
using System;
using NorleNo.Common.Transport;
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.BleCommon.BleStackEvents
{
    public class CyBleEvtGetBleStackVersionRsp : CyBleEventPacket
    {
        #region Constants

        public const UInt16 OPCODE = 0x0403;

        #endregion

        #region Properties

        /// <summary>
        /// The version fields are UInt16 but are filled from Byte values, so each holds 0 to 255.
        /// </summary>
        public readonly UInt16 CommandOpCode;
        public readonly UInt16 VersionMajor;
        public readonly UInt16 VersionMinor;
        public readonly UInt16 VersionPatch;
        public readonly UInt16 VersionBuild;

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="CyBleEvtGetBleStackVersionRsp"/> class.
        /// </summary>
        public CyBleEvtGetBleStackVersionRsp(UInt16 commandOpCode, Byte versionMajor, Byte versionMinor,
                Byte versionPatch, Byte versionBuild)
            : base(CyBleCommandCategory.GENERAL,
                   OPCODE,
                   new ICyBlePacketParam[]
                       {
                           new CyBlePacketParamWord(commandOpCode),
                           new CyBlePacketParamByte(versionMajor),
                           new CyBlePacketParamByte(versionMinor),
                           new CyBlePacketParamByte(versionPatch),
                           new CyBlePacketParamByte(versionBuild)
                       })
        {
            CommandOpCode = commandOpCode;
            VersionMajor = versionMajor;
            VersionMinor = versionMinor;
            VersionPatch = versionPatch;
            VersionBuild = versionBuild;
        }

        #region Methods

        /// <summary>
        /// The delegate reads the word and then four bytes in the order major, minor, patch, build,
        /// matching the constructor's parameter order. For example, after the opcode word the bytes
        /// 03 01 00 07 yield major 3, minor 1, patch 0 and build 7. The value 12 and OPCODE go to
        /// the base parser unchanged.
        /// </summary>
        public static CyBleEvtGetBleStackVersionRsp Parse(CyByteStream bytes)
        {
            return CyBleEventPacket.Parse<CyBleEvtGetBleStackVersionRsp>(bytes, 12, OPCODE,
                delegate (CyByteStream stream, UInt16 paramBytes)
                    {
                        // Process event parameters here before constructing the new event
                        UInt16 commandOpCode = bytes.ExtractUInt16();
                        Byte versionMajor = bytes.ExtractUInt8();
                        Byte versionMinor = bytes.ExtractUInt8();
                        Byte versionPatch = bytes.ExtractUInt8();
                        Byte versionBuild = bytes.ExtractUInt8();

                        return new CyBleEvtGetBleStackVersionRsp(commandOpCode, versionMajor, versionMinor, versionPatch, versionBuild);
                    });
        }

        #endregion
    }
}
