/*
 * Runs device programming through a port wrapper and turns its status callbacks into progress
 * events and one completion callback. Start refuses if the port is busy, stores the callback,
 * attaches the status handler, clears the silicon ID check, and calls Program with JTAG chain data
 * or I2C defaults; if any step fails, CancelStart undoes it. The status handler maps each status
 * code to a percentage through the PROGRESS table and raises StatusChanged with the absolute value
 * and the change since the last code. Protecting, error and abort paths end in EndProgramming,
 * which detaches the handler and hands off the callback exactly once.
 */
using System;
using System.Collections.Generic;
using NorleNo.Common.Base;
using PP_Accessor;
using NorleNo.Common.Debugger;
using Microsoft.Win32;

namespace NorleNo.Common.Transport.PPDeviceIO
{
    internal class CyPrivoNoProgrammer : ICyProgrammer
    {
        public static readonly Version MinRequiredVersion = new Version(3, 17, 0, 1424);

        /// <summary>
        /// True when the registry key is absent or its version is at least MinRequiredVersion;
        /// false when the value is missing, unparsable, older, or reading throws.
        /// </summary>
        public static bool IsRequiredVersionInstalled
        {
            get
            {
                bool result = false;
                string registryKeyPath = CyApp.LiveUpdateClientsRegPath + @"\Programmer 3.10\";
                try
                {
                    using (RegistryKey key = Registry.LocalMachine.OpenSubKey(registryKeyPath))
                    {
                        if (key != null)
                        {
                            // A missing value becomes empty, TryParse fails and the result stays
                            // false.
                            string versionString = (string)key.GetValue("releaseversion") ?? String.Empty;
                            Version version;
                            if (Version.TryParse(versionString, out version))
                            {
                                result = (version >= MinRequiredVersion);
                            }
                        }
                        else
                        {
                            // A missing key is treated as compatible rather than as an error.
                            result = true;
                        }

                    }
                }
                catch (Exception ex)
                {
                    // After logging, the result stays false.
                    bse.UnableToAccessRegistryEntry(GarneZaPlugin.GetAppPlugin().DebugMessageMgr, registryKeyPath, ex.Message);
                }
                return result;
            }
        }

        private const int PROGRESS_FINISHED = 100;
        /// <summary>
        /// Used as both progress and delta on abort or error, so listeners can tell failure apart
        /// from a real percentage.
        /// </summary>
        private const int PROGRESS_ERROR = -1;

        /// <summary>
        /// Indexed by the status code cast to int, so only codes 0 through 6 have entries; for
        /// example PARSING (4) maps to 25.
        /// </summary>
        private static readonly int[] PROGRESS =
        {
           0,   // CY_PROG_STATUS_SUCCESS = 0,           /* Operation completed successfully */
           5,   // CY_PROG_STATUS_STARTED = 1,           /* Operation is initiated */
           10,  // CY_PROG_STATUS_PREPARING = 2,         /* Target preparing */
           15,  // CY_PROG_STATUS_LOADING = 3,           /* Loading the program file */
           25,  // CY_PROG_STATUS_PARSING = 4,           /* Program file parsing */
           30,  // CY_PROG_STATUS_PROGRAMMING = 5,       /* Performing target specific programming operation */
           80,  // CY_PROG_STATUS_VERIFYING = 6,         /* Verifying of the target matches the program */
               // PROGRESS_FINISHED = 100
               // PROGRESS_ERROR = -1
        };

        private event EventHandler<CyProgramStatusEventArgs> m_statusChanged;
        /// <summary>
        /// Guards m_statusChanged subscriptions and m_cb; the transport lock guards the port and
        /// m_aborting.
        /// </summary>
        private readonly object m_lock = new object();
        private readonly CyPPIOPortWrapper m_port;

        private CyProgrammingDoneCallback m_cb;
        /// <summary>
        /// Code of the last handled status; the next event's delta is PROGRESS[code] minus
        /// PROGRESS[m_lastCode].
        /// </summary>
        private int m_lastCode;
        private bool m_aborting;
        /// <summary>
        /// Tick count of the last PROGRAMMING report, used to throttle those reports.
        /// </summary>
        private long m_lastReportTime;
        public CyPrivoNoProgrammer(CyPPIOPortWrapper port)
        {
            m_port = port;
        }

        #region ICyProgrammer members

        public event EventHandler<CyProgramStatusEventArgs> StatusChanged
        {
            add
            {
                lock (m_lock)
                {
                    m_statusChanged += value;
                }
            }
            remove
            {
                lock (m_lock)
                {
                    m_statusChanged -= value;
                }
            }
        }

        public int MaxProgress
        {
            get { return PROGRESS_FINISHED; }
        }

        public int MinProgress
        {
            // This is the SUCCESS entry, which is 0.
            get { return PROGRESS[0]; }
        }

        public bool IsProgramming
        {
            get
            {
                bool prog;
                lock (BrinoVexUtils.TransportLock)
                {
                    // A null port counts as not programming.
                    prog = m_port != null && m_port.IsProgramming();
                }
                return prog;
            }
        }

