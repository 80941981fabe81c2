/*
 * Holds a C parameter-type list, meaning the parameter declarations optionally followed by a comma
 * and an ellipsis, and prints it back as code or passes it to a visitor.
 */
namespace NorleNo.Common.Base.CParser
{
	[System.Diagnostics.DebuggerDisplay("{Code()}")]
	public class CyCParamTypeList : CyCASTNode
	{
		public CyCParamDeclList m_paramDecls;
		public CyCSymbol m_comma;
		public CyCSymbol m_ellipsis;
		
		/// <summary>
		/// Leaves the comma and ellipsis null, for a list with no variadic tail.
		/// </summary>
		public CyCParamTypeList(CyCParamDeclList paramDecls) : this(paramDecls, null, null) { }
		
		public CyCParamTypeList(CyCParamDeclList paramDecls, CyCSymbol comma, CyCSymbol ellipsis)
		{
			m_paramDecls = paramDecls;
			m_comma = comma;
			m_ellipsis = ellipsis;
		}

		public override string Code(CyPrintStyle style)
		{
			// The space argument is passed alongside the ellipsis so it sits between it and the
			// comma.
			return m_paramDecls.Code(style) + ToCodeNullSafe(style, m_comma) + ToCodeNullSafe(style, " ", m_ellipsis);
		}

		public override void Accept(CyCVisitor visitor)
		{
			visitor.VisitParamTypeList(this);
		}

		public override void AcceptChildren(CyCVisitor visitor)
		{
			// Only the declarations are visited. The comma and ellipsis symbols are never handed
			// to the visitor.
			m_paramDecls.Accept(visitor);
		}
	}
}
