/*
 * Comma-separated list of init declarators, as in "x = 1, y".
 */
using System.Diagnostics;

namespace NorleNo.Common.Base.CParser
{
    [DebuggerDisplay("{Code()}")]
    public class CyCInitDeclaratorList : CyCCommaList<CyCInitDeclarator>
    {
    }
}
