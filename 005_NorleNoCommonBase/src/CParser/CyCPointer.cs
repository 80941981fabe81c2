/*
 * Holds one pointer level in a declarator as the asterisk symbol that wrote it.
 */
using System.Diagnostics;

namespace NorleNo.Common.Base.CParser
{
    [DebuggerDisplay("{Code()}")]
    public class CyCPointer : CyCAbstractDeclarator
    {
        public CyCSymbol m_asterisk;

        public CyCPointer(CyCSymbol asterisk)
        {
            m_asterisk = asterisk;
        }

        public override string Code(CyPrintStyle style)
        {
            // The printed form is just the asterisk's own text.
            return m_asterisk.Code(style);
        }

        public override void Accept(CyCVisitor visitor)
        {
            visitor.VisitPointer(this);
        }

        /// <summary>
        /// The asterisk symbol is not passed to the visitor, so a single pointer has no children to
        /// visit.
        /// </summary>
        public override void AcceptChildren(CyCVisitor visitor)
        {
        }
    }
}
