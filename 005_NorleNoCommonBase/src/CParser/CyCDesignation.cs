/*
 * Models one designated entry of an initializer list. Code prints the designator list, then " = ",
 * then the initializer, each separated by single spaces, so ".x = 1" prints back as written.
 * AcceptChildren visits the designators before the initializer, in source order.
 */
using System.Diagnostics;

namespace NorleNo.Common.Base.CParser
{
    /// <summary>
    /// Designated member of an initializer list, as in ".x = 1" or "[2] = 0".
    /// </summary>
    [DebuggerDisplay("{Code()}")]
    public class CyCDesignation : CyCInitializer
    {
        public CyCDesignatorList m_designators;
        public CyCSymbol m_equals;
        public CyCInitializer m_initializer;

        public CyCDesignation(CyCDesignatorList designators, CyCSymbol equals, CyCInitializer initializer)
        {
            m_designators = designators;
            m_equals = equals;
            m_initializer = initializer;
        }

        public override string Code(CyPrintStyle style)
        {
            return m_designators.Code(style) + " " + m_equals.Code(style) + " " + m_initializer.Code(style);
        }

        public override void Accept(CyCVisitor visitor)
        {
            visitor.VisitDesignation(this);
        }

        public override void AcceptChildren(CyCVisitor visitor)
        {
            // The "=" symbol is not visited; only the two subtrees are.
            m_designators.Accept(visitor);
            m_initializer.Accept(visitor);
        }
    }
}
