using System;

namespace NorleNo.Common.Base.CParser
{
    /// <summary>
    /// A base node which represents a statement (A line of code).
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("{Code()}")]
    public abstract class CyCStmt : CyCBlockItem
    {
        /// <summary>
        /// Puts the body of a loop on its own line. A body that is not a compound statement is
        /// printed one level deeper, so "while (x)" then "  y = 1;" on the next line.
        /// </summary>
        public string PrepForNextStatement(CyPrintStyle style, CyCStmt nextStmt)
        {
            String code = Environment.NewLine;

            // A compound statement is left at the current level, so its braces line up with the
            // keyword that owns it.
            if ((nextStmt is CyCCompoundStmt) == false)
            {
                style.IncrIndent();
            }

            code += style.IndentText;
            code += nextStmt.Code(style);

            // The indent is restored only under the same test that raised it, so the style level
            // after the call matches the level before it.
            if ((nextStmt is CyCCompoundStmt) == false)
            {
                style.DecrIndent();
            }
            return code;
        }
    }

    [System.Diagnostics.DebuggerDisplay("{Code()}")]
    public abstract class CyCItorStmt : CyCStmt
    {
    }

    /// <summary>
    ///     <BNF>
    ///     while ( Expression ) Statement 
    ///     </BNF>
    /// </summary>    
    [System.Diagnostics.DebuggerDisplay("{Code()}")]
    public class CyCWhileStmt : CyCItorStmt
    {
        /// <summary>
        ///     Terminal:
        ///     <PT Name="while">
        /// </summary>
        public CyCSymbol m_while;

        /// <summary>
        ///     Terminal:
        ///     <PT Name=""> 
        /// </summary>
        public CyCSymbol m_openParen;

        /// <summary>
        ///     Non-terminal:
        ///     <PT Name="Expression">
        /// </summary>
        public CyCExpr m_expr;

        /// <summary>
        ///     Terminal:
        ///     <PT Name="">
        /// </summary>
        public CyCSymbol m_closeParen;

        /// <summary>
        ///     Non-terminal:
        ///     <PT Name="Statement">
        /// </summary>
        public CyCStmt m_stmt;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="whileKwd"> terminal part of this node</param>
        /// <param name="openParen"> terminal part of this node</param>
        /// <param name="closeParen"> terminal part of this node</param>
        public CyCWhileStmt(CyCSymbol whileKwd,
            CyCSymbol openParen, CyCExpr expr, CyCSymbol closeParen,
            CyCStmt stmt)
        {
            m_while = whileKwd;
            m_openParen = openParen;
            m_expr = expr;
            m_closeParen = closeParen;
            m_stmt = stmt;
        }

        /// <inherit/>
        public override String Code(CyPrintStyle style)
        {
            String code = (m_while.Code(style) + " " +
                           m_openParen.Code(style) +
                           m_expr.Code(style) + m_closeParen.Code(style));

            // The body is printed by the shared helper so that while and any other loop indent
            // their bodies the same way.
            return code + PrepForNextStatement(style, m_stmt);
        }

        /// <inherit/>
        public override void Accept(CyCVisitor visitor)
        {
            visitor.VisitWhileStmt(this);
        }

        /// <inherit/>
        public override void AcceptChildren(CyCVisitor visitor)
        {
            // Only the condition and the body are visited; the keyword and paren symbols are not
            // passed to the visitor.
            m_expr.Accept(visitor);
            m_stmt.Accept(visitor);
        }
    }

}
