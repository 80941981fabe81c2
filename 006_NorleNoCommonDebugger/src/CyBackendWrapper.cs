using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.Debugger.Extensions.Debugger;
using NorleNo.Common.Debugger.GDB;
using NorleNo.Common.Debugger.Properties;
using NorleNo.Framework;
using NorleNo.JalneMex;

namespace NorleNo.Common.Debugger
{
    /// <summary>
    /// Controls the debug session of the debugger plug-in and keeps the user's breakpoints. It
    /// drives the target through the GDB back end of the loaded debugger: a session starts GDB and
    /// the debug server, places the breakpoints, and runs, steps and halts the target. The target's
    /// stops come from GDB's reader and are announced through OnDebugStateChanged.
    /// </summary>
    public class CyBackendWrapper
    {
        private static readonly string[] SOURCE_EXTENSIONS = { ".c", ".h", ".cpp", ".hpp", ".cc", ".s", ".asm", ".inc" };

        private CyBreakpointList m_breakpoints = new CyBreakpointList();
        private readonly Dictionary<CyBreakpoint, string> m_gdbNumbers = new Dictionary<CyBreakpoint, string>();
        private readonly object m_lock = new object();
        private readonly ManualResetEvent m_halted = new ManualResetEvent(true);
        private CyGdbBackend m_backend;
        private ICySupportedTarget m_target;
        private CyAutoDbgRunState m_runStatus = CyAutoDbgRunState.NONE;
        private bool m_willRun;
        /// <summary>
        /// The user was warned of a software breakpoint in this session.
        /// </summary>
        private bool m_swBreakpointWarned;
        private bool m_attached;
        private CyDebugState m_pendingState = CyDebugState.DEBUG_CONTINUE;
        private CyReturnedBreakPoint m_stoppedLocation;
        private CyCallStack[] m_stack = new CyCallStack[0];
        /// <summary>
        /// GDB's number of the temporary breakpoint of Run To Cursor; null when none is placed.
        /// </summary>
        private string m_untilBreakpoint;

        public CyBackendWrapper()
        {
            CyApp app = CyApp.GetCurrentApp();
            ThreadManager = new CyThreadSynchronizer(app == null ? null : app.AppForm);
            Sync = new CyBackendWrapperSync(this);
        }

        /// <summary>
        /// The session's state changed: START, STOP, DEBUG_CONTINUE, DEBUG_STEP or DEBUG_STOP.
        /// </summary>
        public event EventHandler<CyDebugStateEventArgs> OnDebugStateChanged;

        /// <summary>
        /// Memory of the target changed, by a write or because the target ran.
        /// </summary>
        public event EventHandler<CyChangedMemoryEventArgs> OnMemoryChanged;

        /// <summary>
        /// A breakpoint was added, removed or changed.
        /// </summary>
        public event EventHandler<CyBreakpointEventArgs> OnBreakpointChanged;

        /// <summary>
        /// Runs handlers of the debugger's events on the application's UI thread.
        /// </summary>
        public CyThreadSynchronizer ThreadManager { get; private set; }

        /// <summary>
        /// The run and step commands that return once the target halted again.
        /// </summary>
        public CyBackendWrapperSync Sync { get; private set; }

        /// <summary>
        /// The hardware description of the loaded debugger's target; null while none is loaded.
        /// </summary>
        public ICyDeviceHardware DeviceHardware { get; private set; }

        /// <summary>
        /// NONE with no debugger loaded, UNINITIALIZED with no session, INITIALIZED when the
        /// session has started and not yet run, then RUNNING or HALTED.
        /// </summary>
        public CyAutoDbgRunState RunStatus
        {
            get { return m_runStatus; }
        }

        /// <summary>
        /// A run or step was sent and the target has not stopped since.
        /// </summary>
        public bool WillRun
        {
            get { return m_willRun; }
        }

        /// <summary>
        /// Where the target halted; null unless halted.
        /// </summary>
        public CyReturnedBreakPoint StoppedLocation
        {
            get { return m_stoppedLocation; }
        }

        /// <summary>
        /// The frames at the halt, the innermost first; empty unless halted.
        /// </summary>
        public CyCallStack[] Stack
        {
            get { return m_stack; }
        }

        /// <summary>
        /// The debug file of the session; null when none runs.
        /// </summary>
        public string DebugFile { get; private set; }

        /// <summary>
        /// A copy of the breakpoints, in the order they were added.
        /// </summary>
        public CyBreakpointList Breakpoints
        {
            get
            {
                lock (m_lock)
                {
                    return new CyBreakpointList(m_breakpoints);
                }
            }
        }

        /// <summary>
        /// The list itself, which the project keeps and saves; set when the project changes.
        /// </summary>
        internal CyBreakpointList BreakpointStore
        {
            get { return m_breakpoints; }
            set
            {
                lock (m_lock)
                {
                    m_breakpoints = value ?? new CyBreakpointList();
                }
                RaiseBreakpointChanged(null);
            }
        }

        /// <summary>
        /// The number of hardware watchpoints of the target that no watchpoint uses; with no
        /// target selected the number is not known and -1 is given.
        /// </summary>
        public int FreeHardwareWatchpoints
        {
            get
            {
                ICySupportedTarget target = m_target;
                if (target == null)
                {
                    GarneZaPlugin plugin = GarneZaPlugin.GetAppPlugin();
                    target = plugin == null || plugin.HardwareManager == null ? null : plugin.HardwareManager.SelectedTarget;
                }
                if (target == null)
                {
                    return -1;
                }
                int used;
                lock (m_lock)
                {
                    used = m_breakpoints.Count(b => b.Enabled && (b is CyWatchpoint || b is CyMemoryWatchpoint));
                }
                return Math.Max(0, target.NumWatchpoints - used);
            }
        }

