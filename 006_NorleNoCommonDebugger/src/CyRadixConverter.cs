using System;
using System.Globalization;
using System.Text.RegularExpressions;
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

        /// <summary>
        /// A value as GDB writes it, in the radix when it is an integer of a C integer type (for
        /// example "-3" of an int in Hex gives "0xfffffffd"); any other value as it is.
        /// </summary>
        public static String FormatValue(String value, String type, CyAutoDbgRadix radix)
        {
            Int64 number;
            UInt64 unsignedNumber;
            type = type.Trim();
            if (!Regex.IsMatch(type, @"^((const|volatile|signed|unsigned|short|long|int)\s*)+$|^(const |volatile )*u?int(8|16|32|64)_t$"))
            {
                return value;
            }
            if (!Int64.TryParse(value, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out number))
            {
                if (!TryParseUnsignedInt(value, out unsignedNumber))
                {
                    return value;
                }
                number = (Int64)unsignedNumber;
            }
            CyIntegerSize size = type.Contains("int8") ? CyIntegerSize.CHAR
                : type.Contains("short") || type.Contains("int16") ? CyIntegerSize.SHORT
                : type.Contains("long long") || type.Contains("int64") ? CyIntegerSize.LONG : CyIntegerSize.INT;
            bool unsigned = type.Contains("unsigned") || type.Contains("uint");
            return SetRadix(number, radix, size, unsigned ? CyVariableType.BaseType.UNSIGNED_INTEGER : CyVariableType.BaseType.SIGNED_INTEGER);
        }
    }
}
