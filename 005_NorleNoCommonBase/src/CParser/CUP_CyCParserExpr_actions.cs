using System.Collections.Generic;
using System.Linq;

namespace NorleNo.Common.Base.CParser
{
    public partial class CUP_CyCParserExpr_actions
    {
        /// <summary>
        /// Walks a declaration and records whether any storage class specifier in it is typedef.
        /// </summary>
        private class CyTypeDefFinderVisitor : CyCVisitor
        {
            public bool m_isTypeDef;

            public override void VisitStorageClassSpecifier(CyCStorageClassSpecifier node)
            {
                if (node.m_flavor == CyCStorageClassSpecifierFlavor.TYPEDEF)
                {
                    // Only ever set to true, so a fresh visitor is needed for each declaration
                    // checked.
                    m_isTypeDef = true;
                }
            }
        }

        //Note: This class is only intended to collect identifiers from a declaration. There are
        //instances where declarations might have initializers that contain expressions, etc.
        //Function definitions might contain statements. This class does not visit those
        //and expects the caller to handle that.
        private class CyCTypeDefNameVisitor : CyCVisitor
        {
            public List<string> m_names = new List<string>();

            /// <summary>
            /// Each identifier declarator reached adds its name, so a declaration listing several
            /// declarators yields several names, in visit order.
            /// </summary>
            public override void VisitIdentifierDirectDeclarator(CyCIdentifierDirectDeclarator node)
            {
                m_names.Add(node.m_identifier.Text);
            }

            public override void VisitInitDeclarator(CyCInitDeclarator node)
            {
                node.m_declarator.Accept(this);
            }

            /// <summary>
            /// A grouped declarator, as in a parenthesised name, can be followed by more declarator
            /// parts, so both are visited.
            /// </summary>
            public override void VisitGroupedDirectDeclarator(CyCGroupedDirectDeclarator node)
            {
                node.m_declarator.Accept(this);
                if (node.m_next != null)
                {
                    node.m_next.Accept(this);
                }
            }

            public override void VisitDeclarator(CyCDeclarator node)
            {
                node.m_directDeclarator.Accept(this);
            }
        }
    }
}
