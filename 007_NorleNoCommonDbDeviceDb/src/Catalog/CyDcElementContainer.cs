using System.Collections.Generic;
using System.Linq;

namespace NorleNo.Common.Db.DeviceDb.Catalog
{
    /// <summary>
    /// A catalog node holding child elements; its devices are the devices found below it. The
    /// default device is kept by part number and looked up among those devices when asked for.
    /// </summary>
    internal class CyDcElementContainer : CyDcElement, ICyDcContainer
    {
        private readonly List<CyDcElement> m_children = new List<CyDcElement>();
        private readonly string m_defaultDeviceName;

        internal CyDcElementContainer(string name, CyDcElementContainer parent,
            IDictionary<CyDevCatRscs, CyDcResource> resources, string defaultDevice)
            : base(name, parent, resources)
        {
            m_defaultDeviceName = defaultDevice;
        }

        internal CyDcElementContainer(string name, CyDcElementContainer parent, string defaultDevice)
            : this(name, parent, null, defaultDevice)
        {
        }

        internal void AddChild(CyDcElement child)
        {
            m_children.Add(child);
        }

        internal IEnumerable<T> GetChildren<T>()
        {
            return m_children.OfType<T>();
        }

        internal T GetChild<T>(string name) where T : class
        {
            return m_children.Where(c => c.Name == name).OfType<T>().FirstOrDefault();
        }

        public virtual IEnumerable<ICyDcDevice> GetDevices()
        {
            foreach (CyDcElement child in m_children)
            {
                if (child is CyDcDevice)
                {
                    yield return (CyDcDevice)child;
                }
                else if (child is CyDcElementContainer)
                {
                    foreach (ICyDcDevice dev in ((CyDcElementContainer)child).GetDevices())
                    {
                        yield return dev;
                    }
                }
            }
        }

        /// <summary>
        /// The device named as default, else the largest device.
        /// </summary>
        public ICyDcDevice DefaultDevice
        {
            get
            {
                ICyDcDevice dev = string.IsNullOrEmpty(m_defaultDeviceName) ? null : GetDevice(m_defaultDeviceName);
                return dev ?? LargestDevice;
            }
        }

        /// <summary>
        /// The active device with the most flash, then SRAM, then I/O, of any revision; null if none.
        /// </summary>
        public ICyDcDevice LargestDevice
        {
            get { return Largest(GetDevices().Cast<CyDcDevice>()); }
        }

        public ICyDcDevice GetLargestDevice(CyDcSiliconRev rev)
        {
            return Largest(GetDevices().Cast<CyDcDevice>().Where(d => d.IsRevisionEquivilant(rev)));
        }

        private static ICyDcDevice Largest(IEnumerable<CyDcDevice> devices)
        {
            return devices.Where(d => d.Status == CyDcDeviceStatus.ACTIVE)
                .OrderByDescending(d => Size(d, CyDevCatRscs.FLASH_KB))
                .ThenByDescending(d => Size(d, CyDevCatRscs.SRAM_KB))
                .ThenByDescending(d => Size(d, CyDevCatRscs.IO_COUNT))
                .FirstOrDefault();
        }

        private static double Size(ICyDcDevice dev, CyDevCatRscs rsc)
        {
            CyDcResource r = dev.GetResource(rsc);
            return (r != null && r.IsDouble) ? r.DoubleValue : 0;
        }

        public bool HasValidDevices
        {
            get { return GetDevices().Cast<CyDcDevice>().Any(d => d.Status == CyDcDeviceStatus.ACTIVE); }
        }

        /// <summary>
        /// The devices equivalent to the silicon ID and revision; an active one is preferred.
        /// </summary>
        public ICyDcDevice GetDevice(uint siliconId, CyDcSiliconRev rev)
        {
            return Prefer(GetDevices().Cast<CyDcDevice>().Where(d => d.IsEquivilant(siliconId, rev)));
        }

        /// <summary>
        /// Asks the child containers, so a die can map the ID its own way.
        /// </summary>
        public virtual ICyDcDevice GetDevice(uint siliconId)
        {
            List<ICyDcDevice> found = new List<ICyDcDevice>();
            foreach (CyDcElement child in m_children)
            {
                CyDcDevice dev = child as CyDcDevice;
                ICyDcDevice match = dev != null ? (dev.GetSiliconID() == siliconId ? dev : null)
                    : ((CyDcElementContainer)child).GetDevice(siliconId);
                if (match != null)
                {
                    found.Add(match);
                }
            }
            return Prefer(found.Cast<CyDcDevice>());
        }

        public ICyDcDevice GetDevice(string part)
        {
            return GetDevices().FirstOrDefault(d => d.PartNumber == part);
        }

        private static ICyDcDevice Prefer(IEnumerable<CyDcDevice> devices)
        {
            return devices.OrderBy(d => d.Status != CyDcDeviceStatus.ACTIVE).FirstOrDefault();
        }
    }
}
