/*
 * Bridges debugger callers, through the IGarneZaProvider interface, to a backend wrapper. It turns
 * memory reads and writes, breakpoint and watchpoint setup, expression evaluation and symbol
 * lookup into backend calls, and maps the backend run state to simple flags. Backend memory and
 * breakpoint notifications are re-raised as argument-free events, while debug-state subscriptions
 * are handed straight to the backend's own event. Expression evaluation is synchronous: under the
 * shared backend lock it clears two reply fields, starts the backend request and polls until the
 * reply callback fills them. In graphical sessions each opened document that is a client gets this
 * provider attached, and Dispose removes the handlers the constructor added and drops the
 * collaborator references.
 */
using System;
using System.IO;
using System.Collections.Generic;
using NorleNo;
using NorleNo.JalneMex;
using NorleNo.Common.Base;
using NorleNo.Framework;
using NorleNo.Common.Debugger.Extensions.Debugger;
using NorleNo.Common.Debugger.Controls;

using EventHandler = System.EventHandler;
using Thread = System.Threading.Thread;

namespace NorleNo.Common.Debugger
{
    public class GarneZaProvider : IGarneZaProvider, IDisposable
    {
        private CyBackendWrapper m_backendWrapper = null;
        private NorleNoFramework m_framework = null;
        private CyStsMsgMgr m_msgMgr = null;
        private CyInterfaceMgr m_interfaceMgr = null;
        /// <summary>
        /// Value text from the last successful evaluation reply; it stays null when the evaluation
        /// failed.
        /// </summary>
        private string m_result = null;
        /// <summary>
        /// Completion signal for GetValue: null while a request is pending, non-null once
        /// GetValueReply has stored the reply's error status.
        /// </summary>
        private CyErr m_err = null;
        /// <summary>
        /// Supplied by the caller and also passed to every CyDebugIntelliPromptDisplay this class
        /// creates, so those displays and this class serialize their use of the backend on the same
        /// object.
        /// </summary>
        private readonly object m_backendLock;
        /// <summary>
        /// Subscribers receive this provider as sender and EventArgs.Empty, never the backend's
        /// change details.
        /// </summary>
        private event EventHandler m_memoryChanged;
        private event EventHandler m_breakpointChanged;
        
        /// <summary>
        /// Initiates an instance of this class
        /// </summary>
        /// <param name="backendWrapper">The backend wrapper this class uses</param>
        /// <param name="framework">The application's desigener framework</param>
        /// <param name="msgMgr">The application's status message manager</param>
        public GarneZaProvider(
            CyBackendWrapper backendWrapper,
            NorleNoFramework framework,
            CyStsMsgMgr msgMgr,
            CyInterfaceMgr interfaceMgr,
            object backendLock)
        {
            m_backendWrapper = backendWrapper;
            m_framework = framework;
            m_msgMgr = msgMgr;
            m_interfaceMgr = interfaceMgr;
            m_backendLock = backendLock;

            CyApp app = CyApp.GetCurrentApp();
            // Only graphical sessions subscribe to FileOpened, so in other sessions no document is
            // attached automatically.
            if (app.IsGraphical)
            {
                m_framework.DocumentManager.FileOpened += DocumentManager_FileOpened;
            }

            // These two subscriptions feed the MemoryChanged and BreakpointChanged events below;
            // Dispose removes them again.
            m_backendWrapper.OnMemoryChanged += m_backendWrapper_OnMemoryChanged;
            m_backendWrapper.OnBreakpointChanged += m_backendWrapper_OnBreakpointChanged;
        }

        /// <summary>
        /// The backend's breakpoint details are discarded; subscribers only learn that something
        /// changed.
        /// </summary>
        private void m_backendWrapper_OnBreakpointChanged(object sender, CyBreakpointEventArgs e)
        {
            OnBreakpointChanged(EventArgs.Empty);
        }

        private void m_backendWrapper_OnMemoryChanged(object sender, CyChangedMemoryEventArgs e)
        {
            OnMemoryChanged(EventArgs.Empty);
        }

