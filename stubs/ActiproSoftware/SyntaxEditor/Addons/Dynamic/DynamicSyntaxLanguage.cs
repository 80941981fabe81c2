// Stand-in for the syntax editor's dynamic (definition-driven) language.
namespace ActiproSoftware.SyntaxEditor.Addons.Dynamic
{
    public class DynamicSyntaxLanguage : SyntaxLanguage
    {
    }
}
