using System;
using System.Collections.Generic;
using System.IO;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Arch
{
    /// <summary>
    /// A small non-zero number per carrier type, given in the order the types are first asked for.
    /// </summary>
    public static class CyCarrierTypeHash
    {
        private static readonly Dictionary<Type, ushort> m_hashes = new Dictionary<Type, ushort>();

        public static ushort GetHash(Type carrierType)
        {
            lock (m_hashes)
            {
                ushort h;
                if (!m_hashes.TryGetValue(carrierType, out h))
                {
                    h = (ushort)(m_hashes.Count + 1);
                    m_hashes.Add(carrierType, h);
                }
                return h;
            }
        }
    }
}
