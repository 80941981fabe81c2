using System.Collections.Generic;
using NorleNo.Common.Base;
using NorleNo.Common.Debugger.Extensions.Debugger;
using NorleNo.Common.Transport;

namespace NorleNo.Common.Debugger.ARM
{
    /// <summary>
    /// Builds the JTAG and SWD packets that reach an ARM debug port (ADIv5) and its AHB-AP, and
    /// picks the read data out of the packets after they were sent. Data words are least
    /// significant byte first, as in target memory.
    /// </summary>
    public static class CyArmInstrBuilder
    {
        private const byte DPACC_INSTR = 0x0A;
        private const byte APACC_INSTR = 0x0B;
        private const int IR_LENGTH = 4;
        /// <summary>
        /// A DPACC/APACC scan: RnW, two address bits and 32 data bits. Bits 0..2 of the result
        /// hold the acknowledge, the rest the data of the previous read.
        /// </summary>
        private const int DR_LENGTH = 35;
        private const int DR_DATA_BIT = 3;
        private const int JTAG_ACK_OK = 0x02;

        private const byte AP_CSW = 0x00;
        private const byte AP_TAR = 0x01;
        private const byte AP_DRW = 0x03;
        private const byte DP_RDBUFF = 0x03;

        /// <summary>
        /// Selects the DP access register for the following scans.
        /// </summary>
        public static CyJtagPacket IR_DPACC
        {
            get { return CreateIrPacket(DPACC_INSTR); }
        }

        /// <summary>
        /// Selects the AP access register for the following scans.
        /// </summary>
        public static CyJtagPacket IR_APACC
        {
            get { return CreateIrPacket(APACC_INSTR); }
        }

        public static CyJtagPacket CreateCustomJtagWritePacket(byte address, byte[] data)
        {
            return CreateDrPacket(false, address, data, 0, 0);
        }

        /// <summary>
        /// A read scan whose 32 data bits are kept by GetData. The scan returns the result of the
        /// access before it.
        /// </summary>
        public static CyJtagPacket CreateCustomJtagReadPacket(byte address)
        {
            return CreateDrPacket(true, address, new byte[4], DR_DATA_BIT, 32);
        }

        public static CyRsltOrErr<IList<CyJtagPacket>> JTAG_ReadMem(uint addr, uint len, ICyDebugXferSizeRegister xferReg, bool keepCsw, CyArmV6mTarget.CyForcedAccess forcedAccess)
        {
            List<CyTransfer> transfers;
            CyErr err = PlanRead(addr, len, forcedAccess, out transfers);
            if (err.IsNotOk)
            {
                return new CyRsltOrErr<IList<CyJtagPacket>>(err);
            }
            List<CyJtagPacket> packets = new List<CyJtagPacket>();
            AddJtagCsw(packets, xferReg, transfers[0].Size, keepCsw);
            foreach (CyTransfer t in transfers)
            {
                // The data of the DRW read comes back in the following RDBUFF scan.
                packets.Add(IR_APACC);
                packets.Add(CreateCustomJtagWritePacket(AP_TAR, CyWord(t.Address)));
                packets.Add(CreateDrPacket(true, AP_DRW, new byte[4], 0, 0));
                packets.Add(IR_DPACC);
                packets.Add(CreateDrPacket(true, DP_RDBUFF, new byte[4], (uint)(DR_DATA_BIT + 8 * t.Lane), (uint)(8 * t.Size)));
            }
            return new CyRsltOrErr<IList<CyJtagPacket>>(packets);
        }

        public static CyRsltOrErr<IList<CyJtagPacket>> JTAG_WriteMem(uint addr, byte[] buf, ICyDebugXferSizeRegister xferReg, bool keepCsw, CyArmV6mTarget.CyForcedAccess forcedAccess)
        {
            List<CyTransfer> transfers;
            CyErr err = PlanWrite(addr, buf, forcedAccess, out transfers);
            if (err.IsNotOk)
            {
                return new CyRsltOrErr<IList<CyJtagPacket>>(err);
            }
            List<CyJtagPacket> packets = new List<CyJtagPacket>();
            AddJtagCsw(packets, xferReg, transfers[0].Size, keepCsw);
            packets.Add(IR_APACC);
            foreach (CyTransfer t in transfers)
            {
                packets.Add(CreateCustomJtagWritePacket(AP_TAR, CyWord(t.Address)));
                packets.Add(CreateCustomJtagWritePacket(AP_DRW, t.Data));
            }
            return new CyRsltOrErr<IList<CyJtagPacket>>(packets);
        }

