using System.Linq;

namespace NorleNo.Common.Debugger.ARM
{
    /// <summary>
    /// Defines the Select Register that Selects which AP Bank is used,
    /// as well as which register bank should be used (control or bank register)
    /// </summary>
    public class CyArmDpaccApaccSelectRegister : ICyDebugInterfaceRegister
    {
        #region Fields

        private byte[] m_value;

        /// <summary>
        /// The register's address from bits 2..3. 
        /// CyArmDpaccApaccSelectRegister sets bits 0..7 to 0x02
        /// </summary>
        private const byte ADDRESS = 0x02;

        #endregion

        #region Constructors

        public CyArmDpaccApaccSelectRegister()
        {
            Reset();
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets and sets the AP Bank select
        /// </summary>
        public byte ApSelect
        {
            get
            {
                return m_value[3];
            }
            set
            {
                // ApSelect owns all of byte 3.
                m_value[3] = value;
            }
        }

        /// <summary>
        /// Gets and sets the Ap Bank Select
        /// </summary>
        public byte ApBankSelect
        {
            get
            {
                return (byte)(m_value[0] >> 4);
            }
            set
            {
                // Only the low four bits of value reach the upper nibble of byte 0, so 0x1F stores
                // 0xF0. The low nibble, which holds ContrlSelect, is kept.
                m_value[0] = (byte)((m_value[0] & 15) | (value << 4));
            }
        }

        /// <summary>
        /// Gets and sets the ContrlSelect bit;
        /// </summary>
        public bool ContrlSelect
        {
            get
            {
                return ((m_value[0] & 1) > 0);
            }
            set
            {
                // 254 clears bit 0 and keeps the rest of byte 0.
                m_value[0] = (byte)((value) ? m_value[0] | 1 : m_value[0] & 254);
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
            // A null array throws here. Bytes 1 and 2 must be zero and bits 1..3 of byte 0 must be
            // clear; byte 3 is not checked. For example, byte 0 = 0xF1 passes and 0x02 fails.
            bool valid = (value.Length == 4) &&
                         (value[2] == 0) &&
                         (value[1] == 0) &&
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
