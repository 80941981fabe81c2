namespace NorleNo.Common.ProjMgmt.Toolchains
{
    /// <summary>
    /// The tools of a toolchain whose bin folders can be asked for.
    /// </summary>
    public enum CyToolChainTool
    {
        Compiler
    }
}
