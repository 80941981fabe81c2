namespace NorleNo.Common.Transport.Settings
{
    /// <summary>
    /// USB settings; a USB port has nothing to set.
    /// </summary>
    public interface ICyUsbSettings : IBrinoVexSettings
    {
    }
}
