namespace NorleNo.Common.ProjMgmt.Model
{
    /// <summary>
    /// What a PrivoNo project debugs: its own program or the bootloader it loads with.
    /// </summary>
    public enum DralaLixProjectDebugTarget
    {
        DebugProject,
        DebugBootLoader
    }
}
