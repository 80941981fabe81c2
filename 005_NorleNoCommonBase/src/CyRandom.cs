using System;

namespace NorleNo.Common.Base
{
    [CySerializable(Version=1)]
    public class CyRandom : ICyRandom
    {
        public const int DEFAULT_SEED = 114161200;

        public uint GetState
        {
            get { return m_state; }
        }
        public CyRandom()
            : this(DEFAULT_SEED)
        {
        }


        public CyRandom(int seed)
            : this((uint)seed)
        {
        }


        public CyRandom(uint seed)
        {
            m_state = seed;
        }


        /// <summary>
        /// Seed the PRNG with a value based on the current time.
        /// </summary>
        public static CyRandom CreateRandomWithTimeSeed()
        {
            uint seed;
            return CreateRandomWithTimeSeed(out seed);
        }


        public static CyRandom CreateRandomWithTimeSeed(out uint seed)
        {
            // Only the low 32 bits of the time value are kept; the out parameter lets the caller
            // record the seed and replay the run.
            seed = (uint)DateTime.UtcNow.ToBinary();
            return new CyRandom(seed);
        }


        public void ResetSeed(uint seed)
        {
            m_state = seed;
        }


        /// <summary>
        /// Reset the seed to the original program defined seed for this type of PRNG.
        /// </summary>
        public void Reset()
        {
            ResetSeed(DEFAULT_SEED);
        }


        /// <summary>
        /// Generate a non-negative value.
        /// </summary>
        public int Next()
        {
            UpdateState();
            // The shift drops the top bit, so the result fits in a non-negative int.
            return (int)(m_state >> 1);
        }


        public int Next(int max)
        {
            UpdateState();
            uint max2 = (uint)max;
            uint rand = m_state;

            // Need to do this to make test to verify this algo.
            rand = CyBasic.ReverseBytes(rand);

            // A max of zero makes the modulo throw DivideByZeroException.
            return (int)((rand >> 1) % max2);
        }


        public int Next(int min, int max)
        {
            UpdateState();
            // If max equals min, dist is zero and the modulo throws; if max is less than min, the
            // cast wraps to a large unsigned distance.
            uint dist = (uint)(max - min);
            uint rand = m_state;


            // Need to do this to make test to verify this algo.
            rand = CyBasic.ReverseBytes(rand);

            return (int)((rand >> 1) % dist) + min;
        }


        /// <summary>
        /// Generate a full-range 32-bit value.
        /// </summary>
        public uint NextUnsigned()
        {
            UpdateState();
            return m_state;
        }


        /// <summary>
        /// Use modular division to get a small range between 0 and max (exclusive).
        /// </summary>
        public uint NextUnsigned(uint max)
        {
            UpdateState();
            uint rand = m_state;

            // Need to do this to make test to verify this algo.
            rand = CyBasic.ReverseBytes(rand);

            // Unlike Next(max), the full 32 bits are used with no shift first.
            return (uint)(rand % max);
        }


        /// <summary>
        /// Generate a fraction: from 0 (inclusive) to 1.0 (exclusive).
        /// </summary>
        public double NextDouble()
        {
            // Dividing by 2^32 keeps the largest possible value, 4294967295, just below 1.0.
            return (double)NextUnsigned() / 4294967296.0;
        }


        /// <summary>
        /// Run the currently stored value through the PRNG algorithm. This function
        /// sets up the next number for return from the various Next* functions.
        /// </summary>
        private void UpdateState()
        {
            // This is a linear congruential step modulo 2^32 through uint overflow; the same seed
            // always gives the same sequence.
            m_state = (m_state * 1664525) + 1013904223;
        }


        /// <summary>
        /// Currently stored value.
        /// </summary>
        private uint m_state;
    }
}
