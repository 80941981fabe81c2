using System;
using System.Diagnostics;

namespace NorleNo.Common.Base.CParser
{
    /// <summary>
    /// Leaves the indent raised for the statements that follow the label;
    /// CyCBlockItemList lowers it at the next label and at the end of the block.
    /// </summary>
    [DebuggerDisplay("{Code()}")]
    public class CyCCaseStmt : CyCLabeledStmt
    {
        public CyCSymbol m_case;
        public CyCConstExpr m_expr;
        public CyCSymbol m_colon;
        public CyCStmt m_stmt;

        public CyCCaseStmt(CyCSymbol caseKwd, CyCConstExpr expr, CyCSymbol colon, CyCStmt stmt)
        {
            m_case = caseKwd;
            m_expr = expr;
            m_colon = colon;
            m_stmt = stmt;
        }

        public override string Code(CyPrintStyle style)
        {
            string code = m_case.Code(style) + " " + m_expr.Code(style) + m_colon.Code(style);
            style.IncrIndent();
            return code + Environment.NewLine + style.IndentText + m_stmt.Code(style);
        }

        public override void Accept(CyCVisitor visitor)
        {
            visitor.VisitCaseStmt(this);
        }

        public override void AcceptChildren(CyCVisitor visitor)
        {
            m_expr.Accept(visitor);
            m_stmt.Accept(visitor);
        }
    }
}
