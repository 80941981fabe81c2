using System.Collections.Generic;

namespace NorleNo.Framework
{
    /// <summary>
    /// Identifies a command by category and name. ObtainID hands out one instance per pair, so
    /// ids compare by reference.
    /// </summary>
    public sealed class CyCommandID
    {
        private static readonly Dictionary<string, CyCommandID> m_ids = new Dictionary<string, CyCommandID>();
        private readonly string m_category;
        private readonly string m_name;

        private CyCommandID(string category, string name)
        {
            m_category = category;
            m_name = name;
        }

        public string Category { get { return m_category; } }
        public string Name { get { return m_name; } }

        /// <summary>
        /// The key of the command in the bar manager, "Category.Name".
        /// </summary>
        public string FullName { get { return m_category + "." + m_name; } }

        public static CyCommandID ObtainID(string category, string name)
        {
            lock (m_ids)
            {
                CyCommandID id;
                string key = category + "." + name;
                if (!m_ids.TryGetValue(key, out id))
                {
                    id = new CyCommandID(category, name);
                    m_ids.Add(key, id);
                }
                return id;
            }
        }

        public override string ToString()
        {
            return FullName;
        }
    }
}
