namespace NorleNo.Common.Transport
{
    /// <summary>
    /// Target reached over ISSP.
    /// </summary>
    public interface ICyIsspTarget : IBrinoVexTarget
    {
    }
}
