using System;
using System.Xml;
using System.Drawing.Design;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace NorleNo.Common.Base
{
	/// <summary>
	/// Two belonging items.
	/// </summary>
	[CyTypeMapper]
	[Guid("AC562681-26DE-475a-8C23-5693B9ECD92F")]
	[CySerializable(Version = 1)]
	[CyXmlElementName("pair")]
	[CyXmlUseDefaultAttrMapper()]
	[DebuggerDisplay("First={First}, Second={Second}")]
	public class CyPair<T1, T2> : CyReadOnlyPair<T1, T2>
	{
		/// <summary>
		/// Gets or sets the first item.
		/// </summary>
		public T1 First { get { return m_first; } set { m_first = value; } }

		/// <summary>
		/// Gets or sets the second item.
		/// </summary>
		public T2 Second { get { return m_second; } set { m_second = value; } }

		/// <summary>
		/// Initializes a new instance of the <see cref="CyPair"/> class.
		/// </summary>
		protected CyPair(CyXmlParser p, XmlReader r, object parent)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="CyPair"/> class.
		/// </summary>
		/// <param name="first">First.</param>
		/// <param name="second">Second.</param>
		public CyPair(T1 first, T2 second)
			: base(first, second)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="CyPair"/> class.
		/// </summary>
		/// <param name="src">SRC.</param>
		public CyPair(System.Tuple<T1, T2> src)
			: base(src.Item1, src.Item2)
		{
		}

		/// <summary>
		/// Returns this instance as a read-only pair.
		/// </summary>
		public CyReadOnlyPair<T1, T2> AsReadOnly()
		{
			// The same instance is returned, not a copy, so a caller holding this reference can
			// still cast back and change First and Second.
			return this;
		}

		/// <summary>
		/// Initializes a new instance of the CyPair class.
		/// </summary>
		protected CyPair(CyArchiver ar)
		{
		}
	}
}
