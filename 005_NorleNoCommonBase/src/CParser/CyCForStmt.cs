/*
 * Models a for statement. Init and cond are statement-like nodes that print their own semicolons,
 * and the iteration expression is optional. Code assembles the header before PrepForNextStatement
 * lays out the body, and AcceptChildren visits init, cond, iter and body in source order.
 */
using System.Diagnostics;

namespace NorleNo.Common.Base.CParser
{
    [DebuggerDisplay("{Code()}")]
    public class CyCForStmt : CyCItorStmt
    {
        public CyCSymbol m_for;
        public CyCSymbol m_openParen;
        public CyCBlockItem m_init;
        public CyCExprStmt m_cond;
        public CyCExpr m_iter;
        public CyCSymbol m_closeParen;
        public CyCStmt m_stmt;

        /// <param name="init">A CyCExprStmt or a CyCDecl; both print their own semicolon.</param>
        /// <param name="iter">May be null.</param>
        public CyCForStmt(CyCSymbol forKwd, CyCSymbol openParen, CyCBlockItem init, CyCExprStmt cond,
            CyCExpr iter, CyCSymbol closeParen, CyCStmt stmt)
        {
            m_for = forKwd;
            m_openParen = openParen;
            m_init = init;
            m_cond = cond;
            m_iter = iter;
            m_closeParen = closeParen;
            m_stmt = stmt;
        }

        public override string Code(CyPrintStyle style)
        {
            // With init "i = 0;", cond "i < n;" and iter "i++", this builds "for (i = 0; i < n;
            // i++)". The semicolons come from init and cond; this line adds only the spaces before
            // cond and before iter.
            string code = m_for.Code(style) + " " + m_openParen.Code(style) + m_init.Code(style) + " " +
                m_cond.Code(style) + ToCodeNullSafe(style, " ", m_iter) + m_closeParen.Code(style);
            return code + PrepForNextStatement(style, m_stmt);
        }

        public override void Accept(CyCVisitor visitor)
        {
            visitor.VisitForStmt(this);
        }

        public override void AcceptChildren(CyCVisitor visitor)
        {
            m_init.Accept(visitor);
            m_cond.Accept(visitor);
            if (m_iter != null)
            {
                m_iter.Accept(visitor);
            }
            m_stmt.Accept(visitor);
        }
    }
}
