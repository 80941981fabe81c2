/*
 * Models a pointer with type qualifiers, such as "* const". Code prints the inherited CyCPointer
 * text, a space, the qualifiers and a trailing space, so the output always ends in a space.
 * AcceptChildren visits only the qualifier list.
 */
using System.Diagnostics;

namespace NorleNo.Common.Base.CParser
{
    /// <summary>
    /// "* const".
    /// </summary>
    [DebuggerDisplay("{Code()}")]
    public class CyCPointerTypeQualList : CyCPointer
    {
        public CyCTypeSpecQualList m_typeQuals;

        public CyCPointerTypeQualList(CyCSymbol asterisk, CyCTypeSpecQualList typeQuals)
            : base(asterisk)
        {
            m_typeQuals = typeQuals;
        }

        public override string Code(CyPrintStyle style)
        {
            return base.Code(style) + " " + m_typeQuals.Code(style) + " ";
        }

        public override void Accept(CyCVisitor visitor)
        {
            visitor.VisitPointerTypeQualList(this);
        }

        public override void AcceptChildren(CyCVisitor visitor)
        {
            m_typeQuals.Accept(visitor);
        }
    }
}
