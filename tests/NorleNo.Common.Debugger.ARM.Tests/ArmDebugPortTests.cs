/*
 * Checks the ARM debug port layer without a probe. It covers the register classes that pack and
 * parse their little-endian 32-bit bit fields, the SWD and JTAG packet sequences the target class
 * builds for memory and core-register access, and the decoding of replies into data or an error.
 * It also covers the bus-fault recovery that reads CTRL/STAT and then writes ABORT. Replies are
 * filled in by hand through Answer and Scan, or by CyFakeDap, a remoting proxy that stands in for
 * the channel and target interfaces and records every packet sent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using NorleNo.Common.Base;
using NorleNo.Common.Debugger.ARM;
using NorleNo.Common.Debugger.Extensions.Debugger;
using NorleNo.Common.Transport;
using Xunit;

namespace NorleNo.Common.Debugger.ARM.Tests
{
    /// <summary>
    /// The ARM debug port: DP/AP register models, the packets built for memory access, the
    /// decoding of bus faults.
    /// </summary>
    public class ArmDebugPortTests
    {
        /// <summary>
        /// Passed to GetData as the status of the send, so that only the packets' own acks decide
        /// the result.
        /// </summary>
        private static readonly CyErr Ok = CyErr.Ok;

        [Fact]
        public void RegistersPackAndParseTheirBitFields()
        {
            var cs = new CyArmDpaccCtrlStatRegister { DbgPowerReq = true, SysPowerReq = true, StickyError = true };
            // Little-endian, so the word is 0x50000020: bits 30 and 28 are the system and debug
            // power-up requests of the ADIv5 CTRL/STAT layout, and bit 5 is the sticky error.
            Assert.Equal(new byte[] { 0x20, 0, 0, 0x50 }, cs.Value);
            // Word 0xA0123040 has bits 31, 29 and 6 set, and (0xA0123040 >> 12) & 0x3FF = 0x123 is
            // the transaction count. Bit 5 is clear, so parsing also drops the StickyError set
            // above.
            Assert.True(cs.ParseValue(new byte[] { 0x40, 0x30, 0x12, 0xA0 }));
            Assert.True(cs.SysPowerAck && cs.DbgPowerAck && cs.ReadOk && !cs.StickyError);
            Assert.Equal(0x123, cs.TransactionCount);
            // Reset clears every field, so the packed value is four zero bytes.
            cs.Reset();
            Assert.Equal(new byte[4], cs.Value);

            var csw = new CyArmApaccCtrlStatWrdRegister { MasterType = true, TransferSize = CyDataTransferSize.Word };
            csw.AddressIncrement = CyArmApaccCtrlStatWrdRegister.AddrIncrement.INCREMENT_SINGLE;
            // 0x20000012 is the size code 2 for a word in bits 2:0, single increment 01 in bits
            // 5:4, and the master type in bit 29.
            Assert.Equal(new byte[] { 0x12, 0, 0, 0x20 }, csw.Value);
            // APnDP tells which port a register belongs to: the CSW is an AP register, while
            // CTRL/STAT is a DP register.
            Assert.True(csw.APnDP && !cs.APnDP);

            var abort = new CyArmDpaccAbortRegister { ClearStickyErr = true, ClearWriteDataErr = true, ClearOverrunErr = true };
            // 0x1C sets bits 2, 3 and 4, the sticky, write-data and overrun clear bits.
            Assert.Equal(new byte[] { 0x1C, 0, 0, 0 }, abort.Value);
            var wire = new CyArmDpaccWireCtrlRegister { TurnCycles = CyTurnAroundTime.THREE_CYCLES, WireMode = 1 };
            Assert.Equal(new byte[] { 0x40, 2, 0, 0 }, wire.Value);
        }

        [Fact]
        public void RegistersRejectReservedBitsAndKeepTheirValue()
        {
            var cs = new CyArmDpaccCtrlStatRegister { SysPowerReq = true };
            // Bit 24 is outside the fields this register parses, so the value is refused.
            Assert.False(cs.ParseValue(new byte[] { 0, 0, 0, 0x01 }));
            // A buffer shorter than four bytes is refused.
            Assert.False(cs.ParseValue(new byte[3]));
            // A refused parse leaves every field as it was.
            Assert.True(cs.SysPowerReq);
            Assert.False(new CyArmApaccCtrlStatWrdRegister().ParseValue(new byte[] { 0, 0x10, 0, 0 }));
            // Byte 1 value 4 is bit 10, just above the two-bit turnaround field, while value 1 in
            // the next check fills that field.
            Assert.False(new CyArmDpaccWireCtrlRegister().ParseValue(new byte[] { 0, 4, 0, 0 }));
            var wcr = new CyArmDpaccWireCtrlRegister();
            Assert.True(wcr.ParseValue(new byte[] { 0, 1, 0, 0 }));
            Assert.Equal(CyTurnAroundTime.TWO_CYCLES, wcr.TurnCycles);
            Assert.False(new CyArmDpaccAbortRegister().ParseValue(new byte[] { 0x20, 0, 0, 0 }));
            // Bit 5 (0x20) is refused, while bits 1 to 4 (0x1E) are all accepted.
            Assert.True(new CyArmDpaccAbortRegister().ParseValue(new byte[] { 0x1E, 0, 0, 0 }));
        }

        [Fact]
        public void SwdMemoryWritePutsBytesInTheirLanes()
        {
            var csw = new CyArmApaccCtrlStatWrdRegister();
            // The caller's CSW object is changed in place: the odd start address makes the write
            // use byte transfers. Each byte gets its own TAR and DRW packet after the one CSW
            // write, which gives 5 packets.
            IList<CySwdPacket> packets = CyArmV6mTarget.MemoryWrite_Swd(0x20000001, new byte[] { 0xAA, 0xBB }, csw).Value;
            Assert.Equal(5, packets.Count);
            Assert.Equal(CyDataTransferSize.Byte, csw.TransferSize);
            // The TAR of the second byte is 0x20000002.
            Assert.Equal(new byte[] { 2, 0, 0, 0x20 }, packets[3].Data);
            // In a byte write the byte sits in the lane given by the address's low two bits:
            // 0x20000002 & 3 = 2.
            Assert.Equal(new byte[] { 0, 0, 0xBB, 0 }, packets[4].Data);
            Assert.True(packets.All(p => !p.Header.Read));
        }

        [Fact]
        public void JtagMemoryReadTakesTheWordFromTheRdbuffScan()
        {
            IList<CyJtagPacket> packets = CyArmV6mTarget.MemoryRead_Jtag(0x1000, 4, new CyArmApaccCtrlStatWrdRegister()).Value;
            // IR APACC, CSW, IR APACC, TAR, DRW read, IR DPACC, RDBUFF read.
            Assert.Equal(7, packets.Count);
            // IR values are sent LSB first: 1,1,0,1 is 0b1011, the APACC instruction, and 0,1,0,1
            // below is 0b1010, DPACC.
            Assert.Equal(new[] { true, true, false, true }, packets[0].Data);
            Assert.Equal(new[] { false, true, false, true }, packets[5].Data);
            // An AP read only posts its result, so only the final RDBUFF scan is marked to be read
            // back.
            Assert.True(packets[6].PerformRead && !packets[4].PerformRead);
            // A scan result holds 3 ack bits and then the 32-bit word. Ack 2 is the JTAG-DP
            // OK/FAULT code that GetData accepts.
            packets[6].Result = Scan(2, 0x12345678);
            byte[] data;
            Assert.True(CyArmInstrBuilder.GetData(Ok, packets, out data).IsOk);
            // The word comes back little-endian.
            Assert.Equal(new byte[] { 0x78, 0x56, 0x34, 0x12 }, data);

            // With any other ack in the read-back scan, GetData fails.
            packets[6].Result = Scan(1, 0);
            Assert.True(CyArmInstrBuilder.GetData(Ok, packets, out data).IsNotOk);
        }

        [Fact]
        public void CoreRegistersGoThroughDcrsrAndDcrdr()
        {
            var csw = new CyArmApaccCtrlStatWrdRegister();
            List<CySwdPacket> read = CyArmV6mTarget.RegisterRead_Swd(CyArmV6mHardware.REG_PC_INDEX, csw).ToList();
            // Select the register in DCRSR (CSW, TAR, DRW), then read DCRDR (CSW, TAR, DRW, RDBUFF).
            Assert.Equal(7, read.Count);
            // The TAR of 0xE000EDF4 (DCRSR) and a DRW value of 15 select the PC.
            Assert.Equal(new byte[] { 0xF4, 0xED, 0x00, 0xE0 }, read[1].Data);
            Assert.Equal(new byte[] { 15, 0, 0, 0 }, read[2].Data);
            // The second TAR points at 0xE000EDF8 (DCRDR), where the selected register's value is
            // read.
            Assert.Equal(new byte[] { 0xF8, 0xED, 0x00, 0xE0 }, read[4].Data);

            List<CySwdPacket> write = CyArmV6mTarget.RegisterWrite_Swd(3, new byte[] { 1, 2, 3, 4 }, csw).ToList();
            // A write goes the other way: the value goes to DCRDR first, then DCRSR selects the
            // register.
            Assert.Equal(new byte[] { 1, 2, 3, 4 }, write[2].Data);
            // 0x00010003 is register 3 with bit 16 set, which marks the DCRSR transfer as a write.
            Assert.Equal(new byte[] { 3, 0, 1, 0 }, write[5].Data);
        }

        [Fact]
        public void MemoryPacketErrors()
        {
            var csw = new CyArmApaccCtrlStatWrdRegister();
            // A read of zero bytes is refused.
            Assert.True(CyArmV6mTarget.MemoryRead_Swd(0, 0, csw).IsNotOk);
            // Forcing two-byte access at the odd address 0x21 is refused.
            Assert.True(CyArmV6mTarget.MemoryWrite_Jtag(0x21, new byte[2], csw, CyArmV6mTarget.CyForcedAccess.TWOBYTES).IsNotOk);

            IList<CySwdPacket> packets = CyArmV6mTarget.MemoryRead_Swd(0, 4, csw).Value;
            Answer(packets);
            packets[3].Ack = CySwdPacket.ACK_FAULT;
            byte[] data;
            // One FAULT ack among otherwise OK packets fails the whole read with the ack named in
            // the message, and the output data is empty.
            Assert.Equal("SWD error FAULT", CyArmInstrBuilder.GetData(Ok, packets, out data).Message);
            Assert.Empty(data);
            // A failed send status is returned as it is.
            Assert.Equal("sent", CyArmInstrBuilder.GetData(new CyErr("sent"), packets, out data).Message);
        }

        [Fact]
        public void BusFaultIsDecodedFromCtrlStatAndClearedThroughAbort()
        {
            // 0xA0 has bits 7 and 5 set, which decode as WRITE_DATA_ERROR and STICKY_ERROR.
            var dap = new CyFakeDap { ReadValue = new byte[] { 0xA0, 0, 0, 0 } };
            CyArmV6mTarget.CyArmBusErrorType type;
            Assert.True(CyArmV6mTarget.ResolveDataError_Swd(dap.As<ICySwdChannel>(), dap.As<ICySwdTarget>(), out type).IsOk);
            Assert.Equal(CyArmV6mTarget.CyArmBusErrorType.STICKY_ERROR | CyArmV6mTarget.CyArmBusErrorType.WRITE_DATA_ERROR, type);
            var abort = (CySwdPacket)dap.Sent.Last();
            // The recovery ends with a DP write to address 0, which is ABORT, clearing the three
            // error flags.
            Assert.False(abort.Header.Read || abort.Header.Apndp);
            Assert.Equal(0, abort.Header.Addr);
            Assert.Equal(0x1C, abort.Data[0]);

            dap = new CyFakeDap { Jtag = true, ReadValue = new byte[] { 0x01, 0, 0, 0 } };
            Assert.True(CyArmV6mTarget.ResolveDataError_Jtag(dap.As<ICyJtagChannel>(), dap.As<ICyJtagTarget>(), out type).IsOk);
            Assert.Equal(CyArmV6mTarget.CyArmBusErrorType.STICKY_OVERRUN, type);
            // The final JTAG scan begins with three clear bits, the write flag and address bits of
            // a DPACC write to address 0.
            Assert.Equal(new[] { false, false, false }, ((CyJtagPacket)dap.Sent.Last()).Data.Take(3));

            dap = new CyFakeDap { ReadValue = new byte[] { 0, 0, 0, 0x03 } };
            // 0x03000000 sets reserved bits 24 and 25, so CTRL/STAT cannot be parsed and no error
            // type is resolved.
            Assert.True(CyArmV6mTarget.ResolveDataError_Swd(dap.As<ICySwdChannel>(), dap.As<ICySwdTarget>(), out type).IsNotOk);
        }

        /// <summary>
        /// Marks every packet as acknowledged OK, as a probe reply would.
        /// </summary>
        private static void Answer(IEnumerable<CySwdPacket> packets)
        {
            foreach (CySwdPacket p in packets)
            {
                p.Ack = CySwdPacket.ACK_OK;
            }
        }

        /// <summary>
        /// Builds a 35-bit JTAG scan result, LSB first: bits 0 to 2 are the ack and bits 3 to 34
        /// are the word. For example, Scan(2, w) sets only bit 1 of the ack.
        /// </summary>
        private static bool[] Scan(int ack, uint word)
        {
            bool[] bits = new bool[35];
            for (int i = 0; i < 35; ++i)
            {
                bits[i] = i < 3 ? ((ack >> i) & 1) != 0 : ((word >> (i - 3)) & 1) != 0;
            }
            return bits;
        }

        /// <summary>
        /// Test double of a probe channel and its target behind their interfaces: every read
        /// packet returns ReadValue, memory reads come from Memory; other members throw.
        /// </summary>
        private class CyFakeDap : RealProxy, IRemotingTypeInfo
        {
            /// <summary>
            /// Chooses which channel interface IsTransportActive reports as active.
            /// </summary>
            public bool Jtag;
            /// <summary>
            /// Every SWD read returns this same array. JTAG reads get it as a little-endian word.
            /// </summary>
            public byte[] ReadValue = new byte[4];
            /// <summary>
            /// Words by address for ReadMem. An address that is not present reads as 0.
            /// </summary>
            public Dictionary<uint, uint> Memory = new Dictionary<uint, uint>();
            /// <summary>
            /// Each packet in the order it was sent, so tests can inspect the last one.
            /// </summary>
            public List<object> Sent = new List<object>();

            /// <summary>
            /// CanCastTo accepts any type, so the one proxy can be cast to the channel interfaces
            /// as well as the target.
            /// </summary>
            public CyFakeDap() : base(typeof(ICySupportedTarget)) { }

            public T As<T>() { return (T)GetTransparentProxy(); }

            public string TypeName { get; set; }

            public bool CanCastTo(Type fromType, object o) { return true; }

            /// <summary>
            /// Calls are dispatched by method name. Any method not handled here throws, so a test
            /// fails if the code under test calls something unexpected.
            /// </summary>
            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                object[] args = call.Args;
                object ret;
                switch (call.MethodName)
                {
                    case "IsTransportActive":
                        // IsTransportActive is generic: it is true only when its type argument is
                        // the interface chosen by Jtag.
                        ret = call.MethodBase.GetGenericArguments()[0] == (Jtag ? typeof(ICyJtagChannel) : typeof(ICySwdChannel));
                        break;
                    case "SendPacket":
                        // args[1] is the packet collection, and each packet is answered in place.
                        foreach (object p in (IEnumerable)args[1])
                        {
                            Answer(p);
                        }
                        ret = CyErr.Ok;
                        break;
                    case "ReadMem":
                        uint word;
                        Memory.TryGetValue((uint)args[0], out word);
                        // args[2] is the out buffer. It reaches the caller because args is handed
                        // back in the ReturnMessage.
                        args[2] = BitConverter.GetBytes(word);
                        ret = CyErr.Ok;
                        break;
                    default:
                        throw new NotSupportedException(call.MethodName);
                }
                return new ReturnMessage(ret, args, args.Length, call.LogicalCallContext, call);
            }

            /// <summary>
            /// Records the packet and fills in its reply: SWD packets get an OK ack and, for reads,
            /// ReadValue; JTAG read scans get ack 2 with ReadValue as the word.
            /// </summary>
            private void Answer(object packet)
            {
                Sent.Add(packet);
                var swd = packet as CySwdPacket;
                if (swd != null)
                {
                    swd.Ack = CySwdPacket.ACK_OK;
                    if (swd.Header.Read)
                    {
                        swd.Data = ReadValue;
                    }
                }
                else if (((CyJtagPacket)packet).PerformRead)
                {
                    ((CyJtagPacket)packet).Result = Scan(2, BitConverter.ToUInt32(ReadValue, 0));
                }
            }
        }
    }
}
