/*
 * Represents a type specifier that names a type through a symbol. Code prints the symbol followed
 * by TrailingText. AcceptChildren only defers to the base class, so m_typeName is not handed to
 * the visitor here.
 */
using System.Diagnostics;

namespace NorleNo.Common.Base.CParser
{
  [DebuggerDisplay("{Code()}")]
  public class CyCTypeNameSpecifier : CyCTypeSpecifier
  {
    public CyCSymbol m_typeName;

    public CyCTypeNameSpecifier(CyCSymbol typeName)
    {
      m_typeName = typeName;
    }

    public override string Code(CyPrintStyle style)
    {
      return m_typeName.Code(style) + TrailingText(style);
    }

    public override void Accept(CyCVisitor visitor)
    {
      visitor.VisitTypeNameSpecifier(this);
    }

    public override void AcceptChildren(CyCVisitor visitor)
    {
      base.AcceptChildren(visitor);
    }
  }
}
