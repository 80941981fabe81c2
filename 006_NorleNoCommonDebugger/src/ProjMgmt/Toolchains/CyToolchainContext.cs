using System;

namespace NorleNo.Common.ProjMgmt.Toolchains
{
    /// <summary>
    /// Names the toolchain a project builds with.
    /// </summary>
    public class CyToolchainContext
    {
        public CyToolchainContext(Guid toolchainID)
        {
            ToolchainID = toolchainID;
        }

        public Guid ToolchainID { get; private set; }
    }
}
