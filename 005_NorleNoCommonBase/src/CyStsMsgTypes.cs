/*
 * Enumerations for status messages, covering arbitration, format, level, notice reason, status,
 * type and visibility. The file also has the interface of a display that shows a message, writes
 * text at a level, updates notices and can contain further displays.
 */
using System;
using System.Collections.Generic;

namespace NorleNo.Common.Base
{
    // ------------------------------------------------------------------------
    public enum CyMessageArbitrationOption
    {
        AllowOne,
        AllowMany,
        ExpectOne,
        ExpectAtLeastOne,
    }

    // ------------------------------------------------------------------------
    public enum CyStsMsgFormat
    {
        FILE_LINE_OFFSET = 0,
        FILE_LINE = 1,
        FILE = 2,
        APPLICATION = 3,
        PLAIN = 4,
        /// <summary>
        /// NOT_VALID is -1 here and in the other message enums, outside the range of real values
        /// and distinct from the zero member.
        /// </summary>
        NOT_VALID = -1,
    }

    // ------------------------------------------------------------------------
    public enum CyStsMsgLevel
    {
        LEVEL_0 = 0,
        LEVEL_1 = 1,
        LEVEL_2 = 2,
        LEVEL_3 = 3,
        LEVEL_4 = 4,
        LEVEL_5 = 5,
        LEVEL_6 = 6,
        LEVEL_7 = 7,
        LEVEL_8 = 8,
        LEVEL_9 = 9,
        NOT_VALID = -1,
    }

    // ------------------------------------------------------------------------
    [Flags]
    public enum CyStsMsgNoticeReason
    {
        /// <summary>
        /// All is 191 = 1+2+4+8+16+32+128; BGE_MGMT (64) is not included in it.
        /// </summary>
        GDE = 1,
        Build = 2,
        BGE = 4,
        DWR = 8,
        Flow = 16,
        AutoDevSel = 32,
        BGE_MGMT = 64,
        PinGuidance = 128,
        All = 191,
    }

    // ------------------------------------------------------------------------
    public enum CyStsMsgStatus
    {
        ACTIVE = 0,
        DEPRECATED = 1,
        REMOVED = 2,
        NOT_VALID = -1,
    }

    // ------------------------------------------------------------------------
    public enum CyStsMsgType
    {
        NONE = 0,
        ERROR = 1,
        WARNING = 2,
        INFORMATION = 4,
        DEBUG = 8,
        LOG = 16,
        /// <summary>
        /// ALL is 31 = 1+2+4+8+16, the sum of every type bit. The enum lacks the Flags attribute,
        /// so ToString prints a combination as a number.
        /// </summary>
        ALL = 31,
        NOT_VALID = -1,
    }

    // ------------------------------------------------------------------------
    public enum CyStsMsgVisibilty
    {
        PUB = 0,
        INTERNAL = 1,
        NOT_VALID = -1,
    }

    // ------------------------------------------------------------------------
    // A display that shows status messages to the user
    // ------------------------------------------------------------------------
    public interface ICyStsMsgDisp
    {
        CyStsMsgDisp.CyUserResponseMode ResponseMode
        {
            get;
            set;
        }

        /// <summary>
        /// A display can contain further displays, enumerated through Displays.
        /// </summary>
        IEnumerable<ICyStsMsgDisp> Displays
        {
            get;
        }

        CyStsMsgMgr Owner
        {
            get;
            set;
        }

        /// <summary>
        /// Takes the manager, the module name, the message and its summary and description text,
        /// and returns a CyDialogResult.
        /// </summary>
        CyStsMsgDisp.CyDialogResult DisplayMsg(CyStsMsgMgr msgMgr, string module, CyStsMsg msg, string msgSummary, string msgDesc);
        void Write(string msg, CyStsMsgLevel level);
        void UpdateNotices(IEnumerable<CyStsMsg> add, IEnumerable<CyStsMsg> remove);
        void FocusDisplay();
        void RefreshDisplay();
    }
}
