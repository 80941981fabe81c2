/*
 * Defines three serializable expression types, 16-bit signed, 32-bit int and error, each
 * overriding ConvertValue and IsOfType from CyExprType. ConvertValue takes a boxed value and
 * returns it boxed in the type's own form: numeric and bool inputs are cast directly, and enum
 * values use their integer Value. Strings are classified by GetStringType, usually handed to the
 * matching sibling type from TypeMgr, and that result is converted again. Inputs with no path end
 * at ConversionError and a null return. The archiver constructors serve deserialization, and the
 * Int16 type adds a fixup for older archived versions.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// The class version is 2, while DeserializationFixup below handles data archived as version 1.
    /// </summary>
    [CySerializable(Version = 2), CyTypeMapper, Guid("F10EB46A-1DB0-4044-BAF3-0758E6EC6207"), DebuggerDisplay("Name={Name}")]
    internal class CyExprTypeInt16 : CyExprType
    {
        public const string NAME = "int16";
        public CyExprTypeInt16(CyExprTypeMgr typeMgr) : base(CyExprKind.INT16, NAME, typeMgr) { }

        protected CyExprTypeInt16(CyArchiver ar)
            : base(ar)
        {
        }

        /// <summary>
        /// Runs on deserialization; for data archived as class version 1 it resets the expression
        /// kind to INT16 through the base helper, and version 2 needs no change.
        /// </summary>
        [CyOnDeserializationFixupV2]
        void DeserializationFixup(CyInstanceDesc id, CyClassDesc cd)
        {
            UInt32 clsVersion = cd.Version;
            switch (clsVersion)
            {
                case 1:
                    pvt_FixupExprKindDueToCopyPasteBug(CyExprKind.INT16);
                    break;
            }
        }

        /// <summary>
        /// Returns a boxed Int16, or null after ConversionError. Example: Int32 300 becomes Int16
        /// 300 and bool true becomes 1.
        /// </summary>
        public override object ConvertValue(object src)
        {
            if (src is Int16)
                return src;
            else if (src is bool)
                return ((bool)src) ? (Int16)1 : (Int16)0;
            else if (src is CyExprEnumValue)
            {
                int val = ((CyExprEnumValue)src).Value;
                // If a narrowing cast like this throws, the catch drops the exception and control
                // falls through to ConversionError at the end.
                try { return (Int16)val; }
                catch (Exception ex2) { object localex = ex2; }
            }
            else if (src is CyErr)          // It can never convert; because we convert CyError to be false...
            { }
            else if (src is double)
            {
                // The cast truncates toward zero, so 3.9 gives 3 and -3.9 gives -3.
                double val = (double)(src);
                try { return (Int16)val; }
                catch (Exception ex5) { object localex = ex5; }
            }
            else if (src is Int32)
            {
                Int32 val = (Int32)(src);
                try { return (Int16)val; }
                catch (Exception ex6) { object localex = ex6; }
            }
            else if (src is UInt32)
            {
                UInt32 val = (UInt32)(src);
                try { return (Int16)val; }
                catch (Exception ex7) { object localex = ex7; }
            }
            else if (src is UInt16)
            {
                UInt16 val = (UInt16)(src);
                try { return (Int16)val; }
                catch (Exception ex8) { object localex = ex8; }
            }
            else if (src is Byte)
            {
                // Byte and SByte always fit in 16 bits, so these casts have no try.
                Byte val = (Byte)(src);
                return (Int16)val;
            }
            else if (src is SByte)
            {
                SByte val = (SByte)(src);
                return (Int16)val;
            }
            else if (src is string)
            {
                // A string classified as BOOL is converted by BoolType, and that bool re-enters
                // this method through the bool branch, so it ends as 0 or 1; the other delegated
                // kinds recurse the same way.
                switch (GetStringType((string)src))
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
                        // INT16 is the one kind parsed in place rather than through TypeMgr.
                        int val;
                        CyBasic.ParseIntegerX((string)src, out val);
                        try { return (Int16)val; }
                        catch (Exception ex1) { object localex = ex1; }
                        // A failed cast breaks to the return of 0 below, not to ConversionError,
                        // so a bad INT16 string yields 0.
                        break;
                    case CyExprStringType.UINT16:
                        return ConvertValue(TypeMgr.UInt16Type.ConvertValue(src));
                    case CyExprStringType.INT:
                        return ConvertValue(TypeMgr.IntType.ConvertValue(src));
                    case CyExprStringType.INT32:
                        return ConvertValue(TypeMgr.Int32Type.ConvertValue(src));
                    case CyExprStringType.UINT32:
                        return ConvertValue(TypeMgr.UInt32Type.ConvertValue(src));
                    // OTHER also falls to the 0 below, so an unrecognized string never reaches
                    // ConversionError.
                    case CyExprStringType.OTHER:
                        break;
                    default:
                        // Kinds not listed return a boxed Int16 0.
                        return (Int16)0;
                }
                return (Int16)0;
            }
            // Reached for CyErr, for a failed narrowing cast, and for input types with no branch,
            // such as Int64, float or null.
            ConversionError(src);
            return null;
        }

        public override bool IsOfType(object obj) { return obj is Int16; }
    }

    [CySerializable(Version = 1), CyTypeMapper, Guid("5ABC5A46-9F45-461f-9A8A-30B59947C4B1"), DebuggerDisplay("Name={Name}")]
    internal class CyExprTypeInt : CyExprType
    {
        public const string NAME = "int";
        public CyExprTypeInt(CyExprTypeMgr typeMgr) : base(CyExprKind.INT, NAME, typeMgr) { }

        protected CyExprTypeInt(CyArchiver ar)
            : base(ar)
        {
        }

        /// <summary>
        /// Same scheme as Int16 with Int32 as the target. Enum values return their Value without a
        /// cast, and the widening inputs Int16, UInt16, Byte and SByte need no try.
        /// </summary>
        public override object ConvertValue(object src)
        {
            if (src is Int32)
                return src;
            else if (src is bool)
                return ((bool)src) ? (Int32)1 : (Int32)0;
            else if (src is CyExprEnumValue)
                return ((CyExprEnumValue)src).Value;
            else if (src is CyErr)          // It can never convert; because we convert CyError to be false...
            { }
            else if (src is double)
            {
                double val = (double)(src);
                // Only the narrowing inputs, double and UInt32, are guarded; a throwing cast falls
                // through to ConversionError.
                try { return (Int32)val; }
                catch (Exception ex3) { object localex = ex3; }
            }
            else if (src is UInt32)
            {
                UInt32 val = (UInt32)(src);
                try { return (Int32)val; }
                catch (Exception ex4) { object localex = ex4; }
            }
            else if (src is Int16)
            {
                Int16 val = (Int16)(src);
                return (Int32)val;
            }
            else if (src is UInt16)
            {
                UInt16 val = (UInt16)(src);
                return (Int32)val;
            }
            else if (src is Byte)
            {
                Byte val = (Byte)(src);
                return (Int32)val;
            }
            else if (src is SByte)
            {
                SByte val = (SByte)(src);
                return (Int32)val;
            }
            else if (src is string)
            {
                switch (GetStringType((string)src))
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
                        // INT strings are parsed in place and the int is returned directly, with
                        // no narrowing cast.
                        int val;
                        CyBasic.ParseIntegerX((string)src, out val);
                        return val;
                    case CyExprStringType.INT32:
                        return ConvertValue(TypeMgr.Int32Type.ConvertValue(src));
                    case CyExprStringType.UINT32:
                        return ConvertValue(TypeMgr.UInt32Type.ConvertValue(src));
                    // OTHER and any unlisted kind return boxed int 0, so every string input
                    // returns from this switch and none reaches ConversionError.
                    case CyExprStringType.OTHER:
                    default:
                        return 0;
                }
            }
            // Reached for CyErr, for a failed double or UInt32 cast, and for types with no branch,
            // such as Int64, float or null.
            ConversionError(src);
            return null;
        }

        /// <summary>
        /// Matches only a boxed Int32; an Int16 that ConvertValue accepts still fails this check.
        /// </summary>
        public override bool IsOfType(object obj) { return obj is Int32; }
    }
    
    [CySerializable(Version = 1), CyTypeMapper, Guid("E3EDCA21-9B9C-46f9-A669-D03FBF32A022"), DebuggerDisplay("Name={Name}")]
    public class CyExprTypeError : CyExprType
    {
        public const string NAME = "error";
        public CyExprTypeError(CyExprTypeMgr typeMgr) : base(CyExprKind.ERROR, NAME, typeMgr) { }

        protected CyExprTypeError(CyArchiver ar)
            : base(ar)
        {
        }

        /// <summary>
        /// Never fails. A CyErr passes through unchanged, a string becomes the message of a new
        /// CyErr, and anything else, null included, becomes a generic "#ERROR" CyErr.
        /// </summary>
        public override object ConvertValue(object src)
        {
            if (src is CyErr)
                return src;
            else if (src is string)
                return new CyErr((string)src);
            return new CyErr("#ERROR");
        }

        /// <summary>
        /// True only for CyErr instances, matching the one kind ConvertValue returns unchanged.
        /// </summary>
        public override bool IsOfType(object obj) { return obj is CyErr; }
    }

}
