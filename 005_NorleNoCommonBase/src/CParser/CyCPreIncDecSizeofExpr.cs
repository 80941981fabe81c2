/*
 * Models a prefix unary expression whose operator is increment, decrement or sizeof. The
 * constructor wraps the flavor and symbol in a CyCUnaryOp, Code places the operator before the
 * operand, and AcceptChildren visits only the operand.
 */
using System.Diagnostics;

namespace NorleNo.Common.Base.CParser
{
    /// <summary>
    /// "++x", "--x" or "sizeof x".
    /// </summary>
    [DebuggerDisplay("{Code()}")]
    public class CyCPreIncDecSizeofExpr : CyCUnaryExpr
    {
        public CyCUnaryOp m_op;
        public CyCUnaryExpr m_expr;

        public CyCPreIncDecSizeofExpr(CyCUnaryOpFlavor flavor, CyCSymbol op, CyCUnaryExpr expr)
        {
            // The flavor stored here is what Code checks to decide whether a space follows the
            // operator.
            m_op = new CyCUnaryOp(flavor, op);
            m_expr = expr;
        }

        public override string Code(CyPrintStyle style)
        {
            // "sizeof x" needs a space, "++x" must not have one.
            string sep = (m_op.m_flavor == CyCUnaryOpFlavor.SIZEOF) ? " " : "";
            return m_op.Code(style) + sep + m_expr.Code(style);
        }

        public override void Accept(CyCVisitor visitor)
        {
            visitor.VisitPreIncDecSizeofExpr(this);
        }

        public override void AcceptChildren(CyCVisitor visitor)
        {
            m_expr.Accept(visitor);
        }
    }
}
