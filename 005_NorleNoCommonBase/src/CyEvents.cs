/*
 * Holds three small helpers for the base library. CyValueEventArgs carries one value fixed at
 * construction. CyThreadSynchronizer forwards every ISynchronizeInvoke call to the synchronizer it
 * wraps, such as a control, so work can be marshalled to that object's thread.
 * CyStsMsgNoticeLogger acts as a status-message display that shows nothing itself; it writes added
 * and removed notices as lines to the CyStsMsgMgr it was built with.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace NorleNo.Common.Base
{
	public class CyValueEventArgs<T> : EventArgs
	{
		private T m_value;
		public T Value
		{
			get
			{
				return m_value;
			}
		}

		public CyValueEventArgs (T value)
		{
			m_value = value;
		}
	}

    /// <summary>
    /// This class is meant to be used anywhere where we need to invoke code on the same thread
    /// as the control.
    /// </summary>
    public class CyThreadSynchronizer : ISynchronizeInvoke
    {
        private ISynchronizeInvoke m_synchronizer;

        // should return true if current thread != thread.
        public bool InvokeRequired
        {
            get
            {
                // With no synchronizer wrapped this reports false, so callers run the delegate
                // directly on the current thread.
                return null != m_synchronizer && m_synchronizer.InvokeRequired;
            }
        }

        public CyThreadSynchronizer(ISynchronizeInvoke synchronizer)
        {
            m_synchronizer = synchronizer;
        }

        public void AsyncInvoke(Delegate method, params object[] args)
        {
            // The IAsyncResult is dropped, so the call cannot be followed by EndInvoke.
            m_synchronizer.BeginInvoke(method, args);
        }

        public IAsyncResult BeginInvoke(Delegate method, object[] args)
        {
            return m_synchronizer.BeginInvoke(method, args);
        }

        public object EndInvoke(IAsyncResult result)
        {
            return m_synchronizer.EndInvoke(result);
        }

        public object Invoke(Delegate method, object[] args)
        {
            return m_synchronizer.Invoke(method, args);
        }
    }

    /// <summary>
    /// Mainly a logger.  Adds/removes are recorded.
    /// </summary>
    public class CyStsMsgNoticeLogger : CyStsMsgDisp
    {
        private CyStsMsgMgr m_output;
        protected CyStsMsgMgr Output
        {
            get
            {
                return m_output;
            }
        }

        public override IEnumerable<ICyStsMsgDisp> Displays
        {
            // A new empty list on each read, so this display has no child displays.
            get { return new List<ICyStsMsgDisp>(); }
        }

        public CyStsMsgNoticeLogger(CyStsMsgMgr output)
        {
            m_output = output;
        }

        public override void UpdateNotices(IEnumerable<CyStsMsg> add, IEnumerable<CyStsMsg> remove)
        {
            // Dictionary.Add throws on a repeated key, so a notice equal to an earlier one in add,
            // or in remove, stops the call before any line is written.
            Dictionary<CyStsMsg, bool> addMap = new Dictionary<CyStsMsg, bool>();
            foreach (CyStsMsg noticeToAdd in add)
            {
                addMap.Add(noticeToAdd, true);
            }
            Dictionary<CyStsMsg, bool> removeMap = new Dictionary<CyStsMsg, bool>();
            foreach (CyStsMsg noticeToRemove in remove)
            {
                removeMap.Add(noticeToRemove, true);
            }

            // Additions are logged before removals, each at LEVEL_1 as "ADD: " or "DEL: " plus
            // PrettyNotice; notices marked NoLog are skipped.
            foreach (CyStsMsg notice in add)
            {
                if (!notice.NoLog)
                {
                    m_output.WriteLine(string.Format("ADD: {0}", notice.PrettyNotice), CyStsMsgLevel.LEVEL_1);
                }
            }
            foreach (CyStsMsg notice in remove)
            {
                if (!notice.NoLog)
                {
                    m_output.WriteLine(string.Format("DEL: {0}", notice.PrettyNotice), CyStsMsgLevel.LEVEL_1);
                }
            }
        }

        public override CyDialogResult DisplayMsg(CyStsMsgMgr msgMgr, string module, CyStsMsg msg, string msgSummary, string msgDesc)
        {
            // No dialog is ever shown here.
            return CyDialogResult.NOT_DISPLAYED;
        }

        /// <summary>
        /// Plain messages are dropped; only notice changes are logged.
        /// </summary>
        public override void Write(string msg, CyStsMsgLevel level, IEnumerable<CyDocLoc> locs)
        {
        }
    }
}
