using System;
using System.Collections.Generic;
using System.IO;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Arch
{
    /// <summary>
    /// Hands out one CyName per text, so names compare by reference.
    /// </summary>
    public class CyNameMgr
    {
        private readonly Dictionary<string, CyName> m_names = new Dictionary<string, CyName>();

        public CyName FindName(string name)
        {
            CyName n;
            if (!m_names.TryGetValue(name, out n))
            {
                n = new CyName(name);
                m_names.Add(name, n);
            }
            return n;
        }
    }
}
