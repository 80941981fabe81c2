using System;
using System.Globalization;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// A frequency as a value and a unit (Hz to PHz, each 1000 times the one before). Equal when
    /// the frequencies in Hz are.
    /// </summary>
    public class CyFrequency
    {
        /// <summary>
        /// The units, as the powers of 1000 they stand for.
        /// </summary>
        public static class Units
        {
            public const byte Hz = 0;
            public const byte Khz = 1;
            public const byte Mhz = 2;
            public const byte Ghz = 3;
            public const byte Thz = 4;
            public const byte Phz = 5;
        }

        private static readonly string[] m_unitNames = { "Hz", "kHz", "MHz", "GHz", "THz", "PHz" };

        private readonly double m_value;
        private readonly byte m_unit;

        public CyFrequency(double value, byte unit)
        {
            if (unit > Units.Phz)
            {
                throw new ArgumentOutOfRangeException("unit");
            }
            m_value = value;
            m_unit = unit;
        }

        public CyFrequency(double value, CyFrequencyUnit unit) : this(value, (byte)unit)
        {
        }

        public double FreqValue { get { return m_value; } }

        public byte Unit { get { return m_unit; } }

        /// <summary>
        /// This frequency expressed in the given unit.
        /// </summary>
        public double GetFrequencyIn(byte unit)
        {
            return m_value * Math.Pow(1000, m_unit - unit);
        }

        public override bool Equals(object obj)
        {
            CyFrequency other = obj as CyFrequency;
            return other != null && other.GetFrequencyIn(Units.Hz) == GetFrequencyIn(Units.Hz);
        }

        public override int GetHashCode()
        {
            return GetFrequencyIn(Units.Hz).GetHashCode();
        }

        public override string ToString()
        {
            return m_value.ToString(CultureInfo.InvariantCulture) + " " + m_unitNames[m_unit];
        }
    }
}