        #region OnXXX methods
        /// <summary>
        /// Responsible for calling the appropriate events
        /// </summary>
        /// <param name="e">Event Arguments</param>
        protected virtual void OnMemoryChanged(EventArgs e)
        {
            // Virtual, so a derived class can override it and change how or whether the event is
            // raised.
            CyBasic.RaiseEvent(m_memoryChanged, this, e);
        }
        /// <summary>
        /// Responsible for calling the appropriate events
        /// </summary>
        /// <param name="e">Event Arguments</param>
        protected virtual void OnBreakpointChanged(EventArgs e)
        {
            CyBasic.RaiseEvent(m_breakpointChanged, this, e);
        }
        #endregion

        #region IGarneZaProvider Members

        CyCommandID IGarneZaProvider.RefreshCommandId
        {
            // The same command id is returned by every instance, since it comes from a static
            // member of CyInterfaceMgr.
            get { return CyInterfaceMgr.RefreshMenuId; }
        }

        event EventHandler<CyDebugStateEventArgs> IGarneZaProvider.DebugStateChanged
        {
            // The handler is stored on the backend event itself, so the sender and arguments it
            // receives come from the backend unchanged.
            add { m_backendWrapper.OnDebugStateChanged += value; }
            remove { m_backendWrapper.OnDebugStateChanged -= value; }
        }

        event EventHandler IGarneZaProvider.MemoryChanged
        {
            add { m_memoryChanged += value; }
            remove { m_memoryChanged -= value; }
        }

        event EventHandler IGarneZaProvider.BreakpointChanged
        {
            add { m_breakpointChanged += value; }
            remove { m_breakpointChanged -= value; }
        }

        /// <summary>
        /// Translates the hardware address, then reads only while the target is paused. The
        /// callback gets the caller's original address, not the translated offset.
        /// </summary>
        void IGarneZaProvider.ReadMemory(uint address, ulong size, CyReadMemoryCallback cb)
        {
            CyErr err;
            CyDebugAddress dbgAddr;

            err = m_backendWrapper.DeviceHardware.CreateAddressFromHardware(address, out dbgAddr);
            if (err.IsOk)
            {
                // Both user pauses and breakpoint stops count as paused; any other run state turns
                // the request into an error.
                if (CyAutoDbgRunState.PausedUser == m_backendWrapper.RunStatus
                    || CyAutoDbgRunState.PausedBreakpoint == m_backendWrapper.RunStatus)
                {
                    err = m_backendWrapper.ReadMemory(dbgAddr.AddressSpace, dbgAddr.Offset, size,
                        delegate(CyCompletedCommandStatus<CyCachedMemory, object> status)
                        {
                            // Runs when the backend completes the read, passing on the backend's
                            // error and the cached bytes.
                            cb.Invoke(status.Error, address, status.Data.Data);
                        }, null);
                }
                else
                {
                    err = new CyErr("Cannot process read request while debugger is running");
                }
            }

            // Handles a failed translation, a running target or a request the backend refused; the
            // callback then gets the error and null data.
            if (err.IsNotOk) cb.Invoke(err, address, null);
        }

        /// <summary>
        /// Same checks and error path as ReadMemory, but the callback gets only the error status.
        /// </summary>
        void IGarneZaProvider.WriteMemory(uint address, byte[] data, CyWriteMemoryCallback cb)
        {
            CyErr err;
            CyDebugAddress dbgAddr;

            err = m_backendWrapper.DeviceHardware.CreateAddressFromHardware(address, out dbgAddr);
            if (err.IsOk)
            {
                if (CyAutoDbgRunState.PausedUser == m_backendWrapper.RunStatus
                    || CyAutoDbgRunState.PausedBreakpoint == m_backendWrapper.RunStatus)
                {
                    err = m_backendWrapper.WriteMemory(dbgAddr.AddressSpace, dbgAddr.Offset, data,
                        delegate(CyCompletedCommandStatus<CyCachedMemory, object> status)
                        {
                            cb.Invoke(status.Error);
                        }, null);
                }
                else
                {
                    err = new CyErr("Cannot process write request while debugger is running");
                }
            }

            if (err.IsNotOk) cb.Invoke(err);
        }

