using System;
using System.Globalization;

namespace NorleNo.Common.Debugger
{
    /// <summary>
    /// Reads numbers as the debugger back end writes them.
    /// </summary>
    public static class CyRadixConverter
    {
        /// <summary>
        /// Parses an unsigned number: 0x hex, 0b binary, a leading 0 for octal, else decimal.
        /// False and 0 for anything else.
        /// </summary>
        public static bool TryParseUnsignedInt(String text, out UInt64 value)
        {
            value = 0;
            String s = text == null ? String.Empty : text.Trim();
            int radix = 10;
            if (s.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
            {
                radix = 16;
                s = s.Substring(2);
            }
            else if (s.StartsWith("0b", StringComparison.OrdinalIgnoreCase))
            {
                radix = 2;
                s = s.Substring(2);
            }
            else if (s.Length > 1 && s[0] == '0')
            {
                radix = 8;
                s = s.Substring(1);
            }
            if (s.Length == 0 || s[0] == '-' || s[0] == '+')
            {
                return false;
            }
            if (radix == 10)
            {
                return UInt64.TryParse(s, NumberStyles.None, CultureInfo.InvariantCulture, out value);
            }
            try
            {
                value = Convert.ToUInt64(s, radix);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
