/*
 * Public interface in NorleNo.JalneMex with no members declared in its body.
 */
namespace NorleNo.JalneMex
{
    public interface ICyAutoDwrClock
    {
    }
}
