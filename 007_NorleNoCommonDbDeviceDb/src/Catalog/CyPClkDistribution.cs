using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace NorleNo.Common.Db.DeviceDb.Catalog
{
    /// <summary>
    /// The description of the basic distribution of the PCLK tree.
    /// </summary>
    public class CyPClkDistribution
    {
        /// <summary>
        /// Initializes a new empty instance of object.
        /// </summary>
        public CyPClkDistribution()
        {
            m_dividers = new List<CyPClkDivider>();
            // One list per ClockType indexed by its numeric value: FF=0, UDB=1, UAB=2. NONE has no
            // list, so using it as an index throws.
            m_clocks = new List<CyPClkLocation>[]
            {
                new List<CyPClkLocation>(),
                new List<CyPClkLocation>(),
                new List<CyPClkLocation>()
            };
            DDFTIndexes = new int[0];
        }

        #region Properties

        /// <summary>
        /// Read-only access to the type of IP used for the divider registers.  All divider registers are 
        /// of the same type.
        /// </summary>
        public DividerIPType DividerType
        {
            get { return m_dividerType; }
        }

        /// <summary>
        /// The divider config registers available on the device.
        /// </summary>
        public ReadOnlyCollection<CyPClkDivider> Dividers
        {
            get { return new ReadOnlyCollection<CyPClkDivider>(m_dividers); }
        }

        /// <summary>
        /// The count of the FF-based PCLKs the device supports.
        /// </summary>
        public int FFClockCount
        {
            get { return m_clocks[(int)ClockType.FF].Count; }
        }

        /// <summary>
        /// The count of the UDB-based PCLKs the device supports.
        /// </summary>
        public int UDBClockCount
        {
            get { return m_clocks[(int)ClockType.UDB].Count; }
        }

        /// <summary>
        /// The count of the UAB-based PCLKs the device supports.
        /// </summary>
        public int UABClockCount
        {
            get { return m_clocks[(int)ClockType.UAB].Count; }
        }

        /// <summary>
        /// The indexes of the near ones of the global clocks, so that use MasterClkSrc_Select() API
        /// instead of MasterClkNearSrc_Select().
        /// </summary>
        public int[] DDFTIndexes { get; private set; }

        /// <summary>
        /// Adds a divider to list of those that are supported by the device.
        /// </summary>
        /// <param name="type"></param>
        /// <param name="reg"></param>
        /// <param name="intSize"></param>
        /// <param name="fracSize"></param>
        internal void AddDivider(DividerIPType type, string reg, byte intSize, byte fracSize)
        {
            // The last divider added sets the type for all dividers.
            m_dividerType = type;
            m_dividers.Add(new CyPClkDivider(reg, intSize, fracSize));
        }

        /// <summary>
        /// Adds a PCLK controlled by a divider to the device.
        /// </summary>
        /// <param name="type"></param>
        /// <param name="clk"></param>
        internal void AddClock(ClockType type, CyPClkLocation clk)
        {
            m_clocks[(int)type].Add(clk);
        }

        internal void AddDdft(params int[] indexes)
        {
            // Replaces any earlier indexes instead of appending to them.
            DDFTIndexes = indexes;
        }

        /// <summary>
        /// To be used as indexer to get F/UDB/UAB clock information.
        /// </summary>
        /// <param name="type">Flip-flop based or UDB based.</param>
        /// <param name="idx">Index of clock.</param>
        /// <returns>A clock with specified parameters or null if there is no one having them.</returns>
        public CyPClkLocation GetClockLocationInfo(ClockType type, int idx)
        {
            List<CyPClkLocation> lst = m_clocks[(int)type];
            if (idx < 0 || idx >= lst.Count)
            {
                return null;
            }

            return m_clocks[(int)type][idx];
        }

        /// <summary>
        /// Enumerates the available PCLKs of the specified type.
        /// </summary>
        /// <returns>A strongly typed collection that can be enumerated.</returns>
        public IEnumerable<CyPClkLocation> GetFFClockLocations(ClockType type)
        {
            // Despite the name, returns clocks of whichever type is given, and exposes the live
            // list.
            return m_clocks[(int)type];
        }

        #endregion

        public enum DividerIPType : byte
        {
            SRSS,
            PERI,
        }

        public enum ClockType : byte
        {
            FF = 0,
            UDB = 1,
            UAB = 2,
            NONE = 3,
        }

        private DividerIPType m_dividerType;
        private List<CyPClkDivider> m_dividers;
        private List<CyPClkLocation>[] m_clocks;
    }

    /// <summary>
    /// Describes the clk_fast_m HSB/LSB Divider.
    /// </summary>
    public class CyPClkDivider
    {
        public readonly string Register;
        public readonly byte IntegerDividerBits;
        public readonly byte FractionalDividerBits;

        /// <summary>
        /// Initializes a new instance of object.
        /// </summary>
        /// <param name="register"></param>
        /// <param name="intSizeBits"></param>
        /// <param name="fractSizeBits"></param>
        public CyPClkDivider(string register, byte intSizeBits, byte fractSizeBits)
        {
            Register = register;
            IntegerDividerBits = intSizeBits;
            FractionalDividerBits = fractSizeBits;
        }

        /// <summary>
        /// Int shift: 1 &lt;&lt; 8 is 256, but a width of 32 or more wraps, because C# masks the
        /// shift count to five bits.
        /// </summary>
        public long MaxIntegerDividerValue { get { return 1 << IntegerDividerBits; } }
        public long MaxFractionalDividerValue { get { return 1 << FractionalDividerBits; } }
    }

    // Classes that describe PCLK information

    /// <summary>
    /// Describes the UDBs/FFs that PCLKs can connect to.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("{BlockType}{BlockIndex}.{SignalName} = {Register}")]
    public class CyPClkLocation
    {
        public readonly string Register;
        public readonly string BlockType;
        public readonly byte BlockIndex;
        public readonly string SignalName;

        /// <summary>
        /// Initializes a new instance of object.
        /// </summary>
        /// <param name="register"></param>
        /// <param name="blockType"></param>
        /// <param name="blockIndex"></param>
        /// <param name="signalName"></param>
        public CyPClkLocation(string register, string blockType, byte blockIndex, string signalName)
        {
            Register = register;
            BlockType = blockType;
            BlockIndex = blockIndex;
            SignalName = signalName;
        }
    }
}
