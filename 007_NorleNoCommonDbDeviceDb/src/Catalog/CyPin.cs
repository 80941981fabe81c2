using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Xml;

namespace NorleNo.Common.Db.DeviceDb.Catalog
{
    /// <summary>
    /// A physical pin in the device.  Note that this is different verbiage from the symbol editor,
    /// but since each pin has one io pad and one symbol pin in our designs, they are interchangeable.
    /// </summary>
    [DebuggerDisplay("{Name}")]
    public class CyPin
    {
        internal const string NO_CONNECT_NAME = "n/c";

        /// <summary>
        /// ID keeps the text from the data file, while Number is the integer key used to sort the
        /// package's pins.
        /// </summary>
        public readonly string ID; // this can be a string pin number or grid position
        public readonly int Number; // sort order
        public readonly string Name; // label

        /// <summary>
        /// The IO pads that make up this pin.  Could be multiple for multi-purpose pins, or analog pins/
        /// </summary>
        public IList<CyPad> Pads { get; private set; }

        public readonly CyPinLocation Side;

        internal static CyPin CreateNoConnect(string id, int number, CyPinLocation side)
        {
            return new CyPin(id, number, NO_CONNECT_NAME, side);
        }

        public CyPin(string id, int number, string name, CyPinLocation side)
        {
            ID = id;
            Number = number;
            Name = name;
            Pads = new List<CyPad>();
            Side = side;
        }

        /// <summary>
        /// Represents the IO type or "What can be connected to this pin" for datasheet generation.
        /// Looks at the available CyIOCapabilities on the pad and makes a nice string out of them.
        /// </summary>
        public string GetIOTypeDisplayText()
        {
            // Pins should always have one IO Pad per Pin, so this just makes a nice string
            // out of the io pads if their are multiple in each existing display pin.
            List<string> ioText = new List<string>();
            foreach (CyPad pad in Pads)
            {
                string padText = pad.GetIOTypeDisplayText();
                if (!String.IsNullOrEmpty(padText))
                {
                    ioText.Add(padText);
                }
            }
            string full = String.Join(", ", ioText);
            return full;
        }

        public bool IsNCPin
        {
            get
            {
                // A pin with no pads counts as no-connect, which also covers pins replaced by
                // CreateNoConnect.
                return Pads.Count == 0;
            }
        }

        public void Freeze()
        {
            // After freezing, adding or removing pads throws, so pad changes must happen before
            // this call.
            Pads = new ReadOnlyCollection<CyPad>(Pads);

            foreach (CyPad pad in Pads)
            {
                pad.Freeze();
            }
        }

        public override string ToString()
        {
            return Name;
        }

        internal void SaveXml(XmlWriter writer)
        {
            writer.WriteStartElement("pin");
            writer.WriteAttributeString("number", Convert.ToString(Number));
            writer.WriteAttributeString("name", Name);

            foreach (CyPad pad in Pads)
            {
                pad.SaveXml(writer);
            }

            writer.WriteEndElement();
        }

        public class FFBTermAlias
        {
            public readonly string Name;
            public readonly int WireIdx;
            public readonly string Resource;

            public FFBTermAlias(string name, int wireIdx, string resource)
            {
                Name = name;
                WireIdx = wireIdx;
                Resource = resource;
            }
        }