        /// <summary>
        /// The callback is stored after the busy check. The status handler is attached before
        /// Program is called so no early status is missed.
        /// </summary>
        public CyErr Start(ICyUsableTarget target, string file, CyProgrammingDoneCallback cb)
        {
            try
            {
                // IsProgramming takes the same lock again; C# locks are reentrant on one thread,
                // so this does not deadlock.
                lock (BrinoVexUtils.TransportLock)
                {
                    if (IsProgramming)
                    {
                        return new CyErr(cyppioresource.ProgrammerErrorStart);
                    }
                    lock (m_lock)
                    {
                        m_cb = cb;
                    }

                    // Reset before the handler is attached, so a stale abort flag or last code
                    // from a previous run cannot suppress or skew the new statuses.
                    m_aborting = false;
                    m_lastCode = 0;
                    m_port.OnProgrammingStatusChanged += new PP_Accessor.DelegateProgrammingStatusChanged(HandleProgrammingStatusChanged);
                    // JTAG is chosen when the channel's JTAG transport is active; every other
                    // channel is programmed over I2C.
                    PP_Accessor.CyTransferProtocol protocol = target.Channel.IsTransportActive<ICyJtagChannel>() ? CyTransferProtocol.CY_PP_TRANSFER_PROTOCOL_JTAG : CyTransferProtocol.CY_PP_TRANSFER_PROTOCOL_I2C;

                    // The silicon ID check is set to 0 for the chosen protocol before programming;
                    // if this fails, the start is undone.
                    CyErr err = m_port.SetParameter(protocol, "SILICON_ID_CHECK", 0);
                    if (err.IsNotOk)
                    {
                        CancelStart();
                        return err;
                    }
                    if (CyTransferProtocol.CY_PP_TRANSFER_PROTOCOL_JTAG == protocol)
                    {
                        int index;
                        int[] irPattern;
                        // index is the target's position in the chain, and irPattern lists the
                        // instruction register size of every device in it.
                        GetChainData((ICyJtagChannel)target.Channel, (ICyJtagTarget)target, out index, out irPattern);
                        err = m_port.Program(file, index, irPattern);
                    }
                    else
                    {
                        // I2C has no chain, so it gets index 0 and an empty pattern.
                        err = m_port.Program(file, 0, new int[0]);
                    }
                    // On success the handler stays attached and the callback waits for a final
                    // status.
                    if (err.IsNotOk)
                        CancelStart();
                    return err;
                }
            }
            catch (Exception ex)
            {
                // On an exception the handler is detached and the callback dropped without being
                // called; the caller receives the exception error as the return value.
                CancelStart();
                trn.LogException(CyApp.GetCurrentApp().MessageManager, ex.Message, ex.ToString());
                return new CyErr(cyppioresource.ProgrammerErrorException);
            }
        }

        public CyErr Abort()
        {
            CyErr err = CyErr.Ok;
            lock (BrinoVexUtils.TransportLock)
            {
                if (IsProgramming)
                {
                    // Set before AbortProgramming, so status callbacks that arrive during the
                    // abort are dropped.
                    m_aborting = true;
                    err = m_port.AbortProgramming();
                    if (err.IsOk)
                    {
                        // A successful abort reports -1 progress, then calls the callback with the
                        // aborted error.
                        OnProgramEvent(cyppioresource.ProgrammerStatusAborted, PROGRESS_ERROR, PROGRESS_ERROR);
                        EndProgramming(new CyErr(cyppioresource.ProgrammerStatusAborted));
                    }
                    else
                    {
                        // Cleared when the abort fails, so status reporting resumes for the
                        // programming still in progress.
                        m_aborting = false;
                    }
                }
            }
            // Ok when nothing was programming.
            return err;
        }

        #endregion

        #region CyPP_Port.dll event handler

