namespace NorleNo.Common.Transport
{
    /// <summary>
    /// Target reached over SPI.
    /// </summary>
    public interface ICySpiTarget : IBrinoVexTarget
    {
    }
}
