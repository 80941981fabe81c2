/*
 * Two private visitors walk the C syntax tree. One sets a flag when it meets a typedef storage
 * class specifier. The other descends through declarators, init declarators and grouped
 * declarators and collects each identifier it reaches into a list.
 */
namespace NorleNo.Common.Base.CParser {
	/// This class provides all parser actions for CyCParser.cup.
	public partial class CUP_CyCParserStmt_actions {
		#region CyTypeDefFinderVisitor

		private class CyTypeDefFinderVisitor : CyCVisitor {
			/// <summary>
			/// Once set to true this is never cleared, so each check needs a new visitor.
			/// </summary>
			public bool m_isTypeDef;

			public override void VisitStorageClassSpecifier(CyCStorageClassSpecifier node) {
				if (node.m_flavor == CyCStorageClassSpecifierFlavor.TYPEDEF) {
					m_isTypeDef = true;
				}
			}
		}
		#endregion CyTypeDefFinderVisitor

		#region CyCTypeDefNameVisitor

		private class CyCTypeDefNameVisitor : CyCVisitor {
			public System.Collections.Generic.List<string> m_names = new System.Collections.Generic.List<string>();

			public override void VisitIdentifierDirectDeclarator(CyCIdentifierDirectDeclarator node) {
				m_names.Add(node.m_identifier.Text);
			}

			public override void VisitInitDeclarator(CyCInitDeclarator node) {
				node.m_declarator.Accept(this);
			}

			public override void VisitGroupedDirectDeclarator(CyCGroupedDirectDeclarator node) {
				node.m_declarator.Accept(this);
				// A grouped declarator may have no following declarator, so the null check keeps
				// the walk from failing on the last one.
				if (node.m_next != null) {
					node.m_next.Accept(this);
				}
			}

			public override void VisitDeclarator(CyCDeclarator node) {
				node.m_directDeclarator.Accept(this);
			}
		}

		#endregion CyCTypeDefNameVisitor
	}
}
