using System;
using System.IO;
using NorleNo.Common.Base;
using NorleNo.Common.Debugger.Extensions.Debugger;
using NorleNo.Common.Debugger.Properties;
using NorleNo.Common.Transport;
using NorleNo.Framework;

namespace NorleNo.Common.Debugger
{
    /// <summary>
    /// Programs the debug project's hex file into the selected target through the programmer of
    /// the target's channel. The progress shows in the status bar and the Output window; the
    /// callback gets the result on the UI thread's terms of the caller (it may run on the
    /// programmer's thread).
    /// </summary>
    public class CyProgrammer
    {
        public delegate void ActionDoneCallback<T>(T data, CyErr err);

        private readonly NorleNoFramework m_framework;
        private readonly CyBackendWrapper m_backendWrapper;
        private readonly CyDebugHardwareMgr m_hardwareMgr;
        private readonly CyStsMsgMgr m_msgMgr;
        private readonly object m_lock = new object();
        private ICyProgrammer m_programmer;
        private CyStatusBarMessageSection m_status;
        private bool m_building;

        public CyProgrammer(NorleNoFramework framework, CyBackendWrapper backendWrapper, CyDebugHardwareMgr hardwareMgr, CyStsMsgMgr msgMgr)
        {
            m_framework = framework;
            m_backendWrapper = backendWrapper;
            m_hardwareMgr = hardwareMgr;
            m_msgMgr = msgMgr;
        }

        /// <summary>
        /// True from Program until the programmer has finished or was aborted.
        /// </summary>
        public bool IsProgramming
        {
            get
            {
                lock (m_lock)
                {
                    return m_building || m_programmer != null;
                }
            }
        }

        /// <summary>
        /// Starts programming the hex file of the debug project into the selected target, after
        /// building the project when it is out of date. cb gets run and the result once it has
        /// finished.
        /// </summary>
        public CyErr Program(ActionDoneCallback<bool> cb, bool run)
        {
            if (m_hardwareMgr.SelectedTarget == null)
            {
                return new CyErr("No target is selected.");
            }
            GarneZaPlugin plugin = GarneZaPlugin.GetAppPlugin();
            CyProjectDebugData data = plugin == null ? null : plugin.ProjectData;
            if (data == null || !data.IsProjectOutOfDate || data.BuildInProgress)
            {
                return ProgramHexFile(cb, run);
            }
            lock (m_lock)
            {
                if (m_building)
                {
                    return new CyErr("The device is being programmed already.");
                }
                m_building = true;
            }
            ShowStatus("Building the project...");
            bool started = data.BuildProject(delegate(bool success)
            {
                lock (m_lock)
                {
                    m_building = false;
                }
                // A failed build stops here unless the options allow debugging the last build.
                CyErr err = success || CyApp.AquireSettings<GarneZaSettings>().AllowDebugIfBuildFailed
                    ? ProgramHexFile(cb, run) : new CyErr("The build failed.");
                if (err.IsNotOk)
                {
                    ShowStatus(null);
                    cb(run, err);
                }
            });
            if (!started)
            {
                lock (m_lock)
                {
                    m_building = false;
                }
                ShowStatus(null);
                return ProgramHexFile(cb, run);
            }
            return CyErr.Ok;
        }

        private CyErr ProgramHexFile(ActionDoneCallback<bool> cb, bool run)
        {
            ICySupportedTarget target = m_hardwareMgr.SelectedTarget;
            if (target == null)
            {
                return new CyErr("No target is selected.");
            }
            GarneZaPlugin plugin = GarneZaPlugin.GetAppPlugin();
            string hexFile = plugin == null || plugin.ProjectData == null ? null : plugin.ProjectData.HexFile;
            if (String.IsNullOrEmpty(hexFile) || !File.Exists(hexFile))
            {
                return new CyErr("The hex file {0} does not exist. Build the project first.", hexFile);
            }
            ICyProgrammer programmer;
            lock (m_lock)
            {
                if (m_programmer != null)
                {
                    return new CyErr("The device is being programmed already.");
                }
                programmer = target.Channel.CreateProgrammer();
                if (programmer == null)
                {
                    return new CyErr("The probe {0} cannot program the device.", target.Channel.Name);
                }
                m_programmer = programmer;
            }
            ShowStatus(String.Format("Programming {0}...", Path.GetFileName(hexFile)));
            programmer.StatusChanged += Programmer_StatusChanged;
            CyErr err = programmer.Start(target, hexFile, delegate(CyErr result)
            {
                Finished(programmer, result);
                cb(run, result);
            });
            if (err.IsNotOk)
            {
                Finished(programmer, err);
            }
            return err;
        }

        /// <summary>
        /// Stops the programming under way; the callback of Program then gets the programmer's error.
        /// </summary>
        public CyErr Abort()
        {
            ICyProgrammer programmer;
            lock (m_lock)
            {
                programmer = m_programmer;
            }
            if (programmer == null)
            {
                return new CyErr("The device is not being programmed.");
            }
            return programmer.Abort();
        }

        private void Programmer_StatusChanged(object sender, CyProgramStatusEventArgs e)
        {
            ICyProgrammer programmer = (ICyProgrammer)sender;
            int range = Math.Max(1, programmer.MaxProgress - programmer.MinProgress);
            int percent = (e.Progress - programmer.MinProgress) * 100 / range;
            string text = e.Progress < programmer.MinProgress ? e.Status
                : String.Format("{0} ({1}%)", e.Status, Math.Min(100, Math.Max(0, percent)));
            ShowStatus(text);
        }

        private void Finished(ICyProgrammer programmer, CyErr result)
        {
            programmer.StatusChanged -= Programmer_StatusChanged;
            lock (m_lock)
            {
                if (m_programmer == programmer)
                {
                    m_programmer = null;
                }
            }
            ShowStatus(result.IsOk ? "Programming finished." : "Programming failed: " + result.Message);
            ShowStatus(null);
        }

        /// <summary>
        /// Writes the text to the Output window and shows it in the status bar; null takes the
        /// status bar message away.
        /// </summary>
        private void ShowStatus(string text)
        {
            if (m_backendWrapper.ThreadManager.InvokeRequired)
            {
                m_backendWrapper.ThreadManager.AsyncInvoke(new Action<string>(ShowStatus), text);
                return;
            }
            if (text == null)
            {
                if (m_status != null)
                {
                    m_status.Dispose();
                    m_status = null;
                }
                return;
            }
            m_msgMgr.WriteLine(text);
            if (m_framework == null)
            {
                return;
            }
            if (m_status == null)
            {
                m_status = new CyStatusBarMessageSection(m_framework, text);
            }
            else
            {
                m_status.Message = text;
            }
        }
    }
}
