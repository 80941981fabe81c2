using System.Collections.Generic;
using NorleNo.Common.Base;
using NorleNo.Common.Debugger.Extensions.Debugger;
using NorleNo.JalneMex;

namespace NorleNo.Common.Debugger
{
    /// <summary>
    /// Controls the debug session of the debugger plug-in and keeps the user's breakpoints.
    /// </summary>
    public class CyBackendWrapper
    {
        private readonly List<CyBreakpoint> m_breakpoints = new List<CyBreakpoint>();
        private readonly object m_lock = new object();

        public CyBackendWrapper()
        {
            CyApp app = CyApp.GetCurrentApp();
            ThreadManager = new CyThreadSynchronizer(app == null ? null : app.AppForm);
        }

        /// <summary>
        /// Runs handlers of the debugger's events on the application's UI thread.
        /// </summary>
        public CyThreadSynchronizer ThreadManager { get; private set; }

        /// <summary>
        /// The hardware description of the target being debugged; null while no session runs.
        /// </summary>
        public ICyDeviceHardware DeviceHardware { get; private set; }

        /// <summary>
        /// A copy of the breakpoints, in the order they were added.
        /// </summary>
        public IList<CyBreakpoint> Breakpoints
        {
            get
            {
                lock (m_lock)
                {
                    return m_breakpoints.ToArray();
                }
            }
        }

        /// <summary>
        /// Adds a breakpoint. isNew tells a breakpoint the user just made from one that replaces
        /// a changed one. A breakpoint of the same kind at the same location is refused.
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
            return CyErr.Ok;
        }

        public CyErr RemoveBreakpoint(CyBreakpoint bpt)
        {
            lock (m_lock)
            {
                if (!m_breakpoints.Remove(bpt))
                {
                    return new CyErr("The breakpoint at {0} does not exist.", bpt.Location);
                }
            }
            return CyErr.Ok;
        }

        public CyErr UpdateBreakpointEnabled(CyBreakpoint bpt, bool enabled)
        {
            return UpdateBreakpoint(bpt, delegate { bpt.Enabled = enabled; });
        }

        public CyErr UpdateBreakpointCondition(CyBreakpoint bpt, string condition)
        {
            return UpdateBreakpoint(bpt, delegate { bpt.Condition = condition; });
        }

        public CyErr UpdateBreakpointHitCount(CyBreakpoint bpt, uint hitCount)
        {
            return UpdateBreakpoint(bpt, delegate { bpt.HitCount = hitCount; });
        }

        private CyErr UpdateBreakpoint(CyBreakpoint bpt, System.Action change)
        {
            lock (m_lock)
            {
                if (!m_breakpoints.Contains(bpt))
                {
                    return new CyErr("The breakpoint at {0} does not exist.", bpt.Location);
                }
                change();
            }
            return CyErr.Ok;
        }

        /// <summary>
        /// Adds a file line breakpoint made from the info, in place of the one given to replace
        /// (null for a new one). When the new one is refused the replaced one is put back.
        /// </summary>
        public CyErr AddFileLineBreakpoint(CyAutoDbgFileBrkPtInfo info, CyFileLineBreakpoint replace, out CyFileLineBreakpoint bpt)
        {
            bpt = new CyFileLineBreakpoint(info);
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
    }
}
