using NorleNo.Common.Base;

namespace NorleNo.Common.Debugger
{
    /// <summary>
    /// The Debugger message manager. Each message looks up its localized text under the "dbg"
    /// key and its id, formats it and shows it, with the English text as the fallback.
    /// </summary>
    public static class dbg
    {
        /// <summary>
        /// Asks whether registers that clear on read may be read by the debugger.
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult M0001(CyStsMsgMgr msgMgr)
        {
            const string summary = "Reading registers that clear when read can change the behavior of the program being debugged. Do you want to continue?";
            const string desc = "With this option the memory and register windows read registers whose contents are cleared by a read, such as status and FIFO registers. The program may then miss the values that the debugger read.";

            string localizedSummary = msgMgr.GetLocalizedSummary("dbg", "M0001", summary);
            string localizedDesc = msgMgr.GetLocalizedDesc("dbg", "M0001", desc);

            CyDocLoc docLoc;
            string msgFull = msgMgr.CyFormatMsg(out docLoc, "dbg", "M0001", CyStsMsgFormat.APPLICATION, localizedSummary);
            return msgMgr.ShowMsg("dbg", "M0001", msgFull, localizedSummary,
                                  localizedDesc, null, CyStsMsgLevel.LEVEL_0, CyStsMsgType.WARNING,
                                  CyStsMsgResult.YES_NO, docLoc);
        }

        public static CyStsMsgDisp.CyDialogResult CordEnabled(CyStsMsgMgr msgMgr)
        {
            return M0001(msgMgr);
        }

        /// <summary>
        /// A breakpoint could not be created; the reason is given.
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult M0002(CyStsMsgMgr msgMgr, string reason)
        {
            const string summary = "Unable to create the breakpoint. {0}";
            const string desc = "The breakpoint was not created. Correct the location or the condition and try again.";

            string localizedSummary = msgMgr.GetLocalizedSummary("dbg", "M0002", summary);
            string localizedDesc = msgMgr.GetLocalizedDesc("dbg", "M0002", desc);

            string msg = string.Format(localizedSummary, reason);

            CyDocLoc docLoc;
            string msgFull = msgMgr.CyFormatMsg(out docLoc, "dbg", "M0002", CyStsMsgFormat.APPLICATION, msg);
            return msgMgr.ShowMsg("dbg", "M0002", msgFull, msg,
                                  localizedDesc, null, CyStsMsgLevel.LEVEL_0, CyStsMsgType.ERROR,
                                  CyStsMsgResult.OK, docLoc);
        }

        public static CyStsMsgDisp.CyDialogResult BreakpointCreationError(CyStsMsgMgr msgMgr, string reason)
        {
            return M0002(msgMgr, reason);
        }

        /// <summary>
        /// The installed programmer is older than the version the debugger needs.
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult M0003(CyStsMsgMgr msgMgr, string minVersion)
        {
            const string summary = "The installed PrivoNo Programmer is not compatible. Version {0} or later is required.";
            const string desc = "Devices cannot be programmed or debugged through the probe until a compatible version of PrivoNo Programmer is installed.";

            string localizedSummary = msgMgr.GetLocalizedSummary("dbg", "M0003", summary);
            string localizedDesc = msgMgr.GetLocalizedDesc("dbg", "M0003", desc);

            string msg = string.Format(localizedSummary, minVersion);

            CyDocLoc docLoc;
            string msgFull = msgMgr.CyFormatMsg(out docLoc, "dbg", "M0003", CyStsMsgFormat.APPLICATION, msg);
            return msgMgr.ShowMsg("dbg", "M0003", msgFull, msg,
                                  localizedDesc, null, CyStsMsgLevel.LEVEL_0, CyStsMsgType.WARNING,
                                  CyStsMsgResult.OK, docLoc);
        }

        public static CyStsMsgDisp.CyDialogResult ProgrammerNotCompatible(CyStsMsgMgr msgMgr, string minVersion)
        {
            return M0003(msgMgr, minVersion);
        }

        public static CyStsMsgDisp.CyDialogResult M0004(CyStsMsgMgr msgMgr, string reason)
        {
            const string summary = "Unable to change the debug target. {0}";
            const string desc = "The debug target was not changed. Check the connection to the probe and the target, then try again.";

            string localizedSummary = msgMgr.GetLocalizedSummary("dbg", "M0004", summary);
            string localizedDesc = msgMgr.GetLocalizedDesc("dbg", "M0004", desc);

            string msg = string.Format(localizedSummary, reason);

            CyDocLoc docLoc;
            string msgFull = msgMgr.CyFormatMsg(out docLoc, "dbg", "M0004", CyStsMsgFormat.APPLICATION, msg);
            return msgMgr.ShowMsg("dbg", "M0004", msgFull, msg,
                                  localizedDesc, null, CyStsMsgLevel.LEVEL_0, CyStsMsgType.ERROR,
                                  CyStsMsgResult.OK, docLoc);
        }

