/*
 * Represents an initializer made of one assignment expression. Code prints that expression in the
 * given style, Accept dispatches to VisitSingleInitializer, and AcceptChildren passes the visitor
 * on to the expression.
 */
using System.Diagnostics;

namespace NorleNo.Common.Base.CParser
{
  [DebuggerDisplay("{Code()}")]
  public class CyCSingleInitializer : CyCInitializer
  {
    public CyCAssignExpr m_assignExpr;

    public CyCSingleInitializer(CyCAssignExpr assignExpr)
    {
      m_assignExpr = assignExpr;
    }

    public override string Code(CyPrintStyle style)
    {
      return m_assignExpr.Code(style);
    }

    public override void Accept(CyCVisitor visitor)
    {
      visitor.VisitSingleInitializer(this);
    }

    public override void AcceptChildren(CyCVisitor visitor)
    {
      m_assignExpr.Accept(visitor);
    }
  }
}
