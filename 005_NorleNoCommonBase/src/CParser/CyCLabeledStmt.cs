/*
 * Abstract statement base that only subclasses can construct; it adds no members.
 */
using System.Diagnostics;

namespace NorleNo.Common.Base.CParser
{
    [DebuggerDisplay("{Code()}")]
    public abstract class CyCLabeledStmt : CyCStmt
    {
        protected CyCLabeledStmt()
        {
        }
    }
}
