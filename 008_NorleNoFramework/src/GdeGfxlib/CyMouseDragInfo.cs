namespace NorleNo.Common.GdeGfxlib
{
    /// <summary>
    /// The state of a mouse drag on a canvas, handed to editor canvas actions.
    /// </summary>
    public class CyMouseDragInfo
    {
    }
}
