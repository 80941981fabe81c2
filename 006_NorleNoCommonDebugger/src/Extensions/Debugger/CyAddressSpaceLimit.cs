namespace NorleNo.Common.Debugger.Extensions.Debugger
{
    /// <summary>
    /// A range of an address space that the debugger must treat specially: registers that must
    /// not be read (reading clears them) or can only be written, or the range where hardware
    /// breakpoints can be set.
    /// </summary>
    public class CyAddressSpaceLimit
    {
        public enum CyLimitType
        {
            /// <summary>Reading has side effects; the range is not read by the debugger.</summary>
            ReadOnly,
            /// <summary>The range can only be written.</summary>
            WriteOnly,
            /// <summary>Hardware breakpoints can be set in the range.</summary>
            BPT,
        }

        public CyAddressSpaceLimit(uint address, uint size, CyLimitType type)
        {
            Address = address;
            Size = size;
            Type = type;
        }

        public uint Address { get; private set; }

        public uint Size { get; private set; }

        public CyLimitType Type { get; private set; }
    }
}
