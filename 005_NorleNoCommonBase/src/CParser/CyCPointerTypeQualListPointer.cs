/*
 * Models "* const *", a qualified pointer followed by another pointer. Code appends the nested
 * pointer's text directly after the base output, which already ends in a space. AcceptChildren
 * visits the qualifiers through the base before visiting the nested pointer.
 */
using System.Diagnostics;

namespace NorleNo.Common.Base.CParser
{
    /// <summary>
    /// "* const *".
    /// </summary>
    [DebuggerDisplay("{Code()}")]
    public class CyCPointerTypeQualListPointer : CyCPointerTypeQualList
    {
        public CyCPointer m_pointer;

        public CyCPointerTypeQualListPointer(CyCSymbol asterisk, CyCTypeSpecQualList typeQuals, CyCPointer ptr)
            : base(asterisk, typeQuals)
        {
            m_pointer = ptr;
        }

        public override string Code(CyPrintStyle style)
        {
            return base.Code(style) + m_pointer.Code(style);
        }

        public override void Accept(CyCVisitor visitor)
        {
            visitor.VisitPointerTypeQualListPointer(this);
        }

        public override void AcceptChildren(CyCVisitor visitor)
        {
            base.AcceptChildren(visitor);
            m_pointer.Accept(visitor);
        }
    }
}
