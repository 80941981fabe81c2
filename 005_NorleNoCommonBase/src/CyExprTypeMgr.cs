using System.Runtime.InteropServices;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// The set of built-in expression types that belong together; every type converts through the
    /// others of its own manager.
    /// </summary>
    [CySerializable, CyTypeMapper, Guid("B9C719B7-296C-4E44-9545-C2B8B22C3F8C")]
    public class CyExprTypeMgr
    {
        private string m_name;
        private CyExprType[] m_types;

        [CyNonSerializable]
        private CyErr m_lastConversionError;

        public CyExprTypeMgr(string name)
        {
            m_name = name;
            m_types = new CyExprType[]
            {
                new CyExprTypeBool(this), new CyExprTypeFloat(this), new CyExprTypeString(this),
                new CyExprTypeError(this), new CyExprTypeInt(this), new CyExprTypeInt8(this),
                new CyExprTypeInt16(this), new CyExprTypeInt32(this), new CyExprTypeUInt8(this),
                new CyExprTypeUInt16(this), new CyExprTypeUInt32(this),
            };
        }

        // Strictly for serialization
        private CyExprTypeMgr(CyArchiver ar)
        {
        }

        public string Name
        {
            get { return m_name; }
        }

        public CyExprType BoolType { get { return m_types[0]; } }
        public CyExprType FloatType { get { return m_types[1]; } }
        public CyExprType StringType { get { return m_types[2]; } }
        public CyExprType ErrorType { get { return m_types[3]; } }
        public CyExprType IntType { get { return m_types[4]; } }
        public CyExprType Int8Type { get { return m_types[5]; } }
        public CyExprType Int16Type { get { return m_types[6]; } }
        public CyExprType Int32Type { get { return m_types[7]; } }
        public CyExprType UInt8Type { get { return m_types[8]; } }
        public CyExprType UInt16Type { get { return m_types[9]; } }
        public CyExprType UInt32Type { get { return m_types[10]; } }

        /// <summary>
        /// The last value that one of the types could not convert, as an error.
        /// </summary>
        internal CyErr LastConversionError
        {
            get { return m_lastConversionError; }
            set { m_lastConversionError = value; }
        }

        /// <summary>
        /// The built-in type of that name (as written in "cast(uint8, x)"), or null.
        /// </summary>
        public CyExprType FindType(string name)
        {
            foreach (CyExprType t in m_types)
            {
                if (t.Name == name)
                {
                    return t;
                }
            }
            return null;
        }
    }
}
