/*
 * Models the "inline" function specifier as a single keyword symbol. Code prints the keyword
 * followed by the inherited trailing text, and AcceptChildren defers entirely to the
 * CyCDeclSpecifiers base, so whatever the base visits is still visited.
 */
using System.Diagnostics;

namespace NorleNo.Common.Base.CParser
{
    /// <summary>
    /// "inline".
    /// </summary>
    [DebuggerDisplay("{Code()}")]
    public class CyCFunctionSpecifier : CyCDeclSpecifiers
    {
        public CyCSymbol m_keyword;

        public CyCFunctionSpecifier(CyCSymbol kwd)
        {
            m_keyword = kwd;
        }

        public override string Code(CyPrintStyle style)
        {
            return m_keyword.Code(style) + TrailingText(style);
        }

        public override void Accept(CyCVisitor visitor)
        {
            visitor.VisitFunctionSpecifier(this);
        }

        public override void AcceptChildren(CyCVisitor visitor)
        {
            base.AcceptChildren(visitor);
        }
    }
}
