/*
 * Breakpoint contract: a hardware address lookup that reports errors as CyErr, an enabled state,
 * and an attachable filter.
 */
using System.Xml.Serialization;
using NorleNo.Common.Base;

namespace NorleNo.Framework {
    public interface ICyBreakpoint {
        CyErr GetHardwareAddress(out ulong addr);

        bool Enabled {
            get;
        }

        ICyBreakpointFilter BreakpointFilter { get; set; }
    }
}