        /// <summary>
        /// Completely clear out the memory cache.
        /// </summary>
        public void ClearCacheMemory()
        {
            // Delegates to the backend's refresh, which is what clears the cached memory.
            m_backendWrapper.RefreshMemory();
        }

        bool IGarneZaProvider.DebuggerLoaded
        {
            get
            {
                // True in every run state except NoTarget, so a loaded but never started target
                // counts as loaded.
                return m_backendWrapper.RunStatus != CyAutoDbgRunState.NoTarget;
            }
        }

        bool IGarneZaProvider.Debugging
        {
            get
            {
                CyAutoDbgRunState runState = m_backendWrapper.RunStatus;
                // Loaded is excluded as well, so this is true only once the target has moved past
                // being merely loaded.
                return runState != CyAutoDbgRunState.NoTarget && runState != CyAutoDbgRunState.Loaded;
            }
        }

        bool IGarneZaProvider.DebuggerReady
        {
            // Only a breakpoint stop counts as ready; a user pause returns false.
            get { return m_backendWrapper.RunStatus == CyAutoDbgRunState.PausedBreakpoint; }
        }

        bool IGarneZaProvider.CanAddWatchPoint
        {
            // Zero free hardware watchpoints means no further watchpoint can be placed.
            get { return m_backendWrapper.FreeHardwareWatchpoints != 0; }
        }

        CyPair<CyUniqueID, int> IGarneZaProvider.SetBreakpointIcon
        {
            // Each icon getter builds a new pair of image id and image index on every call.
            get { return new CyPair<CyUniqueID,int>(GarneZaImage.Breakpoint.Id, GarneZaImage.Breakpoint.Index); }
        }

        CyPair<CyUniqueID, int> IGarneZaProvider.SetTempBreakpointIcon
        {
            get { return new CyPair<CyUniqueID, int>(GarneZaImage.BreakpointTemp.Id, GarneZaImage.BreakpointTemp.Index); }
        }

        CyPair<CyUniqueID, int> IGarneZaProvider.AddWatchIcon
        {
            get { return new CyPair<CyUniqueID, int>(GarneZaImage.WatchAdd.Id, GarneZaImage.WatchAdd.Index); }
        }

        CyPair<CyUniqueID, int> IGarneZaProvider.SetNextInstrIcon
        {
            get { return new CyPair<CyUniqueID, int>(GarneZaImage.CurrentLine.Id, GarneZaImage.CurrentLine.Index); }
        }

        CyPair<CyUniqueID, int> IGarneZaProvider.RunToInstrIcon
        {
            get { return new CyPair<CyUniqueID, int>(GarneZaImage.RunToLine.Id, GarneZaImage.RunToLine.Index); }
        }

        CyPair<CyUniqueID, int> IGarneZaProvider.WatchpointIcon
        {
            get { return new CyPair<CyUniqueID, int>(GarneZaImage.BreakpointWatch.Id, GarneZaImage.BreakpointWatch.Index); }
        }

        CyPair<CyUniqueID, int> IGarneZaProvider.WatchpointReadIcon
        {
            get { return new CyPair<CyUniqueID, int>(GarneZaImage.BreakpointWatchRead.Id, GarneZaImage.BreakpointWatchRead.Index); }
        }

        CyPair<CyUniqueID, int> IGarneZaProvider.WatchpointWriteIcon
        {
            get { return new CyPair<CyUniqueID, int>(GarneZaImage.BreakpointWatchWrite.Id, GarneZaImage.BreakpointWatchWrite.Index); }
        }

        CyPair<CyUniqueID, int> IGarneZaProvider.WatchpointAccessIcon
        {
            get { return new CyPair<CyUniqueID, int>(GarneZaImage.BreakpointWatchAccess.Id, GarneZaImage.BreakpointWatchAccess.Index); }
        }

        bool IGarneZaProvider.IsVariable(string name)
        {
            return m_backendWrapper.IsVariable(name);
        }

        bool IGarneZaProvider.ValidExtension(string path)
        {
            return m_backendWrapper.ValidExtension(path);
        }

