using System.Linq;

namespace NorleNo.Common.Debugger.ARM
{
    /// <summary>
    /// CyArmDpaccCtrlStatRegister class definition
    /// </summary>
    public class CyArmDpaccCtrlStatRegister : ICyDebugInterfaceRegister
    {
        #region Fields

        /// <summary>
        /// Bits 6, 4 and 2 of byte 3 are requests and have setters. Bits 7, 5 and 3 are the
        /// matching acknowledges, which have no setter and change only through ParseValue or Reset.
        /// </summary>
        private const byte SYSPWR_ENABLE = 128;
        private const byte SYSPWR_REQ_ENABLE = 64;
        private const byte SYSPWR_REQ_MASK = unchecked((byte)~SYSPWR_REQ_ENABLE);
        private const byte DBGPWR_ENABLE = 32;
        private const byte DBGPWR_REQ_ENABLE = 16;
        private const byte DBGPWR_REQ_MASK = unchecked((byte)~DBGPWR_REQ_ENABLE);
        private const byte DBGRSTACK_ENABLE = 8;
        private const byte DBGRSTACK_REQ_ENABLE = 4;
        private const byte DBGRSTACK_REQ_MASK = unchecked((byte)~DBGRSTACK_REQ_ENABLE);
        private const byte TRNS_CNT_MASK = 15;
        private const byte MASK_LANE_ENABLE = 15;
        private const byte MASK_LANE_MASK = unchecked((byte)~MASK_LANE_ENABLE);
        private const byte WRDATAERR_ENABLE = 128;
        private const byte READOK_ENABLE = 64;
        private const byte STICKERR_ENABLE = 32;
        private const byte STICKCMP_ENABLE = 16;
        /// <summary>
        /// Clears bits 2..3 of byte 0, the transfer mode field, leaving 0xF3.
        /// </summary>
        private const byte XFERMODE_MASK = unchecked((byte)~(4 + 8));
        private const byte STICKOVRRUN_ENABLE = 2;
        private const byte OVRRUN_DET_ENABLE = 1;
        private const byte OVRRUN_DET_MASK = unchecked((byte)~OVRRUN_DET_ENABLE);

        private byte[] m_value;

        /// <summary>
        /// The register's address from bits 2..3. 
        /// CyArmDpaccCtrlStatRegister sets bits 0..7 to 0x01
        /// </summary>
        private const byte ADDRESS = 0x01;

        #endregion

        #region Constructors

