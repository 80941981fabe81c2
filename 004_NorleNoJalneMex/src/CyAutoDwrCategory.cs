/*
 * Public enum in NorleNo.JalneMex that declares no named values.
 */
namespace NorleNo.JalneMex
{
    public enum CyAutoDwrCategory
    {
    }
}
