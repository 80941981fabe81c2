/*
 * Renders a list of symbols as one string by joining each element's Code output with Separator,
 * indenting after any separator that ends in a newline. The parameterless Code uses a new default
 * CyPrintStyle. For a list a, b, c the result is "a, b, c". An empty list gives an empty string.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Diagnostics;

namespace NorleNo.Common.Base.CParser
{
    [DebuggerDisplay("{Code()}")]
    public class CyCSymbolList : List<CyCSymbol>, ICyCCode
    {
        #region ICyCCode Members

        /// <summary>
        /// The default never ends in a newline, so only an overridden Separator makes Code indent.
        /// </summary>
        public virtual string Separator { get { return ", "; } }

        public string Code(CyPrintStyle style)
        {
            StringBuilder sb = new StringBuilder();

            using (List<CyCSymbol>.Enumerator e = GetEnumerator())
            {
                if (e.MoveNext())
                {
                    sb.Append(e.Current.Code(style));

                    while (e.MoveNext())
                    {
                        sb.Append(Separator);
                        // The indent goes after the newline so that the next element starts its
                        // own indented line.
                        if (Separator.EndsWith(Environment.NewLine))
                            sb.Append(style.IndentText); // Indent.

                        sb.Append(e.Current.Code(style));
                    }
                }
            }

            return sb.ToString();
        }

        public string Code()
        {
            return Code(new CyPrintStyle());
        }

        #endregion
    }
}
