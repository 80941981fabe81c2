// Stand-in for the syntax editor's option enums (only the values the code uses matter).
namespace ActiproSoftware.SyntaxEditor
{
    public enum WordWrapType { None, Word, WordAndUnderscoreChars }

    public enum SyntaxEditorSplitType { None, NoSplit, DualHorizontal, DualVertical, FourWay }

    public enum OutliningMode { None, Manual, Automatic }

    public enum DocumentModificationOptions { None, Undoable }

    public enum DocumentModificationType { InsertText, RemoveText, ReplaceText }

    public enum SyntaxEditorHitTestTarget { None, Text, Margin }

    [System.Flags]
    public enum SelectionModes { None = 0, Normal = 1, Block = 2 }
}
