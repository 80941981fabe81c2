/*
 * Models "do stmt while (expr);". Code prints the do keyword and lets PrepForNextStatement lay out
 * the body, then starts a new line at the current indent for the while clause. The visitor walks
 * the body before the condition, which matches source order.
 */
using System;
using System.Diagnostics;

namespace NorleNo.Common.Base.CParser
{
    [DebuggerDisplay("{Code()}")]
    public class CyCDoWhileStmt : CyCItorStmt
    {
        public CyCSymbol m_do;
        public CyCStmt m_stmt;
        public CyCSymbol m_while;
        public CyCSymbol m_openParen;
        public CyCExpr m_expr;
        public CyCSymbol m_closeParen;
        public CyCSymbol m_semi;

        public CyCDoWhileStmt(CyCSymbol doKwd, CyCStmt stmt, CyCSymbol whileKwd, CyCSymbol openParen,
            CyCExpr expr, CyCSymbol closeParen, CyCSymbol semi)
        {
            m_do = doKwd;
            m_stmt = stmt;
            m_while = whileKwd;
            m_openParen = openParen;
            m_expr = expr;
            m_closeParen = closeParen;
            m_semi = semi;
        }

        public override string Code(CyPrintStyle style)
        {
            // Environment.NewLine plus style.IndentText puts "while (cond);" on its own line at
            // the current indent, with one space before the open parenthesis and none inside the
            // parentheses.
            return m_do.Code(style) + PrepForNextStatement(style, m_stmt) + Environment.NewLine + style.IndentText +
                m_while.Code(style) + " " + m_openParen.Code(style) + m_expr.Code(style) + m_closeParen.Code(style) + m_semi.Code(style);
        }

        public override void Accept(CyCVisitor visitor)
        {
            visitor.VisitDoWhileStmt(this);
        }

        public override void AcceptChildren(CyCVisitor visitor)
        {
            m_stmt.Accept(visitor);
            m_expr.Accept(visitor);
        }
    }
}
