using System.Collections.Generic;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.Transport;

namespace NorleNo.Common.Debugger.ARM
{
    /// <summary>
    /// Replaces a probe's generic target with an ARM target when the catalog holds a Cortex-M0
    /// device of its silicon ID.
    /// </summary>
    public class CyArmTargetProvider : ICyTargetProvider
    {
        public void TryRefineTargets(IList<IBrinoVexTarget> targets)
        {
            ICyDcCatalog catalog = CyDcPlugin.GetAppPlugin().DeviceCatalog;
            for (int i = 0; i < targets.Count; i++)
            {
                CyUnknownTarget target = targets[i] as CyUnknownTarget;
                ICyDcDevice device = target == null ? null : catalog.GetDevice(target.SiliconID);
                if (device != null && device.HardwareDie.ProcessorType == CyDcProcessorType.CortexM0)
                {
                    targets[i] = new CyArmCortexM0Target(target.Channel, i, device);
                }
            }
        }
    }
}
