/*
 * Holds the IP blocks of one die, keyed by block type, each with a version, a hardware count and
 * string parameters. Instances come from resource counts through CreateFromResources or from a
 * schema-validated XML file through LoadIpBlockInfo. LoadIpBlockInfo walks the document with a
 * forward-only XmlReader and hands each IpBlock element to LoadIpBlock, which in turn hands
 * Parameters to LoadParameters. CopyForDevice then builds a device-level CyDcIpBlockInfo from the
 * same block dictionary.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Catalog
{
    internal class CyDcIpBlockInfoDie
    {
        /// <summary>
        /// Shared instance with no blocks.
        /// </summary>
        public static readonly CyDcIpBlockInfoDie EMPTY =
            new CyDcIpBlockInfoDie(new Dictionary<string, CyIPBlockDie>());

        /// <summary>
        /// Immutable fields for one block type. The Parameters dictionary itself can still be
        /// changed by whoever holds it.
        /// </summary>
        internal class CyIPBlockDie
        {
            internal readonly string IPType;
            internal readonly int Version;
            internal readonly int HwCount;
            internal readonly IDictionary<string, string> Parameters;

            internal CyIPBlockDie(string ipType, int version, int hwCount, IDictionary<string, string> parameters)
            {
                IPType = ipType;
                Version = version;
                HwCount = hwCount;
                Parameters = parameters;
            }
        }

        private IDictionary<string, CyIPBlockDie> m_ipBlocks;

        private CyDcIpBlockInfoDie(IDictionary<string, CyIPBlockDie> ipBlocks)
        {
            this.m_ipBlocks = ipBlocks;
        }

        /// <summary>
        /// Passes this die's block dictionary and the device to the CyDcIpBlockInfo constructor.
        /// </summary>
        public CyDcIpBlockInfo CopyForDevice(ICyDcDevice device)
        {
            return new CyDcIpBlockInfo(device, this.m_ipBlocks);
        }

        /// <summary>
        /// Every block gets coreVersion as its version, its count as the hardware count, and no
        /// parameters. A repeated type makes Dictionary.Add throw.
        /// </summary>
        internal static CyDcIpBlockInfoDie CreateFromResources(IEnumerable<KeyValuePair<string, uint>> blocks, uint coreVersion)
        {
            IDictionary<string, CyIPBlockDie> dict = new Dictionary<string, CyIPBlockDie>();
            foreach (var block in blocks)
            {
                var type = block.Key;
                var version = (int)coreVersion;
                var hwCount = (int)block.Value;
                var parameters = new Dictionary<string, string>();
                dict.Add(type, new CyIPBlockDie(type, version, hwCount, parameters));
            }
            return new CyDcIpBlockInfoDie(dict);
        }

        /// <summary>
        /// The reader validates against the schema file in the install location. A read error from
        /// CyDataFile is returned as an error result. Any exception, including a parse error, a
        /// validation error or a number error, is reported to the message manager and returned as
        /// an error result instead of propagating.
        /// </summary>
        internal static CyRsltOrErr<CyDcIpBlockInfoDie> LoadIpBlockInfo(string path)
        {
            var ipBlocks = new Dictionary<string, CyIPBlockDie>();

            var schemaSet = new XmlSchemaSet();
            schemaSet.Add("http://vendor.example/xsd/cydevipblocks_v1", Path.Combine(CyApp.GetCurrentApp().InstallLocation, "dtd/cydevipblocks_v1.xsd"));

            var settings = new XmlReaderSettings();
            settings.ValidationType = ValidationType.Schema;
            settings.Schemas = schemaSet;

            try
            {
                CyErr err;
                using (var stream = CyDataFile.ReadFile(path, out err))
                {
                    if (err.IsNotOk)
                    {
                        return new CyRsltOrErr<CyDcIpBlockInfoDie>(err);
                    }

                    using (var rdr = XmlReader.Create(stream, settings))
                    {
                        // IpBlocks is stepped into so its children get visited. IpBlock is
                        // consumed by LoadIpBlock. Any other element is skipped along with its
                        // whole subtree.
                        while (!rdr.EOF)
                        {
                            if (rdr.NodeType == XmlNodeType.Element)
                            {
                                if (rdr.Name == "IpBlocks")
                                {
                                    rdr.Read();
                                }
                                else if (rdr.Name == "IpBlock")
                                {
                                    LoadIpBlock(rdr, ipBlocks);
                                }
                                else
                                {
                                    rdr.Skip();
                                }
                            }
                            else
                            {
                                rdr.Read();
                            }
                        }
                    }
                }
                return new CyRsltOrErr<CyDcIpBlockInfoDie>(new CyDcIpBlockInfoDie(ipBlocks));
            }
            catch (Exception ex)
            {
                var app = CyApp.GetCurrentApp();
                bse.InternalError(app.MessageManager, app.ExecutableName, ex.Message);
                app.MessageManager.WriteLine(ex.ToString());
                return new CyRsltOrErr<CyDcIpBlockInfoDie>(ex);
            }
        }

        /// <summary>
        /// The attributes must be read while the reader is still on the IpBlock start tag. A
        /// missing or non-numeric Version or Count makes int.Parse throw, and a repeated Type makes
        /// Add throw. The caller catches both.
        /// </summary>
        private static void LoadIpBlock(XmlReader rdr, IDictionary<string, CyIPBlockDie> ipBlocks)
        {
            var format = System.Globalization.NumberFormatInfo.InvariantInfo;

            var ipType = rdr.GetAttribute("Type");
            var version = int.Parse(rdr.GetAttribute("Version"), format);
            var hwCount = int.Parse(rdr.GetAttribute("Count"), format);
            var parameters = new Dictionary<string, string>();
            // An empty element has no children, so one Read moves past it.
            if (rdr.IsEmptyElement)
            {
                rdr.Read();
            }
            else
            {
                rdr.Read();
                while (rdr.NodeType != XmlNodeType.EndElement)
                {
                    if (rdr.NodeType == XmlNodeType.Element)
                    {
                        if (rdr.Name == "Parameters")
                        {
                            LoadParameters(rdr, parameters);
                        }
                        else
                        {
                            rdr.Skip();
                        }
                    }
                    else
                    {
                        rdr.Read();
                    }
                }
            }
            ipBlocks.Add(ipType, new CyIPBlockDie(ipType, version, hwCount, parameters));
        }

        /// <summary>
        /// Each Parameter needs both a Name and a Value attribute; if either is missing, that
        /// Parameter is ignored. A repeated Name overwrites the earlier value.
        /// </summary>
        private static void LoadParameters(XmlReader rdr, IDictionary<string, string> parameters)
        {
            if (rdr.IsEmptyElement)
            {
                rdr.Read();
                return;
            }
            rdr.Read();
            while (rdr.NodeType != XmlNodeType.EndElement)
            {
                if (rdr.NodeType == XmlNodeType.Element)
                {
                    if (rdr.Name == "Parameter")
                    {
                        string key = rdr.GetAttribute("Name");
                        string value = rdr.GetAttribute("Value");
                        if (key != null && value != null)
                        {
                            parameters[key] = value;
                        }
                    }
                    // Skip moves past every child element, whether or not it was a usable
                    // Parameter, so the loop always advances.
                    rdr.Skip();
                }
                else
                {
                    rdr.Read();
                }
            }
        }
    }
}
