/*
 * Public interface in the NorleNo.JalneMex namespace with an empty member list.
 */
namespace NorleNo.JalneMex
{
    public interface ICyAutoGdeTermSheet
    {
    }
}
