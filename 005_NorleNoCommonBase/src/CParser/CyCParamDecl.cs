/*
 * Models one function parameter: declaration specifiers plus an optional declarator that may be
 * named, abstract or absent, as in "int x", "int *" or "int". Code puts one space between the two
 * parts, and AcceptChildren visits the specifiers first and the declarator only when present.
 */
using System.Diagnostics;

namespace NorleNo.Common.Base.CParser
{
    [DebuggerDisplay("{Code()}")]
    public class CyCParamDecl : CyCASTNode
    {
        public CyCDeclSpecifiers m_specifiers;
        /// <summary>
        /// Typed as CyCASTNode so that it can hold either kind of declarator.
        /// </summary>
        public CyCASTNode m_declarator;

        public CyCParamDecl(CyCDeclSpecifiers specifiers)
            : this(specifiers, null)
        {
        }

        /// <param name="declarator">A CyCDeclarator, a CyCAbstractDeclarator or null.</param>
        public CyCParamDecl(CyCDeclSpecifiers specifiers, CyCASTNode declarator)
        {
            m_specifiers = specifiers;
            m_declarator = declarator;
        }

        public override string Code(CyPrintStyle style)
        {
            return m_specifiers.Code(style) + ToCodeNullSafe(style, " ", m_declarator);
        }

        public override void Accept(CyCVisitor visitor)
        {
            visitor.VisitParamDecl(this);
        }

        public override void AcceptChildren(CyCVisitor visitor)
        {
            m_specifiers.Accept(visitor);
            if (m_declarator != null)
            {
                m_declarator.Accept(visitor);
            }
        }
    }
}
