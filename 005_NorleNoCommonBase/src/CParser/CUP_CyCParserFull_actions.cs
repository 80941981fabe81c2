/*
 * Holds two private visitors over a parsed C declaration tree. CyTypeDefFinderVisitor sets a flag
 * when it reaches a typedef storage class specifier. CyCTypeDefNameVisitor collects identifier
 * text by descending through init declarators, declarators and grouped direct declarators into
 * identifier direct declarators.
 */
namespace NorleNo.Common.Base.CParser
{
    using System.Collections.Generic;

    public partial class CUP_CyCParserFull_actions
    {
        private class CyTypeDefFinderVisitor : CyCVisitor
        {
            /// <summary>
            /// Once set to true, nothing in this visitor sets it back, so a visitor instance
            /// reports whether any visited specifier was a typedef.
            /// </summary>
            public bool m_isTypeDef = false;

            public override void VisitStorageClassSpecifier(CyCStorageClassSpecifier node)
            {
                if ( node.m_flavor == CyCStorageClassSpecifierFlavor.TYPEDEF )
                {
                    m_isTypeDef = true;
                }
            }
        }

        #region CyCTypeDefNameVisitor
        private class CyCTypeDefNameVisitor : CyCVisitor
        {
            public List<string> m_names = new List<string>();

            public override void VisitIdentifierDirectDeclarator(CyCIdentifierDirectDeclarator node)
            {
                m_names.Add(node.m_identifier.Text);
            }

            public override void VisitInitDeclarator(CyCInitDeclarator node)
            {
                node.m_declarator.Accept(this);
            }

            public override void VisitGroupedDirectDeclarator(CyCGroupedDirectDeclarator node)
            {
                // The inner declarator is visited before the optional m_next chain, so its names
                // are added to m_names first; a null m_next ends the chain.
                node.m_declarator.Accept(this);
                if ( node.m_next != null )
                {
                    node.m_next.Accept(this);
                }
            }

            public override void VisitDeclarator(CyCDeclarator node)
            {
                node.m_directDeclarator.Accept(this);
            }
        }
        #endregion
    }
}
