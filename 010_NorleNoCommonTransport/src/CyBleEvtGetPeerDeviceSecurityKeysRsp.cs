/*
 * Represents the GAP event that returns a peer's stored security material for one connection: the
 * values named Ltk, Mid, Irk and Csrk, and an identity address. The constructor places the command
 * opcode and connection handle words first, then the five parameter objects in order. Parse reads
 * them back in exactly that order. Each key goes to CyBlePacketParamByteSizeValue.Parse and the
 * address to CyBlePacketParamAddr.Parse, so each sub-parser consumes its own bytes and leaves the
 * stream at the next field.
 */
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
    public class CyBleEvtGetPeerDeviceSecurityKeysRsp : CyBleEventPacket
    {
        public const ushort OPCODE = 0x0697;

        public readonly ushort CommandOpCode;
        public readonly ushort ConnectionHandle;
        public readonly CyBlePacketParamByteSizeValue Ltk;
        public readonly CyBlePacketParamByteSizeValue Mid;
        public readonly CyBlePacketParamByteSizeValue Irk;
        public readonly CyBlePacketParamAddr IdentificationAddress;
        public readonly CyBlePacketParamByteSizeValue Csrk;
        
        public CyBleEvtGetPeerDeviceSecurityKeysRsp(ushort commandOpCode, ushort connectionHandle, 
            CyBlePacketParamByteSizeValue ltk, CyBlePacketParamByteSizeValue mid, CyBlePacketParamByteSizeValue irk,
            CyBlePacketParamAddr identificationAddress, CyBlePacketParamByteSizeValue csrk)
            : base(CyBleCommandCategory.GAP, OPCODE, new ICyBlePacketParam[] { 
                new CyBlePacketParamWord(commandOpCode),
                new CyBlePacketParamWord(connectionHandle),
                ltk, mid, irk, identificationAddress, csrk})
        {
            CommandOpCode = commandOpCode;
            ConnectionHandle = connectionHandle;
            Ltk = ltk;
            Mid = mid;
            Irk = irk;
            IdentificationAddress = identificationAddress;
            Csrk = csrk;
        }

        public static CyBleEvtGetPeerDeviceSecurityKeysRsp Parse(CyByteStream bytes)
        {
            return CyBleEventPacket.Parse<CyBleEvtGetPeerDeviceSecurityKeysRsp>(
                bytes, 15, OPCODE,
                (stream, paramBytes) =>
                {
                    ushort commandOpCode = bytes.ExtractUInt16();
                    ushort connectionHandle = bytes.ExtractUInt16();
                    // Reordering these reads, or the constructor's parameter list, would shift
                    // every later field, because the stream is consumed in sequence.
                    CyBlePacketParamByteSizeValue ltk = CyBlePacketParamByteSizeValue.Parse(bytes);
                    CyBlePacketParamByteSizeValue mid = CyBlePacketParamByteSizeValue.Parse(bytes);
                    CyBlePacketParamByteSizeValue irk = CyBlePacketParamByteSizeValue.Parse(bytes);
                    // The address sits between Irk and Csrk and takes seven bytes, six of address
                    // and one of type.
                    CyBlePacketParamAddr identityAddress = CyBlePacketParamAddr.Parse(bytes);
                    CyBlePacketParamByteSizeValue csrk = CyBlePacketParamByteSizeValue.Parse(bytes);

                    return new CyBleEvtGetPeerDeviceSecurityKeysRsp(commandOpCode, connectionHandle, ltk, mid, irk, identityAddress, csrk);
                });
        }
    }
}
