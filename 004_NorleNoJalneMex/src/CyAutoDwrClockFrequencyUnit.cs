/*
 * Clock frequency unit enum with a single value, MHz, equal to 0.
 */
namespace NorleNo.JalneMex
{
    public enum CyAutoDwrClockFrequencyUnit
    {
        MHz
    }
}
