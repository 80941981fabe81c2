/*
 * Shows an error for a file that could not be opened for reading. The summary and the description
 * are looked up by module "bse" and this message id, with the texts given here as defaults. The
 * summary is filled in with the file name and the reason, then formatted and shown as a level-0
 * error with an OK result.
 */
namespace NorleNo.Common.Base
{
    /// <summary>
    /// Status messages of the register map readers (module "bse").
    /// </summary>
    public static class CyBlockRegMapMsgHelper
    {
        public static CyStsMsgDisp.CyDialogResult UnableToOpenFileForRead(CyStsMsgMgr msgMgr, string filename, string reason)
        {
            const string summary = "Unable to open the file \"{0}\" for reading. {1}";
            const string desc = "The file is missing, locked or not readable.";

            string localizedSummary = msgMgr.GetLocalizedSummary("bse", "UnableToOpenFileForRead", summary);
            string localizedDesc = msgMgr.GetLocalizedDesc("bse", "UnableToOpenFileForRead", desc);
            // {0} takes the file name and {1} takes the reason.
            string msg = string.Format(localizedSummary, filename, reason);

            CyDocLoc docLoc;
            // CyFormatMsg also returns docLoc, which is passed to ShowMsg.
            string msgFull = msgMgr.CyFormatMsg(out docLoc, "bse", "UnableToOpenFileForRead", CyStsMsgFormat.APPLICATION, msg);
            return msgMgr.ShowMsg("bse", "UnableToOpenFileForRead", msgFull, msg, localizedDesc, null, CyStsMsgLevel.LEVEL_0,
                                  CyStsMsgType.ERROR, CyStsMsgResult.OK, docLoc);
        }
    }
}