        #region debugger

        /// <summary>
        /// Takes the back end of a newly loaded debugger (null when none is loaded). A running
        /// session is stopped first.
        /// </summary>
        internal void SetBackend(CyGdbBackend backend)
        {
            if (m_backend == backend)
            {
                return;
            }
            if (IsSessionUp)
            {
                StopSession();
            }
            if (m_backend != null)
            {
                m_backend.Running -= Backend_Running;
                m_backend.Stopped -= Backend_Stopped;
                m_backend.Exited -= Backend_Exited;
            }
            m_backend = backend;
            if (m_backend != null)
            {
                m_backend.Running += Backend_Running;
                m_backend.Stopped += Backend_Stopped;
                m_backend.Exited += Backend_Exited;
            }
            DeviceHardware = backend == null ? null : backend.DeviceHardware;
            m_runStatus = backend == null ? CyAutoDbgRunState.NONE : CyAutoDbgRunState.UNINITIALIZED;
        }

        private bool IsSessionUp
        {
            get
            {
                return m_runStatus == CyAutoDbgRunState.INITIALIZED || m_runStatus == CyAutoDbgRunState.RUNNING ||
                       m_runStatus == CyAutoDbgRunState.HALTED;
            }
        }

        private static GarneZaSettings Settings
        {
            get { return CyApp.AquireSettings<GarneZaSettings>(); }
        }

        #endregion

        #region session

        /// <summary>
        /// Starts the debug server and GDB on the project's debug file and places the breakpoints.
        /// The target stays halted (INITIALIZED) until Run: at reset, or, when attaching (not
        /// reprogrammed), where its program was.
        /// </summary>
        public CyErr StartSession(ICySupportedTarget target, bool reprogrammed)
        {
            if (m_backend == null)
            {
                return new CyErr("No debugger is loaded for the target's device.");
            }
            if (IsSessionUp)
            {
                return new CyErr("A debug session is running already.");
            }
            GarneZaPlugin plugin = GarneZaPlugin.GetAppPlugin();
            string debugFile = plugin == null || plugin.ProjectData == null ? null : plugin.ProjectData.DebugFile;
            if (String.IsNullOrEmpty(debugFile) || !File.Exists(debugFile))
            {
                return new CyErr("The debug file {0} does not exist.", debugFile);
            }
            string remote;
            CyErr err = m_backend.StartServer(debugFile, !reprogrammed, out remote);
            if (err.IsOk)
            {
                err = m_backend.StartSession(debugFile, remote);
            }
            if (err.IsNotOk)
            {
                m_backend.StopSession();
                return err;
            }
            m_target = target;
            DebugFile = debugFile;
            m_willRun = false;
            m_attached = !reprogrammed;
            m_stoppedLocation = null;
            m_stack = new CyCallStack[0];
            m_runStatus = CyAutoDbgRunState.INITIALIZED;
            foreach (CyBreakpoint bpt in Breakpoints)
            {
                InsertInTarget(bpt);
            }
            RaiseDebugState(CyDebugState.START);
            return CyErr.Ok;
        }

        /// <summary>
        /// Ends GDB and the debug server.
        /// </summary>
        public CyErr StopSession()
        {
            if (!IsSessionUp)
            {
                return new CyErr("No debug session is running.");
            }
            m_backend.StopSession();
            EndSession();
            return CyErr.Ok;
        }

        private void EndSession()
        {
            lock (m_lock)
            {
                m_gdbNumbers.Clear();
                foreach (CyBreakpoint bpt in m_breakpoints)
                {
                    bpt.BackendData = null;
                }
            }
            m_target = null;
            DebugFile = null;
            m_untilBreakpoint = null;
            m_willRun = false;
            m_swBreakpointWarned = false;
            m_stoppedLocation = null;
            m_stack = new CyCallStack[0];
            m_runStatus = m_backend == null ? CyAutoDbgRunState.NONE : CyAutoDbgRunState.UNINITIALIZED;
            m_halted.Set();
            RaiseDebugState(CyDebugState.STOP);
        }

        /// <summary>
        /// After an attach: the target is halted where it runs, so its location is read.
        /// </summary>
        public bool SetupAttachDebugger()
        {
            if (!IsSessionUp)
            {
                return false;
            }
            return ReadStopLocation().IsOk;
        }

        /// <summary>
        /// The first run of the session, as far as the Run To setting says: main, the first
        /// breakpoint, or not at all (the reset vector). An attached program runs on.
        /// </summary>
        public CyErr Run()
        {
            if (m_runStatus != CyAutoDbgRunState.INITIALIZED)
            {
                return new CyErr("The debug session has started already.");
            }
            CyRunDebugTill runTo = m_attached ? CyRunDebugTill.FIRST_BREAKPOINT : Settings.RunTo;
            if (runTo == CyRunDebugTill.RESET_VECTOR)
            {
                return ReadStopLocation();
            }
            if (runTo == CyRunDebugTill.MAIN)
            {
                CyMiRecord result;
                CyErr err = m_backend.Execute("-break-insert -t main", out result);
                if (err.IsNotOk)
                {
                    return err;
                }
            }
            return Resume("-exec-continue", CyDebugState.DEBUG_CONTINUE);
        }

