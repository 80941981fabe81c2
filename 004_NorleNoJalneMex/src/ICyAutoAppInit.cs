/*
 * Public interface in NorleNo.JalneMex; it declares no members of its own.
 */
namespace NorleNo.JalneMex
{
    public interface ICyAutoAppInit
    {
    }
}
