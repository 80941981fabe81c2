/*
 * Tracks which debug target is selected across the transport's channel managers and keeps that
 * selection consistent as hardware comes and goes. Selecting a target releases any previous one,
 * acquires the new one on its channel and starts it up. The selection lives in one field, and each
 * real change raises TargetChanged. The SelectedTarget getter and the hardware-changed handler
 * both recheck that the stored target is still enumerated, and drop it when it has vanished.
 * Enumeration and reset paths fall back to a port acquire and re-enumerate; a reset then retries a
 * fixed number of times to reselect matching silicon.
 */
using System;
using System.Collections.Generic;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.Debugger.Extensions.Debugger;
using NorleNo.Common.Transport;

namespace NorleNo.Common.Debugger
{
    public class CyDebugHardwareMgr : IDisposable
    {
        /// <summary>
        /// Upper bound on port acquire rounds in ResetAcquiredDevice; each round re-enumerates the
        /// channel and looks for the device again.
        /// </summary>
        private const int ResetAcquirePortAttempts = 10;

        /// <summary>
        /// The given lock guards only TargetChanged subscription. The HardwareChanged subscription
        /// made here is removed only in Dispose(true), so until disposal the transport manager
        /// holds a delegate referencing this instance.
        /// </summary>
        public CyDebugHardwareMgr(object backendLock)
        {
            m_eventLock = backendLock;
            m_selectedTarget = null;
            TransportMgr.HardwareChanged += TransportMgr_HardwareChanged;
        }

        /// <summary>
        /// Fetched from the plugin on every access rather than cached, so each member works with
        /// whichever transport manager the plugin returns at that moment.
        /// </summary>
        private BrinoVexMgr TransportMgr
        {
            get { return BrinoVexPlugin.GetAppPlugin().TransportManager; }
        }

        public IEnumerable<ICyChannelMgr> ChannelManagers
        {
            get { return TransportMgr.ChannelManagers; }
        }

        public ICyDcDevice SelectedDevice
        {
            get { return GarneZaPlugin.GetAppPlugin().ProjectData.SelectedDevice; }
        }

        public ICySupportedTarget SelectedTarget
        {
            // Reading validates the stored target: it walks every target on every channel and
            // returns the stored object if it is still listed. Otherwise it unacquires the stale
            // target and clears the field, then selects a target with the same SiliconID if one
            // was seen. Because reading can change state and raise events, each read rescans.
            get
            {
                ICySupportedTarget sameTarget = null;
                if (m_selectedTarget != null)
                {
                    // find the target
                    foreach (var channelMgr in ChannelManagers)
                    {
                        foreach (var channel in channelMgr.Channels)
                        {
                            foreach (var target in channel.Targets)
                            {
                                if (m_selectedTarget == target)
                                {
                                    return m_selectedTarget;
                                }
                                // The loop keeps going after a SiliconID match, since the
                                // identical object may still appear later and wins; if several
                                // targets share the ID, the last one scanned is kept.
                                if (m_selectedTarget.SiliconID == target.SiliconID)
                                {
                                    sameTarget = target as ICySupportedTarget;
                                }
                            }
                        }
                    }
                    // Clearing the field directly skips the setter, so the removal raises no
                    // event; a following successful SelectTarget raises TargetChanged with a null
                    // previous target rather than the vanished one.
                    m_selectedTarget.Channel.Unacquire(m_selectedTarget); // the target is gone so release it
                    m_selectedTarget = null;
                    if (sameTarget != null)
                    {
                        // there is another one with the same siliconId so acquire it
                        SelectTarget(sameTarget);
                    }
                }

                return m_selectedTarget;
            }
            private set
            {
                // Args are built before the field changes so they carry both the new and the
                // previous target; assigning the same target raises nothing.
                var changeArgs = new CyTargetChangedEventArgs(value, m_selectedTarget);
                if (m_selectedTarget != value)
                {
                    m_selectedTarget = value;
                    DoTargetChanged(changeArgs);
                }
            }
        }

        public event EventHandler HardwareChanged
        {
            // Subscriptions go straight to the transport manager current at subscribe time;
            // removal acts on the manager current at removal time.
            add { BrinoVexPlugin.GetAppPlugin().TransportManager.HardwareChanged += value; }
            remove { BrinoVexPlugin.GetAppPlugin().TransportManager.HardwareChanged -= value; }
        }

