using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Enumerated expression type: named integer values; its values are CyExprEnumValue.
    /// </summary>
    [DebuggerDisplay("Name={Name}")]
    public class CyExprTypeEnum : CyExprType
    {
        private Dictionary<string, int> m_values;

        public CyExprTypeEnum(string name, CyExprTypeMgr typeMgr, IDictionary<string, int> values)
            : base(CyExprKind.ENUM, name, typeMgr)
        {
            m_values = new Dictionary<string, int>(values, StringComparer.Ordinal);
        }

        /// <summary>
        /// The first name with that value, or null when no member has it.
        /// </summary>
        public string GetKeyForValue(int value)
        {
            foreach (KeyValuePair<string, int> kv in m_values)
            {
                if (kv.Value == value)
                {
                    return kv.Key;
                }
            }
            return null;
        }

        public bool TryGetValue(string key, out int value)
        {
            return m_values.TryGetValue(key, out value);
        }

        /// <summary>
        /// Takes enum values, member names, and integers (or integer text) that are the value of a
        /// member; anything else is a conversion error.
        /// </summary>
        public override object ConvertValue(object src)
        {
            int value;
            if (src is CyExprEnumValue)
            {
                value = ((CyExprEnumValue)src).Value;
            }
            else if (src is string)
            {
                if (!TryGetValue((string)src, out value) && !CyBasic.ParseIntegerX((string)src, out value))
                {
                    ConversionError(src);
                    return null;
                }
            }
            else if (src is int || src is uint || src is short || src is ushort || src is byte || src is sbyte)
            {
                value = unchecked((int)Convert.ToInt64(src));
            }
            else
            {
                ConversionError(src);
                return null;
            }

            string name = GetKeyForValue(value);
            if (name == null)
            {
                ConversionError(src);
                return null;
            }
            return new CyExprEnumValue(name, this, value);
        }

        public override bool IsOfType(object obj)
        {
            return obj is CyExprEnumValue && ((CyExprEnumValue)obj).Type == this;
        }
    }
}
