using System.Collections.Generic;
using System.Globalization;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// The hub of status messages: text lines, messages and notices go to every attached display.
    /// </summary>
    public class CyStsMsgMgr
    {
        private readonly object m_lock = new object();
        private readonly List<ICyStsMsgDisp> m_displays = new List<ICyStsMsgDisp>();
        private readonly Dictionary<string, CyStsMsgMod> m_modules = new Dictionary<string, CyStsMsgMod>();
        private CyStsMsgNoticeMgr m_noticeMgr;

        /// <summary>
        /// Held while notices change and displays are updated.
        /// </summary>
        public object Lock
        {
            get { return m_lock; }
        }

        public IEnumerable<ICyStsMsgDisp> Displays
        {
            get { lock (m_lock) { return m_displays.ToArray(); } }
        }

        internal CyStsMsgNoticeMgr NoticeMgr
        {
            get
            {
                lock (m_lock)
                {
                    return m_noticeMgr ?? (m_noticeMgr = new CyStsMsgNoticeMgr(this));
                }
            }
        }

        /// <summary>
        /// Attaches a display that answers messages without asking the user.
        /// </summary>
        public void AddUnattenedDisplay(ICyStsMsgDisp disp)
        {
            disp.ResponseMode = CyStsMsgDisp.CyUserResponseMode.UNATTENDED;
            disp.Owner = this;
            lock (m_lock)
            {
                m_displays.Add(disp);
            }
        }

        /// <summary>
        /// Attaches a display that asks the user; its answer is the answer of a message.
        /// </summary>
        public void AddAttendedDisplay(ICyStsMsgDisp disp)
        {
            disp.ResponseMode = CyStsMsgDisp.CyUserResponseMode.ATTENDED;
            disp.Owner = this;
            lock (m_lock)
            {
                m_displays.Add(disp);
            }
        }

        public void RemoveUnattendedDisplay(ICyStsMsgDisp disp)
        {
            lock (m_lock)
            {
                m_displays.Remove(disp);
            }
            disp.Owner = null;
        }

        public void Write(string msg, CyStsMsgLevel level)
        {
            foreach (ICyStsMsgDisp d in Displays)
            {
                d.Write(msg, level);
            }
        }

        public void Write(string msg)
        {
            Write(msg, CyStsMsgLevel.LEVEL_0);
        }

        public void WriteLine(string msg, CyStsMsgLevel level)
        {
            Write(msg + "\n", level);
        }

        public void WriteLine(string msg)
        {
            WriteLine(msg, CyStsMsgLevel.LEVEL_0);
        }

        public void WriteLine(string fmt, params object[] args)
        {
            WriteLine(string.Format(fmt, args));
        }

        /// <summary>
        /// Hands added and removed notices to every display.
        /// </summary>
        public void UpdateNotices(IEnumerable<CyStsMsg> add, IEnumerable<CyStsMsg> remove)
        {
            foreach (ICyStsMsgDisp d in Displays)
            {
                d.UpdateNotices(add, remove);
            }
        }

        public void FocusDisplay()
        {
            foreach (ICyStsMsgDisp d in Displays)
            {
                d.FocusDisplay();
            }
        }

        private CyStsMsgMod GetModule(string module)
        {
            lock (m_lock)
            {
                CyStsMsgMod mod;
                if (!m_modules.TryGetValue(module, out mod))
                {
                    mod = new CyStsMsgMod(module);
                    m_modules.Add(module, mod);
                }
                return mod;
            }
        }

        /// <summary>
        /// The module's localized summary of the message, else the given English text.
        /// </summary>
        public string GetLocalizedSummary(string module, string msgId, string summary)
        {
            return GetModule(module).GetLocalizedSummary(msgId, CultureInfo.CurrentUICulture) ?? summary;
        }

        public string GetLocalizedDesc(string module, string msgId, string desc)
        {
            return GetModule(module).GetLocalizedDesc(msgId, CultureInfo.CurrentUICulture) ?? desc;
        }

        /// <summary>
        /// The full text of a message: "Module.Id: text", or the text alone for PLAIN. The message
        /// carries no document location, so docLoc is null.
        /// </summary>
        public string CyFormatMsg(out CyDocLoc docLoc, string module, string msgId, CyStsMsgFormat fmt, string msg)
        {
            docLoc = null;
            return fmt == CyStsMsgFormat.PLAIN ? msg : string.Format("{0}.{1}: {2}", module, msgId, msg);
        }

        /// <summary>
        /// Builds the message and offers it to every display; an attended display that shows it
        /// gives the answer, else the first display that shows it, else the message's default result.
        /// </summary>
        public CyStsMsgDisp.CyDialogResult ShowMsg(string module, string msgId, string msgFull, string msgSummary,
            string msgDesc, string custUI, CyStsMsgLevel level, CyStsMsgType type, CyStsMsgResult result, CyDocLoc docLoc)
        {
            CyStsMsg msg = new CyStsMsg();
            msg.MsgModule = module;
            msg.MsgId = msgId;
            msg.MsgDisp = msgFull;
            msg.MsgSummary = msgSummary;
            msg.MsgDesc = msgDesc;
            msg.CustUI = custUI;
            msg.MsgLevel = level;
            msg.MsgType = type;
            msg.MsgResult = result;
            msg.Locs = docLoc != null ? new List<CyDocLoc> { docLoc } : new List<CyDocLoc>();

            CyStsMsgDisp.CyDialogResult answer = null;
            foreach (ICyStsMsgDisp d in Displays)
            {
                CyStsMsgDisp.CyDialogResult r = d.DisplayMsg(this, module, msg, msgSummary, msgDesc);
                if (r != null && r != CyStsMsgDisp.CyDialogResult.NOT_DISPLAYED &&
                    (answer == null || d.ResponseMode == CyStsMsgDisp.CyUserResponseMode.ATTENDED))
                {
                    answer = r;
                }
            }
            return answer ?? msg.DefaultResult;
        }
    }
}
