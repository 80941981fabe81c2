namespace NorleNo.Common.Base
{
    /// <summary>
    /// Marks the object that stands for a project in refresh tickets.
    /// </summary>
    public interface ICyProjectMarker
    {
    }
}
