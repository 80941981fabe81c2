/*
 * Builds the device catalog in two stages: it reads the hardware tree (architectures and their
 * dies) and the marketing tree (families and their series) from one XML file, then loads device
 * rows from comma-separated *.cydata files and ties each row to a die and a series by name.
 * LoadCatalog drives the order: command-line options first, then the XML, then name lookups for
 * dies and series, then device data from an optional command-line directory followed by the
 * directory named in the XML. The attribute helpers at the bottom are shared by every XML step.
 * The only static state is a lazily built status lookup and a fixed set of excluded columns.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using System.Xml;

namespace NorleNo.Common.Db.DeviceDb.Catalog
{
    static internal class CyDcDeviceLoader
    {
        #region XML Constants
        private const string XML_NODE_CATALOG = "DeviceCatalog";
        private const string XML_NODE_HARDWARE = "Hardware";
        private const string XML_NODE_ARCHITECTURE = "Architecture";
        private const string XML_NODE_BASEDIE = "BaseDie";
        private const string XML_NODE_MARKETING = "Marketing";
        private const string XML_NODE_FAMILY = "Family";
        private const string XML_NODE_SERIES = "Series";

        private const string XML_ATTRIBUTE_NAME = "Name";
        private const string XML_ATTRIBUTE_LEGACY_NAME = "LegacyName";
        private const string XML_ATTRIBUTE_MEMBER_NAME = "MemberName";
        private const string XML_ATTRIBUTE_ARCH_MEMBER_NAME = "ArchMemberName";
        private const string XML_ATTRIBUTE_DEVICE_PATH = "DeviceFilePath";
        private const string XML_ATTRIBUTE_ARCH_DEF_PATH = "ArchDefFilePath";
        private const string XML_ATTRIBUTE_BLOCK_DIGRAM_PATH = "BlockDiagramPath";
        private const string XML_ATTRIBUTE_PROCESSOR = "Processor";
        private const string XML_ATTRIBUTE_ALLOW_USER_CUST = "AllowUserCustomization";
        private const string XML_ATTRIBUTE_DEFAULT_DEVICE = "DefaultDevice";
        private const string XML_ATTRIBUTE_COMP_WHITELIST = "ComponentWhiteList";
        private const string XML_ATTRIBUTE_SHY_AWAY = "ShyAwayFromShowingChildren";
        #endregion

        /// <summary>
        /// Built on the first call to GetDeviceStatus, then reused for every later call.
        /// </summary>
        private static IDictionary<string, CyDcDeviceStatus> DeviceStatusLookup;

        /// <summary>
        /// Columns that are not stored in a device's resource dictionary. The first four are passed
        /// to the CyDcDevice constructor as separate arguments, and ZZZ_INVALID marks header
        /// columns that did not match any enum name.
        /// </summary>
        static private ISet<CyDevCatRscs> m_excludedResources = new HashSet<CyDevCatRscs>
        {
            CyDevCatRscs.PARTAVAILABILITY,
            CyDevCatRscs.PARTNUMBER,
            CyDevCatRscs.DEVICEDIE,
            CyDevCatRscs.DEVICESERIES,
            CyDevCatRscs.ZZZ_INVALID
        };

        /// <summary>
        /// Returns the catalog. Device-file parse errors are reported through the message manager
        /// and do not stop the load, so the catalog can still come back with only some of its
        /// devices.
        /// </summary>
        public static CyDcCatalog LoadCatalog(string xmlRelativePath, string xmlSchemaRelativePath)
        {
            Dictionary<string, string> devDevIdOverrides = new Dictionary<string, string>();

            // Handle command line arguments
            CyApp currentApp = CyApp.GetCurrentApp();
            string[] args = currentApp.CommandLineArgs;
            string deviceDataPath = string.Empty;
            // The loop stops one short of the end, so a switch can always read the value after it
            // at args[i + 1].
            for (int i = 0; i < args.Length - 1; ++i)
            {
                // Expects a value of the form "PART=ID". It is only read in nightly, developer or
                // unit-test runs. In other runs, i is not advanced, so the value is checked as a
                // switch on the next pass.
                if (args[i] == "-.device")
                {
                    if (currentApp.IsNightlyBuild || CyApp.IsDeveloperBuild || currentApp.IsUnitTest)
                    {
                        ++i;
                        string[] mapping = args[i].Split('=');
                        // A value without '=' or with more than one '=' (for example "A=B=C") is
                        // skipped. Giving the same part number twice makes Add throw.
                        if (2 == mapping.Length)
                        {
                            devDevIdOverrides.Add(mapping[0], mapping[1]);
                        }
                    }
                }
                else if (args[i] == "-devices")
                {
                    // Consumes the next argument as a directory of extra device files. If the
                    // switch appears more than once, the last one wins.
                    deviceDataPath = args[++i];
                }
            }

            // Parse the XML
            XmlDocument doc = ReadXml(xmlRelativePath, xmlSchemaRelativePath);

            XmlNodeList listOfCatalogs = doc.GetElementsByTagName(XML_NODE_CATALOG);
            // Takes the first DeviceCatalog element. The Hardware and Marketing sections and the
            // device path attribute are all read from it.
            XmlElement deviceCat = (XmlElement)listOfCatalogs[0];

            XmlNode hardwareNode = deviceCat.SelectSingleNode(XML_NODE_HARDWARE);
            ICollection<CyDcArchitecture> architectures = LoadHardwareRepresentation(hardwareNode);

            XmlNode marketingNode = deviceCat.SelectSingleNode(XML_NODE_MARKETING);
            ICollection<CyDcMarketingFamily> families = LoadMarketingRepresentation(marketingNode);

            // Dies are looked up by name from device rows. A die name repeated anywhere in the
            // hardware tree, even under a different architecture, makes Add throw.
            Dictionary<string, CyDcHardwareDie> dies = new Dictionary<string, CyDcHardwareDie>();
            foreach (CyDcArchitecture architecture in architectures)
            {
                foreach (CyDcHardwareDie die in architecture.HardwareDies)
                {
                    dies.Add(die.Name, die);
                }
            }

            // Series names must also be unique across all families, for the same reason.
            Dictionary<string, CyDcMarketingSeries> seriesByName = new Dictionary<string, CyDcMarketingSeries>();
            foreach (CyDcMarketingFamily family in families)
            {
                foreach (CyDcMarketingSeries series in family.MarketingSeries)
                {
                    seriesByName.Add(series.Name, series);
                }
            }

            // The command-line directory is loaded first. The installed directory in the block
            // below is loaded after it in every case.
            if (!string.IsNullOrEmpty(deviceDataPath))
            {
                CyErr err = LoadDevices(deviceDataPath, devDevIdOverrides, dies, seriesByName);
                if (err.IsNotOk)
                {
                    ddb.DataFileParseError(currentApp.MessageManager, err.Message);
                }
            }
            {
                // The attribute is required and is resolved against the install location.
                string deviceElementFilePath = CyDcDeviceLoader.GetAttribute(deviceCat, XML_ATTRIBUTE_DEVICE_PATH);
                deviceElementFilePath = Path.Combine(CyApp.GetCurrentApp().InstallLocation, deviceElementFilePath);
                CyErr err = LoadDevices(deviceElementFilePath, devDevIdOverrides, dies, seriesByName);
                if (err.IsNotOk)
                {
                    ddb.DataFileParseError(currentApp.MessageManager, err.Message);
                }
            }
            return new CyDcCatalog(architectures, families);
        }

        /// <summary>
        /// Every child of the Hardware node is treated as an architecture and every grandchild as a
        /// die. This relies on ReadXml having dropped whitespace and comment nodes.
        /// </summary>
        private static ICollection<CyDcArchitecture> LoadHardwareRepresentation(XmlNode hardwareNode)
        {
            LinkedList<CyDcArchitecture> architectures = new LinkedList<CyDcArchitecture>();
            foreach (XmlNode node in hardwareNode.ChildNodes)
            {
                string architectureName = CyDcDeviceLoader.GetAttribute(node, XML_ATTRIBUTE_NAME);
                CyDcArchitecture architecture = new CyDcArchitecture(architectureName);
                foreach (XmlNode childNode in node.ChildNodes)
                {
                    // The returned die is not kept here. LoadCatalog later reaches the dies
                    // through architecture.HardwareDies.
                    BuildBaseDie(childNode, architecture);
                }
                architectures.AddLast(architecture);
            }
            return architectures;
        }

        /// <summary>
        /// Every child of the Marketing node becomes a family and every grandchild becomes a
        /// series. This follows the same element-only assumption as the hardware walk.
        /// </summary>
        private static ICollection<CyDcMarketingFamily> LoadMarketingRepresentation(XmlNode marketingNode)
        {
            LinkedList<CyDcMarketingFamily> families = new LinkedList<CyDcMarketingFamily>();
            foreach (XmlNode node in marketingNode.ChildNodes)
            {
                string familyName = CyDcDeviceLoader.GetAttribute(node, XML_ATTRIBUTE_NAME);
                // When LegacyName is missing, it falls back to the family name.
                string legacyName = (node.Attributes[XML_ATTRIBUTE_LEGACY_NAME] != null) ?
                    CyDcDeviceLoader.GetAttribute(node, XML_ATTRIBUTE_LEGACY_NAME) :
                    familyName;
                // Null when the family has no DefaultDevice attribute.
                string defaultDevice = CyDcDeviceLoader.GetAttribute(node, XML_ATTRIBUTE_DEFAULT_DEVICE, null);
                // When the attribute is missing, this defaults to false.
                bool shyAwayFromShowingChildren = (node.Attributes[XML_ATTRIBUTE_SHY_AWAY] != null) ?
                    CyDcDeviceLoader.GetBoolFromAttribute(node, XML_ATTRIBUTE_SHY_AWAY) :
                    false;
                CyDcMarketingFamily family = new CyDcMarketingFamily(familyName, legacyName, defaultDevice, shyAwayFromShowingChildren);
                foreach (XmlNode childNode in node.ChildNodes)
                {
                    BuildSeries(childNode, family);
                }
                families.AddLast(family);
            }
            return families;
        }

        public static CyDcHardwareDie BuildBaseDie(XmlNode node, CyDcArchitecture architecture)
        {
            // Name, MemberName, ArchMemberName, Processor and ArchDefFilePath are all read with
            // the required-attribute overload.
            string name = GetAttribute(node, XML_ATTRIBUTE_NAME);
            string memberName = GetAttribute(node, XML_ATTRIBUTE_MEMBER_NAME);
            string archMemberName = GetAttribute(node, XML_ATTRIBUTE_ARCH_MEMBER_NAME);
            // A processor name that does not exactly match an enum member becomes
            // default(CyDcProcessorType).
            CyDcProcessorType processorType = GetEnumFromAttribute<CyDcProcessorType>(node, XML_ATTRIBUTE_PROCESSOR);
            string archDefPath = GetAttribute(node, XML_ATTRIBUTE_ARCH_DEF_PATH);
            // An empty path gives CyDcMiscArch.EMPTY. Any other value is parsed from a file under
            // the install location.
            CyDcMiscArch miscArch = string.IsNullOrEmpty(archDefPath) ?
                CyDcMiscArch.EMPTY :
                CyDcMiscArch.Parse(Path.Combine(CyApp.Current.InstallLocation, archDefPath));

            return new CyDcHardwareDie(name, memberName, archMemberName, processorType, architecture, miscArch);
        }

        ///<summary>
        ///   This method accepts an XML node and builds and a series from the 
        ///   data stored in the node.  Note that the defaultDevice member is 
        ///   populated with the name of a hardware device.  It must be 
        ///   dereferienced into an actual device object before use.  This is 
        ///   because it's very difficult to do so consistently when loading 
        ///   device data.  Not all of the device data is read in the same pass 
        ///   as the family/series data so an additional pass must be made.  
        ///</summary>
        internal static CyDcMarketingSeries BuildSeries(XmlNode node, CyDcMarketingFamily family)
        {
            string name = GetAttribute(node, XML_ATTRIBUTE_NAME);
            string blockDiagramPath = GetAttribute(node, XML_ATTRIBUTE_BLOCK_DIGRAM_PATH);
            // The empty case is left as it is; without this check, Path.Combine would turn an
            // empty path into the install directory itself.
            if (!string.IsNullOrEmpty(blockDiagramPath))
            {
                blockDiagramPath = Path.Combine(CyApp.GetCurrentApp().InstallLocation, blockDiagramPath);
            }
            bool allowUserCustomization;
            // The attribute is optional, and customization is allowed when it is missing.
            if (!TryGetBoolFromAttribute(node, XML_ATTRIBUTE_ALLOW_USER_CUST, out allowUserCustomization))
            {
                allowUserCustomization = true; // default value
            }
            string defaultDevice = GetAttribute(node, XML_ATTRIBUTE_DEFAULT_DEVICE, null);
            // The whitelist defaults to an empty string, not null.
            string otherComponentWhitelistJson = GetAttribute(node, XML_ATTRIBUTE_COMP_WHITELIST, string.Empty);

            return new CyDcMarketingSeries(name, family, blockDiagramPath, defaultDevice, allowUserCustomization, otherComponentWhitelistJson);
        }

        /// <summary>
        /// Resolves the path against the install location and loads it into an XmlDocument. If
        /// resolving or opening fails, the document is returned without being loaded.
        /// </summary>
        private static XmlDocument ReadXml(string xmlRelativePath, string schemaRelativePath)
        {
            XmlDocument doc = new XmlDocument();
            CyApp currentApp = CyApp.GetCurrentApp();

            CyErr err;
            string resolvedDataFile = currentApp.PathUtil.CreateCanonical(xmlRelativePath, currentApp.InstallLocation, out err);

            if (err.IsOK)
            {
                using (Stream xmlStream = CyDataFile.ReadFile(resolvedDataFile, out err))
                {
                    if (err.IsOK)
                    {
                        bool validateXml = false;
                        // Whitespace and comments are ignored so that the ChildNodes walks in the
                        // Load methods only see elements.
                        XmlReaderSettings settings = new XmlReaderSettings()
                        {
                            IgnoreComments = true,
                            IgnoreWhitespace = true,
                            ValidationType = validateXml ? ValidationType.Schema : ValidationType.None
                        };

                        if (validateXml)
                        {
                            string schemaFileName = currentApp.PathUtil.CreateCanonical(schemaRelativePath, currentApp.InstallLocation, out err);

                            settings.Schemas.Add("", schemaFileName);
                        }

                        XmlReader xmlReader = XmlReader.Create(xmlStream, settings);
                        doc.Load(xmlReader);
                    }
                }
            }

            return doc;
        }

        /// <summary>
        /// Required-attribute form: it assumes the attribute exists on the node.
        /// </summary>
        internal static string GetAttribute(XmlNode node, string attributeName)
        {
            return node.Attributes[attributeName].InnerText;
        }

        /// <summary>
        /// Optional form: it returns defaultValue only when the attribute is absent. A present but
        /// empty attribute returns "".
        /// </summary>
        internal static string GetAttribute(XmlNode node, string attributeName, string defaultValue)
        {
            if (node.Attributes[attributeName] == null)
            {
                return defaultValue;
            }
            return node.Attributes[attributeName].InnerText;
        }

        /// <summary>
        /// Any value other than "true" in some casing gives false. For example, "True" gives true,
        /// while "yes" or "1" gives false.
        /// </summary>
        internal static bool GetBoolFromAttribute(XmlNode node, string attributeName)
        {
            string value = GetAttribute(node, attributeName);
            // case insentive comparison to allow 'true' or 'True'
            value = value.ToLower();
            return (value == true.ToString(CultureInfo.InvariantCulture).ToLower());
        }

        internal static bool TryGetBoolFromAttribute(XmlNode node, string attributeName, out bool value)
        {
            // Returns false, and sets value to false, when the node, its attribute collection or
            // the named attribute is missing. Otherwise it delegates to GetBoolFromAttribute.
            if (node != null && node.Attributes != null && node.Attributes[attributeName] != null)
            {
                value = GetBoolFromAttribute(node, attributeName);
                return true;
            }

            value = false;
            return false;
        }

        /// <summary>
        /// Matches the attribute text against each enum member's name, case-sensitively. If nothing
        /// matches, it falls through to default(T).
        /// </summary>
        internal static T GetEnumFromAttribute<T>(XmlNode node, string attributeName)
        {
            string value = GetAttribute(node, attributeName);
            foreach (var item in Enum.GetValues(typeof(T)))
            {
                if (item.ToString() == value)
                {
                    return (T)item;
                }
            }
            return default(T);
        }

        /// <summary>
        /// Loads every *.cydata file in the directory and stops at the first file error. Format, IO
        /// and access exceptions are turned into a CyErr prefixed with the directory path; a
        /// missing directory arrives as an IOException.
        /// </summary>
        private static CyErr LoadDevices(string path, IDictionary<string, string> idOverrides, IDictionary<string, CyDcHardwareDie> dies, IDictionary<string, CyDcMarketingSeries> series)
        {
            try
            {
                CyErr err = CyErr.Ok;

                System.String[] allfiles = Directory.GetFiles(path, "*.cydata");

                for (int fileIndex = 0; fileIndex < allfiles.Length && err.IsOk; ++fileIndex)
                {
                    string cySourcePath = allfiles[fileIndex];

                    // A file that fails to open ends the whole directory load with that error.
                    using (Stream devicesDataStream = CyDataFile.ReadFile(cySourcePath, out err))
                    {
                        if (err.IsNotOk)
                        {
                            return err;
                        }
                        StreamReader devicesData = new StreamReader(devicesDataStream);
                        using (devicesData)
                        // Column names in the file
                        {

                            // The first record is the header, and the column order it gives
                            // applies to every later row in the file.
                            IList<string> headerRecord = CyCsvFile.GetNextRecord(devicesData);
                            if (headerRecord == null)
                            {
                                return new CyErr(string.Format("\"{0}\": Header record missing", cySourcePath));
                            }
                            List<CyDevCatRscs> headerRscs = new List<CyDevCatRscs>(headerRecord.Count);
                            List<string> headerLocalNames = new List<string>(headerRecord.Count);
                            for (int i = 0; i < headerRecord.Count; ++i)
                            // Convert the column names into a generic enumeration that can be used as an index column UI name pairs in the tables themselves.
                            {
                                // Every column starts as ZZZ_INVALID with its raw header text as
                                // its name, so a column whose name fails to parse keeps both of
                                // these values.
                                headerRscs.Add(CyDevCatRscs.ZZZ_INVALID);
                                headerLocalNames.Add(headerRecord[i]);
                                try
                                {
                                    string name = headerRecord[i].ToUpperInvariant();
                                    // Enum.Parse throws ArgumentException for an unknown column
                                    // name. This leaves the column as ZZZ_INVALID, which is
                                    // excluded from device resources.
                                    headerRscs[i] = GetRscEnumVal(name);
                                    headerLocalNames[i] = Resource1.ResourceManager.GetString(name);
                                }
                                catch (ArgumentException)
                                {
                                    // Some columns in a device file aren't used as data comlumns.  There are for thier own purpose.  In these cases we just allow the ZZZ_INVALD
                                    // to be used as an index.  The snippet file uses some columns that don't normally exist in a device file.  It uses ANYTHING as a place holder
                                    // when the tagging engine is norally going to do a lookup on this device's data.  While we want to ignore ANYTHING in this snippet file, we
                                    // still want to report the problem to the user.
                                }
                            }
                            // This is -1 when the file has no REQUIRED_KITS column. In that case
                            // every row is loaded.
                            int requiredKits = headerRscs.IndexOf(CyDevCatRscs.REQUIRED_KITS);
                            IList<string> record;
                            while ((record = CyCsvFile.GetNextRecord(devicesData)) != null)
                            {
                                // A row is loaded when it names no kits (an empty value or "none"
                                // in any casing) or when any of its parsed device tags is
                                // unlocked. Other rows are skipped silently.
                                if (requiredKits == -1 || record[requiredKits].Length == 0 || String.Equals(record[requiredKits], "none", StringComparison.OrdinalIgnoreCase) || CyDcPlugin.AreAnyDeviceTagsUnlocked(CyDcPlugin.ParseDeviceTagResourceString(record[requiredKits])))
                                {
                                    LoadDevice(headerRscs, headerLocalNames, record, idOverrides, dies, series);
                                }
                            }
                        }
                    }
                }
                return err;
            }
            catch (FormatException formatExc)
            {
                return new CyErr(formatExc, @"""{0}"": {1}", path, formatExc.Message);
            }
            catch (IOException ioExc)
            {
                return new CyErr(ioExc, @"""{0}"": {1}", path, ioExc.Message);
            }
            catch (UnauthorizedAccessException upExc)
            {
                return new CyErr(upExc, @"""{0}"": {1}", path, upExc.Message);
            }
        }

        private static CyDevCatRscs GetRscEnumVal(string upperName)
        {
            return (CyDevCatRscs)Enum.Parse(typeof(CyDevCatRscs), upperName);
        }

        /// <summary>
        /// Builds one CyDcDevice from a row. It needs the part number, die, series and availability
        /// columns in the header, and the die and series names must already exist in the lookups
        /// built by LoadCatalog.
        /// </summary>
        private static CyDcDevice LoadDevice(IList<CyDevCatRscs> headerRscs, IList<string> headerLocalNames, IList<string> record, IDictionary<string, string> idOverrides, IDictionary<string, CyDcHardwareDie> dies, IDictionary<string, CyDcMarketingSeries> series)
        {
            int partNumIdx = headerRscs.IndexOf(CyDevCatRscs.PARTNUMBER);
            int dieIdx = headerRscs.IndexOf(CyDevCatRscs.DEVICEDIE);
            int seriesIdx = headerRscs.IndexOf(CyDevCatRscs.DEVICESERIES);
            int statusIdx = headerRscs.IndexOf(CyDevCatRscs.PARTAVAILABILITY);

            string partNum = record[partNumIdx];
            string die = record[dieIdx];
            string series1 = record[seriesIdx];
            CyDcDeviceStatus status = GetDeviceStatus(record[statusIdx]);

            Dictionary<CyDevCatRscs, CyDcResource> resources = new Dictionary<CyDevCatRscs, CyDcResource>();
            int numOfRes = headerRscs.Count;

            for (int i = 0; i < numOfRes; ++i)
            {
                // For SILICONID and JTAGID columns, a command-line override for this part number
                // replaces the value in the record itself before it is stored.
                if (headerRscs[i] == CyDevCatRscs.SILICONID || headerRscs[i] == CyDevCatRscs.JTAGID)
                {
                    if (idOverrides.ContainsKey(partNum))
                    {
                        record[i] = idOverrides[partNum];
                    }
                }
                // If the same recognized column appears twice in the header, Add throws here.
                if (!m_excludedResources.Contains(headerRscs[i]))
                {
                    resources.Add(headerRscs[i], new CyDcResource(headerLocalNames[i], record[i]));
                }
            }

            // An unknown die or series name makes the dictionary indexer throw.
            return new CyDcDevice(partNum, status, resources, dies[die], series[series1]);
        }

        /// <summary>
        /// Maps availability text to an enum value by member name, ignoring case. A name that
        /// matches no member throws KeyNotFoundException.
        /// </summary>
        private static CyDcDeviceStatus GetDeviceStatus(string name)
        {
            if (null == DeviceStatusLookup)
            {
                DeviceStatusLookup = new Dictionary<string, CyDcDeviceStatus>(StringComparer.OrdinalIgnoreCase);
                foreach (CyDcDeviceStatus status in Enum.GetValues(typeof(CyDcDeviceStatus)))
                {
                    DeviceStatusLookup.Add(status.ToString(), status);
                }
            }

            return DeviceStatusLookup[name];
        }
    }
}
