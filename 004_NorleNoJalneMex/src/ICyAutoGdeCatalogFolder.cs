/*
 * Public interface in NorleNo.JalneMex; its body declares no members at all.
 */
namespace NorleNo.JalneMex
{
    public interface ICyAutoGdeCatalogFolder
    {
    }
}
