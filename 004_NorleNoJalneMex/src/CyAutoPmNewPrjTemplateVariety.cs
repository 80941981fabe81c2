/*
 * Template variety enum with a single value, WORKSPACE, equal to 0.
 */
namespace NorleNo.JalneMex
{
    public enum CyAutoPmNewPrjTemplateVariety
    {
        WORKSPACE
    }
}
