using NorleNo.Common.Db.DeviceDb.Arch;

namespace NorleNo.Common.Db.DeviceDb.Parse
{
    /// <summary>
    /// A port direction keyword of a netlist (in, out, inout, buffer) with its text.
    /// </summary>
    public class CyDirName
    {
        public CyDirName(CyName name, CyDirection direction)
        {
            Name = name;
            Direction = direction;
        }

        public CyName Name { get; private set; }

        public CyDirection Direction { get; private set; }
    }
}
