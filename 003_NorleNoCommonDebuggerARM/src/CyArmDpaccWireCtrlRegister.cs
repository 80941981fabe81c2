using System.Linq;

namespace NorleNo.Common.Debugger.ARM
{
    /// <summary>
    /// Defines the Wire Control Register that configures the protocol turn
    /// around time for SWD and JTAG debug access ports.
    /// </summary>
    public class CyArmDpaccWireCtrlRegister : ICyDebugInterfaceRegister
    {
        #region Fields

        /// <summary>
        /// The turnaround field is bits 0..1 of byte 1; the wire mode field is bits 6..7 of byte 0.
        /// </summary>
        private const byte TURN_CYCLE_ENABLE = 2 + 1;
        private const byte TURN_CYCLE_MASK = unchecked((byte)~TURN_CYCLE_ENABLE);
        private const byte WIRE_MODE_ENABLE = 128 + 64;
        private const byte WIRE_MODE_MASK = unchecked((byte)~WIRE_MODE_ENABLE);
        private byte[] m_value;

        /// <summary>
        /// The register's address from bits 2..3. 
        /// CyArmDpaccWireCtrlRegister sets bits 0..7 to 0x01
        /// </summary>
        private const byte ADDRESS = 0x01;

        #endregion

        #region Constructors

        public CyArmDpaccWireCtrlRegister()
        {
            Reset();
        }

        #endregion

        #region Properties
        /// <summary>
        /// Gets how many turn cycles around time the
        /// applicable debug access port to settle before
        /// doing any other transaction.
        /// </summary>
        public CyTurnAroundTime TurnCycles
        {
            get
            {
                return (CyTurnAroundTime) (m_value[1] & TURN_CYCLE_ENABLE);
            }
            set
            {
                // The enum value is ORed in without masking, so it must fit in bits 0..1.
                m_value[1] = (byte)(((byte)(m_value[1] & TURN_CYCLE_MASK)) | (byte)value);
            }
        }

        /// <summary>
        /// Gets the Wire Mode bit.
        /// Always 00 for Serial Wire Debug
        /// Always 01 for JTAG
        /// </summary>
        public byte WireMode
        {
            get
            {
                return (byte)((m_value[0] & WIRE_MODE_ENABLE) >> 6);
            }
            set
            {
                // Only the low two bits of value survive the shift and cast. Both 1 and 5 store
                // 0x40.
                m_value[0] = (byte)((byte)(m_value[0] & WIRE_MODE_MASK) | (byte)(value << 6));
            }
        }

        /// <summary>
        /// Gets if this register is AP or DP
        /// </summary>
        public bool APnDP
        {
            get { return false; }
        }

        /// <summary>
        /// Gets the address for this register
        /// </summary>
        public byte Address
        {
            get { return ADDRESS; }
        }

        /// <summary>
        /// The 4-byte representation of this register
        /// </summary>
        public byte[] Value
        {
            get { return new byte[] { m_value[0], m_value[1], m_value[2], m_value[3] }; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Resets all the register values to 0
        /// </summary>
        public void Reset()
        {
            m_value = new byte[4];
        }

        /// <summary>
        /// Resets the register based on the 4-byte value parameter
        /// </summary>
        /// <param name="value">The 4 byte array to parse</param>
        /// <returns>True if the register parsed the value correctly, else false</returns>
        public bool ParseValue(byte[] value)
        {
            // A null array throws here. Byte 2 must be zero, byte 1 may hold only the turnaround
            // bits, and bits 1..3 of byte 0 must be clear. Any other value is rejected, and the
            // old value stays.
            bool valid = (value.Length == 4) &&
                         (value[2] == 0) &&
                         ((value[1] & TURN_CYCLE_MASK) == 0) &&
                         ((value[0] & 14) == 0);

            if (valid)
            {
                // Keeps the caller's array by reference, so later writes to it change this
                // register.
                m_value = value;
            }

            return valid;
        }

        #endregion
    }
}
