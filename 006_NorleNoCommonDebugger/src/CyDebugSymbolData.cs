/*
 * Immutable record of one debug symbol, holding its name, type text, scope, address and size, all
 * set once by the constructor; the debugger display shows only Name.
 */
using System;
using System.Diagnostics;

namespace NorleNo.Common.Debugger
{
    [DebuggerDisplay("{Name}")]
    public class CyDebugSymbolData
    {
        public CyDebugSymbolData(string name, string type, string scope, ulong addr, ulong size)
        {
            Name = name;
            Type = type;
            Scope = scope;
            Addr = addr;
            Size = size;
        }

        public readonly string Name;
        public readonly string Type;
        public readonly string Scope;
        public readonly ulong Addr;
        public readonly ulong Size;
    }
}
