/*
 * Resource value that is either a string or a nested dictionary of further entries, forming a
 * tree. Callers test the kind with IsType and read it with GetValueAs. IsEquivalent compares two
 * trees structurally, recursing through the dictionary overloads.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Catalog
{
    [Guid("9E4D4BCE-1C06-4ca8-9F6C-D675B4DEF78F")]
    [CySerializable(Version = 1)]
    [CyTypeMapper]
    [DebuggerDisplay("{ToString()}")]
    public class CyResourceEntry
    {
        /// <summary>
        /// Holds a string or a CyDictionary of entries. It stays null when built through the
        /// archiver constructor, which sets nothing.
        /// </summary>
        private object m_data;

        public CyResourceEntry(string value)
        {
            m_data = value;
        }

        public CyResourceEntry(CyDictionary<string, CyResourceEntry> value)
        {
            m_data = value;
        }

        private CyResourceEntry(CyArchiver ar)
        {
        }

        /// <summary>
        /// A plain cast, so asking for the wrong kind throws InvalidCastException.
        /// </summary>
        public T GetValueAs<T>()
        {
            return (T)m_data;
        }

        public bool IsType<T>()
        {
            return m_data is T;
        }

        public void SetValue(string value)
        {
            m_data = value;
        }

        public void SetValue(CyDictionary<string, CyResourceEntry> value)
        {
            m_data = value;
        }

        /// <summary>
        /// For a dictionary, shows its count instead of its contents.
        /// </summary>
        public override string ToString()
        {
            if (IsType<string>())
            {
                return m_data.ToString();
            }
            if (IsType<CyDictionary<string, CyResourceEntry>>())
            {
                var dict = GetValueAs<CyDictionary<string, CyResourceEntry>>();
                return string.Format("Count = {0}", dict.Count);
            }
            return base.ToString();
        }

        /// <summary>
        /// Null entries match only each other, and a string never matches a dictionary. Two
        /// non-string entries are compared as dictionaries.
        /// </summary>
        public static bool IsEquivalent(CyResourceEntry entry1, CyResourceEntry entry2)
        {
            if (entry1 == null && entry2 == null)
            {
                return true;
            }
            if (entry1 == null || entry2 == null)
            {
                return false;
            }
            if (entry1.IsType<string>() != entry2.IsType<string>())
            {
                return false;
            }
            if (entry1.IsType<string>())
            {
                return string.Equals(entry1.GetValueAs<string>(), entry2.GetValueAs<string>());
            }
            var dict1 = entry1.GetValueAs<CyDictionary<string, CyResourceEntry>>();
            var dict2 = entry2.GetValueAs<CyDictionary<string, CyResourceEntry>>();
            return IsEquivalent(dict1, dict2);
        }

        /// <summary>
        /// Counts and key sets must match both ways, and then each value is compared recursively.
        /// For example, {a:"1"} and {a:"1"} are equivalent, while {a:"1"} and {a:"2"} are not.
        /// </summary>
        public static bool IsEquivalent(CyDictionary<string, CyResourceEntry> dict1, CyDictionary<string, CyResourceEntry> dict2)
        {
            if (dict1 == null && dict2 == null)
            {
                return true;
            }
            if (dict1 == null || dict2 == null)
            {
                return false;
            }
            if (dict1.Count != dict2.Count)
            {
                return false;
            }
            foreach (var key in dict1.Keys)
            {
                if (!dict2.ContainsKey(key))
                {
                    return false;
                }
            }
            foreach (var key in dict2.Keys)
            {
                if (!dict1.ContainsKey(key))
                {
                    return false;
                }
            }
            foreach (var key in dict1.Keys)
            {
                if (!IsEquivalent(dict1[key], dict2[key]))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
