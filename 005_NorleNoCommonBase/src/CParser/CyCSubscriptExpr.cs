/*
 * Syntax-tree node for an array subscript a[i]. It keeps both bracket symbols so that Code can
 * reproduce the source.
 */
using System.Diagnostics;

namespace NorleNo.Common.Base.CParser
{
    [DebuggerDisplay("{Code()}")]
    public class CyCSubscriptExpr : CyCPostfixExpr
    {
        public CyCPostfixExpr m_array;
        public CyCSymbol m_openSquare;
        public CyCExpr m_index;
        public CyCSymbol m_closeSquare;

        public CyCSubscriptExpr(CyCPostfixExpr array, CyCSymbol openSquare, CyCExpr index, CyCSymbol closeSquare)
        {
            m_array = array;
            m_openSquare = openSquare;
            m_index = index;
            m_closeSquare = closeSquare;
        }

        public override string Code(CyPrintStyle style)
        {
            // There are no null checks, so all four parts must be set. They are joined with
            // nothing in between: a, [, i and ] give a[i].
            return m_array.Code(style) + m_openSquare.Code(style) + m_index.Code(style) + m_closeSquare.Code(style);
        }

        public override void Accept(CyCVisitor visitor)
        {
            visitor.VisitSubscriptExpr(this);
        }

        public override void AcceptChildren(CyCVisitor visitor)
        {
            // Visits the array expression first, then the index. The bracket symbols are not
            // visited.
            m_array.Accept(visitor);
            m_index.Accept(visitor);
        }
    }
}
