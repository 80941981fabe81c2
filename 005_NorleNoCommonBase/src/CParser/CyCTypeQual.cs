/*
 * Syntax-tree node for a type qualifier keyword such as const or volatile. It keeps the
 * qualifier's kind beside the keyword symbol.
 */
using System.Diagnostics;

namespace NorleNo.Common.Base.CParser
{
    [DebuggerDisplay("{Code()}")]
    public class CyCTypeQual : CyCTypeSpecQual
    {
        public CyCTypeQualFlavor m_flavor;
        public CyCSymbol m_keyword;

        public CyCTypeQual(CyCTypeQualFlavor flavor, CyCSymbol kwd)
        {
            m_flavor = flavor;
            m_keyword = kwd;
        }

        public override string Code(CyPrintStyle style)
        {
            // Prints the keyword, followed by whatever TrailingText returns for the given style.
            return m_keyword.Code(style) + TrailingText(style);
        }

        public override void Accept(CyCVisitor visitor)
        {
            visitor.VisitTypeQual(this);
        }

        public override void AcceptChildren(CyCVisitor visitor)
        {
            // Child visiting is left to the base class; the keyword symbol is not visited here.
            base.AcceptChildren(visitor);
        }
    }
}