        public static CyStsMsgDisp.CyDialogResult UnableToChangeTarget(CyStsMsgMgr msgMgr, string reason)
        {
            return M0004(msgMgr, reason);
        }

        public static CyStsMsgDisp.CyDialogResult M0005(CyStsMsgMgr msgMgr, string targetPart, string projectPart)
        {
            const string summary = "The target device {0} does not match the project's device {1}.";
            const string desc = "The selected target cannot be debugged with this project. Select a matching target or change the project's device.";

            string localizedSummary = msgMgr.GetLocalizedSummary("dbg", "M0005", summary);
            string localizedDesc = msgMgr.GetLocalizedDesc("dbg", "M0005", desc);

            string msg = string.Format(localizedSummary, targetPart, projectPart);

            CyDocLoc docLoc;
            string msgFull = msgMgr.CyFormatMsg(out docLoc, "dbg", "M0005", CyStsMsgFormat.APPLICATION, msg);
            return msgMgr.ShowMsg("dbg", "M0005", msgFull, msg,
                                  localizedDesc, null, CyStsMsgLevel.LEVEL_0, CyStsMsgType.WARNING,
                                  CyStsMsgResult.OK, docLoc);
        }

        public static CyStsMsgDisp.CyDialogResult DebugTargetDoesNotMatch(CyStsMsgMgr msgMgr, string targetPart, string projectPart)
        {
            return M0005(msgMgr, targetPart, projectPart);
        }

        public static CyStsMsgDisp.CyDialogResult M0006(CyStsMsgMgr msgMgr, string target)
        {
            const string summary = "Unable to read the silicon revision of {0}.";
            const string desc = "The device on the target could not be identified. Check the connection and the power of the target.";

            string localizedSummary = msgMgr.GetLocalizedSummary("dbg", "M0006", summary);
            string localizedDesc = msgMgr.GetLocalizedDesc("dbg", "M0006", desc);

            string msg = string.Format(localizedSummary, target);

            CyDocLoc docLoc;
            string msgFull = msgMgr.CyFormatMsg(out docLoc, "dbg", "M0006", CyStsMsgFormat.APPLICATION, msg);
            return msgMgr.ShowMsg("dbg", "M0006", msgFull, msg,
                                  localizedDesc, null, CyStsMsgLevel.LEVEL_0, CyStsMsgType.ERROR,
                                  CyStsMsgResult.OK, docLoc);
        }

        public static CyStsMsgDisp.CyDialogResult UnableToReadSiliconRev(CyStsMsgMgr msgMgr, string target)
        {
            return M0006(msgMgr, target);
        }

        public static CyStsMsgDisp.CyDialogResult M0007(CyStsMsgMgr msgMgr, string reason)
        {
            const string summary = "Port acquire failed. {0}";
            const string desc = "The probe could not take control of the target's debug port. Reset or power cycle the target and try again.";

            string localizedSummary = msgMgr.GetLocalizedSummary("dbg", "M0007", summary);
            string localizedDesc = msgMgr.GetLocalizedDesc("dbg", "M0007", desc);

            string msg = string.Format(localizedSummary, reason);

            CyDocLoc docLoc;
            string msgFull = msgMgr.CyFormatMsg(out docLoc, "dbg", "M0007", CyStsMsgFormat.APPLICATION, msg);
            return msgMgr.ShowMsg("dbg", "M0007", msgFull, msg,
                                  localizedDesc, null, CyStsMsgLevel.LEVEL_0, CyStsMsgType.ERROR,
                                  CyStsMsgResult.OK, docLoc);
        }

        public static CyStsMsgDisp.CyDialogResult PortAcquireError(CyStsMsgMgr msgMgr, string reason)
        {
            return M0007(msgMgr, reason);
        }

        public static CyStsMsgDisp.CyDialogResult M0008(CyStsMsgMgr msgMgr)
        {
            const string summary = "Unable to configure the device.";
            const string desc = "The settings of the device could not be applied.";

            string localizedSummary = msgMgr.GetLocalizedSummary("dbg", "M0008", summary);
            string localizedDesc = msgMgr.GetLocalizedDesc("dbg", "M0008", desc);

            string msg = localizedSummary;

            CyDocLoc docLoc;
            string msgFull = msgMgr.CyFormatMsg(out docLoc, "dbg", "M0008", CyStsMsgFormat.APPLICATION, msg);
            return msgMgr.ShowMsg("dbg", "M0008", msgFull, msg,
                                  localizedDesc, null, CyStsMsgLevel.LEVEL_0, CyStsMsgType.ERROR,
                                  CyStsMsgResult.OK, docLoc);
        }

        public static CyStsMsgDisp.CyDialogResult DeviceConfigureError(CyStsMsgMgr msgMgr)
        {
            return M0008(msgMgr);
        }
    }
}
