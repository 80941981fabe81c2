/*
 * Turns status messages into one-line notice records and writes them through a CyStsMsgMgr instead
 * of showing them. Both displayed messages and notice updates go through WriteNotice, which
 * encodes each message with a flag that says whether it is being added or removed.
 * CyStsMsgNoticeMaster groups related messages as children. It keeps a total reason count and
 * reports every change to that count to its CyStsMsgNoticeMgr.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Text;

namespace NorleNo.Common.Base
{
    public class CyStsMsgNoticeSerializer : CyStsMsgDisp
    {
        private CyStsMsgMgr m_msgOut;

        /// <summary>
        /// Returns a new empty list on every call; this display has no nested displays.
        /// </summary>
        public override IEnumerable<ICyStsMsgDisp> Displays { get { return new List<ICyStsMsgDisp>(); } }
        public CyStsMsgNoticeSerializer(CyStsMsgMgr msgOut)
        {
            m_msgOut = msgOut;
        }

        //! DisplayMsg always creates a notice instead of a message, which is
        //! detected and handled in the messaging system.  We need this here to be exhaustive
        //! but do not use regular message display.
        public override CyDialogResult DisplayMsg(CyStsMsgMgr msgMgr, string module, CyStsMsg msg, string msgSummary, string msgDesc)
        {
            msg.Notice = true;
            WriteNotice(msg, true);
            return CyDialogResult.NOT_DISPLAYED;
        }

		public override void Write(string msg, CyStsMsgLevel level, IEnumerable<CyDocLoc> locs)
		{
// No-Op
		}

        /// <summary>
        /// All additions are written before any removals, each as its own record.
        /// </summary>
        public override void UpdateNotices(IEnumerable<CyStsMsg> add, IEnumerable<CyStsMsg> remove)
        {
            foreach (CyStsMsg m in add)
            {
                WriteNotice(m, true);
            }
            foreach (CyStsMsg m in remove)
            {
                WriteNotice(m, false);
            }
        }

        private void WriteNotice(CyStsMsg m, bool add)
        {
            m_msgOut.WriteLine(Encode(m, add));
        }

        private static string EncodeBase64(string s)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(s));
        }

        private static string EncodeLocs(IEnumerable<CyDocLoc> locs)
        {
            List<string> parts = new List<string>();
            foreach (CyDocLoc l in locs)
            {
                parts.Add(l.URI);
            }

            return string.Join(",", parts.ToArray());
        }

        /// <summary>
        /// Fields are separated by ';' inside brackets, in this order: type, level, display text,
        /// summary, comma-joined location URIs, module, id, description, project id, and the add
        /// flag as True or False. Free-text fields are Base64 of their UTF-8 bytes, and that
        /// alphabet contains no ';', ',' or ']', so these fields cannot break the framing. The
        /// project id field is empty when no id is set.
        /// </summary>
        private static string Encode(CyStsMsg m, bool add)
        {
            string teststr = m.ProjectId.HasValue && m.ProjectId.HasValue ? m.ProjectId.Value.ToString() : string.Empty;
            return string.Format("[Notice;{0};{1};{2};{3};{4};{5};{6};{7};{8};{9}]",
                m.MsgType,
                m.MsgLevel,
                EncodeBase64(m.MsgDisp),
                EncodeBase64(m.MsgSummary),
                EncodeLocs(m.Locs),
                m.MsgModule,
                m.MsgId,
                EncodeBase64(m.MsgDesc),
                EncodeBase64(teststr),
                add);
        }
    }

    class CyStsMsgNoticeMaster : CyStsMsg
    {
        private CyStsMsgNoticeMgr m_mgr;
        public List<CyStsMsg> Children { get { return m_children; } set { m_children = value; } }
        /// <summary>
        /// Every assignment, including the += and -= in Join and Leave, notifies the manager that
        /// this master changed.
        /// </summary>
        public int RCount { get { return m_rCount; } set { m_rCount = value; m_mgr.pvt_Dirty(this); } }
        private int m_rCount;
        private List<CyStsMsg> m_children;


        /// <summary>
        /// Reports the first child's agent, or null while there are no children.
        /// </summary>
        public override object  Agent
        {
        	get 
        	{
                if (m_children.Count > 0)
                {
                    return m_children[0].Agent;
                }
                else
                    return null;
        	}
        }

        public CyStsMsgNoticeMaster(CyStsMsg m, CyStsMsgNoticeMgr mgr)
        {
            MsgId = m.MsgId;
            MsgModule = m.MsgModule;
            MsgSummary = m.MsgSummary;
            MsgDesc = m.MsgDesc;
            MsgFmt = m.MsgFmt;
            MsgResult = m.MsgResult;
            MsgStatus = m.MsgStatus;
            MsgVisibility = m.MsgVisibility;
            MsgType = m.MsgType;
            MsgLevel = m.MsgLevel;
            // Locations are copied into a new list, so later changes to the source message's list
            // do not reach the master.
            Locs = new List<CyDocLoc>(m.Locs);
            Notice = true; // This is a notice, not a msg
            NoLog = m.NoLog;
            ProjectId = m.ProjectId;
            m_children = new List<CyStsMsg>();
            m_rCount = 0;
            m_mgr = mgr;             
        }

        public CyStsMsgNoticeMaster Join(CyStsMsg n)
        {
            Children.Add(n);
            RCount += n.ReasonsCount;
            n.Master = this;       

            return null;
        }

        public CyStsMsgNoticeMaster Leave(CyStsMsg n)
        {
            Children.Remove(n);
            RCount -= n.ReasonsCount;
            n.Master = null;
            return null;
        }

        /// <summary>
        /// Clears the reason from every child, then recomputes RCount from scratch as the sum of
        /// what remains. For example, children left with 2 and 1 reasons give 3, and the single
        /// assignment triggers one manager notification.
        /// </summary>
        public CyStsMsgNoticeMaster RetractReason(CyStsMsgNoticeReason reason)
        {
            int count = 0;
            List<CyStsMsg> msgList = new List<CyStsMsg>(m_children);

            foreach (CyStsMsg m in msgList)
            {
                m.ReasonsClear(reason);
                count += m.ReasonsCount;
            }
            RCount = count;

            return null;
        }

        public void Clear()
        {
            // Works on a snapshot, so calls made for each child cannot invalidate the enumeration
            // of m_children.
            List<CyStsMsg> children = new List<CyStsMsg>(m_children);
            foreach (CyStsMsg c in children)
            {
                c.ReasonsClear();
                c.NoticeSet.pvt_RemoveFromList(c);
                c.Master = null;
            }
            m_children.Clear();
            RCount = 0;
        }
    }
}
