/*
 * Shows a status message as a modal message box whose buttons follow the message's response type
 * and whose icon follows its type, then turns the button pressed into a CyDialogResult. It offers
 * no sub-displays, and it ignores notices and text lines.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using NorleNo.Common.Base;

namespace NorleNo.Framework
{
    /// <summary>
    /// Attended status message display: shows each message in a message box over the main window,
    /// with the buttons the message asks for, and answers with the button the user pressed.
    /// </summary>
    public class CyStsMsgDispMessageBox : CyStsMsgDisp
    {
        private readonly Form m_owner;

        public CyStsMsgDispMessageBox(Form owner)
        {
            m_owner = owner;
        }

        public override IEnumerable<ICyStsMsgDisp> Displays
        {
            // A new empty list on each call.
            get { return new List<ICyStsMsgDisp>(); }
        }

        public override CyDialogResult DisplayMsg(CyStsMsgMgr msgMgr, string module, CyStsMsg msg, string msgSummary, string msgDesc)
        {
            MessageBoxButtons buttons;
            // A response type not listed here shows no box and answers NOT_DISPLAYED.
            switch (msg.MsgResult.StsMsgResponseType)
            {
                case JalneMex.CyAutoStsMsgResponseType.OK_CANCEL: buttons = MessageBoxButtons.OKCancel; break;
                case JalneMex.CyAutoStsMsgResponseType.YES_NO: buttons = MessageBoxButtons.YesNo; break;
                case JalneMex.CyAutoStsMsgResponseType.YES_NO_CANCEL: buttons = MessageBoxButtons.YesNoCancel; break;
                case JalneMex.CyAutoStsMsgResponseType.RETRY_CANCEL: buttons = MessageBoxButtons.RetryCancel; break;
                case JalneMex.CyAutoStsMsgResponseType.OK: buttons = MessageBoxButtons.OK; break;
                default: return CyDialogResult.NOT_DISPLAYED;
            }
            // Errors and warnings get their own icons; every other message type shows as
            // information.
            MessageBoxIcon icon = msg.MsgType == CyStsMsgType.ERROR ? MessageBoxIcon.Error
                : msg.MsgType == CyStsMsgType.WARNING ? MessageBoxIcon.Warning : MessageBoxIcon.Information;
            // The description, when present, follows the summary after a blank line.
            string text = String.IsNullOrEmpty(msgDesc) ? msgSummary : msgSummary + Environment.NewLine + Environment.NewLine + msgDesc;
            string caption = CyApp.GetCurrentApp().ProductName;

            DialogResult answer;
            // With a live owner, the box is shown on the owner's thread through Invoke, which
            // blocks the caller until the box is answered. Otherwise the box has no owner and
            // opens on the calling thread.
            if (m_owner != null && !m_owner.IsDisposed && m_owner.IsHandleCreated)
            {
                answer = (DialogResult)m_owner.Invoke(new Func<DialogResult>(() => MessageBox.Show(m_owner, text, caption, buttons, icon)));
            }
            else
            {
                answer = MessageBox.Show(text, caption, buttons, icon);
            }
            // Any other answer, such as Abort or Ignore, maps to NONE.
            switch (answer)
            {
                case DialogResult.OK: return CyDialogResult.OK;
                case DialogResult.Cancel: return CyDialogResult.CANCEL;
                case DialogResult.Yes: return CyDialogResult.YES;
                case DialogResult.No: return CyDialogResult.NO;
                case DialogResult.Retry: return CyDialogResult.RETRY;
                default: return CyDialogResult.NONE;
            }
        }

        /// <summary>
        /// Notices are not shown by this display.
        /// </summary>
        public override void UpdateNotices(IEnumerable<CyStsMsg> add, IEnumerable<CyStsMsg> remove)
        {
        }

        /// <summary>
        /// Text lines go to the output displays, not to message boxes.
        /// </summary>
        public override void Write(string msg, CyStsMsgLevel level, IEnumerable<CyDocLoc> locs)
        {
        }
    }
}
