/*
 * Models one architecture node in the device catalog: an element container created with no parent
 * that exposes its hardware-die children, either as a list or looked up by name.
 */
using System.Collections.Generic;

namespace NorleNo.Common.Db.DeviceDb.Catalog
{
    internal class CyDcArchitecture : CyDcElementContainer, ICyDcHardwareArchitecture
    {
        internal CyDcArchitecture(string name)
            : base(name, null, null)
        {
        }

        public IEnumerable<ICyDcHardwareDie> HardwareDies
        {
            get
            {
                return GetChildren<ICyDcHardwareDie>();
            }
        }

        public ICyDcHardwareDie GetHardwareDie(string dieName)
        {
            return GetChild<ICyDcHardwareDie>(dieName);
        }
    }
}