        bool IGarneZaProvider.IsSourceFile(string path)
        {
            return m_backendWrapper.IsSourceFile(path);
        }

        CyErr IGarneZaProvider.GetValue(string expression, out string result)
        {
            CyErr err = CyErr.Ok;
            result = null;
            lock (m_backendLock)
            {
                // The reply arrives through GetValueReply, which writes m_err and, only on
                // success, m_result; both are cleared first, so only this reply is read.
                m_err = null;
                m_result = null;
                // GetValueReply is the completion delegate; the backend calls it once the
                // evaluation finishes.
                err = m_backendWrapper.EvaluateExpression<object>(expression, GetValueReply, null);
                if (err.IsOk)
                {
                    // Polls every 100 ms. The lock is still held here, so no other caller using
                    // this lock can clear m_err or m_result while this caller waits.
                    while (null == m_err)
                    {
                        Thread.Sleep(100);
                    }
                    // result stays null if the evaluation failed.
                    result = m_result;
                }
            }
            
            return err;
        }

        CyErr IGarneZaProvider.GetControl(string var, out ICyIntelliPromptControl control)
        {
            CyErr err = CyErr.Ok;
            control = null;
            int i;
            // Leaves i at the first separator, or at var.Length if there is none; for "s.a" i is
            // 1, so name is "s".
            for (i = 0; i < var.Length; ++i)
            {
                if (IsVarSeperator(var[i]))
                {
                    break;
                }
            }

            string name = var.Substring(0, i);

            // The display receives the full expression and the shared backend lock.
            control = new CyDebugIntelliPromptDisplay(m_backendWrapper, var, m_interfaceMgr, m_msgMgr, m_backendLock);

            return err;
        }

        CyErr IGarneZaProvider.AddWatch(string watch)
        {
            // The interface manager does the work; this method reports success regardless.
            m_interfaceMgr.AddWatch(watch);
            return CyErr.Ok;
        }

        CyErr IGarneZaProvider.AddWatchPoint(string watch, FileAccess access)
        {
            CyAutoDbgWatchType type;
            // Read and Write map directly; any other FileAccess value, such as ReadWrite, becomes
            // an Access watchpoint.
            if (FileAccess.Read == access)
            {
                type = CyAutoDbgWatchType.Read;
            }
            else if (FileAccess.Write == access)
            {
                type = CyAutoDbgWatchType.Write;
            }
            else
            {
                type = CyAutoDbgWatchType.Access;
            }
            // The watchpoint is defined by the expression text; the backend's result is returned
            // unchanged.
            return m_backendWrapper.AddBreakpoint(new CyWatchpoint(watch, type, false, 0, string.Empty), true);
        }

        /// <summary>
        /// Collects breakpoints that apply to address. Those with a filter match if the filter
        /// accepts the address for any of the given bits, memory watchpoints match by address
        /// range, and the rest match by exact backend address.
        /// </summary>
        ICollection<ICyBreakpoint> IGarneZaProvider.GetBreakpointsAt(ulong address, params byte[] bits)
        {
            List<ICyBreakpoint> result = new List<ICyBreakpoint>();
            foreach (CyBreakpoint brkpt in m_backendWrapper.Breakpoints)
            {
                ulong check;
                // A breakpoint whose hardware address cannot be resolved is skipped entirely.
                CyErr err = brkpt.GetHardwareAddress(out check);
                if (err.IsOk)
                {
                    if (null != brkpt.BreakpointFilter)
                    {
                        // Stops at the first bit the filter accepts, so a breakpoint is added at
                        // most once.
                        foreach(byte bit in bits)
                        {
                            if (brkpt.BreakpointFilter.AppliesTo(address, bit))
                            {
                                result.Add(brkpt);
                                break;
                            }
                        }
                    }
                    else if (brkpt is CyMemoryWatchpoint)
                    {
                        CyMemoryWatchpoint watch = (CyMemoryWatchpoint)brkpt;
                        // The low IgnoreBits bits are masked off. With IgnoreBits 4 and a watch
                        // address of 0x20000010, the range is 0x20000010 to 0x2000001F: 0x2000001C
                        // matches and 0x20000020 does not.
                        ulong mask = (ulong)~((1 << watch.IgnoreBits) - 1);
                        if ((watch.HardwareAddress & mask) <= (address & mask)
                            && ((watch.HardwareAddress & mask) + (1u << watch.IgnoreBits)) > (address & mask))
                        {
                            result.Add(brkpt);
                        }
                    }
                    else if (null != brkpt.BackendData && brkpt.BackendData.Address == address)//FileLineBreakpoint
                    {
                        // A breakpoint without a filter that is not a memory watchpoint matches
                        // only when its backend address equals address exactly.
                        result.Add(brkpt);
                    }
                }
            }
            return result;
        }

