/*
 * Checks how probe packets become the raw byte streams sent to the probe and how the bytes that
 * come back are split into results. JTAG packets are walked through the TAP state machine. Each
 * byte holds four clocks, with TMS in the high nibble, TDI in the low one and the first clock in
 * the lowest bit. The offsets returned by the conversion tell ExtractJtagResultData where each
 * packet's data clocks are. SWD and I2C packets follow the same convert-then-extract order,
 * passing back the offsets or restart position from the conversion. SWV trace packets parse only
 * when all their bytes are present.
 */
using System.Collections.Generic;
using NorleNo.Common.Base;
using NorleNo.Common.Transport;
using Xunit;

namespace NorleNo.Common.Transport.Tests
{
    /// <summary>
    /// The packets sent to a probe (JTAG, SWD, I2C) and the trace packets (SWV) it sends back.
    /// </summary>
    public class ProbePacketTests
    {
        /// <summary>
        /// Short names so the TMS and data bit arrays read as rows of high and low levels.
        /// </summary>
        private const bool H = true;
        private const bool L = false;

        [Fact]
        public void JtagTmsPathsAndChainPlacement()
        {
            // Five TMS highs reach Test-Logic-Reset from any state; then low, high, high, low and
            // low step through Run-Test/Idle, Select-DR, Select-IR and Capture-IR to Shift-IR.
            Assert.Equal(new[] { H, H, H, H, H, L, H, H, L, L }, CyJtagStateMachine.TransitionTo(CyJtagState.UNKNOWN, CyJtagState.SHIFT_IR));
            Assert.Equal(new[] { H, L, L }, CyJtagStateMachine.TransitionTo(CyJtagState.RUN_TEST_IDLE, CyJtagState.SHIFT_DR));
            // From Shift-DR the path goes through Exit1-DR and Update-DR to Run-Test/Idle.
            Assert.Equal(new[] { H, H, L }, CyJtagStateMachine.TransitionTo(CyJtagState.SHIFT_DR, CyJtagState.RUN_TEST_IDLE));

            var chain = new ICyJtagTarget[]
            {
                new CyUnsupportedJtagTarget(null, "a", 1, 4),
                new CyUnsupportedJtagTarget(null, "b", 2, 5),
                new CyUnsupportedJtagTarget(null, "c", 3, 8),
            };
            int preDevices, preIr, postDevices, postIr;
            // The last constructor argument is the IR length, so for "b" at index 1 there is one
            // device with 4 IR bits before it and one with 8 after it.
            Assert.True(CyJtagStateMachine.GetChainPlacement(chain, 1, out preDevices, out preIr, out postDevices, out postIr));
            Assert.Equal(new[] { 1, 4, 1, 8 }, new[] { preDevices, preIr, postDevices, postIr });
            // Index 3 is past the end of a three-device chain.
            Assert.False(CyJtagStateMachine.GetChainPlacement(chain, 3, out preDevices, out preIr, out postDevices, out postIr));
            Assert.Equal(2, CyJtagStateMachine.GetJTagIndex(chain, chain[2]));
        }

        [Fact]
        public void JtagPacketsBecomeTmsTdiNibblesAndResultsAreExtracted()
        {
            var chain = new ICyJtagTarget[] { new CyUnsupportedJtagTarget(null, "a", 1, 4) };
            var ir = new CyJtagPacket(CyJtagState.SHIFT_IR, 0, 0, new[] { H, L, L, L });
            LinkedList<CyPair<int, int>> offsets;
            // 10 clocks to Shift-IR, 4 data clocks (TMS high on the last), 2 back to Run-Test/Idle;
            // each byte holds 4 clocks, TMS in the high nibble and TDI in the low one.
            Assert.Equal(new byte[] { 0xF0, 0xD0, 0x04, 0x60 }, BrinoVexUtils.ConvertToByteStream(new[] { ir }, chain, 0, out offsets));
            // In D0 the TMS nibble 1101 is high, low, high, high for clocks 4 to 7, with clock 4
            // in bit 0. In 04, TDI bit 2 is the first data bit, high on clock 10. The offsets hold
            // that first data clock, 10 counting from 0, and the four data clocks.
            Assert.Equal(10, offsets.First.Value.First);
            Assert.Equal(4, offsets.First.Value.Second);

            // From an unknown state, Shift-DR takes nine clocks (five highs, then low, high, low,
            // low), so this packet's data starts at clock 9.
            var dr = new CyJtagPacket(CyJtagState.SHIFT_DR, 0, 4, new bool[4]);
            BrinoVexUtils.ConvertToByteStream(new[] { dr }, chain, 0, out offsets);
            // TDO comes back one bit per clock; the data starts at clock 9.
            Assert.True(BrinoVexUtils.ExtractJtagResultData(new[] { dr }, new byte[] { 0x00, 0x1A }, offsets).IsOk);
            // Clock 9 is bit 1 of the second TDO byte; 0x1A has bits 1 to 4 as 1, 0, 1, 1, which
            // gives high, low, high, high.
            Assert.Equal(new[] { H, L, H, H }, dr.Result);
        }

