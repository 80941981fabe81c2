/*
 * Leaf expression for an identifier, a constant or a string literal. Code prints the token as
 * stored, m_flavor records which kind it is without changing the output, and there are no child
 * nodes to visit.
 */
using System.Diagnostics;

namespace NorleNo.Common.Base.CParser
{
    /// <summary>
    /// Identifier, constant or string literal.
    /// </summary>
    [DebuggerDisplay("{Code()}")]
    public class CyCLiteralExpr : CyCPostfixExpr
    {
        public CyCLiteralExprFlavor m_flavor;
        public CyCSymbol m_literal;

        public CyCLiteralExpr(CyCLiteralExprFlavor flavor, CyCSymbol literal)
        {
            m_flavor = flavor;
            m_literal = literal;
        }

        public override string Code(CyPrintStyle style)
        {
            return m_literal.Code(style);
        }

        public override void Accept(CyCVisitor visitor)
        {
            visitor.VisitLiteralExpr(this);
        }

        public override void AcceptChildren(CyCVisitor visitor)
        {
        }
    }
}
