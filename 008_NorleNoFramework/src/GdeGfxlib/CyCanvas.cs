namespace NorleNo.Common.GdeGfxlib
{
    /// <summary>
    /// A drawing canvas of the graphics library that editor canvas actions work on.
    /// </summary>
    public class CyCanvas
    {
    }
}
