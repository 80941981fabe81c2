/*
 * A CyCCommaList whose Separator is a single space instead, so elements print space-separated.
 */
using System.Diagnostics;

namespace NorleNo.Common.Base.CParser
{
  [DebuggerDisplay("{Code()}")]
  public class CyCWhitespaceList<T> : CyCCommaList<T> where T : ICyCASTNode
  {
    public override string Separator
    {
      get { return " "; }
    }
  }
}
