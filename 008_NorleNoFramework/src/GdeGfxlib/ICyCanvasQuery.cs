namespace NorleNo.Common.GdeGfxlib
{
    /// <summary>
    /// Read-only queries on a canvas, used to decide whether an editor canvas action starts.
    /// </summary>
    public interface ICyCanvasQuery
    {
    }
}
