using System;
using System.Collections.Generic;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Represents a set of disjoint address ranges.
    /// </summary>
    public class CyAddrRangeSet : IEnumerable<CyAddrRange>
    {
        private IList<CyAddrRange> m_ranges;

        public bool IsEmpty
        {
            get { return m_ranges.Count == 0; }
        }

        public int Count
        {
            get { return m_ranges.Count; }
        }

        public ulong Minimum
        {
            // This throws on an empty set, because the list has no element at index 0.
            get { return m_ranges[0].Start; }
        }

        public ulong Maximum
        {
            get{ return m_ranges[m_ranges.Count-1].End; }
        }

        public CyAddrRange this[int index]
        {
            get { return m_ranges[index]; }
        }

        public IList<CyAddrRange> Ranges
        {
            // This returns the internal list itself, so edits made through it skip the sorting and
            // merging done by AddRange.
            get { return m_ranges; }
        }

        public CyAddrRangeSet()
        {
            m_ranges = new List<CyAddrRange>();
        }

        public CyAddrRangeSet(ulong start, ulong size)
        {
            m_ranges = new List<CyAddrRange>();
            AddRange(start, size);
        }

        /// <summary>
        /// Equality method. 2 AddrRangeSets are equal if they contain the
        /// same ranges
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            CyAddrRangeSet other = obj as CyAddrRangeSet;
            if (other == null)
                return false;
            if (other.Count != this.Count)
                return false;
            for (int i = 0; i < other.Count; ++i)
            {
                CyAddrRange other_item = other[i];
                CyAddrRange my_item = this[i];
                // Comparing entries in order is valid because both lists are kept sorted and
                // merged, so equal coverage produces identical lists.
                if (other_item.Start != my_item.Start || other_item.Size != my_item.Size)
                    return false;
            }
            return true;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Checks whether a given address is within this address range,
        /// or any of the address ranges in a set
        /// </summary>
        /// <param name="addr"></param>
        /// <returns></returns>
        public bool Contains(ulong addr)
        {
            bool contains = false;
            foreach (CyAddrRange r in m_ranges)
            {
                if (r.Contains(addr))
                    contains = true;
            }
            return contains;
        }

        public override string ToString()
        {
            string s = "{";
            foreach (CyAddrRange r in m_ranges)
            {
                s += r.ToString();
            }
            s += "}";
            return s;
        }

        #region IEnumerable<AddrRange> Members

        public IEnumerator<CyAddrRange> GetEnumerator()
        {
            return m_ranges.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return m_ranges.GetEnumerator();
        }

        #endregion

        public void Clear()
        {
            m_ranges.Clear();
        }

        public void AddRange(ulong start, ulong size)
        {
            AddRange(new CyAddrRange(start, size));
        }

        public void AddRange(CyAddrRange r)
        {
            //Add the range in the correct order to m_ranges
            //Merge any overlapping / adjacent ranges

            //Find where to insert the range:
            //insert before the first element whose start is 
            //greater than the start of the range
            int index = 0;
            bool inserted = false;

            // Zero-size ranges are dropped, so the set never stores an empty entry.
            if (r.IsEmpty)
                return;

            while (index < m_ranges.Count)
            {
                // The strict comparison places a range with an equal Start after the existing one.
                // Merge then combines the two.
                if (r.Start < m_ranges[index].Start)
                {
                    m_ranges.Insert(index, r);
                    inserted = true;
                    break;
                }
                index++;
            }
            if(!inserted)
                m_ranges.Add(r);
            Merge();
        }

        /// <summary>
        /// Creates a clone of this AddrRangeSet
        /// </summary>
        public CyAddrRangeSet Clone()
        {
            CyAddrRangeSet clone = new CyAddrRangeSet();
            foreach (CyAddrRange r in m_ranges)
            {
                // Each range is re-added through AddRange, so the clone owns a separate list.
                clone.AddRange(r.Start, r.Size);
            }
            return clone;
        }

        /// <summary>
        /// Union operator. Use to join sets of address ranges
        /// </summary>
        /// <param name="r1"></param>
        /// <param name="r2"></param>
        /// <returns></returns>
        public static CyAddrRangeSet operator |(CyAddrRangeSet r1, CyAddrRangeSet r2)
        {
            CyAddrRangeSet result = new CyAddrRangeSet();
            foreach (CyAddrRange r in r1)
            {
                result.AddRange(r);
            }
            foreach (CyAddrRange r in r2)
            {
                result.AddRange(r);
            }
            return result;
        }

        /// <summary>
        /// Intersection. Use to find the intersection of 2 set of ranges
        /// </summary>
        /// <param name="r1"></param>
        /// <param name="r2"></param>
        /// <returns></returns>
        public static CyAddrRangeSet operator &(CyAddrRangeSet r1, CyAddrRangeSet r2)
        {
            // De Morgan's law: the intersection is the complement of the union of the two
            // complements.
            return ~(~r1 | ~r2);
        }

        /// <summary>
        /// Negation. Used to find the inverse of a set of ranges, i.e. the
        /// range of unused addresses
        /// </summary>
        /// <param name="set"></param>
        /// <returns></returns>
        public static CyAddrRangeSet operator ~(CyAddrRangeSet set)
        {
            CyAddrRangeSet neg = new CyAddrRangeSet();
            // The complement of an empty set covers the address space from 0, with size
            // ulong.MaxValue.
            if (set.Count == 0) //all ranges
            {
                neg.AddRange(0, ulong.MaxValue);
                return neg;
            }
            
            //add the first range
            if (set[0].Start != 0)
                neg.AddRange(0, set[0].Start);

            //everything apart from the first and last range
            for (int i = 0; i < set.Count - 1; i++)
            {
                // After merging, neighbours are separated by at least one address, so each gap has
                // a non-zero size. For example, a range starting at 0x100 with size 0x10, followed
                // by one starting at 0x200, gives a gap starting at 0x110 with size 0xF0.
                ulong size = set[i + 1].Start - (set[i].Start + set[i].Size);
                neg.AddRange(set[i].Start + set[i].Size, size);
            }
            
            //add the last range
            CyAddrRange last = set[set.Count - 1];
            if (last.End != ulong.MaxValue)
                neg.AddRange(last.End + 1, ulong.MaxValue - (last.End + 1));

            return neg;
        }

        /// <summary>
        /// Keeps m_ranges sorted by Start with no two entries overlapping or touching. Merge
        /// assumes the list is already sorted by Start. After a merge, current is not advanced, so
        /// the widened range is checked again against its new neighbour. For example, [0x10..0x1F]
        /// and [0x20..0x2F] become one range [0x10..0x2F].
        /// </summary>
        private void Merge()
        {
            int current = 0;
            while (current < m_ranges.Count - 1)
            {
                CyAddrRange r1 = m_ranges[current];
                CyAddrRange r2 = m_ranges[current + 1];

                CyAddrRange intersection = r1 & r2;
                if (intersection.IsEmpty && r1.End + 1 != r2.Start)
                {
                    // The MaxValue test comes first so that End + 1 is never evaluated where it
                    // would wrap around to zero.
                    if (r2.End == ulong.MaxValue || r2.End + 1 != r1.Start)
                    {
                        current++;
                        continue;
                    }
                }

                CyAddrRange union = r1 | r2;
                m_ranges[current] = union;
                m_ranges.RemoveAt(current + 1);
            }
        }
    }
}
