/*
 * Walks a parsed C syntax tree and collects the names that expressions use but no enclosing
 * declaration accounts for. CyCAutoVisitor gives every node kind a default that only visits the
 * node's children, so a subclass overrides just the nodes it cares about and the walk still
 * reaches the rest of the tree. CyCIdentiferExtractorVisitor builds on it. Declarators add names
 * to a scope manager, while function declarators, function definitions and non-empty compound
 * statements open and close scopes around their children. Identifier expressions not declared at
 * that point are recorded, along with every occurrence. Nothing clears the collected names, so
 * walking a second tree with the same instance adds to the earlier results.
 */
using System.Collections.Generic;

namespace NorleNo.Common.Base.CParser
{
	/// <summary>
	/// Default traversal: each override forwards to AcceptChildren with this same visitor, so the
	/// walk descends through every node kind. A subclass that overrides a method without calling
	/// AcceptChildren stops the descent below that node.
	/// </summary>
	public class CyCAutoVisitor : CyCVisitor
	{
		public override void VisitConstExpr(CyCConstExpr node)
		{
			node.AcceptChildren(this);
		}

		public override void VisitCommaExpr(CyCCommaExpr node)
		{
			node.AcceptChildren(this);
		}

		public override void VisitAssignExpr(CyCAssignWithOpExpr node)
		{
			node.AcceptChildren(this);
		}

		public override void VisitCondExpr(CyCCondExpr node)
		{
			node.AcceptChildren(this);
		}

		public override void VisitBinaryExpr(CyCBinaryWithOpExpr node)
		{
			node.AcceptChildren(this);
		}

		public override void VisitCastExpr(CyCCastExpr node)
		{
			node.AcceptChildren(this);
		}

		public override void VisitPreIncDecSizeofExpr(CyCPreIncDecSizeofExpr node)
		{
			node.AcceptChildren(this);
		}

		public override void VisitUnaryToCastExpr(CyCUnaryToCastExpr node)
		{
			node.AcceptChildren(this);
		}

		public override void VisitSizeofTypeExpr(CyCSizeofTypeExpr node)
		{
			node.AcceptChildren(this);
		}

		public override void VisitSubscriptExpr(CyCSubscriptExpr node)
		{
			node.AcceptChildren(this);
		}

		public override void VisitFunctionCallExpr(CyCFunctionCallExpr node)
		{
			node.AcceptChildren(this);
		}

		public override void VisitMemberSelectExpr(CyCMemberSelectExpr node)
		{
			node.AcceptChildren(this);
		}

		public override void VisitPostIncDecExpr(CyCPostIncDecExpr node)
		{
			node.AcceptChildren(this);
		}

		public override void VisitCastedInitListExpr(CyCCastedInitListExpr node)
		{
			node.AcceptChildren(this);
		}

		public override void VisitLiteralExpr(CyCLiteralExpr node)
		{
			node.AcceptChildren(this);
		}

		public override void VisitParenExpr(CyCParenExpr node)
		{
			node.AcceptChildren(this);
		}

		public override void VisitGotoStmt(CyCGotoStmt node)
		{
			node.AcceptChildren(this);
		}

		public override void VisitContinueStmt(CyCContinueStmt node)
		{
			node.AcceptChildren(this);
		}

		public override void VisitBreakStmt(CyCBreakStmt node)
		{
			node.AcceptChildren(this);
		}

		public override void VisitReturnStmt(CyCReturnStmt node)
		{
			node.AcceptChildren(this);
		}

		public override void VisitWhileStmt(CyCWhileStmt node)
		{
			node.AcceptChildren(this);
		}

		public override void VisitDoWhileStmt(CyCDoWhileStmt node)
		{
			node.AcceptChildren(this);
		}

		public override void VisitForStmt(CyCForStmt node)
		{
			node.AcceptChildren(this);
		}

		public override void VisitIfStmt(CyCIfStmt node)
		{
			node.AcceptChildren(this);
		}

		public override void VisitSwitchStmt(CyCSwitchStmt node)
		{
			node.AcceptChildren(this);
		}

		public override void VisitExprStmt(CyCExprStmt node)
		{
			node.AcceptChildren(this);
		}

		public override void VisitCompoundStmt(CyCCompoundStmt node)
		{
			node.AcceptChildren(this);
		}

		public override void VisitLabelTgtStmt(CyCLabelTgtStmt node)
		{
			node.AcceptChildren(this);
		}

		public override void VisitCaseStmt(CyCCaseStmt node)
		{
			node.AcceptChildren(this);
		}

		public override void VisitDefaultStmt(CyCDefaultStmt node)
		{
			node.AcceptChildren(this);
		}

