using System;

namespace NorleNo.Common.Debugger
{
    /// <summary>
    /// One instruction of a program: its address, its text (e.g. "b.n 0x1f4 &lt;main+8&gt;") and
    /// the source line it belongs to.
    /// </summary>
    public class CyDisassemblyAssembly
    {
        public CyDisassemblyAssembly(String file, int line, UInt64 address, String instr)
        {
            File = file;
            Line = line;
            Address = address;
            Instr = instr;
        }

        public String File { get; private set; }

        public int Line { get; private set; }

        public UInt64 Address { get; private set; }

        public String Instr { get; private set; }
    }
}
