/*
 * Syntax-tree node for one member declarator of a C struct or union: an optional declarator with
 * an optional bit width, as in x : 3. The node can print itself as code and can take a visitor.
 */
using System.Diagnostics;

namespace NorleNo.Common.Base.CParser
{
    [DebuggerDisplay("{Code()}")]
    public class CyCStructDeclarator : CyCASTNode
    {
        public CyCDeclarator m_declarator;
        public CyCSymbol m_colon;
        public CyCConstExpr m_bitWidth;

        /// <summary>
        /// No colon and no width, so this is a plain member declarator.
        /// </summary>
        public CyCStructDeclarator(CyCDeclarator declarator)
            : this(declarator, null, null)
        {
        }

        /// <param name="declarator">May be null for an unnamed bit field.</param>
        public CyCStructDeclarator(CyCDeclarator declarator, CyCSymbol colon, CyCConstExpr bitWidth)
        {
            m_declarator = declarator;
            m_colon = colon;
            m_bitWidth = bitWidth;
        }

        public override string Code(CyPrintStyle style)
        {
            // The stored colon symbol is not printed. Instead, a literal " : " is passed to
            // ToCodeNullSafe together with the width.
            return ToCodeNullSafe(style, m_declarator) + ToCodeNullSafe(style, " : ", m_bitWidth);
        }

        public override void Accept(CyCVisitor visitor)
        {
            visitor.VisitStructDeclarator(this);
        }

        public override void AcceptChildren(CyCVisitor visitor)
        {
            // Children are visited declarator first, then width, and each is skipped when null.
            // The colon symbol is never visited.
            if (m_declarator != null)
            {
                m_declarator.Accept(visitor);
            }
            if (m_bitWidth != null)
            {
                m_bitWidth.Accept(visitor);
            }
        }
    }
}
