/*
 * Marks a method with an exception type, read back through ExceptionType. At most one may be
 * applied per method, and it is not inherited.
 */
namespace NorleNo.Common.Base {
using System;

	[System.AttributeUsage(System.AttributeTargets.Method, AllowMultiple=false, Inherited=false)]
	public class CyTestExpectExceptionAttribute : Attribute
	{
		private Type m_execptionType;
		public Type ExceptionType {
			get { return m_execptionType; }
		}
		
		public CyTestExpectExceptionAttribute(Type exType) : base() {
			m_execptionType = exType;
		}
	}
}
