using System;
using System.Collections.Generic;
using System.IO;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Arch
{
    /// <summary>
    /// A logic equation of an equation component, as text.
    /// </summary>
    public class CyEqn
    {
        private readonly string m_text;

        public CyEqn(string text)
        {
            m_text = text;
        }

        public void Print(TextWriter dst, CyPrintStyle style)
        {
            dst.Write(m_text);
        }
    }
}
