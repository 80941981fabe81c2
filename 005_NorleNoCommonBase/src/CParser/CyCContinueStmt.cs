/*
 * Models "continue;" as its keyword and semicolon symbols. Code joins the two with no space, and
 * the node has no child nodes, so AcceptChildren visits nothing.
 */
using System.Diagnostics;

namespace NorleNo.Common.Base.CParser
{
    [DebuggerDisplay("{Code()}")]
    public class CyCContinueStmt : CyCJumpStmt
    {
        public CyCSymbol m_continue;
        public CyCSymbol m_semi;

        public CyCContinueStmt(CyCSymbol continueKwd, CyCSymbol semi)
        {
            m_continue = continueKwd;
            m_semi = semi;
        }

        public override string Code(CyPrintStyle style)
        {
            // No separator is added: "continue" + ";" gives "continue;".
            return m_continue.Code(style) + m_semi.Code(style);
        }

        public override void Accept(CyCVisitor visitor)
        {
            visitor.VisitContinueStmt(this);
        }

        public override void AcceptChildren(CyCVisitor visitor)
        {
        }
    }
}
