using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Base of the expression value types: converts values into its own representation and tells
    /// which kind of value it holds.
    /// </summary>
    [CySerializable, CyTypeMapper, Guid("CF80F3D8-DA24-451C-82DD-BB560E7F0988"), DebuggerDisplay("Name={Name}")]
    public abstract class CyExprType
    {
        private static readonly Regex m_intLiteral = new Regex(@"^[+-]?(0[xX][0-9a-fA-F]+|[0-9]+)([uU]?)$");
        private static readonly Regex m_floatLiteral = new Regex(@"^[+-]?([0-9]+\.[0-9]*|\.[0-9]+|[0-9]+(?=[eE]))([eE][+-]?[0-9]+)?$");

        private CyExprKind m_kind;
        private string m_name;
        private CyExprTypeMgr m_typeMgr;

        protected CyExprType(CyExprKind kind, string name, CyExprTypeMgr typeMgr)
        {
            m_kind = kind;
            m_name = name;
            m_typeMgr = typeMgr;
        }

        // Strictly for serialization: the archiver fills in the fields.
        protected CyExprType(CyArchiver ar)
        {
        }

        public CyExprKind Kind
        {
            get { return m_kind; }
        }

        public string Name
        {
            get { return m_name; }
        }

        public CyExprTypeMgr TypeMgr
        {
            get { return m_typeMgr; }
        }

        public bool IsErrorType
        {
            get { return m_kind == CyExprKind.ERROR; }
        }

        public bool IsFloatType
        {
            get { return m_kind == CyExprKind.FLOAT; }
        }

        public bool IsUnsignedIntegerType
        {
            get
            {
                return m_kind == CyExprKind.UINT8 || m_kind == CyExprKind.UINT16 ||
                    m_kind == CyExprKind.UINT32 || m_kind == CyExprKind.UINT64;
            }
        }

        public bool IsStringType
        {
            get { return m_kind == CyExprKind.STRING; }
        }

        public bool IsEnumType
        {
            get { return m_kind == CyExprKind.ENUM; }
        }

        /// <summary>
        /// Returns the value in this type's representation, or null (after ConversionError) when
        /// it can't be converted.
        /// </summary>
        public abstract object ConvertValue(object src);

        public abstract bool IsOfType(object obj);

        /// <summary>
        /// Reports a value this type can't take; the evaluator turns it into an error value.
        /// </summary>
        protected void ConversionError(object src)
        {
            TypeMgr.LastConversionError = new CyErr("Type mismatch: cannot convert '{0}' to {1}", src, Name);
        }

        /// <summary>
        /// Old archives of some types stored the wrong kind; their fixups put the right one back.
        /// </summary>
        protected void pvt_FixupExprKindDueToCopyPasteBug(CyExprKind kind)
        {
            m_kind = kind;
        }

        /// <summary>
        /// Classifies text by its literal spelling: "true"/"false", an integer (decimal or 0x hex;
        /// a u suffix makes it unsigned) or a float (with a point or an exponent).
        /// </summary>
        public static CyExprStringType GetStringType(string s)
        {
            s = s.Trim();
            if (s == CyExprTypeBool.TRUE || s == CyExprTypeBool.FALSE)
            {
                return CyExprStringType.BOOL;
            }
            Match m = m_intLiteral.Match(s);
            if (m.Success)
            {
                return (m.Groups[2].Length > 0) ? CyExprStringType.UINT32 : CyExprStringType.INT;
            }
            return m_floatLiteral.IsMatch(s) ? CyExprStringType.FLOAT : CyExprStringType.OTHER;
        }
    }
}
