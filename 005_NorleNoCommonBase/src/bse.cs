/*
 * Shows the base library's status messages through a CyStsMsgMgr, one method per message. Every
 * method takes the same steps: localize the summary and description under module "bse" and the
 * message id, fill the summary with the arguments, build the full text and its document location,
 * and show it with the given type, returning the dialog result.
 */
namespace NorleNo.Common.Base
{
    /// <summary>
    /// The base library's status messages (module "bse").
    /// </summary>
    public static class bse
    {
        /// <summary>
        /// An internal error of the program, shown as an error message.
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult InternalError(CyStsMsgMgr msgMgr, string executable, string details)
        {
            const string summary = "An internal error occurred in {0}: {1}";
            const string desc = "The program met a condition it does not expect. The details may help to find the cause.";

            string localizedSummary = msgMgr.GetLocalizedSummary("bse", "InternalError", summary);
            string localizedDesc = msgMgr.GetLocalizedDesc("bse", "InternalError", desc);
            // The localized summary is used as a format string, so a translation must keep {0} and
            // {1}; a higher placeholder number makes string.Format throw FormatException.
            string msg = string.Format(localizedSummary, executable, details);

            CyDocLoc docLoc;
            string msgFull = msgMgr.CyFormatMsg(out docLoc, "bse", "InternalError", CyStsMsgFormat.APPLICATION, msg);
            // CyStsMsgResult.OK, LEVEL_0 and the null argument are the same in both methods; only
            // the type differs, ERROR here and WARNING below.
            return msgMgr.ShowMsg("bse", "InternalError", msgFull, msg, localizedDesc, null, CyStsMsgLevel.LEVEL_0,
                                  CyStsMsgType.ERROR, CyStsMsgResult.OK, docLoc);
        }

        /// <summary>
        /// A registry entry could not be read, shown as a warning.
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult UnableToAccessRegistryEntry(CyStsMsgMgr msgMgr, string key, string details)
        {
            const string summary = "Unable to access registry entry {0}: {1}";
            const string desc = "The registry entry could not be read. Its value is treated as missing.";

            string localizedSummary = msgMgr.GetLocalizedSummary("bse", "UnableToAccessRegistryEntry", summary);
            string localizedDesc = msgMgr.GetLocalizedDesc("bse", "UnableToAccessRegistryEntry", desc);
            string msg = string.Format(localizedSummary, key, details);

            CyDocLoc docLoc;
            string msgFull = msgMgr.CyFormatMsg(out docLoc, "bse", "UnableToAccessRegistryEntry", CyStsMsgFormat.APPLICATION, msg);
            return msgMgr.ShowMsg("bse", "UnableToAccessRegistryEntry", msgFull, msg, localizedDesc, null, CyStsMsgLevel.LEVEL_0,
                                  CyStsMsgType.WARNING, CyStsMsgResult.OK, docLoc);
        }
    }
}
