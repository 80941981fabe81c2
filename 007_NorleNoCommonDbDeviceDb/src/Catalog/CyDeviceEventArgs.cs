/*
 * Event argument that carries a single catalog device to handlers, set once in the constructor and
 * read-only afterwards.
 */
using System;

namespace NorleNo.Common.Db.DeviceDb.Catalog
{
    public class CyDeviceEventArgs : EventArgs
    {
        private ICyDcDevice m_device;

        public ICyDcDevice Device
        {
            get
            {
                return m_device;
            }
        }

        public CyDeviceEventArgs(ICyDcDevice device)
        {
            m_device = device;
        }
    }
}
