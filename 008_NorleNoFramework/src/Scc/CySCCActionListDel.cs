using System.Collections.Generic;
using NorleNo.Extensions.Common;

namespace NorleNo.Extensions.Scc
{
    /// <summary>
    /// Runs a source control action on files; gives each file's result.
    /// </summary>
    public delegate IEnumerable<KeyValuePair<string, CyCustErr>> CySCCActionListDel(IEnumerable<string> canFilePaths);
}
