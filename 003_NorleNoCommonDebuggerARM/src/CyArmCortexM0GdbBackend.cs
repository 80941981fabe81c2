using NorleNo.Common.Db.DeviceDb.Catalog;

namespace NorleNo.Common.Debugger.ARM
{
    /// <summary>
    /// The GDB back end of a Cortex-M0 chip of the device catalog; the debugger plug-in creates it
    /// for the selected device.
    /// </summary>
    public class CyArmCortexM0GdbBackend : CyArmGdbBackend
    {
        /// <summary>
        /// The debug server, in the install's bin folder.
        /// </summary>
        public const string STUB_EXE = "armgdbserver.exe";

        public CyArmCortexM0GdbBackend(ICyDcDevice device)
            : base(new CyArmCortexM0Hardware(device), STUB_EXE)
        {
        }
    }
}
