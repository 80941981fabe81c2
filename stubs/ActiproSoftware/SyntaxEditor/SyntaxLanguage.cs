// Stand-in for the syntax editor's language and highlighting styles: a language holds named
// styles (colours) and gives a line the style it is shown in.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace ActiproSoftware.SyntaxEditor
{
    public class SyntaxLanguage
    {
        public SyntaxLanguage()
        {
            HighlightingStyles = new HighlightingStyleCollection();
        }

        public HighlightingStyleCollection HighlightingStyles { get; private set; }

        /// <summary>
        /// The style a line is shown in, or null for the editor's own colours.
        /// </summary>
        public virtual HighlightingStyle GetLineStyle(string line)
        {
            return null;
        }
    }

    public class HighlightingStyle
    {
        public HighlightingStyle(string key)
        {
            Key = key;
        }

        public string Key { get; private set; }
        public Color ForeColor { get; set; }
        public Color BackColor { get; set; }
    }

    /// <summary>
    /// Styles by key; a key not yet present gets a new style.
    /// </summary>
    public class HighlightingStyleCollection
    {
        private readonly Dictionary<string, HighlightingStyle> m_styles = new Dictionary<string, HighlightingStyle>();

        public HighlightingStyle this[string key]
        {
            get
            {
                HighlightingStyle style;
                if (!m_styles.TryGetValue(key, out style))
                {
                    style = new HighlightingStyle(key);
                    m_styles[key] = style;
                }
                return style;
            }
        }
    }

    public class SyntaxLanguageEventArgs : EventArgs
    {
        public SyntaxLanguageEventArgs(SyntaxLanguage language)
        {
            Language = language;
        }

        public SyntaxLanguage Language { get; private set; }
    }

    public delegate void SyntaxLanguageEventHandler(object sender, SyntaxLanguageEventArgs e);
}
