/*
 * Reports device database messages through the message manager. Each method takes the same steps:
 * it fetches the localized summary and description by module and message id, passing in the
 * built-in text. It fills in the summary's placeholders, lets the manager format the message and
 * supply a document location, and then shows the message and returns the dialog result.
 */
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb
{
    /// <summary>
    /// The device database's status messages (module "ddb").
    /// </summary>
    public static class ddb
    {
        /// <summary>
        /// A device data file could not be read or parsed.
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult DataFileParseError(CyStsMsgMgr msgMgr, string details)
        {
            // Its {0} receives the details argument.
            const string summary = "Error reading a device data file: {0}";
            const string desc = "A file of the device database is missing or damaged. Reinstalling the program restores it.";

            string localizedSummary = msgMgr.GetLocalizedSummary("ddb", "DataFileParseError", summary);
            string localizedDesc = msgMgr.GetLocalizedDesc("ddb", "DataFileParseError", desc);
            // Formatting uses the localized summary, so a translation may use only {0};
            // string.Format throws FormatException for a higher index.
            string msg = string.Format(localizedSummary, details);

            CyDocLoc docLoc;
            // CyFormatMsg fills docLoc, which is then handed on to ShowMsg together with both the
            // full and the short text.
            string msgFull = msgMgr.CyFormatMsg(out docLoc, "ddb", "DataFileParseError", CyStsMsgFormat.APPLICATION, msg);
            return msgMgr.ShowMsg("ddb", "DataFileParseError", msgFull, msg, localizedDesc, null, CyStsMsgLevel.LEVEL_0,
                                  CyStsMsgType.ERROR, CyStsMsgResult.OK, docLoc);
        }

        /// <summary>
        /// A control-file rule set an attribute of an instance (reported at verbose level 3 and up).
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult SetAttributeFromRule(CyStsMsgMgr msgMgr, string executable, string type, string rule, string attribute, string instance)
        {
            // Placeholders {0} to {4} take executable, type, rule, attribute and instance, in that
            // order.
            const string summary = "{0}: {1} rule \"{2}\" sets attribute \"{3}\" of \"{4}\".";
            const string desc = "A rule of the control file overrides an attribute value of an instance.";

            string localizedSummary = msgMgr.GetLocalizedSummary("ddb", "SetAttributeFromRule", summary);
            string localizedDesc = msgMgr.GetLocalizedDesc("ddb", "SetAttributeFromRule", desc);
            string msg = string.Format(localizedSummary, executable, type, rule, attribute, instance);

            CyDocLoc docLoc;
            string msgFull = msgMgr.CyFormatMsg(out docLoc, "ddb", "SetAttributeFromRule", CyStsMsgFormat.APPLICATION, msg);
            // Shown as information rather than as an error, with OK as the only result.
            return msgMgr.ShowMsg("ddb", "SetAttributeFromRule", msgFull, msg, localizedDesc, null, CyStsMsgLevel.LEVEL_0,
                                  CyStsMsgType.INFORMATION, CyStsMsgResult.OK, docLoc);
        }
    }
}
