using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Xml;

using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Catalog
{
    [DebuggerDisplay("{PackageName}")]
    public class CyBasicPinPackage : CyPinPackage
    {
        #region Fields

        SortedList<int, CyPin> m_pins; // sorted by pin number

        #endregion

        #region Properties

        /// <summary>
        /// A (read only) collection of pins in this package.  These pin positions
        /// are defined by the data source.
        /// </summary>
        public override ICollection<CyPin> Pins
        {
            get { return m_pins.Values; }
        }

        #endregion

        #region Constructor and loader methods

        /// <summary>
        /// Protected constructor.  Use CreatePinPackage.
        /// </summary>
        protected CyBasicPinPackage(CyPackageType packageType, string packageName, ICyDcDevice device, uint xPins, uint yPins)
            : base(packageType, packageName, device, xPins, yPins)
        {
            
        }

        /// <summary>
        /// Try and create a package using the project's package choice.
        /// </summary>
        internal static CyRsltOrErr<CyBasicPinPackage> CreatePinPackage(CyDcDevice device)
        {
            return CreatePinPackage(device, null);
        }

        /// <summary>
        /// Create a new CyPinPackage instance using the package choice specified  
        /// </summary>
        internal static CyRsltOrErr<CyBasicPinPackage> CreatePinPackage(CyDcDevice device, string packageName)
        {
            CyRsltOrErr<CyBasicPinPackage> rslt = ParseXML(device, packageName);

            if (rslt.IsOk)
            {
                CyBasicPinPackage package = rslt.Value;
                
                package.Cleanup();
                
                package.Initialize();

                CyErr popRslt = package.PopulateCapabilities();

                // A capability failure replaces the result with the error, yet the package is
                // still frozen so its pins stay read only.
                if (popRslt.IsNotOk)
                {
                    rslt = new CyRsltOrErr<CyBasicPinPackage>(popRslt);
                }
                
                package.Freeze();
            }

            return rslt;
        }

        #endregion
        

        // Sets the maximum capabilities a pad might have
        // These capabilities may get removed later in PruneCapabilities()
        CyErr PopulateCapabilities()
        {
            bool isPrivoNo3OrPrivoNo5 = CyDcUtils.IsPrivoNo3(Device) || CyDcUtils.IsPrivoNo5(Device);
            bool isPrivoNo4A = CyDcUtils.IsPrivoNo4A(Device);

            // Extract the set of PICU pins from the DSI information. This will map directly to
            // the pins that have interrupt capabilities.
            List<int> PICUSet = GetPicuSet();
            // Sorting is required because BinarySearch below gives meaningless results on an
            // unsorted list.
            PICUSet.Sort();

            // Apply capabilities to the pins/pads
            foreach (CyPin pin in Pins)
            {
                foreach (CyPad pad in pin.Pads)
                {
                    // Pads start with their maximum capabilities here, and the checks below only
                    // remove capabilities from that set.
                    pad.PopulateCapabilities(Device);
                    
                    // Interrupt and DSI lookups are keyed by physical port, while the pad stores
                    // its logical port, so the conversion must come first.
                    int padPort = LogicalToPhysicalPort(pad.Port, isPrivoNo3OrPrivoNo5);
                    
                    if (PICUSet.BinarySearch(padPort) < 0) // Pad doesn't support interrupt
                    {
                        pad.DisableIOCapability(CyIOCapability.PORT_INTERRUPT);
                    }

                    // A pad with no DSI output location cannot be routed, and on PrivoNo4A port 4 is
                    // never routable whatever the DSI data says.
                    if (Device.DeviceParams.LocationOnDSI("IO", padPort, "out", pad.PortPin) == null || (isPrivoNo4A && pad.Port == 4))
                    {
                        pad.DisableIOCapability(CyIOCapability.ROUTABLE);
                    }
                }
            }

            return CyErr.Ok;
        }

        private List<int> GetPicuSet()
        {
            List<int> PICUSet = new List<int>();
            CyDcDeviceParams deviceParams = Device.DeviceParams;

            for (int i = 0; i < deviceParams.IrqLocations.Count; i++)
            {
                CyIrqConnectionInfo irqConnectionInfo = deviceParams.IrqLocations[i];
                if (irqConnectionInfo != null && irqConnectionInfo.FFB != null && irqConnectionInfo.FFB.StartsWith("PICU"))
                {
                    // The PICU block name is taken to carry its instance between fixed characters:
                    // five leading characters are skipped and one trailing character dropped, so a
                    // name shorter than six characters makes Substring throw and a non-numeric
                    // middle makes Int32.Parse throw.
                    PICUSet.Add(Int32.Parse(irqConnectionInfo.FFB.Substring(5, irqConnectionInfo.FFB.Length - 6)));
                }
            }

            // Certain devices (ones with more than 32 possible PICU instances - only waiting on RAT approved
            // VersionS files) will not output FF to DSI connections for PICU. To this end, we need to iterate
            // through all possible PICU instances.
            int maxPicu = -1;
            // The highest physical port among bonded port pins bounds the PICU instances probed
            // below, so a package with no port pins leaves maxPicu at -1 and probes none.
            foreach (CyPad pad in BondedPads)
            {
                if (pad.IsPortPin)
                {
                    int padPort = LogicalToPhysicalPort(pad.Port, CyDcUtils.IsPrivoNo3(Device) || CyDcUtils.IsPrivoNo5(Device));
                    if (padPort > maxPicu)
                    {
                        maxPicu = padPort;
                    }
                }
            }

            for (int inst = 0; inst <= maxPicu; inst++)
            {
                // The Contains check keeps instances already found through the IRQ table from
                // being listed twice.
                if (deviceParams.LocationOnDSI("PICU", inst, "interrupt") != null && !PICUSet.Contains(inst))
                {
                    PICUSet.Add(inst);
                }
            }

            return PICUSet;
        }

        /// <summary>
        /// Freezing makes every pin's pad list read only, so all pruning and capability changes
        /// have to be done before this.
        /// </summary>
        void Freeze()
        {
            foreach (CyPin pin in Pins)
            {
                pin.Freeze();
            }
        }

        void Cleanup()
        {
            CyDcResource resource = Device.GetResource(CyDevCatRscs.USB_TYPE);
            CyDcResource usbioEnabled = Device.GetResource(CyDevCatRscs.USBIO_ENABLED);
            // USB pads are removed only when the device reports neither a USB speed nor enabled
            // USB IO.
            if (resource == null || resource.EnumValue<CyUsbSpeed>() == CyUsbSpeed.NA )
            {
                if (usbioEnabled == null || !usbioEnabled.BoolValue)
                {
                    // The device doesn't have USB IO, so any pins that
                    // were tagged as USB IO must be GPIO, and therefore should
                    // not be available for router. Get rid of them.
                    RemoveUSBPins();
                }
            }

            // The newer data sources may have 'more rows' to use than
            // the current silicon actually possesses (i.e. OpAmp 1 uses
            // rows 1 and 3, but OpAmp 0 uses 2 and 4). When more than
            // 8 instances of an FFB are in use, what do we do?
            // This table could be in any order.
            # region Wound FixedFunctions

            string opampFFB = "OpAmp";
            string adcFFB = "DAC";
            string SarFFB = "SARADC";
            string SarFFB2 = "SARMUX";
            string SarFFB3 = "SAR"; 
            string ScbFFB = "SCB";
            string TcpwmFFB = "TCPWM";
            // SAR12_REMOVED is applied under three block names because the same removed instances
            // can appear as SARADC, SARMUX or SAR entries.
            WoundFF(CyDevCatRscs.OPAMP_REMOVED, opampFFB);
            WoundFF(CyDevCatRscs.DAC8_REMOVED, adcFFB);
            WoundFF(CyDevCatRscs.SAR12_REMOVED, SarFFB);
            WoundFF(CyDevCatRscs.SAR12_REMOVED, SarFFB2);
            WoundFF(CyDevCatRscs.SAR12_REMOVED, SarFFB3);
            WoundFF(CyDevCatRscs.SCB_REMOVED, ScbFFB);
            WoundFF(CyDevCatRscs.TIMERCOUNTERPWM_REMOVED, TcpwmFFB);

            # endregion

            // Remove the debug (JTAG/SWD) alt function entry (P0.3) corresponding to the Alt ID(1/2) which is not being used and 
            // the other alt function entry corresponding to the Alt ID(1/2) for on chip debug in PrivoNo4
            if (CyDcUtils.IsPrivoNo4(Device))
            {
                CleanupPrivoNo4SwdPins();
            }
        }


        void WoundFF(CyDevCatRscs ffRemovedRscs, string ffbType)
        {
            // A missing resource, a null list or an empty list leaves every fixed function in
            // place.
            CyDcResource adcRemovedResource = Device.GetResource(ffRemovedRscs);
            if (adcRemovedResource != null && adcRemovedResource.RemovedListValue != null)
            {
                ICollection<int> removedInstCollection = adcRemovedResource.RemovedListValue;
                if (removedInstCollection.Count > 0)
                {
                    foreach (CyPin pin in Pins)
                    {
                        foreach (CyPad pad in pin.Pads)
                        {
                            // Walking backwards lets RemoveAt drop entries without skipping the
                            // one that shifts into the freed slot.
                            for (int funcIdx = pad.FixedFunctions.Count - 1; funcIdx >= 0; funcIdx--)
                            {
                                CyFixedFunction func = pad.FixedFunctions[funcIdx];
                                if (func.FFB == ffbType)
                                {
                                    bool removeIt = false;
                                    foreach (int removedIdx in removedInstCollection)
                                    {
                                        if (func.Inst == removedIdx)
                                        {
                                            removeIt = true;
                                        }
                                    }

                                    if (removeIt)
                                    {
                                        pad.FixedFunctions.RemoveAt(funcIdx);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        void RemoveUSBPins()
        {
            // Both loops iterate over copies because pads are removed from pin.Pads and pins are
            // replaced in m_pins during the loop.
            foreach (CyPin pin in new List<CyPin>(m_pins.Values))
            {
                foreach (CyPad pad in new List<CyPad>(pin.Pads))
                {
                    if (pad.IsUSBIO)
                    {
                        pin.Pads.Remove(pad);
                        if (pin.Pads.Count == 0)
                        {
                            // A pin whose last pad was USB IO is replaced by a no-connect pin with
                            // the same ID, number and side, so the pin numbering stays complete.
                            m_pins[pin.Number] = CyPin.CreateNoConnect(pin.ID, pin.Number, pin.Side);
                        }
                    }
                }
            }
        }

        private static void RemoveDebugCapability(CyPad pad, int altIdToKeep)
        {
            for (int i = pad.FixedFunctions.Count - 1; i >= 0; i--)
            {
                CyFixedFunction func = pad.FixedFunctions[i];
                // Only SWD block entries and CPUSS entries whose signal starts with "swd" are
                // filtered; any entry whose AltID differs from altIdToKeep is dropped.
                if (("SWD" == func.FFB && altIdToKeep != func.AltID)
                    || ("CPUSS" == func.FFB && func.Signal.StartsWith("swd") && func.AltID != altIdToKeep))
                {
                    pad.FixedFunctions.RemoveAt(i);
                }
            }
        }

        private void CleanupPrivoNo4SwdPins()
        {
            bool isDebugSelect = CyDcUtils.IsPrivoNo4Gen4(Device);

            foreach (CyPin pin in Pins)
            {
                foreach (CyPad pad in pin.Pads)
                {
                    // Gen4 devices keep Alt ID 1 when the alternate debug location is in use and 0
                    // otherwise; all other PrivoNo4 devices always keep Alt ID 0.
                    RemoveDebugCapability(pad, isDebugSelect? (Gen4DeviceUsesAlternateDebug()? 1: 0): 0);
                }
            }
        }

        /// <summary>
        /// Parse XML into an package definition object
        /// </summary>
        /// <param name="device">the device to get the data from</param>
        /// <param name="packageName">the package name to look at</param>
        /// <returns>the package defn object that was parsed out of the xml</returns>
        private static CyRsltOrErr<CyBasicPinPackage> ParseXML(CyDcDevice device, string packageName = null)
        {
            CyPin currentPin = null;
            CyPad currentPad = null;

            if (String.IsNullOrEmpty(packageName))
            {
                // With no package name given, the project's package resource decides which data
                // file is read.
                packageName = device.GetResource(CyDevCatRscs.PACKAGE).StringValue;
            }

            string fileName = device.MiscArchData.PinPackages[device.Revision][packageName];

            CyBasicPinPackage pinPackage = null;
            uint pinCount = 0;

            Dictionary<int, CyPin> pins = new Dictionary<int, CyPin>();

            CyErr err;
            using (Stream stream = CyDataFile.ReadFile(fileName, out err))
            {
                if (err.IsOk)
                {
                    // Open the XML file and extract the variables we need to
                    // generate the symbol, such as pad locations for each symbol.

                    XmlReaderSettings settings = new XmlReaderSettings();
                    settings.IgnoreComments = true;
                    settings.IgnoreWhitespace = true;
                    XmlReader rdr = XmlReader.Create(stream, settings);
                    
                    try
                    {
                        if (rdr == null)
                        {
                            return new CyRsltOrErr<CyBasicPinPackage>(new CyErr("Unable to load data file: " + fileName));
                        }
						
                        while (rdr.Read())
                        {
                            // The reader returns elements in document order, so each Pad attaches
                            // to the last Pin read and each FixedFunction to the last Pad read; a
                            // Pad before any Pin throws and is reported through the catch.
                            if (rdr.NodeType != XmlNodeType.Whitespace && rdr.NodeType != XmlNodeType.EndElement)
                            {   
                                if (rdr.Name == "xml")
                                {
                                }
                                else if (rdr.Name == "Package")
                                {
                                    CyPair<CyBasicPinPackage, uint> pair = ParsePackage(rdr, device, packageName);
                                    pinPackage = pair.First;
                                    pinCount = pair.Second;
                                }
                                else if (rdr.Name == "Pin")
                                {
                                    currentPin = ParsePin(rdr, pinPackage, pinCount);
                                    pins.Add(currentPin.Number, currentPin);
                                }
                                else if (rdr.Name == "Pad")
                                {
                                    currentPad = ParsePad(rdr);
                                    currentPin.Pads.Add(currentPad);
                                }
                                else if (rdr.Name == "FixedFunction")
                                {
                                    CyFixedFunction ff = ParseFixedFunction(rdr);
                                    currentPad.FixedFunctions.Add(ff);
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // Any parse exception, such as a missing attribute or bad number, is
                        // turned into an error result instead of escaping.
                        return err.IsOk ? new CyRsltOrErr<CyBasicPinPackage>(e) : new CyRsltOrErr<CyBasicPinPackage>(err);
                    }
                    finally
                    {
                        if (rdr != null)
                        {
                            rdr.Dispose();
                        }
                    }
                }
            }

            if (err.IsNotOk)
            {
                return new CyRsltOrErr<CyBasicPinPackage>(err);
            }

            // Pin numbers must be unique because the dictionary Add above throws on a duplicate
            // number.
            pinPackage.m_pins = new SortedList<int, CyPin>(pins);
             
            return new CyRsltOrErr<CyBasicPinPackage>(pinPackage);
        }

        static CyPair<CyBasicPinPackage, uint> ParsePackage(XmlReader rdr, ICyDcDevice device, string pkgName)
        {
            // name unused, can only really be device name
            rdr.GetAttribute("Name");

            // PinCount is passed on to work out each pin's side from its number.
            uint pinCount = uint.Parse(rdr.GetAttribute("PinCount"));
            CyPackageType packageType = (CyPackageType)Enum.Parse(typeof(CyPackageType), rdr.GetAttribute("PackageType"));
            uint xPins = uint.Parse(rdr.GetAttribute("X"));
            uint yPins = uint.Parse(rdr.GetAttribute("Y"));

            CyBasicPinPackage pkg = new CyBasicPinPackage(packageType, pkgName, device, xPins, yPins);

            return new CyPair<CyBasicPinPackage, uint>(pkg, pinCount);
        }

        static CyPin ParsePin(XmlReader rdr, CyBasicPinPackage pkg, uint pinCount)
        {
            string pNum = rdr.GetAttribute("Number");
            int num;
            // A non-numeric pin number is treated as a grid position, and its sort number is
            // worked out from that position.
            if (!Int32.TryParse(pNum, out num))
            {
                // This is a guess given the data we have.
                num = GetGridPinNumberFromPosition(pkg, pNum);
            }
            string name = rdr.GetAttribute("Name");

            return new CyPin(pNum, num, name, pkg.GetPinSide(num, (int)pinCount));
        }

        static CyPad ParsePad(XmlReader rdr)
        {
            int id = Int32.Parse(rdr.GetAttribute("Number"));
            string name = rdr.GetAttribute("Name");
            CyPadType padType = (CyPadType)Enum.Parse(typeof(CyPadType), rdr.GetAttribute("Type"));
            string port = rdr.GetAttribute("Port");
            string portPin = rdr.GetAttribute("PortPin");
            int pt, pp;
            // Pads without a numeric port and port pin get -1 for both, marking them as not being
            // port pins.
            if (port == null || portPin == null || !Int32.TryParse(port, out pt) || !Int32.TryParse(portPin, out pp))
            {
                pt = -1;
                pp = -1;
            }

            string ioSupplyName = rdr.GetAttribute("IOSupply");

            return new CyPad(id, pt, pp, name, padType, ioSupplyName);
        }

        static CyFixedFunction ParseFixedFunction(XmlReader rdr)
        {
            string ffb = rdr.GetAttribute("Block");
            int inst = Int32.Parse(rdr.GetAttribute("Inst"));
            string signal = rdr.GetAttribute("Signal");
            int wire = Int32.Parse(rdr.GetAttribute("Wire"));
            uint altId = UInt32.Parse(rdr.GetAttribute("Alt"));
            // M0S8LCD entries are excluded from terminal aliasing because their port pin numbers
            // can be negative.
            bool allowTerminalAlias = ffb != "M0S8LCD"; // M0S8LCD encodes negative integers as port pin numbers.

            return new CyFixedFunction(ffb, inst, signal, wire, altId, allowTerminalAlias);
        }
    }
}
