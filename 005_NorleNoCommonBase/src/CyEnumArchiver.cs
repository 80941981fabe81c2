/*
 * Turns values of one enum type into their ToString text and parses them back with Enum.Parse. The
 * generic base fixes the enum type when it is constructed, so a subclass only supplies the type
 * argument and its attributes. Serializing rejects null input and input of any other type, and
 * deserializing rejects any version other than zero.
 */
using System;

namespace NorleNo.Common.Base
{
	// This object knows how to serialize common enumerated ciews in a consistent manner.
	public class CyEnumArchiver<T> : ICyEnumArchiver
	{
		Type m_type;

		#region ICyEnumArchiver Members
		Type ICyEnumArchiver.ForType { get { return m_type; } }
		ushort ICyEnumArchiver.Version { get { return 0; } }
		string ICyEnumArchiver.Serialize(object obj)
		{
			this.CheckSerializeArg(obj);
			return obj.ToString();
		}
		object ICyEnumArchiver.DeSerialize(string str, ushort version)
		{
			if (version != 0)
			{
				string error = "Expecting version 0";
				throw new CySerializationException(error);
			}
			return Enum.Parse(m_type, str);
		}
		#endregion

		protected CyEnumArchiver()
		{
			m_type = typeof(T);
		}
		protected void CheckSerializeArg(object obj)
		{
			if (obj == null)
			{
				string error = "Null object passed to " + this.GetType().Name + ".Serialize()";
				throw new CySerializationException(error);
			}
			// The type must match exactly, so a value of another enum type or a boxed integer is
			// rejected even when it is numerically valid.
			if (obj.GetType() != m_type)
			{
				string error = "Invalid object of type '" + obj.GetType().FullName + "' passed to type handler " + this.GetType().Name + ".Serialize()";
				throw new CySerializationException(error);
			}
		}
	}
	
	[CyTypeMapperAttribute]
	[CyEnumTypeArchiver]
	public class CyHotkeyPrefixArchiver : CyEnumArchiver<System.Drawing.Text.HotkeyPrefix>
{
}
}
