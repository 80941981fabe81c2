namespace NorleNo.Framework.FontColor
{
    /// <summary>
    /// The font and colour setting of one kind of text, as font/colour settings pages edit it.
    /// </summary>
    public class CyFontColor
    {
    }
}
