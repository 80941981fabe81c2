/*
 * Syntax-tree node for a unary operator applied to a cast expression, such as -x or *(int *)p.
 */
using System.Diagnostics;

namespace NorleNo.Common.Base.CParser
{
    /// <summary>
    /// Unary operator applied to a cast expression: &amp;, *, +, -, ~ or !.
    /// </summary>
    [DebuggerDisplay("{Code()}")]
    public class CyCUnaryToCastExpr : CyCUnaryExpr
    {
        public CyCUnaryOp m_op;
        public CyCCastExpr m_expr;

        public CyCUnaryToCastExpr(CyCUnaryOpFlavor flavor, CyCSymbol op, CyCCastExpr expr)
        {
            // The flavor and the symbol are wrapped into a new CyCUnaryOp node created here.
            m_op = new CyCUnaryOp(flavor, op);
            m_expr = expr;
        }

        public override string Code(CyPrintStyle style)
        {
            // Operator and operand are printed with no space between them, so - and x give -x.
            return m_op.Code(style) + m_expr.Code(style);
        }

        public override void Accept(CyCVisitor visitor)
        {
            visitor.VisitUnaryToCastExpr(this);
        }

        public override void AcceptChildren(CyCVisitor visitor)
        {
            // Only the operand is visited, not the operator node.
            m_expr.Accept(visitor);
        }
    }
}