        public CyErr Continue()
        {
            if (m_runStatus == CyAutoDbgRunState.INITIALIZED)
            {
                return Run();
            }
            return Resume("-exec-continue", CyDebugState.DEBUG_CONTINUE);
        }

        /// <summary>
        /// Halts the running target.
        /// </summary>
        public CyErr Break()
        {
            if (m_runStatus != CyAutoDbgRunState.RUNNING)
            {
                return new CyErr("The target is not running.");
            }
            CyMiRecord result;
            return m_backend.Execute("-exec-interrupt", out result);
        }

        /// <summary>
        /// Puts the target back on its reset handler and runs it as at the start of the session.
        /// </summary>
        public CyErr Restart()
        {
            if (m_runStatus != CyAutoDbgRunState.HALTED || m_willRun)
            {
                return new CyErr("The target is not halted.");
            }
            CyErr err = m_backend.Restart();
            if (err.IsOk)
            {
                m_runStatus = CyAutoDbgRunState.INITIALIZED;
                err = Run();
            }
            return err;
        }

        public CyErr StepInto()
        {
            return Step("-exec-step", true);
        }

        public CyErr StepOver()
        {
            return Step("-exec-next", true);
        }

        public CyErr StepOut()
        {
            return Step("-exec-finish", false);
        }

        public CyErr StepIntoInstr()
        {
            return Step("-exec-step-instruction", false);
        }

        public CyErr StepOverInstr()
        {
            return Step("-exec-next-instruction", false);
        }

        public CyErr StepOutInstr()
        {
            return Step("-exec-finish", false);
        }

        private CyErr Step(string command, bool sourceLine)
        {
            CyErr err = CheckHalted();
            if (err.IsNotOk)
            {
                return err;
            }
            CyProgramCode code = null;
            UInt64 parentAddr = 0;
            if (sourceLine)
            {
                CyCallStack[] stack = m_stack;
                parentAddr = stack.Length > 1 ? stack[1].Address : 0;
                m_backend.GetProgramData(DebugFile, out code);
            }
            m_halted.Reset();
            m_willRun = true;
            m_pendingState = CyDebugState.DEBUG_STEP;
            err = m_backend.Step(command, code, parentAddr, m_stoppedLocation);
            if (err.IsNotOk)
            {
                m_willRun = false;
                m_halted.Set();
            }
            return err;
        }

        private CyErr Resume(string command, CyDebugState state)
        {
            if (m_runStatus != CyAutoDbgRunState.HALTED && m_runStatus != CyAutoDbgRunState.INITIALIZED)
            {
                return new CyErr("The target is not halted.");
            }
            m_halted.Reset();
            m_willRun = true;
            m_pendingState = state;
            CyMiRecord result;
            CyErr err = m_backend.Execute(command, out result);
            if (err.IsNotOk)
            {
                m_willRun = false;
                m_halted.Set();
            }
            return err;
        }

        /// <summary>
        /// Moves execution to the line without running the code between: the target resumes
        /// there and stops at once on a temporary breakpoint.
        /// </summary>
        public CyErr Jump(string file, int line)
        {
            CyErr err = CheckHalted();
            if (err.IsOk)
            {
                CyMiRecord result;
                string location = Location(file, line);
                err = m_backend.Execute("-break-insert -t " + location, out result);
                if (err.IsOk)
                {
                    m_halted.Reset();
                    m_willRun = true;
                    m_pendingState = CyDebugState.DEBUG_STEP;
                    err = m_backend.Execute("-exec-jump " + location, out result);
                    if (err.IsNotOk)
                    {
                        m_willRun = false;
                        m_halted.Set();
                    }
                }
            }
            return err;
        }

        /// <summary>
        /// Runs until the line is reached, in whichever function: a temporary breakpoint there
        /// and a continue. A stop before the line deletes the breakpoint.
        /// </summary>
        public CyErr ExecUntil(string file, int line)
        {
            CyErr err = CheckHalted();
            if (err.IsOk)
            {
                CyMiRecord result;
                err = m_backend.Execute("-break-insert -t " + Location(file, line), out result);
                if (err.IsOk)
                {
                    m_untilBreakpoint = result.GetTuple("bkpt").GetString("number");
                }
            }
            if (err.IsOk)
            {
                err = Resume("-exec-continue", CyDebugState.DEBUG_CONTINUE);
            }
            return err;
        }

        /// <summary>
        /// Waits until the target halts or the session ends.
        /// </summary>
        internal void WaitForHalt()
        {
            // On the main window's thread its messages are handled meanwhile: the states are raised there.
            while (!m_halted.WaitOne(ThreadManager.InvokeRequired ? Timeout.Infinite : 10))
            {
                Application.DoEvents();
            }
        }

        private CyErr CheckHalted()
        {
            if (m_runStatus != CyAutoDbgRunState.HALTED || m_willRun)
            {
                return new CyErr("The target is not halted.");
            }
            return CyErr.Ok;
        }

        private static string Location(string file, int line)
        {
            return "\"" + CyPathUtil.MakeSlashesUniform(file).Replace("\\", "/") + ":" + line + "\"";
        }

        private void Backend_Running(object sender, EventArgs e)
        {
            m_runStatus = CyAutoDbgRunState.RUNNING;
            m_stoppedLocation = null;
            m_stack = new CyCallStack[0];
            RaiseDebugState(m_pendingState);
        }

