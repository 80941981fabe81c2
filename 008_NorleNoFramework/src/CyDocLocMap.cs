using System.Collections.Generic;
using System.Linq;
using NorleNo.Common.Base;

namespace NorleNo.Framework
{
    /// <summary>
    /// Source locations by 0 based line number of an output text.
    /// </summary>
    public class CyDocLocMap
    {
        private Dictionary<int, IEnumerable<CyDocLoc>> m_map = new Dictionary<int, IEnumerable<CyDocLoc>>();

        /// <summary>
        /// The locations of a line, or null when it has none.
        /// </summary>
        public IEnumerable<CyDocLoc> this[int line]
        {
            get
            {
                IEnumerable<CyDocLoc> locs;
                return m_map.TryGetValue(line, out locs) ? locs : null;
            }
        }

        public void Add(int line, IEnumerable<CyDocLoc> locs)
        {
            m_map[line] = locs;
        }

        /// <summary>
        /// Drops the first lines and moves the rest up by that many.
        /// </summary>
        public void Chop(int lines)
        {
            m_map = m_map.Where(p => p.Key >= lines).ToDictionary(p => p.Key - lines, p => p.Value);
        }
    }
}
