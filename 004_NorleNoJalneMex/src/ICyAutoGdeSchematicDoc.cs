/*
 * Public interface in the NorleNo.JalneMex namespace, declaring no members of its own.
 */
namespace NorleNo.JalneMex
{
    public interface ICyAutoGdeSchematicDoc
    {
    }
}
