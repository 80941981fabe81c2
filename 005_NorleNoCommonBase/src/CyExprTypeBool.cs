/*
 * Bool type of the expression system: ConvertValue turns bools, enum values, numeric primitives
 * and strings into a bool, treating any nonzero number as true. Strings are first classified by
 * GetStringType; numeric strings are parsed by the matching type from TypeMgr and the result is
 * converted again by this method. Anything else, including CyErr values and types with no branch
 * such as long or float, goes to ConversionError and yields null.
 */
using System;

namespace NorleNo.Common.Base
{
    [CyTypeMapper]
    [CySerializable(Version = 1)]
    [System.Runtime.InteropServices.Guid("A04660B0-9CB4-4483-9591-C4F8077F7E18")]
    [System.Diagnostics.DebuggerDisplay("Name={Name}")]
    public class CyExprTypeBool : CyExprType
    {
        public const string NAME = "bool";
        public const string FALSE = "false";
        public const string TRUE = "true";

        public CyExprTypeBool(CyExprTypeMgr typeMgr)
            : base(CyExprKind.BOOL, NAME, typeMgr) { }

        // Strictly for serialization
        protected CyExprTypeBool(CyArchiver ar) : base(ar) { }

        public override object ConvertValue(object src)
        {
            if (src is bool)
            {
                return src;
            }
            else if (src is CyExprEnumValue)
            {
                // Enum values follow the numeric rule: zero is false, anything else true.
                return ((CyExprEnumValue)src).Value != 0;
            }
            else if (!(src is CyErr))
            {
                // Each numeric branch compares with zero, so 0.0 gives false while -1 or 0.5 give
                // true.
                if (src is double)
                {
                    return (double)src != 0;
                }
                else if (src is int)
                {
                    return (int)src != 0;
                }
                else if (src is uint)
                {
                    return (uint)src != 0;
                }
                else if (src is short)
                {
                    return (short)src != 0;
                }
                else if (src is ushort)
                {
                    return (ushort)src != 0;
                }
                else if (src is byte)
                {
                    return (byte)src != 0;
                }
                else if (src is sbyte)
                {
                    return (sbyte)src != 0;
                }
                else if (src is string)
                {
                    switch (CyExprType.GetStringType((string)src))
                    {
                        case CyExprStringType.BOOL:
                            // The ordinal match is exact and case-sensitive: only the literal
                            // "false" gives false, and every other string classified as bool gives
                            // true.
                            if (StringComparer.Ordinal.Compare((string)src, FALSE) == 0)
                            {
                                return false;
                            }
                            else
                            {
                                return true;
                            }
                        // Numeric strings take two steps: a string classified as FLOAT is parsed
                        // to a double by FloatType, then that double goes through the numeric
                        // rule, so a value parsing to 0.0 ends as false.
                        case CyExprStringType.FLOAT:
                            double dv = (double)TypeMgr.FloatType.ConvertValue((string)src);
                            return ConvertValue(dv);
                        case CyExprStringType.INT8:
                            sbyte sv = (sbyte)TypeMgr.Int8Type.ConvertValue((string)src);
                            return ConvertValue(sv);
                        case CyExprStringType.UINT8:
                            byte bv = (byte)TypeMgr.UInt8Type.ConvertValue((string)src);
                            return ConvertValue(bv);
                        case CyExprStringType.INT16:
                            short ssv = (short)TypeMgr.Int16Type.ConvertValue((string)src);
                            return ConvertValue(ssv);
                        case CyExprStringType.UINT16:
                            ushort us = (ushort)TypeMgr.UInt16Type.ConvertValue((string)src);
                            return ConvertValue(us);
                        case CyExprStringType.INT:
                            int iv = (int)TypeMgr.IntType.ConvertValue((string)src);
                            return ConvertValue(iv);
                        case CyExprStringType.INT32:
                            int i32v = (int)TypeMgr.Int32Type.ConvertValue((string)src);
                            return ConvertValue(i32v);
                        case CyExprStringType.UINT32:
                            uint ui32v = (uint)TypeMgr.UInt32Type.ConvertValue((string)src);
                            return ConvertValue(ui32v);
                        // A string in no known category is false only when it is empty; any other
                        // text is true.
                        default:
                            if ((string)src == String.Empty)
                            {
                                return false;
                            }
                            else
                            {
                                return true;
                            }
                    }
                }
            }
            // Reached by CyErr and by every type without a branch above; the null return follows
            // whatever ConversionError does.
            ConversionError(src);
            return null;
        }

        public override bool IsOfType(object obj)
        {
            return (obj is bool);
        }

        /// <summary>
        /// Returns the same constants that the string branch compares against.
        /// </summary>
        public static string GetBoolStr(bool value)
        {
            if (value)
            {
                return TRUE;
            }
            else
            {
                return FALSE;
            }
        }
    }
}
