using System;
using System.Collections.Generic;
using System.IO;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Arch
{
    /// <summary>
    /// The carriers a hod owns; sorted, they are found by key.
    /// </summary>
    public class CyCarrierVec : CyVector<CyCarrier>
    {
        private readonly CyHod m_owner;

        public CyCarrierVec(CyHod owner)
        {
            m_owner = owner;
        }

        /// <summary>
        /// Binary search by CyCarrier.Key; the vector must be sorted. Null when absent.
        /// </summary>
        public CyCarrier LocateByKey(long key)
        {
            int lo = 0;
            int hi = Count - 1;
            while (lo <= hi)
            {
                int mid = (lo + hi) / 2;
                long k = this[mid].Key;
                if (k == key)
                {
                    return this[mid];
                }
                if (k < key)
                {
                    lo = mid + 1;
                }
                else
                {
                    hi = mid - 1;
                }
            }
            return null;
        }
    }
}
