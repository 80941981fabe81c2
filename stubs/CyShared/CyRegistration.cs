// Stand-in: the vendor's product registration service. It keeps the data-collection levels and the
// product entries in memory; nothing is sent anywhere.
using System.Collections.Generic;

namespace CyShared
{
    public static class CyRegistration
    {
        private static readonly Dictionary<string, string> m_productEntries = new Dictionary<string, string>();

        /// <summary>
        /// The levels of data collection a user can choose, each with its text and title.
        /// </summary>
        public class LevelInfo
        {
            private readonly SortedDictionary<int, KeyValuePair<string, string>> m_levels = new SortedDictionary<int, KeyValuePair<string, string>>();

            public void AddLevel(int level, string description, string title)
            {
                m_levels[level] = new KeyValuePair<string, string>(description, title);
            }
        }

        /// <summary>
        /// Records that the product runs under the given registration id.
        /// </summary>
        public static void CreateProductEntry(string registrationID, string productName)
        {
            lock (m_productEntries)
            {
                m_productEntries[productName] = registrationID;
            }
        }
    }
}