        private void Backend_Stopped(object sender, CyMiRecordEventArgs e)
        {
            if (!m_willRun && m_runStatus != CyAutoDbgRunState.RUNNING)
            {
                // The stop that GDB reports on connecting: the session has not run yet.
                return;
            }
            CyMiRecord record = e.Record;
            string reason = record.GetString("reason", String.Empty);
            if (reason.StartsWith("exited", StringComparison.Ordinal))
            {
                m_backend.StopSession();
                EndSession();
                return;
            }
            string until = m_untilBreakpoint;
            m_untilBreakpoint = null;
            if (until != null && (reason != "breakpoint-hit" || record.GetString("bkptno") != until))
            {
                // Stopped before the Run To Cursor line: its temporary breakpoint is not kept.
                CyMiRecord deleted;
                m_backend.Execute("-break-delete " + until, out deleted);
            }
            if (reason == "breakpoint-hit" && record.GetString("disp") == "del")
            {
                // A temporary breakpoint of the user is gone from GDB once hit.
                string number = record.GetString("bkptno");
                CyBreakpoint hit = null;
                lock (m_lock)
                {
                    hit = m_gdbNumbers.Where(p => p.Value == number).Select(p => p.Key).FirstOrDefault();
                    if (hit != null)
                    {
                        m_gdbNumbers.Remove(hit);
                    }
                }
                if (hit != null)
                {
                    RemoveBreakpoint(hit);
                }
            }
            ReadStopLocation();
        }

        private void Backend_Exited(object sender, EventArgs e)
        {
            if (IsSessionUp)
            {
                m_backend.StopSession();
                EndSession();
            }
        }

        /// <summary>
        /// Reads where the target halted and its call stack, and announces the halt.
        /// </summary>
        private CyErr ReadStopLocation()
        {
            CyMiRecord result;
            CyErr err = m_backend.Execute("-stack-list-frames", out result);
            List<CyCallStack> stack = new List<CyCallStack>();
            if (err.IsOk)
            {
                foreach (object item in result.GetList("stack"))
                {
                    CyMiRecord frame = item as CyMiRecord;
                    if (frame != null)
                    {
                        stack.Add(new CyCallStack((int)frame.GetNumber("level"), frame.GetString("fullname", frame.GetString("file")),
                                                  (int)frame.GetNumber("line"), frame.GetString("func"), frame.GetNumber("addr")));
                    }
                }
            }
            m_stack = stack.ToArray();
            m_stoppedLocation = m_stack.Length == 0 ? null
                : new CyReturnedBreakPoint(m_stack[0].FileName, m_stack[0].LineNumber, m_stack[0].FunctionName, m_stack[0].Address);
            m_runStatus = CyAutoDbgRunState.HALTED;
            m_willRun = false;
            m_halted.Set();
            CyBasic.RaiseEvent(OnMemoryChanged, this, new CyChangedMemoryEventArgs(0, 0));
            RaiseDebugState(CyDebugState.DEBUG_STOP);
            return err;
        }

        private void RaiseDebugState(CyDebugState state)
        {
            if (ThreadManager.InvokeRequired)
            {
                // Raised on the main window's thread before GDB's next notice is handled, so the
                // handlers see the states in the order they came.
                ThreadManager.Invoke(new Action<CyDebugState>(RaiseDebugState), new object[] { state });
                return;
            }
            if (state != CyDebugState.STOP && !IsSessionUp)
            {
                // GDB's notice came in a session that ended while it waited for this thread.
                return;
            }
            CyBasic.RaiseEvent(OnDebugStateChanged, this, new CyDebugStateEventArgs(state));
        }

        #endregion

        #region memory and expressions

        /// <summary>
        /// Reads size bytes at the address of the space; the callback gets them.
        /// </summary>
        public CyErr ReadMemory<T>(CyAddressSpace space, ulong address, ulong size, CyCommandComplete<CyCachedMemory, T> cb, T tag)
        {
            CyErr err = CheckHalted();
            if (err.IsOk)
            {
                err = m_backend.ReadMemory<T>(delegate(CyCompletedCommandStatus<CyReturnedMemory, T> st)
                {
                    if (cb != null)
                    {
                        cb(new CyCompletedCommandStatus<CyCachedMemory, T>(tag, st.Error, st.Data == null ? null : new CyCachedMemory(address, st.Data.Data)));
                    }
                }, tag, space, address, (uint)size);
            }
            else if (cb != null)
            {
                cb(new CyCompletedCommandStatus<CyCachedMemory, T>(tag, err));
            }
            return err;
        }

        /// <summary>
        /// Writes the data at the address of the space and announces the change.
        /// </summary>
        public CyErr WriteMemory<T>(CyAddressSpace space, ulong address, byte[] data, CyCommandComplete<CyCachedMemory, T> cb, T tag)
        {
            CyErr err = CheckHalted();
            if (err.IsOk)
            {
                err = m_backend.WriteMemory<T>(null, tag, space, address, data);
                if (err.IsOk)
                {
                    CyBasic.RaiseEvent(OnMemoryChanged, this, new CyChangedMemoryEventArgs(space.HardwareAddress + address, (ulong)data.Length));
                }
            }
            if (cb != null)
            {
                cb(new CyCompletedCommandStatus<CyCachedMemory, T>(tag, err, err.IsOk ? new CyCachedMemory(address, data) : null));
            }
            return err;
        }

        /// <summary>
        /// Has every reader of target memory read it again.
        /// </summary>
        public void RefreshMemory()
        {
            CyBasic.RaiseEvent(OnMemoryChanged, this, new CyChangedMemoryEventArgs(0, 0));
        }

