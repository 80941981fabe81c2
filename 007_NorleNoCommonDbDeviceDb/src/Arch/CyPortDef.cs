using System;
using System.Collections.Generic;
using System.IO;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Arch
{
    /// <summary>
    /// A port of a component definition: name, direction, width (named or fixed) and signal type.
    /// </summary>
    public class CyPortDef
    {
        private bool m_allowSetSignal = true;

        public CyPortDef(string name, CyDirection dir, string widthName, int fixedWidth, bool isGenerated, CySignalType sigType)
        {
            Name = name;
            Direction = dir;
            WidthName = widthName;
            FixedWidth = fixedWidth;
            IsGenerated = isGenerated;
            SignalType = sigType;
        }

        public string Name { get; private set; }
        public CyDirection Direction { get; private set; }
        public string WidthName { get; private set; }
        public int FixedWidth { get; private set; }
        public bool IsGenerated { get; private set; }
        public CySignalType SignalType { get; private set; }

        /// <summary>
        /// Ports whose signal is set by the definition itself forbid setting it from outside.
        /// </summary>
        public void ClearAllowSetSignal()
        {
            m_allowSetSignal = false;
        }

        public void Print(TextWriter dst, CyPrintStyle style)
        {
            style.PrintIndent(dst);
            dst.WriteLine("port {0} {1} [{2}] {3}", Name, Direction, WidthName ?? FixedWidth.ToString(), SignalType);
        }
    }
}
