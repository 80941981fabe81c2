using System;

namespace NorleNo.Common.ProjMgmt.Model
{
    /// <summary>
    /// Which kinds of dependencies GetCodeDependencyProjects collects.
    /// </summary>
    [Flags]
    public enum CyPrjMgmtDependencySetFlags
    {
        Project = 1
    }
}
