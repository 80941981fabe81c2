/*
 * Builds the Cortex-M0 hardware from the catalog device and passes the device's silicon ID to the
 * base class in both ID slots. GetSiliconRevision reads the revision byte from the target only
 * while SiliconRevision is still unassigned, then stores the mapped value so later calls skip the
 * read.
 */
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.Transport;

namespace NorleNo.Common.Debugger.ARM
{
    /// <summary>
    /// A Cortex-M0 chip of the device catalog, debugged over SWD or JTAG.
    /// </summary>
    public class CyArmCortexM0Target : CyArmTarget
    {
        private readonly CyArmCortexM0Hardware m_hardware;

        /// <summary>
        /// Chains to the private constructor so that one hardware object goes both to the base
        /// class and to m_hardware.
        /// </summary>
        public CyArmCortexM0Target(IBrinoVexChannel channel, int jtagChainIdx, ICyDcDevice device)
            : this(channel, jtagChainIdx, device.GetSiliconID(), new CyArmCortexM0Hardware(device))
        {
        }

        private CyArmCortexM0Target(IBrinoVexChannel channel, int jtagChainIdx, uint siliconID, CyArmCortexM0Hardware hardware)
            : base(channel, jtagChainIdx, siliconID, siliconID, hardware)
        {
            m_hardware = hardware;
        }

        /// <summary>
        /// Reads the revision byte once after Initialize and maps it through the catalog's die.
        /// </summary>
        public override CyErr GetSiliconRevision(out CyDcSiliconRev revision)
        {
            CyErr err = CyErr.Ok;
            // A failed read leaves the revision unassigned, so the next call tries the read again.
            if (SiliconRevision == CyDcSiliconRev.UNASSIGNED)
            {
                byte[] buf;
                err = ReadMem(m_hardware.SiliconRevisionRegister.Address, 1, out buf, 1);
                if (err.IsOk)
                {
                    ICyDcDevice device = CyDcPlugin.GetAppPlugin().DeviceCatalog.GetDevice(CypressSiliconID);
                    SiliconRevision = device.HardwareDie.GetReverseSiliconRevMapping(buf[0]);
                }
            }
            // On a failed read this hands back the unassigned value together with the error.
            revision = SiliconRevision;
            return err;
        }
    }
}
