/*
 * Models a braced initializer list with an optional trailing comma. Code pads the list with one
 * space inside each brace, and AcceptChildren visits only the inner list, not the brace or comma
 * symbols.
 */
using System.Diagnostics;

namespace NorleNo.Common.Base.CParser
{
    /// <summary>
    /// Braced initializer list "{ a, b }".
    /// </summary>
    [DebuggerDisplay("{Code()}")]
    public class CyCMultiInitializer : CyCInitializer
    {
        public CyCSymbol m_openBrace;
        public CyCInitializerList m_initList;
        public CyCSymbol m_comma;
        public CyCSymbol m_closeBrace;

        /// <param name="comma">Trailing comma, or null.</param>
        public CyCMultiInitializer(CyCSymbol openBrace, CyCInitializerList initList, CyCSymbol comma, CyCSymbol closeBrace)
        {
            m_openBrace = openBrace;
            m_initList = initList;
            m_comma = comma;
            m_closeBrace = closeBrace;
        }

        public override string Code(CyPrintStyle style)
        {
            // For a list that prints as "1, 2", this gives "{ 1, 2, }" when there is a trailing
            // comma and "{ 1, 2 }" when there is none.
            return m_openBrace.Code(style) + " " + m_initList.Code(style) + ToCodeNullSafe(style, m_comma) + " " + m_closeBrace.Code(style);
        }

        public override void Accept(CyCVisitor visitor)
        {
            visitor.VisitMultiInitializer(this);
        }

        public override void AcceptChildren(CyCVisitor visitor)
        {
            m_initList.Accept(visitor);
        }
    }
}