        public event EventHandler<CyTargetChangedEventArgs> TargetChanged
        {
            // Subscription is serialized with the constructor's lock; raising happens through
            // DoTargetChanged.
            add { lock (m_eventLock) m_targetChanged += value; }
            remove { lock (m_eventLock) m_targetChanged -= value; }
        }

        private readonly object m_eventLock;
        private ICySupportedTarget m_selectedTarget;
        private event EventHandler<CyTargetChangedEventArgs> m_targetChanged;

        public void AddHardware(ICyChannelMgr hw)
        {
            TransportMgr.AddChannelMgr(hw);
        }

        public void RemoveHardware(ICyChannelMgr hw)
        {
            TransportMgr.RemoveChannelMgr(hw);
        }

        public void RegisterTargetProvider(ICyTargetProvider provider)
        {
            TransportMgr.RegisterTargetProvider(provider);
        }

        public void UnRegisterTargetProvider(ICyTargetProvider provider)
        {
            TransportMgr.UnRegisterTargetProvider(provider);
        }

        public CyIdMatchType IdMatch(ICyDcDevice device, IBrinoVexTarget target)
        {
            // Only ICySupportedTarget carries a device to compare; any other target kind,
            // including null, gives Unknown.
            var supporterTarget = target as ICySupportedTarget;
            if (supporterTarget != null)
            {
                return device.CheckResourceCompatability(supporterTarget.Device);
            }
            return CyIdMatchType.Unknown;
        }

        public CyIdMatchType IdMatch(CyDcSiliconRev revision, uint cySiliconId, IBrinoVexTarget postResetTarget)
        {
            // Looks the device up in the catalog by silicon ID and revision; if the catalog has no
            // such device the result is Unknown, which ResetAcquiredDevice treats as no match.
            ICyDcDevice deviceCounterCheck = ((ICyDcContainer)CyDcPlugin.GetAppPlugin().DeviceCatalog).GetDevice(cySiliconId, revision);
            if (deviceCounterCheck != null)
            {
                return IdMatch(deviceCounterCheck, postResetTarget);
            }
            return CyIdMatchType.Unknown;
        }

