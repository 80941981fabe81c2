/*
 * Public enum in NorleNo.JalneMex; it declares no named values at all.
 */
namespace NorleNo.JalneMex
{
    public enum CyAutoDwrDirectiveType
    {
    }
}
