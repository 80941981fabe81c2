/*
 * Builds and shows the transport layer's status messages, one method pair per message. Each M000n
 * method asks the message manager for the localized summary and description of its ID, passing the
 * built-in text, and fills the summary's placeholders with its arguments. It then has the manager
 * format the full message and produce a documentation location, and shows the result with both
 * texts. The descriptively named method after each one only forwards to it, so callers can use
 * either name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using NorleNo.Common.Base;

namespace NorleNo.Common.Transport
{
    /// <summary>
    /// The Transport message manager.
    /// </summary>
    public static class trn
    {
        /// <summary>
        /// Shown as an ERROR at LEVEL_0 with an OK result; {0} receives deviceName and {1} receives
        /// firmware.
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult M0001(CyStsMsgMgr msgMgr, string deviceName, string firmware)
        {
            const string summary = "The attached device \"{0}\" has firmware version \"{1}\", which is outdated. It must be updated through PrivoNo Programmer before it can be used.";
            const string desc = "The attached device has a version of firmware that could cause problems if it were used. It has been flagged as invalid and cannot be used unless upgraded.  Launch PrivoNo Programmer to reprogram the device with a newer version of firmware. Once reprogrammed, it can be used.";

            // Retrieve the localized or otherwise updated summary and description
            string localizedSummary = msgMgr.GetLocalizedSummary("trn", "M0001", summary);
            // Each call in this method passes the same pair, trn and M0001; a new message must use
            // its own ID in all four places.
            string localizedDesc = msgMgr.GetLocalizedDesc("trn", "M0001", desc);

            // Only the template is parsed for placeholders, so braces inside deviceName or
            // firmware are inserted literally. A localized template holding a placeholder beyond
            // {1} would make string.Format throw FormatException.
            string msg = string.Format(localizedSummary, deviceName, firmware);

            CyDocLoc docLoc;
            // CyFormatMsg both returns the full text and sets docLoc through its out parameter, so
            // it must run before ShowMsg, which receives docLoc.
            string msgFull = msgMgr.CyFormatMsg(out docLoc, "trn", "M0001", CyStsMsgFormat.APPLICATION, msg);
            // ShowMsg receives the formatted full text, the short summary and the localized
            // description; its result is returned to the caller unchanged.
            return msgMgr.ShowMsg("trn", "M0001", msgFull, msg,
                                  localizedDesc, null, CyStsMsgLevel.LEVEL_0, CyStsMsgType.ERROR,
                                  CyStsMsgResult.OK, docLoc);
        }

        /// <summary>
        /// Wrapper with a descriptive name; it adds nothing to M0001.
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult BadFirmwareVersion(CyStsMsgMgr msgMgr, string deviceName, string firmware)
        {
            return M0001(msgMgr, deviceName, firmware);
        }

        /// <summary>
        /// Unlike the other messages, this one is logged (LOG) rather than shown as an error
        /// message.
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult M0002(CyStsMsgMgr msgMgr, string message, string stackTrace)
        {
            // The message and stack trace are inserted as format arguments, so braces in exception
            // text do not break the call.
            const string summary = "An exception occurred in PrivoNo Creator. Message: {0}. Stack Trace: {1}.";
            const string desc = "A handled exception occurred in PrivoNo Creator. This is used to document the exception in case the information is needed for debugging.";

            // Retrieve the localized or otherwise updated summary and description
            string localizedSummary = msgMgr.GetLocalizedSummary("trn", "M0002", summary);
            string localizedDesc = msgMgr.GetLocalizedDesc("trn", "M0002", desc);

            string msg = String.Format(localizedSummary, message, stackTrace);

            CyDocLoc docLoc;
            string msgFull = msgMgr.CyFormatMsg(out docLoc, "trn", "M0002", CyStsMsgFormat.APPLICATION, msg);
            // The only message here shown with type LOG instead of ERROR; its level and result
            // match the others.
            return msgMgr.ShowMsg("trn", "M0002", msgFull, msg,
                                  localizedDesc, null, CyStsMsgLevel.LEVEL_0, CyStsMsgType.LOG,
                                  CyStsMsgResult.OK, docLoc);
        }

        /// <summary>
        /// Forwards both strings unchanged to M0002.
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult LogException(CyStsMsgMgr msgMgr, string message, string stackTrace)
        {
            return M0002(msgMgr, message, stackTrace);
        }

        /// <summary>
        /// Internal, like its wrapper SaveConfiguredDevice, so it is not part of the public
        /// surface; {0} receives the name of the empty field.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult M0003(CyStsMsgMgr msgMgr, string fieldName)
        {
            const string summary = "Cannot save device configuration; not all required information has been provided.  Fill in the empty field \"{0}\".";
            const string desc = "Review the configuration options and fill in any empty option(s). Note that the missing field(s) may be on different tab(s).";

            // Retrieve the localized or otherwise updated summary and description
            string localizedSummary = msgMgr.GetLocalizedSummary("trn", "M0003", summary);
            string localizedDesc = msgMgr.GetLocalizedDesc("trn", "M0003", desc);

            // fieldName fills the single placeholder; the description points the user at other
            // tabs as well.
            string msg = string.Format(localizedSummary, fieldName);

            CyDocLoc docLoc;
            string msgFull = msgMgr.CyFormatMsg(out docLoc, "trn", "M0003", CyStsMsgFormat.APPLICATION, msg);
            return msgMgr.ShowMsg("trn", "M0003", msgFull, msg,
                                  localizedDesc, null, CyStsMsgLevel.LEVEL_0, CyStsMsgType.ERROR,
                                  CyStsMsgResult.OK, docLoc);
        }

        /// <summary>
        /// Forwards fieldName unchanged to M0003.
        /// </summary>
        internal static CyStsMsgDisp.CyDialogResult SaveConfiguredDevice(CyStsMsgMgr msgMgr, string fieldName)
        {
            return M0003(msgMgr, fieldName);
        }

        /// <summary>
        /// {0} receives app, the name reported as not installed.
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult M0004(CyStsMsgMgr msgMgr, string app)
        {
            const string summary = "{0} is not installed on your computer system.  Device programming and debugging functions have been disabled.";
            const string desc = "A required external connection could not be established.  It may have been removed or overwritten.  Close PrivoNo Creator, ensure that the application is installed and restart PrivoNo Creator.";

            // Retrieve the localized or otherwise updated summary and description
            string localizedSummary = msgMgr.GetLocalizedSummary("trn", "M0004", summary);
            string localizedDesc = msgMgr.GetLocalizedDesc("trn", "M0004", desc);

            string msg = string.Format(localizedSummary, app);

            CyDocLoc docLoc;
            string msgFull = msgMgr.CyFormatMsg(out docLoc, "trn", "M0004", CyStsMsgFormat.APPLICATION, msg);
            return msgMgr.ShowMsg("trn", "M0004", msgFull, msg,
                                  localizedDesc, null, CyStsMsgLevel.LEVEL_0, CyStsMsgType.ERROR,
                                  CyStsMsgResult.OK, docLoc);
        }

        /// <summary>
        /// Same message as M0004 under a descriptive name; it only forwards.
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult UnableToConnect(CyStsMsgMgr msgMgr, string app)
        {
            return M0004(msgMgr, app);
        }

        public static CyStsMsgDisp.CyDialogResult M0005(CyStsMsgMgr msgMgr, string launchApp, string errmsg)
        {
            // {0} appears twice, so launchApp is inserted in both places, and errmsg fills {1}
            // inside quotes. For launchApp X and errmsg Y, the text reads external program X.
            // Error message reported by X is : "Y".
            const string summary = "There was a problem opening the true touch bridge port through an external program {0}. Error message reported by {0} is : \"{1}\". ";
            const string desc = "The port of the true touch bridge device can not be open, thus further operation can not be performed.";

            // Retrieve the localized or otherwise updated summary and description
            string localizedSummary = msgMgr.GetLocalizedSummary("trn", "M0005", summary);
            string localizedDesc = msgMgr.GetLocalizedDesc("trn", "M0005", desc);

            string msg = string.Format(localizedSummary, launchApp, errmsg);

            CyDocLoc docLoc;
            string msgFull = msgMgr.CyFormatMsg(out docLoc, "trn", "M0005", CyStsMsgFormat.APPLICATION, msg);
            return msgMgr.ShowMsg("trn", "M0005", msgFull, msg,
                                  localizedDesc, null, CyStsMsgLevel.LEVEL_0, CyStsMsgType.ERROR,
                                  CyStsMsgResult.OK, docLoc);
        }

        /// <summary>
        /// Forwards launchApp and errmsg unchanged to M0005.
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult UnableToOpenPort(CyStsMsgMgr msgMgr, string launchApp, string errmsg)
        {
            return M0005(msgMgr, launchApp, errmsg);
        }

        /// <summary>
        /// {1} takes message as a free-form sentence appended after the fixed text; if it is empty,
        /// only the unsupported-device sentence remains.
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult M0006(CyStsMsgMgr msgMgr, string deviceName, string message)
        {
            const string summary = "The attached device \"{0}\" is not supported.  {1}";
            const string desc = "The attached device has a version of firmware that is incompatible with PrivoNo Creator. It has been removed from the UI and cannot be selected.  If a firmware update is available, PrivoNo Programmer can be used to update the device with a newer version of firmware.  Once updated, it may be able to be used.";

            // Retrieve the localized or otherwise updated summary and description
            string localizedSummary = msgMgr.GetLocalizedSummary("trn", "M0006", summary);
            string localizedDesc = msgMgr.GetLocalizedDesc("trn", "M0006", desc);

            string msg = string.Format(localizedSummary, deviceName, message);

            CyDocLoc docLoc;
            string msgFull = msgMgr.CyFormatMsg(out docLoc, "trn", "M0006", CyStsMsgFormat.APPLICATION, msg);
            return msgMgr.ShowMsg("trn", "M0006", msgFull, msg,
                                  localizedDesc, null, CyStsMsgLevel.LEVEL_0, CyStsMsgType.ERROR,
                                  CyStsMsgResult.OK, docLoc);
        }

        /// <summary>
        /// Forwards deviceName and message unchanged to M0006.
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult UnsupportedChannelType(CyStsMsgMgr msgMgr, string deviceName, string message)
        {
            return M0006(msgMgr, deviceName, message);
        }
    }
}
