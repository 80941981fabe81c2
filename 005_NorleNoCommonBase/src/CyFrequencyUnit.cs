namespace NorleNo.Common.Base
{
    /// <summary>
    /// Frequency units, with the values of CyFrequency.Units.
    /// </summary>
    public enum CyFrequencyUnit : byte
    {
        HZ = CyFrequency.Units.Hz,
        KHZ = CyFrequency.Units.Khz,
        MHZ = CyFrequency.Units.Mhz,
        GHZ = CyFrequency.Units.Ghz,
        THZ = CyFrequency.Units.Thz,
        PHZ = CyFrequency.Units.Phz,
    }
}
