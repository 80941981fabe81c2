using System;
using System.Collections.Generic;
using System.IO;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Arch
{
    /// <summary>
    /// A place on the chip: a column and a row.
    /// </summary>
    public class CyLocation
    {
        private readonly int m_x;
        private readonly int m_y;

        public CyLocation(int x, int y)
        {
            m_x = x;
            m_y = y;
        }

        /// <summary>
        /// The location as it appears in carrier names, e.g. "3_5".
        /// </summary>
        public string LocationForName
        {
            get { return m_x + "_" + m_y; }
        }

        /// <summary>
        /// Column and row packed into the low 48 bits; the carrier type goes above them.
        /// </summary>
        public long GetLocationAsLong()
        {
            return ((long)(uint)m_x << 24) | (uint)m_y & 0xFFFFFF;
        }

        public void Print(TextWriter dst, CyPrintStyle style)
        {
            dst.Write("({0},{1})", m_x, m_y);
        }
    }
}
