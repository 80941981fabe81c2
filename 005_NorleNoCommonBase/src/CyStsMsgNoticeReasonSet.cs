/*
 * Holds a set of CyStsMsgNoticeReason flags as the bits of one int. Set, Clear and Query take
 * either one reason or another set; And, Or and Not return new sets and leave both operands
 * unchanged, while Copy and the copy constructor take another set's bits. Equals and GetHashCode
 * compare only the bit pattern.
 */
namespace NorleNo.Common.Base
{
    public class CyStsMsgNoticeReasonSet
    {
        private int m_reasons;
        public bool Empty { get { return m_reasons == 0; } }
        public CyStsMsgNoticeReason AsReason { get { return (CyStsMsgNoticeReason)m_reasons; } }
        /// <summary>
        /// Counts set bits by looking up each of the low two nibbles, e.g. 0x25 gives count[5] = 2
        /// plus count[2] = 1, so 3; bits above the low eight are ignored.
        /// </summary>
        public int Count { get { return count[m_reasons & 0x000f] + count[(m_reasons >> 4) & 0x000f]; } }
        /// <summary>
        /// Entry i is the number of one bits in i, for i from 0 to 15.
        /// </summary>
        private static int[] count = new int[] { 0, 1, 1, 2, 1, 2, 2, 3, 1, 2, 2, 3, 2, 3, 3, 4 };

        public CyStsMsgNoticeReasonSet()
        {
            m_reasons = 0;
        }
        public CyStsMsgNoticeReasonSet(CyStsMsgNoticeReasonSet rs)
        {
            m_reasons = rs.m_reasons;
        }
        public bool Query(CyStsMsgNoticeReason r)
        {
            // True if any bit of r is present, so a combined value matches when only one of its
            // flags is set.
            return ((m_reasons & (int)r) != 0);
        }
        public void Set(CyStsMsgNoticeReason r)
        {
            m_reasons |= (int)r;
        }
        public void Set(CyStsMsgNoticeReasonSet rs)
        {
            m_reasons |= rs.m_reasons;
        }
        public void Clear(CyStsMsgNoticeReason r)
        {
            m_reasons &= ~(int)r;
        }
        public void Clear(CyStsMsgNoticeReasonSet rs)
        {
            m_reasons &= ~rs.m_reasons;
        }
        public void Clear()
        {
            m_reasons = 0;
        }
        public CyStsMsgNoticeReasonSet And(CyStsMsgNoticeReasonSet other)
        {
            var r = new CyStsMsgNoticeReasonSet();
            r.m_reasons = m_reasons & other.m_reasons;
            return r;
        }
        public CyStsMsgNoticeReasonSet Or(CyStsMsgNoticeReasonSet other)
        {
            var r = new CyStsMsgNoticeReasonSet();
            r.m_reasons = m_reasons | other.m_reasons;
            return r;
        }
        public CyStsMsgNoticeReasonSet Not()
        {
            var r = new CyStsMsgNoticeReasonSet();
            // Every one of the 32 bits is flipped, so Not of an empty set is not Empty and has
            // Count 8, its higher bits unseen by Count.
            r.m_reasons = ~m_reasons;
            return r;
        }
        public override bool Equals(object obj)
        {
            var o = obj as CyStsMsgNoticeReasonSet;
            return o != null && m_reasons == o.m_reasons;
        }
        public override int GetHashCode()
        {
            return m_reasons.GetHashCode();
        }
        public void Copy(CyStsMsgNoticeReasonSet rs)
        {
            m_reasons = rs.m_reasons;
        }
    }
}
