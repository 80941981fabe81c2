using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.Debugger.GDB;

namespace NorleNo.Common.Debugger
{
    /// <summary>
    /// The debugger loaded for the device of the debug project: its GDB back end.
    /// </summary>
    public class CyDebugger
    {
        public CyDebugger(ICyDcDevice device, CyGdbBackend backend)
        {
            Device = device;
            Backend = backend;
        }

        public ICyDcDevice Device { get; private set; }

        public CyGdbBackend Backend { get; private set; }
    }
}
