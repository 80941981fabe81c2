/*
 * Provides a base for an ARM debug target that tracks hardware breakpoint and watchpoint slots,
 * resolves its device from the catalog, and runs or steps the core through abstract members a
 * subclass supplies. Initialize must run after construction: it stores the handle and creates the
 * breakpoint lists and relocation map. Startup then loads register limits for the known silicon
 * revision, and UnInitialize releases them. Breakpoints beyond the hardware slot count are kept as
 * software entries with index -1; while such entries exist, a Run request is emulated by a
 * background thread that single-steps and stops on any listed address. Callers and the step thread
 * share the breakpoint list under one lock and a stop flag under another.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using System.Threading;

using NorleNo.JalneMex;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.Debugger;
using NorleNo.Common.Debugger.Extensions.Debugger;
using NorleNo.Common.Debugger.Properties;
using NorleNo.Common.Transport;


namespace NorleNo.Common.Debugger.ARM
{
    /// <summary>
    /// Subclasses supply register and memory access, halt state, raw run-state changes and the
    /// hardware insert and remove logic; this class adds address relocation, slot bookkeeping and
    /// software-breakpoint stepping on top of them.
    /// </summary>
    [DebuggerDisplay("{DisplayName} {SiliconID} {SiliconRevision}")]
    public abstract class CyDebuggableTarget : ICySupportedTarget, ICyUsableTarget, IBrinoVexTarget
    {
        /// <summary>
        /// Index stored in an entry that has no hardware slot; the slot scan ignores it because it
        /// is negative.
        /// </summary>
        private const int SW_BPT_IDX = -1;
        /// <summary>
        /// Reported through bptIdx when an entry lives in software, when no slot is free, or when
        /// the freed entry had no slot.
        /// </summary>
        protected const uint SW_BPT_ID = uint.MaxValue;

        #region members

        /// <summary>
        /// Holds both hardware and software breakpoints. The step thread reads this list, so every
        /// access in this class takes m_bptLock.
        /// </summary>
        private List<CyBreakpointData> m_setBpts;
        /// <summary>
        /// Watchpoints are limited to NumWatchpoints slots and get no software fallback.
        /// </summary>
        protected List<CyBreakpointData> m_setWpts;

        private object m_bptLock = new object();
        /// <summary>
        /// Guards m_stepThreadActive, the stop flag that callers clear and the step thread polls.
        /// </summary>
        private readonly object m_stepThreadLock = new object();
        private bool m_stepThreadActive;
        /// <summary>
        /// Holds the last step thread started; it is kept after the thread ends so IsRunning can
        /// check IsAlive and StopStepThread can Join it.
        /// </summary>
        private Thread m_stepThread;

        /// <summary>
        /// Catalog entry resolved at construction; null when the catalog has no match.
        /// </summary>
        private ICyDcDevice m_device;

        /// <summary>
        /// Maps the address a caller asks for to a relocated address and size mask, as recorded by
        /// SetBreakpointDetails.
        /// </summary>
        private Dictionary<CyDebugAddress, CyBreakpointDetails> m_bptDetails;

        /// <summary>
        /// Relocation record: a breakpoint requested at OldAddress is placed at NewAddress and
        /// covers 2^Mask bytes.
        /// </summary>
        public class CyBreakpointDetails
        {
            public readonly CyDebugAddress OldAddress;
            public readonly CyDebugAddress NewAddress;
            /// <summary>
            /// Log2 of the breakpoint length in bytes.
            /// </summary>
            public readonly byte Mask;

            public CyBreakpointDetails(CyDebugAddress oldAddr, CyDebugAddress newAddr, byte mask)
            {
                OldAddress = oldAddr;
                NewAddress = newAddr;
                Mask = mask;
            }
        }

        /// <summary>
        /// One set breakpoint or watchpoint. Index is its hardware comparator slot, or SW_BPT_IDX
        /// when it is handled by stepping.
        /// </summary>
        public class CyBreakpointData
        {
            public readonly CyDebugAddress Address;
            public readonly int Index;
            public readonly uint Length;
            public readonly CyHardwareBreakpointType Type;

            public CyBreakpointData(CyDebugAddress address, int index, uint length, CyHardwareBreakpointType type)
            {
                Address = address;
                Index = index;
                Length = length;
                Type = type;
            }
        }
        #endregion

        #region construtors

        /// <summary>
        /// Hardware must be non-null because its default endianness is read here. The revision
        /// starts unassigned, so the name and device come from the revision-less catalog lookup.
        /// Handle -1 marks the target as not acquired.
        /// </summary>
        protected CyDebuggableTarget(IBrinoVexChannel channel, uint siliconID, uint cypressSiliconID, ICyArmHardware hardware)
        {
            SiliconID = siliconID;
            CypressSiliconID = cypressSiliconID;
            Handle = -1;

            Hardware = hardware;
            Endian = Hardware.DefaultEndian;
            CanUse = true;

            Channel = channel;

            SiliconRevision = CyDcSiliconRev.UNASSIGNED;
            UpdateDeviceName();
        }

        #endregion

        #region properties

        public virtual bool ExitDebugStateAfterProgram
        {
            get { return false; }
        }

        public string DisplayName { get; protected set; }

        /// <summary>
        /// Built fresh on each read. It queries the revision and uses the revision-specific catalog
        /// lookup when one is known. It then lists the family, the silicon ID, the CypressSiliconID
        /// only when it differs, the revision, and the acquisition state judged by Handle being -1.
        /// </summary>
        public string Description
        {
            get
            {
                CyDcSiliconRev siliconRev;
                GetSiliconRevision(out siliconRev);
                ICyDcDevice device = siliconRev != CyDcSiliconRev.UNASSIGNED ? CyDcPlugin.GetAppPlugin().DeviceCatalog.GetDevice(CypressSiliconID, siliconRev) : CyDcPlugin.GetAppPlugin().DeviceCatalog.GetDevice(CypressSiliconID);
                string familyName = device == null ?
                    "Unknown Device" :
                    String.Format("{0} ({1})", CyDcUtils.GetPreferredMarketingCategory(device).Name,
                        CyDcUtils.GetProcessorName(device.HardwareDie.ProcessorType));
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(familyName);
                sb.AppendLine(String.Format(resource.TargetSiliconId, SiliconID));
                if (CypressSiliconID != SiliconID)
                {
                    sb.AppendLine(String.Format(resource.TargetCypressId, CypressSiliconID));
                }
                sb.AppendLine(String.Format(resource.TargetRevision, siliconRev));
                sb.AppendLine().AppendLine();
                if (Handle == -1)
                {
                    sb.AppendLine(resource.TargetUnacquired);
                }
                else
                {
                    sb.AppendLine(resource.TargetAcquired);
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// Joins the channel's serialized form with this target's 1-based position in
        /// Channel.Targets, matched by reference; the third target ends in ":3".
        /// </summary>
        public string Serialize
        {
            get
            {
                int i = 0;
                foreach (IBrinoVexTarget t in Channel.Targets)
                {
                    ++i;
                    if (t == this)
                        break;
                }
                return Channel.Serialize + ":" + i;
            }
        }

        public IBrinoVexChannel Channel { get; private set; }

        public uint SiliconID { get; private set; }

        public uint CypressSiliconID { get; private set; }

        public bool CanUse { get; set; }

        public long Handle { get; private set; }




        /// <summary>
        /// Hardware comparator counts; the slot search sizes its in-use array from these.
        /// </summary>
        public abstract int NumBreakpoints { get; }

        public abstract int NumWatchpoints { get; }

        #endregion

        #region general

        /// <summary>
        /// Must precede any breakpoint call. It stores the handle and replaces the breakpoint,
        /// watchpoint and relocation collections, which drops anything set earlier.
        /// </summary>
        public virtual CyErr Initialize(long handle)
        {
            Handle = handle;
            lock (m_bptLock)
                m_setBpts = new List<CyBreakpointData>();
            m_setWpts = new List<CyBreakpointData>();
            m_bptDetails = new Dictionary<CyDebugAddress, CyBreakpointDetails>();
            return CyErr.Ok;
        }

        public virtual CyErr PostPortAcquireInitialize(out bool targetInvalidated)
        {
            targetInvalidated = false;
            return CyErr.Ok;
        }

        /// <summary>
        /// Unloads the register limits that Startup loaded and marks the target unacquired again.
        /// </summary>
        public virtual CyErr UnInitialize()
        {
            Hardware.UnLoadRdlLimits();
            Handle = -1;
            return CyErr.Ok;
        }

        /// <summary>
        /// Clear-on-read is disabled only when the target supports it and the user setting asks for
        /// it. Limits are loaded only if the revision query succeeds, and that query's error is
        /// returned either way.
        /// </summary>
        public virtual CyErr Startup()
        {
            var disableClearOnRead = SupportsCord && GeneralSettings.DisableClearOnRead;
            CyDcSiliconRev revision;
            CyErr err = GetSiliconRevision(out revision);
            if (err.IsOk)
            {
                Hardware.LoadRdlLimits(CypressSiliconID, revision, disableClearOnRead);
            }
            return err;
        }

        #endregion

        #region ICySupportedTarget Members

        ICyDeviceHardware ICySupportedTarget.Hardware
        {
            get { return Hardware; }
        }

        ICyDcDevice ICySupportedTarget.Device
        {
            get { return m_device; }
        }

        public abstract CyErr GetSiliconRevision(out CyDcSiliconRev revision);

        public CyDataEncoding Endian { get; set; }

        /// <summary>
        /// A live step thread counts as running even though the core halts between steps. An error
        /// from IsHalted is passed through unchanged.
        /// </summary>
        public virtual CyRsltOrErr<bool> IsRunning
        {
            get
            {
                CyRsltOrErr<bool> haltState = IsHalted;
                if (haltState.IsNotOk)
                {
                    return haltState;
                }
                else
                {
                    return new CyRsltOrErr<bool>(((m_stepThread != null) && m_stepThread.IsAlive) || (haltState.Value == false));
                }
            }
        }

        /// <summary>
        /// Halt and StepInto first stop any step thread. Run is ignored when the core already
        /// counts as running. Otherwise it goes straight to the hardware when m_setBpts holds at
        /// most NumBreakpoints entries, and starts the step thread when software entries exist.
        /// </summary>
        public virtual CyErr SetRunState(CyDeviceState state)
        {
            var err = CyErr.Ok;

            // Leave the state unchanged when a breakpoint sits at the current program counter.
            if (state == CyDeviceState.Run || state == CyDeviceState.StepInto)
            {
                byte[] buf;
                err = ReadSingleRegister(Hardware.ProgramCounterIndex, out buf);
                if (err.IsNotOk)
                {
                    return err;
                }
                uint eip = CyDebugUtil.CreateNumber(buf);
                lock (m_bptLock)
                {
                    foreach (CyBreakpointData bpEntry in m_setBpts)
                    {
                        if (eip == bpEntry.Address.HardwareAddress)
                        {
                            return err;
                        }
                    }
                }
            }


            bool noRoomForSwBpts;
            lock (m_bptLock)
            {
                // Sampled once under the lock: with 4 slots and 5 entries this is false, so Run
                // takes the stepping path.
                noRoomForSwBpts = (m_setBpts.Count <= NumBreakpoints);
            }

            if (state == CyDeviceState.Halted)
            {
                StopStepThread();

                err = _SetRunState(CyDeviceState.Halted);

            }
            else if (state == CyDeviceState.StepInto)
            {
                StopStepThread();

                err = _SetRunState(CyDeviceState.StepInto);
            }
            else if (state == CyDeviceState.Run)
            {
                CyRsltOrErr<bool> safeToStep = IsRunning;
                if (safeToStep.IsNotOk)
                {
                    err = safeToStep.Error;
                }
                else if (!safeToStep.Value)
                {
                    if (noRoomForSwBpts)
                    {
                        err = _SetRunState(CyDeviceState.Run);
                    }
                    else
                    {
                        // A new thread is created each time. m_stepThreadActive is set before
                        // Start so that the loop's first flag check cannot see a stale false.
                        m_stepThread = CyBasic.CreateThreadWithInvariantCulture(RunStepLoopThread);
                        m_stepThread.IsBackground = true;
                        lock (m_stepThreadLock)
                        {
                            m_stepThreadActive = true;
                        }
                        m_stepThread.Name = "Debugger Step";
                        m_stepThread.Start();
                    }
                }
            }
            return err;
        }

        /// <summary>
        /// Clears the stop flag and then waits for the thread to finish. The loop checks the flag
        /// both while waiting on each step and after it, and halts the core before exiting. Join on
        /// a finished thread returns at once.
        /// </summary>
        private void StopStepThread()
        {
            lock (m_stepThreadLock)
            {
                m_stepThreadActive = false;
            }
            if (m_stepThread != null)
            {
                m_stepThread.Join();
            }
        }

        /// <summary>
        /// When the requested address has a relocation record, the record's address and a length of
        /// 1 &lt;&lt; Mask are used instead; mask 3 gives 8 bytes.
        /// </summary>
        public CyErr InsertBreakpoint(CyHardwareBreakpointType type, CyDebugAddress address, uint length)
        {
            CyBreakpointDetails details;
            if (m_bptDetails.TryGetValue(address, out details))
            {
                address = details.NewAddress;
                length = 1U << details.Mask;
            }
            return InsertBreakpoint2(type, address, length);
        }

        protected abstract CyErr InsertBreakpoint2(CyHardwareBreakpointType type, CyDebugAddress address, uint length);

        /// <summary>
        /// Applies the same relocation as InsertBreakpoint, so removal reaches the entry that
        /// insertion created.
        /// </summary>
        public CyErr RemoveBreakpoint(CyHardwareBreakpointType type, CyDebugAddress address, uint length)
        {
            CyBreakpointDetails details;
            if (m_bptDetails.TryGetValue(address, out details))
            {
                address = details.NewAddress;
                length = 1U << details.Mask;
            }
            return RemoveBreakpoint2(type, address, length);
        }

        protected abstract CyErr RemoveBreakpoint2(CyHardwareBreakpointType type, CyDebugAddress address, uint length);

        [SuppressMessage("Microsoft.Design", "CA1026:DefaultParametersShouldNotBeUsed", Justification = "For convenience and convention, we use default parameters")]
        public abstract CyErr ReadMem(uint addr, uint len, out byte[] buf, int accessSize = 0);

        [SuppressMessage("Microsoft.Design", "CA1026:DefaultParametersShouldNotBeUsed", Justification = "For convenience and convention, we use default parameters")]
        public abstract CyErr WriteMem(uint addr, byte[] buf, int accessSize = 0);

        public abstract CyErr ReadSingleRegister(uint regNum, out byte[] buf);

        public abstract CyErr WriteSingleRegister(uint regNum, byte[] buf);

        public abstract CyErr ReadAllRegisters(out byte[] buf);

        public abstract CyErr WriteAllRegisters(byte[] writeBuf);

        /// <summary>
        /// Acquires the channel if needed, retrying with no delay. The counter is checked after
        /// each failure from 100 down to 0, so there are up to 101 attempts. Port acquire, target
        /// selection, device reset and, on an active JTAG transport, a soft reset then follow, each
        /// only if every earlier step succeeded.
        /// </summary>
        public virtual CyErr Reset(ref ICySupportedTarget target)
        {
            if (target == null)
            {
                return new CyErr("Reset: no target selected");
            }
            CyErr err = CyErr.Ok;
            CyDebugHardwareMgr man = GarneZaPlugin.GetAppPlugin().HardwareManager;
            // Make sure channel is acquired before we do the rest.
            if (!target.Channel.IsAcquired)
            {
                int timesTried = 100;
                do
                {
                    err = target.Channel.AcquireChannel();
                    if (err.IsOk)
                    {
                        target.Channel.ApplyAllProperties();
                    }
                    if (err.IsOk)
                    {
                        break;
                    }
                } while (timesTried-- > 0);
            }
            if (err.IsOk)
            {
                err = man.PerformPortAcquire(target.Channel, Hardware.PortAcquireData);
            }
            if (err.IsOk)
            {
                err = man.SelectTarget(target);
            }
            if (err.IsOk)
            {
                err = man.ResetAcquiredDevice(Hardware.PortAcquireData);
            }
            if (err.IsOk && target.Channel != null && target.Channel.IsTransportActive<ICyJtagChannel>())
            {
                // Targets that do not implement ICyJtagTarget skip the soft reset.
                var jtagTarg = target as ICyJtagTarget;
                if (jtagTarg != null)
                {
                    err = jtagTarg.SoftReset();
                }
            }
            if (err.IsOk)
            {
                // On success the caller's target is replaced with the manager's selected target,
                // and that target gets PostResetInitialize.
                target = man.SelectedTarget;
                err = man.SelectedTarget.PostResetInitialize();
            }
            return err;
        }

        /// <summary>
        /// Overwrites any earlier record for the same address. InsertBreakpoint and
        /// RemoveBreakpoint consult this record.
        /// </summary>
        public CyErr SetBreakpointDetails(CyDebugAddress setAddress, CyDebugAddress fixupAddress, byte mask)
        {
            m_bptDetails[setAddress] = new CyBreakpointDetails(setAddress, fixupAddress, mask);
            return CyErr.Ok;
        }

        ICyAutoDbgTarget ICySupportedTarget.CreateAutomationProxy()
        {
            return new CyAutoDbgTarget(this);
        }

        #region Not Exposed to Scripting

        public abstract CyErr GetHaltReason(out CyPair<CyHaltReason, CyDebugAddress> reason);

        protected ICyDeviceHardware Hardware { get; private set; }

        protected CyDcSiliconRev SiliconRevision { get; set; }

        /// <summary>
        /// Internal pass-through to the protected SiliconRevision.
        /// </summary>
        internal CyDcSiliconRev pvt_SiliconRevision
        {
            get { return SiliconRevision; }
            set { SiliconRevision = value; }
        }

        /// <summary>
        /// Fetched from the application on every read rather than cached.
        /// </summary>
        protected GarneZaSettings GeneralSettings
        {
            get { return CyApp.AquireSettings<GarneZaSettings>(); }
        }

        /// <summary>
        /// Watchpoints use the plain slot search, so a full set returns its error instead of
        /// falling back to software.
        /// </summary>
        protected CyErr ReserveWatchpoint(CyDebugAddress address, uint length, CyHardwareBreakpointType type, out uint bptIdx)
        {
            return ReserveBreakpoint(NumWatchpoints, m_setWpts, address, length, type, out bptIdx);
        }

        protected CyErr FreeWatchpoint(CyDebugAddress address, CyHardwareBreakpointType type, out uint bptIdx)
        {
            return FreeBreakpoint(m_setWpts, address, type, out bptIdx);
        }

        #endregion

        #endregion

        /// <summary>
        /// Called from the constructor while the revision is unassigned, so the revision-less
        /// lookups run there. ClearSiliconRev does not call it.
        /// </summary>
        private void UpdateDeviceName()
        {
            ICyDcCatalog cat = CyDcPlugin.GetAppPlugin().DeviceCatalog;
            string devName;
            if (SiliconRevision == CyDcSiliconRev.UNASSIGNED)
            {
                devName = cat.LookupDeviceDisplayName(CypressSiliconID, false); // don't known actual rev
                m_device = cat.GetDevice(CypressSiliconID);
            }
            else
            {
                devName = cat.LookupDeviceDisplayName(CypressSiliconID, SiliconRevision, false);
                m_device = cat.GetDevice(CypressSiliconID, SiliconRevision);
            }
            DisplayName = m_device == null ? "Unknown Device" : CyDcUtils.GetPreferredMarketingCategory(m_device).Name + " " + devName;
        }

        /// <summary>
        /// Resets the revision only; DisplayName and the device stay as they were.
        /// </summary>
        protected void ClearSiliconRev()
        {
            SiliconRevision = CyDcSiliconRev.UNASSIGNED;
        }

        /// <summary>
        /// Emulates Run one instruction at a time. Each pass issues StepInto, polls IsHalted about
        /// every millisecond, and halts the core if the stop flag was cleared meanwhile. After each
        /// step it invalidates cached state and reads the PC. The loop ends when the PC matches a
        /// set entry, when any call fails, or when the flag is cleared, and the finally block
        /// clears the flag however it ends.
        /// </summary>
        private void RunStepLoopThread()
        {
            CyErr err;
            try
            {
                err = CyErr.Ok;
                bool shouldStop = false;
                while (shouldStop == false && err.IsOk)
                {
                    err = _SetRunState(CyDeviceState.StepInto);
                    if (err.IsOk)
                    {
                        CyRsltOrErr<bool> result = IsHalted;
                        while (result.IsOk && (result.Value == false))
                        {
                            // Blocks this thread for 1 ms between polls.
                            Thread.CurrentThread.Join(1);
                            lock (m_stepThreadLock)
                            {
                                if (m_stepThreadActive == false)
                                {
                                    shouldStop = true;
                                }
                            }
                            if (shouldStop)
                            {
                                _SetRunState(CyDeviceState.Halted);
                            }
                            result = IsHalted;
                        }
                        // Error from the last IsHalted poll; Ok once the core reports halted.
                        err = result.Error;
                    }

                    // make sure we get a new status update
                    InvalidateCache();

                    byte[] buf = null;
                    if (err.IsOk)
                    {
                        err = ReadSingleRegister(Hardware.ProgramCounterIndex, out buf);
                    }
                    if (err.IsOk)
                    {
                        // For LSB order the register bytes are reversed before CreateNumber
                        // assembles them.
                        if (Endian == CyDataEncoding.LSB)
                            Array.Reverse(buf);
                        uint eip = CyDebugUtil.CreateNumber(buf);
                        if (IsBreakpointOnAddress(eip))
                        {
                            shouldStop = true;
                        }
                    }

                    lock (m_stepThreadLock)
                    {
                        if (m_stepThreadActive == false)
                        {
                            shouldStop = true;
                        }
                    }
                }
            }
            finally
            {
                lock (m_stepThreadLock)
                {
                    m_stepThreadActive = false;
                }
            }
        }

        /// <summary>
        /// Polled by IsRunning and by the step loop.
        /// </summary>
        protected abstract CyRsltOrErr<bool> IsHalted { get; }

        protected abstract bool SupportsCord { get; }

        /// <summary>
        /// Does nothing here; the step loop calls it after each step so overriding classes can drop
        /// cached state.
        /// </summary>
        public virtual void InvalidateCache()
        {
        }

        /// <summary>
        /// Gives callers that expect an out buffer an empty array along with the error.
        /// </summary>
        protected CyErr InvalidMode(out byte[] buf)
        {
            buf = new byte[0];
            return InvalidMode();
        }

        protected static CyErr InvalidMode()
        {
            return new CyErr("This target does not support the channels current mode");
        }

        /// <summary>
        /// Raw state change on the core; both SetRunState and the step thread go through it.
        /// </summary>
        protected abstract CyErr _SetRunState(CyDeviceState state);

        public abstract CyErr PostResetInitialize();

        /// <summary>
        /// Tries a free hardware slot first. When none is left, the entry is added as software with
        /// index -1 and bptIdx becomes SW_BPT_ID. This always returns Ok, so callers tell the two
        /// cases apart by bptIdx.
        /// </summary>
        protected CyErr ReserveBreakpoint(CyDebugAddress address, uint length, CyHardwareBreakpointType type, out uint bptIdx)
        {
            CyErr err;
            lock (m_bptLock)
            {
                err = ReserveBreakpoint(NumBreakpoints, m_setBpts, address, length, type, out bptIdx);
                if (err.IsNotOk)
                {
                    m_setBpts.Add(new CyBreakpointData(address, SW_BPT_IDX, length, type));
                    bptIdx = SW_BPT_ID;
                }
            }
            return CyErr.Ok;
        }

        protected CyErr FreeBreakpoint(CyDebugAddress address, CyHardwareBreakpointType type, out uint bptIdx)
        {
            CyErr err;
            lock (m_bptLock)
            {
                err = FreeBreakpoint(m_setBpts, address, type, out bptIdx);
            }
            return err;
        }

        /// <summary>
        /// Marks the slots used by entries whose index lies in 0..numBreakpoints-1, then takes the
        /// lowest free one. With 4 slots and entries at 0, 2 and -1, used is [T,F,T,F] and slot 1
        /// is chosen. With zero slots the array is empty and the error path runs.
        /// </summary>
        private static CyErr ReserveBreakpoint(int numBreakpoints, List<CyBreakpointData> set, CyDebugAddress address, uint length, CyHardwareBreakpointType type, out uint bptIdx)
        {
            CyErr err = CyErr.Ok;
            bool[] used = new bool[numBreakpoints]; // false
            foreach (var bpEntry in set)
            {
                if (bpEntry.Index >= 0 && bpEntry.Index < used.Length)
                    used[bpEntry.Index] = true;
            }
            int freeBpt = Array.IndexOf(used, false);
            if (freeBpt >= 0)
            {
                bptIdx = (UInt32)freeBpt;
                set.Add(new CyBreakpointData(address, freeBpt, length, type));
            }
            else
            {
                bptIdx = SW_BPT_ID;
                err = new CyErr("All breakpoints set");
            }
            return err;
        }

        /// <summary>
        /// Removes only the first entry matching both hardware address and type. bptIdx gives its
        /// slot so the caller can clear the comparator, or SW_BPT_ID for a software entry or when
        /// nothing matched.
        /// </summary>
        private static CyErr FreeBreakpoint(List<CyBreakpointData> set, CyDebugAddress address, CyHardwareBreakpointType type, out uint bptIdx)
        {
            bptIdx = SW_BPT_ID;
            for (int i = 0; i < set.Count; ++i)
            {
                if (set[i].Address.HardwareAddress == address.HardwareAddress && set[i].Type == type)
                {
                    CyBreakpointData entry = set[i];
                    set.RemoveAt(i);
                    if (entry.Index != SW_BPT_IDX)
                        bptIdx = (UInt32)entry.Index;
                    return CyErr.Ok;
                }
            }
            return new CyErr("No breakpoint found at address");
        }

        /// <summary>
        /// Compares against each entry's address Offset. The list is locked because callers may
        /// change it while the step thread runs.
        /// </summary>
        private bool IsBreakpointOnAddress(uint addr)
        {
            lock (m_bptLock)
                foreach (var bpEntry in m_setBpts)
                {
                    if (bpEntry.Address.Offset == addr)
                    {
                        return true;
                    }
                }
            return false;
        }
    }
}
