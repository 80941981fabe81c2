/*
 * Builds and shows the framework's error messages for plug-in shutdown failures, file open and
 * save failures, and failed automation. Every method follows the same order. It fetches a
 * localized summary and description under module "fmk" and its own message ID, with the English
 * constants as defaults, and formats the summary with its arguments. CyFormatMsg then produces the
 * full text and a document location. Finally ShowMsg shows a level-0 error with OK as the result,
 * and its dialog result is returned.
 */
using NorleNo.Common.Base;

namespace NorleNo.Framework
{
    /// <summary>
    /// The framework's status messages (module "fmk").
    /// </summary>
    public static class fmk
    {
        public static CyStsMsgDisp.CyDialogResult PluginClosedException(CyStsMsgMgr msgMgr, string plugin, string guid, string details)
        {
            // {1} is the guid, shown in parentheses; plug-in "Foo", a guid and details "timeout"
            // give: The plug-in "Foo" (guid) failed while closing: timeout.
            const string summary = "The plug-in \"{0}\" ({1}) failed while closing: {2}";
            const string desc = "A plug-in raised an error when the program closed. The program closed anyway.";

            // The same ID keys the summary, the description, CyFormatMsg and ShowMsg; changing it
            // in only some of these calls would split one message into several.
            string localizedSummary = msgMgr.GetLocalizedSummary("fmk", "PluginClosedException", summary);
            string localizedDesc = msgMgr.GetLocalizedDesc("fmk", "PluginClosedException", desc);
            // A localized summary may use only {0} to {2}; a higher index makes string.Format
            // throw FormatException.
            string msg = string.Format(localizedSummary, plugin, guid, details);

            CyDocLoc docLoc;
            string msgFull = msgMgr.CyFormatMsg(out docLoc, "fmk", "PluginClosedException", CyStsMsgFormat.APPLICATION, msg);
            // The return value comes straight from ShowMsg, with no handling here.
            return msgMgr.ShowMsg("fmk", "PluginClosedException", msgFull, msg, localizedDesc, null, CyStsMsgLevel.LEVEL_0,
                                  CyStsMsgType.ERROR, CyStsMsgResult.OK, docLoc);
        }

        /// <summary>
        /// Same shape as PluginClosedException; only the ID and the wording differ, covering the
        /// question whether closing may go ahead rather than the close itself.
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult PluginClosingException(CyStsMsgMgr msgMgr, string plugin, string guid, string details)
        {
            const string summary = "The plug-in \"{0}\" ({1}) failed while asked to close: {2}";
            const string desc = "A plug-in raised an error when asked whether the program may close. The program goes on closing.";

            string localizedSummary = msgMgr.GetLocalizedSummary("fmk", "PluginClosingException", summary);
            string localizedDesc = msgMgr.GetLocalizedDesc("fmk", "PluginClosingException", desc);
            string msg = string.Format(localizedSummary, plugin, guid, details);

            CyDocLoc docLoc;
            string msgFull = msgMgr.CyFormatMsg(out docLoc, "fmk", "PluginClosingException", CyStsMsgFormat.APPLICATION, msg);
            return msgMgr.ShowMsg("fmk", "PluginClosingException", msgFull, msg, localizedDesc, null, CyStsMsgLevel.LEVEL_0,
                                  CyStsMsgType.ERROR, CyStsMsgResult.OK, docLoc);
        }

        /// <summary>
        /// The argument order is file, then details, matching {0} and {1} in the summary.
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult ErrorOpeningFile(CyStsMsgMgr msgMgr, string file, string details)
        {
            const string summary = "The file \"{0}\" could not be opened: {1}";
            const string desc = "The file could not be opened. The details tell why.";

            string localizedSummary = msgMgr.GetLocalizedSummary("fmk", "ErrorOpeningFile", summary);
            string localizedDesc = msgMgr.GetLocalizedDesc("fmk", "ErrorOpeningFile", desc);
            // A localized summary that uses {2} or higher throws FormatException here, since only
            // two arguments are supplied.
            string msg = string.Format(localizedSummary, file, details);

            CyDocLoc docLoc;
            string msgFull = msgMgr.CyFormatMsg(out docLoc, "fmk", "ErrorOpeningFile", CyStsMsgFormat.APPLICATION, msg);
            return msgMgr.ShowMsg("fmk", "ErrorOpeningFile", msgFull, msg, localizedDesc, null, CyStsMsgLevel.LEVEL_0,
                                  CyStsMsgType.ERROR, CyStsMsgResult.OK, docLoc);
        }

        /// <summary>
        /// Built exactly like ErrorOpeningFile, with the same argument order, but under its own ID
        /// "ErrorSavingFile".
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult ErrorSavingFile(CyStsMsgMgr msgMgr, string file, string details)
        {
            const string summary = "The file \"{0}\" could not be saved: {1}";
            const string desc = "The file could not be saved. The details tell why.";

            string localizedSummary = msgMgr.GetLocalizedSummary("fmk", "ErrorSavingFile", summary);
            string localizedDesc = msgMgr.GetLocalizedDesc("fmk", "ErrorSavingFile", desc);
            string msg = string.Format(localizedSummary, file, details);

            CyDocLoc docLoc;
            string msgFull = msgMgr.CyFormatMsg(out docLoc, "fmk", "ErrorSavingFile", CyStsMsgFormat.APPLICATION, msg);
            return msgMgr.ShowMsg("fmk", "ErrorSavingFile", msgFull, msg, localizedDesc, null, CyStsMsgLevel.LEVEL_0,
                                  CyStsMsgType.ERROR, CyStsMsgResult.OK, docLoc);
        }

        /// <summary>
        /// file fills {0} and details fills {1}; the description is never formatted, so any braces
        /// in its localized text are shown as written.
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult AutomationFailed(CyStsMsgMgr msgMgr, string file, string details)
        {
            const string summary = "Automation with \"{0}\" failed: {1}";
            const string desc = "The automation data file given with -.automator names a plug-in assembly, whose automation plug-ins run once the program is ready. The details tell what went wrong.";

            string localizedSummary = msgMgr.GetLocalizedSummary("fmk", "AutomationFailed", summary);
            string localizedDesc = msgMgr.GetLocalizedDesc("fmk", "AutomationFailed", desc);
            string msg = string.Format(localizedSummary, file, details);

            CyDocLoc docLoc;
            // The message format is APPLICATION here, as in every other method of this class.
            string msgFull = msgMgr.CyFormatMsg(out docLoc, "fmk", "AutomationFailed", CyStsMsgFormat.APPLICATION, msg);
            return msgMgr.ShowMsg("fmk", "AutomationFailed", msgFull, msg, localizedDesc, null, CyStsMsgLevel.LEVEL_0,
                                  CyStsMsgType.ERROR, CyStsMsgResult.OK, docLoc);
        }
    }
}
