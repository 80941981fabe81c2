/*
 * Attribute with no members that can be applied only to methods.
 */
using System;

namespace NorleNo.Common.Base
{
	[AttributeUsage(AttributeTargets.Method)]
	public class CyOnBeforeSerialization : System.Attribute
	{
	}
}
