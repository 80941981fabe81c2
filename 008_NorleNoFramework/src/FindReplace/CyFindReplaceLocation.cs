namespace NorleNo.Framework.FindReplace
{
    /// <summary>
    /// A place in a document where a search found its text.
    /// </summary>
    public class CyFindReplaceLocation
    {
    }
}
