/*
 * Holds an assignment operator token together with its flavor. Code prints only the symbol, so the
 * flavor never changes the printed text.
 */
using System.Diagnostics;

namespace NorleNo.Common.Base.CParser
{
    /// <summary>
    /// Assignment operator, "=" or one of the compound ones such as "+=".
    /// </summary>
    [DebuggerDisplay("{Code()}")]
    public class CyCAssignOp : ICyCCode
    {
        public CyCAssignOpFlavor m_flavor;
        public CyCSymbol m_symbol;

        public CyCAssignOp(CyCAssignOpFlavor flavor, CyCSymbol symbol)
        {
            m_flavor = flavor;
            m_symbol = symbol;
        }

        public string Code()
        {
            // Prints with a default CyPrintStyle.
            return Code(new CyPrintStyle());
        }

        public string Code(CyPrintStyle style)
        {
            return m_symbol.Code(style);
        }
    }
}