        public static CyRsltOrErr<IList<CySwdPacket>> SWD_ReadMem(uint addr, uint len, ICyDebugXferSizeRegister xferReg, bool keepCsw, CyArmV6mTarget.CyForcedAccess forcedAccess)
        {
            List<CyTransfer> transfers;
            CyErr err = PlanRead(addr, len, forcedAccess, out transfers);
            if (err.IsNotOk)
            {
                return new CyRsltOrErr<IList<CySwdPacket>>(err);
            }
            List<CySwdPacket> packets = new List<CySwdPacket>();
            AddSwdCsw(packets, xferReg, transfers[0].Size, keepCsw);
            foreach (CyTransfer t in transfers)
            {
                // An AP read is posted: its data comes back with the following RDBUFF read.
                packets.Add(CySwdPacket.CreateWrite(true, AP_TAR, CyWord(t.Address)));
                packets.Add(CySwdPacket.CreateRead(true, AP_DRW, new byte[4], 0, 0));
                packets.Add(CySwdPacket.CreateRead(false, DP_RDBUFF, new byte[4], (uint)t.Lane, (uint)t.Size));
            }
            return new CyRsltOrErr<IList<CySwdPacket>>(packets);
        }

        public static CyRsltOrErr<IList<CySwdPacket>> SWD_WriteMem(uint addr, byte[] buf, ICyDebugXferSizeRegister xferReg, bool keepCsw, CyArmV6mTarget.CyForcedAccess forcedAccess)
        {
            List<CyTransfer> transfers;
            CyErr err = PlanWrite(addr, buf, forcedAccess, out transfers);
            if (err.IsNotOk)
            {
                return new CyRsltOrErr<IList<CySwdPacket>>(err);
            }
            List<CySwdPacket> packets = new List<CySwdPacket>();
            AddSwdCsw(packets, xferReg, transfers[0].Size, keepCsw);
            foreach (CyTransfer t in transfers)
            {
                packets.Add(CySwdPacket.CreateWrite(true, AP_TAR, CyWord(t.Address)));
                packets.Add(CySwdPacket.CreateWrite(true, AP_DRW, t.Data));
            }
            return new CyRsltOrErr<IList<CySwdPacket>>(packets);
        }

        /// <summary>
        /// Joins the valid bytes of every sent packet, in order. An error passed in is handed
        /// back unchanged; a packet that was not acknowledged makes an error.
        /// </summary>
        public static CyErr GetData(CyErr err, IEnumerable<CySwdPacket> packets, out byte[] data)
        {
            data = new byte[0];
            if (err.IsNotOk)
            {
                return err;
            }
            err = CySwdPacket.CheckError(packets);
            if (err.IsNotOk)
            {
                return err;
            }
            List<byte> result = new List<byte>();
            foreach (CySwdPacket packet in packets)
            {
                if (packet.ValidBytes > 0)
                {
                    if (packet.Data == null || packet.Data.Length < packet.FirstValidByte + packet.ValidBytes)
                    {
                        return new CyErr("SWD read returned no data");
                    }
                    for (uint i = 0; i < packet.ValidBytes; ++i)
                    {
                        result.Add(packet.Data[packet.FirstValidByte + i]);
                    }
                }
            }
            data = result.ToArray();
            return CyErr.Ok;
        }

        /// <summary>
        /// Joins the valid result bits of every sent read scan into bytes, least significant bit
        /// first. An error passed in is handed back unchanged.
        /// </summary>
        public static CyErr GetData(CyErr err, IEnumerable<CyJtagPacket> packets, out byte[] data)
        {
            data = new byte[0];
            if (err.IsNotOk)
            {
                return err;
            }
            List<byte> result = new List<byte>();
            foreach (CyJtagPacket packet in packets)
            {
                if (!packet.PerformRead)
                {
                    continue;
                }
                bool[] bits = packet.Result;
                if (bits == null || bits.Length < packet.FirstValidResultBit + packet.ValidResultBits)
                {
                    return new CyErr("JTAG read returned no data");
                }
                int ack = (bits[0] ? 1 : 0) | (bits[1] ? 2 : 0) | (bits[2] ? 4 : 0);
                if (ack != JTAG_ACK_OK)
                {
                    return new CyErr("JTAG error ACK {0}", ack);
                }
                for (uint i = 0; i < packet.ValidResultBits; i += 8)
                {
                    byte b = 0;
                    for (int bit = 0; bit < 8; ++bit)
                    {
                        if (bits[packet.FirstValidResultBit + i + bit])
                        {
                            b |= (byte)(1 << bit);
                        }
                    }
                    result.Add(b);
                }
            }
            data = result.ToArray();
            return CyErr.Ok;
        }

