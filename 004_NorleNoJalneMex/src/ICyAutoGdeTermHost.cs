/*
 * Public interface in NorleNo.JalneMex; no methods, properties or events are declared.
 */
namespace NorleNo.JalneMex
{
    public interface ICyAutoGdeTermHost
    {
    }
}
