using NorleNo.Extensions.Common;

namespace NorleNo.Extensions.Scc
{
    /// <summary>
    /// Renames a file under source control.
    /// </summary>
    public delegate CyCustErr CySCCRenameFileDel(string currentCanFileName, string newFileName);
}
