using System;
using System.Collections.Generic;
using System.IO;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Arch
{
    /// <summary>
    /// A connection point of a box, at index JackIdx, with the signal on it.
    /// </summary>
    public class CyJack : IComparable<CyJack>, IComparable<int>
    {
        public CyJack(ICyJackOwner owner, int jackIdx)
        {
            Owner = owner;
            JackIdx = jackIdx;
        }

        public ICyJackOwner Owner { get; private set; }

        public int JackIdx { get; private set; }

        public CySignal Signal { get; private set; }

        public void SetSignal(CySignal signal)
        {
            Signal = signal;
        }

        public string Name
        {
            get { return Owner.GetOwnedJackName(JackIdx); }
        }

        /// <summary>
        /// The part of the name that tells the jack apart within its box.
        /// </summary>
        public string NameTag
        {
            get { return "_" + JackIdx; }
        }

        public int CompareTo(CyJack other)
        {
            return JackIdx.CompareTo(other.JackIdx);
        }

        public int CompareTo(int jackIdx)
        {
            return JackIdx.CompareTo(jackIdx);
        }
    }
}
