namespace NorleNo.Common.Transport
{
    /// <summary>
    /// Target reached over I2C.
    /// </summary>
    public interface ICyI2cTarget : IBrinoVexTarget
    {
    }
}
