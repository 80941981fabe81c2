namespace NorleNo.Common.Transport
{
    /// <summary>
    /// Target reached over SWD.
    /// </summary>
    public interface ICySwdTarget : IBrinoVexTarget
    {
    }
}
