
/*
 * Base visitor for the C parse tree, with one empty virtual Visit method per node kind, grouped
 * into expressions, statements, initializers, declarators, declarations and external definitions.
 * A subclass overrides only the kinds it handles, and every other kind is silently ignored. The
 * base methods never descend into child nodes, so an override that needs a node's children must
 * call Accept(this) on them itself, as the name-collecting visitor does for declarators.
 */
namespace NorleNo.Common.Base.CParser
{
	/// <summary>
	/// An instance of this base class does nothing for any node; useful work comes only from
	/// overrides.
	/// </summary>
	public class CyCVisitor
	{
		#region Expression

		/// <summary>
		/// Expression visits: each default body is empty, so an unmodified visitor has no effect on
		/// expressions and never reaches their operands.
		/// </summary>
		public virtual void VisitConstExpr(CyCConstExpr node)
		{
		}

		public virtual void VisitCommaExpr(CyCCommaExpr node)
		{
		}

		public virtual void VisitAssignExpr(CyCAssignWithOpExpr node)
		{
		}

		public virtual void VisitCondExpr(CyCCondExpr node)
		{
		}

		public virtual void VisitBinaryExpr(CyCBinaryWithOpExpr node)
		{
		}

		public virtual void VisitCastExpr(CyCCastExpr node)
		{
		}

		public virtual void VisitPreIncDecSizeofExpr(CyCPreIncDecSizeofExpr node)
		{
		}

		public virtual void VisitUnaryToCastExpr(CyCUnaryToCastExpr node)
		{
		}

		public virtual void VisitSizeofTypeExpr(CyCSizeofTypeExpr node)
		{
		}

		public virtual void VisitSubscriptExpr(CyCSubscriptExpr node)
		{
		}

		public virtual void VisitFunctionCallExpr(CyCFunctionCallExpr node)
		{
		}

		public virtual void VisitMemberSelectExpr(CyCMemberSelectExpr node)
		{
		}

		public virtual void VisitPostIncDecExpr(CyCPostIncDecExpr node)
		{
		}

		public virtual void VisitCastedInitListExpr(CyCCastedInitListExpr node)
		{
		}

		public virtual void VisitLiteralExpr(CyCLiteralExpr node)
		{
		}

		public virtual void VisitParenExpr(CyCParenExpr node)
		{
		}

		#endregion

		#region Statements

		/// <summary>
		/// Statement visits: conditions, bodies and nested statements are never reached from these
		/// defaults; an override must forward to them itself.
		/// </summary>
		public virtual void VisitGotoStmt(CyCGotoStmt node)
		{
		}

		public virtual void VisitContinueStmt(CyCContinueStmt node)
		{
		}

		public virtual void VisitBreakStmt(CyCBreakStmt node)
		{
		}

		public virtual void VisitReturnStmt(CyCReturnStmt node)
		{
		}

		public virtual void VisitWhileStmt(CyCWhileStmt node)
		{
		}

		public virtual void VisitDoWhileStmt(CyCDoWhileStmt node)
		{
		}

		public virtual void VisitForStmt(CyCForStmt node)
		{
		}

		public virtual void VisitIfStmt(CyCIfStmt node)
		{
		}

		public virtual void VisitSwitchStmt(CyCSwitchStmt node)
		{
		}

		public virtual void VisitExprStmt(CyCExprStmt node)
		{
		}

		public virtual void VisitCompoundStmt(CyCCompoundStmt node)
		{
		}

		public virtual void VisitLabelTgtStmt(CyCLabelTgtStmt node)
		{
		}

		public virtual void VisitCaseStmt(CyCCaseStmt node)
		{
		}

		public virtual void VisitDefaultStmt(CyCDefaultStmt node)
		{
		}

		#endregion

		#region Initializer

		/// <summary>
		/// Initializer visits, including designators; like the rest, the defaults do nothing.
		/// </summary>
		public virtual void VisitArrayDesignator(CyCArrayDesignator node)
		{
		}

