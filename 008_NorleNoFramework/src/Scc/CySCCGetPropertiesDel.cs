namespace NorleNo.Extensions.Scc
{
    /// <summary>
    /// Shows the source control properties of a file.
    /// </summary>
    public delegate void CySCCGetPropertiesDel(string canFilePath);
}
