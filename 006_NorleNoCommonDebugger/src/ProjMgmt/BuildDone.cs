namespace NorleNo.Common.ProjMgmt
{
    /// <summary>
    /// Called once a build has finished; success is false when a tool failed or could not run.
    /// </summary>
    public delegate void BuildDone(bool success);
}
