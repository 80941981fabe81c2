using System.Collections.Generic;

namespace NorleNo.Common.ProjMgmt
{
    /// <summary>
    /// Checks and builds the outputs of one project.
    /// </summary>
    public interface ICyCheckBuild
    {
        CyPrjMgmtBuildStatus IsProjectUpToDate();
        bool DoesBuildFileExist();
        bool BuildInProgress { get; }
        IEnumerable<string> BuildFiles { get; }
        bool BuildProject(BuildDone callback);
    }
}
