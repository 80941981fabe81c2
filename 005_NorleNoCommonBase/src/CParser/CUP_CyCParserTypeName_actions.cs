/*
 * Two nested visitors over the C parse tree: one flags whether a visited storage-class specifier
 * is typedef, the other gathers identifier names by following declarator nodes down to their
 * identifiers. Each overrides only a few base methods, so other node kinds are skipped.
 */
#pragma warning disable 219
using System.Collections.Generic;


namespace NorleNo.Common.Base.CParser
{
	public partial class CUP_CyCParserTypeName_actions
	{
		#region Nested type: CyTypeDefFinderVisitor

		private class CyTypeDefFinderVisitor : CyCVisitor
		{
			/// <summary>
			/// Starts false and only ever becomes true; nothing here clears it, so a reused
			/// instance keeps an earlier true.
			/// </summary>
			public bool m_isTypeDef;

			#region CyCVisitor Members

			public override void VisitStorageClassSpecifier(CyCStorageClassSpecifier node)
			{
				if(node.m_flavor == CyCStorageClassSpecifierFlavor.TYPEDEF)
				{
					m_isTypeDef = true;
				}
			}

			#endregion
		}

		#endregion

		#region Nested type: CyCTypeDefNameVisitor

		private class CyCTypeDefNameVisitor : CyCVisitor
		{
			public List<string> m_names = new List<string>();

			#region CyCVisitor Members

			public override void VisitIdentifierDirectDeclarator(CyCIdentifierDirectDeclarator node)
			{
				m_names.Add(node.m_identifier.Text);
			}

			public override void VisitInitDeclarator(CyCInitDeclarator node)
			{
                node.m_declarator.Accept(this);
			}

			/// <summary>
			/// The inner declarator is visited before m_next, so its names are added to the list
			/// first.
			/// </summary>
			public override void VisitGroupedDirectDeclarator(CyCGroupedDirectDeclarator node)
			{
				node.m_declarator.Accept(this);
				if(node.m_next != null)
				{
					node.m_next.Accept(this);
				}
			}

		    public override void VisitDeclarator(CyCDeclarator node)
		    {
		        node.m_directDeclarator.Accept(this);
		    }

		    #endregion
        }

        #endregion
	}
}