        /// <summary>
        /// Evaluates the expression in the selected frame of the halted target.
        /// </summary>
        public CyErr EvaluateExpression<T>(string expression, CyCommandComplete<CyReturnedData, T> cb, T tag)
        {
            CyErr err = CheckHalted();
            CyMiRecord result = null;
            if (err.IsOk)
            {
                err = m_backend.Execute("-data-evaluate-expression " + Quote(expression), out result);
            }
            if (cb != null)
            {
                cb(err.IsOk ? new CyCompletedCommandStatus<CyReturnedData, T>(tag, new CyReturnedData(expression, result.GetString("value", String.Empty)))
                            : new CyCompletedCommandStatus<CyReturnedData, T>(tag, err));
            }
            return err;
        }

        /// <summary>
        /// The locals (and arguments) of a frame of the halted target, with value and type.
        /// </summary>
        public CyErr GetLocals<T>(int frame, CyCommandComplete<IList<CyVariableValue>, T> cb, T tag)
        {
            CyErr err = CheckHalted();
            List<CyVariableValue> values = new List<CyVariableValue>();
            CyMiRecord result = null;
            if (err.IsOk)
            {
                err = m_backend.Execute(String.Format("-stack-list-variables --thread 1 --frame {0} --simple-values", frame), out result);
            }
            if (err.IsOk)
            {
                foreach (object item in result.GetList("variables"))
                {
                    CyMiRecord variable = item as CyMiRecord;
                    if (variable == null)
                    {
                        continue;
                    }
                    string name = variable.GetString("name");
                    string value = variable.GetString("value");
                    CyVariableValue aggregate;
                    if (value == null && GetVariable(name, frame, out aggregate).IsOk)
                    {
                        // Aggregates come without a value.
                        values.Add(aggregate);
                        continue;
                    }
                    values.Add(new CyVariableValue(name, value, variable.GetString("type")));
                }
            }
            if (cb != null)
            {
                cb(new CyCompletedCommandStatus<IList<CyVariableValue>, T>(tag, err, err.IsOk ? values : null));
            }
            return err;
        }

        /// <summary>
        /// An expression of the halted target in the frame (-1: the selected one) through a GDB
        /// variable object: its value and type, and the members of a struct, union or array as
        /// its children, as many in all as the Expand children option says.
        /// </summary>
        public CyErr GetVariable(string expression, int frame, out CyVariableValue variable)
        {
            variable = null;
            CyErr err = CheckHalted();
            CyMiRecord result = null;
            if (err.IsOk)
            {
                err = m_backend.Execute("-var-create " + (frame < 0 ? String.Empty : String.Format("--thread 1 --frame {0} ", frame)) + "- * " + Quote(expression), out result);
            }
            if (err.IsOk)
            {
                string name = result.GetString("name");
                variable = new CyVariableValue(expression, result.GetString("value"), result.GetString("type"));
                int left = Settings.ExpandChildren;
                if (result.GetNumber("numchild", 0) > 0)
                {
                    variable.Children = GetChildren(name, ref left);
                }
                m_backend.Execute("-var-delete " + name, out result);
            }
            return err;
        }

        private IList<CyVariableValue> GetChildren(string varName, ref int left)
        {
            List<CyVariableValue> children = new List<CyVariableValue>();
            CyMiRecord result;
            if (m_backend.Execute("-var-list-children --all-values " + varName, out result).IsOk)
            {
                foreach (object item in result.GetList("children"))
                {
                    CyMiRecord child = item as CyMiRecord;
                    if (child == null || left <= 0)
                    {
                        continue;
                    }
                    left--;
                    CyVariableValue value = new CyVariableValue(child.GetString("exp"), child.GetString("value"), child.GetString("type"));
                    if (child.GetNumber("numchild", 0) > 0)
                    {
                        value.Children = GetChildren(child.GetString("name"), ref left);
                    }
                    children.Add(value);
                }
            }
            return children;
        }

        /// <summary>
        /// The core registers of the halted target, their values as hex text.
        /// </summary>
        public CyErr ReadRegisters<T>(CyCommandComplete<IList<CyVariableValue>, T> cb, T tag)
        {
            CyErr err = CheckHalted();
            List<CyVariableValue> values = new List<CyVariableValue>();
            CyMiRecord names = null;
            CyMiRecord result = null;
            if (err.IsOk)
            {
                err = m_backend.Execute("-data-list-register-names", out names);
            }
            if (err.IsOk)
            {
                err = m_backend.Execute("-data-list-register-values x", out result);
            }
            if (err.IsOk)
            {
                IList<object> nameList = names.GetList("register-names");
                foreach (object item in result.GetList("register-values"))
                {
                    CyMiRecord reg = item as CyMiRecord;
                    int number = reg == null ? -1 : (int)reg.GetNumber("number", UInt64.MaxValue);
                    string name = number >= 0 && number < nameList.Count ? nameList[number] as string : null;
                    if (!String.IsNullOrEmpty(name))
                    {
                        values.Add(new CyVariableValue(name, reg.GetString("value"), String.Empty));
                    }
                }
            }
            if (cb != null)
            {
                cb(new CyCompletedCommandStatus<IList<CyVariableValue>, T>(tag, err, err.IsOk ? values : null));
            }
            return err;
        }

