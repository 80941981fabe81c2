/*
 * Represents a switch statement that keeps its keyword, parentheses, controlling expression and
 * body as separate nodes. Printing and visiting use only the expression and the body.
 */
using System;
using System.Diagnostics;

namespace NorleNo.Common.Base.CParser
{
    [DebuggerDisplay("{Code()}")]
    public class CyCSwitchStmt : CyCSelectStmt
    {
        public CyCSymbol  m_switch;
        public CyCSymbol  m_openParen;
        public CyCExpr    m_expr;
        public CyCSymbol  m_closeParen;
        public CyCStmt    m_stmt;

        public CyCSwitchStmt(
            CyCSymbol switchKwd,
            CyCSymbol openParen,
            CyCExpr  expr,
            CyCSymbol closeParen, 
            CyCStmt  stmt)
        {
            m_switch = switchKwd;
            m_openParen = openParen;            
            m_expr   = expr;
            m_closeParen = closeParen;
            m_stmt   = stmt;
        }

        public override string Code(CyPrintStyle style)
        {
            // The keyword and parentheses are written as literal text, not from the stored
            // symbols. The body starts on a new line, so an expression x with body B prints as
            // "switch (x)", a newline, then B.
            return "switch (" + m_expr.Code(style) + ")" + Environment.NewLine + m_stmt.Code(style);
        }

        public override void Accept(CyCVisitor visitor)
        {
            visitor.VisitSwitchStmt(this);
        }

        /// <summary>
        /// Children are visited in source order: the controlling expression first, then the body.
        /// The stored keyword and parenthesis symbols are not visited.
        /// </summary>
        public override void AcceptChildren(CyCVisitor visitor)
        {
            m_expr.Accept(visitor);
            m_stmt.Accept(visitor);
        }
    }
}