        CyErr IGarneZaProvider.AddAddrWatchPoint(ulong address, ulong size, CyAutoDbgWatchType type,
            ICyBreakpointFilter filter)
        {
            // The size becomes an ignore-bit count, which is how GetBreakpointsAt later computes
            // the watchpoint's covered range.
            byte ignore = CyMemoryWatchpoint.GetMaskedIgnoreBits(size);
            CyMemoryWatchpoint watchPt = new CyMemoryWatchpoint(address, ignore, type, false, 0, string.Empty);
            watchPt.BreakpointFilter = filter;
            return m_backendWrapper.AddBreakpoint(watchPt, true);
        }

        CyErr IGarneZaProvider.RemoveBreakpoint(ICyBreakpoint bpt)
        {
            // The cast requires bpt to be a CyBreakpoint; any other ICyBreakpoint implementation
            // throws InvalidCastException.
            return m_backendWrapper.RemoveBreakpoint((CyBreakpoint)bpt);
        }

        CyPopupMenu IGarneZaProvider.GetBreakpointMenu(ICollection<ICyBreakpoint> bps)
        {
            // Copies the collection into an array in enumeration order; every element must be a
            // CyBreakpoint for the cast to succeed.
            CyBreakpoint[] condensed = new CyBreakpoint[bps.Count];
            int i = 0;
            foreach(ICyBreakpoint brkpt in bps)
            {
                condensed[i++] = (CyBreakpoint)brkpt; 
            }

            // The menu is a single shared instance owned by the plugin's breakpoint manager, so
            // each call replaces its selection before the menu is returned.
            GarneZaPlugin.GetAppPlugin().DebugInterfaceMgr.AutoDbgBrkPtMgr.BrkPtMenu.Selected = condensed;
            return GarneZaPlugin.GetAppPlugin().DebugInterfaceMgr.AutoDbgBrkPtMgr.BrkPtMenu;
        }

        ICyBreakpoint IGarneZaProvider.GetBreakpoint(string location)
        {
            // Returns the first enabled breakpoint whose location string matches exactly, or null
            // when none does.
            CyBreakpoint bp = default(CyBreakpoint);
            foreach (CyBreakpoint temp in m_backendWrapper.Breakpoints)
            {
                if (location == temp.Location & temp.Enabled)
                {
                    bp = temp;
                    break;
                }
            }
            return bp;
        }

        CyErr IGarneZaProvider.SetBreakpoint(string file, int line, bool temp)
        {
            // Creates an enabled file-and-line breakpoint; temp marks it as temporary.
            CyBreakpoint bp = new CyFileLineBreakpoint(file, line, true, temp, 0, string.Empty);
            return m_backendWrapper.AddBreakpoint(bp, true);
        }

        CyErr IGarneZaProvider.SetNextInstruction(string file, int line)
        {
            CyErr err;
            // Holds the same lock as GetValue, so a jump never overlaps an evaluation that is
            // waiting for its reply.
            lock (m_backendLock)
            {
                m_result = null;
                // The command's own result is the reply: the target runs on and halts there.
                err = m_backendWrapper.Jump(file, line);
                if (err.IsOk)
                {
                    m_err = null;
                    while (null != m_err)
                    {
                        Thread.Sleep(100);
                    }
                }
            }
            return err;
        }

