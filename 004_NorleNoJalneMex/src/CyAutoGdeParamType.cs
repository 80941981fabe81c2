/*
 * Two parameter kinds: Int, equal to 0, and Enum, equal to 1.
 */
namespace NorleNo.JalneMex
{
    public enum CyAutoGdeParamType
    {
        Int,
        Enum
    }
}