        /// <summary>
        /// The instructions of the halted target's memory from start up to end, with their source
        /// lines where known.
        /// </summary>
        public CyErr Disassemble<T>(ulong start, ulong end, CyCommandComplete<IList<CyDisassemblyAssembly>, T> cb, T tag)
        {
            CyErr err = CheckHalted();
            List<CyDisassemblyAssembly> instrs = new List<CyDisassemblyAssembly>();
            CyMiRecord result = null;
            if (err.IsOk)
            {
                err = m_backend.Execute(String.Format("-data-disassemble -s 0x{0:x} -e 0x{1:x} -- 1", start, end), out result);
            }
            if (err.IsOk)
            {
                foreach (object item in result.GetList("asm_insns"))
                {
                    CyMiRecord line = item as CyMiRecord;
                    if (line == null)
                    {
                        continue;
                    }
                    if (line["line_asm_insn"] == null)
                    {
                        instrs.Add(MakeInstr(line, null, 0));
                        continue;
                    }
                    string file = line.GetString("fullname", line.GetString("file"));
                    int lineNo = (int)line.GetNumber("line");
                    foreach (object insn in line.GetList("line_asm_insn"))
                    {
                        if (insn is CyMiRecord)
                        {
                            instrs.Add(MakeInstr((CyMiRecord)insn, file, lineNo));
                        }
                    }
                }
            }
            if (cb != null)
            {
                cb(new CyCompletedCommandStatus<IList<CyDisassemblyAssembly>, T>(tag, err, err.IsOk ? instrs : null));
            }
            return err;
        }

        private static CyDisassemblyAssembly MakeInstr(CyMiRecord insn, string file, int line)
        {
            return new CyDisassemblyAssembly(file, line, insn.GetNumber("address"), insn.GetString("inst", String.Empty).Replace('\t', ' '));
        }

        /// <summary>
        /// Makes the frame the one that expressions are evaluated in.
        /// </summary>
        public CyErr SelectFrame(int frame)
        {
            CyErr err = CheckHalted();
            if (err.IsOk)
            {
                CyMiRecord result;
                err = m_backend.Execute("-stack-select-frame " + frame, out result);
            }
            return err;
        }

        /// <summary>
        /// True when the name is a variable: in the halted target's current scope, or else a data
        /// symbol of the debug file.
        /// </summary>
        public bool IsVariable(string name)
        {
            if (String.IsNullOrEmpty(name))
            {
                return false;
            }
            if (CheckHalted().IsOk)
            {
                CyMiRecord result;
                return m_backend.Execute("-data-evaluate-expression " + Quote("&" + name), out result).IsOk;
            }
            CyProgramCode code;
            return GetProgramData(CurrentDebugFile, out code).IsOk && code.Symbols.Any(s => s.Name == name && s.Type == "OBJECT");
        }

