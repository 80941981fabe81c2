/*
 * Holds one status message: its identity (module, id, project), display texts, button override
 * texts, type, level and other state enums, plus the document locations it refers to. Assigning
 * Locs sorts the locations by URI and rebuilds both a concatenated key text and a lookup used by
 * ContainsLoc; KeyText joins module, id, summary, that location text and the project id into one
 * string. A notice also tracks a reason set, and clearing its last reason makes it leave its
 * master through the notice set's manager. Formatting properties turn the locations into file
 * lists and printable notices.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Diagnostics;

namespace NorleNo.Common.Base
{
    [DebuggerDisplay("KeyText={KeyText}")]
    public class CyStsMsg
    {
        private Guid? m_projectId = null;
        public Guid? ProjectId
        {
            get { return m_projectId; }
            set { m_projectId = value; }
        }

        private string m_msgModule = null;
        public string MsgModule
        {
            get { return m_msgModule; }
            set { m_msgModule = value; }
        }

        private string m_msgId = null;
        public string MsgId
        {
            get { return m_msgId; }
            set { m_msgId = value; }
        }

        /// <summary>
        /// The message identifier for displaying to the end user.
        /// </summary>
        /// <returns>
        /// A text string representation of the form:
        ///   [Module-name] + '.' + [Msg-ID]
        /// For example:
        ///   PrivoNo4.0123
        ///   UserModules.xyz
        /// </returns>
        public string MsgIdDisplayString
        {
            // Assumes module and id are set; the constructors initialise both to empty strings,
            // which yields just ".".
            get { return MsgModule + "." + MsgId; }
        }

        private string m_alias = null;
        public string Alias
        {
            get { return m_alias; }
            set { m_alias = value; }
        }

        private bool m_notice;
        public bool Notice
        {
            get { return m_notice; }
            set { m_notice = value; }
        }

        private string m_msgDisp = null;
        public string MsgDisp
        {
            get { return m_msgDisp; }
            set { m_msgDisp = value; }
        }

        private string m_msgSummary = null;
        public string MsgSummary
        {
            get { return m_msgSummary; }
            set { m_msgSummary = value; }
        }

        private string m_msgDesc = null;
        public string MsgDesc
        {
            get { return m_msgDesc; }
            set { m_msgDesc = value; }
        }

        private CyStsMsgFormat m_msgFmt;
        public CyStsMsgFormat MsgFmt
        {
            get { return m_msgFmt; }
            set { m_msgFmt = value; }
        }

        private CyStsMsgResult m_result;
        public CyStsMsgResult MsgResult
        {
            get { return m_result; }
            set { m_result = value; }
        }

        private string m_msgOkBtnOverrideText = null;
        public string MsgOkBtnOverrideText
        {
            get { return m_msgOkBtnOverrideText; }
            set { m_msgOkBtnOverrideText = value; }
        }

        private string m_msgCancelBtnOverrideText = null;
        public string MsgCancelBtnOverrideText
        {
            get { return m_msgCancelBtnOverrideText; }
            set { m_msgCancelBtnOverrideText = value; }
        }

        private string m_msgYesBtnOverrideText = null;
        public string MsgYesBtnOverrideText
        {
            get { return m_msgYesBtnOverrideText; }
            set { m_msgYesBtnOverrideText = value; }
        }

        private string m_msgNoBtnOverrideText = null;
        public string MsgNoBtnOverrideText
        {
            get { return m_msgNoBtnOverrideText; }
            set { m_msgNoBtnOverrideText = value; }
        }

        private string m_msgRetryBtnOverrideText = null;
        public string MsgRetryBtnOverrideText
        {
            get { return m_msgRetryBtnOverrideText; }
            set { m_msgRetryBtnOverrideText = value; }
        }

        private CyStsMsgType m_type;
        public CyStsMsgType MsgType
        {
            get { return m_type; }
            set { m_type = value; }
        }

        private CyStsMsgVisibilty m_visibility;
        public CyStsMsgVisibilty MsgVisibility
        {
            get { return m_visibility; }
            set { m_visibility = value; }
        }

        private CyStsMsgStatus m_status;
        public CyStsMsgStatus MsgStatus
        {
            get { return m_status; }
            set { m_status = value; }
        }

        private CyStsMsgLevel m_level;
        public CyStsMsgLevel MsgLevel
        {
            get { return m_level; }
            set { m_level = value; }
        }

        private string m_custUI = null;
        public string CustUI
        {
            get { return m_custUI; }
            set { m_custUI = value; }
        }

        /// <summary>
        /// Sorts the assigned list in place, so the caller's list is reordered too. The key text
        /// and ContainsLoc lookup are rebuilt only here, so changes made to the list after
        /// assignment are not reflected until Locs is assigned again.
        /// </summary>
        private List<CyDocLoc> m_locs = null;
        public List<CyDocLoc> Locs
        {
            get { return m_locs; }
            set
            {
                m_locs = value;
                if (m_locs != null)
                {
                    m_locs.Sort(
                        delegate(CyDocLoc l1, CyDocLoc l2) 
                        {
                            // This is going to be used to generate a key string,
                            // so sorting by URI just makes sense.
                            return l1.URI.CompareTo(l2.URI);
                        }
                    );
                }
                LocKeyText = GenerateDocLocKeyText(Locs);
            }
        }
        /// <summary>
        /// Set of the current locations, used only for membership tests in ContainsLoc; the stored
        /// value is always 0.
        /// </summary>
        private IDictionary<CyDocLoc, Int32> m_docLocLookup = new Dictionary<CyDocLoc, Int32>();

        /// <summary>
        /// The agent associated with this status.
        /// </summary>
        private object m_agent = null;
        /// <summary>
        /// Read by anyone, but only code in the same assembly may set it.
        /// </summary>
        public virtual object Agent { get { return m_agent; } internal set { m_agent = value; } }

        private Dictionary<string, object> m_tags;
        public Dictionary<string, object> Tags { get { return m_tags; } }

        private bool m_noLog = false;
        public bool NoLog { get { return m_noLog; } set { m_noLog = value; } }

        private bool m_isPublished = false;
        internal bool IsPublished {
            get { return m_isPublished; }
            set { m_isPublished = value; }
        }

        /// <summary>
        /// Reasons for which this notice is currently asserted; see ReasonsClear for what happens
        /// when it empties.
        /// </summary>
        private CyStsMsgNoticeReasonSet m_reasons;
        public int ReasonsCount { get { return m_reasons.Count; } }
        public bool ReasonsEmpty { get { return m_reasons.Empty; } }

        private CyStsMsgNoticeMaster m_master = null;
        internal CyStsMsgNoticeMaster Master { get { return m_master; } set { m_master = value; } }

        private CyStsMsgNoticeSet m_noticeSet = null;
        internal CyStsMsgNoticeSet NoticeSet { get { return m_noticeSet; } set { m_noticeSet = value; } }

        /// <summary>
        /// Concatenates the parts with no separators, skipping the location text when there are no
        /// locations and adding an empty string when there is no project id. Example: module "M",
        /// id "12", summary "S", locations with URIs "a" and "b", no project: "M12Sab".
        /// </summary>
        public string KeyText
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(m_msgModule);
                sb.Append(m_msgId);
                sb.Append(m_msgSummary);
                if (LocKeyText != null)
                {
                    sb.Append(LocKeyText);
                }
                string projectId = ProjectId.HasValue ? ProjectId.Value.ToString() : string.Empty;
                sb.Append(projectId);

                return sb.ToString();
            }
        }

        private string m_locKeyText = null;
        private string LocKeyText { get { return m_locKeyText; } set { m_locKeyText = value; } }

        /// <summary>
        /// Reduces each location to its file name, keeps the first of each duplicate and returns
        /// them sorted and comma-joined. Example: paths ending in "a.c", "a.c" and "b.h" give "a.c,
        /// b.h".
        /// </summary>
        public string FileNames
        {
            get
            {
                Dictionary<string, bool> files = new Dictionary<string, bool>(); // for efficiency of duplicate check
                List<string> flist = new List<string>();
                string file;
                foreach (CyDocLoc loc in Locs)
                {
                    file = string.Empty;
                    // A path that Path.GetFileName rejects leaves the entry as an empty string
                    // rather than ending the loop; it is still listed once.
                    try
                    {
                        file = System.IO.Path.GetFileName(loc.FileName);
                    }
                    catch (System.Exception ex)
                    {
                        ex.GetType(); // do nothing but prevent compile warning
                    }

                    if (!files.ContainsKey(file))
                    {
                        files[file] = true;
                        flist.Add(file);
                    }
                }
                flist.Sort();
                return string.Join(", ", flist.ToArray());
            }
        }

        public string LocsString
        {
            get
            {
                List<string> strs = new List<string>();
                foreach (CyDocLoc loc in Locs)
                {
                    strs.Add(loc.HumanReadable);
                }
                return string.Join(", ", strs.ToArray());
            }
        }

        public string PrettyNotice
        {
            get
            {
                List<string> locsStr = new List<string>();
                foreach (CyDocLoc loc in Locs)
                {
                    locsStr.Add(
                        string.Format(" * {0} ({1})\n", loc.FileName, loc.HumanReadable)
                    );
                }
                return string.Format("{0}: {1}: {2}\n{3}",
                        this.MsgIdDisplayString,
                        this.MsgType.ToString().ToLower(),
                        this.MsgSummary,
                        string.Join("", locsStr.ToArray()));
            }
        }

        /// <summary>
        /// The result used when none of the message result types is specified.
        /// </summary>
        public CyStsMsgDisp.CyDialogResult DefaultResult
        {
            // Always reports NOT_VALID.
            get
            {
                CyStsMsgDisp.CyDialogResult result = CyStsMsgDisp.CyDialogResult.NOT_VALID;
                return result;
            }
        }

        /// <summary>
        /// Rebuilds the lookup and returns the location URIs joined with no separator, in the order
        /// given, which the Locs setter has already sorted; returns null for a null list so KeyText
        /// leaves the part out.
        /// </summary>
        private string GenerateDocLocKeyText(IEnumerable<CyDocLoc> locs)
        {
            m_docLocLookup.Clear();
            if(locs != null)
            {
                StringBuilder sb = new StringBuilder();
                foreach (CyDocLoc loc in locs)
                {
                    m_docLocLookup[loc] = 0;
                    sb.Append(loc.URI);
                }
                return sb.ToString();
            }
            return null;
        }

        /// <summary>
        /// Setting a reason does not touch the master; only the clearing methods check whether to
        /// leave it.
        /// </summary>
        public void ReasonsSet(CyStsMsgNoticeReason reason)
        {
            m_reasons.Set(reason);
        }

        public bool ReasonsQuery(CyStsMsgNoticeReason reason)
        {
            return m_reasons.Query(reason);
        }

        public void ReasonsClear(CyStsMsgNoticeReason reason)
        {
            m_reasons.Clear(reason);
            CheckForLeaveMaster();
        }

        public void ReasonsClear()
        {
            m_reasons.Clear();
            CheckForLeaveMaster();
        }

        /// <summary>
        /// Leaves the master only when this is a notice that has a master, has no reasons left and
        /// is attached to a notice set that has a manager.
        /// </summary>
        private void CheckForLeaveMaster()
        {
            // if we're a notice that was previously asserted, and is now cleared, leave the master, if any
            if (Notice
                && Master != null
                && m_reasons.Empty
                && NoticeSet != null
                && NoticeSet.NoticeMgr != null)
            {
                NoticeSet.NoticeMgr.pvt_LeaveMaster(this);
            }
        }

        /// <summary>
        /// Uses CyDocLoc's equality and hash code, so a different object that compares equal to a
        /// stored location also matches.
        /// </summary>
        public bool ContainsLoc(CyDocLoc loc)
        {
            return m_docLocLookup.ContainsKey(loc);
        }

        /// <summary>
        /// Status object constructor.
        /// </summary>
        public CyStsMsg()
        {
            // Initialize defaults
            m_level = CyStsMsgLevel.NOT_VALID;
            // Every enum starts at NOT_VALID and strings at empty, except CustUI, which stays
            // null; with Locs null there is no location key text.
            m_msgFmt = CyStsMsgFormat.NOT_VALID;
            m_result = CyStsMsgResult.NOT_VALID;
            m_status = CyStsMsgStatus.NOT_VALID;
            m_type = CyStsMsgType.NOT_VALID;
            m_visibility = CyStsMsgVisibilty.NOT_VALID;
            m_msgModule = "";
            m_msgId = "";
            m_alias = "";
            m_custUI = null;
            m_locs = null;
            m_agent = null;
            m_tags = new Dictionary<string, object>();
            m_isPublished = false;
            m_reasons = new CyStsMsgNoticeReasonSet();
            m_master = null;
            m_noticeSet = null;
            m_notice = false;
            m_msgSummary = "";
            m_msgDesc = "";
            m_msgDisp = "";
            ProjectId = null;
        }

        /// <summary>
        /// Copies the location list and assigns it through Locs, so the copy gets its own sorted
        /// list, key text and lookup. Tags are copied into a new dictionary but its values are
        /// shared. The published flag, reasons and master start fresh rather than being copied.
        /// </summary>
        public CyStsMsg(CyStsMsg other)
        {
            m_level = other.m_level;
            m_msgFmt = other.m_msgFmt;
            m_result = other.m_result;
            m_status = other.m_status;
            m_type = other.m_type;
            m_visibility = other.m_visibility;
            m_msgModule = other.m_msgModule;
            m_msgId = other.m_msgId;
            m_alias = other.m_alias;
            m_custUI = other.m_custUI;
            // Going through the setter, not the field, is what rebuilds LocKeyText and the lookup
            // for the copy.
            Locs = other.m_locs != null ? new List<CyDocLoc>(other.m_locs) : null;
            m_agent = other.m_agent;
            m_tags = new Dictionary<string, object>(other.m_tags);
            m_isPublished = false;
            m_reasons = new CyStsMsgNoticeReasonSet();
            m_master = null;
            m_notice = other.m_notice;
            m_msgSummary = other.m_msgSummary;
            m_msgDesc = other.m_msgDesc;
            m_msgDisp = other.m_msgDisp;
            ProjectId = other.ProjectId;
        }

        /// <summary>
        /// The five known types map to resource strings; any other value, including NOT_VALID,
        /// falls back to the enum member's name.
        /// </summary>
        public static string GetLocalizedType(CyStsMsgType type)
        {
            switch (type)
            {
                case CyStsMsgType.ERROR:
                    return Base.MiroVikResources.error;

                case CyStsMsgType.WARNING:
                    return Base.MiroVikResources.warning;

                case CyStsMsgType.INFORMATION:
                    return Base.MiroVikResources.info;

                case CyStsMsgType.DEBUG:
                    return Base.MiroVikResources.debug;

                case CyStsMsgType.LOG:
                    return Base.MiroVikResources.log;

                default:
                    return type.ToString();
            }
        }
    }
}
