/*
 * Holds one named integer value of an enum-like expression type, taking the name from the type
 * when none is given.
 */
using System;

namespace NorleNo.Common.Base
{
    public class CyExprEnumValue : IEquatable<CyExprEnumValue>
    {
        private string m_name;
        private CyExprTypeEnum m_type;
        private int m_value;

        public string Name
        {
            get { return m_name; }
        }

        public CyExprTypeEnum Type
        {
            get { return m_type; }
        }

        public int Value
        {
            get { return m_value; }
        }

        public CyExprEnumValue(CyExprTypeEnum type, int value)
            : this(null, type, value)
        {
        }

        public CyExprEnumValue(string name, CyExprTypeEnum type, int value)
        {
            // The two-argument constructor passes a null name, so its name always comes from the
            // type's key for this value.
            if (name == null)
                name = type.GetKeyForValue(value);

            m_name = name;
            m_type = type;
            m_value = value;
        }

        public override string ToString()
        {
            return Name;
        }

        public bool Equals(CyExprEnumValue other)
        {
            // Only the integer is compared, so two values of 3 from different types or with
            // different names count as equal.
            return other != null && m_value == other.m_value;
        }
    }
}
