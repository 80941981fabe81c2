/*
 * Groups status messages into notice masters keyed by KeyText, queues masters that report changes,
 * and on Display sends the newly shown and withdrawn masters to the owning CyStsMsgMgr in one
 * batch. Messages enter and leave through pvt_JoinMaster and pvt_LeaveMaster, and masters queue
 * themselves through pvt_Dirty. The public methods take the message manager's lock, which this
 * class borrows rather than owns.
 */
using System.Collections.Generic;

using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Base
{
    public class CyStsMsgNoticeMgr
    {
        /// <summary>
        /// Shared with the message manager so notices and messages go through one lock; the pvt_
        /// methods take no lock themselves.
        /// </summary>
        internal object Lock { get { return m_msgMgr.Lock; } }

        Dictionary<string, CyStsMsgNoticeMaster> m_masters;
        CyStsMsgMgr m_msgMgr;
        /// <summary>
        /// Masters waiting for the next Display; pvt_Dirty adds without checking, so one master can
        /// be queued more than once.
        /// </summary>
        List<CyStsMsgNoticeMaster> m_dirty;
        /// <summary>
        /// Set only at construction and read by other classes through FlowThroughOn.
        /// </summary>
        bool m_flow;
        internal bool FlowThroughOn { get { return m_flow;} }
        
        public CyStsMsgNoticeMgr(CyStsMsgMgr msgMgr)
            : this(msgMgr, false) { }

        public CyStsMsgNoticeMgr(CyStsMsgMgr msgMgr, bool flow)
        {
            m_msgMgr = msgMgr;
            m_masters = new Dictionary<string,CyStsMsgNoticeMaster>();
            m_dirty = new List<CyStsMsgNoticeMaster>();
            m_flow = flow;
        }

        internal void pvt_Dirty(CyStsMsgNoticeMaster m)
        { 
            m_dirty.Add(m);
        }

        internal void pvt_JoinMaster(CyStsMsg n)
        {
            CyStsMsgNoticeMaster m;
            if (m_masters.ContainsKey(n.KeyText))
            {
                m = m_masters[n.KeyText];
            }
            else
            {
                m = new CyStsMsgNoticeMaster(n, this);
                m_masters[n.KeyText] = m;
            }

            // Join may return a different master to stand for this key; when it does, that one
            // replaces the entry so later lookups reach it.
            CyStsMsgNoticeMaster m2 = m.Join(n);

            if (m2 != null)
            { 
                m_masters[n.KeyText] = m2;
            }
        }

        internal void pvt_LeaveMaster(CyStsMsg n)
        {
            // Starts from the master the message already points to, not a dictionary lookup, then
            // stores any replacement under the message's key.
            CyStsMsgNoticeMaster m = n.Master;
            CyStsMsgNoticeMaster m2 = m.Leave(n);

            if (m2 != null)
            {
                m_masters[n.KeyText] = m2;
            }
        }

        public void Display(CyStsMsgNoticeReason reason, bool giveFocus)
        {
            lock (Lock)
            {
                 LockedDisplay(reason); 
            }

            // Focus is requested after the lock is released.
            if (giveFocus)
            {
                m_msgMgr.FocusDisplay();
            } 
        }
        
        protected void LockedDisplay(CyStsMsgNoticeReason reason)
        {
            List<CyStsMsg> added = new List<CyStsMsg>();
            List<CyStsMsg> removed = new List<CyStsMsg>();
            List<CyStsMsgNoticeMaster> stillDirty = new List<CyStsMsgNoticeMaster>();
            bool dirty;
            
            // An unpublished master whose children match no part of the reason but whose RCount is
            // above zero stays queued for a later Display; every other entry leaves the queue
            // after this pass.
            foreach (CyStsMsgNoticeMaster m in m_dirty)
            {
                dirty = false;
                foreach (CyStsMsg child in m.Children)
                {
                    if (child.ReasonsQuery(reason))
                    {
                        dirty = true;
                        break;
                    }
                }

                if (!dirty && !m.IsPublished && m.RCount > 0)
                {
                    stillDirty.Add(m);
                }

                // Publishing recomputes NoLog: it becomes true if any child has NoLog set, so
                // children with false and true give true.
                if (dirty && !m.IsPublished)
                {
                    m.NoLog = false;
                    foreach (CyStsMsg child in m.Children)
                    {
                        if (child.NoLog)
                        {
                            m.NoLog = true;
                            break;
                        }
                    }
                    added.Add((CyStsMsg)m);
                    m.IsPublished = true;
                }
                // Checked after the publish step, so a master published in this pass with RCount
                // at zero or below lands in both lists.
                if (m.RCount <= 0 && m.IsPublished)
                {
                    removed.Add((CyStsMsg)m);
                    m.IsPublished = false;
                }
            }

            m_dirty = stillDirty;



            // UpdateNotices runs only when something changed, and before any master is dropped
            // from the dictionary.
            if (added.Count > 0 || removed.Count > 0)
            {
                m_msgMgr.UpdateNotices(added, removed);
            }
            CyStsMsgNoticeMaster m2;
            List<string> removeIds = new List<string>();
            foreach (CyStsMsg n in removed)
            {
                m2 = n as CyStsMsgNoticeMaster;
                // A master is dropped only if it has no children and is still the entry for its
                // key, so a replacement installed by Join or Leave under that key survives.
                if (m2.Children.Count == 0 && m2 == m_masters[m2.KeyText])
                {
                    removeIds.Add(n.KeyText);
                }
            }
            foreach (string keyText in removeIds)
            {
                m_masters.Remove(keyText);
            }

        }

        public void RetractAll(CyStsMsgNoticeReason reason)
        {
            lock (Lock)
            {

                LockedRetractAll(reason);
            }
        }

        protected void LockedRetractAll(CyStsMsgNoticeReason reason)
        {
            List<CyStsMsgNoticeMaster> repl = new List<CyStsMsgNoticeMaster>();
            CyStsMsgNoticeMaster r;
            foreach (CyStsMsgNoticeMaster m in m_masters.Values)
            {
                r = m.RetractReason(reason);
                if (r != null)
                {
                    repl.Add(r);
                }
            }

            // Replacements are written after the loop because assigning into m_masters while
            // enumerating its Values would throw InvalidOperationException.
            foreach (CyStsMsgNoticeMaster r2 in repl)
            {
                m_masters[r2.KeyText] = r2;
            }
        }

        public void GlobalPurge(IEnumerable<CyDocLoc> srcs, object agent)
        {
            lock (Lock)
            {
                foreach (CyStsMsgNoticeMaster m in m_masters.Values)
                {
                    if (CyStsMsgNoticePurgeMatcher.Match(srcs, agent, m, null))
                    {
                        // Matching masters are emptied but stay in m_masters.
                        m.Clear();
                    }
                }
            }
        }

        public CyHashSet<string> GetMessageIds(CyStsMsgNoticeReason reason)
        {
            lock (Lock)
            {
                return LockedGetMessageIds(reason);
            }
        }
        
        protected CyHashSet<string> LockedGetMessageIds(CyStsMsgNoticeReason reason)
        {
            CyHashSet<string> ids = new CyHashSet<string>();
            foreach (CyStsMsgNoticeMaster m in m_masters.Values)
            {
                if (m.Children.Count > 0)
                {
                    // Only the first child's reasons decide whether the ids of all of that
                    // master's children are added; masters without children are skipped.
                    if (m.Children[0].ReasonsQuery(reason))
                    {
                        foreach (CyStsMsg c in m.Children)
                        {
                            ids.Add(c.MsgIdDisplayString);
                        }
                    }
                }
            }
            return ids;
        }
    }
}
