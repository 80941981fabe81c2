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
        private static string HexRecord(byte type, ushort address, params byte[] data)
        {
            byte[] rec = new byte[] { (byte)data.Length, (byte)(address >> 8), (byte)address, type }.Concat(data).ToArray();
            byte checksum = (byte)(-rec.Sum(b => b));
            return ":" + BitConverter.ToString(rec.Concat(new[] { checksum }).ToArray()).Replace("-", "");
        }

        private static CyErr ProgramFile(IList<string> messages, params string[] lines)
        {
            var target = (ICyUsableTarget)Open(CyAutoDbgProtocol.JTAG);
            ICyProgrammer programmer = m_channel.CreateProgrammer();
            string file = Path.GetTempFileName();
            File.WriteAllLines(file, lines);
            programmer.StatusChanged += (s, e) => { lock (messages) messages.Add(e.Status); };
            var done = new ManualResetEvent(false);
            CyErr result = null;
            Assert.True(programmer.Start(target, file, err => { result = err; done.Set(); }).IsOk);
            Assert.True(done.WaitOne(5000));
            return result;
        }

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
            var messages = new List<string>();
            byte[] data = Enumerable.Range(0, 300).Select(i => (byte)i).ToArray();
            var lines = new List<string> { HexRecord(4, 0, 0x00, 0x01) };
            for (int i = 0; i < data.Length; i += 20)
            {
                lines.Add(HexRecord(0, (ushort)(0x1000 + i), data.Skip(i).Take(20).ToArray()));
            }
            lines.Add(HexRecord(1, 0));

            Assert.True(ProgramFile(messages, lines.ToArray()).IsOk);
            Assert.Contains("Programmed 256 of 300 bytes", messages);
            Assert.Contains("Programmed 300 of 300 bytes", messages);
            // A byte the chip does not keep (its DWT control register takes no writes) fails the verify.
            Assert.Contains("Verify failed at 0xE0001000: wrote 0x01, read 0x00", ProgramFile(messages, HexRecord(4, 0, 0xE0, 0x00), HexRecord(0, 0x1000, 0x01), HexRecord(1, 0)).Message);
            Assert.Equal(0x03020100u, ReadWord(0x00011000));
            Assert.Equal(0x2B2A2928u, ReadWord(0x00011128));
        }

        [Fact]
        public void MalformedHexFilesFailAndWriteNothing()
        {
            var messages = new List<string>();
            string good = HexRecord(0, 0x2000, 0xAA, 0xBB, 0xCC, 0xDD);
            string badSum = good.Substring(0, good.Length - 2) + "00";
            Assert.Contains("Line 2: checksum error", ProgramFile(messages, good, badSum, HexRecord(1, 0)).Message);
            Assert.Contains("no end-of-file record", ProgramFile(messages).Message);
            Assert.Contains("Line 1: not a hex record", ProgramFile(messages, "hello", HexRecord(1, 0)).Message);
            Assert.Contains("Line 1: record length", ProgramFile(messages, good.Remove(9, 2), HexRecord(1, 0)).Message);
            Assert.Equal(0u, ReadWord(0x2000));
        }
    }
}
