namespace NorleNo.Common.Base
{
    /// <summary>
    /// Tags of the binary form of CyClassDesc: names for the CyBinaryTools tag bytes. It converts
    /// to a byte for writing, and a byte read back converts to it for the switch.
    /// </summary>
    internal struct ClassBinFormat
    {
        public const byte ID_CY_CLASS_DESC = CyBinaryTools.CYCLASSDESC_BINVALUE;
        public const byte ID_BUILTIN_TYPE_INFO = CyBinaryTools.CLASSTYPE_BINVALUE;
        public const byte ID_TYPE_INFO = CyBinaryTools.CLASSTYPEGUID_BINVALUE;
        public const byte ID_GENERIC_TYPE_INFO = CyBinaryTools.GUID_BINVALUE;
        public const byte ID_BUILTIN_MAP_TYPE_INFO = CyBinaryTools.TYPE_BINVALUE;
        public const byte ID_BUILTIN_GENERIC_TYPE_INFO = CyBinaryTools.V_BINVALUE;
        public const byte ID_TYPE_GENERIC_INFO = CyBinaryTools.GENERICINFO_BINVALUE;

        private byte m_value;

        public static explicit operator ClassBinFormat(int value)
        {
            ClassBinFormat tag;
            tag.m_value = (byte)value;
            return tag;
        }

        public static implicit operator byte(ClassBinFormat tag)
        {
            return tag.m_value;
        }
    }
}
