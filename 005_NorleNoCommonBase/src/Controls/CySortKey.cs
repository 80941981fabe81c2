using System;
using System.Collections.Generic;

namespace NorleNo.Common.Base.Controls
{
    /// <summary>
    /// Sort key of a list item: comparable values compare as themselves, others by their text;
    /// null sorts first.
    /// </summary>
    public class CySortKey : IComparable<CySortKey>
    {
        private readonly object m_value;

        public CySortKey(object value)
        {
            m_value = value;
        }

        public int CompareTo(CySortKey other)
        {
            object a = m_value, b = other != null ? other.m_value : null;
            if (a == null || b == null)
            {
                return (a == null ? 0 : 1) - (b == null ? 0 : 1);
            }
            if (a is IComparable && a.GetType() == b.GetType())
            {
                return ((IComparable)a).CompareTo(b);
            }
            return string.Compare(a.ToString(), b.ToString(), StringComparison.CurrentCulture);
        }
    }
}
