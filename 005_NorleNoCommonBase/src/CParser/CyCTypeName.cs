/*
 * Syntax-tree node for a type name in a cast or sizeof: specifiers and qualifiers, then an
 * optional abstract declarator such as *.
 */
using System.Diagnostics;

namespace NorleNo.Common.Base.CParser
{
    /// <summary>
    /// Type without a name, as in casts and sizeof; the declarator may be null.
    /// </summary>
    [DebuggerDisplay("{Code()}")]
    public class CyCTypeName : CyCASTNode
    {
        public CyCTypeSpecQualList m_specsAndQuals;
        public CyCAbstractDeclarator m_declarator;

        public CyCTypeName(CyCTypeSpecQualList specsAndQuals, CyCAbstractDeclarator declarator)
        {
            m_specsAndQuals = specsAndQuals;
            m_declarator = declarator;
        }

        public override string Code(CyPrintStyle style)
        {
            // The specifier list is required, so a null one throws here. The declarator goes to
            // ToCodeNullSafe with a single space placed before it.
            return m_specsAndQuals.Code(style) + ToCodeNullSafe(style, " ", m_declarator);
        }

        public override void Accept(CyCVisitor visitor)
        {
            visitor.VisitTypeName(this);
        }

        public override void AcceptChildren(CyCVisitor visitor)
        {
            m_specsAndQuals.Accept(visitor);
            // The declarator is visited only when one is present.
            if (m_declarator != null)
            {
                m_declarator.Accept(visitor);
            }
        }
    }
}
