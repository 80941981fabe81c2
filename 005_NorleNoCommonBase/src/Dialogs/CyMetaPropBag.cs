/*
 * Declares an empty class with no members or behaviour.
 */
namespace NorleNo.Common.Base.Dialogs
{
    public class CyMetaPropBag
    {
    }
}
