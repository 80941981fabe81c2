/*
 * Parses single-line notice records of the form
 * "[Notice;type;level;disp;summ;locs;mod;id;desc;prjid;add]" into CyStsMsg objects and applies
 * them to a notice set. The display, summary, description and project id fields are Base64 UTF-8
 * text, and locations are a comma-separated list of URIs. When the add field is true the message
 * is inserted, otherwise the set purges the entry with the same key text.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace NorleNo.Common.Base
{
    public class CyStsMsgNoticeDeserializer
        {
        private CyStsMsgNoticeSet m_set;

        public CyStsMsgNoticeSet NoticeSet { get { return m_set; } }
            
        public CyStsMsgNoticeDeserializer(CyStsMsgMgr msgMgr)
            : this(new CyStsMsgNoticeSet(msgMgr))
        {
        }

        public CyStsMsgNoticeDeserializer(CyStsMsgNoticeSet set)
        {
            m_set = set;
        }

        /// <summary>
        /// No field may contain ';' and the last may not contain ']'; the pattern is anchored only
        /// at the start, so text after the closing ']' is accepted.
        /// </summary>
        private static readonly Regex m_regex = new Regex(@"^\[Notice;(?<type>[^;]*);(?<level>[^;]*);(?<disp>[^;]*);(?<summ>[^;]*);(?<locs>[^;]*);(?<mod>[^;]*);(?<id>[^;]*);(?<desc>[^;]*);(?<prjid>[^;]*);(?<add>[^\]]*)\]", RegexOptions.Compiled);

        private static string DecodeBase64(string s)
        {
            return UTF8Encoding.UTF8.GetString(Convert.FromBase64String(s));
        }

        private static List<CyDocLoc> DecodeLocs(string s)
        {
            List<CyDocLoc> list = new List<CyDocLoc>();
            // An empty locs field gives an empty list, and doubled commas such as "a,,b" yield
            // just two locations.
            var strs = s.Split(new char[]{','}, StringSplitOptions.RemoveEmptyEntries);
            foreach (string loc in strs)
            {
                list.Add(CyDocLoc.FromUri(loc));
            }
            return list;
        }

        public bool Parse(string s, Guid? projectID, out CyStsMsg newMsg)
        {
            newMsg = null;
            Match m = m_regex.Match(s);
            // Only a non-matching line returns false; a matching line with bad Base64 or an
            // unknown enum name throws instead.
            if (!m.Success)
            {
                return false;
            }


            CyStsMsg msg = new CyStsMsg();
            msg.Notice = true;
            msg.MsgId = m.Groups["id"].Value;
            msg.MsgModule = m.Groups["mod"].Value;
            msg.Locs = DecodeLocs(m.Groups["locs"].Value);
            msg.MsgDisp = DecodeBase64(m.Groups["disp"].Value);
            msg.MsgSummary = DecodeBase64(m.Groups["summ"].Value);
            msg.MsgLevel = (CyStsMsgLevel)Enum.Parse(typeof(CyStsMsgLevel), m.Groups["level"].Value);
            msg.MsgType = (CyStsMsgType)Enum.Parse(typeof(CyStsMsgType), m.Groups["type"].Value);
            msg.MsgDesc = DecodeBase64(m.Groups["desc"].Value);

            string s2 = DecodeBase64(m.Groups["prjid"].Value);
            // An empty prjid field decodes to an empty string, so the caller's projectID, possibly
            // null, is used.
            if (string.IsNullOrEmpty(s2))
            {
                msg.ProjectId = projectID;
            }
            else
            {
                msg.ProjectId = new Guid(s2);
            }

            // bool.Parse accepts "true" or "false" in any case and throws on anything else.
            bool add = bool.Parse(m.Groups["add"].Value);
            if (add)
            {
                m_set.Insert(msg);
                newMsg = msg;
            }
            else
            {
                // A removal still returns true but leaves newMsg null, so a null newMsg does not
                // mean failure.
                m_set.Purge(msg.KeyText);
            }
            return true;
        }

        public static bool IsNotice(string s)
        {
            return m_regex.IsMatch(s);
        }
        }
}
