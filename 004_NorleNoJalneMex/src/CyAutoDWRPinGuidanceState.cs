/*
 * Public enum in NorleNo.JalneMex; no named values are declared in it.
 */
namespace NorleNo.JalneMex
{
    public enum CyAutoDWRPinGuidanceState
    {
    }
}
