/*
 * Holds the framework's standard command ids, each built once from a category and a name when the
 * class is first used. Other code compares against these fields, as CyDocumentManager.IsValid does
 * with ==, registers handlers for them and builds menu links from them, so menus and handlers meet
 * on the same field.
 */
namespace NorleNo.Framework
{
    /// <summary>
    /// The ids of the framework's standard commands.
    /// </summary>
    public static class CyCommandIDs
    {
        /// <summary>
        /// File commands. CyDocumentManager handles Open, Save and Save All and creates the Save
        /// and Save As buttons, and the document tab menu uses Close.
        /// </summary>
        public static readonly CyCommandID FileNew = CyCommandID.ObtainID("File", "New");
        public static readonly CyCommandID FileOpen = CyCommandID.ObtainID("File", "Open");
        public static readonly CyCommandID FileClose = CyCommandID.ObtainID("File", "Close");
        public static readonly CyCommandID FileSave = CyCommandID.ObtainID("File", "Save");
        public static readonly CyCommandID FileSaveAs = CyCommandID.ObtainID("File", "Save As");
        public static readonly CyCommandID FileSaveAll = CyCommandID.ObtainID("File", "Save All");
        public static readonly CyCommandID FilePrint = CyCommandID.ObtainID("File", "Print");
        public static readonly CyCommandID FilePrintPreview = CyCommandID.ObtainID("File", "Print Preview");
        /// <summary>
        /// Filed under the File category although its field name starts with Print.
        /// </summary>
        public static readonly CyCommandID PrintPageSetup = CyCommandID.ObtainID("File", "Page Setup");
        public static readonly CyCommandID FileExit = CyCommandID.ObtainID("File", "Exit");
        /// <summary>
        /// If the document manager is asked about any of the Edit, View, Tools or Window ids, its
        /// IsValid answers true exactly when at least one document is open.
        /// </summary>
        public static readonly CyCommandID EditUndo = CyCommandID.ObtainID("Edit", "Undo");
        public static readonly CyCommandID EditRedo = CyCommandID.ObtainID("Edit", "Redo");
        public static readonly CyCommandID EditCut = CyCommandID.ObtainID("Edit", "Cut");
        public static readonly CyCommandID EditCopy = CyCommandID.ObtainID("Edit", "Copy");
        public static readonly CyCommandID EditPaste = CyCommandID.ObtainID("Edit", "Paste");
        public static readonly CyCommandID EditDelete = CyCommandID.ObtainID("Edit", "Delete");
        public static readonly CyCommandID EditSelectAll = CyCommandID.ObtainID("Edit", "Select All");
        public static readonly CyCommandID EditGoTo = CyCommandID.ObtainID("Edit", "Go To");
        public static readonly CyCommandID EditToggleBookmarkId = CyCommandID.ObtainID("Edit", "Toggle Bookmark");
        /// <summary>
        /// The EditAdv and EditOut fields are also in the Edit category; the Adv and Out parts
        /// appear only in the field names, not in the ids.
        /// </summary>
        public static readonly CyCommandID EditAdvTabifySelection = CyCommandID.ObtainID("Edit", "Tabify Selection");
        public static readonly CyCommandID EditAdvUnTabifySelection = CyCommandID.ObtainID("Edit", "Untabify Selection");
        public static readonly CyCommandID EditAdvMakeUpperCase = CyCommandID.ObtainID("Edit", "Make Uppercase");
        public static readonly CyCommandID EditAdvMakeLowerCase = CyCommandID.ObtainID("Edit", "Make Lowercase");
        public static readonly CyCommandID EditAdvViewWhiteSpace = CyCommandID.ObtainID("Edit", "View White Space");
        public static readonly CyCommandID EditAdvIncrementalSearch = CyCommandID.ObtainID("Edit", "Incremental Search");
        public static readonly CyCommandID EditAdvCommentSelection = CyCommandID.ObtainID("Edit", "Comment Selection");
        public static readonly CyCommandID EditAdvUncommentSelection = CyCommandID.ObtainID("Edit", "Uncomment Selection");
        public static readonly CyCommandID EditAdvIncreaseLineIndent = CyCommandID.ObtainID("Edit", "Increase Line Indent");
        public static readonly CyCommandID EditAdvDecreaseLineIndent = CyCommandID.ObtainID("Edit", "Decrease Line Indent");
        /// <summary>
        /// The snippet fields end in ID while their neighbours do not; the names passed are still
        /// just Insert Snippet and Surround With.
        /// </summary>
        public static readonly CyCommandID EditAdvInsertSnippetID = CyCommandID.ObtainID("Edit", "Insert Snippet");
        public static readonly CyCommandID EditAdvSurroundSnippetID = CyCommandID.ObtainID("Edit", "Surround With");
        public static readonly CyCommandID EditOutToggleOutlining = CyCommandID.ObtainID("Edit", "Toggle Outlining");
        public static readonly CyCommandID EditOutToggleAllOutlining = CyCommandID.ObtainID("Edit", "Toggle All Outlining");
        public static readonly CyCommandID EditOutStopOutling = CyCommandID.ObtainID("Edit", "Stop Outlining");
        public static readonly CyCommandID EditOutStartOutlining = CyCommandID.ObtainID("Edit", "Start Outlining");
        /// <summary>
        /// Four View commands for zoom; Zoom, Zoom In, Zoom Out and Zoom To are separate ids.
        /// </summary>
        public static readonly CyCommandID ViewZoom = CyCommandID.ObtainID("View", "Zoom");
        public static readonly CyCommandID ViewZoomIn = CyCommandID.ObtainID("View", "Zoom In");
        public static readonly CyCommandID ViewZoomOut = CyCommandID.ObtainID("View", "Zoom Out");
        public static readonly CyCommandID ViewZoomTo = CyCommandID.ObtainID("View", "Zoom To");
        /// <summary>
        /// The only Tools command; its id is Options under the Tools category.
        /// </summary>
        public static readonly CyCommandID ToolsOptions = CyCommandID.ObtainID("Tools", "Options");
        /// <summary>
        /// Window commands. The document tab context menu links the four tab group ids and Close
        /// All But This, and CyDocumentManager handles Close All Documents.
        /// </summary>
        public static readonly CyCommandID WindowNewHorizontalTabGroup = CyCommandID.ObtainID("Window", "New Horizontal Tab Group");
        public static readonly CyCommandID WindowNewVerticalTabGroup = CyCommandID.ObtainID("Window", "New Vertical Tab Group");
        public static readonly CyCommandID WindowMoveToNextTabGroup = CyCommandID.ObtainID("Window", "Move To Next Tab Group");
        public static readonly CyCommandID WindowMoveToPreviousTabGroup = CyCommandID.ObtainID("Window", "Move To Previous Tab Group");
        public static readonly CyCommandID WindowAutoHideAll = CyCommandID.ObtainID("Window", "Auto Hide All");
        public static readonly CyCommandID WindowCloseAllDocuments = CyCommandID.ObtainID("Window", "Close All Documents");
        public static readonly CyCommandID WindowCloseAllButThis = CyCommandID.ObtainID("Window", "Close All But This");
    }
}
