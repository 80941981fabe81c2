/*
 * Assignment-expression node made of a unary left operand, an assignment operator and a right-hand
 * assignment expression. Code joins the three printed parts with single spaces, so x, += and 1
 * give "x += 1".
 */
using System.Diagnostics;

namespace NorleNo.Common.Base.CParser
{
    [DebuggerDisplay("{Code()}")]
    public class CyCAssignWithOpExpr : CyCAssignExpr
    {
        public CyCAssignWithOpExpr(CyCUnaryExpr lExpr, CyCAssignOp op, CyCAssignExpr val)
        {
            m_lExpr = lExpr;
            m_op = op;
            m_value = val;
        }
        public CyCUnaryExpr m_lExpr;
        public CyCAssignOp m_op;
        public CyCAssignExpr m_value;

        public override string Code(CyPrintStyle style)
        {
            return m_lExpr.Code(style) + " " + m_op.Code(style) + " " + m_value.Code(style);
        }

        public override void Accept(CyCVisitor visitor)
        {
            visitor.VisitAssignExpr(this);
        }

        public override void AcceptChildren(CyCVisitor visitor)
        {
            // Children are visited left operand first, then value. The operator itself is not
            // visited.
            m_lExpr.Accept(visitor);
            m_value.Accept(visitor);
        }
    }
}
