namespace NorleNo.Common.Db.DeviceDb.CyRCGraph
{
    /// <summary>
    /// One selective spice netlist or cyprobe handed to the calculator; ICyOhmMeterQuery only
    /// names it.
    /// </summary>
    public class CySelectiveSpiceData
    {
    }
}
