/*
 * Defines the device catalog as a tree of containers. The catalog holds hardware architectures and
 * marketing families. Architectures hold hardware dies, and families hold marketing series. Each
 * level is an ICyDcContainer that can list its devices and find one by silicon ID, silicon
 * revision or part string. A device links back to its die and series and exposes catalog resources
 * keyed by CyDevCatRscs, plus register map, parameters, pin package and IP block data.
 * Resource-editor, resource-manager and data-fixup interfaces build on the same device type. Auto
 * device selection hands a creator delegate to the catalog and runs a selector against a client
 * that supplies candidate devices grouped by container and takes back one CyAutoDevSelectorResults
 * per device.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Catalog
{
    #region ICyDcCatalog

    // Catalog

    public interface ICyDcCatalog :
        ICyDcContainer
    {
        /// <summary>
        /// Architectures and marketing families are two separate groupings over the same devices:
        /// one by silicon, one by how the part is sold.
        /// </summary>
        IEnumerable<ICyDcHardwareArchitecture> HardwareArchitectures { get; }
        IEnumerable<ICyDcMarketingFamily>      MarketingFamilies { get; }

        ICyDcHardwareArchitecture GetHardwareArchitecture(string architectureName);
        ICyDcMarketingFamily      GetMarketingFamily(string familyName);

        /// <summary>
        /// The catalog takes a CyAutoDeviceSelectorCreator delegate rather than a selector
        /// instance. CreateAutoDeviceSelector returns an ICyAutoDevSelector, so each call can yield
        /// a fresh selector.
        /// </summary>
        void RegisterAutoDeviceSelector(CyAutoDeviceSelectorCreator d);
        ICyAutoDevSelector        CreateAutoDeviceSelector();

        /// <summary>
        /// Returns a bool for the part string and also hands back a second part number through the
        /// out parameter, which the caller must accept even when only the bool is wanted.
        /// </summary>
        bool DeviceIsValid(string part, out string nbaPartNumber);

        string LookupDeviceDisplayName(uint siliconID, bool includeInvalidDevices);
        /// <summary>
        /// Same lookup as the overload above, narrowed by a silicon revision. includeInvalidDevices
        /// chooses whether devices that fail validity checks can still supply a name.
        /// </summary>
        string LookupDeviceDisplayName(uint siliconID, CyDcSiliconRev rev, bool includeInvalidDevices);
    }

    #endregion

    #region ICyDcContainer

    // Container

    public interface ICyDcContainer
    {
        string          Name { get; }
        ICyDcDevice     DefaultDevice { get; }
        ICyDcDevice     LargestDevice { get; }
        /// <summary>
        /// LargestDevice takes no revision, while GetLargestDevice narrows the choice to one
        /// CyDcSiliconRev.
        /// </summary>
        ICyDcDevice     GetLargestDevice(CyDcSiliconRev rev);

        IEnumerable<ICyDcDevice> GetDevices();
        /// <summary>
        /// This is a bool apart from GetDevices, so a container can list devices yet report that
        /// none of them is valid.
        /// </summary>
        bool HasValidDevices { get; }

        /// <summary>
        /// Three lookups cover silicon ID with revision, silicon ID alone and part string. The
        /// revision-free form cannot tell apart devices that share an ID across revisions.
        /// </summary>
        ICyDcDevice GetDevice(uint siliconId, CyDcSiliconRev rev);
        ICyDcDevice GetDevice(uint siliconId);
        ICyDcDevice GetDevice(string part);
    }

    #endregion

    #region ICyDcMarketingFamily

    public interface ICyDcMarketingFamily :
        ICyDcContainer
    {
        /// <summary>
        /// Families inherit the container members and add a legacy name and their own series list,
        /// looked up by series name.
        /// </summary>
        bool            ShyAwayFromShowingSeries { get; }
        string          LegacyName { get; }
        IEnumerable<ICyDcMarketingSeries> MarketingSeries { get; }
        ICyDcMarketingSeries GetMarketingSeries(string seriesName);
    }

    #endregion

    #region ICyDcMarketingSeries

    public interface ICyDcMarketingSeries :
        ICyDcContainer
    {
        /// <summary>
        /// A series points back to its owning family, so code can climb from a device to its series
        /// and then to its family.
        /// </summary>
        ICyDcMarketingFamily MarketingFamily { get; }
        string BlockDiagramImagePath { get; }
        bool AllowUserCustomization { get; }
        /// <summary>
        /// SupportsComponentWhitelist is a separate bool from the whitelist string
        /// ComoponentWhitelist, so the string alone does not say whether the whitelist applies.
        /// </summary>
        bool SupportsComponentWhitelist { get; }
        string ComoponentWhitelist { get; }
    }

    #endregion

    #region ICyDcHardwareArchitecture

    // <architetures>

    public interface ICyDcHardwareArchitecture :
        ICyDcContainer
    {
        IEnumerable<ICyDcHardwareDie> HardwareDies { get; }
        /// <summary>
        /// Dies are looked up by display name, not by MemberName or ArchMemberName.
        /// </summary>
        ICyDcHardwareDie              GetHardwareDie(string dieDisplayName);
    }

    #endregion

    #region ICyDcHardwareDie

    // <architecture>

    public interface ICyDcHardwareDie :
        ICyDcContainer
    {
        string                    MemberName { get; }
        string                    ArchMemberName { get; }
        CyDcProcessorType         ProcessorType { get; }

        ICyDcHardwareArchitecture HardwareArchitecture { get; }
        IEnumerable<CyDcSiliconRev> SiliconRevisions { get; }
        CyDcSiliconRev            DefaultSiliconRevision { get; }

        /// <summary>
        /// These two methods map in both directions between CyDcSiliconRev and an int. A rev that
        /// went through GetSiliconRevMapping can be turned back with GetReverseSiliconRevMapping.
        /// </summary>
        int GetSiliconRevMapping(CyDcSiliconRev rev);
        CyDcSiliconRev GetReverseSiliconRevMapping(int rev);
    }

    #endregion

    #region ICyDcDevice

    public interface ICyDcDevice
    {
        string PartNumber { get; }
        /// <summary>
        /// A device is identified by part number and silicon revision. GetSiliconID returns the
        /// numeric ID that the container lookups accept.
        /// </summary>
        CyDcSiliconRev Revision { get; }

        ICyDcHardwareDie HardwareDie { get; }
        ICyDcMarketingSeries MarketingSeries { get; }

        CyBlockRegMap RegisterMap { get; }
        CyDcDeviceParams DeviceParams { get; }
        CyPinPackage PinPackage { get; }

        uint GetSiliconID();
        int GetSiliconRevMapping();

        /// <summary>
        /// The result is a CyIdMatchType, so callers distinguish NoMatch, ExactMatch,
        /// CompatibleMatch and Unknown rather than receiving a bool.
        /// </summary>
        CyIdMatchType CheckResourceCompatability(ICyDcDevice targetDevice);

        IEnumerable<CyDevCatRscs> GetResources();
        /// <summary>
        /// HasResource and GetResource take the same key, so checking first lets a caller tell an
        /// absent resource apart from a present one.
        /// </summary>
        bool HasResource(CyDevCatRscs rscType);
        CyDcResource GetResource(CyDevCatRscs rscType);

        ICyDcIPBlockInfo IpBlocks { get; }
        /// <summary>
        /// The flag isAnnotation passes the kind of component use into the legality check for the
        /// same CyCompName.
        /// </summary>
        bool IsLegalComponentForPart(CyCompName name, bool isAnnotation);
    }

    #endregion

    #region ICyDcIPBlockInfo

    /// <summary>
    /// IP block data is keyed by a type string, and IPBlockTypes lists the keys that GetIPBlockInfo
    /// can be asked for.
    /// </summary>
    public interface ICyDcIPBlockInfo
    {
        ICyHardwareIPBlock GetIPBlockInfo(string ipType);
        IEnumerable<string> IPBlockTypes { get; }
    }

    #endregion

    #region CyDcSiliconRev
    //**************************************
    // CyDcSiliconRev enumeration
    //**************************************
    [Guid("173382E2-38C3-45f3-90D4-E46D9CEB4A48"), CyTypeMapper]
    public enum CyDcSiliconRev
    {
        /// <summary>
        /// UNASSIGNED is 0 and so the default value. DEFAULT jumps to 255, clear of the run 1 to 9,
        /// and every member fits in a byte.
        /// </summary>
        UNASSIGNED = 0,
        ES = 1,
        ES0 = 2,
        ES1 = 3,
        ES2 = 4,
        ES3 = 5,
        PRODUCTION = 6,
        PRODUCTION_256K = 7,
        PRODUCTION_256DMA = 8,
        PRODUCTION_BLEII = 9,
        DEFAULT = 255
    }

    #endregion

    #region CyDcProcessorType
    //**************************************
    // CyDcProcessorType enumeration
    //**************************************
    public enum CyDcProcessorType
    {
        NoTarget = 0,
        DP8051 = 1,
        CortexM0 = 2,
        CortexM0p = 3,
        CortexM3 = 4,
        CortexM4 = 5,
        CortexM7 = 6,
    }

    #endregion

    #region CyDcSiRevRelative
    /// <summary>
    /// Each member is a separate bit, so OLDER | EQUIVALENT = 0x03 can express "older or the same".
    /// INVALID is 0, the empty set.
    /// </summary>
    [Flags]
    public enum CyDcSiRevRelative
    {
        INVALID = 0x00,
        OLDER = 0x01,
        EQUIVALENT = 0x02,
        NEWER = 0x04,
    }

    #endregion

    #region CyDevCatRscs
    // CyDevCatRscs enumeration
    public enum CyDevCatRscs
    {
        /// <summary>
        /// The first five keys are hidden from editor completion by EditorBrowsable(Never), yet
        /// they remain ordinary members that code can still use.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        PVT_COMPLEX_ADC,

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        PARTNUMBER,

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        PARTAVAILABILITY,

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        DEVICESERIES,
         
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        DEVICEDIE,

        // Physical PrivoNo Resources
        ADCCHANNEL_COUNT,
        ANALOGBLOCKS_COUNT,
        ANALOGBLOCKS_REMOVED,
        AUTOMOTIVE_QUALIFIED,
        BLUETOOTH,
        BOOSTCONVERTER_VOLTS,
        BT_COUNT,
        CAN20B_COUNT,
        CAPSENSE,
        CAPSENSEADC,
        COMP_COUNT,
        COMP_REMOVED,
        DAC8_COUNT,
        DAC8_REMOVED,
        DFB_COUNT,
        DIRDRIVELCD,
        DMACHANNELS_COUNT,
        DSTCCHANNELS_COUNT,
        DSM12_COUNT,
        DSM20_COUNT,
        EEPROM_KB,
        ETM,
        FLASH_KB,
        IO_COUNT,
        I2C_COUNT,
        IRQCHANNEL_COUNT,
        JTAGID,
        LPCOMP_COUNT,
        LPCOMP_REMOVED,
        MFT_COUNT,
        MFS_COUNT,
        MODULE,
        OPAMP_COUNT,
        OPAMP_REMOVED,
        PACKAGE,
        PDL_ID,
        PLL_COUNT,
        PRECONFIGURED_BLOCKS,
        SAR12_COUNT,
        SAR12_REMOVED,
        SAR12SAMPLE_KSPS,
        SCB_COUNT,
        SCB_REMOVED,
        SILICON_REVISION,
        SILICONID,
        SPEED_MHZ,
        SRAM_KB,
        STATUS,
        TEMPMIN_CELSIUS, // = 53
        TEMPMAX_CELSIUS,
        TIMERCOUNTERPWM_COUNT,
        TIMERCOUNTERPWM_REMOVED,
        TRACEBUFF_KB,
        UAB_COUNT,
        UDB_COUNT,
        USB_TYPE,
        USBIO_ENABLED,
        VDDAMIN_VOLTS, // = 62
        VDDAMAX_VOLTS,
        VDDDMIN_VOLTS,
        VDDDMAX_VOLTS,
        VDDMIN_VOLTS,
        VDDMAX_VOLTS,
        REQUIRED_KITS,

        PVT_ANALOG_IN_VOLT_RANGE, // = 69
        PVT_DIGITAL_IN_VOLT_RANGE,

        NEXT_BEST_ALT_PART,

        DATASHEET,

        EDITING_SUPPORT,

        TMG,

        PROJECT_TEMPLATE,

        ZZZ_INVALID
    };
    #endregion CyDevCatRscs enumeration

    #region CyDevCatRscValueType
    // CyDevCatRscValueType Enumeration
    public enum CyDevCatRscValueType
    {
        /// <summary>
        /// BOOLEAN to STRING are pinned to 0 through 4, so their values stay fixed even if members
        /// are reordered.
        /// </summary>
        BOOLEAN = 0,
        UINT = 1,
        INTEGER = 2,
        DOUBLE = 3,
        STRING = 4
    };
    #endregion CyDevCatRscValueType Enumeration

    #region CyDcDataSheetRscs
    /// <summary>
    /// Enumeration of the data sheet resource keys.
    /// </summary>
    enum CyDcDataSheetRscs
    {
        /// <summary>
        /// This enum has no access modifier, so it is internal and cannot be seen outside its
        /// assembly.
        /// </summary>
        URL_TRM,
        URL_TRM_REGISTERS,
       
        GENERAL_INFO
    }
    #endregion CyDataSheetRscs

    #region CyDevCatRscType
    // CyDevCatRscType Enumeration
    public enum CyDevCatRscType
    {
        SIMPLE = 0,
        ADC = 1
    };
    #endregion CyDevCatRscType Enumeration

    #region CyDcDeviceStatus
    public enum CyDcDeviceStatus
    {
        ACTIVE,
        OBSOLETE,
        DELETED
    }
    #endregion

    #region CyAutoDevSelectorResults
    public enum CyAutoDevSelectorResults
    {
        /// <summary>
        /// Unknown is first and equals 0, so a results field that was never set reads as Unknown.
        /// </summary>
        Unknown,
        No,
        Error,
        Likely,
        Yes,
    }
    #endregion

    #region CyDcRscDisplayUnits
    public enum CyDcRscDisplayUnits
    {
        PLAIN,
        BYTES,
        CELSIUS,
        KB,
        MHZ,
        VOLTS
    }
    #endregion

    #region CyAutoSelectMode
    public enum CyAutoSelectMode
    {
        QUICK,
        FULL
    }
    #endregion

    #region JalneBexChangeType
    [Guid("2C4ED31C-7BB9-436f-95DF-F3CFACAA1749"), CyTypeMapper]
    public enum JalneBexChangeType
    {
        Replace,
        Resource,
        Undo,
    }
    #endregion

    #region CyGlobalSignals
    // NOTE: Don't change these enum values.  They go to binaries.
    [Flags]
    public enum CyGlobalSignals
    {
        /// <summary>
        /// Each flag is one bit, so masks combine by OR. For example, PWR | WDT gives 0x06, and
        /// NONE is 0x00.
        /// </summary>
        NONE    = 0x00000000,
        SPCIF   = 0x00000001,
        PWR     = 0x00000002,
        WDT     = 0x00000004,
        LPCOMP  = 0x00000008,
        CTB     = 0x00000010,
        CTBm    = 0x00000020,
        GANGED_PICU     = 0x00000040,
        DMA = 0x00000080,
        UAB = 0x00000100,
        WCO_WDT = 0x00000200,
    };

    #endregion

    #region CyResourceType
    [Guid("5EC974B3-90AC-436f-8620-B9A3915A0761"), CyTypeMapper]
    public enum CyResourceType
    {
        // Don't ever change this enum as it may be persisted
        Interrupt = 0,
        /// <summary>
        /// Values count on from Interrupt = 0 with no gaps, so DEBUG_CONFIGURATION is 18. New
        /// members therefore belong only at the end.
        /// </summary>
        Clock,
        DMA,
        DRC,
        Pin,
        DeviceAndPin,
        Device,
        System,
        PlaceDir,
        VRef,
        GlobalSignalRef,
        FlashSecurity,
        EEPROM,
        GlobalAnalogLoc,
        AnalogDevice,
        Chip,
        Component,
        MFT,
        DEBUG_CONFIGURATION
    };

    #endregion

    #region CyResourceDWRKey
    public enum CyResourceDWRKey
    {
        /// <summary>
        /// These keys are numbered on their own from 0 and do not line up with CyResourceType. For
        /// example, 2 is Clock2 here but DMA there, so the two must not be cast into each other.
        /// </summary>
        Interrupt,
        Clock,
        Clock2,
        DMA,
        Pin,
        Pin2,
        Device,
        System,
        System2,
        System3,
        PlaceDir,
        VRef,
        GlobalSignalRef,
        FlashSecurity,
        EEPROM,
        DWRInstGuidMapping,
        M0S8Clock,
        Analog,
        Analog2,
        Component,
        MFTs,
    };

    #endregion

    #region ICyResouceEditorParent
    public interface ICyResouceEditorParent
    {
        // Methods
        bool IsSelectedEditor(ICyResourceEditor editor);
        bool IsFocusedEditor(ICyResourceEditor editor);
        void HideToolbar(ICyResourceEditor editor);
        void DisplayToolbar(ICyResourceEditor editor);
    }
    #endregion

    #region CyIdMatchType
    public enum CyIdMatchType
    {
        /// <summary>
        /// NoMatch is 0, so an unset CyIdMatchType reads as no match rather than Unknown.
        /// </summary>
        NoMatch,
        ExactMatch,
        CompatibleMatch,
        // The result the debugger (part 006) gives besides the catalog's own: no device to compare.
        Unknown
    }
    #endregion

    #region CyIOCapability
    // NOTE: Don't change these enum values.  They get stored in binaries.
    [Flags]
    public enum CyIOCapability : ulong
    {
        /// <summary>
        /// The ulong base is needed because values from EXTSYNC = 0x100000000 (bit 32) upward
        /// overflow a 32-bit int. A pin combines capabilities by OR, such as DIGITAL | GPIO = 0x11.
        /// </summary>
        NONE = 0,

        // DM registers
        DIGITAL = 0x0000000000000001,
        ANALOG = 0x0000000000000002,
        ROUTABLE = 0x0000000000000004,

        // PC registers 
        GPIO = 0x0000000000000010,
        SIO = 0x0000000000000020,
        OVTIO = 0x0000000000000040,
        TRUETOUCH = 0x0000000000000080,

        // Analog registers
        DAC_HI_OUT = 0x0000000000000100,
        ABUF_POS = 0x0000000000000200,          // hardwired ABUF_POS0
        ABUF_OUT = 0x0000000000000400,          // hardwired ABUF_OUT0
        ABUF_NEG = 0x0000000000000800,          // hardwired ABUF_NEG0

        SWD = 0x0000000000001000,
        SWO = 0x0000000000002000,
        JTAG = 0x0000000000004000,              // JTAG TDO/TDI/TMS/TCK

        JTAG_NTRST = 0x0000000000008000,        // JTAG nTRST

        XRES = 0x0000000000010000,              // XRES wired directly to a GPIO

        TRACE = 0x0000000000020000,

        WAKEUP = 0x0000000000040000,
        I2CWKUP_SDA = 0x0000000000100000,
        I2CWKUP_SCL = 0x0000000000200000,

        USB_D_PLUS = 0x0000000000400000,
        USB_D_MINUS = 0x0000000000800000,

        ECO_MHZ_XO = 0x0000000001000000,
        ECO_MHZ_XI = 0x0000000002000000,

        ECO_32KHZ_XO = 0x0000000004000000,
        ECO_32KHZ_XI = 0x0000000008000000,

        DSM_EXT_PIN_ONE = 0x0000000010000000,
        DSM_EXT_PIN_TWO = 0x0000000020000000,

        SAR_EXT_PIN = 0x0000000040000000,
        EXTSYNC = 0x0000000100000000,
        EXTREJECT = 0x0000000200000000,
        EXTCLK = 0x0000000400000000,

        EXT_VREF = 0x0000000800000000,
        
        PORT_INTERRUPT = 0x0000001000000000,
        HOTSWAP = 0x0000002000000000,

        LCD_COM = 0x0000004000000000,
        LCD_SEG = 0x0000008000000000,

        CSD_SHIELD_TANK = 0x0000010000000000,
        CSD_CMOD = 0x0000020000000000,

        I2C_SCL = 0x0000040000000000,
        I2C_SDA = 0x0000080000000000,
        XTAL_X0 = 0x0000100000000000,
        XTAL_X1 = 0x0000200000000000,
        XTAL32_X0 = 0x0000400000000000,
        XTAL32_X1 = 0x0000800000000000,
        DSM_PORT_RANDOM = 0x0001000000000000,
        DSM_PORT_DIRECT = 0x0002000000000000,
        TDM_EXT_SYNC_PORT = 0x0004000000000000,
        TDM_FSYNC_PORT = 0x0008000000000000,
    }

    #endregion

    #region CyOptionalClocks
    [Flags]
    public enum CyOptionalClocks
    {
        /// <summary>
        /// Each optional clock is one bit, so a set such as ECO | PLL0 is 0x09 and a test uses a
        /// bitwise AND.
        /// </summary>
        NONE    = 0x00000000,
        ECO     = 0x00000001,
        WCO     = 0x00000002,
        PLL1    = 0x00000004,
        PLL0    = 0x00000008,
        DPLL    = 0x00000010,
        EXTCLK  = 0x00000020
    }
    #endregion

    #region CyOptionalEntries
    [Flags]
    public enum CyOptionalEntries
    {
        /// <summary>
        /// These optional entries are single bits and can be OR-ed together; for example,
        /// READ_ACCELERATOR | VARIABLE_VDDA gives 0x05.
        /// </summary>
        NONE = 0x00000000,
        READ_ACCELERATOR = 0x00000001,
        OPERATING_TEMPERATURE = 0x00000002,
        VARIABLE_VDDA = 0x00000004,
        UNUSED_BONDED_IO = 0x00000008
    }
    #endregion

    #region CyUsbSpeed
    public enum CyUsbSpeed
    {
        NA = 0,           //USB sting doesn't exist
        LS = 1,           //low speed limited drive
        FS = 2,           //Full Speed (12Mbps max)
        HS = 3,           //High Speed (480Mbps max)
        SS = 4            //SuperSpeed (5Gbps max)
    }
    #endregion

    #region CyPadType
    public enum CyPadType
    {
        PWR,
        GND,
        GPIO,
        OVTIO,
        SIO,
        USBIO,
        SENSEIO,
        DEDICATED
    }
    #endregion

    #region CyPackageType
    public enum CyPackageType
    {
        Perimeter4SideOuter,
        Perimeter4SideInner,        
        Perimeter2SideOuter,        
        Perimeter2SideInner,        
        Grid,
    }
    #endregion

    #region CyFlashProtectionLevel
    public enum CyFlashProtectionLevel
    {
        Unprotected,
        ReadProtected,
        DisableExternalWrite,
        DisableInternalWrite,
    }
    #endregion
    #region Resource Assistant Interfaces
    #region ICyResourceEditor
    /// <summary>
    /// This is the interface available to resource editors
    /// </summary>
    [Guid("25ADA5C6-5200-425a-BDCA-FF20C0F6C459"), CyTypeMapper]
    public interface ICyResourceEditor :
        IDisposable
    {
         /// <summary>
         /// CanPrint comes before the three print methods, so a caller can check it before offering
         /// page setup, preview or print.
         /// </summary>
         bool CanPrint { get; }
         void PageSetup(string printDocName);
         void PrintPreview(string printDocName);
         void Print(string printDocName);
         IEnumerable<ActiproSoftware.UIStudio.Bar.StatusBarPanel> StatusPanels { get; }
         System.Windows.Forms.Control DisplayControl { get; }
         string ResourceName {get; }
         System.Drawing.Image ResourceImage { get; }
         string HelpTopic { get; }
         void GoToLocs(IList<CyDocLoc> locations);
         void GoToLocRange(CyDocLoc begin, CyDocLoc end);
         void ShowLocs(IList<CyDocLoc> locations);
         void HideLocs(IList<CyDocLoc> locations);
         IEnumerable<ActiproSoftware.UIStudio.Bar.BarCommandLink> ToolbarLinks { get; }
         int ToolbarLinksCount { get; }
         void Shown();
         void Hidden();
         void ParentEnter();
         void ParentLeave();
         /// <summary>
         /// Parent can be set, which links the editor to the ICyResouceEditorParent that answers
         /// whether it is the selected or focused editor and shows or hides its toolbar.
         /// </summary>
         ICyResouceEditorParent Parent { get; set; }
         /// <summary>
         /// ContainsUncommitedChanges reports pending edits, and CommitChanges is the method that
         /// pushes them.
         /// </summary>
         void CommitChanges();
         bool ContainsUncommitedChanges { get; }
         bool Locked { get; set; }
         // Supports Undo and Redo
         bool IsUndoRedoValid { get; }
         /// <summary>
         /// The undo helper is typed as Object, so whoever reads it must cast it to the type the
         /// editor stored.
         /// </summary>
         Object UndoHelperObj { get; set; }
        
    }
    #endregion

    // Access to the Editor Manager
    public interface ICyResourceEditorMgr :
        ICyResourceMgr,
        ICySelectedDeviceQuery
    {
        /// <summary>
        /// The editor manager joins ICyResourceMgr model access and ICySelectedDeviceQuery, and
        /// adds navigation to one CyDocLoc or a sequence of them.
        /// </summary>
        void GoToDocLoc(CyDocLoc loc);
        void GoToDocLocs(IEnumerable<CyDocLoc> locs);
    }

    
    #endregion

    #region CyPinLocation
    // Matching native c++ enum CyPinLocation (not bit-mapped)
    public enum CyPinLocation 
    {
        NONE = 0x00000000,
        NORTH = 0x00000001,
        EAST = 0x00000002,
        SOUTH = 0x00000004,
        WEST = 0x00000008,
    }
    #endregion

    #region CyHsiomPortSelectValues
    /// <summary>
    /// The byte base holds all sixteen codes 0x0 to 0xF, so every 4-bit port-select value has a
    /// name.
    /// </summary>
    public enum CyHsiomPortSelectValues : byte
    {
        // Fixed Function or UDB
        GPIO = 0x0,
        GPIO_DSI = 0x1,
        DSI_DSI = 0x2,
        DSI_GPIO = 0x3,
        CSD_SENSE = 0x4,
        CSD_SHIELD = 0x5,
        AMUXA = 0x6,
        AMUXB = 0x7,
        ACT_0 = 0x8,
        ACT_1 = 0x9,
        ACT_2 = 0xa,
        ACT_3 = 0xb,
        DPSLP_0 = 0xc,
        DPSLP_1 = 0xd,
        DPSLP_2 = 0xe,
        DPSLP_3 = 0xf
    };
    #endregion

    #region ICyResourceMgr
    /// <summary>
    /// Provides access to other DWR models.
    /// </summary>
    /// <seealso cref="ICyResourceModel"/>
    public interface ICyResourceMgr
    {
        T GetOwningProject<T>() where T : class;
        // NOTE : To prevent circular dependencies, don't use as return type the models
        // Need to cast to desired interface/class

        ICyResourceModel GetResourceModel(CyResourceType type);        
        /// <summary>
        /// The generic overload constrains T to a class that implements ICyResourceModel, so the
        /// caller names the model type at the call. The non-generic form returns the base interface
        /// and leaves the cast to the caller.
        /// </summary>
        T GetResourceModel<T>(CyResourceType type) where T : class, ICyResourceModel;
    }
    #endregion

    #region IJalneBexDataFixup
    public interface IJalneBexDataFixup
    {
        /// <summary>
        /// Two overloads carry the same CyResourceType and CyResourceDWRKey pair: one with a
        /// dictionary of entries, one with a single string. RemoveAssociatedData takes only the
        /// pair.
        /// </summary>
        void FixupAssociatedData(CyResourceType resourceType, CyResourceDWRKey key, CyDictionary<string, CyResourceEntry> data);
        void FixupAssociatedData(CyResourceType resourceType, CyResourceDWRKey key, string data);
        void RemoveAssociatedData(CyResourceType resourceType, CyResourceDWRKey key);
        int DataVersion { get; }
    }
    #endregion

    #region ICyResourceDocLocGenerator
    [CyTypeMapper]
    [Guid("4B2ED0F6-1D38-4cd2-9020-7F3DB8D53A6E")]
    public interface ICyResourceDocLocGenerator
    {
        List<CyDocLoc> CreateDocLocs(string instGuid, string schematicBlockName);
    }
    #endregion

    #region ICyResourceFactory
    public interface ICyResourceFactory
    {
        /// <summary>
        /// Each available editor comes back as a pair of a name string and an image for the given
        /// device.
        /// </summary>
        IList<Tuple<string, System.Drawing.Image>> GetAvailableEditors(ICyDcDevice device);
        /// <summary>
        /// Models are created through an ICyResourceModelMgr, while editors are created through an
        /// ICyResourceEditorMgr, which also exposes ICyResourceMgr model access.
        /// </summary>
        void CreateModels(ICyResourceModelMgr dwrMgr);
        IEnumerable<ICyResourceEditor> CreateEditors(ICyResourceEditorMgr dwrMgr);
    }
    #endregion

    #region ICyExampleFilePrepper interface
    public interface ICyExampleFilePrepper
    {
        CyErr PreProcessFile(string fileName);
    }
    #endregion

    #region ICyHardwareIPBlock

    public static class CyHardwareIPBlockType
    {
        /// <summary>
        /// Every P3 value equals its constant name.
        /// </summary>
        public const string P3_ANAIF = "P3_ANAIF";
        public const string P3_CAPSENSE = "P3_CAPSENSE";
        public const string P3_CAN = "P3_CAN";
        public const string P3_COMP = "P3_COMP";
        public const string P3_DECIMATOR = "P3_DECIMATOR";
        public const string P3_DFB = "P3_DFB";
        public const string P3_DMA = "P3_DMA";
        public const string P3_EMIF = "P3_EMIF";
        public const string P3_DSM = "P3_DSM";
        public const string P3_I2C = "P3_I2C";
        public const string P3_LCD = "P3_LCD";
        public const string P3_LPF = "P3_LPF";
        public const string P3_OPAMP = "P3_OPAMP";
        public const string P3_PM = "P3_PM";
        public const string P3_SCCT = "P3_SCCT";
        public const string P3_TIMER = "P3_TIMER";
        public const string P3_USB = "P3_USB";
        public const string P3_VIDAC = "P3_VIDAC";
        public const string P3_VREF = "P3_VREF";

        // M0S8 block types
        public const string M0S8_BLE = "m0s8bless";
        public const string M0S8_CAN = "m0s8can";
        public const string M0S8_CLOCK_PERI = "m0s8peri";
        public const string M0S8_CPUSS = "m0s8cpuss";
        public const string M0S8_CPUSSV2 = "m0s8cpussv2";
        public const string M0S8_CPUSSV3 = "m0s8cpussv3";
        public const string M0S8_CSD = "m0s8csd";
        public const string M0S8_CSDv2 = "m0s8csdv2";
        public const string M0S8_IOSS = "m0s8ioss";
        public const string M0S8_IOSSV2 = "m0s8iossv2";
        public const string M0S8_LCD = "m0s8lcd";
        public const string M0S8_LPCOMP = "m0s8lpcomp";
        public const string M0S8_SCB = "m0s8scb";
        public const string M0S8_SRSS = "m0s8srss";
        public const string M0S8_SRSSV2 = "m0s8srssv2";
        public const string M0S8_SRSS_LITE = "s8srsslt";
        public const string M0S8_SRSSLTA = "s8srsslta";
        public const string M0S8_TCPWM = "m0s8tcpwm";
        public const string M0S8_PASS4AL = "s8pass4al";
        public const string M0S8_PASS4A = "m0s8pass4a";
        public const string M0S8_PASS4B = "m0s8pass4b";
        public const string M0S8_SAR = "m0s8sar";
        public const string M0S8_SMIF = "m0s8smif";
        public const string M0S8_SSC = "m0s8ssc";
        public const string M0S8_TSS = "m0s8tss";
        public const string M0S8_UDBIF = "m0s8udbif";
        public const string M0S8_UDB = "m0s8udb";
        public const string M0S8_USB = "m0s8usbdss";
        public const string M0S8_USBPD = "m0s8usbpd";
        public const string M0S8_WCO = "m0s8wco";
        public const string M0S8_CRYPTO = "m0s8crypto";
    }

    public interface ICyHardwareIPBlock
    {
        string IPType { get; }
        int Version { get; }
        int HwCount { get; }
        int DeviceCount { get; }

        /// <summary>
        /// Parameters lists the names that can be passed to GetParameterValue and
        /// GetParameterValueDie.
        /// </summary>
        IEnumerable<string> Parameters { get; }
        string GetParameterValue(string name);
        string GetParameterValueDie(string name);
    }
    #endregion ICyHardwareIPBlock

    #region Auto device selection
    // Auto device selection

    public delegate ICyAutoDevSelector CyAutoDeviceSelectorCreator();

    public interface ICyAutoDevSelector
    {
        /// <summary>
        /// Start receives the client that owns the candidate devices. Cancel and the
        /// AutoSelectStateStopped event let the caller end or observe the end of a run.
        /// </summary>
        void Start(ICyAutoDevSelClient client);
        void Cancel();

        event EventHandler AutoSelectStateStopped;
    }

    public interface ICyAutoDevSelClient
    {
        /// <summary>
        /// Candidates are grouped per container, so one container maps to its own list of devices.
        /// </summary>
        Dictionary<ICyDcContainer, List<ICyDcDevice>> CandidateDevices { get; }
        string ProjectFileName { get; }
        CyStsMsgMgr MessageManager { get; }

        string CurrentBuildConfig { get; }

        /// <summary>
        /// The client is called per device with a CyAutoDevSelectorResults value, and
        /// FinishedAutoSelection marks the end of a run.
        /// </summary>
        void UpdateAutoDeviceSelectionResults(ICyDcDevice dev, CyAutoDevSelectorResults result);

        void FinishedAutoSelection();
    }

    #endregion

}
