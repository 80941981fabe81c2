/*
 * Expression type for floating-point values, stored as double. ConvertValue turns booleans, enum
 * values, the built-in integer types and strings into a double. Strings are first classified by
 * CyExprType.GetStringType, parsed by the matching sibling type from the type manager, and that
 * result is fed back through ConvertValue. A CyErr, or any other input type, is reported through
 * ConversionError and gives null.
 */
using System;
using System.Diagnostics;

namespace NorleNo.Common.Base
{
    [CySerializable(Version=1)]
    [System.Runtime.InteropServices.Guid("CD3690F2-9897-4ec9-831E-7614A2D99AE8")]
    [CyTypeMapper]
    [DebuggerDisplay("Name={Name}")]
    class CyExprTypeFloat : CyExprType
    {
        public const string NAME = "float";

        public CyExprTypeFloat(CyExprTypeMgr typeMgr)
            : base(CyExprKind.FLOAT, CyExprTypeFloat.NAME, typeMgr)
        {
        }


        protected CyExprTypeFloat(CyArchiver ar)
            : base(ar)
        {
        }

        /// <summary>
        /// A double passes through unchanged, and true or false become 1.0 or 0.0. Every integer
        /// branch widens exactly, so no range check is needed.
        /// </summary>
        public override object ConvertValue(object src)
        {
            if (src is double)
                return src;

            else if (src is bool)
                return (bool)src ? (double) 1 : (double) 0;

            else if (src is CyExprEnumValue)
            {
                CyExprEnumValue enumValue = src as CyExprEnumValue;
                double doubleValue = (double) enumValue.Value;
                return doubleValue;
            }

            // A CyErr skips every conversion branch below and goes straight to ConversionError. So
            // does a null src or an unlisted type such as long, because none of the type tests
            // match.
            CyErr errValue = src as CyErr;

            if (errValue == null)
            {
                if (src is int)
                {
                    int intValue = (int)src;
                    return (double) intValue;
                }

                if (src is uint)
                {
                    uint uintValue = (uint)src;
                    double doubleValue = (double)uintValue;
                    return doubleValue;
                }

                if (src is short)
                {
                    short shortValue = (short)src;
                    return (double)shortValue;
                }

                if (src is ushort)
                {
                    ushort ushortValue = (ushort)src;
                    // The ushort is widened to int before the double cast. The result is the same
                    // number, for example 65535 becomes 65535.0.
                    return (double)((int) ushortValue);
                }

                if (src is byte)
                {
                    byte byteValue = (byte)src;
                    return (double)byteValue;
                }

                if (src is sbyte)
                {
                    sbyte sbyteValue = (sbyte)src;
                    return (double)sbyteValue;
                }

                if (src is string)
                {
                    // Only FLOAT strings are parsed here directly. Every other kind is converted
                    // by the sibling type for that kind and then run through ConvertValue again.
                    // For example, a string classified as INT8 comes back from Int8Type, and its
                    // result then takes one of the integer branches above.
                    switch (CyExprType.GetStringType((string)src))
                    {
                        case CyExprStringType.BOOL:
                            return ConvertValue(TypeMgr.BoolType.ConvertValue(src));
                        case CyExprStringType.FLOAT:
                            return CyBasic.ParseDouble((string)src);
                        case CyExprStringType.INT8:
                            return ConvertValue(TypeMgr.Int8Type.ConvertValue(src));
                        case CyExprStringType.UINT8:
                            return ConvertValue(TypeMgr.UInt8Type.ConvertValue(src));
                        case CyExprStringType.INT16:
                            return ConvertValue(TypeMgr.Int16Type.ConvertValue(src));
                        case CyExprStringType.UINT16:
                            return ConvertValue(TypeMgr.UInt16Type.ConvertValue(src));
                        case CyExprStringType.INT:
                            return ConvertValue(TypeMgr.IntType.ConvertValue(src));
                        case CyExprStringType.INT32:
                            return ConvertValue(TypeMgr.Int32Type.ConvertValue(src));
                        case CyExprStringType.UINT32:
                            return ConvertValue(TypeMgr.UInt32Type.ConvertValue(src));
                    }

                    // A string whose classification matches none of the cases gives 0.0 rather
                    // than a conversion error.
                    return 0.0;
                }
            }

            // ConversionError is called before the return, so a caller receives null only if
            // ConversionError itself returns.
            ConversionError(src);
            return null;
        }

        public override bool IsOfType(object obj)
        {
            return obj is double;
        }
    }
}
