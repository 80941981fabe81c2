/*
 * Comma-separated list of struct member declarators, as in int a, b : 2;
 */
using System.Diagnostics;

namespace NorleNo.Common.Base.CParser
{
    [DebuggerDisplay("{Code()}")]
    public class CyCStructDeclaratorList : CyCCommaList<CyCStructDeclarator>
    {
    }
}
