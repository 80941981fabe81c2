using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.Transport;

namespace NorleNo.Common.Debugger.ARM
{
    /// <summary>
    /// The hardware of a Cortex-M0 chip of the device catalog: ARMv6-M registers and address space,
    /// with the code space sized from the device's flash.
    /// </summary>
    public class CyArmCortexM0Hardware : CyArmV6mHardware
    {
        /// <summary>
        /// The revision byte of the chip's ROM table (PID2).
        /// </summary>
        public const uint SILICON_REV_ADDR = 0xF0000FE8;

        public CyArmCortexM0Hardware(ICyDcDevice device)
            : base(SILICON_REV_ADDR, (uint)device.GetResource(CyDevCatRscs.FLASH_KB).IntValue * 1024)
        {
        }

        /// <summary>
        /// An ARM chip needs no port acquire sequence.
        /// </summary>
        public override CyPortAcquireData PortAcquireData
        {
            get { return CyPortAcquireData.NONE; }
        }
    }
}
