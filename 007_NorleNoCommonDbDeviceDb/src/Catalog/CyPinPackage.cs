/*
 * Abstract base for a chip package: it stores the package type, name, device and X/Y dimensions,
 * and leaves the pin collection to subclasses through Pins. After a subclass has built its pins it
 * must call Initialize, which indexes each pad to the pins carrying it and each port/pin pair to
 * its pad; BondedPads, GetPins, GetPad and NumBondedPadsInPort read those indexes. Pin lookups
 * scan Pins directly, GetPinSide maps a pin number to a side by winding counter-clockwise from pin
 * 1, the grid helpers convert between numbers and row-letter positions, and Export writes the
 * capabilities and each pin's own XML to a file.
 */
namespace NorleNo.Common.Db.DeviceDb.Catalog
{
    #region Using Directivies

    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Diagnostics;
    using System.Linq;
    using System.Text;
    using System.Xml;

    using NorleNo.Common.Base;

    #endregion

    [DebuggerDisplay("{PackageName}")]
    public abstract class CyPinPackage
    {
        #region Constants
        /// <summary>
        /// Row letters indexed by zero-based grid row; both grid conversion methods index into this
        /// array, so its order fixes the mapping.
        /// </summary>
        public static readonly char[] GridChipRowTags
            = "ABCDEFGHJKLMNPRTUVWY".ToCharArray();
        /// <summary>
        /// Element and attribute names for the XML that Export writes; the internal ones are
        /// visible to the rest of the assembly.
        /// </summary>
        private const string ELEM_PINDATA = "pindata";

        // Root attributes
        private const string ATTR_DEVICE = "device";
        private const string ATTR_PACKAGE = "package";

        // Capabilities
        private const string ELEM_CAPABILITIES = "capabilities";
        private const string ELEM_CAPABILITY = "capability";

        // Capabilitiy attributes
        internal const string ATTR_NAME = "name";
        private const string ATTR_VALUE = "value";

        // Pins
        private const string ELEM_PINS = "pins";
        internal const string ELEM_PIN = "pin";
        internal const string ELEM_PAD = "pad";

        // Pin attributes
        internal const string ATTR_NUMBER = "number";
        internal const string ATTR_PORTID = "portId";
        internal const string ATTR_PINID = "pinId";
        internal const string ATTR_IOSUPPLYPIN = "ioSupplyPin";
        internal const string ATTR_POWERPADNAME = "powerPadNames";
        internal const string ATTR_DEDICATEDPADNAME = "dedicatedPadNames";
        internal const string ATTR_ISTRUETOUCH = "isTrueTouch";
        internal const string ATTR_CAPABILITIES = "capabilities";
        internal const string ATTR_RELATEDPINTYPE = "relatedPinType";
        internal const string ATTR_FIXEDITEMIDX = "fixedItemIdx";

        internal const string ATTR_PADS = "pads";

        // Values
        internal const string XML_TRUE = "true";
        internal const string XML_FALSE = "false";
        #endregion

        #region Fields
        public readonly string PackageName;
        public readonly CyPackageType PackageType;
        public readonly ICyDcDevice Device;
        public readonly uint XPins;
        public readonly uint YPins;

        /// <summary>
        /// Maps each bonded pad to the read-only list of pins that carry it; null until Initialize
        /// runs.
        /// </summary>
        private Dictionary<CyPad, ReadOnlyCollection<CyPin>> m_padToPins;
        /// <summary>
        /// Maps a port and port-pin pair to its pad, for port pads only; when two pads share a
        /// pair, the last one met during Initialize wins.
        /// </summary>
        private Dictionary<Tuple<int, int>, CyPad> m_portPinIndexToPad;
        #endregion

        #region Properties
        public abstract ICollection<CyPin> Pins { get; }
        #endregion

        #region CTor
        protected CyPinPackage(CyPackageType packageType, string packageName,
            ICyDcDevice device, uint xPins, uint yPins)
        {
            PackageType = packageType;
            PackageName = packageName;
            Device = device;
            XPins = xPins;
            YPins = yPins;
        }

        /// <summary>
        /// Must run after Pins is complete, since it reads the pins once; a pad on several pins
        /// gets all of them in its list, in Pins order.
        /// </summary>
        protected void Initialize()
        {
            m_portPinIndexToPad = new Dictionary<Tuple<int, int>, CyPad>();

            Dictionary<CyPad, List<CyPin>> padToPins = new Dictionary<CyPad,List<CyPin>>();
            foreach (CyPin pin in Pins)
            {
                foreach (CyPad pad in pin.Pads)
                {
                    padToPins.AddToList(pad, pin);
                    if (pad.IsPortPin)
                    {
                        m_portPinIndexToPad[new Tuple<int, int>(pad.Port, pad.PortPin)] = pad;
                    }
                }
            }

            // Lists are wrapped read-only so GetPins can hand them out directly.
            m_padToPins = new Dictionary<CyPad, ReadOnlyCollection<CyPin>>();
            foreach (KeyValuePair<CyPad, List<CyPin>> kp in padToPins)
            {
                m_padToPins.Add(kp.Key, new ReadOnlyCollection<CyPin>(kp.Value));
            }
        }
        #endregion

