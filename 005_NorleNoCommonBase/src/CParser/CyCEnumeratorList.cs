using System.Diagnostics;

namespace NorleNo.Common.Base.CParser
{
    /// <summary>
    /// Enumerators, one a line.
    /// </summary>
    [DebuggerDisplay("{Code()}")]
    public class CyCEnumeratorList : CyCCommaLineList<CyCEnumerator>
    {
    }
}
