/*
 * Expression type for unsigned 8-bit values: it converts values of other expression types to byte,
 * tests for byte, and repairs the stored kind of objects read from older archives. Numeric,
 * boolean and enum inputs are handled directly. Strings are routed by their detected literal kind,
 * usually through another type's converter and back into this one. Failures are reported through
 * ConversionError and give null.
 */
using System;

using CyClassId = System.Guid;

namespace NorleNo.Common.Base
{
    [CySerializable( Version = 2 )]
    [CyTypeMapper]
    [System.Runtime.InteropServices.Guid( "F2328601-672B-4c47-9312-74D7F6CC0204" )]
    [System.Diagnostics.DebuggerDisplay( "Name={Name}" )]
    class CyExprTypeUInt8 : CyExprType
    {
        public const string NAME = "uint8";

        /// <summary>
        /// Passes kind UINT8 and the name uint8 to the base. The type manager given here is what
        /// ConvertValue later uses to reach the other types.
        /// </summary>
        public CyExprTypeUInt8( CyExprTypeMgr typeMgr )
            : base( CyExprKind.UINT8, NAME, typeMgr )
        {
        }

        /// <summary>
        /// Constructor taking an archiver, for reading a saved instance; its kind may still be
        /// repaired in DeserializationFixup.
        /// </summary>
        protected CyExprTypeUInt8( CyArchiver ar ) :
            base( ar )
        {
        }

        /// <summary>
        /// Runs after deserialization. Archives written at version 1 have their kind reset through
        /// the fixup helper with UINT8. Version 2, the version declared on this class, needs no
        /// change.
        /// </summary>
        [CyOnDeserializationFixupV2]
        private void DeserializationFixup( CyInstanceDesc id, CyClassDesc cd )
        {
            //   version    uint8 kind    Fix?
            //   -------  --------------  ----
            //           |     int32     | 
            //      1    |     uint8     | NO
            //           |     uint16    | YES
            //           |      int64    | 
            //           |     uint64    | 
            // --------------------------------
            //      2    |      byte     |  

            uint version = cd.Version;
            switch( version )
            {
                case 1:
                    pvt_FixupExprKindDueToCopyPasteBug( CyExprKind.UINT8 );
                    break;

            }
        }

        /// <summary>
        /// Returns a byte or null. An exception from any guarded narrowing cast counts as a
        /// failure, and so do CyErr inputs and any type not listed.
        /// </summary>
        public override object ConvertValue( object src )
        {
            object obj = null;
            bool failure = false;

            if( src is byte )
            {
                obj = src;
            }
            else if( src is bool )
            {
                bool b = ( bool )src;
                // true becomes 1 and false becomes 0.
                obj = b ? ( byte )1 : ( byte )0;
            }
            else if( src is CyExprEnumValue )
            {
                // Enum values convert through their integer value.
                int value = ( ( CyExprEnumValue )src ).Value;
                try
                {
                    obj = ( byte )value;
                }
                catch( Exception )
                {
                    failure = true;
                }
            }
            else if( src is CyErr )
            {
                // An error value stays an error: it is reported and the result is null.
                failure = true;
            }
            else if( src is double )
            {
                double value = ( double )src;
                try
                {
                    obj = ( byte )value;
                }
                catch( Exception )
                {
                    failure = true;
                }
            }
            else if( src is int )
            {
                int value = ( int )src;
                try
                {
                    obj = ( byte )value;
                }
                catch( Exception )
                {
                    failure = true;
                }
            }
            else if( src is uint )
            {
                uint value = ( uint )src;
                try
                {
                    obj = ( byte )value;
                }
                catch( Exception )
                {
                    failure = true;
                }
            }
            else if( src is short )
            {
                short value = ( short )src;
                try
                {
                    obj = ( byte )value;
                }
                catch( Exception )
                {
                    failure = true;
                }
            }
            else if( src is ushort )
            {
                ushort value = ( ushort )src;
                try
                {
                    obj = ( byte )value;
                }
                catch( Exception )
                {
                    failure = true;
                }
            }
            else if( src is sbyte )
            {
                sbyte value = ( sbyte )src;
                obj = ( byte )value;
            }
            else if( src is string )
            {
                // Strings are classified first. Most kinds are converted by the matching type, and
                // the result is fed back through this method. For example, a FLOAT string becomes
                // a value from FloatType, which then takes one of the numeric branches above. If
                // that other type returns null, the null reaches the final else and is reported as
                // a failure here as well.
                switch( CyExprType.GetStringType( ( string )src ) )
                {
                    case CyExprStringType.BOOL:
                        obj = ConvertValue( TypeMgr.BoolType.ConvertValue( src ) );
                        break;

                    case CyExprStringType.FLOAT:
                        obj = ConvertValue( TypeMgr.FloatType.ConvertValue( src ) );
                        break;

                    case CyExprStringType.INT8:
                        obj = ConvertValue( TypeMgr.Int8Type.ConvertValue( src ) );
                        break;

                    case CyExprStringType.UINT8:
                        int iSrc;
                        // A uint8 string is parsed directly. If the cast throws, the result is 0
                        // rather than a reported failure.
                        CyBasic.ParseIntegerX( ( string )src, out iSrc );
                        try
                        {
                            obj = ( byte )iSrc;
                        }
                        catch( Exception )
                        {
                            obj = ( byte )0;
                        }
                        break;

                    case CyExprStringType.INT16:
                        obj = ConvertValue( TypeMgr.Int16Type.ConvertValue( src ) );
                        break;

                    case CyExprStringType.UINT16:
                        obj = ConvertValue( TypeMgr.UInt16Type.ConvertValue( src ) );
                        break;

                    case CyExprStringType.INT:
                        obj = ConvertValue( TypeMgr.IntType.ConvertValue( src ) );
                        break;

                    case CyExprStringType.INT32:
                        obj = ConvertValue( TypeMgr.Int32Type.ConvertValue( src ) );
                        break;

                    case CyExprStringType.UINT32:
                        obj = ConvertValue( TypeMgr.UInt32Type.ConvertValue( src ) );
                        break;

                    // Unrecognized string kinds give 0 without reporting an error.
                    default:
                        obj = ( byte )0;
                        break;
                }
            }
            else
            {
                failure = true;
            }

            // A failure is reported with the original input and always ends in null, even if obj
            // was set earlier.
            if( failure )
            {
                ConversionError( src );
                obj = null;
            }

            return obj;
        }

        /// <summary>
        /// Only a boxed byte counts; other integer types are not accepted even when the value would
        /// fit.
        /// </summary>
        public override bool IsOfType( object obj )
        {
            return ( obj is byte );
        }

    }
}
