/*
 * Declares the user-interface layer around source control actions. Each list action takes file
 * paths, the delegate that does the work, an action name and whether the user started it. It
 * returns path and CyCustErr pairs and reports through userApproved whether the user agreed. The
 * single-item operations take their own delegate types, and the two renames each return a single
 * CyCustErr.
 */
using System.Collections.Generic;
using NorleNo.Extensions.Common;

namespace NorleNo.Extensions.Scc
{
    /// <summary>
    /// The user interface around source control actions: it asks the user where needed, runs the
    /// given delegate and reports failures.
    /// </summary>
    public interface ICySCCGUI_v1
    {
        /// <summary>
        /// userApproved is an out parameter, so every implementation must assign it on every return
        /// path, including when nothing runs.
        /// </summary>
        IEnumerable<KeyValuePair<string, CyCustErr>> Checkout(IEnumerable<string> canFilePaths, CySCCActionListDel del, string actionName, bool userInitiated, out bool userApproved);
        IEnumerable<KeyValuePair<string, CyCustErr>> Checkin(IEnumerable<string> canFilePaths, CySCCActionListDel del, string actionName, bool userInitiated, out bool userApproved);
        IEnumerable<KeyValuePair<string, CyCustErr>> UndoCheckout(IEnumerable<string> canFilePaths, CySCCActionListDel del, string actionName, bool userInitiated, out bool userApproved);
        IEnumerable<KeyValuePair<string, CyCustErr>> AddItems(IEnumerable<string> canFilePaths, CySCCActionListDel del, string actionName, bool userInitiated, out bool userApproved);
        IEnumerable<KeyValuePair<string, CyCustErr>> DeleteItems(IEnumerable<string> canFilePaths, CySCCActionListDel del, string actionName, bool userInitiated, out bool userApproved);
        IEnumerable<KeyValuePair<string, CyCustErr>> HijackItems(IEnumerable<string> canFilePaths, CySCCActionListDel del, string actionName, bool userInitiated, out bool userApproved);
        /// <summary>
        /// Returns nothing itself, so whatever it produces has to come through the given delegate
        /// or the user interface.
        /// </summary>
        void GetProperties(string canFilePath, CySCCGetPropertiesDel del, string actionName);
        CyCustErr RenameFile(string currentCanFileName, string newFileName, CySCCRenameFileDel del, string actionName);
        CyCustErr RenameDir(string currentCanDirName, string newDirName, CySCCRenameDirDel del, string actionName);
        bool GUIHandlesErrors { get; }
    }
}
