/*
 * Bit flags that can be combined to mark a document's restrictions, with CANNOT_EDIT aliasing
 * Debugging.
 */
using System;

namespace NorleNo.Framework {
    [Flags]
    public enum CyDocRestrictions {
        None          = 0,
        Readonly      = 0x01,
        Debugging     = 0x02,
        InstalledFile = 0x04,
        CANNOT_EDIT   = Debugging,
    }
}
