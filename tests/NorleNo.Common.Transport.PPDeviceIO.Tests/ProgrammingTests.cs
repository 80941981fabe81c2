/*
 * Programs an Intel HEX image into the target over a JTAG connection and checks it by reading
 * words back over SWD. HexRecord builds each record and HexFile writes the records to a temporary
 * file, which the test hands to the programmer. The programmer reports completion through a
 * callback, and the test waits for it on an AutoResetEvent. The same programmer, callback and
 * event are reused for a second run whose file holds a record with a bad checksum, so each start
 * must be followed by its wait before the next start.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using NorleNo.Common.Base;
using NorleNo.JalneMex;
using Xunit;

namespace NorleNo.Common.Transport.PPDeviceIO.Tests
{
    /// <summary>
    /// Programming a hex file into the target chip, then reading it back over SWD.
    /// </summary>
    public partial class PPDeviceIOTests
    {
        /// <summary>
        /// Record bytes are count, address high, address low, type, data, then a checksum that
        /// makes all bytes sum to zero mod 256; for HexRecord(1, 0) the bytes 00 00 00 01 sum to 1,
        /// so the checksum is 0xFF and the text is ":00000001FF".
        /// </summary>
        private static string HexRecord(byte type, ushort address, params byte[] data)
        {
            byte[] rec = new byte[] { (byte)data.Length, (byte)(address >> 8), (byte)address, type }.Concat(data).ToArray();
            // Sum adds the bytes as an int; negating and casting to byte keeps only the low eight
            // bits, the two's complement of the sum.
            byte checksum = (byte)(-rec.Sum(b => b));
            return ":" + BitConverter.ToString(rec.Concat(new[] { checksum }).ToArray()).Replace("-", "");
        }

        private static string HexFile(params string[] lines)
        {
            string file = Path.GetTempFileName();
            File.WriteAllLines(file, lines);
            return file;
        }

        /// <summary>
        /// Opens a fresh SWD connection, sends five SWD packets and decodes the last packet's four
        /// data bytes, in the machine's byte order, as the word at address.
        /// </summary>
        private static uint ReadWord(uint address)
        {
            Open(CyAutoDbgProtocol.SWD);
            CySwdPacket[] packets = { Swd(false, 2, 0), Swd(true, 0, 0x02), Swd(true, 1, address), Swd(true, 3), Swd(false, 3) };
            Assert.True(((ICySwdChannel)m_channel).SendPacket(null, packets).IsOk);
            return BitConverter.ToUInt32(packets[4].Data, 0);
        }

        [Fact]
        public void HexFileBytesAreProgrammedAndReadBackOverSwd()
        {
            // Bytes 0 to 299 go out in 15 records of 20 bytes at offsets 0x1000 to 0x1118; the
            // type 4 record before them sets the upper address half to 0x0001, so the data lands
            // at 0x00011000.
            byte[] data = Enumerable.Range(0, 300).Select(i => (byte)i).ToArray();
            var lines = new List<string> { HexRecord(4, 0, 0x00, 0x01) };
            for (int i = 0; i < data.Length; i += 20)
            {
                lines.Add(HexRecord(0, (ushort)(0x1000 + i), data.Skip(i).Take(20).ToArray()));
            }
            lines.Add(HexRecord(1, 0));

            var target = (ICyUsableTarget)Open(CyAutoDbgProtocol.JTAG);
            ICyProgrammer programmer = m_channel.CreateProgrammer();
            var done = new AutoResetEvent(false);
            CyErr result = null;
            CyProgrammingDoneCallback cb = err => { result = err; done.Set(); };
            string file = HexFile(lines.ToArray());
            Assert.True(programmer.Start(target, file, cb).IsOk);
            // A second start while one runs is refused; the first start's callback still comes.
            int refused = 0;
            Assert.True(programmer.Start(target, file, err => refused++).IsNotOk);
            Assert.True(done.WaitOne(5000));
            Assert.True(result.IsOk);
            // Offset 0x128 is byte 296, so the last word holds bytes 296 to 299, which are 0x28 to
            // 0x2B.
            Assert.Equal(0x03020100u, ReadWord(0x00011000));
            Assert.Equal(0x2B2A2928u, ReadWord(0x00011128));

            // An error that the probe library reports fails the programming with its message.
            string good = HexRecord(0, 0x2000, 0xAA, 0xBB, 0xCC, 0xDD);
            target = (ICyUsableTarget)Open(CyAutoDbgProtocol.JTAG);
            // The second line is the good record with its checksum, 0xCE (the low byte of 818 is
            // 0x32, and 256 - 0x32 = 0xCE), replaced by 00.
            Assert.True(programmer.Start(target, HexFile(good, good.Substring(0, good.Length - 2) + "00", HexRecord(1, 0)), cb).IsOk);
            Assert.True(done.WaitOne(5000));
            Assert.Contains("checksum error", result.Message);
            // A missing file is refused at the start, and no callback comes.
            Assert.True(programmer.Start(target, file + ".missing", err => refused++).IsNotOk);
            // refused counts callbacks from both refused starts, and it stays zero because neither
            // of them calls back.
            Assert.Equal(0, refused);
        }
    }
}