        private void HandleProgrammingStatusChanged(PP_Accessor.CyProgrammingStatus status, string message)
        {
            bool aborting;
            lock (BrinoVexUtils.TransportLock)
            {
                aborting = m_aborting;
            }
            if (aborting)
            {
                return;
            }

            CyApp app = CyApp.GetCurrentApp();

            int code = (int)status;

            switch (status)
            {
                case CyProgrammingStatus.CY_PROG_STATUS_SUCCESS:
                case CyProgrammingStatus.CY_PROG_STATUS_STARTED:
                    // Example: right after Start, m_lastCode is 0, so STARTED (1) reports progress
                    // 5 and delta 5.
                    OnProgramEvent(message, PROGRESS[code], PROGRESS[code] - PROGRESS[m_lastCode]);
                    m_lastCode = code;
                    // Resetting this lets the first PROGRAMMING status that follows be reported
                    // without throttling.
                    m_lastReportTime = 0;
                    break;
                case CyProgrammingStatus.CY_PROG_STATUS_PREPARING:
                case CyProgrammingStatus.CY_PROG_STATUS_LOADING:
                case CyProgrammingStatus.CY_PROG_STATUS_PARSING:
                case CyProgrammingStatus.CY_PROG_STATUS_VERIFYING:
                    // These stages are also written to the message manager, unlike STARTED and
                    // repeated PROGRAMMING statuses.
                    app.MessageManager.WriteLine(message);
                    OnProgramEvent(message, PROGRESS[code], PROGRESS[code] - PROGRESS[m_lastCode]);
                    m_lastCode = code;
                    break;
                case CyProgrammingStatus.CY_PROG_STATUS_PROGRAMMING:
                    // The banner is written only on the switch from loading or parsing into
                    // programming, not on every repeated PROGRAMMING status.
                    if (m_lastCode == (int)CyProgrammingStatus.CY_PROG_STATUS_PARSING
                        || m_lastCode == (int)CyProgrammingStatus.CY_PROG_STATUS_LOADING)
                    {
                        app.MessageManager.WriteLine("Programming of Flash Starting...");
                    }
                    long time = DateTime.UtcNow.Ticks;
                    // drawing out and frequency of progress messages to user are too great, throttle down progress reporting
                    if (time > m_lastReportTime + 50000 /* 5 ms */)
                    {
                        OnProgramEvent(message, PROGRESS[code], PROGRESS[code] - PROGRESS[m_lastCode]);
                        m_lastReportTime = time;
                    }
                    // Updated even when the report is skipped, so later deltas measure from
                    // PROGRAMMING.
                    m_lastCode = code;
                    break;
                // PROTECTING is treated as completion and has no PROGRESS entry: progress jumps to
                // 100, for example with delta 20 after VERIFYING (80), and the callback gets Ok.
                case CyProgrammingStatus.CY_PROG_STATUS_PROTECTING:
                    app.MessageManager.WriteLine("Protecting...");
                    app.MessageManager.WriteLine("Verify Checksum...");
                    OnProgramEvent(cyppioresource.ProgrammerStatusFinished, PROGRESS_FINISHED, PROGRESS_FINISHED - PROGRESS[m_lastCode]);
                    EndProgramming(CyErr.Ok);
                    break;
                case CyProgrammingStatus.CY_PROG_STATUS_ERROR_EXTERNAL:
                    {
                        OnProgramEvent(message, PROGRESS_ERROR, PROGRESS_ERROR);
                        // The error text carries both the numeric status code and the port's
                        // message.
                        string err = String.Format(cyppioresource.ProgrammerErrorExternal, code, message);
                        EndProgramming(new CyErr(err));
                    }
                    break;
                default:
                    // Codes above ERROR_EXTERNAL are also failures; any other unlisted code is
                    // ignored.
                    if (code > (int)CyProgrammingStatus.CY_PROG_STATUS_ERROR_EXTERNAL)
                    {
                        OnProgramEvent(message, PROGRESS_ERROR, PROGRESS_ERROR);
                        string err = String.Format(cyppioresource.ProgrammerErrorExternal, code, message);
                        EndProgramming(new CyErr(err));
                    }
                    break;

            }
        }
        #endregion

        /// <summary>
        /// Called on completion, error, abort or cancelled start; the handler is detached under the
        /// transport lock.
        /// </summary>
        private void EndProgramming(CyErr err)
        {
            lock (BrinoVexUtils.TransportLock)
            {
                if (m_port != null)
                {
                    // A new delegate for the same instance and method compares equal, so this
                    // removes the handler added in Start.
                    m_port.OnProgrammingStatusChanged -= new PP_Accessor.DelegateProgrammingStatusChanged(HandleProgrammingStatusChanged);
                }
            }
            CyProgrammingDoneCallback cb;
            lock (m_lock)
            {
                // Taking and clearing the callback under m_lock ensures only one caller ever
                // invokes it; it runs after m_lock is released.
                cb = m_cb;
                m_cb = null;
            }
            if (cb != null)
            {
                cb(err);
            }
        }

        /// <summary>
        /// Undoes a start that did not begin programming: the status handler is detached and the
        /// callback dropped without being called, as the caller gets the error from Start.
        /// </summary>
        private void CancelStart()
        {
            lock (m_lock)
            {
                // Clearing m_cb first is what keeps EndProgramming from calling the callback with
                // Ok.
                m_cb = null;
            }
            EndProgramming(CyErr.Ok);
        }

        private void OnProgramEvent(string status, int progress, int deltaProgress)
        {
            CyProgramStatusEventArgs e = new CyProgramStatusEventArgs(status, progress, deltaProgress);
            CyBasic.RaiseEvent(m_statusChanged, this, e);
        }

        /// <summary>
        /// Example: a chain with IR sizes 4, 6 and 8 and the target second gives index 1 and ir
        /// {4,6,8}. If the target is not in the chain, index ends up equal to the chain length.
        /// </summary>
        private static void GetChainData(ICyJtagChannel channel, ICyJtagTarget target, out int index, out int[] ir)
        {
            List<int> data = new List<int>();
            index = 0;
            bool found = false;
            foreach (ICyJtagTarget t in channel.JtagChain)
            {
                data.Add(t.InstrRegisterSize);
                if (target == t)
                {
                    found = true;
                }
                else if (!found)
                {
                    index++;
                }
            }
            ir = data.ToArray();
        }
    }
}
