namespace NorleNo.Common.Db.DeviceDb.Parse
{
    /// <summary>
    /// A product term of a netlist equation; the token class only names it.
    /// </summary>
    public class CyPterm
    {
    }
}