        CyErr IGarneZaProvider.RunToInstruction(string file, int line)
        {
            CyErr err;
            // Serialized on the shared backend lock in the same way as SetNextInstruction.
            lock (m_backendLock)
            {
                m_result = null;
                // The command's own result is the reply: the target runs on and halts there.
                err = m_backendWrapper.ExecUntil( file, line);
                if (err.IsOk)
                {
                    m_err = null;
                    while (null != m_err)
                    {
                        Thread.Sleep(100);
                    }
                }
            }
            return err;
        }

        CyErr IGarneZaProvider.GetSymbolAddresses(string debugFile, IEnumerable<string> names,
            out CyDictionary<string, CyPair<bool, ulong>> mappings)
        {
            CyProgramCode code;
            // The symbol table comes from the program data for debugFile; mappings is created even
            // when the lookup fails, so callers never get null.
            CyErr err = m_backendWrapper.GetProgramData(debugFile, out code);
            mappings = new CyDictionary<string, CyPair<bool, ulong>>();
            if (err.IsOk)
            {
                foreach(string name in names)
                {
                    // Each requested name starts as not found at address 0.
                    mappings.Add(name, new CyPair<bool,ulong>(false, 0));
                    foreach (CyDebugSymbolData symbol in code.Symbols)
                    {
                        // Scans every symbol for each name; if several symbols share the name, the
                        // last one's address wins.
                        if (name == symbol.Name) mappings[name] = new CyPair<bool, ulong>(true, symbol.Addr);
                    }
                }
            }
            else
            {
                err = new CyErr("Error code {0} received while running readelf on the file {1}.");
            }
            return err;
        }

        #endregion

        #region Helper Methods
        private static bool IsVarSeperator(char token)
        {
            // '-' and '>' are separate separators, so in "p->x" the scan stops at the '-'.
            return '.' == token
                || '-' == token
                || '>' == token
                || '[' == token
                || ']' == token;
        }

        /// <summary>
        /// Completion callback for GetValue. Setting m_err to a non-null status is what ends the
        /// polling loop there.
        /// </summary>
        private void GetValueReply(CyCompletedCommandStatus<CyReturnedData, object> st)
        {
            m_err = st.Error;
            if (st.Error.IsOk)
            {
                m_result = st.Data.Data;
            }
        }

        /// <summary>
        /// Each opened document that is an IGarneZaClient gets attached to this provider.
        /// </summary>
        private void DocumentManager_FileOpened(object sender, CyDocumentEventArgs args)
        {
            // The event supplies only the canonical name, so the document is looked up among the
            // open documents.
            ICyDocument doc = m_framework.DocumentManager.FindOpenDocumentByCanonicalName(args.CanonicalName);
            if (doc is IGarneZaClient)
            {
                ((IGarneZaClient)doc).AttachProvider(this);
            }
        }
        #endregion

        #region IDisposable Members

        /// <summary>
        /// The user dispose handler.
        /// </summary>
        public void Dispose()
        {
            // The finalizer is suppressed because this call has already done the cleanup.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The fail safe destructor.
        /// </summary>
        ~GarneZaProvider()
        {
            // Passes false, so nothing in Dispose(bool) runs from the finalizer.
            Dispose(false);
        }

        /// <summary>
        /// Responsible for disposing this instance.
        /// </summary>
        /// <param name="wasUser">true if this is a user disposed instance, false otherwise</param>
        protected virtual void Dispose(bool wasUser)
        {
            // Only an explicit Dispose removes the handlers and clears the references; afterwards
            // any member that uses m_backendWrapper or m_framework would fail with a null
            // reference.
            if (wasUser)
            {
                m_backendWrapper.OnMemoryChanged -= m_backendWrapper_OnMemoryChanged;
                m_backendWrapper.OnBreakpointChanged -= m_backendWrapper_OnBreakpointChanged;
                m_framework.DocumentManager.FileOpened -= DocumentManager_FileOpened;
                m_backendWrapper = null;
                m_framework = null;
                m_msgMgr = null;
                m_interfaceMgr = null;
            }
        }
        #endregion
    }
}
