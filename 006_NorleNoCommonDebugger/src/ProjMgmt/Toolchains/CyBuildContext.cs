namespace NorleNo.Common.ProjMgmt.Toolchains
{
    /// <summary>
    /// The toolchain and workspace configuration one build of a project uses.
    /// </summary>
    public class CyBuildContext
    {
        public CyBuildContext(CyToolchainContext toolchainContext, string config)
        {
            ToolchainContext = toolchainContext;
            Config = config;
        }

        public CyToolchainContext ToolchainContext { get; private set; }
        public string Config { get; private set; }
    }
}
