using System;
using System.Collections.Generic;
using System.IO;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Arch
{
    /// <summary>
    /// A signal (net) of the design.
    /// </summary>
    public class CySignal : IComparable<CySignal>
    {
        public CySignal(CyName name, bool isExternalPin)
        {
            Name = name;
            IsExternalPin = isExternalPin;
        }

        public CyName Name { get; private set; }

        /// <summary>
        /// True for a signal that leaves the chip through a pin.
        /// </summary>
        public bool IsExternalPin { get; private set; }

        public int CompareTo(CySignal other)
        {
            return ReferenceEquals(other, null) ? 1 : string.CompareOrdinal(Name, other.Name);
        }
    }
}