        #region Functions
        /// <summary>
        /// Pads that appear on at least one pin, each listed once because they are dictionary keys.
        /// </summary>
        public ICollection<CyPad> BondedPads
        {
            get { return m_padToPins.Keys; }
        }

        public bool IsValidPin(int pinNum)
        {
            return GetPin(pinNum) != null;
        }

        /// <summary>
        /// Linear scan that returns the first pin with that number, or null; IsValidPin is just
        /// this lookup.
        /// </summary>
        public CyPin GetPin(int number)
        {
            foreach (CyPin pin in Pins)
            {
                if (pin.Number == number)
                {
                    return pin;
                }
            }
            return null;
        }

        public CyPin GetPinFromName(string name)
        {
            return Pins.FirstOrDefault(pin => pin.Name == name);
        }

        /// <summary>
        /// Unlike GetPinFromName, which compares exactly, IDs match ignoring case; both return the
        /// first match or null.
        /// </summary>
        public CyPin GetPinFromId(string id)
        {
            return Pins.FirstOrDefault(pin => string.Equals(pin.ID, id, StringComparison.InvariantCultureIgnoreCase));
        }

        /// <summary>
        /// Never returns null: a null or unbonded pad gives an empty array.
        /// </summary>
        public IList<CyPin> GetPins(CyPad pad)
        {
            ReadOnlyCollection<CyPin> pins;
            if (pad == null || !m_padToPins.TryGetValue(pad, out pins))
            {
                return new CyPin[0];
            }
            return pins;
        }

        /// <summary>
        /// Returns null when no port pad has that pair.
        /// </summary>
        public CyPad GetPad(int portNum, int pinNum)
        {
            CyPad retVal;
            m_portPinIndexToPad.TryGetValue(new Tuple<int, int>(portNum, pinNum), out retVal);
            return retVal;
        }

        /// <summary>
        /// Counts distinct pins, not pads, bonded to the port: each pad index below the device's
        /// per-port count is looked up, and the pins of every pad found are merged into a set.
        /// Example: pads 0 and 1 both on pin 5, plus pad 2 on pin 6, give 2.
        /// </summary>
        public int NumBondedPadsInPort(int port)
        {
            // CY-2814
            // The PrivoNo 3 pin database added more pads per port than are actually available
            // (eg, P0[] was defined as having 12 pads, while only 8 existed).
            // Attempting to take into account all the redundant pads was too messy, so we
            // allow now the system to respond appropriately when a pad is reused instead.

            HashSet<CyPin> portPins = new HashSet<CyPin>();

            for (int pinNum = 0; pinNum < Device.DeviceParams.NumIoBoxesPerPort; pinNum++)
            {
                CyPad pad = GetPad(port, pinNum);
                if (pad != null)
                {
                    var pads = GetPins(pad);
                    portPins.UnionWith(pads);
                }
            }

            return portPins.Count;
        }

        /// <summary>
        /// A row past the end of GridChipRowTags throws IndexOutOfRangeException.
        /// </summary>
        public string GetGridPositionFromPinNumber(CyPin pin)
        {
            // Pin numbers are 1-based, so shifting to 0 makes row and column a plain divide and
            // modulo by XPins; the written column is 1-based. Example: XPins = 10, pin 23 gives
            // index 22, row 2 ('C'), chip 2, so "C3".
            int pin2 = pin.Number - 1;
            int row = (int) (pin2/XPins);
            int chip = (int) (pin2%XPins);
            return GridChipRowTags[row] + "" + (chip + 1);
        }

        /// <summary>
        /// Inverse of GetGridPositionFromPinNumber: with XPins 10, "C3" gives 1 + 2*10 + (3 - 1) =
        /// 23.
        /// </summary>
        public static int GetGridPinNumberFromPosition(CyPinPackage pkg, string locStr)
        {
            return 1 + Array.IndexOf(GridChipRowTags, locStr[0])*(int) pkg.XPins +
                (int.Parse(locStr.Substring(1)) - 1);
        }

        /// <summary>
        /// Splits the pins by the actual pin count; CyModulePackage overrides this to use its
        /// possible positions instead.
        /// </summary>
        public virtual CyPinLocation GetPinSide(int pinNumber)
        {
            return GetPinSide(pinNumber, Pins.Count);
        }

