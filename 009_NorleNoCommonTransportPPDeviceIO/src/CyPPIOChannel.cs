/*
 * Adapts one named debug port, opened through the channel manager's port-manager wrapper, to the
 * JTAG, SWD, SWV, I2C and SPI channel interfaces. AcquireChannel opens the port and
 * UnacquireChannel closes it. Most other operations check m_port under m_ppioLock and return an
 * error or a neutral value when it is null. A protocol becomes active only when the port accepts
 * its settings, and that active protocol then steers device enumeration, IsTransportActive,
 * IsStreamingBased and SWV reads. For SWV, Acquire starts a background thread that polls the port
 * into a byte queue guarded by m_lock, and RequestSwvPackets drains that queue.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using PP_Accessor;
using NorleNo.Common.Base;
using NorleNo.Common.Transport.DataTransfer;
using NorleNo.Common.Transport.GUI;
using NorleNo.Common.Transport.Settings;
using NorleNo.JalneMex;
using System.Diagnostics;

namespace NorleNo.Common.Transport.PPDeviceIO
{
    /// <summary>
    /// The debugger shows a channel by its Name rather than by its type name.
    /// </summary>
    [DebuggerDisplay("{Name}")]
    public class CyPPIOChannel : ICyJtagChannel, ICyI2cChannel, ICySpiChannel, ICySwvChannel, ICySwdChannel, IBrinoVexChannel, ICyConfigurableChannel
    {
        #region Members

        /// <summary>
        /// Acquire passes this same value to every target's Initialize call.
        /// </summary>
        const long HANDLE = 1;
        /// <summary>
        /// Acquire uses this only as the starting capacity of the SWV queue, and the queue can
        /// still grow past it.
        /// </summary>
        const int DEFAULT_SIZE = 10000;         // Size to allocate if no new size is reported

        /// <summary>
        /// Guards m_port, m_targets and m_activeProtocol, and serialises every call on the port.
        /// Where BrinoVexUtils.TransportLock is also needed, it is taken first and this lock
        /// second, in both EnumerateDevices and TryUpdateUnknownTargets.
        /// </summary>
        private readonly object m_ppioLock = new object();
        protected CyPPIOChannelMgr m_channelMgr;
        private IBrinoVexTarget[] m_targets;
        /// <summary>
        /// Null means the channel is not acquired. IsAcquired and most operations test this field.
        /// </summary>
        private CyPPIOPortWrapper m_port;
        /// <summary>
        /// Starts as NONE and changes only when the port accepts settings for a protocol in the
        /// private ApplyAllProperties overload.
        /// </summary>
        private CyTransferProtocol m_activeProtocol;
        /// <summary>
        /// Set by SetParameters. While it is not NONE, the public ApplyAllProperties uses it and
        /// skips the plugin's selection.
        /// </summary>
        private CyTransferProtocol m_explicitProtocol;
        /// <summary>
        /// Stays null until the first successful protocol query, and this class never clears it
        /// afterwards.
        /// </summary>
        private List<CyAutoDbgProtocol> m_supportedTransferTypes;

        /// <summary>
        /// Set by Acquire when the active protocol includes SWV, and runs ReadSwvData.
        /// </summary>
        private Thread m_swvThread;
        /// <summary>
        /// Guards m_buffer separately from the port lock. Because of this, the SWV reader can
        /// append bytes while another thread holds the port lock for an unrelated packet.
        /// </summary>
        private readonly object m_lock = new object();
        private Queue<byte> m_buffer;
        /// <summary>
        /// The reader loop polls this flag. Acquire and Unacquire set it to stop the loop.
        /// </summary>
        private bool m_swvThreadAbort;
        
        /// <summary>
        /// Holds the last VisualIdentify value that the port accepted.
        /// </summary>
        private bool m_identify;

        #endregion

        #region Construction

        /// <summary>
        /// No port is opened here, so a caller must call AcquireChannel before any port operation
        /// can succeed.
        /// </summary>
        public CyPPIOChannel(CyPPIOChannelMgr mgr, string channelName)
        {
            m_channelMgr = mgr;
            Name = channelName;

            m_port = null;
            m_targets = new IBrinoVexTarget[0];
            m_supportedTransferTypes = null;
            m_activeProtocol = CyTransferProtocol.NONE;
            m_swvThreadAbort = false;
            m_explicitProtocol = CyTransferProtocol.NONE;
            m_buffer = new Queue<byte>();
        }

        #endregion

        #region IBrinoVexChannel

        public string Name { get; private set; }

        /// <summary>
        /// For example, a manager that serializes as "M" and a channel named "A" give "M:A".
        /// </summary>
        public string Serialize { get { return ChannelMgr.Serialize + ":" + Name; } }

        public bool IsAcquired { get { return (null != m_port); } }

        public ICyChannelMgr ChannelMgr { get { return m_channelMgr; } }

        public int NumberOfTargets
        {
            get
            {
                lock (m_ppioLock)
                {
                    return m_targets.Length;
                }
            }
        }

        public IEnumerable<IBrinoVexTarget> Targets
        {
            get
            {
                lock (m_ppioLock)
                {
                    // Returns a copy, so callers can enumerate it while EnumerateDevices swaps in
                    // a new array.
                    return new List<IBrinoVexTarget>(m_targets);
                }
            }
        }

        /// <summary>
        /// Returns null while the channel is not acquired. Otherwise it returns a programmer built
        /// on the currently open port.
        /// </summary>
        public ICyProgrammer CreateProgrammer()
        {
            if (m_port == null)
            {
                return null;
            }

            return new CyPrivoNoProgrammer(m_port);
        }

        public IEnumerable<CyAutoDbgProtocol> SupportedTransferTypes
        {
            get
            {
                List<CyAutoDbgProtocol> protocols;
                // When the list is already cached it is returned without taking the lock or
                // touching the port.
                if (m_supportedTransferTypes == null)
                {
                    protocols = new List<CyAutoDbgProtocol>();
                    lock (m_ppioLock)
                    {
                        // Records whether the channel was already acquired, so that only a port
                        // opened here for the query is closed again.
                        bool isAcquired = IsAcquired;

                        //  If we are not currently acquired, we need to acquire for us check it
                        if (!isAcquired)
                        {
                            AcquireChannel();
                        }

                        if (m_port != null)
                        {
                            CyTransferProtocol currTransfers;
                            // Each flag the port type reports becomes one list entry, in a fixed
                            // order. For example, SWD and SWV set together give [SWD, SWV].
                            CyErr err = m_channelMgr.PortMgrWrapper.GetProtocols(m_port.GetPortType(), out currTransfers);
                            if (err.IsOk)
                            {
                                if ((currTransfers & CyTransferProtocol.I2C) > 0)
                                {
                                    protocols.Add(CyAutoDbgProtocol.I2C);
                                }
                                if ((currTransfers & CyTransferProtocol.DAPLinkMODE) > 0)
                                {
                                    protocols.Add(CyAutoDbgProtocol.CMSIS_DAP);
                                }
                                if ((currTransfers & CyTransferProtocol.JTAG) > 0)
                                {
                                    protocols.Add(CyAutoDbgProtocol.JTAG);
                                }
                                if ((currTransfers & CyTransferProtocol.SPI) > 0)
                                {
                                    protocols.Add(CyAutoDbgProtocol.SPI);
                                }
                                if ((currTransfers & CyTransferProtocol.SWD) > 0)
                                {
                                    protocols.Add(CyAutoDbgProtocol.SWD);
                                }
                                if ((currTransfers & CyTransferProtocol.SWV) > 0)
                                {
                                    protocols.Add(CyAutoDbgProtocol.SWV);
                                }
                                // The list is cached only when the query succeeds. After a
                                // failure, the empty list is returned and the next call queries
                                // the port again.
                                m_supportedTransferTypes = protocols;
                            }

                            //  If we are not currently acquired, we need to unacquire
                            if (!isAcquired)
                            {
                                // Closes the port only if this getter opened it. If AcquireChannel
                                // failed, m_port is null and this block is not reached.
                                UnacquireChannel(); 
                            }
                        }
                    }
                }
                else
                {
                    protocols = m_supportedTransferTypes;
                }
                return protocols;
            }
        }

        /// <summary>
        /// Runs its checks in order: acquired, then listed in SupportedTransferTypes, then
        /// name-convertible. Only after that does it write the port-type setting and apply the
        /// properties.
        /// </summary>
        public CyErr SetActiveTransferType(CyAutoDbgProtocol protocol)
        {
            if (m_port == null)
            {
                return new CyErr("Must acquire the channel before setting the transport type.");
            }
            bool found = false;
            foreach (CyAutoDbgProtocol type in SupportedTransferTypes)
            {
                if (type == protocol)
                {
                    found = true;
                    break;
                }
            }

            if (!found)
            {
                return new CyErr("Channel '{0}' does not support protocol '{1}'", Name, protocol);
            }

            CyTransferProtocol portProtocol;

            // Converts by enum member name. A CyAutoDbgProtocol whose name has no
            // CyTransferProtocol member of the same name is reported as unsupported.
            if (!Enum.TryParse(protocol.ToString(), out portProtocol))
            {
                return new CyErr("Channel '{0}' does not support protocol '{1}'", Name, protocol);
            }

            // After the setting is written, ApplyAllProperties picks the protocol to apply in its
            // own order: explicit protocol, then plugin selection, then a fallback.
            CyPPIOOptions.ApplySetting(m_port.GetPortType(), portProtocol);

            if (!ApplyAllProperties())
            {
                return new CyErr("Unable to apply settings to channel {0}.", Name);
            }

            return CyErr.Ok;
        }

        #endregion

        #region IBrinoVexChannelOptions Members

        public bool VisualIdentify
        {
            get
            {
                return m_identify;
            }
            set
            {
                // The cached flag changes only when the port accepts the value. SetProperty also
                // saves the settings file on that success.
                if (SetProperty("VISUAL_IDENTIFY", (value ? 1 : 0)))
                {
                    m_identify = value;
                }
            }
        }

        public double OperatingFrequency
        {
            get
            {
                double result = 0;
                Dictionary<string, object> statusResp;
                CyErr statusErr;
                object value;
                lock (m_ppioLock)
                {
                    if (m_port != null)
                    {
                        // Parses FREQUENCY from the port status and converts it to MHz. For
                        // example, 1500000 becomes 1.5. The result is 0 when the channel is not
                        // acquired, the status read fails or the value does not parse.
                        statusErr = m_port.GetStatus(out statusResp);

                        if (statusErr.IsOk && statusResp.TryGetValue("FREQUENCY", out value))
                        {
                            if (double.TryParse(value.ToString(), out result))
                            {
                                result /= 1e6;
                            }
                            else
                            {
                                result = 0;
                            }
                        }
                    }
                }
                return result;
            }
        }

        public BrinoVexPowered TargetInterfacePowered
        {
            get
            {
                // This stays INDETERMINANT when there is no port, the status read fails, or the
                // reading falls outside the two bands below. That includes 600 to 1600, and 5700
                // or more.
                BrinoVexPowered icState = BrinoVexPowered.INDETERMINANT;
                Dictionary<string, object> statusResp;
                object value;

                lock (m_ppioLock)
                {
                    if (m_port != null)
                    {
                        CyErr statusErr = m_port.GetStatus(out statusResp);

                        double dblResult;

                        // For example, a reading of 3300 gives POWERED and a reading of 450 gives
                        // UNPOWERED.
                        if (statusErr.IsOk && statusResp.TryGetValue("VOLTAGE_ADC", out value) &&
                            double.TryParse(value.ToString(), out dblResult))
                        {
                            // Note: These should be hex value compares, but they were made too low when
                            // the unit was changed from HEX to DECIMAL so these values are being 
                            // left as DECIMAL to accommodate Prerelease CyProgrammer apps
                            if ((dblResult > 1600) && (dblResult < 5700))
                            {
                                icState = BrinoVexPowered.POWERED;
                            }
                            else if (dblResult < 600)
                            {
                                icState = BrinoVexPowered.UNPOWERED;
                            }
                        }
                    }
                }

                return icState;
            }
        }

        /// <summary>
        /// With justVersion, only the version detail is returned. Otherwise each status entry is
        /// written as a "key = value" line, followed by a blank line and then the version detail.
        /// The result is an empty string when the channel is not acquired.
        /// </summary>
        public string GetStatusReport(bool justVersion)
        {
            string detail = string.Empty;
            lock (m_ppioLock)
            {
                if (m_port != null)
                {
                    CyVersionStatus versionStatus;
                    // The returned error is not checked; detail holds whatever the port wrote.
                    m_port.GetPortVersion(out versionStatus, out detail);

                    if (!justVersion)
                    {
                        Dictionary<string, object> statusResp;
                        CyErr statusErr = m_port.GetStatus(out statusResp);
                        // If the status read fails, the report falls back to the version detail
                        // alone.
                        if (statusErr.IsOk)
                        {
                            var rprtString = new System.Text.StringBuilder();
                            foreach (KeyValuePair<string, object> pair in statusResp)
                            {
                                rprtString.AppendLine(string.Format("{0} = {1}", pair.Key, pair.Value));
                            }

                            rprtString.AppendLine();
                            rprtString.AppendLine(detail);
                            detail = rprtString.ToString();
                        }
                    }
                }
            }
            return detail;
        }

        /// <summary>
        /// Returns false without calling the plugin when no port is open. Otherwise it returns the
        /// plugin's result for this port type.
        /// </summary>
        public bool ConfigureProperties()
        {
            string portType = string.Empty;
            lock (m_ppioLock)
            {
                if (m_port != null)
                {
                    portType = m_port.GetPortType();
                }
            }

            return (portType != string.Empty) && (SolmeRexPlugin.GetAppPlugin().ConfigureChannel(portType));
        }

        /// <summary>
        /// The protocol string must name a CyTransferProtocol member. FREQUENCY, CONNECTOR, POWER
        /// and MODE must be strict integers, and every other setting is passed to the port as the
        /// raw string.
        /// </summary>
        public CyErr SetParameter(string protocol, string setting, string value)
        {
            var err = CyErr.Ok;
            CyTransferProtocol prot;
            if (!Enum.TryParse(protocol, out prot))
            {
                return new CyErr("Unsupported protocol '{0}'", protocol);
            }
            object valueToSend = string.Empty;
            switch (setting)
            {
                case "FREQUENCY":
                case "CONNECTOR":
                case "POWER":
                case "MODE":
                    int convertedVal;
                    if (NorleNo.Common.Base.CyBasic.ParseIntegerStrict(value, out convertedVal))
                    {
                        valueToSend = convertedVal;
                    }
                    else
                    {
                        err = new CyErr(string.Format("Expected value: \"{0}\" to be of type integer", value));
                    }

                    break;

                default:
                    valueToSend = value;
                    break;
            }

            // A failed integer parse skips the port call, and a port not opened is an error. Note
            // that m_port is used here without the port lock.
            if (err.IsOk)
            {
                err = (m_port != null) ? m_port.SetParameter(prot, setting, valueToSend) : new CyErr("Port has not been opened");
            }
            return err;
        }

        /// <summary>
        /// Chooses the protocol in this order: the explicit protocol from SetParameters, then the
        /// plugin's choice for the port type, then SWD if the port offers it, then JTAG. For
        /// example, with no explicit protocol, no plugin choice and a port offering both JTAG and
        /// SWD, SWD is applied. The method returns false when nothing is found.
        /// </summary>
        public bool ApplyAllProperties()
        {
            CyTransferProtocol prot = m_explicitProtocol;
            if (prot == CyTransferProtocol.NONE)
            {
                SolmeRexPlugin plugin = SolmeRexPlugin.GetAppPlugin();
                string portType = string.Empty;
                lock (m_ppioLock)
                {
                    if (m_port != null)
                    {
                        portType = m_port.GetPortType();
                    }
                }

                if (portType != string.Empty)
                {
                    prot = plugin.GetSelectedProtocol(portType);

                    if (prot == CyTransferProtocol.NONE)
                    {
                        lock (m_ppioLock)
                        {
                            CyTransferProtocol avaliableProts;
                            // The error from this query is not checked; the flags are tested as
                            // returned.
                            m_channelMgr.PortMgrWrapper.GetProtocols(portType, out avaliableProts);

                            if ((avaliableProts & CyTransferProtocol.SWD) == CyTransferProtocol.SWD)
                            {
                                prot = CyTransferProtocol.SWD;
                            }
                            else if ((avaliableProts & CyTransferProtocol.JTAG) == CyTransferProtocol.JTAG)
                            {
                                prot = CyTransferProtocol.JTAG;
                            }
                        }
                    }
                }
            }

            return (prot != CyTransferProtocol.NONE) ? ApplyAllProperties(prot).IsOK : false;
        }

        #endregion

        #region Methods and Properties

        /// <summary>
        /// m_activeProtocol takes the new value only when the port accepts the settings, so a
        /// failed apply leaves the previous protocol active.
        /// </summary>
        private CyErr ApplyAllProperties(CyTransferProtocol protocol)
        {
            if (m_port != null)
            {
                lock (m_ppioLock)
                {
                    CyErr err = m_port.ApplySettings(protocol);

                    if (err.IsOK)
                    {
                        m_activeProtocol = protocol;
                    }

                    return err;
                }
            }

            return new CyErr("Port has not been opened");
        }

        /// <summary>
        /// Writes a protocol-independent integer parameter. On success, the whole port-manager
        /// settings file is saved to the manager's path.
        /// </summary>
        public bool SetProperty(string prop, int value)
        {
            bool succ = false;

            lock (m_ppioLock)
            {
                if (m_port != null)
                {
                    succ = m_port.SetParameter(prop, value).IsOk;
                    if (succ)
                    {
                        m_channelMgr.PortMgrWrapper.SaveSettings(ChannelMgr.SettingsFilePath);
                    }
                }
            }

            return succ;
        } 
        
        /// <summary>
        /// Sorts each key into one of three kinds: values kept as strings, a PROTOCOL value turned
        /// into the enum, or integer values. Any other key, or a value that fails its conversion,
        /// returns false with a null result.
        /// </summary>
        private bool TryParseProperty(string property, string value, out object parsedValue)
        {
            switch (property)
            {
                case "SHIFT_DIR":
                case "PINS":
                case "ACQUIRE_MODE":
                    parsedValue = value;
                    return true;

                case "PROTOCOL":
                    try
                    {
                        // Enum.Parse throws on a name it does not know; the exception is caught
                        // here and the method reports failure.
                        parsedValue = Enum.Parse(typeof(CyTransferProtocol), value);
                        return true;
                    }
                    catch { }
                    break;

                case "MODE":
                case "CONNECTOR":
                case "FREQUENCY":
                case "POWER":
                    int intVal;
                    if (int.TryParse(value, out intVal))
                    {
                        parsedValue = intVal;
                        return true;
                    }
                    break;

                // These keys are named but fall through to default, so they are rejected exactly
                // like unknown keys.
                case "ACQUIRE_PROTOCOL":
                case "JTAG_CHAIN_CONFIG":
                case "VOLTAGE_ADC":
                default:
                    break;
            }

            parsedValue = null;
            return false;
        }

        #endregion

        #region Device Enumeration

        /// <summary>
        /// Reads the device IDs and snapshots the old targets under the port lock. It builds the
        /// new target array outside the lock and then swaps it in under both locks. changed tells
        /// the caller whether the target list differs from before.
        /// </summary>
        public CyErr EnumerateDevices(bool detailedSearch, out bool changed)
        {
            var ci = System.Globalization.CultureInfo.InvariantCulture;
            changed = false;
            CyErr err = CyErr.Ok;
            string[] ids;
            IBrinoVexTarget[] checkTargets;

            // I2C and SPI don't enumerate devices, a single device is assumed.
            lock (m_ppioLock)
            {
                // These protocols cannot scan, so a single ID "0" is used, which becomes a target
                // with silicon ID 0.
                if (m_activeProtocol == CyTransferProtocol.I2C ||
                    m_activeProtocol == CyTransferProtocol.SPI)
                {
                    ids = new[] { "0" };
                    err = CyErr.Ok;
                }
                else if (m_port != null)
                {
                    err = m_port.EnumerateDevices(out ids);
                }
                else
                {
                    ids = new string[0];
                    err = new CyErr("{0}: Port is not open", Name);
                }
                checkTargets = m_targets;
            }

            if (err.IsOk)
            {
                var tempTargets = new IBrinoVexTarget[ids.Length];
                BrinoVexMgr transportMgr = BrinoVexPlugin.GetAppPlugin().TransportManager;
                // Starts as true when the count differs, and becomes true whenever any slot needs
                // a new target. For example, old IDs [1, 2] and new IDs ["1", "3"] reuse slot 0,
                // create slot 1 and report a change.
                changed = (checkTargets.Length != ids.Length);
                for (var i = 0; i < ids.Length; ++i)
                {
                    uint result;
                    // IDs are parsed as hexadecimal with the invariant culture. An ID that does
                    // not parse leaves its slot null and does not by itself mark a change.
                    bool success = uint.TryParse(ids[i], System.Globalization.NumberStyles.HexNumber, ci, out result);
                    if (success)
                    {
                        if ((checkTargets.Length > i) && (checkTargets[i] != null) && (checkTargets[i].SiliconID == result))
                        {
                            tempTargets[i] = checkTargets[i];
                        }
                        else
                        {
                            changed = true;
                            tempTargets[i] = transportMgr.CreateTarget(result, this);
                        }
                    }
                }

                // Same lock order as TryUpdateUnknownTargets, which is called while both locks are
                // held. Monitor locks are re-entrant, so that nested call does not block.
                lock (BrinoVexUtils.TransportLock)
                {
                    lock (m_ppioLock)
                    {
                        m_targets = tempTargets;
                        TryUpdateUnknownTargets();
                    }

                }
            }
            else
            {
                // A failed enumeration empties the target list, and reports a change only if
                // targets existed before.
                lock (m_ppioLock)
                {
                    if (m_targets.Length != 0)
                    {
                        changed = true;
                        m_targets = new IBrinoVexTarget[0];
                    }
                }
            }

            return err;
        }

        #endregion

        #region ICyJtagChannel Members

        /// <summary>
        /// Holds the port lock across both steps, so no other call can run between selecting the
        /// chain position and setting the acquire protocol.
        /// </summary>
        public CyErr SetJtagParameters(byte targetId)
        {
            CyErr err;
            lock (m_ppioLock)
            {
                err = SwitchTo(targetId);
                if (err.IsOk)
                {
                    err = m_port.SetParameter("ACQUIRE_PROTOCOL", CyTransferProtocol.JTAG);
                }

                return err;
            }
        }

        /// <summary>
        /// Only the three named acquire modes are passed through; any other value acquires with
        /// NONE.
        /// </summary>
        public CyErr PortAcquire(CyPortAcquireData portAcquireData)
        {
            CyErr result;

            lock (m_ppioLock)
            {
                if (m_port != null)
                {
                    CyAcquireTarget acquireTarget;

                    if (portAcquireData == CyPortAcquireData.PRIVONO3_TEST)
                        acquireTarget = CyAcquireTarget.PRIVONO3_TEST;
                    else if (portAcquireData == CyPortAcquireData.PRIVONO3_DEBUG)
                        acquireTarget = CyAcquireTarget.PRIVONO3_DEBUG;
                    else if (portAcquireData == CyPortAcquireData.PRIVONO5_ES2)
                        acquireTarget = CyAcquireTarget.PRIVONO5_ES2;
                    else
                        acquireTarget = CyAcquireTarget.NONE;

                    result = m_port.PortAcquire(acquireTarget);
                    Thread.Sleep(100);  // this shouldn't be needed, but was added on when Chip has long reset delay
                }
                else
                {
                    result = new CyErr("Port has not been opened");
                }
            }

            return result;
        }

        /// <summary>
        /// Hands the current target array to the transport manager while both locks are held, using
        /// the same lock order as EnumerateDevices.
        /// </summary>
        public void TryUpdateUnknownTargets()
        {
            BrinoVexMgr transportMgr = BrinoVexPlugin.GetAppPlugin().TransportManager;
            lock (BrinoVexUtils.TransportLock)
            {
                lock (m_ppioLock)
                {
                    transportMgr.TryRefineTargets(m_targets);
                }
            }
        }

        #endregion

        #region IBrinoVexHandler Members

        /// <summary>
        /// Does nothing and returns Ok when a port is already open. When opening fails, any known
        /// targets are dropped.
        /// </summary>
        public CyErr AcquireChannel()
        {
            CyErr err = CyErr.Ok;
            lock (m_ppioLock)
            {
                if (m_port == null)
                {
                    err = m_channelMgr.PortMgrWrapper.OpenPort(Name, out m_port);
                    if (err.IsNotOK)
                    {
                        if (m_targets.Length > 0)
                        {
                            m_targets = new IBrinoVexTarget[0];
                        }
                    }
                }
            }

            return err;
        }

        /// <summary>
        /// m_port is cleared even when closing reports an error, and that error is returned to the
        /// caller.
        /// </summary>
        public CyErr UnacquireChannel()
        {
            CyErr err = CyErr.Ok;
            lock (m_ppioLock)
            {
                if (m_port != null)
                {
                    err = m_channelMgr.PortMgrWrapper.ClosePort(m_port);
                    m_port = null;
                }
            }

            return err;
        }

        /// <summary>
        /// Runs until the abort flag is set. Each pass reads SWV bytes from the port under the port
        /// lock, then appends them to the queue under m_lock. Because the two locks are separate,
        /// readers of the queue never wait on a port call.
        /// </summary>
        private void ReadSwvData()
        {
            byte[] data = null;
            CyErr err = CyErr.Ok;
            const uint REQUEST_TIME = 20;

            while (!m_swvThreadAbort)
            {
                bool polled = false;
                lock (m_ppioLock)
                {
                    if (m_port != null)
                    {
                        err = m_port.RequestSwvPackets(out data);
                        polled = true;
                    }
                }

                if (polled)
                {
                    if ((err.IsOk) && (data != null))
                    {
                        lock (m_lock)
                        {
                            for (var i = 0; i < data.Length; i++)
                            {
                                m_buffer.Enqueue(data[i]);
                            }
                        }
                    }
                    // The 20 ms pause follows each poll, whether or not data came back.
                    Thread.Sleep((int)REQUEST_TIME);
                }
            }
        }

        /// <summary>
        /// When SWV is active, any running reader is stopped and joined first. The flag is then
        /// reset, the queue is replaced and a new reader is started. Without the join, two readers
        /// could fill the same queue. The target is always initialized with HANDLE.
        /// </summary>
        public CyErr Acquire(ICyUsableTarget target)
        {
            if (m_activeProtocol.HasFlag(CyTransferProtocol.SWV))
            {
                if (m_swvThread != null)
                {
                    m_swvThreadAbort = true;
                    m_swvThread.Join();
                }
                if (m_swvThreadAbort)
                {
                    m_swvThreadAbort = false;
                }
                lock (m_lock)
                {
                    m_buffer = new Queue<byte>(DEFAULT_SIZE);
                }
                m_swvThread = new Thread(ReadSwvData);
                m_swvThread.Start();
            }

            var err = CyErr.Ok;
            if (err.IsOk)
            {
                err = target.Initialize(HANDLE);
            }
            return err;
        }

        /// <summary>
        /// Only signals the reader to stop, without waiting for it. The target is uninitialized
        /// only while the port is open.
        /// </summary>
        public CyErr Unacquire(ICyUsableTarget target)
        {
            // Shutdown SWV data thread
            m_swvThreadAbort = true;

            if (m_port == null)
            {
                return new CyErr("Channel is not acquired");
            }

            return target.UnInitialize();
        }

        /// <summary>
        /// Compares the active protocol against exact single values, so a combination of flags
        /// falls to the default and reports false. SWV also counts as SWD, and DAPLinkMODE maps to
        /// ICyIsspChannel.
        /// </summary>
        public bool IsTransportActive<T>() where T : IBrinoVexChannel
        {
            bool isActive = false;
            CyTransferProtocol protocol;
            lock (m_ppioLock)
            {
                protocol = m_activeProtocol;
            }

            switch (protocol)
            {
                case CyTransferProtocol.JTAG:
                    isActive = (typeof(T) == typeof(ICyJtagChannel));
                    break;

                case CyTransferProtocol.SWD:
                    isActive = (typeof(T) == typeof(ICySwdChannel));
                    break;

                case CyTransferProtocol.SWV:
                    isActive = (typeof(T) == typeof(ICySwvChannel)) || (typeof(T) == typeof(ICySwdChannel));
                    break;

                case CyTransferProtocol.I2C:
                    isActive = (typeof(T) == typeof(ICyI2cChannel));
                    break;

                case CyTransferProtocol.SPI:
                    isActive = (typeof(T) == typeof(ICySpiChannel));
                    break;

                case CyTransferProtocol.DAPLinkMODE:
                    isActive = (typeof(T) == typeof(ICyIsspChannel));
                    break;

                default:
                    isActive = false;
                    break;
            }

            return isActive;
        }

        public CyErr ResetDevices()
        {
            CyErr err;

            lock (m_ppioLock)
            {
                if (m_port != null)
                {
                    err = m_port.ToggleReset(false, 10);
                }
                else
                {
                    err = new CyErr("Port has not been opened");
                }
            }

            return err;
        }

        /// <summary>
        /// Only an active SWV protocol is treated as streaming. Every other value, including NONE,
        /// is treated as packet based.
        /// </summary>
        public bool IsStreamingBased
        {
            get
            {
                CyTransferProtocol prot;

                lock (m_ppioLock)
                {
                    prot = m_activeProtocol;
                }

                switch (prot)
                {
                        // these are packet based protocols
                    case CyTransferProtocol.JTAG:
                    case CyTransferProtocol.I2C:
                    case CyTransferProtocol.SWD:
                    case CyTransferProtocol.SPI:
                    case CyTransferProtocol.DAPLinkMODE:
                        return false;

                        // special case here to send the queued packets
                        // for fastest possible SWV stream rate
                    case CyTransferProtocol.SWV:
                        return true;
                }

                // default to assuming a non-streaming based protocol
                return false;
            }
        }

        #endregion

        #region JTAG Channel members

        /// <summary>
        /// Filters a snapshot taken from Targets, so it keeps the enumeration order that SwitchTo
        /// and SendPacket rely on for chain positions.
        /// </summary>
        public IEnumerable<ICyJtagTarget> JtagChain
        {
            get
            {
                foreach (IBrinoVexTarget target in Targets)
                {
                    var jtagTarget = target as ICyJtagTarget;
                    if (jtagTarget != null)
                    {
                        yield return jtagTarget;
                    }
                }
            }
        }

        /// <summary>
        /// The byte stream is built before the lock is taken, from the whole chain and the target's
        /// Index. pInfo records where each packet's result sits, so the reply can be split back
        /// into the packets.
        /// </summary>
        public CyErr SendPacket(ICyJtagTarget target, IEnumerable<CyJtagPacket> packets)
        {
            LinkedList<CyPair<int, int>> pInfo;
            byte[] data = BrinoVexUtils.ConvertToByteStream(packets, JtagChain, target.Index, out pInfo);
            CyErr err;
            lock (m_ppioLock)
            {
                if (m_port == null)
                {
                    err = new CyErr("Failed to send JTAG packet, port is not open");
                }
                else
                {
                    byte[] result;
                    err = m_port.SendJtagPacket(data, out result);
                    if (err.IsOk)
                    {
                        err = BrinoVexUtils.ExtractJtagResultData(packets, result, pInfo);
                    }
                }
            }
            return err;
        }

        /// <summary>
        /// Collects the instruction register size of each JTAG target in chain order. For example,
        /// a chain with sizes 4 and 6 and a targetId of 1 sends { 1, [4, 6] } as JTAG_CHAIN_CONFIG.
        /// </summary>
        public CyErr SwitchTo(byte targetId)
        {
            CyErr err = CyErr.Ok;
            var irSizes = new List<byte>();
            foreach (ICyJtagTarget jtagTarget in JtagChain)
            {
                irSizes.Add((byte)jtagTarget.InstrRegisterSize);
            }

            lock (m_ppioLock)
            {
                byte[] sizes = irSizes.ToArray();
                object chainConfig = new object[] { targetId, sizes };
                err = m_port.SetParameter("JTAG_CHAIN_CONFIG", chainConfig);
            }

            return err;
        }

        #endregion

        #region CySpi Members


        /// <summary>
        /// packet.DataOut is filled only when the port reports success; otherwise it is left
        /// unchanged.
        /// </summary>
        public CyErr SendPacket(CySpiPacket packet, ICySpiTarget target)
        {
            var err = CyErr.Ok;
            lock (m_ppioLock)
            {
                if (m_port == null)
                {
                    err = new CyErr("Failed to send SPI packet, port is not open");
                }
                else
                {
                    byte[] result;
                    err = m_port.SendSpiPacket(10, packet.DataIn, out result);
                    if (err.IsOk)
                    {
                        packet.DataOut = result;
                    }
                }
            }
            return err;
        }

        /// <summary>
        /// Returns null when the port manager cannot supply SPI settings for this port type.
        /// </summary>
        public CySpiTransportHandler GetTransportHandler(ICySpiSettings settings)
        {
            var err = CyErr.Ok;
            CySpiTransportHandler spiHndl;
            lock (m_ppioLock)
            {
                CyPortSettingsControl ctrl;
                err = m_channelMgr.PortMgrWrapper.GetSettings(m_port.GetPortType(), CyTransferProtocol.SPI, out ctrl);
                if (err.IsOk)
                {
                    var optionsWrapper = new BrinoVexOptionsWrapper(ctrl);
                    spiHndl = new CySpiTransportHandler(this, optionsWrapper, settings);
                }
                else
                {
                    spiHndl = null;
                }
            }

            return spiHndl;
        }

        /// <summary>
        /// Applies SPI as the protocol and, on success, saves the port-manager settings file.
        /// </summary>
        public CyErr ApplySpiSettings(ICySpiSettings settings)
        {
            CyErr err = ApplyAllProperties(CyTransferProtocol.SPI);
            if (err.IsOK)
            {
                m_channelMgr.PortMgrWrapper.SaveSettings(ChannelMgr.SettingsFilePath);
            }
            return err;
        }
        #endregion

        #region CySwv members

        /// <summary>
        /// Adding or removing a handler has no effect, so no event is ever raised. SWV data reaches
        /// callers only through RequestSwvPackets.
        /// </summary>
        event EventHandler<CySwvEventArgs> ICySwvChannel.OnPacketsReceived
        {
            add { }
            remove { }
        }

        public bool ConfigureSwvSettings(int clock, CySwvEncoding encoding)
        {
            // All necessary changes are currently made on SWV data request.
            // If this is changed in the future the clock speed and encoding will need to be set here. 
            return true;
        }

        /// <summary>
        /// Waits in slices of at most 10 ms until bytes arrive or the timeout runs out. For
        /// example, a 25 ms timeout waits 10, 10 and then 5 ms, and a timeout of 0 returns whatever
        /// is queued at once. Monitor.Wait releases m_lock, so the reader can enqueue during the
        /// wait. The reader never pulses, so each slice lasts its full time.
        /// </summary>
        public CyErr RequestSwvPackets(out byte[] result, uint timeoutMilliseconds)
        {
            CyErr err = CyErr.Ok;
            result = new byte[0];

            if (m_activeProtocol.HasFlag(CyTransferProtocol.SWV))
            {
                lock (m_lock)
                {
                    while ((timeoutMilliseconds > 0) && (m_buffer.Count == 0))
                    {
                        var waitTime = Math.Min(10u, timeoutMilliseconds);
                        timeoutMilliseconds -= waitTime;
                        Monitor.Wait(m_lock, (int)waitTime);
                    }

                    // Copy results to desired byte sequence
                    result = new byte[m_buffer.Count];
                    // The copied bytes are then removed from the queue, so later calls return
                    // only newer bytes.
                    m_buffer.CopyTo(result, 0);
                    m_buffer.Clear();
                }
            }
            else
            {
                err = new CyErr("Active channel is not in SWV mode");
            }

            return err;
        }
        
        public void ForceSync()
        {
            // left intentionally empty, there currently is no way to force a sync
        }

        #endregion

        #region CySwd members

        /// <summary>
        /// Per-packet results are written back into the packets; the method's own error covers only
        /// the port call. With logging enabled, each packet holding an error is logged with its
        /// position in the sequence.
        /// </summary>
        public CyErr SendPacket(ICySwdTarget target, IEnumerable<CySwdPacket> packets)
        {
            LinkedList<int> plInfo;
            byte[] data = BrinoVexUtils.ConvertToByteStream(packets, out plInfo);
            CyErr err;

            lock (m_ppioLock)
            {
                if (m_port == null)
                {
                    err = new CyErr("Failed to send SWD packet, port is not open");
                }
                else
                {
                    byte[] result;
                    err = m_port.SendSwdPacket(data, out result);
                    if (err.IsOk)
                    {
                        BrinoVexUtils.ExtractSwdResultData(packets, result, plInfo);

                        if (m_channelMgr.PortMgrWrapper.LoggingEnabled)
                        {
                            int i = 0;
                            foreach (CySwdPacket usedPacket in packets)
                            {
                                if (usedPacket.Error.IsNotOk)
                                {
                                    m_channelMgr.PortMgrWrapper.Log("SWD ERROR IN PACKET: {0} Packet {1}: {2}", usedPacket.Error.Message, i, usedPacket.ToString());
                                }
                                i++;
                            }
                        }
                    }
                }
            }

            return err;
        }
        
        #endregion

        #region I2C Member

        /// <summary>
        /// The conversion also yields how many bytes to expect back. That count is passed to the
        /// port and then used to split the reply into the packet.
        /// </summary>
        public CyErr SendPacket(ICyI2cTarget target, CyI2cPacket packet)
        {
            int bytesToReceive;
            byte[] sendData = BrinoVexUtils.ConvertToByteStream(packet, out bytesToReceive);
            CyErr err;

            lock (m_ppioLock)
            {
                if (m_port == null)
                {
                    err = new CyErr("Failed to send I2C packet, port is not open");
                }
                else
                {
                    byte[] result;
                    err = m_port.SendI2CPacket(sendData, bytesToReceive, out result);
                    if (err.IsOk)
                    {
                        err = BrinoVexUtils.ExtractI2cResultData(packet, result, bytesToReceive);
                    }
                }
            }

            return err;
        }

        /// <summary>
        /// Only the settings lookup runs under the port lock; the wrappers and handler are built
        /// after it is released. The method returns null when the lookup fails.
        /// </summary>
        public CyI2cTransportHandler GetTransportHandler(ICyI2cSettings settings)
        {
            BrinoVexOptionsWrapper optionsWrapper;
            CyPortSettingsControl settingsControl;
            var err = CyErr.Ok;
            lock (m_ppioLock)
            {
                err = m_channelMgr.PortMgrWrapper.GetSettings(m_port.GetPortType(), CyTransferProtocol.I2C, out settingsControl);
            }
            
            CyI2cTransportHandler i2cHndl;
            if (err.IsOk)
            {
                optionsWrapper = new BrinoVexOptionsWrapper(settingsControl);
                var optionsControl = new CyI2cOptionsWrapper(this, settings, optionsWrapper);
                i2cHndl = new CyI2cTransportHandler(this, optionsControl);
            }
            else
            {
                i2cHndl = null;
            }

            return i2cHndl;
        }

        /// <summary>
        /// Applies I2C as the protocol and, on success, saves the port-manager settings file.
        /// </summary>
        public CyErr ApplyI2cSettings(ICyI2cSettings settings)
        {
            CyErr err = ApplyAllProperties(CyTransferProtocol.I2C);
            if (err.IsOK)
            {
                m_channelMgr.PortMgrWrapper.SaveSettings(ChannelMgr.SettingsFilePath);
            }
            return err;
        }

        #endregion

        #region ICyConfigurableChannel Members

        /// <summary>
        /// Calls CyPPIOChannel.UnacquireChannel, if the channel is acquired.
        /// </summary>
        public void Dispose()
        {
            if (m_port != null)
            {
                UnacquireChannel();
            }
        }

        #endregion

        #region Internal Access

        /// <summary>
        /// Returns an empty string while the channel is not acquired. ConfigureProperties and
        /// ApplyAllProperties treat an empty port type the same way.
        /// </summary>
        public string PortType
        {
            get
            {
                string retStr = string.Empty;

                lock (m_ppioLock)
                {
                    if (m_port != null)
                    {
                        retStr = m_port.GetPortType();
                    }
                }

                return retStr;
            }
        }

        internal CyErr GetPortVersion(out CyVersionStatus status, out string msg)
        {
            var err = CyErr.Ok;
            lock (m_ppioLock)
            {
                if (m_port != null)
                {
                    err = m_port.GetPortVersion(out status, out msg);
                }
                else
                {
                    err = new CyErr("Port is not opened");
                    status = CyVersionStatus.OUT_OF_DATE; //Unknown state
                    msg = string.Empty;
                }
            }
            return err;
        }

        /// <summary>
        /// The dictionary must contain a PROTOCOL entry. Every other entry that parses is sent to
        /// the port under that protocol. An entry that fails to parse sets the error, but the other
        /// entries are still sent. For example, {PROTOCOL: SWD, FREQUENCY: abc} sends nothing,
        /// returns a parse error and still makes SWD the explicit protocol.
        /// </summary>
        public CyErr SetParameters(IDictionary<string, string> parameters)
        {
            CyErr err = CyErr.Ok;

            var protType = CyTransferProtocol.NONE;
            var stringIO = new Dictionary<string, object>();

            foreach (var parameter in parameters)
            {
                object parsedValue;
                if (TryParseProperty(parameter.Key, parameter.Value, out parsedValue))
                {
                    if (parsedValue is CyTransferProtocol)
                    {
                        protType = (CyTransferProtocol)parsedValue;
                    }
                    else
                    {
                        stringIO.Add(parameter.Key, parsedValue);
                    }
                }
                else
                {
                    err = new CyErr(string.Format("Failed to parse {0}: {1} is not valid", parameter.Key, parameter.Value));
                }
            }

            // These checks replace any parse error collected so far, so a missing protocol or a
            // closed port is the error that gets reported.
            if (protType == CyTransferProtocol.NONE)
            {
                err = new CyErr("No protocol found in parameters");
            }
            else if (m_port == null)
            {
                err = new CyErr("Port has not been opened");
            }
            else
            {
                foreach (var settingPair in stringIO)
                {
                    // A setting the port refuses sets the error, as a bad entry does. After this,
                    // the protocol becomes the explicit one that ApplyAllProperties prefers over
                    // the plugin's selection.
                    CyErr setErr = m_port.SetParameter(protType, settingPair.Key, settingPair.Value);
                    if (setErr.IsNotOk)
                    {
                        err = setErr;
                    }
                }
                m_explicitProtocol = protType;
            }

            return err;
        }
        #endregion
    }
}
