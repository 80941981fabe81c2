using System.Collections.Generic;
using System.Linq;

namespace NorleNo.Common.Db.DeviceDb.Catalog
{
    /// <summary>
    /// The device catalog: the hardware architectures and the marketing families over the same
    /// devices. Devices are reached through the architectures, so each is seen once.
    /// </summary>
    internal class CyDcCatalog : CyDcElementContainer, ICyDcCatalog
    {
        private CyAutoDeviceSelectorCreator m_autoDeviceSelectorCreator;

        internal CyDcCatalog(ICollection<CyDcArchitecture> architectures, ICollection<CyDcMarketingFamily> families)
            : base("DeviceCatalog", null, null)
        {
            foreach (CyDcArchitecture a in architectures)
            {
                AddChild(a);
            }
            foreach (CyDcMarketingFamily f in families)
            {
                AddChild(f);
            }
        }

        public IEnumerable<ICyDcHardwareArchitecture> HardwareArchitectures
        {
            get { return GetChildren<ICyDcHardwareArchitecture>(); }
        }

        public IEnumerable<ICyDcMarketingFamily> MarketingFamilies
        {
            get { return GetChildren<ICyDcMarketingFamily>(); }
        }

        public ICyDcHardwareArchitecture GetHardwareArchitecture(string architectureName)
        {
            return GetChild<ICyDcHardwareArchitecture>(architectureName);
        }

        public ICyDcMarketingFamily GetMarketingFamily(string familyName)
        {
            return GetChild<ICyDcMarketingFamily>(familyName);
        }

        public override IEnumerable<ICyDcDevice> GetDevices()
        {
            return HardwareArchitectures.SelectMany(a => a.GetDevices());
        }

        public void RegisterAutoDeviceSelector(CyAutoDeviceSelectorCreator d)
        {
            m_autoDeviceSelectorCreator = d;
        }

        /// <summary>
        /// Null while no selector is registered.
        /// </summary>
        public ICyAutoDevSelector CreateAutoDeviceSelector()
        {
            return m_autoDeviceSelectorCreator == null ? null : m_autoDeviceSelectorCreator();
        }

        /// <summary>
        /// A part is valid when the catalog holds it as active; nbaPartNumber is its next best
        /// alternative part, or null.
        /// </summary>
        public bool DeviceIsValid(string part, out string nbaPartNumber)
        {
            CyDcDevice dev = (CyDcDevice)GetDevice(part);
            CyDcResource nba = dev == null ? null : dev.GetResource(CyDevCatRscs.NEXT_BEST_ALT_PART);
            nbaPartNumber = nba == null ? null : nba.StringValue;
            return dev != null && dev.Status == CyDcDeviceStatus.ACTIVE;
        }

        public string LookupDeviceDisplayName(uint siliconID, bool includeInvalidDevices)
        {
            return DisplayName(GetDevices().Cast<CyDcDevice>().Where(d => d.GetSiliconID() == siliconID), includeInvalidDevices);
        }

        public string LookupDeviceDisplayName(uint siliconID, CyDcSiliconRev rev, bool includeInvalidDevices)
        {
            return DisplayName(GetDevices().Cast<CyDcDevice>().Where(d => d.IsEquivilant(siliconID, rev)), includeInvalidDevices);
        }

        /// <summary>
        /// The part number of the first matching device, or null.
        /// </summary>
        private static string DisplayName(IEnumerable<CyDcDevice> devices, bool includeInvalidDevices)
        {
            CyDcDevice dev = devices.FirstOrDefault(d => includeInvalidDevices || d.Status == CyDcDeviceStatus.ACTIVE);
            return dev == null ? null : dev.PartNumber;
        }
    }
}