        /// <summary>
        /// Example: a four-sided package of 48 pins has 12 per side, so pin 13 gives 12/12 = 1,
        /// SOUTH; a two-sided package of 20 pins has 10 per side and the quotient is doubled, so
        /// pin 15 gives 2, EAST. Grid packages have no side.
        /// </summary>
        protected virtual CyPinLocation GetPinSide(int pinNumber, int pinCount)
        {
            switch (PackageType)
            {
                case CyPackageType.Perimeter4SideOuter:
                case CyPackageType.Perimeter4SideInner:
                {
                    int pinsPerSide = (int)(pinCount / 4);
                    return GetSide((pinNumber - 1) / pinsPerSide);
                }
                case CyPackageType.Perimeter2SideOuter:
                case CyPackageType.Perimeter2SideInner:
                {
                    int pinsPerSide = (int)(pinCount / 2);
                    return GetSide(((pinNumber - 1) / pinsPerSide) * 2);
                }
                case CyPackageType.Grid:
                {
                    return CyPinLocation.NONE;
                }
            }
            return CyPinLocation.NONE;
        }

        /// <summary>
        /// Counter-clockwise from pin 1: 0 is WEST, 1 SOUTH, 2 EAST and 3 NORTH; any other index,
        /// such as one from a pin past the count, is NONE.
        /// </summary>
        private static CyPinLocation GetSide(int side)
        {
            switch (side)
            {
                case 0:
                    return CyPinLocation.WEST;
                case 1:
                    return CyPinLocation.SOUTH;
                case 2:
                    return CyPinLocation.EAST;
                case 3:
                    return CyPinLocation.NORTH;
            }
            return CyPinLocation.NONE;
        }

        /// <summary>
        /// False only when the part number starts with one of the three listed prefixes; every
        /// other part returns true.
        /// </summary>
        public bool Gen4DeviceUsesAlternateDebug()
        {
            return (!Device.PartNumber.StartsWith("CY8CTMA1036")) &&
                (!Device.PartNumber.StartsWith("CY8CTMA768")) &&
                (!Device.PartNumber.StartsWith("CY8CTMA460A"));
        }

        /// <summary>
        /// Every other number, and every number when the flag is false, passes through unchanged.
        /// </summary>
        protected static int LogicalToPhysicalPort(int logicalPortNumber, bool isPrivoNo3or5)
        {
            int port = logicalPortNumber;
            // CY_UT_2346: PrivoNo 3 and PrivoNo 5 physical ports 7 and 8 correpsonds to 
            // logical ports 12 and 15
            if (isPrivoNo3or5)
            {
                if (logicalPortNumber == 12)
                {
                    // Special handling for P12 (device select port #7)
                    port = 7;
                }
                else if (logicalPortNumber == 15)
                {
                    // Special handling for P15 (device select port #8)
                    port = 8;
                }
            }
            return port;
        }
        #endregion

        #region Stuff for use by CyBoardProps
        /// <summary>
        /// Writes indented UTF-8 without a byte order mark: a root carrying the device part number
        /// and package name, a capabilities list, then one entry per pin from that pin's SaveXml.
        /// Any failure, including an unwritable file, comes back as a CyErr instead of an
        /// exception; success returns CyErr.OK.
        /// </summary>
        public CyErr Export(string filename)
        {
            try
            {
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Encoding = new UTF8Encoding(false);
                settings.Indent = true;
                using (XmlWriter writer = XmlWriter.Create(filename, settings))
                {
                    #region Write XML Document
                    writer.WriteStartDocument();
                    writer.WriteStartElement(string.Empty, ELEM_PINDATA, "http://galdenia.com/xsd/cypindata_v2");
                    writer.WriteAttributeString("xsi", "schemaLocation", "http://www.w3.org/2001/XMLSchema-instance", "http://galdenia.com/xsd/cypindata_v2 ../../dtd/cypindata_v2.xsd");
                    writer.WriteAttributeString(ATTR_DEVICE, Device.PartNumber);
                    writer.WriteAttributeString(ATTR_PACKAGE, PackageName);

                    // Write capabilities
                    writer.WriteStartElement(ELEM_CAPABILITIES);
                    // One capability element per enum value except NONE; the value is written as
                    // 16 hex digits, so 4 becomes 0x0000000000000004.
                    foreach (CyIOCapability cap in Enum.GetValues(typeof(CyIOCapability)))
                    {
                        if (cap == CyIOCapability.NONE)
                            continue;
                        writer.WriteStartElement(ELEM_CAPABILITY);
                        writer.WriteAttributeString(ATTR_NAME, cap.ToString());
                        writer.WriteAttributeString(ATTR_VALUE, string.Format("0x{0:X16}", (ulong)cap));
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();

                    // Write pin details
                    writer.WriteStartElement(ELEM_PINS);
                    // Pins are written in Pins order, which for a module package is ID order.
                    foreach (CyPin pin in Pins)
                    {
                        pin.SaveXml(writer);
                    }
                    writer.WriteEndElement();

                    writer.WriteEndElement();
                    writer.WriteEndDocument();
                    #endregion
                }
                return CyErr.OK;
            }
            catch (Exception exception)
            {
                return new CyErr(exception);
            }
        }
        #endregion
    }
}
