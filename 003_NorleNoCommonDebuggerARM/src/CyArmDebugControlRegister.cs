namespace NorleNo.Common.Debugger.ARM
{
    /// <summary>
    /// The Debug Halting Control and Status Register (DHCSR) of an ARMv6-M core.
    /// </summary>
    public class CyArmDebugControlRegister : ICyDebugControlRegister
    {
        private const uint ADDRESS = 0xE000EDF0;
        private const byte C_DEBUGEN = 1;
        private const byte C_HALT = 2;
        private const byte C_STEP = 4;
        /// <summary>
        /// S_HALT, bit 17: set while the core is halted.
        /// </summary>
        private const byte S_HALT = 2;
        /// <summary>
        /// A write is ignored unless the upper halfword holds the key 0xA05F.
        /// </summary>
        private const byte DBGKEY_LOW = 0x5F;
        private const byte DBGKEY_HIGH = 0xA0;

        private byte[] m_value = new byte[4];

        public uint Address
        {
            get { return ADDRESS; }
        }

        public byte[] Value
        {
            get { return new byte[] { m_value[0], 0, DBGKEY_LOW, DBGKEY_HIGH }; }
        }

        public bool Enable
        {
            get { return (m_value[0] & C_DEBUGEN) != 0; }
            set { SetBit(C_DEBUGEN, value); }
        }

        public bool Halt
        {
            get { return ((m_value[0] & C_HALT) != 0) || ((m_value[2] & S_HALT) != 0); }
            set
            {
                SetBit(C_HALT, value);
                if (!value)
                {
                    m_value[2] = (byte)(m_value[2] & ~S_HALT);
                }
            }
        }

        public bool Step
        {
            get { return (m_value[0] & C_STEP) != 0; }
            set { SetBit(C_STEP, value); }
        }

        /// <summary>
        /// Takes the four bytes read back from the register.
        /// </summary>
        public bool ParseValue(byte[] value)
        {
            bool valid = (value != null) && (value.Length == 4);
            if (valid)
            {
                m_value = (byte[])value.Clone();
            }
            return valid;
        }

        private void SetBit(byte bit, bool set)
        {
            m_value[0] = (byte)(set ? m_value[0] | bit : m_value[0] & ~bit);
        }
    }
}
