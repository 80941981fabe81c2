using System.Collections.Generic;
using System.Drawing;
using System.Text.RegularExpressions;
using ActiproSoftware.SyntaxEditor;

namespace NorleNo.Framework
{
    /// <summary>
    /// The language of the output panes: colouring rules, each a pattern and a named style; a line
    /// takes the style of the first rule whose pattern it matches.
    /// </summary>
    public class CyLogLanguage : SyntaxLanguage
    {
        private readonly List<KeyValuePair<Regex, HighlightingStyle>> m_rules = new List<KeyValuePair<Regex, HighlightingStyle>>();

        public void AddColoringRule(Color color, string name, string startPattern, bool isBold)
        {
            HighlightingStyle style = HighlightingStyles[name];
            style.ForeColor = color;
            m_rules.Add(new KeyValuePair<Regex, HighlightingStyle>(new Regex(startPattern, RegexOptions.IgnoreCase), style));
        }

        /// <summary>
        /// Errors in red, warnings in orange.
        /// </summary>
        public void AddDefaultColoringRules()
        {
            AddColoringRule(Color.Red, "Error", @"\berror\b", true);
            AddColoringRule(Color.DarkOrange, "Warning", @"\bwarning\b", false);
        }

        /// <summary>
        /// The style of the first rule matching the line, or null.
        /// </summary>
        public override HighlightingStyle GetLineStyle(string line)
        {
            foreach (KeyValuePair<Regex, HighlightingStyle> rule in m_rules)
            {
                if (rule.Key.IsMatch(line))
                {
                    return rule.Value;
                }
            }
            return null;
        }
    }
}
