namespace NorleNo.Framework.FindReplace
{
    /// <summary>
    /// A stretch of a document's text that a search runs over.
    /// </summary>
    public class CyFindReplaceBlock
    {
    }
}
