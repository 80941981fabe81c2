using System.Linq;

namespace NorleNo.Common.Debugger.ARM
{
    /// <summary>
    /// Represents ARM AHB-AP's Control/Status Word Register
    /// </summary>
    public class CyArmApaccCtrlStatWrdRegister : ICyDebugXferSizeRegister, ICyDebugInterfaceRegister
    {
        #region Fields

        /// <summary>
        /// Each single-bit ENABLE constant is ORed in to set its flag. The matching MASK is its
        /// byte complement and is ANDed in to clear only that bit.
        /// </summary>
        private const byte MASTER_TYPE_ENABLE = 32;
        /// <summary>
        /// unchecked is required because ~ yields a negative int, and that constant cannot be cast
        /// to byte without it. For example, ~32 becomes 0xDF.
        /// </summary>
        private const byte MASTER_TYPE_MASK = unchecked((byte)~MASTER_TYPE_ENABLE);
        private const byte USER_PRIV_ENABLE = 2;
        private const byte USER_PRIV_MASK = unchecked((byte)~USER_PRIV_ENABLE);
        /// <summary>
        /// This is a four-bit field rather than a flag: 15 selects bits 0..3 of byte 1.
        /// </summary>
        private const byte OPERATION_MODE_ENABLE = 15;
        private const byte OPERATION_MODE_MASK = unchecked((byte)~OPERATION_MODE_ENABLE);
        private const byte XFER_IN_PROG_ENABLE = 128;
        private const byte XFER_IN_PROG_MASK = unchecked((byte)~XFER_IN_PROG_ENABLE);
        private const byte DEBUG_ST_ENABLE = 64;
        private const byte DEBUG_ST_MASK = unchecked((byte)~DEBUG_ST_ENABLE);
        /// <summary>
        /// Clears bits 4..5 of byte 0, where the address increment field sits, leaving 0xCF.
        /// </summary>
        private const byte ADDR_INC_MASK = unchecked((byte)~(16 + 32));
        private const byte XFER_SIZE_MASK = unchecked((byte)~(1 + 2));

        private byte[] m_value;

        /// <summary>
        /// The register's address from bits 2..3. 
        /// CyArmApaccCtrlStatWrdRegister sets bits 0..7 to 0
        /// </summary>
        private const byte ADDRESS = 0x00;

        #endregion

        #region Constructors

        public CyArmApaccCtrlStatWrdRegister()
        {
            // Every accessor indexes m_value, so the array must exist before any property is used.
            Reset();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets and sets the if the access is a master type access.
        /// </summary>
        public bool MasterType
        {
            get
            {
                return ((m_value[3] & MASTER_TYPE_ENABLE) > 0);
            }
            set
            {
                m_value[3] = (byte)((value) ? m_value[3] | MASTER_TYPE_ENABLE : m_value[3] & MASTER_TYPE_MASK);
            }
        }
        /// <summary>
        /// Gets and sets the if the access is a user type privilege access.
        /// </summary>
        public bool UserPrivilege
        {
            get
            {
                return ((m_value[3] & USER_PRIV_ENABLE) > 0);
            }
            set
            {
                m_value[3] = (byte)((value) ? m_value[3] | USER_PRIV_ENABLE : m_value[3] & USER_PRIV_MASK);
            }
        }

        /// <summary>
        /// Gets and sets the Spec defined operation mode.
        /// </summary>
        public byte OperationMode
        {
            get
            {
                return (byte)(m_value[1] & OPERATION_MODE_ENABLE);
            }
            set
            {
                // value is ORed in without masking, so it must stay within 0..15. Higher bits
                // would land in the upper nibble of byte 1.
                m_value[1] = (byte)((byte)(m_value[1] & OPERATION_MODE_MASK) | value);
            }
        }

        /// <summary>
        /// Gets and sets the if transfer is in progress.
        /// </summary>
        public bool TransferInProgress
        {
            get
            {
                return ((m_value[0] & XFER_IN_PROG_ENABLE) > 0);
            }
            set
            {
                m_value[0] = (byte)((value) ? m_value[0] | XFER_IN_PROG_ENABLE : m_value[0] & XFER_IN_PROG_MASK);
            }
        }

        /// <summary>
        /// Gets and sets the JTAG debug mode status.
        /// </summary>
        public bool DebugStatus
        {
            get
            {
                return ((m_value[0] & DEBUG_ST_ENABLE) > 0);
            }
            set
            {
                m_value[0] = (byte)((value) ? m_value[0] | DEBUG_ST_ENABLE : m_value[0] & DEBUG_ST_MASK);
            }
        }

        /// <summary>
        /// Gets and sets the address increment mode.
        /// </summary>
        public AddrIncrement AddressIncrement
        {
            get
            {
                return (AddrIncrement)((Value[0] >> 4) & (1 + 2));
            }
            set
            {
                // The enum is shifted into bits 4..5, so INCREMENT_PACKED (2) writes 0x20.
                m_value[0] = (byte)((byte)(m_value[0] & ADDR_INC_MASK) | ((byte)value << 4));
            }
        }

        /// <summary>
        /// Gets and sets the Size of the current transfer
        /// </summary>
        public Extensions.Debugger.CyDataTransferSize TransferSize
        {
            get
            {
                return (Extensions.Debugger.CyDataTransferSize)(Value[0] & (1 + 2));
            }
            set
            {
                m_value[0] = (byte)(((byte)(m_value[0] & XFER_SIZE_MASK) | (byte)value));
            }
        }

        /// <summary>
        /// Gets if this register is AP or DP
        /// </summary>
        public bool APnDP
        {
            get { return true; }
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
            // Returns a fresh copy on every call, so changing the result never changes the
            // register.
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
            // A null array throws here instead of returning false. Byte 3 may carry only bits 32
            // and 2, and byte 1 only its low nibble; bytes 0 and 2 are not checked. For example,
            // 0x22 in byte 3 passes and 0x23 fails.
            bool valid = (value.Length == 4) &&
                         ((value[3] & MASTER_TYPE_MASK & USER_PRIV_MASK) == 0) &&
                         ((value[1] & OPERATION_MODE_MASK) == 0);

            if (valid)
            {
                // The caller's array is kept, not copied, so later writes to it change this
                // register. A rejected value leaves the old one in place.
                m_value = value;
            }

            return valid;
        }

        #endregion

        public enum AddrIncrement : byte
        {
            INCREMENT_OFF = 0x00,
            INCREMENT_SINGLE = 0x01,
            INCREMENT_PACKED = 0x02,
            RESERVED = 0x03,
        }
    }
}
