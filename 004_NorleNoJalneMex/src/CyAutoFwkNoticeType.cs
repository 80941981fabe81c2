/*
 * Public enum in NorleNo.JalneMex whose body declares no named values.
 */
namespace NorleNo.JalneMex
{
    public enum CyAutoFwkNoticeType
    {
    }
}
