/*
 * Expression type for 32-bit signed integers. ConvertValue turns booleans, enum values, doubles,
 * other integer types and strings into an int. Strings are classified by GetStringType and either
 * parsed directly or passed through a sibling type from the type manager, with the result
 * converted again. A CyErr, or any input type not listed, ends in ConversionError and a null
 * result.
 */
using System;
using System.Diagnostics;

namespace NorleNo.Common.Base
{
    [CySerializable(Version=1)]
    [System.Runtime.InteropServices.Guid("E354D382-4283-403d-882C-E0B740788092")]
    [CyTypeMapper]
    [DebuggerDisplay("Name={Name}")]
    class CyExprTypeInt32 : CyExprType
    {
        public const string NAME = "int32";

        public CyExprTypeInt32(CyExprTypeMgr typeMgr)
            : base(CyExprKind.INT32, CyExprTypeInt32.NAME, typeMgr)
        {
        }

        protected CyExprTypeInt32(CyArchiver ar)
            : base(ar)
        {
        }

        /// <summary>
        /// An int passes through, a bool maps to 1 or 0, and an enum value returns its Value as is.
        /// </summary>
        public override object ConvertValue(object src)
        {
            if (src is int)
                return src;

            else if (src is bool)
                return (bool)src ? 1 : 0;

            else if (src is CyExprEnumValue)
                return ((CyExprEnumValue)src).Value;

            CyErr errValue = src as CyErr;
            if (errValue == null)
            {
                // The double and uint casts are the only narrowing conversions, so they sit inside
                // the try. If a cast throws, control falls through past the later type tests,
                // which cannot match a double or uint, and reaches ConversionError.
                try
                {
                    if (src is double)
                    {
                        double doubleValue = (double)src;
                        // The cast truncates toward zero, so 3.7 becomes 3 and -3.7 becomes -3.
                        int value = (int)doubleValue;
                        return value;
                    }

                    if (src is uint)
                    {
                        uint uintValue = (uint)src;
                        // Whether a uint above int.MaxValue wraps or throws depends on the
                        // overflow-checking context the project is built with. If it throws, the
                        // catch below handles it.
                        int value = (int)uintValue;
                        return value;
                    }
                }
                catch (Exception)
                {
                    // Fall through
                }

                // The short, ushort, byte and sbyte branches all widen exactly into int, so they
                // need no try.
                if (src is short)
                {
                    short shortValue = (short)src;
                    return (int)shortValue;
                }
                
                if (src is ushort)
                {
                    ushort ushortValue = (ushort)src;
                    return (int)ushortValue;
                }

                if (src is byte)
                {
                    byte byteValue = (byte)src;
                    return (int) byteValue;
                }

                if (src is sbyte)
                {
                    sbyte sbyteValue = (sbyte)src;
                    return (int)sbyteValue;
                }

                if (src is string)
                {
                    switch (CyExprType.GetStringType((string)src))
                    {
                        case CyExprStringType.BOOL:
                            return ConvertValue(TypeMgr.BoolType.ConvertValue(src));
                        case CyExprStringType.FLOAT:
                            return ConvertValue(TypeMgr.FloatType.ConvertValue(src));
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
                            // INT32 strings are parsed here directly, and the int is returned
                            // without another pass through ConvertValue. The return value of
                            // ParseIntegerX is not checked, so intValue is whatever the out
                            // parameter receives.
                            int intValue;
                            CyBasic.ParseIntegerX((string)src, out intValue);
                            return intValue;
                        case CyExprStringType.UINT32:
                            return ConvertValue(TypeMgr.UInt32Type.ConvertValue(src));
                    }

                    // A string whose classification matches no case converts to 0.
                    return 0;
                }
            }

            ConversionError(src);
            return null;

        }

        /// <summary>
        /// Only a boxed Int32 counts as this type. A uint or short of the same numeric value does
        /// not.
        /// </summary>
        public override bool IsOfType(object obj)
        {
            return obj is Int32;
        }
    }
}
