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
        private static readonly Dictionary<Type, ushort> s_hashes = new Dictionary<Type, ushort>();

        public static ushort GetHash(Type carrierType)
        {
            lock (s_hashes)
            {
                ushort h;
                if (!s_hashes.TryGetValue(carrierType, out h))
                {
                    h = (ushort)(s_hashes.Count + 1);
                    s_hashes.Add(carrierType, h);
                }
                return h;
            }
        }
    }
}
