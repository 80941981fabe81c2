/*
 * Holds the display labels for device catalog resources as public strings. Some labels come from
 * `Resource1` and are static readonly fields. The rest are literal const strings. A const value is
 * copied into every assembly that uses it when that assembly is compiled. A static readonly field
 * is read at run time from this class.
 */
namespace NorleNo.Common.Db.DeviceDb.Catalog
{
    public class CyDcResourceDisplayNames
    {
        /// <summary>
        /// These cannot be const because `Resource1` members are not compile-time constants. They
        /// are evaluated once, when the class is first initialized, and are not refreshed
        /// afterwards.
        /// </summary>
        public static readonly string NAME_DMA_CHANNELS = Resource1.DMACHANNELS_COUNT;
        public static readonly string NAME_SC_CT_BLOCK = Resource1.ANALOGBLOCKS_COUNT;
        public static readonly string NAME_COMPARATOR = Resource1.COMP_COUNT;
        public static readonly string NAME_OPAMP = Resource1.OPAMP_COUNT;
        public static readonly string NAME_CAN = Resource1.CAN20B_COUNT;

        /// <summary>
        /// Built from two resource strings joined by a slash, so the label follows both of them.
        /// </summary>
        public static readonly string NAME_OPAMP_COMPARATOR = Resource1.COMP_COUNT + "/" + Resource1.OPAMP_COUNT;
        public static readonly string NAME_I2C = Resource1.I2C_COUNT;
        public static readonly string NAME_TCPWM = Resource1.TIMERCOUNTERPWM_COUNT;
        public static readonly string NAME_DFB = Resource1.DFB_COUNT;
        public static readonly string NAME_USB = Resource1.USB_TYPE;
        public static readonly string NAME_EMIF = Resource1.EMIF_COUNT;
        public static readonly string NAME_LPF = Resource1.LPF_COUNT;
        public static readonly string NAME_CAPSENSE = Resource1.CAPSENSE;
        public static readonly string NAME_LPCOMP = Resource1.LPCOMP_COUNT;
        public static readonly string NAME_IO = Resource1.IO_COUNT;

        public static readonly string NAME_DAC = Resource1.DAC8_COUNT;

        /// <summary>
        /// If one of these literals changes, the assemblies that use it must be recompiled to see
        /// the new text.
        /// </summary>
        public const string NAME_FLASH = "Flash";
        public const string NAME_EEPROM = "EEPROM";
        public const string NAME_SRAM = "SRAM";
        public const string NAME_TOTAL_P_TERM = "Total P-terms";
        public const string NAME_DIGITAL_CLOCKS = "Digital Clocks";
        public const string NAME_ANALOG_CLOCKS = "Analog Clocks";
        public const string NAME_INTERRUPTS = "Interrupts";
        public const string NAME_DELTA_SIGMA_ADC = "Delta-Sigma ADC";
        public const string NAME_VIDAC = "VIDAC";
        public const string NAME_8_BIT_IDAC = "8-bit IDAC";
        public const string NAME_7_BIT_IDAC = "7-bit IDAC";
        public const string NAME_DECIMATOR = "Decimator";
        public const string NAME_TIMER = "Timer";
        public const string NAME_SAR_ADC = "SAR ADC";
        public const string NAME_CAPSENSE_BUFFER = "CapSense Buffers";
        public const string NAME_HALF_UAB = "UAB Channels";
        public const string NAME_CRYPTO = "Crypto";
        public const string NAME_VREF = "Voltage References";
        public const string NAME_DIE_TEMP = "Die Temp";
        public const string NAME_SCB = "Serial Communication (SCB)";
        public const string NAME_SEGMENT_LCD = "Segment LCD";
        public const string NAME_BLE = "BLE";
        public const string NAME_USB_POWER_DELIVERY = "USB Power Delivery";
        public const string NAME_AMUX = "Analog Muxes";
        public const string NAME_SAR_MUX = "SAR Muxes";
        public const string NAME_SMARTIO = "Smart IO Ports";
        public const string NAME_CONTROL_CELLS = "Control Cells";
        public const string NAME_DATAPATH_PARALLEL_OUT = "Datapath Parallel Out";
        public const string NAME_COUNT_7 = "Count7 Cells";
        public const string NAME_CONTROL_REGS = "Control Registers";
        public const string NAME_STATUS = "Status Cells";
        public const string NAME_DATAPATH_PARALLEL_IN = "Datapath Parallel In";
        public const string NAME_ROUTED_COUNT_7 = "Routed Count7 Load/Enable";
        public const string NAME_SYNC_CELLS = "Sync Cells";
        public const string NAME_STATUSI_REGS = "StatusI Registers";
        public const string NAME_STATUS_REGS = "Status Registers";
        public const string NAME_DATAPATH = "Datapath Cells";
        public const string NAME_UNIQUE_P_TERMS = "Unique P-terms";
        public const string NAME_MACROCELLS = "Macrocells";
        public const string NAME_UDB = "UDB";
        public const string NAME_PRECONFIG_BLOCKS = "Pre-configured Blocks";
    }
}
