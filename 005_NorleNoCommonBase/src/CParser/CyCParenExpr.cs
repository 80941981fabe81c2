/*
 * Models a parenthesized expression. Code prints the parentheses around the inner expression with
 * no added spaces, so "(a + b)" keeps its grouping. AcceptChildren visits only the inner
 * expression, which must not be null because it is dereferenced directly.
 */
using System.Diagnostics;

namespace NorleNo.Common.Base.CParser
{
    [DebuggerDisplay("{Code()}")]
    public class CyCParenExpr : CyCPostfixExpr
    {
        public CyCSymbol m_openParen;
        public CyCExpr m_expr;
        public CyCSymbol m_closeParen;

        public CyCParenExpr(CyCSymbol openParen, CyCExpr expr, CyCSymbol closeParen)
        {
            m_openParen = openParen;
            m_expr = expr;
            m_closeParen = closeParen;
        }

        public override string Code(CyPrintStyle style)
        {
            return m_openParen.Code(style) + m_expr.Code(style) + m_closeParen.Code(style);
        }

        public override void Accept(CyCVisitor visitor)
        {
            visitor.VisitParenExpr(this);
        }

        public override void AcceptChildren(CyCVisitor visitor)
        {
            m_expr.Accept(visitor);
        }
    }
}
