using System.Collections.Generic;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Helpers for dictionaries of lists.
    /// </summary>
    public static class CyDictionaryExtensions
    {
        /// <summary>
        /// Appends the value to the key's list, creating the list on first use.
        /// </summary>
        public static void AddToList<TKey, TValue>(this IDictionary<TKey, List<TValue>> dict, TKey key, TValue value)
        {
            List<TValue> list;
            if (!dict.TryGetValue(key, out list))
            {
                list = new List<TValue>();
                dict.Add(key, list);
            }
            list.Add(value);
        }
    }
}
