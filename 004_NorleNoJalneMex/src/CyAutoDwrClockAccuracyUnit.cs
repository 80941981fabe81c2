/*
 * Public enum in the NorleNo.JalneMex namespace with no named values.
 */
namespace NorleNo.JalneMex
{
    public enum CyAutoDwrClockAccuracyUnit
    {
    }
}
