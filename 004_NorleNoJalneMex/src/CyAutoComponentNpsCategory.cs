/*
 * Public enum in the NorleNo.JalneMex namespace; it declares no named values.
 */
namespace NorleNo.JalneMex
{
    public enum CyAutoComponentNpsCategory
    {
    }
}
