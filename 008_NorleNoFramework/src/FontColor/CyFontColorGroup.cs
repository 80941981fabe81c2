namespace NorleNo.Framework.FontColor
{
    /// <summary>
    /// A group of font/colour settings shown together.
    /// </summary>
    public class CyFontColorGroup
    {
        /// <summary>
        /// Which parts of a setting the user may change.
        /// </summary>
        public enum EnablementOpts
        {
            ALL
        }
    }
}
