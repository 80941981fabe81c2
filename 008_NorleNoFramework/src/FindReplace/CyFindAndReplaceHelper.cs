using System;
using System.Text.RegularExpressions;
using NorleNo.Common.Base;

namespace NorleNo.Framework.FindReplace {
    /// <summary>
    /// The operation asked of the find and replace engine.
    /// </summary>
    public enum CyFindReplaceOperation {
        FIND_NEXT,
        REPLACE,
        FIND_ALL,
        REPLACE_ALL,
        BOOKMARK_ALL,
        SKIP_FILE,
    }

    /// <summary>
    /// Bit flags that can be combined, for example MATCH_CASE | MATCH_WHOLE_WORD == 0x03.
    /// </summary>
    [Flags]
    public enum CyFindReplaceSearchOptions {
        NONE                  = 0,
        MATCH_CASE            = 0x01, // Match Case
        MATCH_WHOLE_WORD      = 0x02, // Match whole word
        SEARCH_HIDDEN_TEXT    = 0x04, // Search collapsed text
        /// <summary>
        /// This bit and the next only describe the search; they do not change the matching itself.
        /// </summary>
        SEARCH_BACKWARDS      = 0x08, // Information purpose only
        SEARCH_SUB_FOLDERS    = 0x10, // Information purpose only
    }

    public enum CyFindReplaceState {
        FIND,           // Quick find
        REPLACE,        // Quick replace
        FIND_IN_FILES,  // Find in files
        REPLACE_IN_FILES// Replace in files
    }

    /// <summary>
    /// How the search text is read: as literal text, with wildcards, or as a regular expression.
    /// </summary>
    public enum CyFindReplaceUseType {
        LITERAL,    // Normal search & replace
        WILDCARD,
        REGEX,
    }

    /// <summary>
    /// Bit flags; which results window is used comes from the first two bits.
    /// </summary>
    [Flags]
    public enum CyFindReplaceResultOptions {
        NONE                                 = 0,
        RESULT_WINDOW_1                      = 0x01,
        RESULT_WINDOW_2                      = 0x02,
        FILE_NAMES_ONLY                      = 0x04,
        OPEN_MODIFIED_FILES_AFTER_REPLACE_ALL= 0x08,
    }
}