		public virtual void VisitMemberDesignator(CyCMemberDesignator node)
		{
		}

		public virtual void VisitDesignation(CyCDesignation node)
		{
		}

		public virtual void VisitSingleInitializer(CyCSingleInitializer node)
		{
		}

		public virtual void VisitMultiInitializer(CyCMultiInitializer node)
		{
		}

		#endregion

		#region Declarator

		/// <summary>
		/// Declarator visits; the typedef-name collector overrides the grouped and identifier
		/// direct-declarator entries, leaving the array and function forms as no-ops.
		/// </summary>
		public virtual void VisitGroupedAbstractDeclarator(CyCGroupedAbstractDeclarator node)
		{
		}

		public virtual void VisitArrayAbstractDeclarator(CyCArrayAbstractDeclarator node)
		{
		}

		public virtual void VisitFunctionAbstractDeclarator(CyCFunctionAbstractDeclarator node)
		{
		}

		public virtual void VisitPointerToDirectAbstractDeclarator(CyCPointerToDirectAbstractDeclarator node)
		{
		}

		public virtual void VisitTypeName(CyCTypeName node)
		{
		}

		public virtual void VisitParamDecl(CyCParamDecl node)
		{
		}

		public virtual void VisitParamTypeList(CyCParamTypeList node)
		{
		}

		public virtual void VisitPointer(CyCPointer node)
		{
		}

		public virtual void VisitPointerTypeQualList(CyCPointerTypeQualList node)
		{
		}

		public virtual void VisitPointerPointer(CyCPointerPointer node)
		{
		}

		public virtual void VisitPointerTypeQualListPointer(CyCPointerTypeQualListPointer node)
		{
		}

		public virtual void VisitIdentifierDirectDeclarator(CyCIdentifierDirectDeclarator node)
		{
		}

		public virtual void VisitGroupedDirectDeclarator(CyCGroupedDirectDeclarator node)
		{
		}

		public virtual void VisitArrayDirectDeclarator(CyCArrayDirectDeclarator node)
		{
		}

		public virtual void VisitFunctionDirectDeclarator(CyCFunctionDirectDeclarator node)
		{
		}

		#endregion

		#region Decl

		/// <summary>
		/// Declaration visits; the typedef finder overrides only the storage-class entry and the
		/// name collector the declarator and init-declarator entries, so neither reaches a node
		/// unless a caller or its own override passes it through Accept.
		/// </summary>
		public virtual void VisitDeclarator(CyCDeclarator node)
		{
		}

		public virtual void VisitFunctionSpecifier(CyCFunctionSpecifier node)
		{
		}

		public virtual void VisitTypeQual(CyCTypeQual node)
		{
		}

		public virtual void VisitEnumerator(CyCEnumerator node)
		{
		}

		public virtual void VisitEnumSpecifier(CyCEnumSpecifier node)
		{
		}

		public virtual void VisitStructDeclarator(CyCStructDeclarator node)
		{
		}

		public virtual void VisitStructDecl(CyCStructDecl node)
		{
		}

		public virtual void VisitStructUnionSpecifier(CyCStructUnionSpecifier node)
		{
		}

		public virtual void VisitSimpleTypeSpecifier(CyCSimpleTypeSpecifier node)
		{
		}

		public virtual void VisitTypeNameSpecifier(CyCTypeNameSpecifier node)
		{
		}

		public virtual void VisitStorageClassSpecifier(CyCStorageClassSpecifier node)
		{
		}

		public virtual void VisitInitDeclarator(CyCInitDeclarator node)
		{
		}

		public virtual void VisitDecl(CyCDecl node)
		{
		}

		#endregion

		#region External

		/// <summary>
		/// Top-level function definitions; like every other entry here, the default does nothing.
		/// </summary>
		public virtual void VisitFunctionDef(CyCFunctionDef node)
		{
		}

		#endregion
	}
}
