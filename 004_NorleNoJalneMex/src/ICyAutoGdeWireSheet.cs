/*
 * Public interface in NorleNo.JalneMex; it declares no members in its body.
 */
namespace NorleNo.JalneMex
{
    public interface ICyAutoGdeWireSheet
    {
    }
}
