using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace NorleNo.Common.Base.CParser
{
    ///<summary>
    /// Stores a list of items delimited by commas.
    ///</summary>
    [System.Diagnostics.DebuggerDisplay("{Code()}")]
    public class CyCCommaList<T> : List<T>, ICyCASTNode, ICyCCode where T : ICyCASTNode
    {
        /// <inherit/>
        public virtual string Separator
        {
            get
            {
                return ", ";
            }
        }

        ///<summary>
        /// Generate a string, representing this list and all contained objects.
        ///</summary>
        /// <param name="style">A <see cref="CyPrintStyle"/> object controlling how the code is printed.</param>
        public virtual string Code(CyPrintStyle style)
        {
            StringBuilder t = new StringBuilder();

            IEnumerator<T> eT = GetEnumerator();
            // The separator is written only between items, never before the first or after the
            // last, so an empty list prints as an empty string and a single item prints with no
            // separator.
            if (eT.MoveNext())
            {
                t.Append(eT.Current.Code(style));
                while (eT.MoveNext())
                {
                    t.Append(Separator);
                    // A line break separator is followed by the current indent, so every item in a
                    // line list lines up under the first one.
                    if (Separator.EndsWith(Environment.NewLine))
                    {
                        t.Append(style.IndentText);
                    }
                    t.Append(eT.Current.Code(style));
                }
            }
            return t.ToString();
        }

        /// <summary>
        /// Print out this node and all child nodes.  Helper used to hide default
        /// style selection.
        /// </summary>
        /// <returns>The code</returns>
        public string Code()
        {
            return Code(new CyPrintStyle());
        }

        ///<summary>
        /// Support for the VisitorPattern.
        ///</summary>
        ///<param name="visitor"> visitor object to handle visits</param>
        public void Accept(CyCVisitor visitor)
        {
            // A list has no visit method of its own; visiting it visits each item in order, so
            // Accept and AcceptChildren do the same thing here.
            foreach (ICyCASTNode child in this)
            {
                child.Accept(visitor);
            }
        }

        /// <summary>
        /// Support for the VisitorPattern.  Used to proprogate visitation through the
        /// AST when just the child nodes are involved.
        /// </summary>
        /// <param name="visitor">The visitor object</param>
        public void AcceptChildren(CyCVisitor visitor)
        {
            foreach (ICyCASTNode child in this)
            {
                child.Accept(visitor);
            }
        }
    }

    ///<summary>
    /// A list of lines of 'code'. Really just used to separate each item
    /// in a list by a new line for readability.
    ///</summary>
    [System.Diagnostics.DebuggerDisplay("{Code()}")]
    public class CyCLineList<T> : CyCCommaList<T> where T : ICyCASTNode
    {
        /// <inherit />
        public override string Separator
        {
            get
            {
                return Environment.NewLine;
            }
        }
    }
}
