namespace NorleNo.Common.Transport
{
    /// <summary>
    /// Target reached over serial (UART).
    /// </summary>
    public interface ICySerialTarget : ICyUsableTarget
    {
    }
}
