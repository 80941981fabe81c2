using System.Linq;

namespace NorleNo.Common.Debugger.ARM
{
    /// <summary>
    ///The Abort Register is a V1.0 version of the ARM Debug Port Interface
    /// </summary>
    public class CyArmDpaccAbortRegister : ICyDebugInterfaceRegister
    {
        #region Fields

        /// <summary>
        /// All flags live in byte 0 as write-only requests. The register has no getters, so its
        /// state is visible only through Value.
        /// </summary>
        private const byte CLROVRERR_ENABLE = 16;
        private const byte CLROVRERR_MASK = unchecked((byte)~CLROVRERR_ENABLE);
        private const byte CLRWDERR_ENABLE = 8;
        private const byte CLRWDERR_MASK = unchecked((byte)~CLRWDERR_ENABLE);
        private const byte CLRSTKERR_ENABLE = 4;
        private const byte CLRSTKERR_MASK = unchecked((byte)~CLRSTKERR_ENABLE);
        private const byte CLRSTKCMP_ENABLE = 2;
        private const byte CLRSTKCMP_MASK = unchecked((byte)~CLRSTKCMP_ENABLE);
        private const byte DAPABORT_ENABLE = 1;
        private const byte DAPABORT_MASK = unchecked((byte)~DAPABORT_ENABLE);

        /// <summary>
        /// The register's address from bits 2..3. 
        /// CyArmDpaccAbortRegister sets bits 0..7 to 0
        /// </summary>
        private const byte ADDRESS = 0x00;
        private byte[] m_value;

        #endregion

        #region Constructors

        public CyArmDpaccAbortRegister()
        {
            // Starts with every request flag clear.
            Reset();
        }
        #endregion

        #region Properties

        /// <summary>
        /// Sets the flag to clear the OverRun detection bit
        /// </summary>
        public bool ClearOverrunErr
        {
            set
            {
                // Setting false clears only this bit. Flags set earlier stay until they are
                // cleared or Reset is called.
                m_value[0] = (byte)((value) ? m_value[0] | CLROVRERR_ENABLE : m_value[0] & CLROVRERR_MASK);
            }
        }

        /// <summary>
        /// Sets the flag to clear the write date error.
        /// </summary>
        public bool ClearWriteDataErr
        {
            set
            {
                m_value[0] = (byte)((value) ? m_value[0] | CLRWDERR_ENABLE : m_value[0] & CLRWDERR_MASK);
            }
        }

        /// <summary>
        /// Sets the flag to clear the SWD Sticky Error bit.
        /// </summary>
        public bool ClearStickyErr
        {
            set
            {
                m_value[0] = (byte)((value) ? m_value[0] | CLRSTKERR_ENABLE : m_value[0] & CLRSTKERR_MASK);
            }
        }

        /// <summary>
        /// Sets the flag to clear the SWD Sticky Compare bit.
        /// </summary>
        public bool ClearStickyCompare
        {
            set
            {
                m_value[0] = (byte)((value) ? m_value[0] | CLRSTKCMP_ENABLE : m_value[0] & CLRSTKCMP_MASK);
            }
        }

        /// <summary>
        /// Sets the flag to signal a debug port abort.
        /// </summary>
        public bool DapAbort
        {
            set
            {
                m_value[0] = (byte)((value) ? m_value[0] | DAPABORT_ENABLE : m_value[0] & DAPABORT_MASK);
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
            // A null array throws here. Bytes 1 and 2 must be zero and the reserved bits 5..7 of
            // byte 0 must be clear.
            // Byte 3 is not checked.
            bool valid = (value.Length == 4) &&
                         (value[2] == 0) &&
                         (value[1] == 0) &&
                         ((value[0] & 224) == 0);

            if (valid)
            {
                // The caller's array is kept by reference, so writes to it change what Value
                // returns later.
                m_value = value;
            }

            return valid;
        }
        #endregion
    }
}
