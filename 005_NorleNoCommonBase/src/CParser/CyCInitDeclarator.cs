/*
 * Models one declarator of a declaration with an optional initializer, as in "x" or "x = 5"; the
 * one-argument constructor leaves the equals sign and the initializer null.
 */
using System.Diagnostics;

namespace NorleNo.Common.Base.CParser
{
    [DebuggerDisplay("{Code()}")]
    public class CyCInitDeclarator : CyCASTNode
    {
        public CyCDeclarator m_declarator;
        public CyCSymbol m_equals;
        public CyCInitializer m_initializer;

        public CyCInitDeclarator(CyCDeclarator declarator)
            : this(declarator, null, null)
        {
        }

        public CyCInitDeclarator(CyCDeclarator declarator, CyCSymbol equals, CyCInitializer initializer)
        {
            m_declarator = declarator;
            m_equals = equals;
            m_initializer = initializer;
        }

        public override string Code(CyPrintStyle style)
        {
            // The separator is the fixed " = " string; m_equals is kept but never printed.
            return m_declarator.Code(style) + ToCodeNullSafe(style, " = ", m_initializer);
        }

        public override void Accept(CyCVisitor visitor)
        {
            visitor.VisitInitDeclarator(this);
        }

        public override void AcceptChildren(CyCVisitor visitor)
        {
            m_declarator.Accept(visitor);
            // The declarator is visited first, then the initializer if present, matching source
            // order.
            if (m_initializer != null)
            {
                m_initializer.Accept(visitor);
            }
        }
    }
}
