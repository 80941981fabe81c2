/*
 * Public interface in the NorleNo.JalneMex namespace that declares no members.
 */
namespace NorleNo.JalneMex
{
    public interface ICyAutoDwrCategory
    {
    }
}
