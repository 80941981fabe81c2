/*
 * Names the SPICE simulation tools as values of one enumeration.
 */
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.CyRCGraph
{
    public enum CySupportedSpiceTools
    {
        LTSPICE,
        NGSPICE,
        ZZZ
    }
}
