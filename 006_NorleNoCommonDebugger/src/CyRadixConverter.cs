using System;
using System.Globalization;
using NorleNo.JalneMex;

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

        /// <summary>
        /// Writes the value, cut to the integer size, in the radix: 0x hex, 0 octal, 0b binary or
        /// decimal (with a sign for a signed type).
        /// </summary>
        public static String SetRadix(Int64 value, CyAutoDbgRadix radix, CyIntegerSize size, CyVariableType.BaseType type)
        {
            int bits = (int)size * 8;
            UInt64 raw = bits >= 64 ? (UInt64)value : (UInt64)value & ((1UL << bits) - 1);
            switch (radix)
            {
                case CyAutoDbgRadix.Hex:
                    return "0x" + raw.ToString("x" + ((int)size * 2), CultureInfo.InvariantCulture);
                case CyAutoDbgRadix.Oct:
                    return "0" + Convert.ToString((Int64)raw, 8);
                case CyAutoDbgRadix.Bin:
                    return "0b" + Convert.ToString((Int64)raw, 2).PadLeft(bits, '0');
                default:
                    if (type == CyVariableType.BaseType.SIGNED_INTEGER && bits < 64 && (raw >> (bits - 1)) != 0)
                    {
                        return ((Int64)raw - (1L << bits)).ToString(CultureInfo.InvariantCulture);
                    }
                    return type == CyVariableType.BaseType.SIGNED_INTEGER ? ((Int64)raw).ToString(CultureInfo.InvariantCulture)
                                                                          : raw.ToString(CultureInfo.InvariantCulture);
            }
        }
    }
}