		public override void VisitArrayDesignator(CyCArrayDesignator node)
		{
			node.AcceptChildren(this);
		}

		public override void VisitMemberDesignator(CyCMemberDesignator node)
		{
			node.AcceptChildren(this);
		}

		public override void VisitDesignation(CyCDesignation node)
		{
			node.AcceptChildren(this);
		}

		public override void VisitSingleInitializer(CyCSingleInitializer node)
		{
			node.AcceptChildren(this);
		}

		public override void VisitMultiInitializer(CyCMultiInitializer node)
		{
			node.AcceptChildren(this);
		}

		public override void VisitGroupedAbstractDeclarator(CyCGroupedAbstractDeclarator node)
		{
			node.AcceptChildren(this);
		}

		public override void VisitArrayAbstractDeclarator(CyCArrayAbstractDeclarator node)
		{
			node.AcceptChildren(this);
		}

		public override void VisitFunctionAbstractDeclarator(CyCFunctionAbstractDeclarator node)
		{
			node.AcceptChildren(this);
		}

		public override void VisitPointerToDirectAbstractDeclarator(CyCPointerToDirectAbstractDeclarator node)
		{
			node.AcceptChildren(this);
		}

		public override void VisitTypeName(CyCTypeName node)
		{
			node.AcceptChildren(this);
		}

		public override void VisitParamDecl(CyCParamDecl node)
		{
			node.AcceptChildren(this);
		}

		public override void VisitParamTypeList(CyCParamTypeList node)
		{
			node.AcceptChildren(this);
		}

		public override void VisitPointer(CyCPointer node)
		{
			node.AcceptChildren(this);
		}

		public override void VisitPointerTypeQualList(CyCPointerTypeQualList node)
		{
			node.AcceptChildren(this);
		}

		public override void VisitPointerPointer(CyCPointerPointer node)
		{
			node.AcceptChildren(this);
		}

		public override void VisitPointerTypeQualListPointer(CyCPointerTypeQualListPointer node)
		{
			node.AcceptChildren(this);
		}

		public override void VisitIdentifierDirectDeclarator(CyCIdentifierDirectDeclarator node)
		{
			node.AcceptChildren(this);
		}

		public override void VisitGroupedDirectDeclarator(CyCGroupedDirectDeclarator node)
		{
			node.AcceptChildren(this);
		}

		public override void VisitArrayDirectDeclarator(CyCArrayDirectDeclarator node)
		{
			node.AcceptChildren(this);
		}

		public override void VisitFunctionDirectDeclarator(CyCFunctionDirectDeclarator node)
		{
			node.AcceptChildren(this);
		}

		public override void VisitDeclarator(CyCDeclarator node)
		{
			node.AcceptChildren(this);
		}

		public override void VisitFunctionSpecifier(CyCFunctionSpecifier node)
		{
			node.AcceptChildren(this);
		}

		public override void VisitTypeQual(CyCTypeQual node)
		{
			node.AcceptChildren(this);
		}

		public override void VisitEnumerator(CyCEnumerator node)
		{
			node.AcceptChildren(this);
		}

		public override void VisitEnumSpecifier(CyCEnumSpecifier node)
		{
			node.AcceptChildren(this);
		}

		public override void VisitStructDeclarator(CyCStructDeclarator node)
		{
			node.AcceptChildren(this);
		}

		public override void VisitStructDecl(CyCStructDecl node)
		{
			node.AcceptChildren(this);
		}

		public override void VisitStructUnionSpecifier(CyCStructUnionSpecifier node)
		{
			node.AcceptChildren(this);
		}

		public override void VisitSimpleTypeSpecifier(CyCSimpleTypeSpecifier node)
		{
			node.AcceptChildren(this);
		}

		public override void VisitTypeNameSpecifier(CyCTypeNameSpecifier node)
		{
			node.AcceptChildren(this);
		}

		public override void VisitStorageClassSpecifier(CyCStorageClassSpecifier node)
		{
			node.AcceptChildren(this);
		}

		public override void VisitInitDeclarator(CyCInitDeclarator node)
		{
			node.AcceptChildren(this);
		}

		public override void VisitDecl(CyCDecl node)
		{
			node.AcceptChildren(this);
		}

		/// <summary>
		/// The top of the walk for a function; subclasses hook here to bracket the whole
		/// definition.
		/// </summary>
		public override void VisitFunctionDef(CyCFunctionDef node)
		{
			node.AcceptChildren(this);
		}
	}

