/*
 * Public interface in NorleNo.JalneMex that declares no members of any kind.
 */
namespace NorleNo.JalneMex
{
    public interface ICyAutoGdeSchematicMacroDoc
    {
    }
}
