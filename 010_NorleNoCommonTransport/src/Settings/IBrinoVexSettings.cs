namespace NorleNo.Common.Transport.Settings
{
    /// <summary>
    /// Settings of one transport protocol, handed to CyPort.CreateTransportHandler.
    /// </summary>
    public interface IBrinoVexSettings
    {
    }
}
