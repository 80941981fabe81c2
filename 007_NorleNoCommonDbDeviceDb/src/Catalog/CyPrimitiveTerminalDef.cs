using System;
using NorleNo.Common.Db.DeviceDb.Arch;

namespace NorleNo.Common.Db.DeviceDb.Catalog
{
    ///<summary>
    ///    Used to store static information about the terminals on a component.
    ///</summary>
    public class CyPrimitiveTerminalDef : MarshalByRefObject
    {
        // Current property is using when we want to display pin name by its macro in the symbol (for PICU only, as for now).
        public readonly string PdlName;

        public readonly string Name;
        public readonly CyDirection Direction;
        public readonly CySignalType SignalType;
        public readonly uint Width;
        public readonly int MinPaddingWidth;
        public readonly bool IsPermutable;
        public readonly bool PerformAltIDMatch;
        public readonly bool AlwaysGenerateInst;
        public readonly bool NeverPad;

        public CyPrimitiveTerminalDef(string name, string pdlName, CyDirection direction, CySignalType type, uint width, int minPaddingWidth, bool isPermutable, bool performAltIDMatch, bool alwaysGenerateInst, bool neverPad)
        {
            Name = name;
            Direction = direction;
            SignalType = type;
            Width = width;
            IsPermutable = isPermutable;
            PerformAltIDMatch = performAltIDMatch;
            MinPaddingWidth = minPaddingWidth;
            AlwaysGenerateInst = alwaysGenerateInst;
            PdlName = pdlName;
            NeverPad = neverPad;
        }

        /// <summary>
        /// Returning null gives the remoting lease an unlimited lifetime, so a proxy across an
        /// AppDomain is not collected while in use.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }
    }
}
