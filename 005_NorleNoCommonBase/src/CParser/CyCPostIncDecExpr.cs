/*
 * Models "x++" or "x--". The constructor wraps the flavor and the operator symbol in a new
 * CyCUnaryOp, Code prints the operand and then the operator with no space, and only the operand is
 * visited.
 */
using System.Diagnostics;

namespace NorleNo.Common.Base.CParser
{
    [DebuggerDisplay("{Code()}")]
    public class CyCPostIncDecExpr : CyCPostfixExpr
    {
        public CyCPostfixExpr m_expr;
        public CyCUnaryOp m_op;

        public CyCPostIncDecExpr(CyCPostfixExpr expr, CyCUnaryOpFlavor flavor, CyCSymbol op)
        {
            m_expr = expr;
            m_op = new CyCUnaryOp(flavor, op);
        }

        public override string Code(CyPrintStyle style)
        {
            return m_expr.Code(style) + m_op.Code(style);
        }

        public override void Accept(CyCVisitor visitor)
        {
            visitor.VisitPostIncDecExpr(this);
        }

        public override void AcceptChildren(CyCVisitor visitor)
        {
            m_expr.Accept(visitor);
        }
    }
}
