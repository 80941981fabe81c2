/*
 * Wraps one expression node so it can stand where a constant expression is expected. Printing and
 * visiting both pass straight through to that inner expression.
 */
using System.Diagnostics;

namespace NorleNo.Common.Base.CParser
{
    [DebuggerDisplay("{Code()}")]
    public class CyCConstExpr : CyCASTNode
    {
	    public CyCExpr m_expr;

        public CyCConstExpr(CyCExpr expr)
        {
            m_expr = expr;
        }
	
        public override string Code(CyPrintStyle style)
        {
	        return m_expr.Code(style);
        }

        public override void Accept(CyCVisitor visitor)
        {
            visitor.VisitConstExpr(this);
        }

        public override void AcceptChildren(CyCVisitor visitor)
        {
            // Only the wrapped expression is visited; the wrapper adds no children of its own.
            m_expr.Accept(visitor);
        }
    }
}
