/*
 * Debugger provider contract. It announces changes through DebugStateChanged, MemoryChanged and
 * BreakpointChanged, and reads and writes target memory asynchronously, with callbacks delivering
 * the results. It also evaluates expressions and watches, and it sets breakpoints, watchpoints,
 * the next instruction and run-to targets by file and line. Many operations report failure as a
 * CyErr and hand values back through out parameters.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using NorleNo.Common.Base;
using NorleNo.JalneMex;

namespace NorleNo.Framework {
    public interface IGarneZaProvider {

        event EventHandler<CyDebugStateEventArgs> DebugStateChanged;
        event EventHandler MemoryChanged;
        /// <summary>
        /// Nothing is returned directly; the callback receives the error, the start address and the
        /// bytes.
        /// </summary>
        void ReadMemory(uint address, ulong size, CyReadMemoryCallback cb);
        void WriteMemory(uint address, byte[] data, CyWriteMemoryCallback cb);
        void ClearCacheMemory();

        bool DebuggerLoaded {
            get;
        }

        bool Debugging {
            get;
        }

        bool DebuggerReady {
            get;
        }

        bool CanAddWatchPoint {
            get;
        }

        /// <summary>
        /// Each icon property pairs a CyUniqueID with an int rather than holding an image.
        /// </summary>
        CyPair<CyUniqueID, int> SetBreakpointIcon { get; }
        CyPair<CyUniqueID, int> SetTempBreakpointIcon { get; }
        CyPair<CyUniqueID, int> AddWatchIcon { get; }
        CyPair<CyUniqueID, int> SetNextInstrIcon { get; }
        CyPair<CyUniqueID, int> RunToInstrIcon { get; }
        CyPair<CyUniqueID, int> WatchpointIcon { get; }
        CyPair<CyUniqueID, int> WatchpointReadIcon { get; }
        CyPair<CyUniqueID, int> WatchpointWriteIcon { get; }
        CyPair<CyUniqueID, int> WatchpointAccessIcon { get; }

        bool IsVariable(string name);

        bool ValidExtension(string path);
        bool IsSourceFile(string path);

        CyErr GetValue(string expression, out string result);
        CyErr GetControl(string variable, out ICyIntelliPromptControl control);
        CyErr AddWatch(string watch);
        CyErr AddWatchPoint(string watch, FileAccess access);
        CyErr AddAddrWatchPoint(ulong address, ulong size, CyAutoDbgWatchType type, ICyBreakpointFilter filter);
        CyErr RemoveBreakpoint(ICyBreakpoint bpt);
        /// <summary>
        /// The params array lets callers pass zero or more bit positions after the address.
        /// </summary>
        ICollection<ICyBreakpoint> GetBreakpointsAt(ulong address, params byte[] bits);
        event EventHandler BreakpointChanged;
        CyPopupMenu GetBreakpointMenu(ICollection<ICyBreakpoint> bps);
        ICyBreakpoint GetBreakpoint(string location);

        CyCommandID RefreshCommandId { get; }
        CyErr SetBreakpoint(string file, int line, bool temp);
        CyErr SetNextInstruction(string file, int line);
        CyErr RunToInstruction(string file, int line);
        /// <summary>
        /// For each requested name, the out dictionary holds a pair of a bool and a ulong address.
        /// </summary>
        CyErr GetSymbolAddresses(string debugFile, IEnumerable<string> names, out CyDictionary<string,CyPair<bool, ulong> > mappings);
    }
}