        /// <summary>
        /// Releases the current selection first; if that fails, the release error is returned and
        /// the new target is not touched. Passing null therefore only releases. The target becomes
        /// selected only when both the channel acquire and Startup succeed; if Startup fails after
        /// a good acquire, the channel is unacquired again so the target is not left half acquired.
        /// </summary>
        public CyErr SelectTarget(ICySupportedTarget target)
        {
            var result = ReleaseTarget();
            if (result.IsOk)
            {
                if (target != null)
                {
                    bool acquired = target.Channel.Acquire(target).IsOk;
                    if (acquired && target.Startup().IsOk)
                    {
                        SelectedTarget = target;
                    }
                    else
                    {
                        if (acquired)
                        {
                            target.Channel.Unacquire(target);
                        }
                        result = new CyErr(string.Format(cydebugmsg.hardwaremgr_unable_acquire, target.DisplayName));
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// With nothing selected the result is Ok. A failed unacquire keeps the target selected and
        /// returns an error, which makes SelectTarget stop before acquiring another target.
        /// </summary>
        public CyErr ReleaseTarget()
        {
            CyErr result = CyErr.Ok;
            if (SelectedTarget != null)
            {
                if (SelectedTarget.Channel.Unacquire(SelectedTarget).IsOk)
                {
                    SelectedTarget = null;
                }
                else
                {
                    result = new CyErr(string.Format(cydebugmsg.hardwaremgr_unable_release, SelectedTarget.DisplayName));
                }
            }
            return result;
        }

        /// <summary>
        /// For each channel, acquires it if needed (a fresh acquire applies its properties and
        /// counts as a change), enumerates, and falls back to a port acquire plus a plain
        /// enumeration when something looks wrong. changed accumulates over all channels.
        /// </summary>
        public void EnumerateAllChannels(bool detailedSearch, out bool changed)
        {
            changed = false;
            foreach (var channelMgr in ChannelManagers)
            {
                foreach (var channel in channelMgr.Channels)
                {
                    var numTargets = channel.NumberOfTargets;
                    bool acquired;
                    if (channel.IsAcquired)
                    {
                        acquired = true;
                    }
                    else
                    {
                        acquired = channel.AcquireChannel().IsOk;
                        if (acquired)
                        {
                            channel.ApplyAllProperties();
                            changed = true;
                        }
                    }
                    if (acquired)
                    {
                        bool chainChanged;
                        CyErr result = channel.EnumerateDevices(detailedSearch, out chainChanged);
                        changed = changed || chainChanged;
                        bool tryPortAcquire = result.IsNotOK;
                        bool acquireMode = channel.IsTransportActive<ICyJtagChannel>();
                        if (!tryPortAcquire)
                        {
                            foreach (var target in channel.Targets)
                            {
                                // Port acquire is tried on an enumeration error, on any
                                // unsupported target, or, only while the JTAG transport is active,
                                // on an unknown target whose SiliconID equals UInt32.MaxValue.
                                if (target is CyUnsupportedTarget || acquireMode && target is CyUnknownTarget && target.SiliconID == UInt32.MaxValue)
                                {
                                    tryPortAcquire = true;
                                    break;
                                }
                            }
                        }
                        if (tryPortAcquire)
                        {
                            // try port acquire
                            var debugger = GarneZaPlugin.GetAppPlugin();
                            // Port acquire settings come from the active debugger's backend
                            // hardware; the follow-up enumeration is non-detailed regardless of
                            // detailedSearch, and its failure also counts as a change.
                            var portAcquireData = debugger.ActiveDebugger.Backend.DeviceHardware.PortAcquireData;
                            channel.PortAcquire(portAcquireData);
                            result = channel.EnumerateDevices(false, out chainChanged);
                            changed = changed || chainChanged;
                            changed = changed || result.IsNotOK;
                        }
                    }
                    // Compared with the count taken before acquiring, so a channel that gains or
                    // loses targets reports a change even if EnumerateDevices did not.
                    changed = changed || channel.NumberOfTargets != numTargets;
                }
            }
        }

        public CyErr PerformPortAcquire(IBrinoVexChannel channel, CyPortAcquireData portAcquireData)
        {
            CyErr result = CyErr.Ok;
            // If the selected target is on this channel it is released before the port acquire; a
            // failed release is returned without acquiring. After a successful port acquire the
            // channel is re-enumerated through PostResetEnumerate.
            if (result.IsOk && SelectedTarget != null && SelectedTarget.Channel == channel)
            {
                result = ReleaseTarget();
            }
            if (result.IsOk)
            {
                result = channel.PortAcquire(portAcquireData);
            }
            if (result.IsOk)
            {
                PostResetEnumerate(channel);
            }

            return result;
        }

        /// <summary>
        /// Counts JTAG chain entries ahead of the selected target and passes that zero-based
        /// position to the channel. Example: with the selection third in the chain, pos stops at 2.
        /// If the selection is not a JTAG target pos stays 0; if it is absent from the chain pos
        /// ends at the chain length.
        /// </summary>
        private CyErr SetJtagParameters(ICyJtagChannel channel)
        {
            CyErr result = CyErr.Ok;
            byte pos = 0;
            foreach (var jtagDevice in channel.JtagChain)
            {
                if (SelectedTarget is ICyJtagTarget)
                {
                    if ((ICyJtagTarget)SelectedTarget == jtagDevice)
                    {
                        break;
                    }
                    pos++;
                }
            }
            channel.SetJtagParameters(pos);
            return result;
        }

        /// <summary>
        /// Records the selected target's silicon revision, sets the JTAG position when JTAG is
        /// active, notes the target's index on its channel and releases it. It then runs port
        /// acquire rounds, selecting the first supported target whose catalog entry matches, and
        /// stops once a selection succeeds.
        /// </summary>
        public CyErr ResetAcquiredDevice(CyPortAcquireData portAcquireData)
        {
            CyErr result = CyErr.Ok;
            // Reads the field, not the property, so no rescan happens and the stored target is
            // used even if it is no longer enumerated.
            ICySupportedTarget target = m_selectedTarget;
            if (target != null)
            {
                CyDcSiliconRev revision;
                bool foundSilicon = false;

                result = target.GetSiliconRevision(out revision);
                if (result.IsNotOk)
                {
                    return result;
                }

                IBrinoVexChannel channel = target.Channel;
                if (channel.IsTransportActive<ICyJtagChannel>())
                {
                    result = SetJtagParameters((ICyJtagChannel)channel);
                }

                // Example: if the target is the second entry, prefIndex becomes 1 and later rounds
                // test only index 1; if it is not on the channel, prefIndex stays -1 and every
                // index is tested.
                int targetNum = 0;
                int prefIndex = -1;
                foreach (var channelTarget in channel.Targets)
                {
                    if (channelTarget == target)
                    {
                        prefIndex = targetNum;
                        break;
                    }
                    ++targetNum;
                }
                ReleaseTarget();
                for (int attempt = 0; attempt < ResetAcquirePortAttempts && !foundSilicon; ++attempt)
                {
                    int targetIndex = 0;
                    // port acquire
                    result = PerformPortAcquire(channel, portAcquireData);
                    if (result.IsOk)
                    {
                        // look for our galdenia_(revision_number,galdenia_id) 
                        foreach (var checkTarget in channel.Targets)
                        {
                            if (prefIndex == -1 || targetIndex == prefIndex)
                            {
                                if (checkTarget is ICySupportedTarget && IdMatch(revision, target.CypressSiliconID, checkTarget) != CyIdMatchType.Unknown)
                                {
                                    // The scan stops at the first ID match even if selecting it
                                    // fails; foundSilicon then stays false and another round
                                    // follows while attempts remain.
                                    foundSilicon = SelectTarget((ICySupportedTarget)checkTarget).IsOk;
                                    break; // found it, try to select it
                                }
                            }
                            ++targetIndex;
                        }
                    }
                }

                if (!foundSilicon)
                {
                    // Replaces whatever the last round returned; in this case the device stays
                    // released.
                    result = new CyErr("failed to reacquire the device");
                }
            }
            else
            {
                result = new CyErr("No target selected");
            }
            return result;
        }

        /// <summary>
        /// Runs a detailed enumeration and lets each supported target do its post-port-acquire
        /// initialization. A second, non-detailed enumeration runs only if some target reports that
        /// its initialization changed the chain.
        /// </summary>
        protected void PostResetEnumerate(IBrinoVexChannel channel)
        {
            bool changed;
            channel.EnumerateDevices(true, out changed);
            bool expectedNewDevice = false;
            foreach (IBrinoVexTarget target in channel.Targets)
            {
                if (target is ICySupportedTarget)
                {
                    ICySupportedTarget checkTarget = (ICySupportedTarget)target;
                    bool providerCausedChange;
                    checkTarget.PostPortAcquireInitialize(out providerCausedChange);
                    expectedNewDevice |= providerCausedChange;
                }
            }
            if (expectedNewDevice)
            {
                channel.EnumerateDevices(false, out changed);
            }
        }

        private void DoTargetChanged(CyTargetChangedEventArgs args)
        {
            // Reached only from the SelectedTarget setter, so it fires only for real changes.
            CyBasic.RaiseEvent(m_targetChanged, this, args);
        }

        private void TransportMgr_HardwareChanged(object sender, EventArgs e)
        {
            // Comparing against SelectedTarget runs the getter's revalidation for each target,
            // which may already clear or replace a vanished selection. With no selection nothing
            // matches and ReleaseTarget just returns Ok.
            bool found = false;
            foreach (var channelMgr in TransportMgr.ChannelManagers)
            {
                foreach (var channel in channelMgr.Channels)
                {
                    foreach (var target in channel.Targets)
                    {
                        if (target == SelectedTarget)
                        {
                            found = true;
                        }
                    }
                }
            }
            if (!found)
            {
                ReleaseTarget();
            }
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool wasUser)
        {
            // Only explicit disposal releases the target and unsubscribes; the finalizer path
            // touches no other objects.
            if (wasUser)
            {
                ReleaseTarget();

                TransportMgr.HardwareChanged -= TransportMgr_HardwareChanged;
            }
        }

        ~CyDebugHardwareMgr()
        {
            Dispose(false);
        }

        #endregion
    }
}