        public CyArmDpaccCtrlStatRegister()
        {
            Reset();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the System Power acknowledge bit
        /// </summary>
        public bool SysPowerAck
        {
            get
            {
                return ((m_value[3] & SYSPWR_ENABLE) > 0);
            }
        }

        /// <summary>
        /// Gets and sets the System Power Request acknowledge bit
        /// </summary>
        public bool SysPowerReq
        {
            get
            {
                return ((m_value[3] & SYSPWR_REQ_ENABLE) > 0);
            }
            set
            {
                m_value[3] = (byte)((value) ? m_value[3] | SYSPWR_REQ_ENABLE : m_value[3] & SYSPWR_REQ_MASK);
            }
        }

        /// <summary>
        /// Gets the Debug Power acknowledge bit
        /// </summary>
        public bool DbgPowerAck
        {
            get
            {
                return ((Value[3] & DBGPWR_ENABLE) > 0);
            }
        }

        /// <summary>
        /// Gets and sets the Debug Power Request acknowledge bit
        /// </summary>
        public bool DbgPowerReq
        {
            get
            {
                return ((m_value[3] & DBGPWR_REQ_ENABLE) > 0);
            }
            set
            {
                m_value[3] = (byte)((value) ? m_value[3] | DBGPWR_REQ_ENABLE : m_value[3] & DBGPWR_REQ_MASK);
            }
        }

        /// <summary>
        /// Gets the Debug Reset acknowledge bit
        /// </summary>
        public bool DbgResetAck
        {
            get
            {
                return ((m_value[3] & DBGRSTACK_ENABLE) > 0);
            }
        }

        /// <summary>
        /// Gets and sets the Debug Reset Request acknowledge bit
        /// </summary>
        public bool DbgResetReq
        {
            get
            {
                return ((m_value[3] & DBGRSTACK_REQ_ENABLE) > 0);
            }
            set
            {
                m_value[3] = (byte)((value) ? m_value[3] | DBGRSTACK_REQ_ENABLE : m_value[3] & DBGRSTACK_REQ_MASK);
            }
        }

        /// <summary>
        /// Gets and sets the transaction count in pushed verify and pushed compare modes
        /// </summary>
        public ushort TransactionCount
        {
            get
            {
                // The count is 12 bits split across two bytes. Its low nibble is the upper nibble
                // of byte 1 and its upper eight bits are byte 2. For example, byte 2 = 0x12 with
                // byte 1 = 0x3X reads as 0x123.
                return (ushort)((m_value[2] << 4) | (m_value[1] >> 4));
            }
            set
            {
                // Only the low four bits of value survive the byte cast and go into the upper
                // nibble. The low nibble, which holds MaskLane, is kept.
                m_value[1] = (byte)((m_value[1] & 15) | (value << 4));
                // Bits above 11 are dropped, so 0x1000 is stored as 0.
                m_value[2] = (byte)(value >> 4);
            }
        }

        /// <summary>
        /// Gets and sets the current state of the pushed compare mask
        /// </summary>
        public byte MaskLane
        {
            get
            {
                return (byte)(m_value[1] & MASK_LANE_ENABLE);
            }
            set
            {
                // value is ORed in without masking. Anything above 15 would change the transaction
                // count held in the upper nibble of byte 1.
                m_value[1] = (byte)(((byte)(m_value[1] & MASK_LANE_MASK)) | value);
            }
        }

        /// <summary>
        /// Gets the write data fault sticky error bit
        /// </summary>
        public bool WriteDataError
        {
            get
            {
                return ((m_value[0] & WRDATAERR_ENABLE) > 0);
            }
        }

        /// <summary>
        /// Gets the ready acknowledge error bit
        /// </summary>
        public bool ReadOk
        {
            get
            {
                return ((m_value[0] & READOK_ENABLE) > 0);
            }
        }

        /// <summary>
        /// Gets and sets the sticky error bit during a transfer
        /// </summary>
        public bool StickyError
        {
            get
            {
                return ((m_value[0] & STICKERR_ENABLE) > 0);
            }
            set
            {
                // ~ on the constant gives an int, so no unchecked is needed here; the AND result
                // is cast back to byte.
                m_value[0] = (byte)((value) ? m_value[0] | STICKERR_ENABLE : m_value[0] & (~STICKERR_ENABLE));
            }
        }

        /// <summary>
        /// Gets and sets the sticky compare bit for pushed compare modes
        /// </summary>
        public bool StickyCompare
        {
            get
            {
                return ((m_value[0] & STICKCMP_ENABLE) > 0);
            }
            set
            {
                m_value[0] = (byte)((value) ? m_value[0] | STICKCMP_ENABLE : m_value[0] & (~STICKCMP_ENABLE));
            }
        }

        /// <summary>
        /// Gets the transfer mode bits for a transaction
        /// </summary>
        public TransferType TransferMode
        {
            get
            {
                return (TransferType)((m_value[0] >> 2) & (1 + 2));
            }
            set
            {
                // The enum is shifted into bits 2..3, so PUSHED_COMARE (2) writes 0x08.
                m_value[0] = (byte)((byte)(m_value[0] & XFERMODE_MASK) | ((byte)value << 2));
            }
        }

        /// <summary>
        /// Gets and sets the sticky over run bit
        /// </summary>
        public bool StickyOverRun
        {
            get
            {
                return ((m_value[0] & STICKOVRRUN_ENABLE) > 0);
            }
            set
            {
                m_value[0] = (byte)((value) ? m_value[0] | STICKOVRRUN_ENABLE : m_value[0] & (~STICKOVRRUN_ENABLE));
            }
        }

        /// <summary>
        /// Gets and sets the over run detection bit
        /// </summary>
        public bool OverRunDetect
        {
            get
            {
                return ((m_value[0] & OVRRUN_DET_ENABLE) > 0);
            }
            set
            {
                m_value[0] = (byte)((value) ? m_value[0] | OVRRUN_DET_ENABLE : m_value[0] & OVRRUN_DET_MASK);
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
            // A null array throws here. Only the low two bits of byte 3 must be clear. Bytes 0..2
            // are taken as given, including the acknowledge and sticky bits.
            bool valid = (value.Length == 4) &&
                         ((value[3] & 0x03) == 0);

            if (valid)
            {
                // The caller's array is kept by reference, so later writes to it show up in this
                // register.
                m_value = value;
            }

            return valid;
        }

        #endregion

        public enum TransferType : byte
        {
            NORMAL = 0x00,
            PUSHED_VERIFY = 0x01,
            PUSHED_COMARE = 0x02,
            RESERVED = 0x03,
        }
    }
}
