/*
 * Drives a GDB process in MI mode for one debug session. StartServer launches the architecture's
 * debug server on a free loopback port, StartSession starts GDB, loads the ELF file and connects
 * GDB to that server, and Execute is the single path every command takes. Each command carries an
 * increasing numeric token; ReadGdbOutput, on its own thread, files each result line under its
 * token in m_results and wakes the waiter. Run and stop records are queued to one notice thread,
 * which raises Running, Stopped and Exited in arrival order. GetProgramData separately runs
 * readelf and objdump and caches what they report for each version of a file.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using NorleNo.Common.Base;
using NorleNo.Common.Debugger.Extensions.Debugger;
using NorleNo.Common.Transport;

namespace NorleNo.Common.Debugger.GDB
{
    /// <summary>
    /// Back end that debugs a target through GDB's machine interface (MI): GDB loads the debug
    /// file and connects to the target's debug server, and memory is read and written through it.
    /// Each architecture gives its tools, its ELF machine code and its core-register details.
    /// Commands run one at a time; a callback is called before the call returns. The target's
    /// run and stop notices arrive on a thread of their own through Running and Stopped.
    /// </summary>
    public abstract class CyGdbBackend
    {
        private static readonly Regex MI_CONTENTS = new Regex("contents=\"([0-9a-fA-F]*)\"");
        /// <summary>
        /// Matches objdump -l source markers "file:line", optionally followed by " (discriminator
        /// N)"; the greedy group keeps colons inside the path, so C:/src/a.c:42 gives C:/src/a.c
        /// and 42.
        /// </summary>
        private static readonly Regex OBJDUMP_LINE = new Regex("^(.+):(\\d+)( \\(discriminator \\d+\\))?$");
        /// <summary>
        /// Matches an instruction line: indentation, a hex address, a colon, a tab, the hex bytes,
        /// a tab, then the instruction text, which is group 2.
        /// </summary>
        private static readonly Regex OBJDUMP_INSTR = new Regex("^\\s+([0-9a-fA-F]+):\\t[0-9a-fA-F ]+\\t(.*)$");
        /// <summary>
        /// How long a command may take before the session is given up.
        /// </summary>
        private const int COMMAND_TIMEOUT_MS = 30000;
        /// <summary>
        /// Upper bound on retrying -target-select while the server starts; it is checked between
        /// attempts that are 200 ms apart.
        /// </summary>
        private const int CONNECT_TIMEOUT_MS = 10000;

        protected readonly ICyDeviceHardware m_hardware;
        /// <summary>
        /// Held for a whole command so commands never interleave; it is only ever taken outside
        /// m_resultLock, never inside it.
        /// </summary>
        private readonly object m_lock = new object();
        /// <summary>
        /// Guards m_gdb, m_gdbEnded, m_results and the token counter, and is the monitor Execute
        /// waits on; every change a waiter cares about is followed by PulseAll.
        /// </summary>
        private readonly object m_resultLock = new object();
        /// <summary>
        /// Result lines keyed by token, stored without the token: for example "12^done" is stored
        /// as "^done" under "12". Execute removes its entry once it has read it.
        /// </summary>
        private readonly Dictionary<string, string> m_results = new Dictionary<string, string>();
        private readonly Queue<Action> m_notices = new Queue<Action>();
        /// <summary>
        /// Parsed program data keyed by full path plus last-write ticks, so a rebuilt file misses
        /// the cache; entries are never removed.
        /// </summary>
        private readonly Dictionary<string, CyProgramCode> m_programs = new Dictionary<string, CyProgramCode>();
        private Process m_gdb;
        private Process m_server;
        /// <summary>
        /// Created on the first notice and kept for the life of the object, since its loop never
        /// ends.
        /// </summary>
        private Thread m_noticeThread;
        /// <summary>
        /// Set when GDB is stopped or its output ends; Execute then fails as if there were no
        /// process.
        /// </summary>
        private bool m_gdbEnded;
        /// <summary>
        /// Only increases, so tokens are never reused within one backend, not even across sessions.
        /// </summary>
        private int m_token;

        protected CyGdbBackend(ICyDeviceHardware hardware)
        {
            m_hardware = hardware;
            // Starts with the hardware's default byte order; callers may override it through the
            // setter.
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
        /// True while GDB runs.
        /// </summary>
        public bool IsSessionRunning
        {
            get
            {
                lock (m_resultLock)
                {
                    return m_gdb != null && !m_gdbEnded;
                }
            }
        }

        /// <summary>
        /// The target started running (*running record).
        /// </summary>
        public event EventHandler Running;

        /// <summary>
        /// The target stopped (*stopped record, given with its results).
        /// </summary>
        public event EventHandler<CyMiRecordEventArgs> Stopped;

        /// <summary>
        /// GDB ended without StopSession.
        /// </summary>
        public event EventHandler Exited;

        /// <summary>
        /// The e_machine value of the ELF files built for the architecture.
        /// </summary>
        protected abstract UInt16 ElfMachineCode { get; }

        /// <summary>
        /// Gives the path of the tool for this architecture; StartServer checks that it exists,
        /// while StartSession and RunTool pass it straight to Process.Start.
        /// </summary>
        protected abstract String GetExePath(CyGdbDebuggerExe file);

        /// <summary>
        /// Whether a step from the stop location needs a breakpoint placed first, and where.
        /// </summary>
        protected abstract CyErr CheckStepBreakpointNeeded(CyProgramCode programData, UInt64 parentAddr, CyReturnedBreakPoint stopLoc, out CyAddressBreakpoint bpt);

        public abstract CyErr AreGlobalInterruptsEnabled<T>(CyCommandComplete<Boolean, T> cb, T tag);

        public abstract CyErr ToggleGlobalInterruptEnable<T>(Boolean enable, CyCommandComplete<T> cb, T tag);

        /// <summary>
        /// Must call cb before it returns, because Restart reads the values it receives right after
        /// the call.
        /// </summary>
        protected abstract CyErr GetResetAddress<T>(CyCommandComplete<UInt64, T> cb, T cbData);

        /// <summary>
        /// Starts the debug server on the debug file, listening on a free loopback port, and gives
        /// the target GDB connects to ("localhost:PORT"). The server holds the chip at reset, or,
        /// for an attach, lets its program run on ("attach" as the third argument).
        /// </summary>
        public CyErr StartServer(String debugFile, bool attach, out String remoteTarget)
        {
            remoteTarget = null;
            String exe = GetExePath(CyGdbDebuggerExe.GDB_SERVER);
            if (String.IsNullOrEmpty(exe) || !File.Exists(exe))
            {
                return new CyErr("The debug server {0} is not installed.", exe);
            }
            int port;
            // Binding to port 0 lets the system pick a free loopback port; the listener is closed
            // right away so the server can take that port.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            // Any earlier server is ended before the new one starts, so one backend runs at most
            // one server.
            StopServer();
            try
            {
                // The arguments are the quoted debug file, the port and, for an attach, the word
                // attach, for example "app.elf" 50123 attach.
                ProcessStartInfo info = new ProcessStartInfo(exe, String.Format("\"{0}\" {1}{2}", debugFile, port, attach ? " attach" : String.Empty))
                {
                    UseShellExecute = false,
                    RedirectStandardInput = true,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    CreateNoWindow = true,
                };
                m_server = Process.Start(info);
                // Output and error are read and dropped so the server never blocks on a full pipe.
                m_server.OutputDataReceived += delegate { };
                m_server.ErrorDataReceived += delegate { };
                m_server.BeginOutputReadLine();
                m_server.BeginErrorReadLine();
            }
            catch (Exception e)
            {
                return new CyErr(e, "Unable to start the debug server {0}.", exe);
            }
            remoteTarget = "localhost:" + port;
            return CyErr.Ok;
        }

        /// <summary>
        /// Starts GDB on the debug file, which must be an ELF file of the architecture, and
        /// connects it to the debug server at remoteTarget (e.g. "localhost:1234"), retrying while
        /// the server starts.
        /// </summary>
        public CyErr StartSession(String debugFile, String remoteTarget)
        {
            // The ELF check runs before any running GDB is stopped, so a wrong file leaves an
            // existing session as it was.
            CyErr err = CheckElfMachine(debugFile);
            if (err.IsNotOk)
            {
                return err;
            }
            // Only GDB is restarted here; the server started by StartServer keeps running.
            StopGdb();
            try
            {
                // --nx skips GDB's init files and --quiet skips its banner, so the output starts
                // with MI records.
                ProcessStartInfo info = new ProcessStartInfo(GetExePath(CyGdbDebuggerExe.GDB), "--interpreter=mi2 --nx --quiet")
                {
                    UseShellExecute = false,
                    RedirectStandardInput = true,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    CreateNoWindow = true,
                };
                Process gdb = Process.Start(info);
                // The new process and an empty result table are published under m_resultLock
                // before the reader starts, so leftover results from an earlier GDB cannot answer
                // new tokens.
                lock (m_resultLock)
                {
                    m_gdb = gdb;
                    m_gdbEnded = false;
                    m_results.Clear();
                }
                // Standard error is drained and discarded; only standard output is parsed.
                gdb.ErrorDataReceived += delegate { };
                gdb.BeginErrorReadLine();
                // The reader gets the process itself, so it can later tell whether that process is
                // still the current one.
                Thread reader = new Thread(ReadGdbOutput) { IsBackground = true, Name = "GDB reader" };
                reader.Start(gdb);
            }
            catch (Exception e)
            {
                return new CyErr(e, "Unable to start GDB.");
            }
            CyMiRecord result;
            // Asynchronous mode lets GDB accept commands while the target runs and report stops as
            // *stopped records.
            err = Execute("-gdb-set mi-async on", out result);
            if (err.IsOk)
            {
                // Backslashes become forward slashes, for example C:\out\app.elf becomes
                // C:/out/app.elf, because backslashes act as escapes inside quoted MI strings.
                err = Execute("-file-exec-and-symbols \"" + debugFile.Replace("\\", "/") + "\"", out result);
            }
            if (err.IsOk)
            {
                Stopwatch watch = Stopwatch.StartNew();
                // Retries every 200 ms until the connection succeeds, more than CONNECT_TIMEOUT_MS
                // has passed, the server process has exited, or GDB has ended; the last error is
                // returned.
                do
                {
                    err = Execute("-target-select remote " + remoteTarget, out result);
                    if (err.IsOk || watch.ElapsedMilliseconds > CONNECT_TIMEOUT_MS || (m_server != null && m_server.HasExited))
                    {
                        break;
                    }
                    Thread.Sleep(200);
                }
                while (IsSessionRunning);
            }
            // Any failure ends both GDB and the server, so no half-started session is left behind.
            if (err.IsNotOk)
            {
                StopSession();
            }
            return err;
        }

        /// <summary>
        /// Ends GDB and the debug server, if they run.
        /// </summary>
        public void StopSession()
        {
            StopGdb();
            StopServer();
        }

        private void StopGdb()
        {
            Process gdb;
            lock (m_resultLock)
            {
                gdb = m_gdb;
                // m_gdb is cleared under the lock before GDB exits, so the reader thread sees that
                // its process is no longer current and raises no Exited.
                m_gdb = null;
                m_gdbEnded = true;
                // Wakes any Execute waiting for a result so it returns an error at once.
                Monitor.PulseAll(m_resultLock);
            }
            if (gdb == null)
            {
                return;
            }
            try
            {
                if (!gdb.HasExited)
                {
                    // Asks GDB to quit over MI, then kills it if it has not exited within 2
                    // seconds.
                    gdb.StandardInput.WriteLine("-gdb-exit");
                    gdb.StandardInput.Flush();
                    if (!gdb.WaitForExit(2000))
                    {
                        gdb.Kill();
                    }
                }
            }
            catch (Exception)
            {
                // GDB has gone already.
            }
            gdb.Dispose();
        }

        private void StopServer()
        {
            if (m_server == null)
            {
                return;
            }
            try
            {
                if (!m_server.HasExited)
                {
                    // The server is killed outright, then given up to 2 seconds to exit.
                    m_server.Kill();
                    m_server.WaitForExit(2000);
                }
            }
            catch (Exception)
            {
                // The server has gone already.
            }
            m_server.Dispose();
            m_server = null;
        }

        /// <summary>
        /// Reads length bytes at the address of the address space.
        /// </summary>
        public CyErr ReadMemory<T>(CyCommandComplete<CyReturnedMemory, T> cb, T tag, CyAddressSpace space, UInt64 address, UInt32 length)
        {
            CyMiRecord result;
            // The address sent is the space's HardwareAddress plus the offset, in hex; for example
            // base 0x20000000 and offset 0x10 give 0x20000010.
            CyErr err = Execute(String.Format("-data-read-memory-bytes 0x{0:x} {1}", space.HardwareAddress + address, length), out result);
            byte[] data = null;
            if (err.IsOk)
            {
                StringBuilder hex = new StringBuilder();
                // GDB may answer with several memory blocks; their contents strings are joined in
                // order, and entries that are not tuples are skipped.
                foreach (object block in result.GetList("memory"))
                {
                    CyMiRecord tuple = block as CyMiRecord;
                    if (tuple != null)
                    {
                        hex.Append(tuple.GetString("contents", String.Empty));
                    }
                }
                // Two hex digits per byte: a short answer, for example 6 digits for 4 bytes, fails
                // with "3 of 4 bytes" and returns no data.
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
            // The callback, if given, runs on the calling thread before the method returns, and
            // gets null data on any failure.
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
            // Each byte becomes two lowercase hex digits, for example bytes 0x0A and 0xFF give
            // 0aff.
            foreach (byte b in data)
            {
                hex.Append(b.ToString("x2"));
            }
            CyMiRecord result;
            CyErr err = Execute(String.Format("-data-write-memory-bytes 0x{0:x} {1}", space.HardwareAddress + address, hex), out result);
            if (cb != null)
            {
                // The callback gets the data that was sent, whether or not the write succeeded.
                cb(new CyCompletedCommandStatus<CyReturnedMemory, T>(tag, err, new CyReturnedMemory(data)));
            }
            return err;
        }

        /// <summary>
        /// A source-line step (miCommand -exec-next or -exec-step) from the stop location. Where
        /// the architecture asks for it, a temporary breakpoint is placed first.
        /// </summary>
        public CyErr Step(String miCommand, CyProgramCode programData, UInt64 parentAddr, CyReturnedBreakPoint stopLoc)
        {
            CyErr err = CyErr.Ok;
            CyMiRecord result;
            // Without program data or a stop location, no breakpoint check is made and the step
            // command is sent directly.
            if (programData != null && stopLoc != null)
            {
                CyAddressBreakpoint bpt;
                err = CheckStepBreakpointNeeded(programData, parentAddr, stopLoc, out bpt);
                if (err.IsOk && bpt != null)
                {
                    // Inserts a temporary breakpoint at that address; a hardware one at 0x1f4
                    // sends "-break-insert -t -h *0x1f4".
                    err = Execute(String.Format("-break-insert -t {0}*0x{1:x}", bpt.Hardware ? "-h " : String.Empty, bpt.Address), out result);
                }
            }
            if (err.IsOk)
            {
                // The step is not sent if the check or the breakpoint insert failed.
                err = Execute(miCommand, out result);
            }
            return err;
        }

        /// <summary>
        /// Puts the program counter on the reset handler, as a reset of the core would.
        /// </summary>
        public CyErr Restart()
        {
            CyErr err = CyErr.Ok;
            UInt64 resetAddress = 0;
            CyErr readErr = GetResetAddress<object>(delegate(CyCompletedCommandStatus<UInt64, object> st)
            {
                err = st.Error;
                resetAddress = st.Data;
            }, null);
            // An error returned by the call takes precedence over one passed to the callback.
            if (readErr.IsNotOk)
            {
                return readErr;
            }
            if (err.IsOk)
            {
                CyMiRecord result;
                // Sets the pc register through GDB, for example $pc=0x100; nothing else on the
                // core is reset.
                err = Execute(String.Format("-gdb-set var $pc=0x{0:x}", resetAddress), out result);
            }
            return err;
        }

        /// <summary>
        /// The symbols (readelf) and the instructions with their source lines (objdump) of the
        /// debug file; kept until the file changes.
        /// </summary>
        public CyErr GetProgramData(String debugFile, out CyProgramCode code)
        {
            code = null;
            if (String.IsNullOrEmpty(debugFile) || !File.Exists(debugFile))
            {
                return new CyErr("The debug file {0} does not exist.", debugFile);
            }
            // The key combines the full path with the write time, so a file rewritten in place
            // gets a new key and is parsed again.
            String key = Path.GetFullPath(debugFile) + "|" + File.GetLastWriteTimeUtc(debugFile).Ticks;
            // Only the lookup and the store are locked; the tools run outside the lock, so two
            // callers may parse the same file, and the later result is the one kept.
            lock (m_programs)
            {
                if (m_programs.TryGetValue(key, out code))
                {
                    return CyErr.Ok;
                }
            }
            String symbolText;
            // readelf -sW prints the symbol table in wide form, so long names are not truncated.
            CyErr err = RunTool(CyGdbDebuggerExe.READELF, "-sW \"" + debugFile + "\"", out symbolText);
            String asmText = null;
            if (err.IsOk)
            {
                // objdump -d -l disassembles and prints file:line markers before the instructions
                // they belong to.
                err = RunTool(CyGdbDebuggerExe.OBJDUMP, "-d -l \"" + debugFile + "\"", out asmText);
            }
            if (err.IsNotOk)
            {
                return err;
            }
            List<CyDebugSymbolData> symbols = new List<CyDebugSymbolData>();
            foreach (String line in symbolText.Split('\n'))
            {
                // Num: Value Size Type Bind Vis Ndx Name
                String[] f = line.Trim().Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                UInt64 addr, size;
                // Only rows with exactly eight fields whose first field ends in a colon count, so
                // headers and unnamed symbols are skipped; Value is parsed as hex and Size as
                // decimal. For example "12: 00000100 24 FUNC GLOBAL DEFAULT 2 main" gives main at
                // 0x100 with size 24, passed on as name, type, bind, value and size.
                if (f.Length == 8 && f[0].EndsWith(":")
                    && UInt64.TryParse(f[1], NumberStyles.HexNumber, CultureInfo.InvariantCulture, out addr)
                    && UInt64.TryParse(f[2], out size))
                {
                    symbols.Add(new CyDebugSymbolData(f[7], f[3], f[4], addr, size));
                }
            }
            List<CyDisassemblyAssembly> assembly = new List<CyDisassemblyAssembly>();
            // The most recent source marker seen; each instruction is tagged with it.
            String file = null;
            int lineNo = 0;
            foreach (String raw in asmText.Split('\n'))
            {
                String line = raw.TrimEnd('\r');
                Match m = OBJDUMP_INSTR.Match(line);
                if (m.Success)
                {
                    // Tabs inside the instruction text become spaces.
                    assembly.Add(new CyDisassemblyAssembly(file, lineNo, UInt64.Parse(m.Groups[1].Value, NumberStyles.HexNumber),
                                                           m.Groups[2].Value.Replace('\t', ' ').Trim()));
                    continue;
                }
                m = OBJDUMP_LINE.Match(line);
                // A line ending in ">:" is a function header, which resets the current line
                // instead of setting it.
                if (m.Success && !line.EndsWith(">:"))
                {
                    file = m.Groups[1].Value;
                    lineNo = int.Parse(m.Groups[2].Value);
                }
                else if (line.EndsWith(">:"))
                {
                    // A new function: its instructions have no line until one is named.
                    file = null;
                    lineNo = 0;
                }
            }
            // The result is only built and cached when both tools succeed, so a failed run caches
            // nothing.
            code = new CyProgramCode(symbols, assembly);
            lock (m_programs)
            {
                m_programs[key] = code;
            }
            return CyErr.Ok;
        }

        private CyErr RunTool(CyGdbDebuggerExe tool, String args, out String output)
        {
            output = null;
            String exe = GetExePath(tool);
            try
            {
                ProcessStartInfo info = new ProcessStartInfo(exe, args)
                {
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    CreateNoWindow = true,
                };
                using (Process p = Process.Start(info))
                {
                    // Output is read to the end before waiting, so a large listing cannot fill the
                    // pipe and stall the tool.
                    output = p.StandardOutput.ReadToEnd();
                    p.WaitForExit();
                    if (p.ExitCode != 0)
                    {
                        return new CyErr("Error code {0} received while running {1} on the file {2}.", p.ExitCode, Path.GetFileName(exe), args);
                    }
                }
            }
            catch (Exception e)
            {
                return new CyErr(e, "Unable to run {0}.", exe);
            }
            return CyErr.Ok;
        }

        /// <summary>
        /// Sends one MI command and waits for its result record. ^done, ^running and ^connected
        /// are success; ^error gives GDB's message.
        /// </summary>
        public CyErr Execute(String command, out CyMiRecord result)
        {
            result = null;
            // m_lock is held across the whole exchange, so a second command waits until the first
            // one has its result or has failed.
            lock (m_lock)
            {
                String token;
                lock (m_resultLock)
                {
                    if (m_gdb == null || m_gdbEnded)
                    {
                        return new CyErr("No debug session is running.");
                    }
                    // The decimal token is prefixed to the command, for example token 7 sends
                    // "7-gdb-set mi-async on", and the reader files the reply under "7".
                    token = (++m_token).ToString();
                    try
                    {
                        m_gdb.StandardInput.WriteLine(token + command);
                        m_gdb.StandardInput.Flush();
                    }
                    catch (Exception e)
                    {
                        return new CyErr(e, "GDB ended during \"{0}\".", command);
                    }
                    Stopwatch watch = Stopwatch.StartNew();
                    String line;
                    // Monitor.Wait releases m_resultLock while waiting so the reader can store
                    // results; each wake rechecks the table, the ended flag and the time left. For
                    // example, woken after 12 s, the next wait lasts at most 18 s.
                    while (!m_results.TryGetValue(token, out line))
                    {
                        if (m_gdbEnded)
                        {
                            return new CyErr("GDB ended during \"{0}\".", command);
                        }
                        int left = COMMAND_TIMEOUT_MS - (int)watch.ElapsedMilliseconds;
                        if (left <= 0)
                        {
                            return new CyErr("GDB did not answer \"{0}\".", command);
                        }
                        Monitor.Wait(m_resultLock, left);
                    }
                    // Removing the entry keeps m_results down to answers that have not been
                    // collected yet.
                    m_results.Remove(token);
                    result = CyMiRecord.Parse(line);
                }
                // MI error records carry msg; without one, the command text becomes the message.
                if (result.Class == "error")
                {
                    return new CyErr(result.GetString("msg", command));
                }
                return CyErr.Ok;
            }
        }

        /// <summary>
        /// Reads GDB's output: result records go to the waiting command, run and stop notices to
        /// the notice thread, in order.
        /// </summary>
        private void ReadGdbOutput(object state)
        {
            Process gdb = (Process)state;
            String line;
            try
            {
                while ((line = gdb.StandardOutput.ReadLine()) != null)
                {
                    // Leading digits are the token; if the next character is ^, the line is a
                    // result record, so "7^done,value=..." stores "^done,value=..." under "7".
                    int i = 0;
                    while (i < line.Length && Char.IsDigit(line[i]))
                    {
                        i++;
                    }
                    if (i < line.Length && line[i] == '^')
                    {
                        lock (m_resultLock)
                        {
                            m_results[line.Substring(0, i)] = line.Substring(i);
                            Monitor.PulseAll(m_resultLock);
                        }
                    }
                    else if (line.StartsWith("*running", StringComparison.Ordinal))
                    {
                        PostNotice(delegate { CyBasic.RaiseEvent(Running, this, EventArgs.Empty); });
                    }
                    else if (line.StartsWith("*stopped", StringComparison.Ordinal))
                    {
                        // The record is parsed on the reader thread; the queued notice only raises
                        // the event.
                        CyMiRecord record = CyMiRecord.Parse(line);
                        PostNotice(delegate { CyBasic.RaiseEvent(Stopped, this, new CyMiRecordEventArgs(record)); });
                    }
                }
            }
            catch (Exception)
            {
                // The pipe closed: GDB ended.
            }
            // If m_gdb still points at this process, GDB ended on its own: the session is marked
            // ended and waiters are woken to fail. If StopGdb or a new StartSession already
            // changed m_gdb, nothing is reported.
            bool expected;
            lock (m_resultLock)
            {
                expected = m_gdb != gdb;
                if (!expected)
                {
                    m_gdbEnded = true;
                }
                Monitor.PulseAll(m_resultLock);
            }
            if (!expected)
            {
                // Exited goes through the notice queue, so it follows any Running or Stopped
                // already queued.
                PostNotice(delegate { CyBasic.RaiseEvent(Exited, this, EventArgs.Empty); });
            }
        }

        private void PostNotice(Action notice)
        {
            lock (m_notices)
            {
                m_notices.Enqueue(notice);
                // The notice thread is started lazily, and only once, under the queue's lock.
                if (m_noticeThread == null)
                {
                    m_noticeThread = new Thread(RunNotices) { IsBackground = true, Name = "GDB notices" };
                    m_noticeThread.Start();
                }
                Monitor.PulseAll(m_notices);
            }
        }

        private void RunNotices()
        {
            while (true)
            {
                Action notice;
                lock (m_notices)
                {
                    // Waits on the queue's monitor; notices run outside the lock, so a handler may
                    // post more notices without a deadlock.
                    while (m_notices.Count == 0)
                    {
                        Monitor.Wait(m_notices);
                    }
                    notice = m_notices.Dequeue();
                }
                try
                {
                    notice();
                }
                catch (Exception e)
                {
                    // A handler's exception is swallowed so that one failing handler does not stop
                    // later notices.
                    CyDebug.SuppressUnusedForDebug(e);
                }
            }
        }

        /// <summary>
        /// The file must be an ELF file whose e_machine is this architecture's.
        /// </summary>
        private CyErr CheckElfMachine(String debugFile)
        {
            // Only the first 20 bytes are needed, because e_machine sits at bytes 18 and 19 of the
            // ELF header.
            byte[] header = new byte[20];
            try
            {
                using (FileStream file = File.OpenRead(debugFile))
                {
                    // A file shorter than 20 bytes is rejected as not being ELF.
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
