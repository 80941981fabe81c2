using System;
using NorleNo.Common.ProjMgmt.Model;

namespace NorleNo.Common.ProjMgmt.Toolchains
{
    /// <summary>
    /// A toolchain: where its tools are, what a project's build makes, and the build itself.
    /// </summary>
    public interface ICyToolChain
    {
        Guid ID { get; }
        string GetHexTargetFile(CyPrjMgmtProject project, CyBuildContext context);
        string GetDebugTargetFile(CyPrjMgmtProject project, CyBuildContext context);
        string[] GetToolBinDirs(CyToolChainTool tool);

        /// <summary>
        /// Builds the project's outputs from its sources, handing each line of tool output to
        /// output; false when a tool fails or cannot be started.
        /// </summary>
        bool Build(CyPrjMgmtProject project, CyBuildContext context, Action<string> output);
    }
}
