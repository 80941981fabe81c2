/*
 * Enumerations, a delegate and constants shared across the library, with no behaviour of their
 * own. CySsModelRefreshReason is a flags type whose values combine. CyExitCode and CyHexRecordType
 * fix their numeric values explicitly; the other enums number their members from 0 in order.
 */
using System;

namespace NorleNo.Common.Base
{
    // ------------------------------------------------------------------------
    public delegate TResult CyFunc<T, TResult>(T arg);

    // ------------------------------------------------------------------------
    public enum CyAppFeatureCfg
    {
        Creator__EnableAllDevices,
        Creator__EnableAllComponents,
        USE_FULL_CATALOG,
        BTSlaveBypassAuthentication,
    }

    // ------------------------------------------------------------------------
    public enum CyCmdModifier
    {
        NONE,
        SILENT,
        IGNORE_ERR,
        ALL,
    }

    // ------------------------------------------------------------------------
    public enum CyCommentStyle
    {
        LEADING_SEMICOLON,
        LEADING_HASH,
        LEADING_DOUBLE_SLASH,
        C_STYLE,
        UNKNOWN,
    }

    // ------------------------------------------------------------------------
    public enum CyExitCode
    {
        /// <summary>
        /// The numbers are set explicitly, so reordering members does not change them; no member
        /// has the value 1.
        /// </summary>
        SUCCEEDED = 0,
        MSG_MGR_ERRORS = 2,
        EXCEPTION_THROWN = 3,
        APP_ABORTED = 4,
        ASSERT = 5,
    }

    // ------------------------------------------------------------------------
    public enum CyFileType
    {
        HEADER,
        LIBRARY,
        OBJECT,
        SOURCE_C,
        SOURCE_ASM,
        LINKER_SCRIPT,
        DOC,
        OTHER,
    }

    // ------------------------------------------------------------------------
    public enum CyHexRecordType : byte
    {
        /// <summary>
        /// The underlying type is byte and the values run 0 to 5, so a byte in that range casts
        /// straight to a member.
        /// </summary>
        DATA = 0,
        END_OF_FILE = 1,
        EXTENDED_SEGMENT_ADDRESS = 2,
        START_SEGMENT_ADDRESS = 3,
        EXTENDED_LINEAR_ADDRESS = 4,
        START_LINEAR_ADDRESS = 5,
    }

    // ------------------------------------------------------------------------
    public enum CyIncludeFileType
    {
        C,
        ASMKEIL,
        ASMGNU,
        ASMRV,
        ASMIAR,
    }

    // ------------------------------------------------------------------------
    public enum CyPrintStyleLevel
    {
        /// <summary>
        /// Members take implicit values from 0 in declaration order, so inserting one shifts every
        /// later value, including QUIET through VERBOSE_2.
        /// </summary>
        BOTTOMLINE,
        SUMMARIES,
        DETAILS,
        EVERYTHING,
        MORETHANTHAT,
        DEVICEVIEWERSTYLE,
        // The levels of the chip model's printers (part 007).
        QUIET,
        LOW,
        MED,
        HIGH,
        TERSE,
        TABULAR,
        VERBOSE_1,
        VERBOSE_2,
    }

    // ------------------------------------------------------------------------
    internal enum CyRBNodeColor
    {
        BLACK,
        RED,
    }

    // ------------------------------------------------------------------------
    [Flags]
    public enum CySsModelRefreshReason
    {
        /// <summary>
        /// Each value is a distinct power of two, so reasons combine with |. NO_ACTION_REQUIRED is
        /// 0, so HasFlag(NO_ACTION_REQUIRED) is true for every value and cannot test for it.
        /// </summary>
        NO_ACTION_REQUIRED = 0,
        BGE_UPDATE = 1,
        POSSIBLE_SYMBOL_CHANGE = 2,
        DESIGN_TYPE_CACHE_CHANGE = 4,
        DWR_CHANGE = 8,
        DEVICE_CHANGE = 16,
        CUSTOMIZER_CHANGED = 32,
    }

    // ------------------------------------------------------------------------
    // Special characters used in displayed text
    // ------------------------------------------------------------------------
    public static class CyTextSymbol
    {
        /// <summary>
        /// These strings hold non-ASCII characters, so the source file's encoding matters;
        /// PLUS_MINUS_SIMPLE spells the same sign in ASCII.
        /// </summary>
        public const string PLUS_MINUS = "±";
        public const string PLUS_MINUS_SIMPLE = "+/-";
        public const string DEGREES = "°";
        public const string MICRO = "µ";
        public const string BULLET = "•";
        /// <summary>
        /// OMEGA and ELLIPSIS are char constants, unlike the string constants above.
        /// </summary>
        public const char OMEGA = 'Ω';
        public const char ELLIPSIS = '…';
    }
}
