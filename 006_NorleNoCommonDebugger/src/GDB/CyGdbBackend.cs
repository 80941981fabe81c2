using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using NorleNo.Common.Base;
using NorleNo.Common.Debugger.Extensions.Debugger;
using NorleNo.Common.Transport;

namespace NorleNo.Common.Debugger.GDB
{
    /// <summary>
    /// Back end that debugs a target through GDB's machine interface (MI): GDB loads the debug
    /// file and connects to the target's debug server, and memory is read and written through it.
    /// Each architecture gives its tools, its ELF machine code and its core-register details.
    /// Commands run one at a time; a callback is called before the call returns.
    /// </summary>
    public abstract class CyGdbBackend
    {
        private static readonly Regex MI_CONTENTS = new Regex("contents=\"([0-9a-fA-F]*)\"");
        private static readonly Regex MI_ERROR = new Regex("^\\^error,msg=\"((?:[^\"\\\\]|\\\\.)*)\"");

        protected readonly ICyDeviceHardware m_hardware;
        private readonly object m_lock = new object();
        private Process m_gdb;
        private int m_token;

        protected CyGdbBackend(ICyDeviceHardware hardware)
        {
            m_hardware = hardware;
            Endian = hardware.DefaultEndian;
        }

        public ICyDeviceHardware DeviceHardware
        {
            get { return m_hardware; }
        }

        /// <summary>
        /// The byte order of the target being debugged.
        /// </summary>
        public CyDataEncoding Endian { get; set; }

        /// <summary>
        /// The e_machine value of the ELF files built for the architecture.
        /// </summary>
        protected abstract UInt16 ElfMachineCode { get; }

        protected abstract String GetExePath(CyGdbDebuggerExe file);

        /// <summary>
        /// Whether a step from the stop location needs a breakpoint placed first, and where.
        /// </summary>
        protected abstract CyErr CheckStepBreakpointNeeded(CyProgramCode programData, UInt64 parentAddr, CyReturnedBreakPoint stopLoc, out CyAddressBreakpoint bpt);

        public abstract CyErr AreGlobalInterruptsEnabled<T>(CyCommandComplete<Boolean, T> cb, T tag);

        public abstract CyErr ToggleGlobalInterruptEnable<T>(Boolean enable, CyCommandComplete<T> cb, T tag);

        protected abstract CyErr GetResetAddress<T>(CyCommandComplete<UInt64, T> cb, T cbData);

        /// <summary>
        /// Starts GDB on the debug file, which must be an ELF file of the architecture, and
        /// connects it to the debug server at remoteTarget (e.g. "localhost:1234").
        /// </summary>
        public CyErr StartSession(String debugFile, String remoteTarget)
        {
            CyErr err = CheckElfMachine(debugFile);
            if (err.IsNotOk)
            {
                return err;
            }
            StopSession();
            try
            {
                ProcessStartInfo info = new ProcessStartInfo(GetExePath(CyGdbDebuggerExe.GDB), "--interpreter=mi2 --nx --quiet")
                {
                    UseShellExecute = false,
                    RedirectStandardInput = true,
                    RedirectStandardOutput = true,
                    CreateNoWindow = true,
                };
                lock (m_lock)
                {
                    m_gdb = Process.Start(info);
                }
            }
            catch (Exception e)
            {
                return new CyErr(e, "Unable to start GDB.");
            }
            String result;
            err = Execute("-file-exec-and-symbols \"" + debugFile.Replace("\\", "/") + "\"", out result);
            if (err.IsOk)
            {
                err = Execute("-target-select remote " + remoteTarget, out result);
            }
            if (err.IsNotOk)
            {
                StopSession();
            }
            return err;
        }

        /// <summary>
        /// Ends GDB, if it runs.
        /// </summary>
        public void StopSession()
        {
            lock (m_lock)
            {
                if (m_gdb == null)
                {
                    return;
                }
                try
                {
                    if (!m_gdb.HasExited)
                    {
                        m_gdb.StandardInput.WriteLine("-gdb-exit");
                        if (!m_gdb.WaitForExit(2000))
                        {
                            m_gdb.Kill();
                        }
                    }
                }
                catch (Exception)
                {
                    // GDB has gone already.
                }
                m_gdb.Dispose();
                m_gdb = null;
            }
        }