	/// <summary>
	/// Records undeclared identifiers by keeping a stack of scopes in step with the walk. The visit
	/// order of children therefore matters: a name counts as declared only if its declarator was
	/// visited before the use.
	/// </summary>
	[System.Diagnostics.DebuggerDisplay("IdentifierCount={IdentifierCount}")]
	public class CyCIdentiferExtractorVisitor : CyCAutoVisitor
	{
		/// <summary>
		/// Maps each undeclared name to the symbol of every place it was used, in visit order. A
		/// name used three times has one key and three entries.
		/// </summary>
		private Dictionary<string, List<CyCSymbol>> m_idents = new Dictionary<string, List<CyCSymbol>>();

		/// <summary>
		/// Tracks which names are declared in the currently open scopes. Its scope stack must stay
		/// balanced by the Enter/Exit pairs below.
		/// </summary>
		private CyCScopeMgr m_scopeMgr = new CyCScopeMgr();

		/// <summary>
		/// Set by a function definition so that its parameters' scope stays open through its body.
		/// </summary>
		private bool m_keepParamScope;

		/// <summary>
		/// Counts distinct names, not occurrences.
		/// </summary>
		public int IdentifierCount { get { return m_idents.Count; } }
		public IEnumerable<string> Identifiers { get { return m_idents.Keys; } }

		/// <summary>
		/// For a name that was never recorded, this returns a fresh empty list instead of throwing.
		/// For a known name, it returns the stored list itself, so later visits keep adding to what
		/// the caller holds.
		/// </summary>
		public IEnumerable<CyCSymbol> GetSymbolsForIdentifier(string identName)
		{
			List<CyCSymbol> rv;
			if( !m_idents.TryGetValue( identName, out rv ) )
			{
				rv = new List<CyCSymbol>();
			}

			return rv;
		}

		public bool ContainsIdentifier( string ident )
		{
			return m_idents.ContainsKey( ident );
		}
		
		/// <summary>
		/// The name is declared before the children are visited, so it is already in scope for
		/// anything visited beneath this declarator.
		/// </summary>
		public override void VisitIdentifierDirectDeclarator(CyCIdentifierDirectDeclarator node)
		{
			m_scopeMgr.AddDeclaredVar( node.m_identifier.Text );
			
			node.AcceptChildren( this );
		}

		/// <summary>
		/// The parameters are declared in a scope of their own, after the function's name: a
		/// prototype's scope ends here, a definition's after its body.
		/// </summary>
		public override void VisitFunctionDirectDeclarator(CyCFunctionDirectDeclarator node)
		{
			// The flag is read and then cleared at once. Only the first function declarator
			// reached after a definition keeps its scope open, and any nested function declarator,
			// such as one inside a parameter, closes its own scope.
			bool keepScope = m_keepParamScope;
			m_keepParamScope = false;
			m_scopeMgr.EnterScope();

			node.AcceptChildren( this );

			if( !keepScope )
			{
				m_scopeMgr.ExitScope();
			}
		}

		/// <summary>
		/// The flag is picked up by the function declarator among the children. That scope, left
		/// open there, is closed here after the body. For int f(int a) { return a + b; }, a is
		/// still declared while the body is visited, so only b is recorded.
		/// </summary>
		public override void VisitFunctionDef(CyCFunctionDef node)
		{
			m_keepParamScope = true;

			node.AcceptChildren( this );

			m_scopeMgr.ExitScope();
		}
		
		/// <summary>
		/// An empty block opens no scope and visits nothing. Only the block items are visited, not
		/// every child, and the scope opened here is closed again after them, so names declared
		/// inside do not leak to later siblings.
		/// </summary>
		public override void VisitCompoundStmt(CyCCompoundStmt node)
		{
			if( node.m_blockItems != null )
			{
				m_scopeMgr.EnterScope();

				node.m_blockItems.Accept( this );

				m_scopeMgr.ExitScope();
			}		
		}
		
		/// <summary>
		/// Only identifier-flavoured literals are considered. Other literals and their children are
		/// not visited, because this override does not forward to AcceptChildren.
		/// </summary>
		public override void VisitLiteralExpr(CyCLiteralExpr node)
		{
		    if( node.m_flavor == CyCLiteralExprFlavor.IDENTIFIER )
            {
                string ident = node.m_literal.Text;

                // A name declared in any scope still open at this point is skipped.
                if( !m_scopeMgr.IsDeclared( ident ) )
                {
                    if( !m_idents.ContainsKey( ident ) )
                    {
                        m_idents.Add( ident, new List<CyCSymbol>() );
                    }

                    // Every occurrence is appended, including repeats of the same name.
                    m_idents[ident].Add( node.m_literal );
                }
            }
		}
	}
}
