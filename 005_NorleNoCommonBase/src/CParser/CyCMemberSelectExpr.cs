using System.Diagnostics;

namespace NorleNo.Common.Base.CParser
{
    /// <summary>
    /// "a.b" or "a->b".
    /// </summary>
    [DebuggerDisplay("{Code()}")]
    public class CyCMemberSelectExpr : CyCPostfixExpr
    {
        public CyCPostfixExpr m_expr;
        public CyCMemberSelector m_selector;
        public CyCSymbol m_member;

        public CyCMemberSelectExpr(CyCPostfixExpr expr, CyCMemberSelectorFlavor flavor, CyCSymbol selector, CyCSymbol member)
        {
            m_expr = expr;
            m_selector = new CyCMemberSelector(flavor, selector);
            m_member = member;
        }

        public override string Code(CyPrintStyle style)
        {
            return m_expr.Code(style) + m_selector.Code(style) + m_member.Code(style);
        }

        public override void Accept(CyCVisitor visitor)
        {
            visitor.VisitMemberSelectExpr(this);
        }

        public override void AcceptChildren(CyCVisitor visitor)
        {
            // The member name is not a variable of its own, so only the selected expression is visited.
            m_expr.Accept(visitor);
        }
    }
}
