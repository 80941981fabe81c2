using System.Collections.Generic;
using System.Diagnostics;

namespace NorleNo.Common.Base
{
#pragma warning disable 1591
    /// <summary>
    /// Abstract base class for status display objects which are attached to a CyStsMsgMgr.
    /// </summary>
    public abstract class CyStsMsgDisp : ICyStsMsgDisp
    {
        private CyUserResponseMode m_responseMode;
        private CyStsMsgMgr m_owner;

        /// <summary>
        /// Sets what type of user response will this display respond to.
        /// Values may be:
        ///      ATTENDED        - the display will respond to AskUser requests
        ///      UNATTENDED      - the display will respond to AskUserNoWait requests
        ///      default         - the display will respond to both AskUser and AskUserNoWait requests
        /// </summary>
        public CyUserResponseMode ResponseMode
        {
            get { return m_responseMode; }
            set { m_responseMode = value; }
        }

        /// <summary>
        /// Gets and sets the CyStsMsgMgr that will be pushing status messages to this display
        /// </summary>
        public CyStsMsgMgr Owner
        {
            get { return m_owner; }
            set { m_owner = value; }
        }

        /// <summary>
        /// Displays that display notices.  These are considered part of the main list of
        /// displays.
        /// </summary>
        public abstract IEnumerable<ICyStsMsgDisp> Displays { get; }

        /// <summary>
        /// This method gets called when a notice is posted of a user response w/o blocking.
        /// </summary>
        /// <param name="msgMgr">The state message info manager.</param>
        /// <param name="module"></param>
        /// <param name="msg"></param>
        /// <param name="msgSummary"></param>
        /// <param name="msgDesc"></param>
        /// <returns></returns>
        public abstract CyDialogResult DisplayMsg(CyStsMsgMgr msgMgr, string module, CyStsMsg msg, string msgSummary, string msgDesc);

        /// <summary>
        /// This method gets called when a notice is posted.
        /// </summary>
        /// <param name="add">Notices to add.  Priority display can be determined from the <code>CyStsMsg.IsPriority</code> property.</param>
        /// <param name="remove">Notices to remove.</param>
        public abstract void UpdateNotices(IEnumerable<CyStsMsg> add, IEnumerable<CyStsMsg> remove);

        /// <summary>
        /// This method gets called whenever someone calls a state persistence method to display something on this display
        /// </summary>
        /// <param name="msg">The message to write to stream.</param>
        /// <param name="level">CyStsMsgLevel</param>
        /// <param name="locs">The location of the problem.</param>
        public abstract void Write(string msg, CyStsMsgLevel level, IEnumerable<CyDocLoc> locs);

        /// <summary>
        /// This method gets called whenever someone calls a state persistence method to display something on this display
        /// </summary>
        /// <param name="msg">The message to write.</param>
        public void Write(string msg)
        {
            // Plain writes use LEVEL_0 and no locations.
            Write(msg, CyStsMsgLevel.LEVEL_0, null);
        }

        /// <summary>
        /// This method gets called whenever someone calls a state persistence method to display something on this display
        /// </summary>
        /// <param name="msg">The message to write to the stream.</param>
        /// <param name="level">The status message level.</param>
        public void Write(string msg, CyStsMsgLevel level)
        {
            Write(msg, level, null);
        }

        /// <summary>
        /// This method gets called whenever someone calls the public method CyStsMsg.Print(). Display is not empty.
        /// The method assumes nothing about focus of the original display. 
        /// Instead it tries to find the visible display and give it focus.
        /// Subscribed display may override this method to do something else.
        /// </summary>
        public virtual void FocusDisplay()
        {
        }

        /// <summary>
        /// This method gets called whenever someone calls the public method CyStsMsg.StartAutoScroll(). 
        /// A visual display can choose to implement autoscroll based on its presence in the chain of displays.
        /// If the display is not empty, then call RefreshDisplay() immediately to scroll to the end of the stream
        /// and turn on auto scroll.
        /// </summary>
        public virtual void StartAutoScroll()
        {
        }

        /// <summary>
        /// Refreshes display.
        /// </summary>
        public virtual void RefreshDisplay()
        {
        }

        /// <summary>
        /// Bitwise flag to specify whether display responds to Attended or Unattended/Automated messages.
        /// </summary>
        [System.Flags]
        public enum CyUserResponseMode
        {
            /// <summary>
            /// Clears the mode.
            /// </summary>
            CLEAR = 0x0,
            /// <summary>
            /// Sets flag to display acknowledges message to user.
            /// </summary>
            ATTENDED = 0x2,
            /// <summary>
            /// Sets flag to display acknowledges unattended/automated messages.
            /// </summary>
            UNATTENDED = 0x4
        };


