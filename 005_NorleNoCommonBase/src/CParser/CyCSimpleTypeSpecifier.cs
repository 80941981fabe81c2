/*
 * Models a single-keyword type specifier. It prints as the keyword's text followed by whatever
 * trailing text the base type adds, and it visits as one node.
 */
using System.Diagnostics;

namespace NorleNo.Common.Base.CParser
{
    [DebuggerDisplay("{Code()}")]
    public class CyCSimpleTypeSpecifier : CyCTypeSpecifier
    {	    
        public int m_specifier;
        public CyCSymbol m_keyword;

	    public CyCSimpleTypeSpecifier(CyCTypeSpecifierFlavor specifier, CyCSymbol kwd) 
        {
            // The flavor is kept as its underlying integer value rather than as the enum type.
            m_specifier = (int)specifier;
            m_keyword = kwd;
        }

        public override string Code(CyPrintStyle style)
        {
	        // Any trailing text from the base class is appended directly after the keyword.
	        return m_keyword.Code(style) + TrailingText(style);
        }

        public override void Accept(CyCVisitor visitor)
        {
            visitor.VisitSimpleTypeSpecifier(this);
        }

        public override void AcceptChildren(CyCVisitor visitor)
        {
 	        // Child visiting is left entirely to the base class.
 	        base.AcceptChildren(visitor);
        }
    }
}