        /// <summary>
        /// Reads length bytes at the address of the address space.
        /// </summary>
        public CyErr ReadMemory<T>(CyCommandComplete<CyReturnedMemory, T> cb, T tag, CyAddressSpace space, UInt64 address, UInt32 length)
        {
            String result;
            CyErr err = Execute(String.Format("-data-read-memory-bytes 0x{0:x} {1}", space.HardwareAddress + address, length), out result);
            byte[] data = null;
            if (err.IsOk)
            {
                StringBuilder hex = new StringBuilder();
                foreach (Match block in MI_CONTENTS.Matches(result))
                {
                    hex.Append(block.Groups[1].Value);
                }
                if (hex.Length != length * 2)
                {
                    err = new CyErr("Only {0} of {1} bytes at 0x{2:x} could be read.", hex.Length / 2, length, space.HardwareAddress + address);
                }
                else
                {
                    data = new byte[length];
                    for (int i = 0; i < data.Length; i++)
                    {
                        data[i] = Convert.ToByte(hex.ToString(2 * i, 2), 16);
                    }
                }
            }
            if (cb != null)
            {
                cb(new CyCompletedCommandStatus<CyReturnedMemory, T>(tag, err, data == null ? null : new CyReturnedMemory(data)));
            }
            return err;
        }

        /// <summary>
        /// Writes the data at the address of the address space.
        /// </summary>
        public CyErr WriteMemory<T>(CyCommandComplete<CyReturnedMemory, T> cb, T tag, CyAddressSpace space, UInt64 address, byte[] data)
        {
            StringBuilder hex = new StringBuilder();
            foreach (byte b in data)
            {
                hex.Append(b.ToString("x2"));
            }
            String result;
            CyErr err = Execute(String.Format("-data-write-memory-bytes 0x{0:x} {1}", space.HardwareAddress + address, hex), out result);
            if (cb != null)
            {
                cb(new CyCompletedCommandStatus<CyReturnedMemory, T>(tag, err, new CyReturnedMemory(data)));
            }
            return err;
        }

        /// <summary>
        /// Sends one MI command and waits for its result record; result is what follows "^done".
        /// </summary>
        private CyErr Execute(String command, out String result)
        {
            result = null;
            lock (m_lock)
            {
                if (m_gdb == null || m_gdb.HasExited)
                {
                    return new CyErr("No debug session is running.");
                }
                String token = (++m_token).ToString();
                m_gdb.StandardInput.WriteLine(token + command);
                String line;
                while ((line = m_gdb.StandardOutput.ReadLine()) != null)
                {
                    if (!line.StartsWith(token + "^"))
                    {
                        continue;
                    }
                    line = line.Substring(token.Length);
                    Match error = MI_ERROR.Match(line);
                    if (error.Success)
                    {
                        return new CyErr(Regex.Unescape(error.Groups[1].Value));
                    }
                    result = line;
                    return CyErr.Ok;
                }
                return new CyErr("GDB ended during \"{0}\".", command);
            }
        }

        /// <summary>
        /// The file must be an ELF file whose e_machine is this architecture's.
        /// </summary>
        private CyErr CheckElfMachine(String debugFile)
        {
            byte[] header = new byte[20];
            try
            {
                using (FileStream file = File.OpenRead(debugFile))
                {
                    if (file.Read(header, 0, header.Length) != header.Length)
                    {
                        header = null;
                    }
                }
            }
            catch (Exception e)
            {
                return new CyErr(e, "Unable to read the debug file {0}.", debugFile);
            }
            if (header == null || header[0] != 0x7F || header[1] != 'E' || header[2] != 'L' || header[3] != 'F')
            {
                return new CyErr("The debug file {0} is not an ELF file.", debugFile);
            }
            // EI_DATA 2 is big-endian.
            UInt16 machine = header[5] == 2 ? (UInt16)(header[18] << 8 | header[19]) : (UInt16)(header[19] << 8 | header[18]);
            if (machine != ElfMachineCode)
            {
                return new CyErr("The debug file {0} is built for machine {1}, not {2}.", debugFile, machine, ElfMachineCode);
            }
            return CyErr.Ok;
        }
    }
}
