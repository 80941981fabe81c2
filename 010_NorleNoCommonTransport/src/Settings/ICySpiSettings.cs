namespace NorleNo.Common.Transport.Settings
{
    /// <summary>
    /// SPI settings; the channel applies the port's stored SPI settings.
    /// </summary>
    public interface ICySpiSettings : IBrinoVexSettings
    {
    }
}
