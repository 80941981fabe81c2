/*
 * Comma-expression node holding a left expression, the comma symbol and a right assignment
 * expression. Because the left side may itself be a CyCCommaExpr, a, b, c can nest as ((a, b), c).
 */
using System.Diagnostics;

namespace NorleNo.Common.Base.CParser
{   
    [DebuggerDisplay("{Code()}")]
    public class CyCCommaExpr : CyCExpr
    {
        public CyCExpr m_left;
        public CyCSymbol m_comma;
        public CyCAssignExpr m_right;
        
        public CyCCommaExpr(CyCExpr left, CyCSymbol comma, CyCAssignExpr right)
        {
            m_left = left;
            m_comma = comma;
            m_right = right;
        }

        public override string Code(CyPrintStyle style)
        {
            // Prints a fixed ", " separator, not the text of the stored comma symbol.
            return m_left.Code(style) + ", " + m_right.Code(style);
        }

        public override void Accept(CyCVisitor visitor)
        {
            visitor.VisitCommaExpr(this);
        }

        public override void AcceptChildren(CyCVisitor visitor)
        {
            // Only the two operands are visited, left before right.
            m_left.Accept(visitor);
            m_right.Accept(visitor);
        }
    }
}
