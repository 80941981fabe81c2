/*
 * Pairs a member-selection symbol with its flavor. Printed output comes from the symbol alone, and
 * the parameterless Code prints with a default print style.
 */
using System.Diagnostics;

namespace NorleNo.Common.Base.CParser
{
    [DebuggerDisplay("{Code()}")]
    public class CyCMemberSelector : ICyCCode
    {
		public CyCMemberSelectorFlavor m_flavor;
		public CyCSymbol m_symbol;

	    public CyCMemberSelector(
            CyCMemberSelectorFlavor flavor, 
            CyCSymbol symbol)
        {
            m_flavor = flavor;
            m_symbol = symbol;
        }

        /// <summary>
        /// Lets callers such as the debugger display get text without building a style first.
        /// </summary>
        public string Code()
        {
            return Code(new CyPrintStyle());
        }

        public string Code(CyPrintStyle style)
        {
	        return m_symbol.Code(style);
        }
    }
}
