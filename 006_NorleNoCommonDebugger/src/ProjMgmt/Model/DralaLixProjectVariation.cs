namespace NorleNo.Common.ProjMgmt.Model
{
    /// <summary>
    /// The build variation of a PrivoNo project.
    /// </summary>
    public enum DralaLixProjectVariation
    {
        Default,
        PrivoNo_3_LP
    }
}
