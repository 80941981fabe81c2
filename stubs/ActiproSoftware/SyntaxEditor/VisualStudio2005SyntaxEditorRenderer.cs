// Stand-in for the syntax editor's renderer: it carries the border drawn around the editor.
namespace ActiproSoftware.SyntaxEditor
{
    public class VisualStudio2005SyntaxEditorRenderer
    {
        public ActiproSoftware.Drawing.Border Border { get; set; }
        public bool ResetAllPropertiesOnSystemColorChange { get; set; }
    }
}
