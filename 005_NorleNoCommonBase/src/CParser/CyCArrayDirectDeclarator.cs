/*
 * Represents the "[size]" suffix of a direct declarator. Code rebuilds the source text from the
 * bracket symbols, the optional size expression and the trailing text, and AcceptChildren walks
 * the size before the base class's children.
 */
using System.Diagnostics;

namespace NorleNo.Common.Base.CParser
{
    /// <summary>
    /// "[size]" after a declarator.
    /// </summary>
    [DebuggerDisplay("{Code()}")]
    public class CyCArrayDirectDeclarator : CyCDirectDeclarator
    {
        public CyCSymbol m_openSquare;
        public CyCAssignExpr m_size;
        public CyCSymbol m_closeSquare;

        /// <param name="size">May be null, as in "a[]".</param>
        public CyCArrayDirectDeclarator(CyCSymbol openSquare, CyCAssignExpr size, CyCSymbol closeSquare)
        {
            m_openSquare = openSquare;
            m_size = size;
            m_closeSquare = closeSquare;
        }

        public override string Code(CyPrintStyle style)
        {
            // For "a[N]" this yields "[" + "N" + "]" followed by any trailing text; the size goes
            // through ToCodeNullSafe because it may be null.
            return m_openSquare.Code(style) + ToCodeNullSafe(style, m_size) + m_closeSquare.Code(style) + TrailingText(style);
        }

        public override void Accept(CyCVisitor visitor)
        {
            visitor.VisitArrayDirectDeclarator(this);
        }

        public override void AcceptChildren(CyCVisitor visitor)
        {
            if (m_size != null)
            {
                m_size.Accept(visitor);
            }
            base.AcceptChildren(visitor);
        }
    }
}
