/*
 * Models a ".member" designator in an initializer. Code prints the period and the member name with
 * no space between them, and because both parts are plain symbols, AcceptChildren has no child
 * nodes to visit.
 */
using System.Diagnostics;

namespace NorleNo.Common.Base.CParser
{
    [DebuggerDisplay("{Code()}")]
    public class CyCMemberDesignator : CyCDesignator
    {
        public CyCSymbol m_period;
        public CyCSymbol m_member;

        public CyCMemberDesignator(CyCSymbol period, CyCSymbol member)
        {
            m_period = period;
            m_member = member;
        }

        public override string Code(CyPrintStyle style)
        {
            return m_period.Code(style) + m_member.Code(style);
        }

        public override void Accept(CyCVisitor visitor)
        {
            visitor.VisitMemberDesignator(this);
        }

        public override void AcceptChildren(CyCVisitor visitor)
        {
        }
    }
}
