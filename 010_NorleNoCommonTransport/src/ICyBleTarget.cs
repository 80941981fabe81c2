namespace NorleNo.Common.Transport
{
    /// <summary>
    /// Target reached over BLE.
    /// </summary>
    public interface ICyBleTarget : IBrinoVexTarget
    {
    }
}
