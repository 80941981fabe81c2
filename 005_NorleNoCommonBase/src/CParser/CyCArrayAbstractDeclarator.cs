/*
 * AST node for the bracketed part of an abstract declarator, such as the "[10]" in a type name
 * like "int [10]". Code prints the bracket symbols, the optional size and any trailing text, and
 * the visitor methods pass the node and then its size to a CyCVisitor.
 */
using System.Diagnostics;

namespace NorleNo.Common.Base.CParser
{
    [DebuggerDisplay("{Code()}")]
    public class CyCArrayAbstractDeclarator : CyCDirectAbstractDeclarator
    {
        public CyCSymbol m_openSquare;
        public CyCAssignExpr m_size;
        public CyCSymbol m_closeSquare;

        public CyCArrayAbstractDeclarator(CyCSymbol openSquare, CyCAssignExpr size, CyCSymbol closeSquare)
        {
            m_openSquare = openSquare;
            m_size = size;
            m_closeSquare = closeSquare;
        }

        public override string Code(CyPrintStyle style)
        {
            return m_openSquare.Code(style) + ToCodeNullSafe(style, m_size) + m_closeSquare.Code(style) + TrailingText(style);
        }

        public override void Accept(CyCVisitor visitor)
        {
            visitor.VisitArrayAbstractDeclarator(this);
        }

        public override void AcceptChildren(CyCVisitor visitor)
        {
            // A size may be absent, as in "[]", so it is visited only when present.
            if (m_size != null)
            {
                m_size.Accept(visitor);
            }
        }
    }
}
