/*
 * Keeps a named list of enum items, each with an id name, an integer value and a display name, in
 * the order they were added. Every lookup is a linear scan that stops at the first match, so when
 * id names or values repeat, the earliest item wins. Adding does not reject duplicates.
 * ResolveDisplayName and the BackMap overloads translate between display names, id names and
 * integer values, and they fall back to returning their input when nothing matches.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace NorleNo.Common.Base
{
	[CyTypeMapper()]
	[CySerializable(Version = 1)]
	[Guid("BE5BB7A5-4C26-4561-8478-C64A7407A2EE")]
	public class CySimpleEnumSet
	{
		#region [ Public Properties ]

		public string Name { get { return m_name; } }
		public string SymbolName { get { return m_symbolName; } }

		public CyVector<CySimpleEnumItem> Items { get { return m_items; } }

		public int Count { get { return m_items.Count; } }

		/// <summary>
		/// Returns null when the set is empty instead of throwing.
		/// </summary>
		public CySimpleEnumItem First
		{
			get
			{
				CySimpleEnumItem output = null;
				if (m_items.Count > 0)
				{
					output = m_items[0];
				}
				return output;
			}
		}
		#endregion [ Public Properties ]

		#region [ Constructors, Destructor ]

		private string m_name;
		private string m_symbolName;
		private CyVector<CySimpleEnumItem> m_items;

		public CySimpleEnumSet(string name, string symbolName)
		{
			m_name = name;
			m_symbolName = symbolName;
			m_items = new CyVector<CySimpleEnumItem>();
		}

		/// <summary>
		/// Assigns nothing, so the name, the symbol name and the item list stay null on an instance
		/// built this way.
		/// </summary>
		protected CySimpleEnumSet(CyArchiver ar)
		{
		}
		#endregion [ Constructors, Destructor ]

		#region [ Public Methods ]

		/// <summary>
		/// Calls itemName.Equals, so a null itemName throws; value is 0 whenever the result is
		/// false.
		/// </summary>
		public bool GetValueForItem(string itemName, out int value)
		{
			bool retVal = false;
			value = 0;
			foreach (CySimpleEnumItem item in m_items)
			{
				if (itemName.Equals(item.IdName))
				{
					retVal = true;
					value = item.Value;
					break;
				}
			}
			return retVal;
		}

		/// <summary>
		/// This method will give you the name "idname" that corresponds to
		/// the display name given.  It actually does a reverse of the GetDisplayName 
		/// operation.
		/// </summary>
		/// <param name="displayName"></param>
		/// <param name="idName"></param>
		/// <returns>true if the operation succeded</returns>
		public bool GetIdNameForDisplayName( string displayName, out string idName )
		{
			idName = String.Empty;
			foreach (CySimpleEnumItem item in m_items)
			{
				if (displayName == item.DisplayName)
				{
					idName = item.IdName;
					return true;
				}
			}
			return false;
		}


		/// <summary>
		/// With strings we have to have a good way to resolve the string cross languages,
		/// which is important from a string correction perspective, where it would be very
		/// unfriendly to have symbol "foo1" resolve to something completely different in another
		/// language than what was before.
		/// 
		/// This method allows us to resolve values, which can be either a full
		/// display value or an id and then return the SAME ID irregardless in ANY language.
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public string ResolveDisplayName(string value)
		{
			string ret = String.Empty;
			if (!GetIdNameForDisplayName(value, out ret))
			{
				ret = value;
			}
			return ret;
		}

		/// <summary>
		/// Changes only the first item with that id name; returns false and changes nothing when
		/// none matches.
		/// </summary>
		public bool SetDisplayName(string idName, string dpyName)
		{
			foreach (CySimpleEnumItem item in m_items)
			{
				if (item.IdName == idName)
				{
					item.DisplayName = dpyName;
					return true;
				}
			}
			return false;
		}



		public bool GetDisplayName(string idName, out string dpyName)
		{
			dpyName = String.Empty;
			foreach (CySimpleEnumItem item in m_items)
			{
				if (item.IdName == idName)
				{
					dpyName = item.DisplayName;
					return true;
				}
			}
			return false;
		}

		public bool GetRealDisplayName(string idName, out string realDisplayName)
		{
			realDisplayName = String.Empty;
			foreach (CySimpleEnumItem item in m_items)
			{
				if (item.IdName == idName)
				{
					realDisplayName = item.RealDisplayName;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// The out value is false whenever no item matches.
		/// </summary>
		public bool GetIsUsingDefaultDisplayName(string idName, out bool isUsingDefaultDisplayName)
		{
			foreach (CySimpleEnumItem item in m_items)
			{
				if (item.IdName == idName)
				{
					isUsingDefaultDisplayName = item.IsUsingDefaultDisplayName;
					return true;
				}
			}
			isUsingDefaultDisplayName = false;
			return false;
		}

		public bool IsKnownItem(string name)
		{
			bool retVal = false;
			foreach (CySimpleEnumItem item in m_items)
			{
				// Calls Equals on each item's IdName, so an item with a null id name throws here.
				if (item.IdName.Equals(name))
				{
					retVal = true;
					break;
				}
			}
			return retVal;
		}

		public CySimpleEnumItem GetItem(string idName)
		{
			foreach (CySimpleEnumItem item in m_items)
			{
				if (item.IdName == idName)
				{
					return item;
				}
			}
			return null;
		}

		public void AddItem(string name, int value, CyVersion version)
		{
			AddItem(name, value, version, string.Empty);
		}

		public void AddItem(string name, int value, string dpyName)
		{
			AddItem(name, value, new CyVersion(), dpyName);
		}

		/// <summary>
		/// Appends without checking for an existing id name or value.
		/// </summary>
		public void AddItem(string name, int value, CyVersion version, string dpyName)
		{
			m_items.Add(new CySimpleEnumItem(name, value, dpyName));
			MarkConflicts();
		}

		public void AddItem(string name, int value)
		{
			AddItem(name, value, new CyVersion());
		}

		/// <summary>
		/// Picks the value from NextIntVal, so the new item gets a value one above the current
		/// largest.
		/// </summary>
		public void AddItem(string name)
		{
			int value = NextIntVal();
			AddItem(name, value, new CyVersion());
		}

		/// <summary>
		/// Removes only the first item with the given id name; later duplicates stay in the list.
		/// </summary>
		public bool RemoveItem(string name)
		{
			bool retVal = false;
			CySimpleEnumItem removeIt = null;
			foreach (CySimpleEnumItem item in m_items)
			{
				if (item.IdName.Equals(name))
				{
					removeIt = item;
					break;
				}
			}
			if (removeIt != null)
			{
				retVal = m_items.Remove(removeIt);
				MarkConflicts();
			}
			return retVal;
		}

		/// <summary>
		/// Does nothing when the name is unknown, and it does not check whether another item
		/// already uses the value.
		/// </summary>
		public void SetValue(string name, int value)
		{
			CySimpleEnumItem item = null;
			foreach (CySimpleEnumItem it in m_items)
			{
				if (it.IdName.Equals(name))
				{
					item = it;
					break;
				}
			}
			if (item != null)
			{
				item.Value = value;
			}
		}

		/// <summary>
		/// The maximum starts at 0, so the result is at least 1: values 3, -2 and 7 give 8; an
		/// empty set or one holding only negative values gives 1.
		/// </summary>
		public int NextIntVal()
		{
			int max = 0;
			foreach (CySimpleEnumItem item in m_items)
			{
				if (item.Value > max)
				{
					max = item.Value;
				}
			}
			return (max + 1);
		}
		#endregion [ Public Methods ]

		/// <summary>
		/// Appends to the existing items instead of replacing them, and it carries over each source
		/// item's RealDisplayName as the display name.
		/// </summary>
		public void CopyItems( CySimpleEnumSet src )
		{
			foreach (CySimpleEnumItem item in src.Items)
			{
				AddItem(item.IdName, item.Value, item.Version, item.RealDisplayName);
			}
		}

		/*
		 * this is a major function within the cyeditor, allowing the different editors
		 * to assimilate their enum sets and be part of the global picture
		 */
		public CySimpleEnumSet CreateFullyQualifiedCopy(string prefix)
		{
			// With prefix "Pfx_" and name "Mode" the copy is named "Pfx_Mode", and the symbol name
			// is kept as it is. Items go straight into the new list, bypassing AddItem.
			CySimpleEnumSet retVal = new CySimpleEnumSet(string.Format("{0}{1}", prefix, m_name), m_symbolName);
			foreach (CySimpleEnumItem item in m_items)
			{
				retVal.m_items.Add(item.GetFullyQualifiedCopy(prefix));
			}
			return retVal;
		}

		/// <summary>
		/// With an item "B" whose value is 2, BackMap(2) gives "B", and an unknown value such as 9
		/// gives "9".
		/// </summary>
		public string BackMap(int intVal)
		{
			string retVal = intVal.ToString();
			foreach (CySimpleEnumItem item in m_items)
			{
				if (item.Value == intVal)
				{
					retVal = item.IdName;
					break;
				}
			}
			return retVal;
		}

		public string BackMap(string intVal)
		{
			int val;
			// The success flag from the parse is not looked at; the lookup uses whatever value the
			// parse writes to val.
			CyBasic.ParseIntegerStrict(intVal, out val);
			return BackMap(val);
		}

		public bool IsKnownValue(int intVal)
		{
			bool retVal = false;
			foreach (CySimpleEnumItem item in m_items)
			{
				if (item.Value == intVal)
				{
					retVal = true;
					break;
				}
			}
			return retVal;
		}

		public bool IsKnownValue(string intVal)
		{
			int val;
			CyBasic.ParseIntegerStrict(intVal, out val);
			return IsKnownValue(val);
		}

		public string DefaultItemName()
		{
			// The first item added acts as the default; an empty set gives the empty string.
			string defaultName = String.Empty;
			if (m_items.Count > 0)
			{
				defaultName = m_items[0].IdName;
			}
			return defaultName;
		}

		#region ToString()
		public override string ToString()
		{
			// Produces a "Name:" header line followed by one line per item, each item using its
			// own ToString.
			StringBuilder value = new StringBuilder();

			// Initial
			value.Append("Name: " + Name + "\n");
			
			foreach (CySimpleEnumItem cce in this.Items)
			{
				value.Append(cce);
				value.Append("\n");
			}

			return value.ToString();
		}
		#endregion

		#region Clear()
		/// <summary>
		/// Removes only the items; the name and the symbol name stay the same.
		/// </summary>
		public void Clear()
		{
			m_items.Clear();
		}
		#endregion

		#region Deserialization Handlers

		private void MarkConflicts()
		{
			CyDictionary<string, List<int>> opt = new CyDictionary<string, List<int>>();

			foreach (CySimpleEnumItem item in m_items)
			{
				string idName = item.IdName;
				int value = item.Value;

				List<int> values;
				if (opt.TryGetValue(idName, out values))
				{
					// then break if the silly thing has a different value (which it shouldn't!!!)
					foreach (int V in values)
					{
						if (V != value)
						{
							break;
						}
					}
				}
				else
				{
					opt.Add(idName, new List<int>(new int[] { value }));
				}
			}
		}

		[CyOnDeserializationFixup]
		private void DeserializationFixup(CyInstanceDesc inst, CyClassDesc oldCD)
		{
		}

		#endregion
	}
}
