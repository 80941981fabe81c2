using System.Diagnostics;
using BriteNia.CS_CUP.Runtime;

namespace NorleNo.Common.Base.CParser
{
    /// <summary>
    /// A token of C source: its symbol code (CyCParserSyms), its text and where it starts.
    /// </summary>
    [DebuggerDisplay("{Code()}")]
    public class CyCSymbol : Symbol, ICyCCode
    {
        private int m_line;
        private int m_lineOffset;

        /// <param name="line">Line of the token, or -1 when unknown.</param>
        /// <param name="lineOffset">Offset of the token in its line, or -1 when unknown.</param>
        public CyCSymbol(int sym, string text, int line = -1, int lineOffset = -1)
            : base(sym, lineOffset, lineOffset + text.Length, text)
        {
            m_line = line;
            m_lineOffset = lineOffset;
        }

        public string Text
        {
            get { return (string)value; }
        }

        public int Line
        {
            get { return m_line; }
        }

        public int LineOffset
        {
            get { return m_lineOffset; }
        }

        public string Code()
        {
            return Code(new CyPrintStyle());
        }

        public string Code(CyPrintStyle style)
        {
            return Text;
        }
    }
}
