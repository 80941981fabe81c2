/*
 * uint16 type of the expression system: ConvertValue turns a value into a ushort by its type,
 * mapping bool to 1 or 0, casting enum values and numeric primitives, and parsing strings
 * according to the category GetStringType reports. DeserializationFixup adjusts instances stored
 * under class version 1.
 */
using System;

namespace NorleNo.Common.Base
{
	[CyTypeMapper]
	[CySerializable(Version = 2)]
	[System.Runtime.InteropServices.Guid("4B7C2352-9DF3-4598-ADD3-25427123EA07")]
	[System.Diagnostics.DebuggerDisplay("Name={Name}")]
	internal class CyExprTypeUInt16 : CyExprType
	{
		public const string NAME = "uint16";
		public CyExprTypeUInt16(CyExprTypeMgr typeMgr)
			: base(CyExprKind.UINT16, NAME, typeMgr)
		{ }

		// Strictly for serialization
		protected CyExprTypeUInt16(CyArchiver ar) : base(ar) { }

		[CyOnDeserializationFixupV2]
		private void DeserializationFixup(CyInstanceDesc id, CyClassDesc cd)
		{
			// Only data written at class version 1 needs the fixup; version 2 data is left as
			// read.
			switch (cd.Version)
			{
			case 1:
				pvt_FixupExprKindDueToCopyPasteBug(CyExprKind.UINT16);
				break;
			}
		}

		public override object ConvertValue(object src)
		{
			if (src is ushort)
			{
				return src;
			}
			else if (src is bool)
			{
				return ((bool)src) ? (ushort)1 : (ushort)0;
			}
			else if (src is CyExprEnumValue)
			{
				// If a cast in this or the numeric branches below throws OverflowException, the
				// catch lets control fall out of the branch to ConversionError instead of
				// returning a value.
				int v = (int)((CyExprEnumValue)src).Value;
				try
				{
					return (ushort)v;
				}
				catch (System.OverflowException) { }
			}
			else if (!(src is CyErr))
			{
				if (src is double)
				{
					double v = (double)src;
					try
					{
						return (ushort)v;
					}
					catch (System.OverflowException) { }
				}
				else if (src is int)
				{
					int v = (int)src;
					try
					{
						return (ushort)v;
					}
					catch (System.OverflowException) { }
				}
				else if (src is uint)
				{
					uint v = (uint)src;
					try
					{
						return (ushort)v;
					}
					catch (System.OverflowException) { }
				}
				else if (src is byte)
				{
					byte v = (byte)src;
					return (ushort)v;
				}
				else if (src is sbyte)
				{
					sbyte v = (sbyte)src;
					return (ushort)v;
				}
				else if (src is short)
				{
					short v = (short)src;
					return (ushort)v;
				}
				else if (src is string)
				{
					switch (CyExprType.GetStringType((string)src))
					{
						case CyExprStringType.BOOL:
							return ConvertValue(TypeMgr.BoolType.ConvertValue(src));
						case CyExprStringType.FLOAT:
							return ConvertValue(TypeMgr.FloatType.ConvertValue(src));
						case CyExprStringType.INT8:
							return ConvertValue(TypeMgr.UInt8Type.ConvertValue(src));
						case CyExprStringType.UINT8:
							return ConvertValue(TypeMgr.UInt8Type.ConvertValue(src));
						case CyExprStringType.INT16:
							return ConvertValue(TypeMgr.Int16Type.ConvertValue(src));
						// A UINT16 string is parsed directly by CyBasic.ParseIntegerX into an int
						// and then cast, with 0 returned if the cast throws.
						case CyExprStringType.UINT16:
							{
								int res;
								CyBasic.ParseIntegerX((string)src, out res);
								try
								{
									return (ushort)res;
								}
								catch (System.OverflowException)
								{ }
								return (ushort)0;
							}
						case CyExprStringType.INT:
							return ConvertValue(TypeMgr.IntType.ConvertValue(src));
						case CyExprStringType.INT32:
							return ConvertValue(TypeMgr.Int32Type.ConvertValue(src));
						case CyExprStringType.UINT32:
							return ConvertValue(TypeMgr.UInt32Type.ConvertValue(src));
						// Unlike the bool type, a string in no known category gives 0 rather than
						// a value based on emptiness.
						default:
							return (ushort)0;
					}
				}
			}
			// Reached by CyErr, by types with no branch above, and by casts that threw.
			ConversionError(src);
			return null;
		}

		public override bool IsOfType(object obj)
		{
			return (obj is ushort);
		}
	}
}
