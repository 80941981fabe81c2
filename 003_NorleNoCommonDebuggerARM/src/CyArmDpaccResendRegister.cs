using System.Linq;

namespace NorleNo.Common.Debugger.ARM
{
    /// <summary>
    ///The Resend Register is a V1.0 version of the ARM Debug Port Interface
    /// </summary>
    public class CyArmDpaccResendRegister : ICyDebugInterfaceRegister
    {
        #region Fields

        /// <summary>
        /// The register's address from bits 2..3. 
        /// CyArmDpaccResendRegister sets bits 0..7 to 0x02
        /// </summary>
        private const byte ADDRESS = 0x02;

        /// <summary>
        /// Holds only the raw four bytes; no fields are decoded.
        /// </summary>
        private byte[] m_value;

        #endregion

        #region Constructors

        public CyArmDpaccResendRegister()
        {
            Reset();
        }

        #endregion

        #region Properties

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
            // Returns a fresh copy on every call, so callers cannot alter the stored bytes through
            // it.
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
            // clear; byte 3 is not checked. A rejected value leaves the stored bytes unchanged.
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
