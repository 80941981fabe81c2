/*
 * Defines the uint32 expression type, which turns values of other kinds into UInt32 through
 * ConvertValue and recognizes them through IsOfType. ConvertValue picks a branch by the runtime
 * type of its input. Enum values and typed strings are first turned into another value and then
 * passed back through ConvertValue, so every path ends in one of the direct branches. CyErr inputs
 * and unhandled types are reported through ConversionError and yield null, so any non-null result
 * is a boxed UInt32 that IsOfType accepts.
 */
using System;

namespace NorleNo.Common.Base
{
	[System.Runtime.InteropServices.Guid( "691B8765-4F97-44ef-BD15-2D239D08E69F" )]
	[CyTypeMapper]
	[CySerializable(Version = 1)]
	[System.Diagnostics.DebuggerDisplay( "Name={Name}" )]
	class CyExprTypeUInt32 : CyExprType
	{
		public const string NAME = "uint32";

		public CyExprTypeUInt32( CyExprTypeMgr typeMgr )
			: base( CyExprKind.UINT32, NAME, typeMgr )
		{
		}

		/// <summary>
		/// Rebuilds the type from a CyArchiver; all state is restored by the base constructor.
		/// </summary>
		protected CyExprTypeUInt32( CyArchiver ar )
			: base( ar )
		{
		}

		public override object ConvertValue( object src )
		{
			object retVal;

			// Source is also a uint32?
			if ( src is UInt32 )
			{
				retVal = src;
			}
			// Source is boolean?
			else if ( src is Boolean )
			{
				// true becomes 1 and false becomes 0.
				retVal = ( (bool)src ) ? 1u : 0u;
			}
			// Source is an enum?
			else if ( src is CyExprEnumValue )
			{
				// Converts the enum's stored Value instead, so an enum holding Int32 3 yields 3u.
				retVal = ConvertValue( ( (CyExprEnumValue)src ).Value );
			}
			// Source is a verilog error?
			else if ( src is CyErr )
			{
				ConversionError( src );
				retVal = null;
			}
			// Source is a double?
			else if ( src is System.Double )
			{
				double srcDbl = ( (double)src );

				try
				{
					retVal = (UInt32)srcDbl;
				}
				// Don't allow for errors
				catch ( System.Exception ex )
				{
					// Use the object so the compiler doesn't complain
					ex.ToString();

					ConversionError( src );
					return null;
				}
			}
			// Source is an int?
			else if ( src is System.Int32 )
			{
				int srcInt = ( (int)src );

				retVal = (UInt32)srcInt;
			}
			// Source is an int16?
			else if ( src is System.Int16 )
			{
				Int16 srcInt = ( (Int16)src );

				retVal = (UInt32)srcInt;
			}
			// Source is an uint16?
			else if ( src is System.UInt16 )
			{
				UInt16 srcInt = ( (UInt16)src );

				retVal = (UInt32)srcInt;
			}
			else if ( src is byte )
			{
				byte srcByte = (byte)src;

				retVal = (UInt32)srcByte;
			}
			else if ( src is sbyte )
			{
				sbyte srcByte = (sbyte)src;

				retVal = (UInt32)srcByte;
			}
			else if ( src is string )
			{
				switch( CyExprType.GetStringType( (string)src ) )
				{
					case CyExprStringType.BOOL:
						// Each typed string is parsed by the matching type's converter and the
						// result converted again here; a FLOAT string becomes a double, which then
						// takes the double branch.
						retVal = ConvertValue( TypeMgr.BoolType.ConvertValue( src ) );
						break;
					case CyExprStringType.FLOAT:
						retVal = ConvertValue( TypeMgr.FloatType.ConvertValue( src ) );
						break;
					case CyExprStringType.INT8:
						retVal = ConvertValue( TypeMgr.Int8Type.ConvertValue( src ) );
						break;
					case CyExprStringType.UINT8:
						retVal = ConvertValue( TypeMgr.UInt8Type.ConvertValue( src ) );
						break;
					case CyExprStringType.INT16:
						retVal = ConvertValue( TypeMgr.Int16Type.ConvertValue( src ) );
						break;
					case CyExprStringType.UINT16:
						retVal = ConvertValue( TypeMgr.UInt16Type.ConvertValue( src ) );
						break;
					case CyExprStringType.INT:
						retVal = ConvertValue( TypeMgr.IntType.ConvertValue( src ) );
						break;
					case CyExprStringType.INT32:
						retVal = ConvertValue( TypeMgr.Int32Type.ConvertValue( src ) );
						break;
					case CyExprStringType.UINT32:
						Int32 intVal;

						// A uint32 string is parsed as a signed Int32 and then cast to UInt32.
						CyBasic.ParseIntegerX( (string)src, out intVal );
						retVal = (UInt32)intVal;
						break;
					default:
						// Strings of any other kind yield 0 rather than a conversion error.
						retVal = 0u;
						break;
				}
			}
			else
			{
				// Any type not handled above is reported and null is returned.
				ConversionError( src );
				retVal = null;
			}

			return retVal;
		}

		public override bool IsOfType( object obj )
		{
			return ( obj is UInt32 );
		}
	}
}
