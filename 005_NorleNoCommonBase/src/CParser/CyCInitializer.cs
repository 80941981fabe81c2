/*
 * Abstract base for C syntax-tree initializer nodes; the debugger display evaluates Code().
 */
using System.Diagnostics;

namespace NorleNo.Common.Base.CParser
{
  [DebuggerDisplay("{Code()}")]
  public abstract class CyCInitializer : CyCASTNode
  {
    protected CyCInitializer()
    {
    }
  }
}
