/*
 * Forwards status notice changes to a notice control and runs optional caller-supplied hooks after
 * updates, on focus and on refresh. Each path moves itself onto the application's UI thread with
 * BeginInvoke when called from another thread. Direct message display and writes are ignored, and
 * the adapter reports no nested displays.
 */
using System;
using System.Collections.Generic;

namespace NorleNo.Common.Base.Controls {

    public class CyStsMsgDispNoticeAdapter : CyStsMsgDisp {

        /// <summary>
        /// May be null; Update then returns at once, and the update hook is not run either.
        /// </summary>
        private CyNoticeControl m_ctl;
        private Action m_updateHook;
        private Action m_focusHook;
        private System.Windows.Forms.MethodInvoker m_refreshHook;

        public override IEnumerable<ICyStsMsgDisp> Displays {
            get {
                // A new empty list on each call, so callers see no nested displays.
                return new List<ICyStsMsgDisp>();
            }
        }

        public CyStsMsgDispNoticeAdapter( CyNoticeControl ctl, Action uh , Action fh , System.Windows.Forms.MethodInvoker rh ) {
            m_ctl = ctl;
            m_updateHook = uh;
            m_focusHook = fh;
            m_refreshHook = rh;
        }

        public override CyStsMsgDisp.CyDialogResult DisplayMsg( CyStsMsgMgr msgMgr , string module , CyStsMsg msg , string msgSummary , string msgDesc ) {
            // Always returns NONE without showing anything.
            return CyStsMsgDisp.CyDialogResult.NONE;
        }

        public override void Write( string msg , CyStsMsgLevel level , IEnumerable<CyDocLoc> locs ) {
            //Not needed.
        }

        public override void UpdateNotices( IEnumerable<CyStsMsg> add , IEnumerable<CyStsMsg> remove ) {
            Update( add , remove );
        }

        private void Update( IEnumerable<CyStsMsg> add , IEnumerable<CyStsMsg> remove ) {
            if ( m_ctl == null ) { return; }
            CyApp app = CyApp.GetCurrentApp();
            // Off the UI thread, the method queues itself with the same arguments and returns at
            // once. The caller does not wait, so both sequences must stay valid until the queued
            // call runs.
            if ( app.InvokeRequired ) {
                app.BeginInvoke(new Action<IEnumerable<CyStsMsg>, IEnumerable<CyStsMsg>>( Update ) , add , remove );
            } else {
                // Removals run before additions, so a message found in both sequences is removed
                // and then added back.
                foreach ( CyStsMsg msg in remove ) {
                    m_ctl.Remove( msg );
                }
                m_ctl.AddRange( add );
                // The hook runs only after the control has taken in both the removals and the
                // additions.
                if ( m_updateHook != null ) { m_updateHook(); }
            }
        }

        public override void FocusDisplay() {
            DoFocusDisplay();
        }

        private void DoFocusDisplay() {
            // With no hook, nothing happens and no call is queued.
            if ( m_focusHook != null ) {
                CyApp app = CyApp.GetCurrentApp();
                if ( app.InvokeRequired ) {
                    app.BeginInvoke( new Action( DoFocusDisplay ) );
                } else {
                    m_focusHook();
                }
            }
        }

        public override void RefreshDisplay() {
            DoRefresh();
            // The hook may only be queued here, while the base refresh runs at once on the calling
            // thread.
            base.RefreshDisplay();
        }

        private void DoRefresh() {
            if ( m_refreshHook != null ) {
                CyApp app = CyApp.GetCurrentApp();
                if ( app.InvokeRequired ) {
                    app.BeginInvoke( new System.Windows.Forms.MethodInvoker( DoRefresh ) );
                } else {
                    m_refreshHook();
                }
            }
        }
    }
}
