using System;
using System.Collections.Generic;
using System.IO;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Arch
{
    /// <summary>
    /// A box of routing switches; the marked switches are saved and restored by the chip data.
    /// </summary>
    public abstract class CySwitchBox : CyBox
    {
        private CyVector<ulong> m_marked = new CyVector<ulong>();

        protected CySwitchBox(CyHod owner, CyLocation loc, string boxName)
            : base(owner, loc, boxName)
        {
        }

        internal CyVector<ulong> pvt_GetMarkedList()
        {
            return m_marked;
        }

        internal void pvt_SetMarkedList(CyVector<ulong> marked)
        {
            m_marked = marked;
        }
    }
}
