/*
 * Pairs a binary operator's flavor with its source symbol. Both Code overloads print only the
 * symbol, the parameterless one with a default CyPrintStyle, so the flavor never changes the
 * output.
 */
using System.Diagnostics;

namespace NorleNo.Common.Base.CParser
{
    [DebuggerDisplay("{Code()}")]
    public class CyCBinaryOp : ICyCCode
    {
        public CyCBinaryOp(CyCBinaryOpFlavor flavor, CyCSymbol symbol)
        {
            m_flavor = flavor;
            m_symbol = symbol;
        }

        public string Code()
        {
            return Code(new CyPrintStyle());
        }
        public string Code(CyPrintStyle style)
        {
            return m_symbol.Code(style);
        }

        public CyCBinaryOpFlavor m_flavor;
        public CyCSymbol m_symbol;
    }
}
