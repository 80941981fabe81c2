using NorleNo.Extensions.Common;

namespace NorleNo.Extensions.Scc
{
    /// <summary>
    /// Renames a folder under source control.
    /// </summary>
    public delegate CyCustErr CySCCRenameDirDel(string currentCanDirName, string newDirName);
}
