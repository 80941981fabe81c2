namespace NorleNo.JalneMex
{
    /// <summary>
    /// Where a search looks: the active document, every open document, the open project's files,
    /// or the folder of the find information.
    /// </summary>
    public enum CyAutoFwkFindLookIn
    {
        CurrentDocument,
        OpenDocuments,
        Project,
        Folder,
    }
}
