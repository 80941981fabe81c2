/*
 * A most-recently-used list of strings, kept newest first and capped at Max entries, with a type
 * converter that turns it to and from a single string through CyBasic helpers. Add moves an
 * existing entry to the front instead of duplicating it, then trims the tail. The indexer and
 * GetList walk the list from the front.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using NorleNo.Common.Base;

namespace NorleNo.Framework
{
	[TypeConverterAttribute(typeof(CyRecentlyUsedListTypeConverter))]
	public class CyRecentlyUsedList : IEnumerable<string>
	{
		private LinkedList<string> m_linkedList;

		public static int Max
		{
			get
			{
				return 10;
			}
		}

		public int Count
		{
			get { return m_linkedList.Count; }
		}

		/// <summary>
		/// Walks the linked list up to the position, so the cost grows with the index. An index
		/// that is negative or not below Count returns string.Empty instead of throwing.
		/// </summary>
		public string this[int index]
		{
			get
			{
				if (index < m_linkedList.Count)
				{
					int i = 0;
					foreach (string item in m_linkedList)
					{
						if (i == index)
							return item;
						++i;
					}
					return string.Empty;
				}

				return string.Empty;
			}
		}

		
		public CyRecentlyUsedList()
		{
			m_linkedList = new LinkedList<string>();
		}

		/// <summary>
		/// Entries are copied in order without removing duplicates or trimming to Max; the next Add
		/// trims the tail.
		/// </summary>
		public CyRecentlyUsedList(IEnumerable<string> list)
		{
			m_linkedList = new LinkedList<string>(list);
		}

		public CyRecentlyUsedList Add(string entry)
		{
			// With Max at 10, adding an entry already at position 4 removes it and puts it first,
			// so the count stays the same. Adding a new entry to a full list makes 11, and the
			// loop drops the oldest.
			LinkedListNode<string> pp = m_linkedList.Find(entry);
			if(pp != null){
				m_linkedList.Remove(pp);
			}
			m_linkedList.AddFirst(entry);

			while (m_linkedList.Count > CyRecentlyUsedList.Max)
			{
				m_linkedList.RemoveLast();
			}
			return this;
		}

		public bool Contains(string item)
		{
			if (m_linkedList.Contains(item))
				return true;
			return false;
		}

		public CyRecentlyUsedList Remove(string p)
		{
			m_linkedList.Remove(p);
			
			return this;
		}

		#region IEnumerable<string> Members

		public IEnumerator<string> GetEnumerator()
		{
			return m_linkedList.GetEnumerator();
		}

		/// <summary>
		/// Lazy: yields at most maxReturned entries from the front, and zero or a negative value
		/// yields none.
		/// </summary>
		public IEnumerable<string> GetList(int maxReturned)
		{
			int i = 0;
			foreach (string s in m_linkedList)
			{
				if (i >= maxReturned)
					break;

				yield return s;

				++i;
			}
		}

		#endregion

		#region IEnumerable Members

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return m_linkedList.GetEnumerator();
		}

		#endregion
	}

	public class CyRecentlyUsedListTypeConverter : TypeConverter
	{
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			if (sourceType.Equals(typeof(string)))
				return true;

			return false;
		}

		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			if (destinationType.Equals(typeof(string)))
				return true;

			return false;
		}

		public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
		{
			string s = (string)value;
			return new CyRecentlyUsedList(CyBasic.ConvertStringToList(s));	
		}

		public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
		{
			CyRecentlyUsedList l = (CyRecentlyUsedList)value;
			return CyBasic.ConvertStrListToString(l);
		}
	}
}
