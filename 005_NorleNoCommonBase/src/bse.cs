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
            string msg = string.Format(localizedSummary, executable, details);

            CyDocLoc docLoc;
            string msgFull = msgMgr.CyFormatMsg(out docLoc, "bse", "InternalError", CyStsMsgFormat.APPLICATION, msg);
            return msgMgr.ShowMsg("bse", "InternalError", msgFull, msg, localizedDesc, null, CyStsMsgLevel.LEVEL_0,
                                  CyStsMsgType.ERROR, CyStsMsgResult.OK, docLoc);
        }
    }
}
