/*
 * Holds a parenthesized parameter list inside an abstract declarator, prints it back as source
 * text and passes its optional type list to a visitor.
 */
using System.Diagnostics;

namespace NorleNo.Common.Base.CParser
{
    [DebuggerDisplay("{Code()}")]
    public class CyCFunctionAbstractDeclarator : CyCDirectAbstractDeclarator
    {
        public CyCSymbol m_openParen;
        public CyCParamTypeList m_typeList;
        public CyCSymbol m_closeParen;

        /// <summary>
        /// Builds an empty list such as "()", leaving the type list null.
        /// </summary>
        public CyCFunctionAbstractDeclarator(
          CyCSymbol openParen,
          CyCSymbol closeParen)
            : this(openParen, null, closeParen)
        {
        }

        public CyCFunctionAbstractDeclarator(
            CyCSymbol openParen,
          CyCParamTypeList typeList,
          CyCSymbol closeParen)
        {
            m_openParen = openParen;
            m_typeList = typeList;
            m_closeParen = closeParen;
        }

        public override string Code(CyPrintStyle style)
        {
            // Prints the open paren, the type list and the close paren in order, so "(int, char)"
            // comes back as written.
            return m_openParen.Code(style) + 
                ToCodeNullSafe(style, m_typeList) + 
                m_closeParen.Code(style) +
                TrailingText(style);
        }

        // Visitor

        public override void Accept(CyCVisitor visitor)
        {
            visitor.VisitFunctionAbstractDeclarator(this);
        }

        public override void AcceptChildren(CyCVisitor visitor)
        {
            // Only the type list is passed to the visitor here, and it is skipped when null; the
            // two paren symbols are not visited.
            if (m_typeList != null)
            {
                m_typeList.Accept(visitor);
            }
        }
    }
}
