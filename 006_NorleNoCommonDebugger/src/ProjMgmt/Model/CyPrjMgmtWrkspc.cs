using System.Collections.Generic;
using NorleNo.Common.Base;

namespace NorleNo.Common.ProjMgmt.Model
{
    /// <summary>
    /// The open workspace: the project opened from a project file, built in one configuration.
    /// </summary>
    public class CyPrjMgmtWrkspc
    {
        public const string DEFAULT_CONFIG = "Debug";

        public CyPrjMgmtWrkspc()
        {
            CurrentConfig = DEFAULT_CONFIG;
        }

        public CyPrjMgmtProject CurrentProject { get; internal set; }

        public string CurrentConfig { get; private set; }

        /// <summary>
        /// The projects whose code the project uses. A plain project file names none, so the
        /// list is empty.
        /// </summary>
        public List<CyPrjMgmtProject> GetCodeDependencyProjects(CyPrjMgmtProject project, CyPrjMgmtDependencySetFlags flags, out CyErr err)
        {
            err = CyErr.OK;
            return new List<CyPrjMgmtProject>();
        }
    }
}
