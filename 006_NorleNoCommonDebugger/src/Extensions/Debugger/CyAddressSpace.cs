using System;
using System.Collections.Generic;

namespace NorleNo.Common.Debugger.Extensions.Debugger
{
    /// <summary>
    /// One physical address space of a device. Its offsets run from 0 to MaxAddress and start at
    /// HardwareAddress in the hardware's (and the back end's) addresses; an end address above the
    /// start bounds the space further.
    /// </summary>
    public class CyAddressSpace
    {
        private readonly List<CyAddressSpaceLimit> m_limits;

        public CyAddressSpace(String title, String description, UInt32 maxAddr, UInt32 startAddr,
                              UInt32 endAddr, CyAddressSpaceLimit[] limits)
        {
            Title = title;
            Description = description;
            MaxAddress = maxAddr;
            HardwareAddress = startAddr;
            EndAddress = endAddr;
            m_limits = new List<CyAddressSpaceLimit>(limits ?? new CyAddressSpaceLimit[0]);
        }

        public String Title { get; private set; }

        public String Description { get; private set; }

        /// <summary>The highest offset of the space.</summary>
        public UInt32 MaxAddress { get; private set; }

        /// <summary>The hardware address of offset 0.</summary>
        public UInt32 HardwareAddress { get; private set; }

        /// <summary>The last hardware address of the space; not above the start means unbounded.</summary>
        public UInt32 EndAddress { get; private set; }

        public IList<CyAddressSpaceLimit> Limits
        {
            get { return m_limits.AsReadOnly(); }
        }

        public void AddLimit(CyAddressSpaceLimit limit)
        {
            m_limits.Add(limit);
        }

        public void RemoveLimit(CyAddressSpaceLimit limit)
        {
            m_limits.Remove(limit);
        }

        /// <summary>
        /// True with the offset when the hardware address lies in this space.
        /// </summary>
        internal bool TryGetOffset(UInt32 hwAddress, out UInt32 offset)
        {
            offset = hwAddress - HardwareAddress;
            return hwAddress >= HardwareAddress && offset <= MaxAddress
                && (EndAddress <= HardwareAddress || hwAddress <= EndAddress);
        }

        public override String ToString()
        {
            return Title;
        }
    }
}
