using System.Collections.Generic;

namespace NorleNo.Common.Base
{
    // ============================================================
    // CLASS: CyValueEqualsState
    //
    // DESCRIPTION:
    //      This class provides a way to keep track of pair entries.
    //      It's main use is to track for difference checks.  The
    //      main functionality of the class is to verify that the
    //      two items are contained within the same pair.
    // ============================================================
    public class CyValueEqualsState
    {
        // This is the set of values thus far encountered
        //
        private readonly Dictionary<object, MyPair> m_map = new Dictionary<object, MyPair>();

        // This is the first bad pair that was encountered
        //
        public  object m_bad1;

        // This is the second bad pair that was encountered
        //
        public  object m_bad2;

        private class MyPair
        {
            public readonly object m_o1;
            public readonly object m_o2;

            public MyPair(object o1, object o2)
            {
                m_o1 = o1;
                m_o2 = o2;
            }

        }

        // Sets the bad pair
        //
        // @param o1 - the first object that resulted in a bad pair
        // @param o2 - the second object that resulted in a bad pair
        //
        public void SetBadPair(object o1, object o2)
        {
            // Keeps only the first inconsistency; later bad pairs are ignored until Clear.
            if (m_bad1 == null)
                {
                m_bad1 = o1;
                m_bad2 = o2;
                }
            }

        // Tests whether or not the two items are paired
        //
        // @param o1 - the first object to test
        // @param o2 - the second object to test
        // @return - true indicates that they are paired
        //
        public bool IsPair(object o1, object o2)
        {
            MyPair pair;
            // Keys are looked up with the objects' Equals, but the pair must also match by
            // reference and in the same order. IsPair(b, a) is false for a pair made as (a, b).
            return m_map.TryGetValue(o1, out pair) && ReferenceEquals(o1, pair.m_o1) && ReferenceEquals(o2, pair.m_o2);
        }

        // Makes a pair from the two objects
        //
        // @param o1 - the first object to test
        // @param o2 - the second object to test
        // @return - indicates whether or not the pairing succeeded
        //
        public bool MakePair(object o1, object o2)
        {
            // Each object may belong to at most one pair; reusing either one records a bad pair
            // and leaves the map unchanged.
            if (m_map.ContainsKey(o1) || m_map.ContainsKey(o2))
            {
                // Bad pairing -- inconsistent
                SetBadPair(o1, o2);
                return false;
            }

            MyPair pair = new MyPair(o1, o2);
            m_map.Add(o1, pair);
            
            // An object paired with itself is stored once, since adding the same key twice would
            // throw.
            if (!ReferenceEquals(o1, o2))
            {
                m_map.Add(o2, pair);
            }

            return true;
        }
        // Clear all pairs
        //
        public void Clear()
        {
            m_map.Clear();
            m_bad1 = m_bad2 = null;
        }
    }
}
