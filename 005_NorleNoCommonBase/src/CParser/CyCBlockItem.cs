namespace NorleNo.Common.Base.CParser
{
    /// <summary>
    /// A declaration or statement.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("{Code()}")]
    public abstract class CyCBlockItem : CyCASTNode
    {

    }
}
