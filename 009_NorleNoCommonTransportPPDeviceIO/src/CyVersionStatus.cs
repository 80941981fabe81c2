namespace NorleNo.Common.Transport.PPDeviceIO
{
    /// <summary>
    /// Whether the probe's firmware is current.
    /// </summary>
    public enum CyVersionStatus
    {
        UP_TO_DATE,
        OUT_OF_DATE,
    }
}
