/*
 * Represents the GAP response that reports the current scan parameters. The constructor packs nine
 * values into the base parameter list as words and single bytes in a fixed order and keeps them as
 * readonly fields. Parse reads the same sequence from a byte stream and feeds it back to the
 * constructor, so the constructor and the parser must list the fields identically.
 */
using System;
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
    public class CyBleEvtGetScanParametersRsp : CyBleEventPacket
    {
        public const UInt16 OPCODE = 0x0686;
        public readonly UInt16 CommandOpCode;
        public readonly CyScanProcedureType ScanProcedureType;
        public readonly CyScanType ScanType;
        public readonly UInt16 ScanInterval;
        public readonly UInt16 ScanWindow;
        public readonly CyBlePacketParamAddr.CyBleAutoBdAddrType LocalBDAddrType;
        public readonly CyScanFilterPolicy ScanFilterPolicy;
        public readonly UInt16 ScanTimeout;
        public readonly CyDuplicateFilterPolicy DuplicateFilterPolicy;
        /// <summary>
        /// The layout by width is: opcode word, procedure type byte, scan type byte, interval word,
        /// window word, address type byte, filter policy byte, timeout word, duplicate policy byte.
        /// Counting a word as the two bytes of a UInt16, that adds up to 2+1+1+2+2+1+1+2+1 = 13
        /// parameter bytes.
        /// </summary>
        public CyBleEvtGetScanParametersRsp(
            UInt16 commandOpCode,
            CyScanProcedureType scanProcedureType, 
            CyScanType scanType, 
            UInt16 scanInterval, 
            UInt16 scanWindow,
            CyBlePacketParamAddr.CyBleAutoBdAddrType localBDAddrType,
            CyScanFilterPolicy scanFilterPolicy,
            UInt16 scanTimeout,
            CyDuplicateFilterPolicy duplicateFilterPolicy
            )
            : base(CyBleCommandCategory.GAP, OPCODE, new ICyBlePacketParam[]{
                new CyBlePacketParamWord(commandOpCode),
                new CyBlePacketParamByte((byte)scanProcedureType),
                new CyBlePacketParamByte((byte)scanType),
                new CyBlePacketParamWord(scanInterval),
                new CyBlePacketParamWord(scanWindow),
                new CyBlePacketParamByte((byte)localBDAddrType),
                new CyBlePacketParamByte((byte)scanFilterPolicy),
                new CyBlePacketParamWord(scanTimeout),
                new CyBlePacketParamByte((byte)duplicateFilterPolicy)
            })
        {
            CommandOpCode = commandOpCode;
            ScanProcedureType = scanProcedureType;
            ScanType = scanType;
            ScanInterval = scanInterval;
            ScanWindow = scanWindow;
            LocalBDAddrType = localBDAddrType;
            ScanFilterPolicy = scanFilterPolicy;
            ScanTimeout = scanTimeout;
            ScanTimeout = scanTimeout;
            DuplicateFilterPolicy = duplicateFilterPolicy;
        }
        /// <summary>
        /// Hides the base Parse and returns this concrete type. The extraction order below must
        /// stay identical to the constructor's parameter order, because each read advances the
        /// stream by a fixed width.
        /// </summary>
        public static new CyBleEvtGetScanParametersRsp Parse(CyByteStream bytes)
        {
            return Parse<CyBleEvtGetScanParametersRsp>(bytes, 8 + 11, OPCODE, (stream, paramBytes) =>
            {
                UInt16 commandOpCode = bytes.ExtractUInt16();
                // Each enum-typed field comes from one raw byte and is cast without checking that
                // the byte names a defined member, so unexpected values pass through unchanged.
                CyScanProcedureType scanProcedureType = (CyScanProcedureType)bytes.ExtractUInt8();
                CyScanType scanType = (CyScanType)bytes.ExtractUInt8();
                UInt16 scanInterval = bytes.ExtractUInt16();
                UInt16 scanWindow = bytes.ExtractUInt16();
                // The address type enum is nested in CyBlePacketParamAddr and is carried as a
                // single byte, like the other enums here.
                CyBlePacketParamAddr.CyBleAutoBdAddrType localBDAddrType = (CyBlePacketParamAddr.CyBleAutoBdAddrType)bytes.ExtractUInt8();
                CyScanFilterPolicy scanFilterPolicy = (CyScanFilterPolicy)bytes.ExtractUInt8();
                UInt16 scanTimeout = bytes.ExtractUInt16();
                CyDuplicateFilterPolicy duplicateFilterPolicy = (CyDuplicateFilterPolicy)bytes.ExtractUInt8();
                return new CyBleEvtGetScanParametersRsp(commandOpCode, scanProcedureType, scanType, scanInterval, scanWindow, localBDAddrType, scanFilterPolicy, scanTimeout, duplicateFilterPolicy);
            });
        }
    }
}
