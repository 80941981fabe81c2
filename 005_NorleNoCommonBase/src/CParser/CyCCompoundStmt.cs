/*
 * Represents a brace-delimited block in the C syntax tree, prints it back as source and lets
 * visitors walk into its optional item list.
 */
namespace NorleNo.Common.Base.CParser
{
    using System;
    using System.Text;
    using System.Diagnostics;

    [DebuggerDisplay("{Code()}")]
    public class CyCCompoundStmt : CyCStmt
    {
        public CyCSymbol m_openBrace;
        
        public CyCBlockItemList m_blockItems;
        
        public CyCSymbol m_closeBrace;

        /// <summary>
        /// Builds an empty block: the item list stays null, so Code prints only the braces and
        /// AcceptChildren visits nothing.
        /// </summary>
        public CyCCompoundStmt(CyCSymbol openBrace, CyCSymbol closeBrace)
            : this(openBrace, null, closeBrace)
        {
        }

        public CyCCompoundStmt(CyCSymbol openBrace, CyCBlockItemList items, CyCSymbol closeBrace)
        {
            this.m_openBrace = openBrace;
            this.m_blockItems = items;
            this.m_closeBrace = closeBrace;
        }

        public override string Code(CyPrintStyle style)
        {
            StringBuilder s = new StringBuilder();

            s.Append(this.m_openBrace.Code(style));

            // Items print one indent level deeper; the indent is restored before the newline and
            // indent text, so the closing brace sits at the enclosing level.
            if (this.m_blockItems != null) {
                style.IncrIndent();

                s.Append(this.m_blockItems.Code(style));

                style.DecrIndent();

                s.Append(Environment.NewLine);
                s.Append(style.IndentText);
            }

            s.Append(this.m_closeBrace.Code(style));

            return s.ToString();
        }


        #region Visitor Pattern

        public override void Accept(CyCVisitor visitor)
        {
            visitor.VisitCompoundStmt(this);
        }

        /// <summary>
        /// Only the item list is visited, not the brace symbols.
        /// </summary>
        public override void AcceptChildren(CyCVisitor visitor)
        {
            if (this.m_blockItems != null) {
                this.m_blockItems.Accept(visitor);
            }
        }

        #endregion
    }
}
