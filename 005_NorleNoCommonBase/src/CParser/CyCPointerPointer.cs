/*
 * Chains pointer levels: each instance holds one asterisk plus the next level inward. Printing
 * gives the outer asterisk first, so two levels give "**".
 */
using System.Diagnostics;

namespace NorleNo.Common.Base.CParser
{
    [DebuggerDisplay("{Code()}")]
    public class CyCPointerPointer : CyCPointer
    {
        public CyCPointer m_pointer;

        public CyCPointerPointer(CyCSymbol asterisk, CyCPointer ptr)
            : base(asterisk)
        {
            m_pointer = ptr;
        }

        public override string Code(CyPrintStyle style)
        {
            // Recursion ends at a plain CyCPointer, whose Code returns only its asterisk.
            return base.Code(style) + m_pointer.Code(style);
        }

        public override void Accept(CyCVisitor visitor)
        {
            visitor.VisitPointerPointer(this);
        }

        public override void AcceptChildren(CyCVisitor visitor)
        {
            // The nested m_pointer is visited after the outer level's own children.
            base.AcceptChildren(visitor);
            // The base AcceptChildren visits nothing, so the nested level is the only child the
            // visitor sees; m_pointer must not be null.
            m_pointer.Accept(visitor);
        }
    }
}
