/*
 * Models a return statement with or without a value. The two-argument constructor passes a null
 * expression, in which case Code prints just the keyword and the semicolon, and AcceptChildren
 * skips the missing expression.
 */
using System.Diagnostics;

namespace NorleNo.Common.Base.CParser
{
    [DebuggerDisplay("{Code()}")]
    public class CyCReturnStmt : CyCJumpStmt
    {
        public CyCSymbol m_return;
        public CyCExpr m_expr;
        public CyCSymbol m_semi;

        public CyCReturnStmt(CyCSymbol returnKwd, CyCSymbol semi)
            : this(returnKwd, null, semi)
        {
        }

        public CyCReturnStmt(CyCSymbol returnKwd, CyCExpr expr, CyCSymbol semi)
        {
            m_return = returnKwd;
            m_expr = expr;
            m_semi = semi;
        }

        public override string Code(CyPrintStyle style)
        {
            // The space is passed as the prefix of the optional expression, so "return x;" gets it
            // and a bare return needs none.
            return m_return.Code(style) + ToCodeNullSafe(style, " ", m_expr) + m_semi.Code(style);
        }

        public override void Accept(CyCVisitor visitor)
        {
            visitor.VisitReturnStmt(this);
        }

        public override void AcceptChildren(CyCVisitor visitor)
        {
            if (m_expr != null)
            {
                m_expr.Accept(visitor);
            }
        }
    }
}
