/*
 * Produces pseudo-random numbers from one 64-bit state. Each step applies three xor-shifts to the
 * state and returns it multiplied by a fixed constant. The integer, ranged and double outputs are
 * all derived from that step. A zero state would stay zero under xor-shifts, which the seeding
 * constructor avoids.
 */
using System;

namespace NorleNo.Common.Base
{
    public class CyRandomLong : ICyRandom
    {
        public const ulong DEFAULT_SEED = 20120103UL;
        private ulong m_state;

        public ulong GetState
        {
            get { return m_state; }
        }

        public CyRandomLong()
            : this(DEFAULT_SEED)
        { }

        public CyRandomLong(long seed)
            : this((ulong)seed)
        { }

        /// <summary>
        /// The seed is mixed with a constant and one step is taken before first use, so equal seeds
        /// always give equal streams.
        /// </summary>
        public CyRandomLong(ulong seed)
        {
            m_state = 4101842887655102017UL ^ seed;
            if (m_state == 0)
                m_state = DEFAULT_SEED;
            m_state = NextUnsigned();
        }

        public static CyRandomLong CreateRandomWithTimeSeed()
        {
            ulong tmp;
            return CreateRandomWithTimeSeed(out tmp);
        }

        public static CyRandomLong CreateRandomWithTimeSeed(out ulong seed)
        {
            seed = (ulong)DateTime.UtcNow.ToBinary();
            return new CyRandomLong(seed);
        }

        public void SetState(ulong state)
        {
            m_state = state;
        }

        public int Next()
        {
            uint un = (uint)NextUnsigned();
            // Keeps the low 32 bits and shifts right once, so the result is 0 to int.MaxValue.
            return (int)(un >> 1);
        }

        public int Next(int max)
        {
            return Next() % max;
        }

        public int Next(int min, int max)
        {
            int range = max - min;
            return Next() % range + min;
        }

        public ulong NextUnsigned()
        {
            m_state ^= m_state >> 21;
            m_state ^= m_state << 35;
            m_state ^= m_state >> 4;

            return (ulong)(m_state * 0x2545F4914F6CDD1DUL);
        }

        public ulong NextUnsigned(ulong max)
        {
            return NextUnsigned() % max;
        }

        public double NextDouble()
        {
            // Dividing by ulong.MaxValue allows results up to and including 1.0.
            return (double)NextUnsigned() * (1.0 / ((double)ulong.MaxValue));
        }
    }
}
