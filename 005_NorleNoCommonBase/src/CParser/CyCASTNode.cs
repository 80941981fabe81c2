using System;
using System.Text;

namespace NorleNo.Common.Base.CParser
{
    /// <summary>
    /// The base type in the Abstract Syntax Tree heirarchy.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("{Code()}")]
    public abstract class CyCASTNode : ICyCASTNode, ICyCCode
    {
        /// <summary>
        /// Support for the VisitorPattern.
        /// </summary>
        /// <param name="visitor">The visitor object.</param>
        public abstract void Accept(CyCVisitor visitor);

        /// <summary>
        /// Support for the VisitorPattern.  Used to proprogate visitation through the
        /// AST when just the child nodes are involved.
        /// </summary>
        /// <param name="visitor">The visitor object</param>
        public abstract void AcceptChildren(CyCVisitor visitor);

        /// <summary>
        /// Print out this node and all child nodes.
        /// </summary>
        /// <param name="style">A <see cref="CyPrintStyle"/> object controlling how the code is printed.</param>
        public abstract string Code(CyPrintStyle style);

        /// <summary>
        /// Print out this node and all child nodes.  Helper used to hide default
        /// style selection.
        /// </summary>
        /// <returns>The code</returns>
        public string Code()
        {
            // Each call gets a fresh style, so the printed text starts at zero indent and no
            // indent state leaks between calls.
            return Code(new CyPrintStyle ());
        }

        /// <summary>
        /// The overloads pass null for the absent prefix or suffix, which the four-argument form
        /// skips, so only the pieces asked for are written.
        /// </summary>
        internal static String ToCodeNullSafe(CyPrintStyle style, ICyCCode o)
        {
            return ToCodeNullSafe(style, null, o, null);
        }

        internal static String ToCodeNullSafe(CyPrintStyle style, ICyCCode o, string appendIfNotNull)
        {
            return ToCodeNullSafe(style, null, o, appendIfNotNull);
        }

        internal static String ToCodeNullSafe(CyPrintStyle style, string prependIfNotNull, ICyCCode o)
        {
            return ToCodeNullSafe(style, prependIfNotNull, o, null);
        }

        internal static String ToCodeNullSafe(CyPrintStyle style,
            string prependIfNotNull, ICyCCode o, string appendIfNotNull)
        {
            // A null node prints as an empty string with no prefix or suffix, so optional parts
            // like a struct name leave no stray space or line break.
            if (o != null)
            {
                StringBuilder buff = new StringBuilder();

                if (prependIfNotNull != null)
                {
                    buff.Append(prependIfNotNull);
                    // A prefix ending in a line break is followed by the current indent, so the
                    // node's text starts at the right column; "\n" at indent level 2 gives the
                    // line break, then the indent text, then the code.
                    if (prependIfNotNull.EndsWith(Environment.NewLine))
                    {
                        buff.Append(style.IndentText);
                    }
                }

                buff.Append(o.Code(style));

                if (appendIfNotNull != null)
                {
                    buff.Append(appendIfNotNull);
                    // Same rule for the suffix, so whatever is printed next starts indented.
                    if (appendIfNotNull.EndsWith(Environment.NewLine))
                    {
                        buff.Append(style.IndentText);
                    }
                }
                return buff.ToString();
            }
            else
            {
                return string.Empty;
            }
        }

    }
}
