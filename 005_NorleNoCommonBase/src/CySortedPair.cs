using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Xml;

namespace NorleNo.Common.Base
{
	/// <summary>
	/// Class for tracking two sorted items.
	/// </summary>
	[CySerializable(Version = 1)]
	[CyTypeMapper]
	[Guid("6228D969-1B1C-4019-B5F3-5657B1C8B073")]
	[CyXmlElementName("sortedpair")]
	[CyXmlUseDefaultAttrMapper()]
	[DebuggerDisplay("First={First}, Second={Second}")]
	public class CySortedPair<T1, T2> : CyPair<T1, T2>, IComparable<CySortedPair<T1, T2>>, IComparable<T1>
		where T1 : IComparable<T1>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="CySortedPair"/> class.
		/// </summary>
		protected CySortedPair(CyXmlParser p, XmlReader r, object parent)
			: base(p, r, parent)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="CySortedPair"/> class.
		/// </summary>
		/// <param name="first">First.</param>
		/// <param name="second">Second.</param>
		public CySortedPair(T1 first, T2 second)
			: base(first, second)
		{
		}

		/// <summary>
		/// Compares the other.
		/// </summary>
		/// <returns>
		/// A signed number indicating the relative values of this instance and <paramref name="other"/>.
		/// </returns>
		/// <param name="other">The <see cref="CySortedPair"/> to compare with this instance.</param>
		public int CompareTo(CySortedPair<T1, T2> other)
		{
			// A null pair sorts before any real pair, so comparing against null always gives a
			// positive result.
			if (object.ReferenceEquals(other, null))
			{
				return 1;
			}
			else
			{
				// Only First takes part in ordering; two pairs with equal First but different
				// Second compare as equal, and a null First throws here.
				return this.First.CompareTo(other.First);
			}
		}

		/// <summary>
		/// Compares the other.
		/// </summary>
		/// <returns>
		/// A signed number indicating the relative values of this instance and <paramref name="other"/>.
		/// </returns>
		/// <param name="other">The item to compare with this instance.</param>
		public virtual int CompareTo(T1 other)
		{
			// Lets a pair be compared directly against a bare key, for example when searching a
			// sorted list by First alone.
			return this.First.CompareTo(other);
		}

		/// <summary>
		/// Initializes a new instance of the CySortedPair class.
		/// </summary>
		protected CySortedPair(CyArchiver ar)
			: base(ar)
		{
		}
	}
}
