// Stand-in: the open probe port of the probe library PP_Accessor. No device is driven: one target chip is
// modelled in memory (silicon ID 0x04C81193): an SWD debug port with a memory access port over a word
// memory, a JTAG TAP (4-bit IR, IDCODE/BYPASS, 32-bit data register), an I2C slave at 0x08 with 256
// bytes, and an SPI shift register. Programming writes an Intel hex file into that memory. Methods return 0
// on success, otherwise -1 with the reason in LastError. The word memory holds the chip's Cortex-M0 debug
// registers: DHCSR (halted after a halt or a step request), FPB with 4 and DWT with 2 comparators, a ROM
// table naming them, and the revision byte.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace PP_Accessor
{
    public class CyPPPort
    {
        public const uint SILICON_ID = 0x04C81193;
        public const uint SWD_IDCODE = 0x0BB11477;
        public const uint AP_IDR = 0x04770031;
        public const byte I2C_ADDRESS = 0x08;
        public const string FIRMWARE_VERSION = "2.10.1";

        private const byte ACK_OK = 0x01;
        private const uint DHCSR = 0xE000EDF0;
        private const uint FP_CTRL = 0xE0002000;
        private const uint DWT_CTRL = 0xE0001000;
        private const uint ROM_TABLE = 0xE00FF000;
        // Address, value: ROM table entries (SCS, DWT, FPB), the ID registers of the table and its
        // components, the comparator counts and the revision byte.
        private static readonly uint[] CHIP_WORDS =
        {
            ROM_TABLE, 0xFFF0F003, ROM_TABLE + 4, 0xFFF02003, ROM_TABLE + 8, 0xFFF03003,
            ROM_TABLE + 0xFD0, 0x04, ROM_TABLE + 0xFE0, 0x71, ROM_TABLE + 0xFE4, 0xB4, ROM_TABLE + 0xFE8, 0x0B,
            ROM_TABLE + 0xFF0, 0x0D, ROM_TABLE + 0xFF4, 0x10, ROM_TABLE + 0xFF8, 0x05, ROM_TABLE + 0xFFC, 0xB1,
            0xE000EFD0, 0x04, 0xE000EFE0, 0x08, 0xE000EFE4, 0xB0, 0xE000EFE8, 0x0B,
            0xE000EFF0, 0x0D, 0xE000EFF4, 0xE0, 0xE000EFF8, 0x05, 0xE000EFFC, 0xB1,
            DWT_CTRL, 0x20000000, FP_CTRL, 0x40, 0xF0000FE8, 0x11,
        };
        private const int IR_IDCODE = 0xE;
        private const int IR_BYPASS = 0xF;
        // Next TAP state for TMS 0 and 1, states numbered TLR, RTI, SelDR, CapDR, ShDR, Ex1DR, PauseDR,
        // Ex2DR, UpdDR, SelIR, CapIR, ShIR, Ex1IR, PauseIR, Ex2IR, UpdIR.
        private static readonly int[] TAP_NEXT = { 1, 0, 1, 2, 3, 9, 4, 5, 4, 5, 6, 8, 6, 7, 4, 8, 1, 2, 10, 0, 11, 12, 11, 12, 13, 15, 13, 14, 11, 15, 1, 2 };

        private readonly CyPPPortMgr m_mgr;
        private readonly Dictionary<string, object> m_params = new Dictionary<string, object>();
        private readonly Dictionary<uint, uint> m_memory = new Dictionary<uint, uint>();
        private readonly byte[] m_i2cMemory = new byte[256];
        private CyTransferProtocol m_active;
        private uint m_ctrlStat, m_select, m_csw, m_tar, m_rdbuff;
        private int m_tapState, m_ir = IR_IDCODE, m_irShift;
        private uint m_dr, m_drShift;
        private byte m_i2cPointer, m_spiLast;
        private Thread m_programThread;
        private volatile bool m_abort;

        internal CyPPPort(CyPPPortMgr mgr, string name, string portType)
        {
            m_mgr = mgr;
            for (int i = 0; i < CHIP_WORDS.Length; i += 2)
                m_memory[CHIP_WORDS[i]] = CHIP_WORDS[i + 1];
            Name = name;
            PortType = portType;
        }

        public string Name { get; private set; }
        public string PortType { get; private set; }
        public string LastError { get { return m_mgr.LastError; } }

        public event DelegateProgrammingStatusChanged OnProgrammingStatusChanged;

        public int GetFirmwareVersion(out string version, out bool upToDate)
        {
            version = FIRMWARE_VERSION;
            upToDate = true;
            return 0;
        }

        public int SetParameter(CyTransferProtocol protocol, string name, object value)
        {
            Dictionary<string, string> values = m_mgr.GetSettings(PortType, protocol);
            if (values == null)
                return m_mgr.Fail("Protocol {0} is not supported", protocol);
            values[name] = Convert.ToString(value);
            return 0;
        }

        public int SetParameter(string name, object value)
        {
            m_params[name] = value;
            return 0;
        }

        public int ApplySettings(CyTransferProtocol protocol)
        {
            if (m_mgr.GetSettings(PortType, protocol) == null)
                return m_mgr.Fail("Protocol {0} is not supported", protocol);
            m_active = protocol;
            return 0;
        }

        public int GetStatus(out Dictionary<string, object> status)
        {
            status = new Dictionary<string, object>();
            Dictionary<string, string> values = m_mgr.GetSettings(PortType, m_active);
            status["FREQUENCY"] = (values != null) ? values["FREQUENCY"] : "0";
            status["VOLTAGE_ADC"] = "3300";
            return 0;
        }

        private bool IsDebugProtocol
        {
            get { return m_active == CyTransferProtocol.SWD || m_active == CyTransferProtocol.JTAG || m_active == CyTransferProtocol.SWV; }
        }

        public int EnumerateDevices(out string[] siliconIds)
        {
            siliconIds = new string[0];
            if (!IsDebugProtocol)
                return m_mgr.Fail("No SWD or JTAG protocol applied");
            siliconIds = new[] { SILICON_ID.ToString("X8") };
            return 0;
        }

        public int Acquire(CyAcquireTarget target)
        {
            if (!IsDebugProtocol)
                return m_mgr.Fail("No SWD or JTAG protocol applied");
            return ToggleReset(false, 0);
        }

        public int ToggleReset(bool hold, int milliseconds)
        {
            m_ctrlStat = m_select = m_csw = m_tar = m_rdbuff = 0;
            m_tapState = 0;
            m_ir = IR_IDCODE;
            return 0;
        }

        public int RequestSwvData(out byte[] data)
        {
            data = new byte[0];
            return (m_active == CyTransferProtocol.SWV) ? 0 : m_mgr.Fail("SWV is not active");
        }

        /// <summary>
        /// Each SWD packet is a header byte, followed for a write by 4 data bytes (little endian). A read
        /// answers 4 data bytes and the ACK, a write answers the ACK.
        /// </summary>
        public int SendSwd(byte[] data, out byte[] result)
        {
            var output = new List<byte>();
            result = new byte[0];
            if (m_active != CyTransferProtocol.SWD && m_active != CyTransferProtocol.SWV)
                return m_mgr.Fail("SWD is not active");
            for (int i = 0; i < data.Length; )
            {
                bool ap = ((data[i] >> 1) & 1) != 0;
                bool read = ((data[i] >> 2) & 1) != 0;
                uint addr = (uint)((data[i] >> 3) & 3) << 2;
                if (read)
                {
                    output.AddRange(BitConverter.GetBytes(ap ? ReadAp(addr) : ReadDp(addr)));
                    i += 1;
                }
                else
                {
                    if (i + 5 > data.Length)
                        return m_mgr.Fail("Truncated SWD packet");
                    uint value = BitConverter.ToUInt32(data, i + 1);
                    if (ap)
                        WriteAp(addr, value);
                    else
                        WriteDp(addr, value);
                    i += 5;
                }
                output.Add(ACK_OK);
            }
            result = output.ToArray();
            return 0;
        }

        private uint ReadDp(uint addr)
        {
            switch (addr)
            {
                case 0x0: return SWD_IDCODE;
                // Power-up requests (bits 30, 28) are acknowledged at once (bits 31, 29).
                case 0x4: return m_ctrlStat | ((m_ctrlStat & 0x50000000) << 1);
                case 0x8: return m_select;
                default: return m_rdbuff;
            }
        }

        private void WriteDp(uint addr, uint value)
        {
            if (addr == 0x4)
                m_ctrlStat = value;
            else if (addr == 0x8)
                m_select = value;
        }

        /// <summary>
        /// AP reads are posted: each answers the previous AP read; DP RDBUFF gives the last one.
        /// </summary>
        private uint ReadAp(uint addr)
        {
            uint reg = (m_select & 0xF0) | addr;
            uint value;
            switch (reg)
            {
                case 0x00: value = m_csw; break;
                case 0x04: value = m_tar; break;
                case 0x0C: value = ReadMemory(m_tar); Increment(); break;
                case 0x10: case 0x14: case 0x18: case 0x1C: value = ReadMemory((m_tar & ~0xFu) + (reg - 0x10)); break;
                case 0xF8: value = ROM_TABLE | 3; break;
                case 0xFC: value = AP_IDR; break;
                default: value = 0; break;
            }
            uint posted = m_rdbuff;
            m_rdbuff = value;
            return posted;
        }

        private void WriteAp(uint addr, uint value)
        {
            uint reg = (m_select & 0xF0) | addr;
            switch (reg)
            {
                case 0x00: m_csw = value; break;
                case 0x04: m_tar = value; break;
                case 0x0C: WriteMemory(m_tar & ~3u, value); Increment(); break;
                case 0x10: case 0x14: case 0x18: case 0x1C: WriteMemory((m_tar & ~0xFu) + (reg - 0x10), value); break;
            }
        }

        /// <summary>
        /// DHCSR keeps its control bits and reports S_HALT and S_REGRDY; FPB and DWT keep their
        /// comparator counts.
        /// </summary>
        private void WriteMemory(uint addr, uint value)
        {
            if (addr == DHCSR)
                value = (value & 0xF) | (((value & 6) != 0) ? 0x30000u : 0x10000u);
            else if (addr == FP_CTRL)
                value = (value & 1) | 0x40;
            else if (addr == DWT_CTRL)
                return;
            m_memory[addr] = value;
        }

        private uint ReadMemory(uint addr)
        {
            uint value;
            m_memory.TryGetValue(addr & ~3u, out value);
            return value;
        }

        private void Increment()
        {
            if (((m_csw >> 4) & 3) == 1)
                m_tar += 4;
        }

        /// <summary>
        /// Each byte carries 4 clocks: TMS in the high nibble, TDI in the low nibble, first clock in bit
        /// 0. The answer holds one TDO bit per clock, 8 to a byte, least significant first.
        /// </summary>
        public int SendJtag(byte[] data, out byte[] result)
        {
            result = new byte[(data.Length + 1) / 2];
            if (m_active != CyTransferProtocol.JTAG)
                return m_mgr.Fail("JTAG is not active");
            int cycle = 0;
            foreach (byte b in data)
            {
                for (int bit = 0; bit < 4; bit++, cycle++)
                {
                    int tms = (b >> (bit + 4)) & 1;
                    uint tdi = (uint)(b >> bit) & 1;
                    if (ClockTap(tms, tdi))
                        result[cycle / 8] |= (byte)(1 << (cycle % 8));
                }
            }
            return 0;
        }

        private bool ClockTap(int tms, uint tdi)
        {
            bool tdo = false;
            switch (m_tapState)
            {
                case 0: m_ir = IR_IDCODE; break;
                case 3: m_drShift = (m_ir == IR_IDCODE) ? SILICON_ID : (m_ir == IR_BYPASS) ? 0 : m_dr; break;
                case 4:
                    tdo = (m_drShift & 1) != 0;
                    m_drShift = (m_ir == IR_BYPASS) ? tdi : (m_drShift >> 1) | (tdi << 31);
                    break;
                case 10: m_irShift = 1; break;
                case 11:
                    tdo = (m_irShift & 1) != 0;
                    m_irShift = (m_irShift >> 1) | (int)(tdi << 3);
                    break;
            }
            m_tapState = TAP_NEXT[m_tapState * 2 + tms];
            if (m_tapState == 8 && m_ir != IR_IDCODE && m_ir != IR_BYPASS)
                m_dr = m_drShift;
            else if (m_tapState == 15)
                m_ir = m_irShift;
            return tdo;
        }

        /// <summary>
        /// The data is one I2C transfer, or two when a restart follows the byte at restartIndex (0 for
        /// none). Each part starts with its address byte. Every byte answers 1 (ACK) or, when read, the
        /// data; a restarted transfer answers one more status byte. The first written byte sets the
        /// slave's register pointer.
        /// </summary>
        public int SendI2C(byte[] data, int restartIndex, out byte[] result)
        {
            var output = new List<byte>();
            result = new byte[0];
            if (m_active != CyTransferProtocol.I2C)
                return m_mgr.Fail("I2C is not active");
            int split = (restartIndex > 0) ? restartIndex + 1 : data.Length;
            I2cTransfer(data, 0, split, output);
            if (split < data.Length)
            {
                I2cTransfer(data, split, data.Length, output);
                output.Add(1);
            }
            result = output.ToArray();
            return 0;
        }

        private void I2cTransfer(byte[] data, int start, int end, List<byte> output)
        {
            bool ack = (data[start] >> 1) == I2C_ADDRESS;
            bool read = (data[start] & 1) != 0;
            output.Add((byte)(ack ? 1 : 0));
            for (int i = start + 1; i < end; i++)
            {
                if (!ack)
                    output.Add(0);
                else if (read)
                    output.Add(m_i2cMemory[m_i2cPointer++]);
                else
                {
                    if (i == start + 1)
                        m_i2cPointer = data[i];
                    else
                        m_i2cMemory[m_i2cPointer++] = data[i];
                    output.Add(1);
                }
            }
        }

        /// <summary>
        /// A one-byte shift register: each byte sent answers the byte sent before it.
        /// </summary>
        public int SendSpi(int timeout, byte[] data, out byte[] result)
        {
            result = new byte[data.Length];
            if (m_active != CyTransferProtocol.SPI)
                return m_mgr.Fail("SPI is not active");
            for (int i = 0; i < data.Length; i++)
            {
                result[i] = m_spiLast;
                m_spiLast = data[i];
            }
            return 0;
        }

        public bool IsProgramming()
        {
            return m_programThread != null && m_programThread.IsAlive;
        }

        /// <summary>
        /// Programs the Intel hex file in the background: its data records are written into the
        /// chip's memory, a status each PROGRAM_CHUNK bytes written, then read back; a malformed file
        /// or a byte read back other than written ends with an error status. Each status goes
        /// through OnProgrammingStatusChanged.
        /// </summary>
        public int Program(string file, int index, int[] irPattern)
        {
            if (IsProgramming())
                return m_mgr.Fail("Programming is already running");
            if (!File.Exists(file))
                return m_mgr.Fail("File '{0}' not found", file);
            m_abort = false;
            m_programThread = new Thread(() =>
            {
                if (!Report(CyProgrammingStatus.CY_PROG_STATUS_STARTED, "Programming started") ||
                    !Report(CyProgrammingStatus.CY_PROG_STATUS_PREPARING, "Preparing the target") ||
                    !Report(CyProgrammingStatus.CY_PROG_STATUS_LOADING, "Loading " + file))
                    return;
                string[] lines = File.ReadAllLines(file);
                if (!Report(CyProgrammingStatus.CY_PROG_STATUS_PARSING, "Parsing " + file))
                    return;
                var image = new SortedDictionary<uint, byte>();
                string error = ParseHex(lines, image);
                if (error != null)
                {
                    Report(CyProgrammingStatus.CY_PROG_STATUS_ERROR_EXTERNAL, error);
                    return;
                }
                var bytes = new List<KeyValuePair<uint, byte>>(image);
                int done = 0;
                do
                {
                    for (int end = Math.Min(done + PROGRAM_CHUNK, bytes.Count); done < end; done++)
                        WriteByte(bytes[done].Key, bytes[done].Value);
                    if (!Report(CyProgrammingStatus.CY_PROG_STATUS_PROGRAMMING, String.Format("Programmed {0} of {1} bytes", done, bytes.Count)))
                        return;
                } while (done < bytes.Count);
                if (!Report(CyProgrammingStatus.CY_PROG_STATUS_VERIFYING, "Verifying"))
                    return;
                foreach (KeyValuePair<uint, byte> b in bytes)
                {
                    uint read = (ReadMemory(b.Key) >> (int)(b.Key & 3) * 8) & 0xFF;
                    if (read != b.Value)
                    {
                        Report(CyProgrammingStatus.CY_PROG_STATUS_ERROR_EXTERNAL, String.Format("Verify failed at 0x{0:X8}: wrote 0x{1:X2}, read 0x{2:X2}", b.Key, b.Value, read));
                        return;
                    }
                }
                Report(CyProgrammingStatus.CY_PROG_STATUS_PROTECTING, "Protecting");
            });
            m_programThread.IsBackground = true;
            m_programThread.Start();
            return 0;
        }

        private const int PROGRAM_CHUNK = 256;

        /// <summary>
        /// Raises one status after a short pause, unless programming was aborted (false).
        /// </summary>
        private bool Report(CyProgrammingStatus status, string message)
        {
            Thread.Sleep(20);
            if (m_abort)
                return false;
            DelegateProgrammingStatusChanged handler = OnProgrammingStatusChanged;
            if (handler != null)
                handler(status, message);
            return true;
        }

        /// <summary>
        /// Reads Intel hex records (data, end of file, extended segment and linear addresses, start
        /// addresses) into address/byte pairs; returns the first fault found, or null.
        /// </summary>
        private static string ParseHex(string[] lines, IDictionary<uint, byte> image)
        {
            uint upper = 0;
            bool eof = false;
            for (int n = 0; n < lines.Length && !eof; n++)
            {
                string line = lines[n].Trim();
                if (line.Length == 0)
                    continue;
                if (line[0] != ':' || line.Length < 11 || line.Length % 2 == 0)
                    return String.Format("Line {0}: not a hex record", n + 1);
                byte[] rec = new byte[(line.Length - 1) / 2];
                byte sum = 0;
                for (int i = 0; i < rec.Length; i++)
                {
                    if (!Uri.IsHexDigit(line[1 + 2 * i]) || !Uri.IsHexDigit(line[2 + 2 * i]))
                        return String.Format("Line {0}: not a hex record", n + 1);
                    rec[i] = Convert.ToByte(line.Substring(1 + 2 * i, 2), 16);
                    sum += rec[i];
                }
                if (rec.Length != rec[0] + 5)
                    return String.Format("Line {0}: record length {1} does not match its data", n + 1, rec[0]);
                if (sum != 0)
                    return String.Format("Line {0}: checksum error", n + 1);
                if ((rec[3] == 2 || rec[3] == 4) && rec[0] != 2)
                    return String.Format("Line {0}: an address record holds 2 bytes", n + 1);
                uint address = (uint)(rec[1] << 8 | rec[2]);
                switch (rec[3])
                {
                    case 0:
                        for (int i = 0; i < rec[0]; i++)
                            image[upper + address + (uint)i] = rec[4 + i];
                        break;
                    case 1: eof = true; break;
                    case 2: upper = (uint)(rec[4] << 8 | rec[5]) << 4; break;
                    case 4: upper = (uint)(rec[4] << 8 | rec[5]) << 16; break;
                    case 3: case 5: break;
                    default: return String.Format("Line {0}: unknown record type {1}", n + 1, rec[3]);
                }
            }
            return eof ? null : "The file has no end-of-file record";
        }

        private void WriteByte(uint address, byte value)
        {
            int shift = (int)(address & 3) * 8;
            WriteMemory(address & ~3u, (ReadMemory(address) & ~(0xFFu << shift)) | ((uint)value << shift));
        }

        public int AbortProgramming()
        {
            m_abort = true;
            return 0;
        }
    }
}
