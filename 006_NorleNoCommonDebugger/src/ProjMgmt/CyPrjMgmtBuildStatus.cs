namespace NorleNo.Common.ProjMgmt
{
    /// <summary>
    /// Whether a project's outputs are newer than every one of its sources.
    /// </summary>
    public enum CyPrjMgmtBuildStatus
    {
        UpToDate,
        OutOfDate
    }
}
