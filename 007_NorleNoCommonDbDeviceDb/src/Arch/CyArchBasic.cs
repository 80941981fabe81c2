/*
 * Static helpers for polarity tests and inversion, lowercase checks, and turning direction,
 * polarity, signal-type and enable-type enum values into display text. The methods share no state,
 * and the polarity helpers build on IsPositivePol.
 */
using System.Diagnostics;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Arch
{
    /// <summary>
    /// CyArchBasic is an [static] class which contains independent and basic information
    /// about the CyArch namespace.
    /// </summary>
    public static class CyArchBasic
    {
        public static bool IsPositivePol(CyPolarity pol)
        {
            return pol == CyPolarity.POSITIVE;
        }

        public static bool IsNegativePol(CyPolarity pol)
        {
            return pol == CyPolarity.NEGATIVE;
        }

        /// <summary>
        /// Any value other than POSITIVE, including values outside the enum, maps to POSITIVE.
        /// </summary>
        public static CyPolarity InvertPolarity(CyPolarity pol)
        {
            if (IsPositivePol(pol))
            {
                return CyPolarity.NEGATIVE;
            }
            else
            {
                return CyPolarity.POSITIVE;
            }
        }

        /// <summary>
        /// Only POSITIVE gives true; NEGATIVE and any other value give false.
        /// </summary>
        public static bool GetPolarityAsBool(CyPolarity pol)
        {
            if (IsPositivePol(pol))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Returns true when no character is uppercase, so digits, punctuation and the empty string
        /// all give true; a null string throws on Length.
        /// </summary>
        public static bool IsLower(string s)
        {
            for (int i = 0; i < s.Length; ++i)
            {
                if (char.IsUpper(s, i))
                {
                    return false;
                }
            }
            return true;
        }

        public static string ToString(CyDirection dir)
        {
            switch (dir)
            {
                case CyDirection.IN: return "IN";
                case CyDirection.OUT: return "OUT";
                case CyDirection.INOUT: return "INOUT";
                case CyDirection.BUFFER: return "BUFFER";
                // Unknown directions return "INVALID" instead of failing, unlike the polarity
                // overload.
                default: return "INVALID";
            }
        }

        public static string ToString(CyPolarity pol)
        {
            switch (pol)
            {
                // NEGATIVE shows as "!" and POSITIVE as an empty string.
                case CyPolarity.NEGATIVE: return "!";
                case CyPolarity.POSITIVE: return "";
                // Trace.Fail reports the bad value through the trace listeners; if execution goes
                // on, the result is an empty string, the same as for POSITIVE.
                default: Trace.Fail("Invalid polarity");
                    return "";
            }
        }

        public static string ToString(CySignalType dir)
        {
            switch (dir)
            {
                case CySignalType.UNDEFINED: return "UNDEFINED";
                case CySignalType.DIGITAL: return "DIGITAL";
                case CySignalType.ANALOG: return "ANALOG";
                case CySignalType.EITHER: return "EITHER";
                default: return "INVALID";
            }
        }

        public static string ToString(CyEnableType en)
        {
            switch (en)
            {
                case CyEnableType.UNDEFINED: return "UNDEFINED";
                case CyEnableType.LEVEL: return "LEVEL";
                case CyEnableType.RISING_EDGE: return "RISING_EDGE";
                default: return "INVALID";
            }
        }
    }
}