        /// <summary>
        /// Returns a list of the Alternative Terminal names of the given Fixed-Function Block.
        /// </summary>
        /// <param name="ff">A fixed-function block.</param>
        /// <returns>The alternative terminal names, or an empty sequence if the given block has no alternatives.</returns>
        public static IEnumerable<FFBTermAlias> GetAdditionalTermsForFunction(CyFixedFunction ff)
        {
            string wireSigName = ff.Signal;
            int specialWireIdx = ff.Wire;

            // Special handling for TCPWM trigger-input
            if (ff.FFB == "TCPWM")
            {
                if (ff.Signal == "tr_in")
                {
                    foreach (string alias in new [] { "start", "reload", "stop", "count", "capture" })
                    {
                        yield return new FFBTermAlias(alias, specialWireIdx, null);
                    }
                }
            }
            // Double up SCB terminals
            if (ff.FFB == "SCB")
            {
                string wireSignalName;
                switch (ff.Signal)
                {
                    case "uart_tx":
                    case "uart_rx":
                    case "uart_rts":
                    case "uart_cts":
                    case "i2c_sda":
                    case "i2c_scl":
                        // The alias drops the protocol prefix up to the first underscore, so
                        // "uart_tx" becomes "tx" and "i2c_sda" becomes "sda".
                        wireSignalName = ff.Signal.Substring(ff.Signal.IndexOf('_') + 1);
                        yield return new FFBTermAlias(wireSignalName, ff.Wire, null);
                        break;
                    case "spi_mosi":
                    case "spi_miso":
                        wireSignalName = ff.Signal.Substring(ff.Signal.IndexOf('_') + 1);
                        // SPI data lines get separate master and slave aliases on the same wire,
                        // so "spi_mosi" gives "mosi_m" and "mosi_s".
                        yield return new FFBTermAlias(wireSignalName + "_m", ff.Wire, null);
                        yield return new FFBTermAlias(wireSignalName + "_s", ff.Wire, null);
                        break;
                    case "spi_ssel":
                    case "spi_select":
                        // The resource name ties all select aliases to one physical select line,
                        // so "spi_ssel" on wire 2 gives "spi_ssel_2".
                        var selectWireBaseName = ff.Signal + "_" + ff.Wire;
                        // Each select line is offered as master select on all four select wires, 0
                        // to 3.
                        for (var i = 0; i < 4; ++i)
                        {
                            yield return new FFBTermAlias("select_m", i, selectWireBaseName);
                        }
                        // Only select line 0 can act as the slave select, and it uses -1 because
                        // it has no wire index.
                        if (ff.Wire == 0)
                        {
                            yield return new FFBTermAlias("select_s", -1, selectWireBaseName);
                        }
                        break;
                    case "spi_clk":
                        yield return new FFBTermAlias("sclk_m", ff.Wire, null);
                        yield return new FFBTermAlias("sclk_s", ff.Wire, null);
                        break;
                }
            }
            // Double up SSC terminals
            else if (ff.FFB == "SSC")
            {
                switch (ff.Signal)
                {
                    case "spi_ssel":
                        yield return new FFBTermAlias("csel", ff.Wire, null);
                        break;
                    case "i2c_scl":
                    case "spi_sclk":
                        yield return new FFBTermAlias("scli", ff.Wire, null);
                        yield return new FFBTermAlias("sclo", ff.Wire, null);
                        break;
                    case "i2c_sda":
                    case "spi_mosi":
                    case "spi_miso":
                        yield return new FFBTermAlias("sdai", ff.Wire, null);
                        yield return new FFBTermAlias("sdao", ff.Wire, null);
                        break;
                }
            }
            // For the the SmartIO block, we have aliases for both IOx_i and IOx_o for the IOx_io terminal
            else if (ff.FFB == "SmartIO")
            {
                if (ff.Signal == "io")
                {
                    // Each SmartIO io line on wire n gets input and output aliases, so wire 3
                    // gives data3_i, data3_o, gpio3_i and gpio3_o with wire index -1.
                    yield return new FFBTermAlias("data" + ff.Wire + "_i", -1, null);
                    yield return new FFBTermAlias("data" + ff.Wire + "_o", -1, null);
                    yield return new FFBTermAlias("gpio" + ff.Wire + "_i", -1, null);
                    yield return new FFBTermAlias("gpio" + ff.Wire + "_o", -1, null);
                }
            }
        }

        /// <summary>
        /// Returns a list of additional signal names that a schematic generated terminal can take on for a given
        /// signal/terminal name for a fixed function block. This is used in the case that a fixed function block
        /// may be generated from an FFB template and includes more terminals than the ones we expect to see.
        /// </summary>
        /// <param name="ffb">Name of FFB</param>
        /// <param name="signal">Name of terminal</param>
        /// <returns>List of additional signal names for this terminal.</returns>
        public static IEnumerable<string> GetAdditionalTermsForFunction(string ffb, string signal)
        {
            // Special handling for TCPWM trigger-input
            if (ffb == "TCPWM" && (signal == "start" || signal == "reload" || signal == "stop" || signal == "count" || signal == "capture"))
            {
                yield return "tr_in";
            }

            // Double up SCB terminals
            else if (ffb == "SCB")
            {
                switch (signal)
                {
                    case "sda":
                    case "scl":
                        yield return "i2c_" + signal;
                        break;
                    case "tx":
                    case "rx":
                    case "rts":
                    case "cts":
                        yield return "uart_" + signal;
                        break;
                    case "mosi_m":
                    case "mosi_s":
                    case "miso_m":
                    case "miso_s":
                        // The master or slave suffix is dropped, so "miso_s" maps back to
                        // "spi_miso".
                        yield return "spi_" + signal.Substring(0, signal.IndexOf('_'));
                        break;
                    case "select_m":
                    case "select_s":
                        yield return "spi_select";
                        yield return "spi_ssel"; // There are perhaps some cases where the 'SCB' may be a 'SSC'.
                        break;
                    case "sclk_m":
                    case "sclk_s":
                        yield return "spi_clk";
                        break;
                }
            }
            // Double up SmartIO terminals
            if (ffb == "SmartIO")
            {
                if (signal.StartsWith("data") || signal.StartsWith("gpio"))
                {
                    yield return "io";
                }
            }
        }

