/*
 * Standard user interface for source-control actions. It asks the user before actions the user did
 * not start, runs the supplied action delegate on the file list, and shows a failure message for
 * each file that failed. Checkout, checkin, undo checkout, add, delete and hijack all go through
 * DoAction, while GetProperties and the two rename methods call their delegates directly. Of
 * those, only RenameFile displays its failure. The approval prompt is marshalled to the
 * application's UI thread when needed, and GUIHandlesErrors reports true.
 */
using System;
using System.Collections.Generic;
using NorleNo.Extensions.Scc;
using NorleNo.Extensions.Common;
using NorleNo.Common.Base;
using System.Windows.Forms;
using NorleNo.Common;

namespace NorleNo.Framework.SCCMgr {
    public class CySCCStdGUI : ICySCCGUI_v1 {
        /// <summary>
        /// Same signature as PromptUserForApproval so that method can be wrapped and passed to
        /// Invoke.
        /// </summary>
        private delegate bool CyPrompDelegate(IEnumerable<string> canFilePaths, string actionName);

        /// <summary>
        /// Message manager taken at construction and used for both the approval dialog and the
        /// failure messages.
        /// </summary>
        CyStsMsgMgr m_msgMgr;

        public CySCCStdGUI() {
            m_msgMgr = CyApp.CurrentMsgMgr;
        }

        /// <summary>
        /// When the user declines, returns an empty dictionary with userApproved false. Otherwise
        /// userApproved is true and the delegate's per-file results come back after the failures
        /// have been shown.
        /// </summary>
        public IEnumerable<KeyValuePair<string, CyCustErr>> DoAction(IEnumerable<string> canFilePaths, CySCCActionListDel del, string actionName, bool userInitiated, out bool userApproved) {
            IEnumerable<KeyValuePair<string, CyCustErr>> data = new Dictionary<string, CyCustErr>();

            // Prompt user if desired
            if (!userInitiated) {
                // Invoke if needed
                if (CyApp.GetCurrentApp().InvokeRequired) {
                    // The prompt shows a dialog, so off the UI thread it runs there through
                    // Invoke, and the returned object is unboxed to bool.
                    userApproved = (bool) CyApp.GetCurrentApp().Invoke(new CyPrompDelegate(this.PromptUserForApproval), new object[] {canFilePaths, actionName});
                    
                // Not marshalling, just call
                } else {
                    userApproved = PromptUserForApproval(canFilePaths, actionName);
                }

                // See if we should continue
                if (!userApproved) {
                    return data;
                }
            }

            // If we are here, user is ok with the checkout
            userApproved = true;
            // User-initiated actions skip the prompt and count as approved; userApproved is set
            // just above so the out parameter is assigned on this path too.
            data = del(canFilePaths);

            // Display any errors
            foreach (KeyValuePair<string, CyCustErr> kpr in data) {
                // See if NOT success
                if (kpr.Value.IsNotOK) {
                    // Each failed entry produces its own message built from the action name and
                    // the error text, and successful entries show nothing.
                    scc.SCCActionFailed(m_msgMgr, actionName, kpr.Value.Message);
                }
            }

            return data;
        }

        /// <summary>
        /// Returns false only for a NO result, so any other dialog result counts as approval.
        /// </summary>
        private bool PromptUserForApproval(IEnumerable<string> canFilePaths, string actionName) {
            // Build a string of tab-indented file names, one per line
            string fileName = string.Empty;
            foreach (string f in canFilePaths) {
                // Example: paths a.c and b.c build tab a.c newline tab b.c newline, and TrimEnd
                // then drops the trailing newline; an empty list leaves an empty string.
                fileName += "\t" + f + "\n";
            }

            fileName = fileName.TrimEnd();
            CyStsMsgDisp.CyDialogResult ret = scc.SCCActionPermission(m_msgMgr, actionName, fileName, Application.ProductName);
            if (ret == CyStsMsgDisp.CyDialogResult.NO) {
                return(false);
            }
            return(true);
        }


        #region ICySCCGUI_v1 Members


        public IEnumerable<KeyValuePair<string, CyCustErr>> Checkout(IEnumerable<string> canFilePaths, CySCCActionListDel del, string actionName, bool userInitiated, out bool userApproved) {
            return DoAction(canFilePaths, del, actionName, userInitiated, out userApproved);
        }

        public IEnumerable<KeyValuePair<string, CyCustErr>> Checkin(IEnumerable<string> canFilePaths, CySCCActionListDel del, string actionName, bool userInitiated, out bool userApproved) {
            return DoAction(canFilePaths, del, actionName, userInitiated, out userApproved);
        }

        public IEnumerable<KeyValuePair<string, CyCustErr>> UndoCheckout(IEnumerable<string> canFilePaths, CySCCActionListDel del, string actionName, bool userInitiated, out bool userApproved) {
            return DoAction(canFilePaths, del, actionName, userInitiated, out userApproved);
        }

        public IEnumerable<KeyValuePair<string, CyCustErr>> AddItems(IEnumerable<string> canFilePaths, CySCCActionListDel del, string actionName, bool userInitiated, out bool userApproved) {
            return DoAction(canFilePaths, del, actionName, userInitiated, out userApproved);
        }

        public IEnumerable<KeyValuePair<string, CyCustErr>> DeleteItems(IEnumerable<string> canFilePaths, CySCCActionListDel del, string actionName, bool userInitiated, out bool userApproved) {
            return DoAction(canFilePaths, del, actionName, userInitiated, out userApproved);
        }

        /// <summary>
        /// Shows no prompt and no error, and the delegate's outcome is not examined.
        /// </summary>
        public void GetProperties(string canFilePath, CySCCGetPropertiesDel del, string actionName) {
            del(canFilePath);
        }        

        public IEnumerable<KeyValuePair<string, CyCustErr>> HijackItems(IEnumerable<string> canFilePaths, CySCCActionListDel del, string actionName, bool userInitiated, out bool userApproved) {
            return DoAction(canFilePaths, del, actionName, userInitiated, out userApproved);
        }

        public CyCustErr RenameFile(string currentCanFileName, string newFileName, CySCCRenameFileDel del, string actionName) {
            CyCustErr err = del(currentCanFileName, newFileName);
            if (err.IsNotOK) {
                scc.SCCActionFailed(m_msgMgr, actionName, err.Message);
            }
            return (err);
        }

        /// <summary>
        /// Unlike RenameFile, a failed directory rename is only returned and never displayed.
        /// </summary>
        public CyCustErr RenameDir(string currentCanDirName, string newDirName, CySCCRenameDirDel del, string actionName) {
            CyCustErr err = del(currentCanDirName, newDirName);
            return (err);
        }

        /// <summary>
        /// Constant true.
        /// </summary>
        public bool GUIHandlesErrors {
            get { return true; }
        }

        #endregion
    }
}
