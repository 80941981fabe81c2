using System;
using System.Diagnostics;

namespace NorleNo.Common.Base.CParser
{
    /// <summary>
    /// Leaves the indent raised for the statements that follow the label;
    /// CyCBlockItemList lowers it at the next label and at the end of the block.
    /// </summary>
    [DebuggerDisplay("{Code()}")]
    public class CyCDefaultStmt : CyCLabeledStmt
    {
        public CyCSymbol m_default;
        public CyCSymbol m_colon;
        public CyCStmt m_stmt;

        public CyCDefaultStmt(CyCSymbol defaultKwd, CyCSymbol colon, CyCStmt stmt)
        {
            m_default = defaultKwd;
            m_colon = colon;
            m_stmt = stmt;
        }

        public override string Code(CyPrintStyle style)
        {
            string code = m_default.Code(style) + m_colon.Code(style);
            style.IncrIndent();
            return code + Environment.NewLine + style.IndentText + m_stmt.Code(style);
        }

        public override void Accept(CyCVisitor visitor)
        {
            visitor.VisitDefaultStmt(this);
        }

        public override void AcceptChildren(CyCVisitor visitor)
        {
            m_stmt.Accept(visitor);
        }
    }
}