        /// <summary>
        /// Interprets status message response values.
        /// </summary>
        public class CyDialogResult
        {
            /// <summary>
            /// Implicit conversion from status message result to specific enumeration values that indicate response.
            /// </summary>
            /// <param name="result">The instance result.</param>
            public static implicit operator JalneMex.CyAutoStsMsgResponse(CyStsMsgDisp.CyDialogResult result)
            {
                // Throws when result is null.
                return result.StsMsgResponse;
            }

            /// <summary>
            /// Implicit conversion to status message result from specific enumeration response values.
            /// </summary>
            /// <param name="response">The enumeration value.</param>
            public static implicit operator CyDialogResult(JalneMex.CyAutoStsMsgResponse response)
            {
                switch (response)
                {
                    case JalneMex.CyAutoStsMsgResponse.NOT_VALID:
                        return NOT_VALID;
                    case JalneMex.CyAutoStsMsgResponse.OK:
                        return OK;
                    case JalneMex.CyAutoStsMsgResponse.CANCEL:
                        return CANCEL;
                    case JalneMex.CyAutoStsMsgResponse.YES:
                        return YES;
                    case JalneMex.CyAutoStsMsgResponse.NO:
                        return NO;
                    case JalneMex.CyAutoStsMsgResponse.NOT_DISPLAYED:
                        return NOT_DISPLAYED;
                    case JalneMex.CyAutoStsMsgResponse.USER_NOT_PROMPTED:
                        return USER_NOT_PROMPTED;
                    case JalneMex.CyAutoStsMsgResponse.RETRY:
                        return RETRY;
                    case JalneMex.CyAutoStsMsgResponse.NONE:
                        return NONE;
                    default:
                        // An unknown response asserts in debug builds and maps to NOT_VALID.
                        Debug.Fail("Unknown type " + response);
                        return NOT_VALID;
                }
            }

            /// <summary>
            /// Gets status message response value.
            /// </summary>
            public JalneMex.CyAutoStsMsgResponse StsMsgResponse { get; private set; }

            /// <summary>
            /// Private, so only the static instances exist and results can be compared by
            /// reference.
            /// </summary>
            private CyDialogResult(JalneMex.CyAutoStsMsgResponse msgResponse)
            {
                StsMsgResponse = msgResponse;
            }

            /// <summary>
            /// Status message response of OK was encountered.
            /// </summary>
            public static readonly CyDialogResult OK = new CyDialogResult(JalneMex.CyAutoStsMsgResponse.OK);
            /// <summary>
            /// Status message response of CANCEL was encountered.
            /// </summary>
            public static readonly CyDialogResult CANCEL = new CyDialogResult(JalneMex.CyAutoStsMsgResponse.CANCEL);
            /// <summary>
            /// Status message response of YES was encountered.
            /// </summary>
            public static readonly CyDialogResult YES = new CyDialogResult(JalneMex.CyAutoStsMsgResponse.YES);
            /// <summary>
            /// Status message response of NO was encountered.
            /// </summary>
            public static readonly CyDialogResult NO = new CyDialogResult(JalneMex.CyAutoStsMsgResponse.NO);
            /// <summary>
            /// Status message response of NOT_DISPLAYED was encountered.
            /// </summary>
            public static readonly CyDialogResult NOT_DISPLAYED = new CyDialogResult(JalneMex.CyAutoStsMsgResponse.NOT_DISPLAYED);
            /// <summary>
            /// Status message response of USER_NOT_PROMPTED was encountered.
            /// </summary>
            public static readonly CyDialogResult USER_NOT_PROMPTED = new CyDialogResult(JalneMex.CyAutoStsMsgResponse.USER_NOT_PROMPTED);
            /// <summary>
            /// Status message response of RETRY was encountered.
            /// </summary>
            public static readonly CyDialogResult RETRY = new CyDialogResult(JalneMex.CyAutoStsMsgResponse.RETRY);
            /// <summary>
            /// Status message response of NONE was encountered.
            /// </summary>
            public static readonly CyDialogResult NONE = new CyDialogResult(JalneMex.CyAutoStsMsgResponse.NONE);
            /// <summary>
            /// Status message response of NOT_VALID was encountered.
            /// </summary>
            public static readonly CyDialogResult NOT_VALID = new CyDialogResult(JalneMex.CyAutoStsMsgResponse.NOT_VALID);
        }

    }
#pragma warning restore 1591
}
