namespace NorleNo.Common.Base
{
    /// <summary>
    /// Status messages of the base library's shell helpers.
    /// </summary>
    public static class CyBaseMessages
    {
        /// <summary>
        /// A web page could not be opened in the browser.
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult CannotOpenWebpage(CyStsMsgMgr msgMgr, string url, string reason)
        {
            const string summary = "Cannot open the web page \"{0}\": {1}";
            const string desc = "The default web browser could not be started for the page.";

            string localizedSummary = msgMgr.GetLocalizedSummary("bse", "CannotOpenWebpage", summary);
            string localizedDesc = msgMgr.GetLocalizedDesc("bse", "CannotOpenWebpage", desc);
            string msg = string.Format(localizedSummary, url, reason);

            CyDocLoc docLoc;
            string msgFull = msgMgr.CyFormatMsg(out docLoc, "bse", "CannotOpenWebpage", CyStsMsgFormat.APPLICATION, msg);
            return msgMgr.ShowMsg("bse", "CannotOpenWebpage", msgFull, msg, localizedDesc, null, CyStsMsgLevel.LEVEL_0,
                                  CyStsMsgType.WARNING, CyStsMsgResult.OK, docLoc);
        }
    }
}