        [Fact]
        public void SwdHeadersParityStreamAndAcks()
        {
            CySwdPacket read = CySwdPacket.CreateRead(false, CySwdPacket.DPACC_SWDID_REG, new byte[4], 0, 4);
            CySwdPacket write = CySwdPacket.CreateWrite(true, CySwdPacket.APACC_ADDR_REG, new byte[] { 0x78, 0x56, 0x34, 0x12 });
            // Request bits go lowest first: start, APnDP, RnW, A2, A3, parity, stop, park. 0xA5 is
            // a DP read of register 0 with parity 1. 0x8B is an AP write with A2 set and parity 0,
            // since its APnDP and A2 bits make an even count.
            Assert.Equal(0xA5, read.Header.Data);
            Assert.Equal(0x8B, write.Header.Data);
            // Data parity covers the 32 written bits: 0x12345678 has 13 ones, which is odd, so the
            // parity is true; the read's zero buffer gives even.
            Assert.True(write.Parity);
            Assert.False(read.Parity);

            LinkedList<int> offsets;
            // Each request sends its header byte, and a write also sends its data low byte first;
            // the read sends no data.
            Assert.Equal(new byte[] { 0xA5, 0x8B, 0x78, 0x56, 0x34, 0x12 }, BrinoVexUtils.ConvertToByteStream(new[] { read, write }, out offsets));
            // The answer holds the read's four data bytes, then the acknowledgements: OK for the
            // read and WAIT for the write. The offsets from the conversion say which bytes belong
            // to which packet.
            BrinoVexUtils.ExtractSwdResultData(new[] { read, write }, new byte[] { 0x77, 0x14, 0xB1, 0x0B, CySwdPacket.ACK_OK, CySwdPacket.ACK_WAIT }, offsets);
            Assert.Equal(new byte[] { 0x77, 0x14, 0xB1, 0x0B }, read.Data);
            Assert.True(read.Error.IsOk);
            Assert.Equal("SWD error WAIT", write.Error.Message);
            // CheckError over both packets reports the failing write's error.
            Assert.Equal("SWD error WAIT", CySwdPacket.CheckError(new[] { read, write }).Message);

            write.Ack = CySwdPacket.ACK_NONE;
            // An ack of ACK_NONE reads as NACK in the message.
            Assert.Equal("SWD error NACK", write.Error.Message);
        }

        [Fact]
        public void I2cFramingAndResults()
        {
            int restart;
            var write = new CyI2cPacket(0x50, false, new byte[] { 0x01, 0x02 });
            // The 7-bit address 0x50 is shifted left with the read bit clear, giving 0xA0, ahead
            // of the data bytes.
            Assert.Equal(new byte[] { 0xA0, 0x01, 0x02 }, BrinoVexUtils.ConvertToByteStream(write, out restart));
            Assert.Equal(0, restart);
            // With the answer 1, 0, 0, Ack comes back false; with all ones before the data, as in
            // the read below, it comes back true.
            BrinoVexUtils.ExtractI2cResultData(write, new byte[] { 1, 0, 0 }, restart);
            Assert.False(write.Ack);

            // A read of two bytes after writing the sub-address 0x10, with a repeated start.
            var read = new CyI2cPacket(0x50, true, new byte[] { 0x10 }, new byte[2]);
            // After the sub-address write comes the address again with the read bit set, 0xA1,
            // then two zero placeholders for the bytes to read. Restart is 1 here and 0 for the
            // plain write.
            Assert.Equal(new byte[] { 0xA0, 0x10, 0xA1, 0x00, 0x00 }, BrinoVexUtils.ConvertToByteStream(read, out restart));
            Assert.Equal(1, restart);
            BrinoVexUtils.ExtractI2cResultData(read, new byte[] { 1, 1, 1, 0xAA, 0xBB, 0 }, restart);
            Assert.True(read.Ack);
            // AA BB, after the three ones, become Result; the trailing zero is not part of it.
            Assert.Equal(new byte[] { 0xAA, 0xBB }, read.Result);

            // A 10-bit address 0x155 goes out as 11110, its top two bits 01 and the write bit,
            // which is 0xF2, followed by its low byte 0x55.
            Assert.Equal(new byte[] { 0xF2, 0x55, 0x07 }, new CyI2cPacket(0x155, false, new byte[] { 0x07 }).PacketData);
        }

        [Fact]
        public void SwvPacketsAreRecognisedOnlyWhenWhole()
        {
            CySwvPacket packet;
            // Five zero bytes then 0x80 form the synchronisation packet; the trailing 0x70 is not
            // needed for it to parse.
            Assert.True(CySwvSynchronizationPacket.TryParse(Vector(0, 0, 0, 0, 0, 0x80, 0x70), out packet));
            Assert.Same(CySwvSynchronizationPacket.Instance, packet);
            // A lone 0x70 is an overflow packet.
            Assert.True(CySwvOverflowPacket.TryParse(Vector(0x70), out packet));

            // The header's low two bits, 11, mean four payload bytes, and Address is the header
            // with those bits cleared, 0x08.
            Assert.True(CySwvDataPacket.TryParse(Vector(0x0B, 0x48, 0x69, 0x21, 0x0A), out packet));
            var data = (CySwvDataPacket)packet;
            Assert.Equal(0x08, data.Address);
            Assert.Equal(new byte[] { 0x48, 0x69, 0x21, 0x0A }, data.Value);

            // A four-byte data packet with one payload byte, and a synchronisation run of only
            // three zeros, are both incomplete, so TryParse fails and sets packet to null.
            Assert.False(CySwvDataPacket.TryParse(Vector(0x0B, 0x48), out packet));
            Assert.False(CySwvSynchronizationPacket.TryParse(Vector(0, 0, 0), out packet));
            Assert.Null(packet);
        }

        /// <summary>
        /// Wraps the bytes in the CyVector that TryParse reads.
        /// </summary>
        private static CyVector<byte> Vector(params byte[] bytes)
        {
            var vector = new CyVector<byte>();
            vector.AddRange(bytes);
            return vector;
        }
    }
}