        /// <summary>
        /// Gets the capabilities that FF blocks may have implicitly associated with them
        /// in the schematic. This is used to determine if we need to add additional capabilities
        /// for a given pad/pin for cases like DSI selection.
        /// </summary>
        public static CyIOCapability FFBDirectCapabilities
        {
            get
            {
                return CyIOCapability.DAC_HI_OUT |
                    CyIOCapability.ABUF_POS |
                    CyIOCapability.ABUF_OUT |
                    CyIOCapability.ABUF_NEG |
                    CyIOCapability.I2CWKUP_SDA |
                    CyIOCapability.I2CWKUP_SCL |
                    CyIOCapability.USB_D_PLUS |
                    CyIOCapability.USB_D_MINUS |
                    CyIOCapability.EXTSYNC |
                    CyIOCapability.EXTREJECT |
                    CyIOCapability.EXTCLK;
            }
        }

        public static string[] GetPrettyCapabilityNames(CyIOCapability capabilities)
        {
            List<string> allCaps = new List<string>();
            // All 64 bits are tested one at a time, so the result follows bit order and combined
            // flags are split into single capabilities.
            for (int i = 0; i < 64; i++)
            {
                CyIOCapability cap = (CyIOCapability)(1L << i);

                if ((capabilities & cap) != 0)  // If capabilitiy 'cap' present in our enumerated by bit list.
                {
                    string capName = GetOneCapabilityName(cap);
                    // A capability is left out only when its name is empty.
                    if (capName.Length > 0)
                    {
                        allCaps.Add(capName);
                    }
                }
            }
            return allCaps.ToArray();
        }

        private static string GetOneCapabilityName(CyIOCapability cap)
        {
            switch (cap)
            {
                case CyIOCapability.GPIO: return "GPIO";
                case CyIOCapability.SIO: return "SIO";
                case CyIOCapability.OVTIO: return "OVTIO";
                case CyIOCapability.DAC_HI_OUT: return "IDAC:HI";
                case CyIOCapability.ABUF_POS: return "OpAmp+";
                case CyIOCapability.ABUF_OUT: return "OpAmp:out";
                case CyIOCapability.ABUF_NEG: return "OpAmp-";
                case CyIOCapability.XRES: return "XRES";
                case CyIOCapability.SWD: return "SWD";
                case CyIOCapability.JTAG_NTRST: return "JTAG:nTRST";
                case CyIOCapability.I2CWKUP_SDA: return "I2C:SDA";
                case CyIOCapability.I2CWKUP_SCL: return "I2C:SCL";
                case CyIOCapability.EXT_VREF: return "DSM:ExtVref";
                case CyIOCapability.USB_D_PLUS: return "USB:D+";
                case CyIOCapability.USB_D_MINUS: return "USB:D-";
                case CyIOCapability.SWO: return "SWD:SWV";
                case CyIOCapability.JTAG: return "JTAG";
                case CyIOCapability.ECO_MHZ_XO: return "XTAL:Xo";
                case CyIOCapability.ECO_MHZ_XI: return "XTAL:Xi";
                case CyIOCapability.ECO_32KHZ_XO: return "XTAL_32kHz:Xo";
                case CyIOCapability.ECO_32KHZ_XI: return "XTAL_32kHz:Xi";
                case CyIOCapability.DSM_EXT_PIN_ONE: return "DSM:ExtPin1";
                case CyIOCapability.DSM_EXT_PIN_TWO: return "DSM:ExtPin2";
                case CyIOCapability.SAR_EXT_PIN: return "SAR:ExtPin";
                case CyIOCapability.TRACE: return "Trace";
                case CyIOCapability.EXTCLK: return "EXTCLK";
                case CyIOCapability.EXTREJECT: return "EXTREJECT";
                case CyIOCapability.EXTSYNC: return "EXTSYNC";
            }
            // Capabilities without a display name fall back to the enum member name, or to the
            // number if no member matches the bit.
            return cap.ToString();
        }
    }
}
