using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NorleNo.Common.Base;

namespace NorleNo.Common.Debugger
{
    /// <summary>
    /// What a debug file holds: its symbols and its instructions with their source lines.
    /// </summary>
    public class CyProgramCode
    {
        private readonly List<CyDisassemblyAssembly> m_assembly;

        public CyProgramCode(IEnumerable<CyDebugSymbolData> symbols, IEnumerable<CyDisassemblyAssembly> assembly)
        {
            Symbols = new List<CyDebugSymbolData>(symbols).AsReadOnly();
            m_assembly = assembly.OrderBy(a => a.Address).ToList();
        }

        public IList<CyDebugSymbolData> Symbols { get; private set; }

        /// <summary>
        /// Every instruction of the program, in address order.
        /// </summary>
        public IList<CyDisassemblyAssembly> Assembly
        {
            get { return m_assembly.AsReadOnly(); }
        }

        /// <summary>
        /// True when an instruction of the program starts at the address.
        /// </summary>
        public bool ContainsAddress(UInt64 address)
        {
            return m_assembly.Any(a => a.Address == address);
        }

        /// <summary>
        /// The instructions of a source line (the file matched by name), in address order. It is
        /// an error when none of them is at the given address, which the line must hold.
        /// </summary>
        public CyErr GetAssembly(String file, int line, UInt64 address, out CyDisassemblyAssembly[] assembly)
        {
            String name = Path.GetFileName(CyPathUtil.MakeSlashesUniform(file ?? String.Empty));
            assembly = m_assembly.Where(a => a.Line == line
                                             && Path.GetFileName(CyPathUtil.MakeSlashesUniform(a.File ?? String.Empty)) == name)
                                 .ToArray();
            if (!assembly.Any(a => a.Address == address))
            {
                return new CyErr("No instruction of {0}:{1} is at 0x{2:x}.", file, line, address);
            }
            return CyErr.Ok;
        }
    }
}
