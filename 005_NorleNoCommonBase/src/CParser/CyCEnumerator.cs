/*
 * Models one enumerator of an enum: a name with an optional "= value". The one-argument
 * constructor leaves the equals sign and the value null, and both Code and AcceptChildren skip the
 * value when it is null.
 */
using System.Diagnostics;

namespace NorleNo.Common.Base.CParser
{
    [DebuggerDisplay("{Code()}")]
    public class CyCEnumerator : CyCASTNode
    {
        public CyCSymbol m_name;
        public CyCSymbol m_equals;
        public CyCConstExpr m_value;

        public CyCEnumerator(CyCSymbol name)
            : this(name, null, null)
        {
        }

        public CyCEnumerator(CyCSymbol name, CyCSymbol equals, CyCConstExpr value)
        {
            m_name = name;
            m_equals = equals;
            m_value = value;
        }

        public override string Code(CyPrintStyle style)
        {
            // The " = " separator is a fixed string; the m_equals symbol itself is never printed.
            return m_name.Code(style) + ToCodeNullSafe(style, " = ", m_value);
        }

        public override void Accept(CyCVisitor visitor)
        {
            visitor.VisitEnumerator(this);
        }

        public override void AcceptChildren(CyCVisitor visitor)
        {
            if (m_value != null)
            {
                m_value.Accept(visitor);
            }
        }
    }
}
