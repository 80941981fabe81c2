// Stand-in: the colour schemes the UI library's renderers can take.
namespace ActiproSoftware.Drawing
{
    public enum WindowsColorSchemeType
    {
        Default
    }
}
