using System;
using System.Windows.Forms;
using System.Collections.Generic;
using NorleNo.Common.Base;

namespace NorleNo.Framework
{
    /// <summary>
    /// Status message display that writes to an output pane, keeping only messages within its
    /// verbosity level.
    /// </summary>
    public class CyStsMsgDispOutputLog : CyStsMsgDisp, IDisposable
    {
        private readonly CyOutputWindowPane m_log;
        private readonly CyStsMsgLevel m_level;

        public CyOutputWindowPane Log { get { return m_log; } }
        public CyStsMsgLevel Level { get { return m_level; } }

        /// <summary>
        /// Uses LEVEL_9 as the verbosity level.
        /// </summary>
        public CyStsMsgDispOutputLog(CyOutputWindowPane log)
            : this(log, CyStsMsgLevel.LEVEL_9)
        {
        }

        public CyStsMsgDispOutputLog(CyOutputWindowPane log, CyStsMsgLevel level)
        {
            m_log = log;
            m_level = level;
        }

        public override void StartAutoScroll()
        {
            m_log.StartAutoScroll();
        }

        /// <summary>
        /// Display message in the output log
        /// </summary>
        /// <param name="msgMgr">the root message manager</param>
        /// <param name="module">name of module that read message</param>
        /// <param name="msg">message being displayed</param>
        /// <param name="msgSummary">summary of the message</param>
        /// <param name="msgDesc">description of message</param>
        public override CyDialogResult DisplayMsg(CyStsMsgMgr msgMgr, string module, CyStsMsg msg, string msgSummary, string msgDesc)
        {
            // Writes only the message type and summary, with no locations, and answers with the
            // default result without asking the user. The level filter in Write is not applied
            // here.
            m_log.WriteMethod(CyStsMsg.GetLocalizedType(msg.MsgType)+": " + msgSummary+ Environment.NewLine, null);
            return msg.DefaultResult;
        }

        /// <summary>
        /// Update the notice display with additions to and removals from the list of notices
        /// </summary>
        /// <param name="add">list of notices added to the list</param>
        /// <param name="remove">list of notices removed from the list</param>
        public override void UpdateNotices(IEnumerable<CyStsMsg> add, IEnumerable<CyStsMsg> remove)
        {
        }

        /// <summary>
        /// Write formatted message to log if its verbosity level is within the log's level
        /// </summary>
        /// <param name="msg">message to write</param>
        /// <param name="level">verbosity level needed to see this message</param>
        /// <param name="locs">text locations described by this message</param>
        public override void Write(string msg, CyStsMsgLevel level, IEnumerable<CyDocLoc> locs)
        {
            // A message is shown when its level is at or below this display's level. Higher levels
            // are dropped.
            if (level <= m_level)
            {
                m_log.WriteMethod(msg, locs);
            }
        }

        /// <summary>
        /// The output pane dosn't redirect messages beacuse it is a redirect point for messages
        /// </summary>
        public override IEnumerable<ICyStsMsgDisp> Displays
        {
            // A new empty list is returned on every call.
            get { return new List<ICyStsMsgDisp>(); }
        }

        /// <summary>
        /// Dispose of log object.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose of unmanged resources.
        /// </summary>
        /// <param name="disposing">false if in non-deterministic GC</param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Disposes the pane it was given. The pane cannot be used after this display is
                // disposed.
                m_log.Dispose();
            }
        }

        ~CyStsMsgDispOutputLog()
        {
            // The finalizer path does nothing, because the pane is a managed object.
            Dispose(false);
        }
    }
}
