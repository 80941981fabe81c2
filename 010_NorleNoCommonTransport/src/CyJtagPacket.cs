namespace NorleNo.Common.Transport
{
    /// <summary>
    /// A packet holding a single JTAG transaction
    /// </summary>
    /// <remarks>
    /// See http://www.xjtag.com/support-jtag/jtag-circuits/3-wire-jtag-circuits/ for details of 3-wire serial JTAG protocol
    /// </remarks>
    [System.Diagnostics.DebuggerDisplay("Data.Length={Data.Length} {FirstValidResultBit} {ValidResultBits}")]
    public class CyJtagPacket
    {
        const int BITS_PER_BYTE = 8;

        public readonly CyJtagState State;
        public readonly uint FirstValidResultBit;
        public readonly uint ValidResultBits;
        public readonly bool PerformRead;

        private bool[] _data;
        private bool[] _result;

        /// <summary>
        /// Bit values to both read and write.
        /// </summary>
        public bool[] Data                  { get { return _data; } protected set { _data = value; } }

        /// <summary>
        /// Bit values output from the device during the transaction.
        /// </summary>
        public bool[] Result                { get { return _result; } set { _result = value; } }

        /// <summary>
        /// firstValid and validCount pick out the bits of Result the caller cares about.
        /// </summary>
        public CyJtagPacket(CyJtagState state, uint firstValid, uint validCount, bool[] data)
        {
            State = state;
            Data = data;
            FirstValidResultBit = firstValid;
            ValidResultBits = validCount;
            // A packet with no valid result bits is treated as write-only.
            PerformRead = validCount != 0;
        }
    }
}
