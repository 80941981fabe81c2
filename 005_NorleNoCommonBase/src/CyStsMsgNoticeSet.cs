using System.Collections.Generic;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// The notices one owner has posted, by KeyText; each inserted notice joins the master of its
    /// key in the message manager's notice manager.
    /// </summary>
    public class CyStsMsgNoticeSet
    {
        private readonly CyStsMsgMgr m_msgMgr;
        private readonly Dictionary<string, CyStsMsg> m_notices = new Dictionary<string, CyStsMsg>();

        public CyStsMsgNoticeSet(CyStsMsgMgr msgMgr)
        {
            m_msgMgr = msgMgr;
        }

        internal CyStsMsgNoticeMgr NoticeMgr
        {
            get { return m_msgMgr != null ? m_msgMgr.NoticeMgr : null; }
        }

        public IEnumerable<CyStsMsg> Notices
        {
            get { return m_notices.Values; }
        }

        /// <summary>
        /// Adds the notice, replacing one of the same key; its reasons should be set before.
        /// </summary>
        public void Insert(CyStsMsg msg)
        {
            Purge(msg.KeyText);
            msg.NoticeSet = this;
            m_notices[msg.KeyText] = msg;
            if (NoticeMgr != null)
            {
                lock (NoticeMgr.Lock)
                {
                    NoticeMgr.pvt_JoinMaster(msg);
                }
            }
        }

        /// <summary>
        /// Withdraws the notice of the given key, if any.
        /// </summary>
        public void Purge(string keyText)
        {
            CyStsMsg old;
            if (m_notices.TryGetValue(keyText, out old))
            {
                old.ReasonsClear();
                pvt_RemoveFromList(old);
            }
        }

        internal void pvt_RemoveFromList(CyStsMsg msg)
        {
            m_notices.Remove(msg.KeyText);
        }
    }
}