        /// <summary>
        /// True when the debug file holds code of the source file.
        /// </summary>
        public bool IsSourceFile(string path)
        {
            CyProgramCode code;
            if (String.IsNullOrEmpty(path) || GetProgramData(CurrentDebugFile, out code).IsNotOk)
            {
                return false;
            }
            string name = Path.GetFileName(CyPathUtil.MakeSlashesUniform(path));
            return code.Assembly.Any(a => a.File != null && String.Equals(Path.GetFileName(CyPathUtil.MakeSlashesUniform(a.File)), name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// True for the extensions of the source files the debugger shows.
        /// </summary>
        public bool ValidExtension(string path)
        {
            string ext = Path.GetExtension(path ?? String.Empty);
            return SOURCE_EXTENSIONS.Any(e => String.Equals(e, ext, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The symbols and instructions of the debug file, read with the loaded debugger's tools.
        /// </summary>
        public CyErr GetProgramData(string debugFile, out CyProgramCode code)
        {
            code = null;
            if (m_backend == null)
            {
                return new CyErr("No debugger is loaded.");
            }
            return m_backend.GetProgramData(debugFile, out code);
        }

        private string CurrentDebugFile
        {
            get
            {
                if (DebugFile != null)
                {
                    return DebugFile;
                }
                GarneZaPlugin plugin = GarneZaPlugin.GetAppPlugin();
                return plugin == null || plugin.ProjectData == null ? null : plugin.ProjectData.DebugFile;
            }
        }

        public CyErr AreGlobalInterruptsEnabled<T>(CyCommandComplete<bool, T> cb, T tag)
        {
            CyErr err = CheckHalted();
            if (err.IsOk)
            {
                return m_backend.AreGlobalInterruptsEnabled(cb, tag);
            }
            if (cb != null)
            {
                cb(new CyCompletedCommandStatus<bool, T>(tag, err));
            }
            return err;
        }

        public CyErr ToggleGlobalInterruptEnable<T>(bool enable, CyCommandComplete<T> cb, T tag)
        {
            CyErr err = CheckHalted();
            if (err.IsOk)
            {
                return m_backend.ToggleGlobalInterruptEnable(enable, cb, tag);
            }
            if (cb != null)
            {
                cb(new CyCompletedCommandStatus<T>(tag, err));
            }
            return err;
        }

        private static string Quote(string text)
        {
            return "\"" + text.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }

        #endregion

        #region breakpoints

        /// <summary>
        /// Adds a breakpoint, and places it in the target while a session runs. isNew tells a
        /// breakpoint the user just made from one that replaces a changed one. A breakpoint of
        /// the same kind at the same location is refused.
        /// </summary>
        public CyErr AddBreakpoint(CyBreakpoint bpt, bool isNew)
        {
            lock (m_lock)
            {
                foreach (CyBreakpoint other in m_breakpoints)
                {
                    if (other == bpt || (other.GetType() == bpt.GetType() && other.Location == bpt.Location))
                    {
                        return new CyErr("A breakpoint already exists at {0}.", bpt.Location);
                    }
                }
                m_breakpoints.Add(bpt);
            }
            if (IsSessionUp)
            {
                InsertInTarget(bpt);
            }
            RaiseBreakpointChanged(bpt);
            return CyErr.Ok;
        }

        public CyErr RemoveBreakpoint(CyBreakpoint bpt)
        {
            string number;
            lock (m_lock)
            {
                if (!m_breakpoints.Remove(bpt))
                {
                    return new CyErr("The breakpoint at {0} does not exist.", bpt.Location);
                }
                if (m_gdbNumbers.TryGetValue(bpt, out number))
                {
                    m_gdbNumbers.Remove(bpt);
                }
            }
            if (number != null && IsSessionUp)
            {
                CyMiRecord result;
                m_backend.Execute("-break-delete " + number, out result);
            }
            RaiseBreakpointChanged(bpt);
            return CyErr.Ok;
        }

        public CyErr UpdateBreakpointEnabled(CyBreakpoint bpt, bool enabled)
        {
            return UpdateBreakpoint(bpt, delegate { bpt.Enabled = enabled; },
                                    n => (enabled ? "-break-enable " : "-break-disable ") + n);
        }

        public CyErr UpdateBreakpointCondition(CyBreakpoint bpt, string condition)
        {
            return UpdateBreakpoint(bpt, delegate { bpt.Condition = condition; },
                                    n => "-break-condition " + n + " " + condition);
        }

        public CyErr UpdateBreakpointHitCount(CyBreakpoint bpt, uint hitCount)
        {
            return UpdateBreakpoint(bpt, delegate { bpt.HitCount = hitCount; },
                                    n => "-break-after " + n + " " + IgnoreCount(hitCount));
        }

        private CyErr UpdateBreakpoint(CyBreakpoint bpt, System.Action change, Func<string, string> command)
        {
            string number;
            lock (m_lock)
            {
                if (!m_breakpoints.Contains(bpt))
                {
                    return new CyErr("The breakpoint at {0} does not exist.", bpt.Location);
                }
                change();
                m_gdbNumbers.TryGetValue(bpt, out number);
            }
            CyErr err = CyErr.Ok;
            if (number != null && IsSessionUp)
            {
                CyMiRecord result;
                err = m_backend.Execute(command(number), out result);
            }
            RaiseBreakpointChanged(bpt);
            return err;
        }

        /// <summary>
        /// Removes the file line breakpoint at the line, or adds one when there is none.
        /// </summary>
        public CyErr ToggleBreakpoint(string file, int line, bool temp)
        {
            CyFileLineBreakpoint existing;
            lock (m_lock)
            {
                existing = m_breakpoints.OfType<CyFileLineBreakpoint>().FirstOrDefault(b => b.Line == line && SameFile(b.Filename, file));
            }
            if (existing != null)
            {
                return RemoveBreakpoint(existing);
            }
            return AddBreakpoint(new CyFileLineBreakpoint(file, line, false, temp, 0, String.Empty), true);
        }

        private static bool SameFile(string a, string b)
        {
            return String.Equals(CyPathUtil.MakeSlashesUniform(a ?? String.Empty), CyPathUtil.MakeSlashesUniform(b ?? String.Empty),
                                 StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Removes every breakpoint; with prompt, asks first where the settings say so.
        /// </summary>
        public void ClearAllBreakpoints(bool prompt)
        {
            CyBreakpointList all = Breakpoints;
            if (all.Count == 0)
            {
                return;
            }
            if (prompt && Settings.DeleteAll &&
                dbg.DeleteAllBreakpoints(CyApp.CurrentMsgMgr) != CyStsMsgDisp.CyDialogResult.YES)
            {
                return;
            }
            foreach (CyBreakpoint bpt in all)
            {
                RemoveBreakpoint(bpt);
            }
        }

        /// <summary>
        /// Enables or disables every breakpoint.
        /// </summary>
        public void BreakpointToggleAll(bool enable)
        {
            foreach (CyBreakpoint bpt in Breakpoints)
            {
                UpdateBreakpointEnabled(bpt, enable);
            }
        }

        /// <summary>
        /// Adds a file line breakpoint made from the info, in place of the one given to replace
        /// (null for a new one). When the new one is refused the replaced one is put back.
        /// </summary>
        public CyErr AddFileLineBreakpoint(CyAutoDbgFileBrkPtInfo info, CyFileLineBreakpoint replace, out CyFileLineBreakpoint bpt)
        {
            return AddReplacing(new CyFileLineBreakpoint(info), replace, out bpt);
        }

        public CyErr AddFunctionBreakpoint(CyAutoDbgFuncBrkPtInfo info, CyFunctionBreakpoint replace, out CyFunctionBreakpoint bpt)
        {
            return AddReplacing(new CyFunctionBreakpoint(info), replace, out bpt);
        }

        public CyErr AddAddressBreakpoint(CyAutoDbgAddrBrkPtInfo info, CyAddressBreakpoint replace, out CyAddressBreakpoint bpt)
        {
            return AddReplacing(new CyAddressBreakpoint(info), replace, out bpt);
        }

        public CyErr AddWatchpoint(CyAutoDbgWatchPtInfo info, CyWatchpoint replace, out CyWatchpoint bpt)
        {
            return AddReplacing(new CyWatchpoint(info), replace, out bpt);
        }

        public CyErr AddMemoryWatchpoint(CyAutoDbgMemWatchPtInfo info, CyMemoryWatchpoint replace, out CyMemoryWatchpoint bpt)
        {
            return AddReplacing(new CyMemoryWatchpoint(info), replace, out bpt);
        }

        private CyErr AddReplacing<TB>(TB made, TB replace, out TB bpt) where TB : CyBreakpoint
        {
            bpt = made;
            CyErr err = replace == null ? CyErr.Ok : RemoveBreakpoint(replace);
            if (err.IsOk)
            {
                err = AddBreakpoint(bpt, replace == null);
                if (err.IsNotOk && replace != null)
                {
                    AddBreakpoint(replace, false);
                }
            }
            if (err.IsNotOk)
            {
                bpt = null;
            }
            return err;
        }

        /// <summary>
        /// Places the breakpoint in GDB; where GDB refuses it, its backend data is DATA_ERROR.
        /// </summary>
        private void InsertInTarget(CyBreakpoint bpt)
        {
            CyMiRecord result;
            CyErr err;
            string options = (bpt.Temporary ? "-t " : String.Empty) + (bpt.Hardware ? "-h " : String.Empty) +
                             (bpt.Enabled ? String.Empty : "-d ") +
                             (String.IsNullOrEmpty(bpt.Condition) ? String.Empty : "-c " + Quote(bpt.Condition) + " ") +
                             (bpt.HitCount > 1 ? "-i " + IgnoreCount(bpt.HitCount) + " " : String.Empty);
            CyWatchpoint watch = bpt as CyWatchpoint;
            CyMemoryWatchpoint memWatch = bpt as CyMemoryWatchpoint;
            if (watch != null || memWatch != null)
            {
                CyAutoDbgWatchType access = watch != null ? watch.AccessType : memWatch.AccessType;
                string expression = watch != null ? watch.Variable
                    : String.Format("*(unsigned char (*)[{0}])0x{1:x}", 1UL << memWatch.IgnoreBits, memWatch.HardwareAddress);
                err = m_backend.Execute("-break-watch " + (access == CyAutoDbgWatchType.Read ? "-r " : access == CyAutoDbgWatchType.Access ? "-a " : String.Empty) +
                                        Quote(expression), out result);
                string number = null;
                if (err.IsOk)
                {
                    CyMiRecord wpt = result.GetTuple("wpt") ?? result.GetTuple("hw-rwpt") ?? result.GetTuple("hw-awpt");
                    number = wpt == null ? null : wpt.GetString("number");
                    if (!String.IsNullOrEmpty(bpt.Condition))
                    {
                        m_backend.Execute("-break-condition " + number + " " + bpt.Condition, out result);
                    }
                    if (bpt.HitCount > 1)
                    {
                        m_backend.Execute("-break-after " + number + " " + IgnoreCount(bpt.HitCount), out result);
                    }
                    if (!bpt.Enabled)
                    {
                        m_backend.Execute("-break-disable " + number, out result);
                    }
                }
                Placed(bpt, number, err.IsOk ? new CyReturnedBreakPoint(null, 0, expression, memWatch == null ? 0 : memWatch.HardwareAddress) : null);
                return;
            }
            string location;
            if (bpt is CyFileLineBreakpoint)
            {
                location = Location(((CyFileLineBreakpoint)bpt).Filename, ((CyFileLineBreakpoint)bpt).Line);
            }
            else if (bpt is CyFunctionBreakpoint)
            {
                location = ((CyFunctionBreakpoint)bpt).Function;
            }
            else
            {
                location = String.Format("*0x{0:x}", ((CyAddressBreakpoint)bpt).Address);
            }
            err = m_backend.Execute("-break-insert " + options + location, out result);
            CyMiRecord bkpt = err.IsOk ? result.GetTuple("bkpt") : null;
            CySwBreakpointWarnLevel warn = Settings.BreakpointWarnings;
            if (bkpt != null && bpt.Enabled && !bpt.Hardware && (warn == CySwBreakpointWarnLevel.ON_EACH || (warn == CySwBreakpointWarnLevel.ON_FIRST && !m_swBreakpointWarned)))
            {
                m_swBreakpointWarned = true;
                dbg.SoftwareBreakpointInserted(CyApp.CurrentMsgMgr, bpt.Location);
            }
            Placed(bpt, bkpt == null ? null : bkpt.GetString("number"),
                   bkpt == null ? null : new CyReturnedBreakPoint(bkpt.GetString("fullname", bkpt.GetString("file")), (int)bkpt.GetNumber("line"),
                                                                  bkpt.GetString("func"), bkpt.GetNumber("addr")));
        }

        private void Placed(CyBreakpoint bpt, string number, CyReturnedBreakPoint data)
        {
            lock (m_lock)
            {
                if (number != null)
                {
                    m_gdbNumbers[bpt] = number;
                }
                bpt.BackendData = number == null ? CyReturnedBreakPoint.DATA_ERROR : data;
            }
        }

        /// <summary>
        /// GDB's ignore count for a hit count: the hits before the one that breaks.
        /// </summary>
        private static uint IgnoreCount(uint hitCount)
        {
            return hitCount == 0 ? 0 : hitCount - 1;
        }

        private void RaiseBreakpointChanged(CyBreakpoint bpt)
        {
            CyBasic.RaiseEvent(OnBreakpointChanged, this, new CyBreakpointEventArgs(bpt));
        }

        #endregion
    }
}
