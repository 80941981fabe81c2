
/*
 * Turns off lexical and semantic parsing, outlining, word wrap, content dividers and line
 * modification marks, leaving the inherited syntax editor as plain text editing.
 */
namespace NorleNo.Common.Base.Controls
{
    public class CyBasicSyntaxEditor : CySyntaxEditor
    {
        public CyBasicSyntaxEditor()
        {
            Document.LexicalParsingEnabled = false;
            Document.SemanticParsingEnabled = false;
            Document.Outlining.Mode = ActiproSoftware.SyntaxEditor.OutliningMode.None;
            WordWrap = ActiproSoftware.SyntaxEditor.WordWrapType.None;
            ContentDividersVisible = false;
            Document.LineModificationMarkingEnabled = false;
        }
    }
}
