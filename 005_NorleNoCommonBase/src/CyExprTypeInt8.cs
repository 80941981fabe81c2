/*
 * Defines the expression type for 8 bit signed values, built on CyExprType with the INT8 kind and
 * the "int8" name and registered for serialization and type mapping. ConvertValue turns an
 * incoming object into a boxed sbyte by testing its runtime type in a fixed order. Numeric sources
 * are narrowed by a cast. Strings are classified by literal kind and, unless they are already 8
 * bit signed literals, handed to the matching type from the type manager, whose result is fed back
 * through ConvertValue. Error values and unsupported sources are reported through ConversionError
 * and give null, while IsOfType accepts only sbyte.
 */
using System;
using System.Runtime.InteropServices;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Represents an 8 bit signed type
    /// </summary>
    [Guid("AD3ECBBE-4004-44b1-AAAE-AA575A75094D")]
    [System.Diagnostics.DebuggerDisplay("Name={Name}")]
    [CySerializable(Version = 1)]
    [CyTypeMapper]
    internal class CyExprTypeInt8 : CyExprType
    {
    #region Constants

        /// <summary>
        /// Type name used in all string to type and vice versus conversion
        /// </summary>
        public const string NAME = "int8";

    #endregion

    #region Construction (incl. serialization)

        /// <summary>
        /// Construction
        /// </summary>
        /// <param name="typeMgr">type manager</param>
        public CyExprTypeInt8(CyExprTypeMgr typeMgr):base(CyExprKind.INT8, NAME, typeMgr)
        {
        }

         /// <summary>
        /// Deserialization constructor. Use CyArchive 
        /// </summary>
        /// <param name="ar">archive</param>
        protected CyExprTypeInt8(CyArchiver ar):base(ar)
        {
        }
    #endregion

    #region CyExprType overrides
        /// <summary>
        /// Converts a value to the proper type. The string convertion is based
        /// on the literals in language (e.g. 1E3U is valid only in fractional types)
        /// If not then a conversion error is reported and null is returned
        /// </summary>
        /// <param name="src">converts the src value to this type (string input is based on the literals)</param>
        /// <returns>new value</returns>
        public override object ConvertValue(object src)
        {
            // Holds either a boxed sbyte or null; each branch below assigns it exactly once before
            // the single return.
            object ret;

            // An sbyte is already of this type and is returned unchanged, so a second pass through
            // this method, as the string branch does, ends here.
            if( src is sbyte)
            {
                ret = (sbyte)src;
            }
            else if( src is bool)
            {
                // Booleans map to 1 for true and 0 for false, so true becomes (sbyte)1.
                ret = (bool)src ? (sbyte)(1) : (sbyte)(0);
            }
            else if( src is CyExprEnumValue)
            {
                // Enum values are narrowed from their integer value; if the cast throws, the
                // original enum object, not the exception, is passed to ConversionError.
                int val = ((CyExprEnumValue)src).Value;
                try
                {
                    ret = (sbyte)val;
                }
                catch (Exception e)
                {
                    GC.KeepAlive(e);
                    ConversionError(src);
                    ret = null;
                }
            }
            else if( src is CyErr)
            {
                // An error value is never converted: it is reported and the result is null.
                ConversionError(src);
                ret = null;
            }
            else if( src is double)
            {
                // Casting a double to sbyte drops the fraction toward zero, so 3.7 becomes 3 and
                // -3.7 becomes -3.
                double val = (double) src;
                try
                {
                    ret = (sbyte)val;
                }
                catch (Exception e)
                {
                    GC.KeepAlive(e);
                    ConversionError(src);
                    ret = null;
                }
            }
            else if( src is int)
            {
                int val = (int) src;
                try
                {
                    ret = (sbyte)val;
                }
                catch (Exception e)
                {
                    GC.KeepAlive(e);
                    ConversionError(src);
                    ret = null;
                }
            }
            else if( src is UInt32)
            {
                UInt32 val = (UInt32) src;
                try
                {
                    ret = (sbyte)val;
                }
                catch (Exception e)
                {
                    GC.KeepAlive(e);
                    ConversionError(src);
                    ret = null;
                }
            }
            else if (src is Int16)
            {
                Int16 val = (Int16)src;
                try
                {
                    ret = (sbyte)val;
                }
                catch (Exception e)
                {
                    GC.KeepAlive(e);
                    ConversionError(src);
                    ret = null;
                }
            }
            else if (src is UInt16)
            {
                UInt16 val = (UInt16)src;
                try
                {
                    ret = (sbyte)val;
                }
                catch (Exception e)
                {
                    GC.KeepAlive(e);
                    ConversionError(src);
                    ret = null;
                }
            }
            else if (src is byte)
            {
                byte val = (byte)src;
                try
                {
                    ret = (sbyte)val;
                }
                catch (Exception e)
                {
                    GC.KeepAlive(e);
                    ConversionError(src);
                    ret = null;
                }
            }
            else if( src is string )
            {
                // The string is classified by the kind of literal it holds, and that kind decides
                // which type parses it.
                switch (GetStringType((string)src))
                {
                    case CyExprStringType.BOOL:
                        // Another type parses the literal, and its result re-enters this method so
                        // that the typed branches above narrow it; a null result has no matching
                        // type and reaches the final else, which reports a conversion error.
                        ret = ConvertValue(TypeMgr.BoolType.ConvertValue(src));
                        break;
                    case CyExprStringType.FLOAT:
                        ret = ConvertValue(TypeMgr.FloatType.ConvertValue(src));
                        break;
                    case CyExprStringType.INT8:
                    {
                        int val;
                        // Parses the literal into an int, which is then narrowed to sbyte just
                        // like the int branch, so "100" becomes 100.
                        CyBasic.ParseIntegerX((string)src, out val);
                        try
                        {
                            ret = (sbyte)val;
                        }
                        catch (Exception e)
                        {
                            GC.KeepAlive(e);
                            ConversionError(src);
                            ret = null;
                        }
                        break;
                    }
                    case CyExprStringType.UINT8:
                        ret = ConvertValue( TypeMgr.UInt8Type.ConvertValue(src));
                        break;
                    case CyExprStringType.INT16:
                        ret = ConvertValue( TypeMgr.Int16Type.ConvertValue(src));
                        break;
                    case CyExprStringType.UINT16:
                        ret = ConvertValue(TypeMgr.UInt16Type.ConvertValue(src));
                        break;
                    case CyExprStringType.INT:
                        ret = ConvertValue(TypeMgr.IntType.ConvertValue(src));
                        break;
                    case CyExprStringType.INT32:
                        ret = ConvertValue(TypeMgr.Int32Type.ConvertValue(src));
                        break;
                    case CyExprStringType.UINT32:
                        ret = ConvertValue(TypeMgr.UInt32Type.ConvertValue(src));
                        break;
                    // Any other string classification yields 0 without reporting an error.
                    default:
                        ret = (sbyte)(0);
                        break;
                }
            }
            else
            {
                // Every other runtime type, including a null src, is reported as a conversion
                // error.
                ConversionError(src);
                ret = null;
            }


            // Callers receive null whenever a conversion error was reported on any path.
            return ret;
        }

        /// <summary>
        /// Checks if this object is of this type
        /// </summary>
        /// <param name="obj">object to check</param>
        /// <returns>true if this object is of this type</returns>
        public override bool IsOfType(object obj)
        {
            // Only a boxed sbyte counts as this type, even though ConvertValue also accepts int,
            // byte, double and the other source types listed above.
            return obj is sbyte;
        }
    #endregion

    }
}
