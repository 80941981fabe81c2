/*
 * Models a C declaration as a specifier list, an optional init-declarator list and a closing
 * semicolon symbol, which Code joins back into source text and the visitor methods walk.
 */
namespace NorleNo.Common.Base.CParser
{
    [System.Diagnostics.DebuggerDisplay("{Code()}")]
    public class CyCDecl : CyCExternalDecl
    {
        #region constructors

        /// <summary>
        /// Used for a declaration with no declarators, such as a bare struct tag, so m_initializers
        /// stays null.
        /// </summary>
        public CyCDecl(CyCDeclSpecifiers specifiers, CyCSymbol semi) : this(specifiers, null, semi) { }

        public CyCDecl(CyCDeclSpecifiers specifiers, CyCInitDeclaratorList initializers, CyCSymbol semi)
            : base()
        {
            m_specifiers = specifiers;
            m_initializers = initializers;
            m_semi = semi;
        }

        #endregion

        #region fields

        public CyCDeclSpecifiers m_specifiers;
        public CyCInitDeclaratorList m_initializers;
        public CyCSymbol m_semi;

        #endregion

        #region methods

        public override string Code(CyPrintStyle style)
        {
            return m_specifiers.Code(style) + ToCodeNullSafe(style, " ", m_initializers) + m_semi.Code(style);
        }

        public override void Accept(CyCVisitor visitor)
        {
            visitor.VisitDecl(this);
        }

        public override void AcceptChildren(CyCVisitor visitor)
        {
            m_specifiers.Accept(visitor);
            // The shorter constructor leaves initializers null, so they are visited only when
            // present; the semicolon is never passed to the visitor.
            if (m_initializers != null)
                m_initializers.Accept(visitor);
        }

        #endregion
    }
}
