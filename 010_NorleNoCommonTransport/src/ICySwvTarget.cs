namespace NorleNo.Common.Transport
{
    /// <summary>
    /// Target reached over SWV.
    /// </summary>
    public interface ICySwvTarget : IBrinoVexTarget
    {
    }
}
