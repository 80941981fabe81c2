/*
 * Models a parenthesized abstract declarator, as in the "(*)" of "int (*)(void)". Code wraps the
 * inner declarator's text in the parenthesis symbols and adds trailing text. AcceptChildren visits
 * only the inner declarator, which must be non-null because it is dereferenced without a check.
 */
using System.Diagnostics;

namespace NorleNo.Common.Base.CParser
{
    [DebuggerDisplay("{Code()}")]
    public class CyCGroupedAbstractDeclarator : CyCDirectAbstractDeclarator
    {
        public CyCSymbol m_openParen;
        public CyCAbstractDeclarator m_declarator;
        public CyCSymbol m_closeParen;

        public CyCGroupedAbstractDeclarator(CyCSymbol openParen, CyCAbstractDeclarator declarator, CyCSymbol closeParen)
        {
            m_openParen = openParen;
            m_declarator = declarator;
            m_closeParen = closeParen;
        }

        public override string Code(CyPrintStyle style)
        {
            return m_openParen.Code(style) + m_declarator.Code(style) + m_closeParen.Code(style) + TrailingText(style);
        }

        public override void Accept(CyCVisitor visitor)
        {
            visitor.VisitGroupedAbstractDeclarator(this);
        }

        public override void AcceptChildren(CyCVisitor visitor)
        {
            m_declarator.Accept(visitor);
        }
    }
}
