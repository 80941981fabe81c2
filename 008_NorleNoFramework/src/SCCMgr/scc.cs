/*
 * Builds and shows the source control status messages. Each method asks the message manager for a
 * localized summary and description under module "scc" and its own message ID, passing the English
 * constants as defaults. It then fills the summary's placeholders, lets CyFormatMsg build the full
 * text and a document location, and passes everything to ShowMsg, returning the dialog result. A
 * failure is an error with OK only, and a permission request is a warning with Yes and No.
 */
using NorleNo.Common.Base;

namespace NorleNo.Framework.SCCMgr
{
    /// <summary>
    /// The source control status messages (module "scc").
    /// </summary>
    public static class scc
    {
        public static CyStsMsgDisp.CyDialogResult SCCActionFailed(CyStsMsgMgr msgMgr, string actionName, string details)
        {
            const string summary = "The source control action \"{0}\" failed: {1}";
            const string desc = "The source control provider reported an error for the action.";

            string localizedSummary = msgMgr.GetLocalizedSummary("scc", "SCCActionFailed", summary);
            string localizedDesc = msgMgr.GetLocalizedDesc("scc", "SCCActionFailed", desc);
            // A localized summary may use only {0} and {1}; string.Format throws FormatException
            // for any higher index.
            string msg = string.Format(localizedSummary, actionName, details);

            CyDocLoc docLoc;
            // docLoc comes back from CyFormatMsg and is passed on to ShowMsg unchanged.
            string msgFull = msgMgr.CyFormatMsg(out docLoc, "scc", "SCCActionFailed", CyStsMsgFormat.APPLICATION, msg);
            return msgMgr.ShowMsg("scc", "SCCActionFailed", msgFull, msg, localizedDesc, null, CyStsMsgLevel.LEVEL_0,
                                  CyStsMsgType.ERROR, CyStsMsgResult.OK, docLoc);
        }

        public static CyStsMsgDisp.CyDialogResult SCCActionPermission(CyStsMsgMgr msgMgr, string actionName, string files, string productName)
        {
            const string summary = "{2} wants to perform the source control action \"{0}\" on:\n{1}\nDo you want to continue?";
            const string desc = "A source control action was started by the program, not by the user, so the user is asked first.";

            string localizedSummary = msgMgr.GetLocalizedSummary("scc", "SCCActionPermission", summary);
            string localizedDesc = msgMgr.GetLocalizedDesc("scc", "SCCActionPermission", desc);
            // With action "Checkout", files "a.c\nb.c" and product "Tool", {2} puts the product
            // first: Tool wants to perform the source control action "Checkout" on the two files,
            // each on its own line, followed by the question.
            string msg = string.Format(localizedSummary, actionName, files, productName);

            CyDocLoc docLoc;
            string msgFull = msgMgr.CyFormatMsg(out docLoc, "scc", "SCCActionPermission", CyStsMsgFormat.APPLICATION, msg);
            return msgMgr.ShowMsg("scc", "SCCActionPermission", msgFull, msg, localizedDesc, null, CyStsMsgLevel.LEVEL_0,
                                  CyStsMsgType.WARNING, CyStsMsgResult.YES_NO, docLoc);
        }
    }
}