        #region Helpers

        /// <summary>
        /// One bus transfer: its address, size in bytes, byte lane in the data word and, for a
        /// write, the data word.
        /// </summary>
        private class CyTransfer
        {
            public uint Address;
            public int Size;
            public int Lane;
            public byte[] Data;
        }

        /// <summary>
        /// A forced size covers the range widened to that alignment, so the data comes back from
        /// the aligned start. Otherwise words are used when the range is word aligned, else bytes.
        /// </summary>
        private static CyErr PlanRead(uint addr, uint len, CyArmV6mTarget.CyForcedAccess forcedAccess, out List<CyTransfer> transfers)
        {
            transfers = new List<CyTransfer>();
            if (len == 0)
            {
                return new CyErr("Nothing to read at 0x{0:X8}", addr);
            }
            uint size = (uint)forcedAccess;
            if (size == 0)
            {
                size = (addr % 4 == 0 && len % 4 == 0) ? 4u : 1u;
            }
            uint end = addr + len;
            for (uint a = addr - (addr % size); a < end; a += size)
            {
                transfers.Add(new CyTransfer { Address = a, Size = (int)size, Lane = (int)(a % 4) });
            }
            return CyErr.Ok;
        }

        private static CyErr PlanWrite(uint addr, byte[] buf, CyArmV6mTarget.CyForcedAccess forcedAccess, out List<CyTransfer> transfers)
        {
            transfers = new List<CyTransfer>();
            if (buf == null || buf.Length == 0)
            {
                return new CyErr("Nothing to write at 0x{0:X8}", addr);
            }
            uint size = (uint)forcedAccess;
            if (size == 0)
            {
                size = (addr % 4 == 0 && buf.Length % 4 == 0) ? 4u : 1u;
            }
            else if (addr % size != 0 || buf.Length % size != 0)
            {
                return new CyErr("Write of {0} bytes at 0x{1:X8} is not aligned to {2}-byte accesses", buf.Length, addr, size);
            }
            for (int i = 0; i < buf.Length; i += (int)size)
            {
                uint a = addr + (uint)i;
                byte[] word = new byte[4];
                System.Array.Copy(buf, i, word, a % 4, size);
                transfers.Add(new CyTransfer { Address = a, Size = (int)size, Lane = (int)(a % 4), Data = word });
            }
            return CyErr.Ok;
        }

        private static CyDataTransferSize ToTransferSize(int size)
        {
            return size == 4 ? CyDataTransferSize.Word : (size == 2 ? CyDataTransferSize.Half : CyDataTransferSize.Byte);
        }

        private static void AddSwdCsw(List<CySwdPacket> packets, ICyDebugXferSizeRegister xferReg, int size, bool keepCsw)
        {
            if (!keepCsw)
            {
                xferReg.TransferSize = ToTransferSize(size);
                packets.Add(CySwdPacket.CreateWrite(xferReg.APnDP, xferReg.Address, xferReg.Value));
            }
        }

        private static void AddJtagCsw(List<CyJtagPacket> packets, ICyDebugXferSizeRegister xferReg, int size, bool keepCsw)
        {
            if (!keepCsw)
            {
                xferReg.TransferSize = ToTransferSize(size);
                packets.Add(xferReg.APnDP ? IR_APACC : IR_DPACC);
                packets.Add(CreateCustomJtagWritePacket(xferReg.Address, xferReg.Value));
            }
        }

        private static byte[] CyWord(uint value)
        {
            return new byte[] { (byte)value, (byte)(value >> 8), (byte)(value >> 16), (byte)(value >> 24) };
        }

        private static CyJtagPacket CreateIrPacket(byte instr)
        {
            bool[] bits = new bool[IR_LENGTH];
            for (int i = 0; i < IR_LENGTH; ++i)
            {
                bits[i] = ((instr >> i) & 1) != 0;
            }
            return new CyJtagPacket(CyJtagState.SHIFT_IR, 0, 0, bits);
        }

        private static CyJtagPacket CreateDrPacket(bool read, byte address, byte[] data, uint firstValid, uint validCount)
        {
            bool[] bits = new bool[DR_LENGTH];
            bits[0] = read;
            bits[1] = (address & 1) != 0;
            bits[2] = (address & 2) != 0;
            for (int i = 0; i < 32 && i / 8 < data.Length; ++i)
            {
                bits[DR_DATA_BIT + i] = ((data[i / 8] >> (i % 8)) & 1) != 0;
            }
            return new CyJtagPacket(CyJtagState.SHIFT_DR, firstValid, validCount, bits);
        }

        #endregion
    }
}
