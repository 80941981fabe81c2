/*
 * Builds a pin package for a module: a package whose outside pins and extra internal pins are each
 * mapped onto pins of an inner base package read from the same device's data. CreatePinPackage
 * reads the module XML, builds the base package, gathers the external and internal pin records,
 * then calls the private constructor and Initialize, in that order. The constructor numbers the
 * pins, calls AddOrUpdatePin to attach base pads (shared as they are for external pins, copied and
 * narrowed for internal ones), and freezes every pin. GetPinSide and MaxPossibleExternalPinCount
 * share one rule: internal pin numbers start above every possible external position, so those pins
 * report no side.
 */
namespace NorleNo.Common.Db.DeviceDb.Catalog
{
    #region Using Directivies

    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Diagnostics;
    using System.Xml;

    using NorleNo.Common.Base;

    #endregion

    [DebuggerDisplay("{PackageName}")]
    public class CyModulePackage 
        : CyPinPackage
    {
        #region Fields
        /// <summary>
        /// First number given to internal pins; every number at or above it is internal. Example: a
        /// Perimeter4SideOuter package with X 3 and Y 5 has 15 grid slots and 16 perimeter slots,
        /// so this is 17.
        /// </summary>
        public readonly int FirstInternalPinNumber;
        /// <summary>
        /// Every pin, external and internal, keyed by its ID and kept sorted by that key; it backs
        /// Pins and is where AddOrUpdatePin looks to merge repeated IDs.
        /// </summary>
        private readonly SortedList<string, CyPin> m_allPins;
        #endregion

        #region Properties
        /// <summary>
        /// Enumerates in ID order, not pin number order.
        /// </summary>
        public override ICollection<CyPin> Pins { get { return m_allPins.Values; } }
        /// <summary>
        /// External pins in the order of the exposedPins input; replaced by a read-only view at the
        /// end of construction.
        /// </summary>
        public readonly IList<CyPin> ExposedPins;
        /// <summary>
        /// Internal pins in definition order; also made read-only at the end of construction.
        /// </summary>
        public readonly IList<CyPin> InternalPins;
        #endregion

        #region CTor
        private CyModulePackage(string packageName, CyPackageType packageType,
            CyPinPackage basePackage, uint xPins, uint yPins, CyDcDevice device,
            IList<CyDcModuleExternalPin> exposedPins, IList<Tuple<CyDcModulePin, string>> internalPins)
            : base(packageType, packageName, device, xPins, yPins)
        {
            // Add external pins first, organized by position
            m_allPins = new SortedList<string, CyPin>();
            ExposedPins = new List<CyPin>();
            InternalPins = new List<CyPin>();
            uint maxExternalPins = xPins*yPins;
            // Internal pins are numbered above the largest possible external position, so they
            // never collide with external positions. GetPinSide relies on this boundary.
            int currPinNumber = FirstInternalPinNumber =
                Math.Max((int) maxExternalPins, MaxPossibleExternalPinCount(packageType, xPins, yPins)) + 1;
            // External pins keep the number from their XML position, so two records with the same
            // position share a number.
            foreach (CyDcModuleExternalPin pin in exposedPins)
            {
                AddOrUpdatePin(pin, basePackage, ExposedPins, (int) pin.PinPosition);
            }
            foreach (Tuple<CyDcModulePin, string> iPin in internalPins)
            {
                // The number advances once per internal entry, even when none of its pads resolve
                // and no pin is made, so gaps can appear.
                AddOrUpdatePin(iPin.Item1, basePackage, InternalPins, currPinNumber++, iPin.Item2);
            }
            // Freezing waits until both loops finish, since a later entry with an already used ID
            // still adds pads to that pin.
            foreach (CyPin pin in Pins)
            {
                pin.Freeze();
            }
            // Readonly fields can be reassigned inside the constructor; this swaps in read-only
            // views so callers cannot add pins.
            ExposedPins = new ReadOnlyCollection<CyPin>(ExposedPins);
            InternalPins = new ReadOnlyCollection<CyPin>(InternalPins);
        }

        /// <summary>
        /// Turns one module pin record into a CyPin stored in list and m_allPins. A record with no
        /// inner IDs becomes a no-connect pin; otherwise each inner ID is looked up in the base
        /// package and its pads go onto one pin created on the first hit. A null requiredConn
        /// shares the base pads; any other value, even empty, copies each pad and narrows it. It
        /// runs from the constructor, so GetPinSide already sees FirstInternalPinNumber.
        /// </summary>
        private void AddOrUpdatePin(
            CyDcModulePin modulePin, CyPinPackage basePackage, IList<CyPin> list, int number, string requiredConn = null)
        {
            if (modulePin.InnerPinIds.Count == 0)
            {
                // No-connect
                CyPinLocation location = GetPinSide(number);
                CyPin pin = CyPin.CreateNoConnect(modulePin.ID, number, location);
                list.Add(pin);
                // Add throws on a duplicate ID here, unlike the regular path, which merges into
                // the existing pin; the exception ends up in the catch of CreatePinPackage.
                m_allPins.Add(pin.ID, pin);
            }
            else
            {
                // Regular pin, replace it with the actual pads
                CyIOCapability requiredCapability;
                // Case-insensitive, so a capability name in any case picks that capability;
                // anything else, including null or empty, falls back to NONE and is treated as a
                // fixed function name.
                if (!Enum.TryParse(requiredConn, true, out requiredCapability))
                {
                    requiredCapability = CyIOCapability.NONE;

                    if (!String.IsNullOrEmpty(requiredConn))
                    {
                        CyFixedFunction.Parse(requiredConn);
                    }
                }

                foreach (string padId in modulePin.InnerPinIds)
                {
                    // The lookup ignores case; IDs that match no base pin are skipped, and if none
                    // match, no pin is made for this record.
                    CyPin pin = basePackage.GetPinFromId(padId);
                    if (pin == null)
                    {
                        continue;
                    }

                    // find already existing moduleChipPin or added a new one
                    CyPin moduleChipPin;
                    // The first resolvable inner ID creates the pin; later IDs, and later records
                    // with the same ID, add their pads to it.
                    if (!m_allPins.TryGetValue(modulePin.ID, out moduleChipPin))
                    {
                        CyPinLocation location = GetPinSide(number);
                        moduleChipPin = new CyPin(modulePin.ID, number, modulePin.Name, location);
                        list.Add(moduleChipPin);
                        m_allPins.Add(moduleChipPin.ID, moduleChipPin);
                    }

                    foreach (CyPad pad in pin.Pads)
                    {
                        // External pins pass null, so the base package's pad objects are shared as
                        // they are.
                        if (requiredConn == null)
                        {
                            moduleChipPin.Pads.Add(pad);
                        }
                        else
                        {
                            // Internal pins get a copy, so narrowing its functions and
                            // capabilities leaves the base pad unchanged.
                            CyPad newPad = new CyPad(pad.Number, pad.Port, pad.PortPin, pad.Name, pad.Function, pad.IOSupply);

                            foreach (CyFixedFunction function in pad.FixedFunctions)
                            {
                                // Exact, case-sensitive text match: only functions whose name
                                // equals the required connection are kept on the copy.
                                if (function.ToString() == requiredConn)
                                {
                                    newPad.FixedFunctions.Add(function);
                                }
                            }
                            
                            // reset the capabilities
                            newPad.PopulateCapabilities(basePackage.Device);
                            // Capabilities are repopulated from the device first, then the three
                            // general ones are cleared and only the parsed one is switched on, so
                            // the copy offers just what the connection requires.
                            newPad.DisableIOCapability(CyIOCapability.ANALOG);
                            newPad.DisableIOCapability(CyIOCapability.DIGITAL);
                            newPad.DisableIOCapability(CyIOCapability.ROUTABLE);
                            newPad.EnableIOCapability(requiredCapability);
                            pad.Freeze();

                            moduleChipPin.Pads.Add(newPad);
                        }
                    }
                }
            }
        }
        #endregion

        #region Functions
        /// <summary>
        /// Any exception, such as a missing XML attribute, an unknown revision or package key, or a
        /// bad number, is returned as an error instead of thrown; a failing base package passes its
        /// own error up.
        /// </summary>
        internal static CyRsltOrErr<CyModulePackage> CreatePinPackage(CyDcDevice device)
        {
            try
            {
                string packageName = device.GetResource(CyDevCatRscs.PACKAGE).StringValue;

                // The module file is chosen by device revision first, then by package name.
                string fileName = device.MiscArchData.PinPackages[device.Revision][packageName];

                using (System.IO.Stream stream = CyDcDeviceParams.OpenCyDataFileStream(fileName))
                {
                    XmlDocument doc = new XmlDocument();
                    XmlNamespaceManager xmlManager = new XmlNamespaceManager(doc.NameTable);
                    xmlManager.AddNamespace("ns", "http://galdenia.com/xsd/cymodulepackage");
                    doc.Load(stream);

                    XmlNode modPackageElemNode = doc.SelectSingleNode("//ns:ModulePackage", xmlManager);

                    string name = modPackageElemNode.Attributes["Name"].Value;
                    string innerPackageName = modPackageElemNode.Attributes["InnerPackage"].Value;
                    CyPackageType packageType = (CyPackageType)Enum.Parse(typeof(CyPackageType), modPackageElemNode.Attributes["PackageType"].Value);
                    uint pinsX = Convert.ToUInt32(modPackageElemNode.Attributes["X"].Value);
                    uint pinsY = Convert.ToUInt32(modPackageElemNode.Attributes["Y"].Value);

                    // The inner package is built first because the constructor resolves every
                    // inner pin ID against it.
                    CyRsltOrErr<CyBasicPinPackage> basePackageResult = CyBasicPinPackage.CreatePinPackage(device, innerPackageName);
                    if (!basePackageResult.IsOk)
                        return new CyRsltOrErr<CyModulePackage>(basePackageResult.Error);
                    CyPinPackage basePackage = basePackageResult.Value;

                    List<Tuple<CyDcModulePin, string>> internalPins = new List<Tuple<CyDcModulePin, string>>();
                    List<CyDcModuleExternalPin> externalPins = new List<CyDcModuleExternalPin>();

                    //The CyDcModuleExternalPin names specify an external pin that will be present on the final chip.
                    //The CyDcModuleIntrenalPin names are used to ease the creation of the device: each IntrenalPin
                    //will be mapped to a full set of pins of the chip as specified by the PinIDs of the IntrenalPin.
                    //The CyDcModuleExternalPin become part of the ExposedPins that is the final interface to the chip.

                    //To accommodate this name convention, the Intrenal Pins are ordered first based on position of
                    //external pins and then based on the order the intrenal pins are defined. Internal pins do not have
                    //position (no point to have representation of no-connect pin). Any error in this logic will cause external
                    //pins and internal pins creation as well as ExposedPins to become wrong

                    HashSet<uint> locations = new HashSet<uint>();
                    // External pins are gathered in document order, and that order becomes the
                    // order of ExposedPins.
                    foreach (XmlNode externalPinNode in modPackageElemNode.SelectNodes("//ns:ExternalPin", xmlManager))
                    {
                        string pinName = externalPinNode.Attributes["Name"].Value;
                        string pinId = externalPinNode.Attributes["ID"].Value;
                        uint pinPos = Convert.ToUInt32(externalPinNode.Attributes["Position"].Value);
                        List<string> innerPinIDs = new List<string>();
                        foreach (XmlNode childNode in externalPinNode.ChildNodes)
                        {
                            innerPinIDs.Add(childNode.Attributes["ID"].Value);
                        }
                        
                        if (!locations.Contains(pinPos))
                        {
                            locations.Add(pinPos);
                        }
                        externalPins.Add(new CyDcModuleExternalPin(pinName, pinId, pinPos, innerPinIDs));
                    }

                    foreach (XmlNode externalPinNode in modPackageElemNode.SelectNodes("//ns:InternalPin", xmlManager))
                    {
                        string pinName = externalPinNode.Attributes["Name"].Value;
                        string pinId = externalPinNode.Attributes["ID"].Value;
                        // This attribute is required: if it is missing, the access throws and the
                        // whole package fails.
                        string requiredConnection = externalPinNode.Attributes["RequiredConnection"].Value;
                        List<string> innerPinIDs = new List<string>();
                        foreach (XmlNode childNode in externalPinNode.ChildNodes)
                        {
                            innerPinIDs.Add(childNode.Attributes["ID"].Value);
                        }
                        internalPins.Add(Tuple.Create<CyDcModulePin, string>(new CyDcModulePin(pinName, pinId, innerPinIDs), requiredConnection));
                    }

                    // Initialize must follow construction because it indexes the pads of the
                    // finished Pins.
                    CyModulePackage package = new CyModulePackage(name, packageType, basePackage, pinsX, pinsY,
                        device, externalPins, internalPins);
                    package.Initialize();
                    return new CyRsltOrErr<CyModulePackage>(package);
                }
            }
            catch (Exception ex)
            {
                return new CyRsltOrErr<CyModulePackage>(new CyErr(ex));
            }
        }

        /// <summary>
        /// Example with Perimeter4SideOuter, X 3 and Y 5: pin 17 and above gives NONE, while pin 7
        /// uses a count of 16 and the uneven winding below, which gives SOUTH.
        /// </summary>
        public override CyPinLocation GetPinSide(int pinNumber)
        {
            // Module packages have a different number of physical pins than the number
            // of pins on the outside package. All internal pins belong nowhere.
            if (pinNumber >= FirstInternalPinNumber)
            {
                return CyPinLocation.NONE;
            }
            
            int maxPossibleExternalPinCount = MaxPossibleExternalPinCount(PackageType, XPins, YPins);
            return GetPinSide(pinNumber, maxPossibleExternalPinCount);
        }

        /// <summary>
        /// Number of positions around or across the package: X 3 and Y 5 give 16 for any perimeter
        /// type and 15 for a grid; an unlisted type gives 0.
        /// </summary>
        private static int MaxPossibleExternalPinCount(CyPackageType packageType, uint x, uint y)
        {
            switch (packageType)
            {
                case CyPackageType.Perimeter4SideOuter:
                case CyPackageType.Perimeter4SideInner:
                case CyPackageType.Perimeter2SideOuter:
                case CyPackageType.Perimeter2SideInner:
                    return 2 * (int) (x + y);
                case CyPackageType.Grid:
                    return (int) (x*y);
            }
            return 0;
        }

        /// <summary>
        /// Sides of unequal length need the explicit winding below; equal sides, two-sided inner
        /// packages and grids use the base class's even split.
        /// </summary>
        protected override CyPinLocation GetPinSide(int pinNumber, int pinCount)
        {
            // When the x and y are equal, the module package is the same as the corresponding normal package
            if (XPins == YPins || PackageType == CyPackageType.Perimeter2SideInner || PackageType == CyPackageType.Grid)
            {
                return base.GetPinSide(pinNumber, pinCount);
            }

            // Like regular packages, the module package is "wound" counter clockwise with pin 1 at the upper left side.
            if (pinNumber <= YPins)
                return CyPinLocation.WEST;
            
            // Walking X 3, Y 5: pins 1 to 5 are WEST, 6 to 8 SOUTH, 9 to 13 EAST and 14 to 16
            // NORTH.
            if (pinNumber <= YPins + XPins)
                return CyPinLocation.SOUTH;
            
            if (pinNumber <= YPins + XPins + YPins)
                return CyPinLocation.EAST;
            
            if (pinNumber <= 2 * (YPins + XPins))
                return CyPinLocation.NORTH;

            // Any number beyond twice X plus Y has no side.
            return CyPinLocation.NONE;
        }
        #endregion

        #region Helper classes
        /// <summary>
        /// Plain record of one pin from the module XML: its name, its ID and the IDs of the base
        /// package pins it stands for; an empty ID list makes it a no-connect.
        /// </summary>
        [DebuggerDisplay("{Name}")]
        internal class CyDcModulePin
        {
            public readonly string Name;
            public readonly string ID;
            public readonly IList<string> InnerPinIds;

            public CyDcModulePin(string name, string id, IList<string> innerPinIds)
            {
                Name = name;
                ID = id;
                InnerPinIds = innerPinIds;
            }
        }

        /// <summary>
        /// Adds the position an external pin takes on the outside package, which becomes its pin
        /// number.
        /// </summary>
        internal class CyDcModuleExternalPin : CyDcModulePin
        {
            public readonly uint PinPosition;

            public CyDcModuleExternalPin(string name, string id, uint pinPosition, IList<string> innerPinIds)
                : base(name, id, innerPinIds)
            {
                PinPosition = pinPosition;
            }
        }
        #endregion
    }
}
