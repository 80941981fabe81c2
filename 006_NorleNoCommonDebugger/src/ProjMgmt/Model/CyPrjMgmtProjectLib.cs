namespace NorleNo.Common.ProjMgmt.Model
{
    /// <summary>
    /// A project that builds a library for other projects. A plain project file makes none.
    /// </summary>
    public abstract class CyPrjMgmtProjectLib : CyPrjMgmtProject
    {
        protected CyPrjMgmtProjectLib(CyPrjMgmtWrkspc workspace, string virtualName)
            : base(workspace, virtualName)
        {
        }
    }
}
