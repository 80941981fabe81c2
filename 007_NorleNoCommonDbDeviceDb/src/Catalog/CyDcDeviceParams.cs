/*
 * Loads one device's hardware parameters and answers queries about them. SubstituteParams fills
 * private fields by reflection from name/value tables. Initialize then reads a series of XML
 * layout files (DSI, clock, IRQ, DMA, trigger, TERMIN, HSIOM, primitives, defines, resources) into
 * lookup tables. The DSI file must load first, because the IRQ, DMA and TERMIN loaders resolve
 * block/signal pairs to CyDSILocation objects through it, and the Locate* methods later match
 * those same instances by reference. Text-encoded settings such as carry chains, flash cycles, IMO
 * frequencies and flash protection are split into collections afterwards.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Xml;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Arch;

namespace NorleNo.Common.Db.DeviceDb.Catalog
{
    /////////////////////////////////////////////////////////////////////////////////
    public class CyDcDeviceParams
    {
        #region Enums

        #endregion

        #region Constants & Fields

        /// <summary>
        /// Name of the IP parameter read from an m0s8cpussv2 or m0s8cpussv3 block at the end of
        /// Initialize. Its value is parsed with invariant culture as the DMA channel count. Being a
        /// const, SubstituteParams cannot overwrite it, because its reflection lookup asks only for
        /// instance fields.
        /// </summary>
        public const string DMAC_CHANNEL_COUNT_PARAM = "DMAC.CH_NR";


        /// <summary>
        /// SubstituteParams finds instance fields by the name "m_" plus a table key, so renaming
        /// any field here changes which key fills it. For example, a key numBreakpoints with value
        /// "6" sets m_numBreakpoints to 6 through Convert.ChangeType.
        /// </summary>
        private int m_numDSIColumns;
        /// <summary>
        /// Read from the Count attribute of the DMA layout file. Initialize multiplies it by the
        /// P3_DMA device count to get NumDmaChannels when that IP is present.
        /// </summary>
        private int m_numDrqsPerController;
        /// <summary>
        /// Number of TERMIN slots whose signal resolved to a DSI location, counted at the end of
        /// LoadTerminConnectivity.
        /// </summary>
        private int m_numDrqRoutedTermin;
        /// <summary>
        /// Read from the Count attribute of the interrupt layout file. It also sizes
        /// m_irqDsiIndexMap, so every IRQ Index in that file must be below it.
        /// </summary>
        private int m_numInterruptsPerController;
        /// <summary>
        /// Initialize starts this at 8. LoadClockConnectivity replaces it with the distribution's
        /// UDB clock count whenever a clock file is configured.
        /// </summary>
        private int m_numDigitalClocks;
        /// <summary>
        /// Initialize starts this at 4. LoadClockConnectivity replaces it with the distribution's
        /// UAB clock count whenever a clock file is configured.
        /// </summary>
        private int m_numAnalogClocks;
        /// <summary>
        /// Set from the RowsUsed attribute of the DSI layout file. Until that happens it holds the
        /// enum's zero value, which is TOP because of the declaration order of RowsUsed.
        /// </summary>
        private RowsUsed m_dsiRowsUsed;

        // lets us find a DSI location based on a named DSI instance
        private Dictionary<string, Dictionary<string, CyDSILocation>> m_dsiLocations;
        /// <summary>
        /// Keyed by the block element name without an index, for example "DMAC". Holds that
        /// element's Count attribute. m_dsiLocations, by contrast, is keyed by instance names such
        /// as "DMAC&lt;0&gt;".
        /// </summary>
        private Dictionary<string, int> m_dsiBlockCount;
        // map a block instance to all of the DSI instances that it drives
        // this map is a hash mapped by a set of strings that are the ip block and instance (e.x. DMAC<0>, TERMIN<0>).
        private IList<CyDSILocation> m_terminDSIMap;
        /// <summary>
        /// Position i is the TERMIN with Index i. Each entry is the (block instance, signal) pair
        /// parsed from its child element, or null when the entry had no element children.
        /// </summary>
        private IList<CyPair<string, string>> m_terminLocations;
        /// <summary>
        /// Position i is the DMA request with Index i. Each entry is the CyDSILocation instance
        /// taken from m_dsiLocations, or null when the pair did not resolve.
        /// </summary>
        private IList<CyDSILocation> m_dmaDSIMap;
        private IList<CyPair<string, string>> m_dmaLocations;
        /// <summary>
        /// One CyTriggerGroup per TriggerGroup element, in file order. The list is read-only once
        /// loading finishes.
        /// </summary>
        private IList<CyTriggerGroup> m_triggerMap;
        /// <summary>
        /// Position i is IRQ i. First holds the location of the DMAC-driven connection and Second
        /// the location of the other connection. A slot with no connections holds null.
        /// </summary>
        private IList<CyPair<CyDSILocation, CyDSILocation>> m_irqDSIMap;
        /// <summary>
        /// Maps an IRQ number to its DSI index. The index is the IRQ's DSI attribute when present
        /// and otherwise the IRQ number itself.
        /// </summary>
        private int[] m_irqDsiIndexMap;
        /// <summary>
        /// Parallel to m_irqDSIMap. Holds the block and pin names of the same connections, or null
        /// for an empty slot.
        /// </summary>
        private IList<CyIrqConnectionInfo> m_irqLocations;
        private CyPClkDistribution m_pclkDistribution;
        /// <summary>
        /// Stays null unless m_flashCycles holds text when ParseFlashCycles runs.
        /// </summary>
        private Dictionary<CyFrequency, byte> m_flashCyclesDict;
        /// <summary>
        /// Stays null unless m_imoFreqValues holds text when ParseImoFreqValues runs.
        /// </summary>
        private Dictionary<UInt32, UInt32> m_imoFreqDict;

        /// <summary>
        /// ParseUDBCarryChains appends to this list and never clears it, so it is filled correctly
        /// only by a single call.
        /// </summary>
        List<List<CyPair<int, int>>> m_udbCarryChains = new List<List<CyPair<int, int>>>();
        /// <summary>
        /// Raw carry chain text set through SubstituteParams. ParseUDBCarryChains turns it into
        /// m_udbCarryChains.
        /// </summary>
        private string m_udbCarryChainDesc;
        private int m_ioBoxesPerPort;
        /// <summary>
        /// Reverse of m_dsiLocations. Each CyDSILocation key lists every (instance, signal) pair
        /// read for it from the DSI layout file.
        /// </summary>
        private Dictionary<CyDSILocation, List<KeyValuePair<string, string>>> m_dsiLocationMap =
            new Dictionary<CyDSILocation, List<KeyValuePair<string, string>>>();
        /// <summary>
        /// Pad number mapped to that pad's HSIOM choices in file order. LoadHsiomConnectivity
        /// replaces this empty instance when an HSIOM file is configured.
        /// </summary>
        private Dictionary<int, IList<CyPair<CyHsiomPortSelectValues, string>>> m_hsiom =
            new Dictionary<int, IList<CyPair<CyHsiomPortSelectValues, string>>>();
        /// <summary>
        /// m_row, m_column, m_rows and m_columns describe the chopped UDB array. The m_udb* and
        /// m_firstUdb* fields below describe the wound array.
        /// </summary>
        private int m_row;
        private int m_column;
        private int m_rows;
        private int m_columns;
        private int m_udbRows;
        private int m_udbColumns;
        private int m_firstUdbRow;
        private int m_firstUdbColumn;
        private int m_interruptMuxInputs;
        private int m_numDmaChannels;
        private string m_digitalRouteArch;
        private string m_analogPlaceRoute;
        private string m_dsiConnectionDef;
        private string m_irqConnectionDef;
        private string m_dmaConnectionDef;
        private string m_triggerConnectionDef;
        private string m_clkConnectionDef;
        private string m_terminConnectionDef;
        private string m_hsiomConnectionDef;
        private string m_regAliasFile;
        private string m_staDataFile;
        private string m_sjplacerArchFile;
        private string m_analogPlacement;
        private string m_analogRrg;
        private string m_flashLoader;
        private string m_datasheetInfo;
        private string m_primitivesFile;
        /// <summary>
        /// Every parsed version of each primitive, keyed by its component name.
        /// </summary>
        private Dictionary<string, CyPrimitiveBlockDef> m_primitives = new Dictionary<string, CyPrimitiveBlockDef>();
        /// <summary>
        /// Only the highest version of each primitive, keyed by its base name.
        /// </summary>
        private Dictionary<string, CyPrimitiveBlockDef> m_blockDefinitions = new Dictionary<string, CyPrimitiveBlockDef>();
        private string m_deviceDefinesFile;
        /// <summary>
        /// Define names mapped to values from the device defines file. GetMcuCoreValue indexes it
        /// directly.
        /// </summary>
        private Dictionary<string, uint> m_deviceDefines = new Dictionary<string, uint>();
        private string m_resourcesFile;
        /// <summary>
        /// Resource counts keyed by block name. GetResourceCount returns 0 for names not listed
        /// here.
        /// </summary>
        private Dictionary<string, uint> m_resources = new Dictionary<string, uint>();
        private string m_additionalToolchainFlagsFile;
        private int m_numBreakpoints;
        private int m_numWatchpoints;
        private string m_adeFile;
        private string m_adeSwitches;
        private string m_analogParasitics;
        private string m_interruptPriority;
        private string m_dmaPriority;
        private string m_mftFile;
        private string m_defaultPdlUserFile;
        private string m_fmClockRange;
        private string m_fmMainPllInOutRange;

        private CyOptionalClocks m_optionalClocks;
        private CyGlobalSignals m_globalSignals;
        private CyOptionalEntries m_extraSystemEntries;
        private Dictionary<CyFlashProtectionLevel, string> m_flashProtection =
            new Dictionary<CyFlashProtectionLevel, string>();
        /// <summary>
        /// Text of the form "Level:Value;Level:Value". ParseFlashSecurity keeps the entries whose
        /// Level parses as a CyFlashProtectionLevel name.
        /// </summary>
        private string m_flashProtectionLevels;

        private UInt32 m_flashRowBytes;
        private UInt32 m_flashArrayBytes;
        private byte m_flashEccRatio;
        private UInt32 m_flashReservedBytes;
        private byte m_eepromArrayId;
        private byte m_eepromRowBytes;
        private UInt32 m_eepromSectorSize;

        /// <summary>
        /// This is text representing a dictionary of the number of cycles corresponding to a frequency range.
        /// This text will be in the following format: "Freq0:Cycles0[;Freq1:Cycles1;...;FreqN-1:CyclesN-1]".
        /// Where Freq is a frequency or an alias (see alias definition), Cycles is the number of cycles, and N is the
        /// number of frequency-cycle pairs. The extraneous newlines are only for readability in this explanation.
        /// An alias definition is @define followed by two frequencies and then what that means at the top of the 
        /// description.
        /// !Example
        /// <![CDATA[
        /// <FlashCycles><![CDATA[
        /// @define {LOW} 0Hz ^ {MIDDLE};
        /// @define {MIDDLE} 24MHz ^ {HIGH};
        /// @define {HIGH} 48MHz ^ {OTHER};
        /// {LOW}:0;
        /// {MIDDLE}:1;
        /// {HIGH}:2;
        /// {OTHER}:3;
        /// ]]></FlashCycles>
        /// ]]>
        /// International Note:  You must ensure that the frequency will output to invariant culture.
        /// </summary>
        private string m_flashCycles;

        /// <summary>
        /// These cutoffs are stored as plain numbers and read as MHz. AHBPipelineCutoff and
        /// UDBWriteCfgWaitCutoff wrap them in a new CyFrequency on each call.
        /// </summary>
        private double m_ahbPipelineCutoff;
        private double m_udbWriteCfgWaitCutoff;
        private double m_disableAnalogGlobalPumpVoltage;
        private double m_bandgapVoltage;
        private double m_disableExternalRegulatorVoltage;

        /// <summary>
        /// Text of the form "value:multiplier;value:multiplier". ParseImoFreqValues turns it into
        /// m_imoFreqDict.
        /// </summary>
        private string m_imoFreqValues;
        
        private UInt32 m_defaultImoFreq;

        private bool m_fpu;
        private bool m_mpu;
        private string m_procVersion;

        private CyDcDataSheetInfo m_datasheetContents;
        /// <summary>
        /// Stored as text because SubstituteParams fills it. DsabCurrentSelValue parses it on every
        /// read.
        /// </summary>
        private string m_dsabCurrentSel;
        #endregion

        public string IRQConnectionDefFile { get { return m_irqConnectionDef; } }
        public string DMAConnectionDefFile { get { return m_dmaConnectionDef; } }
        public string TriggerConnectionDefFile { get { return m_triggerConnectionDef; } }
        public string DSIConnectionDefFile { get { return m_dsiConnectionDef; } }
        public string DigitalRouteArchFile { get { return m_digitalRouteArch; } }
        public string AnalogPlaceRouteFile { get { return m_analogPlaceRoute; } }
        public string AnalogPlacementFile { get { return m_analogPlacement; } }
        public string AnalogRRGFile { get { return m_analogRrg; } }
        public string AnalogParasitics { get { return m_analogParasitics; } }

        /// <summary>
        /// Path of this file is made absolute under the install location by MakePathsCanonical.
        /// </summary>
        public string AnalogDeviceEditorFile
        {
            get { return m_adeFile; }
        }

        public string AnalogDeviceEditorSwitches
        {
            get { return m_adeSwitches; }
        }

        public string StaDataFile { get { return m_staDataFile; } }
        public string SJPlacerArchFile { get { return m_sjplacerArchFile; } }
        public string RegisterAliasFile { get { return m_regAliasFile; } }

        public string FlashLoader { get { return m_flashLoader; } }

        public string MftFile { get { return m_mftFile; } }

        public string DefaultUserPdlFile { get { return m_defaultPdlUserFile; } }

        public string FmClockRange { get { return m_fmClockRange; } }
        public string FmMainPllInOutRange { get { return m_fmMainPllInOutRange; } }


        internal string DataSheetInfoFile { get { return m_datasheetInfo; } }

        public CyDcDataSheetInfo DatasheetInfo { get { return m_datasheetContents; }}

        public int NumBreakpoints { get { return m_numBreakpoints; } }

        public int NumWatchpoints { get { return m_numWatchpoints; } }

        internal string PrimitivesFile
        {
            get { return m_primitivesFile; }
        }

        internal string DeviceDefinesFile
        {
            get { return m_deviceDefinesFile; }
        }

        public IEnumerable<string> PrimitiveNames
        {
            // Keys are version-specific component names, so one primitive with several versions
            // appears once per version.
            get { return m_primitives.Keys; }
        }

        public IEnumerable<string> BlockNames
        {
            // Keys are base names, one for each Primitive element that was loaded.
            get { return m_blockDefinitions.Keys; }
        }

        public string AdditionalToolchainFlagsFile
        {
            get { return m_additionalToolchainFlagsFile; }
        }

        /// <summary>
        /// Returns null when no primitive has this component name.
        /// </summary>
        public CyPrimitiveBlockDef GetPrimitive(string name)
        {
            CyPrimitiveBlockDef prim;
            m_primitives.TryGetValue(name, out prim);
            return prim;
        }

        /// <summary>
        /// Returns the highest-version definition stored under this base name, or null when the
        /// name is unknown.
        /// </summary>
        public CyPrimitiveBlockDef GetBlock(string name)
        {
            CyPrimitiveBlockDef block;
            m_blockDefinitions.TryGetValue(name, out block);
            return block;
        }

        public uint GetCurrentMcuCore(ICyDcDevice device)
        {
            // The key is built from the architecture name in upper case. For example, an
            // architecture named "abc" gives the key "PDL_ABC_CORE".
            var archName = device.HardwareDie.HardwareArchitecture.Name.ToUpperInvariant();
            var key = String.Format("PDL_{0}_CORE", archName);
            return GetMcuCoreValue(key);
        }

        public uint GetCurrentMcuCoreType(ICyDcDevice device)
        {
            // The die's MemberName is used directly as the define key.
            return GetMcuCoreValue(device.HardwareDie.MemberName);
        }

        public uint GetMcuCoreValue(string defineName)
        {
            // Indexes the dictionary directly, so a missing define raises KeyNotFoundException
            // instead of returning a default.
            return m_deviceDefines[defineName];
        }

        public uint GetMcuCoreTypeValue(string defineName)
        {
            return m_deviceDefines[defineName];
        }

        internal string ResourcesFile
        {
            get { return m_resourcesFile; }
        }

        public IEnumerable<KeyValuePair<string, uint>> ResourceCounts
        {
            get { return m_resources; }
        }

        public uint GetResourceCount(string primitive)
        {
            uint count;
            // Unlike GetMcuCoreValue, an unknown name yields 0 here instead of throwing.
            return m_resources.TryGetValue(primitive, out count) ? count : 0U;
        }

        public string InterruptPriorities
        {
            get { return m_interruptPriority; }
        }

        public string DmaPriorities
        {
            get { return m_dmaPriority; }
        }

        #region Flash Properties

        public UInt32 FlashRowSizeBytes
        {
            get { return m_flashRowBytes; }
        }

        public UInt32 FlashArraySizeBytes
        {
            get { return m_flashArrayBytes; }
        }

        public byte FlashEccRatio
        {
            get { return m_flashEccRatio; }
        }

        public UInt32 FlashReservedBytes
        {
            get { return m_flashReservedBytes; }
        }

        public byte EepromArrayId
        {
            get { return m_eepromArrayId; }
        }

        public byte EepromRowSizeBytes
        {
            get { return m_eepromRowBytes; }
        }

        public UInt32 EepromSectorSize
        {
            get { return m_eepromSectorSize; }
        }

        #endregion Flash Properties

        public UInt32 DefaultImoFreq
        {
            get { return m_defaultImoFreq; }
        }

        public CyOptionalClocks OptionalClocks
        {
            get { return m_optionalClocks; }
        }

        public CyGlobalSignals GlobalSignals
        {
            get { return m_globalSignals; }
        }

        public CyOptionalEntries OptionalSystemEntries
        {
            get { return m_extraSystemEntries; }
        }

        /// <summary>
        /// Returns the live dictionary that ParseFlashSecurity filled, so changes made by callers
        /// are seen by every user of this instance.
        /// </summary>
        public Dictionary<CyFlashProtectionLevel, string> FlashProtection
        {
            get { return m_flashProtection; }
        }

        ///<summary>
        ///Starting point for the dynamically chopped udb array. This will usually be 0 and specified for
        ///bedrock devices.
        ///</summary>
        public int UDBChopStartRow
        {
            get { return m_row; }
        }
        ///<summary>
        ///Starting point for the dynamically chopped udb array. This will usually be 0 and specified for
        ///bedrock devices and 32 for some portfolio devices.
        ///</summary>
        public int UDBChopStartColumn
        {
            get { return m_column; }
        }
        ///<summary>
        /// Number of rows for the dynamically chopped array. This will usually be a 1 and specified for 
        /// bedrock devices and for traveller this should always be 4.
        ///</summary>
        public int UDBRowsInChop
        {
            get { return m_rows; }
        }

        /// <summary>
        /// Number of columns for the dynamically chopped array.
        /// </summary>
        public int UDBColumnsInChop
        {
            get { return m_columns; }
        }

        ///<summary>
        /// Number of rows available in the UDB wound array.
        ///</summary>
        public int UDBRowsInWound
        {
            get { return m_udbRows; }
        }

        ///<summary>
        /// Number of columns in the UDB wound array
        ///</summary>
        public int UDBColumnsInWound
        {
            get { return m_udbColumns; }
        }

        ///<summary>
        /// Starting row for the wound array.
        ///</summary>
        public int UDBWoundStartRow
        {
            get { return m_firstUdbRow; }
        }

        ///<summary>
        /// Starting column for the wound array.
        ///</summary>
        public int UDBWoundStartColumn
        {
            get { return m_firstUdbColumn; }
        }

        /// <summary>
        /// The number of digital signal interconnect columns.
        /// </summary>
        public int NumDSIColumns { get { return m_numDSIColumns; } }

        /// <summary>
        /// The number of digital signal interconnect rows being used.
        /// </summary>
        public int NumDSIRows
        {
            get
            {
                // Maps the row setting to a count. For example, TOP or BOTTOM gives 1 and BOTH
                // gives 2.
                switch (m_dsiRowsUsed)
                {
                    case RowsUsed.BOTH:
                        return 2;
                    case RowsUsed.TOP:
                    case RowsUsed.BOTTOM:
                        return 1;
                    case RowsUsed.NONE:
                        return 0;
                }

                // Reached only by a value outside the four named members, and it reports 0 like
                // NONE.
                return 0;
            }
        }

        /// <summary>
        /// True if the top digital signal interconnect row is used. This will mean that we will utilize the IRQ and DMA only once.
        /// </summary>
        public bool UsesTopDSIRow
        {
            get { return (m_dsiRowsUsed == RowsUsed.BOTH) || (m_dsiRowsUsed == RowsUsed.TOP); }
        }

        /// <summary>
        /// True if the bottom digital signal interconnect row is used. This will mean that we will utilize the IRQ and DMA only once.
        /// </summary>
        public bool UsesBottomDSIRow
        {
            get { return (m_dsiRowsUsed == RowsUsed.BOTH) || (m_dsiRowsUsed == RowsUsed.BOTTOM); }
        }

        /// <summary>
        /// Determines whether the given row/column are a valid coordinate. This
        /// examines the sofware wounded resource. Note this does take into account
        /// if there are any arrays in the system that are using the other rows/column.
        /// This is an important distinction because that has to be taken into account
        /// for virtualization.
        /// </summary>
        /// <param name="row">The row index of the coordinate. 0 based.</param>
        /// <param name="col">The col index of the coordinate. 0 based.</param>
        public bool ValidUDBCoordinate(int row, int col)
        {
            // The hidden-use case accepts (0,0) even when the wound array is empty, so it is
            // checked before the bounds tests would reject it.
            if (IsSoftwareWoundedUdbAllowedForHiddenUse(row, col))
            {
                return true;
            }
            // make sure the row is within the array.
            if ((row < UDBWoundStartRow) || (row > (UDBWoundStartRow + UDBRowsInWound - 1)))
            {
                return false;
            }
            // The same inclusive range check, applied to columns.
            if ((col < UDBWoundStartColumn) || (col > (UDBWoundStartColumn + UDBColumnsInWound - 1)))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// A description of the carry chains of the UDB, empty or null if no carry chains.
        /// Format: comma separated value (2 values) indicates point, pipe (|) indicates next point in chain,
        /// newline indicates start of a new chain.  Example 0,1|0,2\n0,3|0,4\n.
        /// </summary>
        public List<List<CyPair<int, int>>> UdbCarryChains
        {
            // Returns the live list built by ParseUDBCarryChains. Each inner list is one chain of
            // (x, y) points in the order written.
            get { return m_udbCarryChains; }
        }

        /// <summary>
        /// Number of IO boxes per IO port.
        /// </summary>
        public int NumIoBoxesPerPort
        {
            get { return m_ioBoxesPerPort; }
        }

        public Dictionary<UInt32, UInt32> ImoFreqencies
        {
            // Null when no IMO frequency text was configured.
            get { return m_imoFreqDict; }
        }

        public Dictionary<CyDSILocation, List<KeyValuePair<string, string>>> DsiLocationMap
        {
            get { return m_dsiLocationMap; }
        }

        public Dictionary<CyFrequency, byte> FlashCycles
        {
            // Null when no flash cycle text was configured.
            get { return m_flashCyclesDict; }
        }

        public CyFrequency AHBPipelineCutoff
        {
            // Creates a new CyFrequency on every read, so callers never share one instance.
            get { return new CyFrequency(m_ahbPipelineCutoff, CyFrequencyUnit.MHZ); }
        }

        public CyFrequency UDBWriteCfgWaitCutoff
        {
            get { return new CyFrequency(m_udbWriteCfgWaitCutoff, CyFrequencyUnit.MHZ); }
        }

        public bool FloatingPoint
        {
            get { return m_fpu; }
        }

        public bool MemoryProtection
        {
            get { return m_mpu; } 
        }

        public string ProcessorVersion
        {
            get { return m_procVersion; }
        }

        /// <summary>
        /// The voltage *above* which to disable the analog global pump is produced.  If the analog
        /// global pump voltage (ANAIF_E_PUMP_CLOCK_AND_CTL_CFG_PUMP_DIVIDER) is above this,
        /// we need to use ANAIF_E_PUMP_CLOCK_AND_CTL_CFG_PUMP_FORCE_DISABLE to disable it.
        /// </summary>
        public double DisableAnalogGlobalPumpVoltage
        {
            get { return m_disableAnalogGlobalPumpVoltage; }
        }

        /// <summary>
        /// Value > 0: Voltage to use for Bandgap Primitive (1.2 or 5.0)
        /// 
        /// Value <= 0: Value of SPCIF_INTERNAL_VOLTAGE_VREF will be used
        /// </summary>
        public double BandgapVoltage
        {
            get { return m_bandgapVoltage; }
        }

        /// <summary>
        /// The voltage (< .9) *above* which to disable external regulator.  If it's above this,
        /// we need to use ANAIF_E_PWRSYS_CR1_REFBUFSRCSEL to disable it.
        /// </summary>
        public double DisableExternalRegulatorVoltage
        {
            get { return m_disableExternalRegulatorVoltage; }
        }

        public int NumDmaChannels
        {
            // Set once, at the end of Initialize. It is 0 when none of the three DMA IP blocks it
            // checks is present.
            get { return m_numDmaChannels; }
        }

        /// <summary>
        /// The max number of Drqs in the chip, if there are multiple controllers,
        /// this number is the same for each controller.
        /// </summary>
        public int NumDrqsPerController
        {
            get { return m_numDrqsPerController; }
        }

        public int NumDrqRoutedTermin
        {
            get { return m_numDrqRoutedTermin; }
        }

        public int NumInterruptMuxInputs
        {
            get { return m_interruptMuxInputs; }
        }

        /// <summary>
        /// Currently we assume that there is only one interrupt controller;
        /// which is the system interrupt controller.
        /// </summary>
        public int NumInterruptControllers
        {
            // Fixed at 1. NumInterruptVectors depends on this value.
            get { return 1; }
        }

        public int NumInterruptsPerController
        {
            get { return m_numInterruptsPerController; }
        }

        /// <summary>
        /// Currently we assume that there is only one interrupt controller;
        /// which is the system interrupt controller.
        /// </summary>
        public int NumInterruptVectors
        {
            // With a single controller this equals NumInterruptsPerController. For example, a
            // Count of 32 gives 32 vectors.
            get { return NumInterruptControllers * NumInterruptsPerController; }
        }

        public int NumDigitalClocks
        {
            get { return m_numDigitalClocks; }
        }

        public int NumAnalogClocks
        {
            get { return m_numAnalogClocks; }
        }

        public CyPClkDistribution ClockDistribution
        {
            get { return m_pclkDistribution; }
        }

        #region public methods

        /// <summary>
        /// Exposes the pad dictionary as a sequence of pad/choices pairs, without offering a way to
        /// add to it.
        /// </summary>
        public IEnumerable<KeyValuePair<int, IList<CyPair<CyHsiomPortSelectValues, string>>>> Hsiom
        {
            get { return m_hsiom; }
        }

        public CyRsltOrErr<CyHsiomPortSelectValues> TryGetFfbHsiomInfo(CyPad pad, CyFixedFunction signal)
        {
            // The fixed function's ToString text is compared against the signal names from the
            // HSIOM file.
            string signalName = signal.ToString();
            CyRsltOrErr<CyHsiomPortSelectValues> result;
            IList<CyPair<CyHsiomPortSelectValues, string>> columns;

            // A pad that is not in the table falls through to the error result.
            if (m_hsiom.TryGetValue (pad.Number, out columns))
            {
                foreach (CyPair<CyHsiomPortSelectValues, string> pair in columns)
                {
                    // Entries are checked in file order, and the first exact or prefix match wins.
                    if (pair.Second == signalName)
                    {
                        result = new CyRsltOrErr<CyHsiomPortSelectValues>(pair.First);
                        return result;
                    }
                    else if (signal.IsSingleWire && pair.Second.StartsWith(signal + "["))
                    {
                        result = new CyRsltOrErr<CyHsiomPortSelectValues>(pair.First);
                        return result;
                    }
                }
            }

            // Returns an error value rather than throwing when nothing matches.
            return new CyRsltOrErr<CyHsiomPortSelectValues>(new CyErr("Unable to find signal: " + signalName));
        }

        public IEnumerable<CyPair<CyHsiomPortSelectValues, string>> GetHsiomForPad(int pad)
        {
            IList<CyPair<CyHsiomPortSelectValues, string>> hsiom;
            m_hsiom.TryGetValue(pad, out hsiom);
            // Returns an empty list for an unknown pad, so callers can enumerate without a null
            // check.
            return hsiom ?? new List<CyPair<CyHsiomPortSelectValues, string>>();
        }

        public RowsUsed LocationOnDSI(string block, out int count)
        {
            RowsUsed rows = RowsUsed.NONE;
            // An exact instance key, such as "DMAC<0>", is counted directly.
            if (m_dsiLocations.ContainsKey(block))
            {
                rows = _LocationOnDSI(block, out count);
            }
            else
            {
                count = 0;
                int tmpCount = 0, idx = 0;
                string block2;
                // A block with no exact key is treated as an indexed family: Block<0>, Block<1>
                // and so on are merged until the first gap, and their rows are combined.
                while (m_dsiLocations.ContainsKey (block2 = block + "<" + (idx++) + ">"))
                {
                    // idx++ is a post-increment, so the first probe is "<0>". For example, if
                    // DMAC<0> has 2 TOP locations, DMAC<1> has 3 BOTTOM locations and DMAC<2> is
                    // missing, the result is BOTH with a count of 5. A block with no "<0>" entry
                    // returns NONE with a count of 0.
                    rows = CombineRows(rows, _LocationOnDSI(block2, out tmpCount));
                    count += tmpCount;
                }
            }
            return rows;
        }

        public CyDSILocation LocationOnDSI(string block, string name)
        {
            // Returns null rather than throwing when either the instance or the signal name is
            // unknown.
            if ((!m_dsiLocations.ContainsKey(block)) || (!m_dsiLocations[block].ContainsKey(name))) return null;
            return m_dsiLocations[block][name];
        }

        public CyDSILocation LocationOnDSI(string block, int idx, string name)
        {
            // The plain block name is tried first. The indexed form "block<idx>" is used only when
            // the plain name is not a key.
            if (!m_dsiLocations.ContainsKey(block)) block = block + "<" + idx + ">";
            return LocationOnDSI(block, name);
        }

        public CyDSILocation LocationOnDSI(string block, int idx, string name, int portIdx)
        {
            if (!m_dsiLocations.ContainsKey(block)) block = block + "<" + idx + ">";
            // The port index is added to the signal name. For example, name "sig" with portIdx 3
            // looks up "sig<3>".
            name = name + "<" + portIdx + ">";
            return LocationOnDSI(block, name);
        }

        public int DSIBlockCount(string block)
        {
            // Keyed by block element names from the DSI file. An unknown block counts as 0.
            return m_dsiBlockCount.ContainsKey(block) ? m_dsiBlockCount[block] : 0;
        }

        public bool IsSoftwareWoundedUdbAllowedForHiddenUse(int row, int col)
        {
            // True only for (0,0) when the chopped array has rows and columns but the wound array
            // is 0 by 0. In that case ValidUDBCoordinate accepts the point and ParseUDBCarryChains
            // adds a default chain.
            return row == 0 && col == 0
                   && UDBRowsInChop > 0 && UDBColumnsInChop > 0
                   && UDBRowsInWound == 0 && UDBColumnsInWound == 0;
        }

        #endregion

        /// <summary>
        /// This is for testing only; 
        /// </summary>
        /// <param name="chopRowStart"></param>
        /// <param name="chopColStart"></param>
        /// <param name="chopRows"></param>
        /// <param name="chopCols"></param>
        /// <param name="woundRowStart"></param>
        /// <param name="woundColStart"></param>
        /// <param name="woundRows"></param>
        /// <param name="woundCols"></param>
        internal void test_SetupUDBSize(int chopRowStart, int chopColStart, int chopRows, int chopCols, int woundRowStart,
                                        int woundColStart, int woundRows, int woundCols)
        {
            // Sets the chop and wound geometry directly, without Initialize. The argument order
            // maps to m_row, m_column, m_rows, m_columns, then m_firstUdbRow, m_firstUdbColumn,
            // m_udbRows, m_udbColumns.
            m_row = chopRowStart;
            m_column = chopColStart;
            m_rows = chopRows;
            m_columns = chopCols;
            m_firstUdbRow = woundRowStart;
            m_firstUdbColumn = woundColStart;
            m_udbRows = woundRows;
            m_udbColumns = woundCols;
        }

        public UInt32 DsabCurrentSelValue
        {
            get
            {
                uint val;
                // Null or non-numeric text gives 0. For example, "3" gives 3.
                return uint.TryParse(m_dsabCurrentSel, out val) ? val : 0;
            }
        }

        /// <summary>
        /// This holds a list of the outputs from the terminals to debug system and the form that mapping
        /// takes. The list of CyPairs in the Terminfo list contains TriggerOutOne, TriggerOutTwo
        /// </summary>
        protected IList<CyDSILocation> TerminDSIMap { get { return m_terminDSIMap; } }

        protected IList<CyPair<string, string>> TerminLocations { get { return m_terminLocations; } }

        protected IList<CyDSILocation> DmaDSIMap { get { return m_dmaDSIMap; } }

        protected IList<CyPair<string, string>> DmaLocations { get { return m_dmaLocations; } }
        /// <summary>
        /// This is meant to hold a structure that identifies how outputs from
        /// triggers are connected into the UDBs.
        /// The Collection in the CyPair is meant to be arranged in the following fashion
        /// TriggerIn0Rise, TriggerIn0Fall, TriggerIn1Rise, TriggerIn1Fall
        /// </summary>
        public IList<CyTriggerGroup> TriggerMap { get { return m_triggerMap; } }

        protected IList<CyPair<CyDSILocation, CyDSILocation>> IrqDSIMap { get { return m_irqDSIMap; } }

        protected internal IList<CyIrqConnectionInfo> IrqLocations { get {return m_irqLocations;} }

        /// <summary>Loads device parameters.</summary>
        /// <remarks>Specific initialization requirements.
        ///  1 - The designer's error manager must be set correctly.
        /// </remarks>
        /// <param name="device">the device that is being loaded</param>
        protected internal bool Initialize(ICyDcDevice device)
        {
            // The app is fetched up front so that the catch block can report through its message
            // manager.
            CyApp app = CyApp.GetCurrentApp();
            // These defaults hold when no clock file is configured. LoadClockConnectivity
            // overwrites them otherwise.
            m_numDigitalClocks = 8;
            m_numAnalogClocks = 4;

            CyDcMiscArch miscArchData = ((CyDcDevice) device).MiscArchData;
            CyDcResource dcUdbCountRsc = device.GetResource (CyDevCatRscs.UDB_COUNT);
            // A device without a UDB count resource is treated as having 0 UDBs, and that count
            // selects the UDB option file below.
            uint numUdbs = (null == dcUdbCountRsc) ? 0 : dcUdbCountRsc.UintValue;
            // Values for the unassigned revision are applied first. Values for the device's own
            // revision are applied next, so they override any key the two tables share.
            SubstituteParams (miscArchData.MiscResources [CyDcSiliconRev.UNASSIGNED]);
            if (miscArchData.MiscResources.ContainsKey (device.Revision))
            {
                SubstituteParams(miscArchData.MiscResources[device.Revision]);
            }
            // Turns the configured relative paths into absolute ones before any loader opens them.
            MakePathsCanonical();

            string udbOption = miscArchData.UdbOptions[numUdbs];
            // This is so the location tools can work.
            udbOption = CyPathUtil.MakeSlashesUniform(udbOption);
            // Load feeds the root attributes of the UDB option file through SubstituteParams as
            // well, so they override earlier values for the same keys. A missing or unreadable
            // file ends initialization with false.
            if (!File.Exists (udbOption) || !(Load (udbOption))) return false;

            // Runs after Load because the carry chain text and the chop and wound geometry come
            // from the substituted values.
            ParseUDBCarryChains();

            // Call each function separately so we can see which value is assigned incorrectly.
            try
            {
                // Must run first. The IRQ, DMA and TERMIN loaders call LocationOnDSI, which needs
                // m_dsiLocations in place.
                if (!LoadDSIConnectivity()) //CYDEV_DSI_CONFIG_DEF_FILE - dsi_connection
                {
                    return false;
                }
                if (!LoadClockConnectivity()) //CYDEV_CLOCK_CFG_FILE        - clk_connection + other non-existing clk stuff
                {
                    return false;
                }
                if (!LoadIRQConnectivity()) //CYDEV_IRQ_CFG_FILE          - irq_connection       (Drives DSI).
                {
                    return false;
                }
                // Reads m_numDrqsPerController from the DMA file. The channel count computed below
                // depends on it.
                if (!LoadDMAConnectivity(device)) //CYDEV_DMA_CFG_FILE          - dma_connection       (Drives terminai, DSI)
                {
                    return false;
                }
                if (!LoadTriggerConnectivity()) //CYDEV_TRIGGER_CFG_FILE      - trigger_connection   (Trigger connection from TIO to logic)
                {
                    return false;
                }
                if (!LoadTerminConnectivity()) //CYDEV_TERMIN_CFG_FILE       - termin_connection    (termin to dma config, drives DSI)
                {
                    return false;
                }
                if (!LoadHsiomConnectivity()) //CYDEV_HSIOM_CFG_FILE
                {
                    return false;
                }
                if (!LoadDataSheetInfo(device))
                {
                    return false;
                }
                if (!this.LoadPrimitives())
                {
                    return false;
                }
                if (!LoadDeviceDefines())
                {
                    return false;
                }
                if (!LoadResources())
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                // Any exception from the loaders, including XML or conversion errors, is reported
                // through ddb.DataFileParseError, and initialization fails.
                ddb.DataFileParseError(app.MessageManager, e.Message);
                return false;
            }

            // The text parsers run only after all loaders succeed.
            ParseImoFreqValues();
            ParseFlashCycles();
            ParseFlashSecurity();
            
            ICyHardwareIPBlock ipBlock;
            // The assignment inside the condition leaves ipBlock pointing at the block that was
            // queried last. If v2 has devices, ipBlock is v2 and v3 is never queried; otherwise
            // ipBlock is v3.
            if ((ipBlock = device.IpBlocks.GetIPBlockInfo("m0s8cpussv2")).DeviceCount != 0 ||
                (ipBlock = device.IpBlocks.GetIPBlockInfo("m0s8cpussv3")).DeviceCount != 0) // get the number of channels from the IP parameter
            {
                var res = ipBlock.GetParameterValueDie(DMAC_CHANNEL_COUNT_PARAM);
                // The parameter text is parsed with invariant culture. A non-numeric value throws,
                // because this is outside the try block.
                m_numDmaChannels = Int32.Parse(res, NumberFormatInfo.InvariantInfo);
            }
            else if ((ipBlock = device.IpBlocks.GetIPBlockInfo("P3_DMA")).DeviceCount != 0) // get the number of channels from the IP count
            {
                // For example, 2 P3_DMA devices with a DMA layout Count of 24 give 48 channels.
                m_numDmaChannels = ipBlock.DeviceCount*m_numDrqsPerController;                
            }
            else
            {
                m_numDmaChannels = 0;
            }
            return true;
        }

        /// <summary>
        /// Each configured path is joined under the install location, and null or empty paths stay
        /// unchanged.
        /// </summary>
        private void MakePathsCanonical()
        {
            MakeCanonical(ref m_adeFile);
            MakeCanonical (ref m_analogParasitics);
            MakeCanonical (ref m_digitalRouteArch);
            MakeCanonical(ref m_analogPlaceRoute);
            MakeCanonical (ref m_dsiConnectionDef);
            MakeCanonical (ref m_irqConnectionDef);
            MakeCanonical (ref m_dmaConnectionDef);
            MakeCanonical (ref m_triggerConnectionDef);
            MakeCanonical (ref m_clkConnectionDef);
            MakeCanonical (ref m_terminConnectionDef);
            MakeCanonical (ref m_hsiomConnectionDef);
            MakeCanonical (ref m_regAliasFile);
            MakeCanonical (ref m_staDataFile);
            MakeCanonical (ref m_sjplacerArchFile);
            MakeCanonical(ref m_analogPlacement);
            MakeCanonical(ref m_analogRrg);
            MakeCanonical (ref m_datasheetInfo);
            MakeCanonical (ref m_primitivesFile);
            MakeCanonical (ref m_deviceDefinesFile);
            MakeCanonical (ref m_resourcesFile);
            MakeCanonical (ref m_mftFile);
            MakeCanonical (ref m_defaultPdlUserFile);
        }

        private static void MakeCanonical(ref string path)
        {
            if (!string.IsNullOrEmpty (path))
            {
                // Path.Combine returns the second argument unchanged when it is already rooted, so
                // absolute paths pass through as they are.
                path = Path.Combine (CyApp.Current.InstallLocation, path);
            }
        }

        private bool Load(string fullPath)
        {
            CyApp app = CyApp.GetCurrentApp();
            var substitutions = new Dictionary<string, string>();
            try
            {
                CyErr err;
                // The stream is disposed when the block ends, whether parsing succeeds or fails.
                using (Stream s = CyDataFile.ReadFile (fullPath, out err))
                {
                    if (err.IsNotOK)
                    {
                        ddb.DataFileParseError (app.MessageManager, err.Message);
                        return false;
                    }
                    var doc = new XmlDocument();
                    doc.Load(s);

                    // Only the attributes of the root cypkchipparams element are used. Each
                    // attribute name becomes a key for SubstituteParams.
                    XmlNode n = doc.SelectSingleNode("/cypkchipparams");
                    foreach (XmlAttribute a in n.Attributes)
                    {
                        // Dictionary.Add would throw on a repeated key, but XML does not allow
                        // repeated attribute names on one element.
                        substitutions.Add(a.Name, a.Value);
                    }
                    SubstituteParams (substitutions);
                }
            }
            catch (Exception e)
            {
                ddb.DataFileParseError(app.MessageManager, e.Message);
                return false;
            }
            return true;
        }

        private void SubstituteParams(IDictionary<string, string> substitutions)
        {
            foreach (KeyValuePair<string, string> p in substitutions)
            {
                // Keys ending in "_NoteBene" carry annotations and have no matching field, so they
                // are skipped.
                if (p.Key.EndsWith("_NoteBene"))
                {
                    continue;
                }

                string fieldName = "m_" + p.Key;
                // Private instance fields are found by name, so keys must match the field names
                // after "m_" exactly, including case.
                FieldInfo fi = typeof(CyDcDeviceParams).GetField (fieldName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                try
                {
                    if (fi.FieldType.IsEnum)
                    {
                        // Enum fields are parsed by member name, case-sensitively, because the
                        // ignore-case overload is not used.
                        fi.SetValue(this, Enum.Parse (fi.FieldType, p.Value));
                    }
                    else
                    {
                        // Invariant culture keeps decimal points stable. For example, "1.2"
                        // becomes 1.2 in a double field on any system locale.
                        fi.SetValue(this, Convert.ChangeType (p.Value, fi.FieldType, CultureInfo.InvariantCulture));
                    }
                }
                catch (FormatException)
                {
                    // Text that cannot be converted leaves the field at its previous value and the
                    // loop moves on. Other exception types are not caught here.
                    continue;
                }
            }
        }

        internal static Stream OpenCyDataFileStream(string canonicalFile)
        {
            // Returns null for an empty path or a file that does not exist, without reporting an
            // error.
            if (canonicalFile.Length == 0 || !File.Exists (canonicalFile)) return null;
            Stream s;

            try
            {
                CyErr err;
                s = CyDataFile.ReadFile(canonicalFile, out err);
                if (err.IsNotOK)
                {
                    // Read errors are reported through ddb.DataFileParseError and turned into a
                    // null stream.
                    ddb.DataFileParseError(CyApp.Current.MessageManager, err.Message);
                    return null;
                }
            }
            catch (Exception e)
            {
                ddb.DataFileParseError(CyApp.Current.MessageManager, e.Message);
                return null;
            }
            return s;
        }

        private bool LoadDSIConnectivity()
        {

            // Both tables are created even when no DSI file is configured, so LocationOnDSI and
            // DSIBlockCount work on empty tables instead of null.
            m_dsiBlockCount = new Dictionary<string, int>();
            m_dsiLocations = new Dictionary<string, Dictionary<string, CyDSILocation>>();
            if (string.IsNullOrEmpty(m_dsiConnectionDef))
            {
                return true;
            }


            using (Stream s = OpenCyDataFileStream(m_dsiConnectionDef))
            {
                var doc = new XmlDocument();
                doc.Load(s);

                XmlNode n = doc.SelectSingleNode("/DSILayout");
                // Columns is required. A missing attribute throws, and Initialize reports it as a
                // parse error.
                m_numDSIColumns = Convert.ToInt32(n.Attributes["Columns"].Value);

                XmlAttribute rowsUsedAttr = n.Attributes["RowsUsed"];
                if (rowsUsedAttr == null)
                {
                    // A layout without a RowsUsed attribute is treated as using both rows.
                    m_dsiRowsUsed = RowsUsed.BOTH;
                }
                else
                {
                    if (rowsUsedAttr.Value.Equals("both", StringComparison.OrdinalIgnoreCase))
                    {
                        m_dsiRowsUsed = RowsUsed.BOTH;
                    }
                    else if (rowsUsedAttr.Value.Equals("top", StringComparison.OrdinalIgnoreCase))
                    {
                        m_dsiRowsUsed = RowsUsed.TOP;
                    }
                    else if (rowsUsedAttr.Value.Equals("none", StringComparison.OrdinalIgnoreCase))
                    {
                        m_dsiRowsUsed = RowsUsed.NONE;
                    }
                    else
                    {
                        // Any value other than both, top or none, compared without regard to case,
                        // selects BOTTOM.
                        m_dsiRowsUsed = RowsUsed.BOTTOM;
                    }
                }

                foreach (XmlNode bn in n.ChildNodes)
                {
                    int count = Convert.ToInt32(bn.Attributes["Count"].Value);
                    m_dsiBlockCount[bn.Name] = count;
                    foreach (XmlNode instN in bn.ChildNodes)
                    {
                        // Instance keys combine the element name and its Index attribute. For
                        // example, <DMAC Index="0"> becomes "DMAC<0>". A repeated instance
                        // replaces the signals read earlier for it.
                        string name = instN.Name + "<" + instN.Attributes["Index"].Value + ">";
                        m_dsiLocations[name] = new Dictionary<string, CyDSILocation>();

                        
                        foreach (XmlNode sigN in instN.ChildNodes)
                        {
                            // only junk bits have indices if they are a bus.
                            XmlAttribute indexAttr = sigN.Attributes["Index"];
                            // For example, <sig Index="2"> is stored as "sig<2>", and <sig> is
                            // stored as "sig".
                            string busName = indexAttr != null ? sigN.Name + "<" + indexAttr.Value + ">" : sigN.Name;

                            XmlNode loc = sigN.SelectSingleNode("DSILocation");

                            // Side is compared case-sensitively with "top". Any other text,
                            // including "Top", counts as BOTTOM.
                            var dsiLoc = new CyDSILocation(Convert.ToByte(loc.Attributes["Column"].Value),
                                                           (loc.Attributes["Side"].Value == "top")
                                                               ? CyDSILocation.DSISide.TOP
                                                               : CyDSILocation.DSISide.BOTTOM,
                                                           Convert.ToByte(loc.Attributes["Pin"].Value));
                            // This CyDSILocation instance is the one the IRQ, DMA and TERMIN maps
                            // keep later, which is what lets the Locate* methods compare by
                            // reference.
                            m_dsiLocations[name][busName] = dsiLoc;

                            List<KeyValuePair<string, string>> signalsAtLoc;
                            if (!m_dsiLocationMap.TryGetValue(dsiLoc, out signalsAtLoc))
                            {
                                m_dsiLocationMap[dsiLoc] = signalsAtLoc = new List<KeyValuePair<string, string>>();
                            }
                            // Adds this signal to the reverse map under its location, next to any
                            // other signals recorded there.
                            signalsAtLoc.Add(new KeyValuePair<string, string>(name, busName));
                        }
                    }
                }
            }
            return true;
        }

        private bool LoadClockConnectivity()
        {
            if (string.IsNullOrEmpty(m_clkConnectionDef))
            {
                return true;
            }

            using (Stream s = OpenCyDataFileStream(m_clkConnectionDef))
            {
                // The distribution is created only when a clock file exists. Otherwise
                // ClockDistribution stays null.
                m_pclkDistribution = new CyPClkDistribution ();

                var doc = new XmlDocument();
                doc.Load(s);

                XmlNode root = doc.SelectSingleNode ("/ClockLayout");

                // Parse DDFTs
                XmlAttribute ddft1Attr = root.Attributes ["ddft1"];
                XmlAttribute ddft2Attr = root.Attributes ["ddft2"];

                // A DDFT pair is added only when both attributes exist and both are non-empty.
                if (ddft1Attr != null && ddft2Attr != null
                    && !string.IsNullOrEmpty (ddft1Attr.Value)
                    && !string.IsNullOrEmpty (ddft2Attr.Value))
                {
                    m_pclkDistribution.AddDdft (new[] { int.Parse (ddft1Attr.Value), int.Parse (ddft2Attr.Value) });
                }

                // Parse clocks
                foreach (XmlNode clockNode in root.SelectNodes ("Clock"))
                {
                    CyPClkDistribution.ClockType type;
                    // Enum.TryParse leaves type at the enum's zero value when the text does not
                    // match, so an unknown type name is stored under that value instead of
                    // failing.
                    Enum.TryParse (clockNode.Attributes ["Type"].Value, out type);
                    string regName = clockNode.Attributes ["Register"].Value;
                    string blockName = clockNode.Attributes ["Block"].Value;
                    byte index = Convert.ToByte (clockNode.Attributes ["Index"].Value);
                    string signal = clockNode.Attributes ["Signal"].Value;

                    m_pclkDistribution.AddClock (type,
                        new CyPClkLocation (regName, blockName, index, signal));
                }

                // Parse dividers
                foreach (XmlNode divNode in root.SelectNodes ("Divider"))
                {
                    CyPClkDistribution.DividerIPType type;
                    Enum.TryParse (divNode.Attributes ["Type"].Value, out type);
                    string regName = divNode.Attributes ["Register"].Value;
                    byte intSize = Convert.ToByte (divNode.Attributes ["IntSize"].Value);
                    byte fractSize = Convert.ToByte (divNode.Attributes ["FractSize"].Value);

                    m_pclkDistribution.AddDivider (type, regName, intSize, fractSize);
                }

                // The per-kind clock counts replace the defaults of 8 and 4 set in Initialize.
                m_numDigitalClocks = m_pclkDistribution.UDBClockCount;
                m_numAnalogClocks = m_pclkDistribution.UABClockCount;
            }

            return true;
        }

        private bool LoadIRQConnectivity()
        {
            if (string.IsNullOrEmpty(m_irqConnectionDef))
            {
                // With no IRQ file, both maps become empty read-only lists, so the lookups below
                // find nothing instead of failing on null.
                m_irqDSIMap = new ReadOnlyCollection<CyPair<CyDSILocation, CyDSILocation>> (new CyPair<CyDSILocation, CyDSILocation> [0]);
                m_irqLocations = new ReadOnlyCollection<CyIrqConnectionInfo>(new CyIrqConnectionInfo[0]);
                return true;
            }


            using (Stream s = OpenCyDataFileStream(m_irqConnectionDef))
            {
                var irqHardware = new CyVector<CyIrqConnectionInfo>();
                var irqDsiGeometry = new CyVector<CyPair<CyDSILocation, CyDSILocation>>();
                // The same vectors are also used through List references so that Count and Insert
                // are available on them.
                List<CyIrqConnectionInfo> irqHardwareList = irqHardware;
                List<CyPair<CyDSILocation, CyDSILocation>> irqDsiGeometryList = irqDsiGeometry;
                var doc = new XmlDocument();
                doc.Load(s);

                XmlNode n = doc.SelectSingleNode("/InterruptLayout");

                m_numInterruptsPerController = Convert.ToInt32(n.Attributes["Count"].Value);
                // Sized by Count, so an IRQ Index at or above Count throws when it is stored
                // below.
                m_irqDsiIndexMap = new int[m_numInterruptsPerController];

                foreach (XmlNode irqNode in n.SelectNodes("IRQ"))
                {
                    // Index is read as a byte, so IRQ numbers range from 0 to 255.
                    int irqNum = Convert.ToByte(irqNode.Attributes["Index"].Value);
                    int dsiIdx = irqNode.Attributes["DSI"] != null
                                     ? int.Parse(irqNode.Attributes["DSI"].Value)
                                     : irqNum;
                    m_irqDsiIndexMap[irqNum] = dsiIdx;
                    CyDSILocation dmaDSILoc = null;
                    CyDSILocation FFBDSILoc = null;
                    CyPair<CyDSILocation, CyDSILocation> irqPair = null;
                    CyIrqConnectionInfo irqConnectionInfo = null;
                    string irqBlockIns = null;
                    string irqPin = null;
                    string dmaBlockIns = null;
                    string dmaPin = null;

                    foreach (XmlNode irqChild in irqNode.ChildNodes)
                    {
                        if (irqChild.NodeType != XmlNodeType.Element)
                        {
                            continue;
                        }

                        // Each element child names a block instance and a signal. Later children
                        // of the same kind replace earlier ones.
                        CyPair<string, string> irqBlockPin = ParseDMAIRQBlockConn(irqChild);
                        CyDSILocation irqDSILoc = LocationOnDSI(irqBlockPin.First, irqBlockPin.Second);
                        // Store off to be flushed into a CyIrqConnectionInfo
                        if (irqBlockPin.First.StartsWith("DMAC"))
                        {
                            dmaBlockIns = irqBlockPin.First;
                            dmaPin = irqBlockPin.Second;
                            dmaDSILoc = irqDSILoc;
                        }
                        else
                        {
                            irqBlockIns = irqBlockPin.First;
                            irqPin = irqBlockPin.Second;
                            FFBDSILoc = irqDSILoc;
                        }
                    }

                    // If it's a slot with connectivity, create it.
                    if (irqBlockIns != null || dmaBlockIns != null)
                    {
                        irqConnectionInfo = new CyIrqConnectionInfo(irqBlockIns, irqPin, dmaBlockIns, dmaPin);

                        irqPair = new CyPair<CyDSILocation, CyDSILocation>(dmaDSILoc, FFBDSILoc);
                    }

                    // Insert into the geometry.
                    if (irqDsiGeometryList.Count < irqNum)
                    {
                        irqDsiGeometry.SetSize(irqNum);
                    }
                    irqDsiGeometryList.Insert(irqNum, irqPair);

                    // Insert into the hardware.
                    if (irqHardwareList.Count < irqNum)
                    {
                        irqHardware.SetSize(irqNum);
                    }
                    irqHardwareList.Insert(irqNum, irqConnectionInfo);
                }

                // Both lists are wrapped read-only before they are exposed.
                m_irqDSIMap = new ReadOnlyCollection<CyPair<CyDSILocation, CyDSILocation>>(irqDsiGeometry);
                m_irqLocations = new ReadOnlyCollection<CyIrqConnectionInfo>(irqHardware);
            }
            return true;
        }


        private bool LoadDMAConnectivity(ICyDcDevice device)
        {
            if (string.IsNullOrEmpty(m_dmaConnectionDef))
            {
                // With no DMA file, both maps become empty read-only lists, and the DRQ count
                // keeps its previous value.
                m_dmaDSIMap = new ReadOnlyCollection<CyDSILocation> (new CyDSILocation[0]);
                m_dmaLocations = new ReadOnlyCollection<CyPair<string, string>>(new CyPair<string /*ip*/, string /*signal*/>[0]);
                return true;
            }

            using (Stream s = OpenCyDataFileStream(m_dmaConnectionDef))
            {
                m_dmaLocations = new List<CyPair<string, string>>();
                m_dmaDSIMap = new List<CyDSILocation>();
                var doc = new XmlDocument();
                doc.Load(s);

                XmlNode n = doc.SelectSingleNode("/DMALayout");
                m_numDrqsPerController = Convert.ToInt32(n.Attributes["Count"].Value);

                foreach (XmlNode dmaNode in n.SelectNodes("DMA"))
                {
                    // Index is read as a byte, so DMA indices range from 0 to 255.
                    int dmaIdx = Convert.ToByte(dmaNode.Attributes["Index"].Value);
                    CyPair<string, string> dmaTrigLocation = null;
                    CyDSILocation dsiLoc = null;

                    foreach (XmlNode drqChild in dmaNode.ChildNodes)
                    {
                        if (drqChild.NodeType != XmlNodeType.Element)
                        {
                            continue;
                        }
                        // Only the last element child of a DMA entry is kept.
                        dmaTrigLocation = ParseDMAIRQBlockConn(drqChild);
                        if (dmaTrigLocation != null)
                        {
                            dsiLoc = LocationOnDSI(dmaTrigLocation.First, dmaTrigLocation.Second);
                        }
                    }
                    // Insert shifts later entries, so the file must list DMA entries so that each
                    // Index is at most the number already read, for example 0, 1, 2 in order.
                    m_dmaDSIMap.Insert(dmaIdx, dsiLoc);
                    m_dmaLocations.Insert(dmaIdx, dmaTrigLocation);
                }
                // The lists built above are wrapped read-only. The wrappers read from those lists
                // rather than from separate copies.
                m_dmaDSIMap = new ReadOnlyCollection<CyDSILocation>(m_dmaDSIMap);
                m_dmaLocations = new ReadOnlyCollection<CyPair<string, string>>(m_dmaLocations);
            }
            return true;
        }

        private bool LoadTriggerConnectivity()
        {
            if (string.IsNullOrEmpty(m_triggerConnectionDef))
            {
                m_triggerMap = new ReadOnlyCollection<CyTriggerGroup> (new CyTriggerGroup[0]);
                return true;
            }
            
            using (Stream s = OpenCyDataFileStream(m_triggerConnectionDef))
            {
                m_triggerMap = new List<CyTriggerGroup>();

                var doc = new XmlDocument();
                doc.Load(s);

                XmlNode root = doc.SelectSingleNode ("/TriggerLayout");
                // The Count attribute must still be present and numeric, because the conversion
                // throws otherwise, even though the value is discarded.
                Convert.ToInt32(root.Attributes["Count"].Value); // trigger count...not needed

                foreach (XmlNode triggerGroupNode in root.SelectNodes("TriggerGroup"))
                {
                    // Parse the Inputs and Outputs of the trigger group
                    int numInputs = int.Parse(triggerGroupNode.Attributes["Inputs"].Value);
                    int numOutputs = int.Parse(triggerGroupNode.Attributes["Outputs"].Value);
                    // The Inputs and Outputs attributes size the group. The child loops then fill
                    // positions from 0 in document order.
                    var triggerGroup = new CyTriggerGroup(numInputs, numOutputs);

                    int i=0;
                    foreach (XmlNode inputNode in triggerGroupNode.SelectNodes("Inputs/Input"))
                    {
                        triggerGroup.Inputs[i++] = ParseFixedFunction (inputNode);
                    }

                    i = 0;
                    foreach (XmlNode outputNode in triggerGroupNode.SelectNodes("Outputs/Output"))
                    {
                        triggerGroup.Outputs[i++] = ParseFixedFunction (outputNode);
                    }

                    m_triggerMap.Add (triggerGroup);
                }
                m_triggerMap = new ReadOnlyCollection<CyTriggerGroup> (m_triggerMap);
            }
            return true;
        }

        private static CyFixedFunction ParseFixedFunction (XmlNode node)
        {
            // All four attributes are required. Inst and Wire must parse as integers.
            string block = node.Attributes ["Block"].Value;
            int inst = int.Parse (node.Attributes ["Inst"].Value);
            string signal = node.Attributes ["Signal"].Value;
            int wire = int.Parse (node.Attributes ["Wire"].Value);

            return new CyFixedFunction (block, inst, signal, wire);
        }

        private bool LoadTerminConnectivity()
        {
            if (string.IsNullOrEmpty(m_terminConnectionDef))
            {
                // With no TERMIN file, both maps become empty read-only lists, and
                // m_numDrqRoutedTermin keeps its previous value.
                m_terminDSIMap = new ReadOnlyCollection<CyDSILocation>(new CyDSILocation[0]);
                m_terminLocations = new ReadOnlyCollection<CyPair<string, string>>(new CyPair<string, string>[0]);
                return true;
            }

            
            using (Stream s = OpenCyDataFileStream(m_terminConnectionDef))
            {
                m_terminLocations = new List<CyPair<string, string>>();
                m_terminDSIMap = new List<CyDSILocation>();
                var doc = new XmlDocument();
                doc.Load(s);

                foreach (XmlNode terminNode in doc.SelectNodes("/TERMINLayout/TERMIN"))
                {
                    int terminIdx = Convert.ToByte(terminNode.Attributes["Index"].Value);
                    CyPair<string, string> dmaTrigLocation = null;
                    CyDSILocation dsiLoc = null;

                    foreach (XmlNode drqChild in terminNode.ChildNodes)
                    {
                        if (drqChild.NodeType != XmlNodeType.Element)
                        {
                            continue;
                        }
                        dmaTrigLocation = ParseDMAIRQBlockConn(drqChild);
                        if (dmaTrigLocation != null)
                        {
                            dsiLoc = LocationOnDSI(dmaTrigLocation.First, dmaTrigLocation.Second);
                        }
                    }
                    // Same ordering rule as the DMA map: each Index must be at most the number of
                    // entries inserted so far.
                    m_terminDSIMap.Insert(terminIdx, dsiLoc);
                    m_terminLocations.Insert(terminIdx, dmaTrigLocation);
                }
                m_terminDSIMap = new ReadOnlyCollection<CyDSILocation>(m_terminDSIMap);
                m_terminLocations = new ReadOnlyCollection<CyPair<string, string>>(m_terminLocations);

                // Counts only the slots that resolved to a DSI location. For example, 4 TERMIN
                // entries of which 3 resolve give 3.
                int count = 0;
                for (int i = 0; i < m_terminDSIMap.Count; i++)
                {
                    if (m_terminDSIMap[i] != null)
                        count++;
                }
                m_numDrqRoutedTermin = count;
            }
            return true;
        }

        private bool LoadHsiomConnectivity()
        {
            if (string.IsNullOrEmpty(m_hsiomConnectionDef))
            {
                return true;
            }

            using (Stream s = OpenCyDataFileStream(m_hsiomConnectionDef))
            {
                var doc = new XmlDocument();
                doc.Load(s);
                // The table is rebuilt only when an HSIOM file exists. Otherwise it stays as the
                // empty dictionary from the field initializer.
                m_hsiom = new Dictionary<int, IList<CyPair<CyHsiomPortSelectValues, string>>>();

                foreach (XmlNode pinNode in doc.SelectNodes("/HSIOM/PinPad"))
                {
                    byte pad = Convert.ToByte (pinNode.Attributes ["number"].Value);
                    // Dictionary.Add throws on a repeated pad number, and Initialize then reports
                    // a parse error.
                    m_hsiom.Add (pad, new List<CyPair<CyHsiomPortSelectValues, string>>());
                    foreach (XmlNode hsiomNode in pinNode.ChildNodes)
                    {
                        // The name attribute must match a CyHsiomPortSelectValues member exactly,
                        // because this Enum.Parse call is case-sensitive.
                        var value = (CyHsiomPortSelectValues) Enum.Parse(typeof(CyHsiomPortSelectValues), hsiomNode.Attributes["name"].Value);
                        string signal = hsiomNode.Attributes["signal"].Value;

                        m_hsiom[pad].Add(new CyPair<CyHsiomPortSelectValues, string>(value, signal));
                    }
                }
            }
            return true;
        }

        private bool LoadDataSheetInfo(ICyDcDevice device)
        {
            // Parsing is left to CyDcDataSheetInfo, and this step reports success in every case.
            m_datasheetContents = CyDcDataSheetInfo.Parse(m_datasheetInfo, device);
            return true;
        }

        private bool LoadPrimitives()
        {
            bool result = true;

            if (!string.IsNullOrEmpty(m_primitivesFile))
            {
                using (Stream stream = OpenCyDataFileStream(m_primitivesFile))
                {
                    // With no primitives file, both dictionaries keep their empty
                    // field-initialized instances.
                    result = LoadPrimitives(stream, out m_primitives, out m_blockDefinitions);
                }
            }

            return result;
        }

        public static bool LoadPrimitives (Stream stream, out Dictionary<string, CyPrimitiveBlockDef> primitives, out Dictionary<string, CyPrimitiveBlockDef> blockDefs)
        {
            primitives = new Dictionary<string, CyPrimitiveBlockDef>();
            blockDefs = new Dictionary<string, CyPrimitiveBlockDef>();

            var doc = new XmlDocument();
            // This loader returns true whenever it finishes. A malformed file shows up as an
            // exception, which Initialize catches.
            doc.Load(stream);

            foreach (XmlNode primNode in doc.SelectNodes ("/Primitives/Primitive"))
            {
                string blockName = primNode.Attributes ["blockName"].Value;
                string category = primNode.Attributes ["category"].Value;
                string pdscGroup = primNode.Attributes ["pdscGroup"].Value;
                string displayName = primNode.Attributes ["displayName"].Value;
                XmlAttribute apiPrefixAttr = primNode.Attributes["apiPrefix"];
                // Optional attributes default to empty text here and to true for
                // hasRequiredTerminal.
                string apiPrefix = apiPrefixAttr != null ? apiPrefixAttr.Value : string.Empty;
                XmlAttribute pdlEnableAttr = primNode.Attributes ["pdlEnable"];
                string pdlEnable = pdlEnableAttr != null ? pdlEnableAttr.Value : string.Empty;
                XmlAttribute hasRequiredTerminalAttr = primNode.Attributes ["hasRequiredTerminal"];
                bool hasRequiredTerminal = hasRequiredTerminalAttr != null ? Boolean.Parse(hasRequiredTerminalAttr.Value) : true;

                var pdlAddressNames = new List<Tuple<string, string>> ();
                foreach (XmlNode pdlAddressNode in primNode.SelectNodes ("PdlAddressName"))
                {
                    var tuple = new Tuple<string, string> (pdlAddressNode.Attributes ["name"].Value,
                                                           pdlAddressNode.Attributes ["address"].Value);
                    pdlAddressNames.Add (tuple);
                }

                CyPrimitiveBlockDef bestBlockDef = null;

                foreach (XmlNode versionNode in primNode.SelectNodes("Version"))
                {
                    int major = int.Parse(versionNode.Attributes["major"].Value);
                    int minor = int.Parse(versionNode.Attributes["minor"].Value);
                    var terminals = new List<CyPrimitiveTerminalDef>();

                    // Only Terminal children of a Version are read, and any other child is
                    // skipped.
                    foreach (XmlNode terminalNode in versionNode.ChildNodes)
                    {
                        if (terminalNode.Name != "Terminal")
                        {
                            continue;
                        }

                        string name = terminalNode.Attributes ["name"].Value;
                        XmlAttribute pdlNameAttr = terminalNode.Attributes["pdlName"];
                        string pdlName = pdlNameAttr != null ? pdlNameAttr.Value : String.Empty;
                        // Type and direction are parsed ignoring case, unlike the HSIOM selector.
                        var type = (CySignalType)Enum.Parse(typeof(CySignalType), terminalNode.Attributes ["type"].Value, true);
                        var dir = (CyDirection)Enum.Parse(typeof(CyDirection), terminalNode.Attributes ["direction"].Value, true);
                        uint width = uint.Parse(terminalNode.Attributes["width"].Value);
                        XmlAttribute permuteAttr = terminalNode.Attributes["permutable"];
                        bool permute = permuteAttr != null ? bool.Parse(permuteAttr.Value) : false;
                        XmlAttribute performAltIdAttr = terminalNode.Attributes["performAltIdMatch"];
                        bool altIdMatch = performAltIdAttr != null
                                              ? bool.Parse(performAltIdAttr.Value)
                                              : false;
                        XmlAttribute minPaddingWidthAttr = terminalNode.Attributes["minPaddingWidth"];
                        // A missing minPaddingWidth is stored as -1. The optional boolean flags
                        // default to false.
                        int paddingWidth = minPaddingWidthAttr != null
                                               ? int.Parse(minPaddingWidthAttr.Value)
                                               : -1;
                        XmlAttribute generateInstAttr = terminalNode.Attributes["alwaysGenerateInst"];
                        bool generateInst = generateInstAttr != null
                                                ? bool.Parse(generateInstAttr.Value)
                                                : false;
                        XmlAttribute neverPadAttr = terminalNode.Attributes["neverPad"];
                        bool neverPad = neverPadAttr != null ? bool.Parse(neverPadAttr.Value) : false;

                        terminals.Add(new CyPrimitiveTerminalDef(name, pdlName, dir, type, width, paddingWidth, permute, altIdMatch, generateInst, neverPad));
                    }
                    var compName = new CyCompName (blockName, major, minor);
                    var blockDef = new CyPrimitiveBlockDef (compName, category, pdscGroup, displayName, pdlAddressNames, pdlEnable, apiPrefix, terminals, hasRequiredTerminal);
                    // Every version is added under its component name. Dictionary.Add throws if
                    // two entries produce the same name.
                    primitives.Add(blockDef.Name.ComponentName, blockDef);

                    // CompareTo must be greater than 0, so when two versions are equal the first
                    // one read is kept. For example, versions 1.0 and 1.2 both go into primitives,
                    // and only 1.2 goes into blockDefs.
                    if (bestBlockDef == null || blockDef.Name.Version.CompareTo(bestBlockDef.Name.Version) > 0)
                    {
                        bestBlockDef = blockDef;
                    }
                }

                blockDefs.Add(bestBlockDef.Name.BaseName, bestBlockDef);
            }

            return true;
        }

        private bool LoadDeviceDefines()
        {
            if (string.IsNullOrEmpty(m_deviceDefinesFile))
            {
                return true;
            }
            using (Stream s = OpenCyDataFileStream(m_deviceDefinesFile))
            {
                var doc = new XmlDocument();
                doc.Load(s);

                // Replaces the field-initialized dictionary only when a defines file is
                // configured.
                m_deviceDefines = new Dictionary<string, uint>();

                foreach (XmlNode n in doc.SelectNodes("/ChipDefines/Core"))
                {
                    string name = n.Attributes["name"].Value;
                    uint value = uint.Parse(n.Attributes["value"].Value);

                    // Each Core element adds its own define and then one define per child.
                    // Dictionary.Add throws on a name that appears twice anywhere in the file.
                    m_deviceDefines.Add(name, value);
                    // Iterate all children within the chipdefines node.
                    foreach (XmlNode child in n.ChildNodes)
                    {
                        name = child.Attributes["name"].Value;
                        value = uint.Parse(child.Attributes["value"].Value);

                        m_deviceDefines.Add(name, value);
                    }
                }
            }
            return true;
        }

        private bool LoadResources()
        {
            if (string.IsNullOrEmpty(m_resourcesFile))
            {
                return true;
            }
            using (Stream s = OpenCyDataFileStream(m_resourcesFile))
            {
                var doc = new XmlDocument();
                doc.Load(s);
                m_resources = new Dictionary<string, uint>();

                // This file is quite short.  If we want to switch from positions in the resource dictionary to named lookup,
                // we could easily do that here and then change a couple of lookups in CyDeBase.
                foreach (XmlNode n in doc.SelectNodes("/Chip/Block"))
                {
                    string name = n.Attributes["name"].Value;
                    uint count = uint.Parse(n.Attributes["count"].Value);

                    // A block name listed twice makes Add throw, and Initialize reports it as a
                    // parse error.
                    m_resources.Add(name, count);
                }
            }
            return true;
        }

        private void ParseUDBCarryChains()
        {
            // Multiple newlines signify no carry chains.  At this time it is not advertised that you can bother to
            // place them that crazy.
            string[] chains = (m_udbCarryChainDesc ?? string.Empty).Split(new char[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
            // When no chains are described and the hidden-use case applies, a single one-point
            // chain at (0,0) is used.
            if ((chains.Length == 0) && this.IsSoftwareWoundedUdbAllowedForHiddenUse(0, 0))
                chains = new string[] { "0,0" };

            for (int i = 0; i < chains.Length; i++)
            {
                var currentChain = new List<CyPair<int, int>>();
                // For example, "0,1|0,2\n0,3|0,4" gives two chains: (0,1),(0,2) and (0,3),(0,4).
                string[] points = chains[i].Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                // The chain is added before its points are parsed, so a line with no valid point
                // still adds an empty chain.
                m_udbCarryChains.Add(currentChain);

                for (int j = 0; j < points.Length; j++)
                {
                    string[] coordinates = points[j].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    // A point that does not have exactly two comma-separated parts is skipped
                    // without an error.
                    if (coordinates.Length == 2)
                    {
                        int x = Convert.ToInt32(coordinates[0]);
                        int y = Convert.ToInt32(coordinates[1]);
                        currentChain.Add(new CyPair<int, int>(x, y));
                    }
                }

            }
        }

        private void ParseFlashSecurity()
        {
            // Entries are split on ';' and then on ':'. For example, "A:x;B:y" yields A mapped to
            // x and B mapped to y when A and B are CyFlashProtectionLevel names.
            String[] protections = m_flashProtectionLevels.Split(new Char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            CyFlashProtectionLevel level;
            foreach (String protection in protections)
            {
                String[] parsedSecurity = protection.Split(new Char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
                // Entries whose level name does not parse are skipped. Dictionary.Add throws for a
                // level that is listed twice.
                if (Enum.TryParse<CyFlashProtectionLevel>(parsedSecurity[0], out level))
                {
                    m_flashProtection.Add(level, parsedSecurity[1]);
                }
            }
        }

        private void ParseFlashCycles()
        {
            if (!string.IsNullOrEmpty(m_flashCycles))
            {
                // Entries are split on ';' and each is split on ':' into a frequency and a cycle
                // count.
                string[] cyclesUnparsed = m_flashCycles.Split(new Char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

                m_flashCyclesDict = new Dictionary<CyFrequency, byte>();

                for (int i = 0; i < cyclesUnparsed.Length; i++)
                {
                    string[] cyclesPair = cyclesUnparsed[i].Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
                    float frequency;

                    // Entries whose frequency text does not parse are skipped. Parsed frequencies
                    // are taken as MHz, so "24:1" stores 24 MHz mapped to 1 cycle.
                    if (CyBasic.TryParseResonableFloat(cyclesPair[0], out frequency))
                    {
                        CyFrequency cyFreq = new CyFrequency(frequency, CyFrequencyUnit.MHZ);
                        // The cycle count must fit in a byte, from 0 to 255. Anything else throws.
                        byte cycles = Convert.ToByte(cyclesPair[1]);

                        m_flashCyclesDict.Add(cyFreq, cycles);
                        
                    }
                }
            }
        }

        private void ParseImoFreqValues()
        {
            if (!string.IsNullOrEmpty(m_imoFreqValues))
            {
                // For example, "3:1;6:2" gives {3 to 1, 6 to 2}.
                string[] imoFreqList = m_imoFreqValues.Split(new Char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                m_imoFreqDict = new Dictionary<uint, uint>();

                for (int i = 0; i < imoFreqList.Length; i++)
                {
                    string[] imoPair = imoFreqList[i].Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
                    uint imovalue, imomultiplier;

                    // Both halves must parse as unsigned integers, or the entry is skipped. A
                    // repeated value makes Add throw.
                    if (uint.TryParse(imoPair[0], out imovalue) && uint.TryParse(imoPair[1], out imomultiplier))
                    {
                        m_imoFreqDict.Add(imovalue, imomultiplier);
                    }

                }
            }
        }

        #region Digital DSI mapping
        /// <summary>
        /// Returns the first DMA index whose stored location is this exact instance, or -1. Callers
        /// must pass locations obtained from this object's DSI tables.
        /// </summary>
        public int LocateFFBinDMA(CyDSILocation driverLoc)
        {
            if (driverLoc != null)
            {
                for (int i = 0; i < m_dmaDSIMap.Count; i++)
                {
                    if (ReferenceEquals(m_dmaDSIMap[i], driverLoc))
                        return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Returns the first TERMIN index whose stored location is this exact instance, or -1. It
        /// matches by reference, like LocateFFBinDMA.
        /// </summary>
        public int LocateFFBinTermin(CyDSILocation driverLoc)
        {
            if (driverLoc != null)
            {
                for (int i = 0; i < m_terminDSIMap.Count; i++)
                {
                    if (ReferenceEquals(m_terminDSIMap[i], driverLoc))
                        return i;
                }
            }
            return -1;
        }

        public int LocateDSIinTermin(int idx, string pin, int pinIndex)
        {
            if (pin != null)
            {
                // Only connections from DMAC instances can match. For example, idx 1, pin "p" and
                // pinIndex 2 search for ("DMAC<1>", "p<2>"). A negative pinIndex leaves the pin
                // name bare.
                string inst = "DMAC<"+idx.ToString()+">";
                string pinfull = pin;
                if (pinIndex>-1)
                {
                    pinfull += "<" + pinIndex + ">";
                }
                for (int i = 0; i < m_terminLocations.Count; i++)
                {
                    if ((m_terminLocations[i] != null) && (m_terminLocations[i].First == inst) && (m_terminLocations[i].Second == pinfull))
                        return i;
                }
            }
            return -1;
        }

        public CyDSILocation DmaToDsiLocation(int idx)
        {
            // An index outside the map gives null instead of throwing.
            if ((idx < 0) || (idx >= m_dmaDSIMap.Count))
                return null;
            return m_dmaDSIMap[idx];
        }

        public CyDSILocation TerminToDsiLocation(int idx)
        {
            if ((idx < 0) || (idx >= m_terminDSIMap.Count))
                return null;
            return m_terminDSIMap[idx];
        }

        public int GetUdbIrqIndex(int irqNum)
        {
            // No bounds check: irqNum must lie between 0 and Count minus 1 from the interrupt
            // layout, and an IRQ file must have been loaded.
            return m_irqDsiIndexMap[irqNum];
        }

        #endregion
        #region Interrupt DSI Mapping.

        /// <summary>
        /// Searches the FFB half of each IRQ slot by reference and skips empty slots. Returns -1
        /// when nothing matches.
        /// </summary>
        public int LocateFFBinIRQ(CyDSILocation driverLoc)
        {
            if (driverLoc != null)
            {
                for (int i = 0; i < m_irqDSIMap.Count; i++)
                {
                    if ((m_irqDSIMap[i]!=null) && ReferenceEquals(m_irqDSIMap[i].Second, driverLoc))
                        return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Searches the DMAC half of each IRQ slot by reference. Returns -1 when nothing matches or
        /// when driverLoc is null.
        /// </summary>
        public int LocateDMACinIRQ(CyDSILocation driverLoc)
        {
            if (driverLoc != null)
            {
                for (int i = 0; i < m_irqDSIMap.Count; i++)
                {
                    if ((m_irqDSIMap[i] != null) && ReferenceEquals(m_irqDSIMap[i].First, driverLoc))
                        return i;
                }
            }
            return -1;
        }


        public CyDSILocation IrqToFFBDsiLocation(int idx)
        {
            // Both an out-of-range index and an empty IRQ slot give null.
            if ((idx < 0) || (idx >= m_irqDSIMap.Count))
                return null;
            if (m_irqDSIMap[idx]==null)
                return null;
            return m_irqDSIMap[idx].Second;
        }

        public CyDSILocation IrqToDmaDsiLocation(int idx)
        {
            // Both an out-of-range index and an empty IRQ slot give null, just as for the FFB
            // half.
            if ((idx < 0) || (idx >= m_irqDSIMap.Count)||(m_irqDSIMap[idx] == null))
                return null;
            return m_irqDSIMap[idx].First;
        }

        #endregion

        /// <summary>
        /// This is for pareseing asub-block of the triggerconninfo.xml and terminconninfo.xml files.
        /// </summary>
        /// <param name="node"> The XmlNode representing &lt;DMA&gt;, &lt;TRIGGER&gt; xml file. </param>
        private static CyPair<string, string> ParseDMAIRQBlockConn(XmlNode node)
        {
            // The element name and its Index attribute form the instance. For example, <DMAC
            // Index="0"> becomes "DMAC<0>".
            string ip = node.Name + "<" + node.Attributes["Index"].Value + ">";
            // The signal must be the element's first child node, and its Name attribute is
            // required.
            XmlNode signalNode = node.FirstChild;
            string signalName = signalNode.Attributes["Name"].Value;
            XmlAttribute signalIndexAttr = signalNode.Attributes["Index"];
            if (signalIndexAttr != null)
            {
                // For example, a signal with Name "s" and Index "2" becomes "s<2>", which matches
                // keys read from the DSI file.
                signalName += "<" + signalIndexAttr.Value + ">";
            }
            return new CyPair<string, string>(ip, signalName);
        }

        /// <summary>
        /// Counts the locations of the block and reports which DSI rows they use.
        /// </summary>
        private RowsUsed _LocationOnDSI(string block, out int count)
        {
            count = 0;
            RowsUsed rows = RowsUsed.NONE;
            // Indexes the table directly, so the caller must have checked that the block exists,
            // as LocationOnDSI does.
            foreach (CyDSILocation loc in m_dsiLocations[block].Values)
            {
                count++;
                if (loc.Side == CyDSILocation.DSISide.TOP)
                {
                    rows = CombineRows(rows, RowsUsed.TOP);
                }
                else if (loc.Side == CyDSILocation.DSISide.BOTTOM)
                {
                    rows = CombineRows(rows, RowsUsed.BOTTOM);
                }
            }
            return rows;
        }

        private static RowsUsed CombineRows(RowsUsed a, RowsUsed b)
        {
            // NONE is the identity. For example, NONE with TOP gives TOP, TOP with TOP gives TOP,
            // and TOP with BOTTOM gives BOTH.
            if (a == RowsUsed.NONE) return b;
            if (b == RowsUsed.NONE || a == b) return a;
            return RowsUsed.BOTH;
        }

        /// <summary>
        /// Declaration order makes TOP the zero value, so an uninitialized RowsUsed field reads as
        /// TOP.
        /// </summary>
        public enum RowsUsed
        {
            TOP,
            BOTTOM,
            BOTH,
            NONE
        }
        /// <summary>Create an new instance of the device information data.</summary>
        /// <remarks>Plugins are not supposed to be creating instances of this class. Plugins should first negotiate
        /// with the plugin host and then expect to receive a fully populated instance of this class (or the extended
        /// class in order to get more information). 
        /// </remarks>
        protected internal CyDcDeviceParams()
        {
        }

        /// <summary>
        /// copy constructor. This is useful as a means to share data. A derived class can use this copy constructor
        /// over and over again to start up with with copied data.
        /// </summary>
        /// <param name="old">The instance to make a copy of.</param>        
        protected CyDcDeviceParams(CyDcDeviceParams old)
        {
            // This is a shallow copy. Collections are shared with old, not duplicated. The fields
            // are taken from this class, so its private fields are copied for a derived type too.
            FieldInfo[] fields = typeof(CyDcDeviceParams).GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            foreach (FieldInfo field in fields)
            {
                // Each field is copied by assignment, so a collection is shared between the two
                // instances and a change made through either one is visible in both.
                field.SetValue(this, field.GetValue(old));
            }
        }
    }
} //Namespace
