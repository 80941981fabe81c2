/*
 * Loads default filter pairs and default component groups from an XML data file, optionally
 * checking the file against a schema first, and lets callers narrow the component groups by one
 * key/value attribute. Load returns either an instance or an error and never throws.
 * FilterDefaultCompsByAttribute changes DefaultComponents in place on the loaded instance.
 */
using NorleNo.Common.Base;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;

namespace NorleNo.Common.Db.DeviceDb.Catalog
{
    public class CyPdscDefaults
    {
        public const string ATTRIBUTE_VALUE_STARTUP = "Startup";
        public const string ATTRIBUTE_KEY_CGROUP = "Cgroup";

        /// <summary>
        /// Ordered key/value pairs. The same key may appear more than once.
        /// </summary>
        public readonly List<KeyValuePair<string, string>> DefaultFilters;
        /// <summary>
        /// Each entry is one group of key/value attributes. Groups with no valid entries are never
        /// added.
        /// </summary>
        public readonly List<Dictionary<string, string>> DefaultComponents;

        private CyPdscDefaults(List<KeyValuePair<string, string>> defaultFilters, List<Dictionary<string, string>> defaultComponents)
        {
            DefaultFilters = defaultFilters;
            DefaultComponents = defaultComponents;
        }

        /// <summary>
        /// Loads an instance of this class from the specified file.
        /// </summary>
        /// <param name="file"></param>
        /// <returns>An instance of this class on success; an error otherwise.</returns>
        public static CyRsltOrErr<CyPdscDefaults> Load(string file)
        {
            // Any exception, including ones from Dictionary.Add on a repeated key within a group,
            // is returned as an error result.
            try
            {
                // scope to dispose of file stream/lock
                using (Stream pdscConfigDataFile = CyDcDeviceParams.OpenCyDataFileStream(file))
                {
                    XmlDocument doc = new XmlDocument();
                    // With no resolver, external DTDs and entities are not fetched while loading.
                    doc.XmlResolver = null;
                    doc.Load(pdscConfigDataFile);

                    // Validate file against schema
                    if (CyApp.Current != null)
                    {
                        StringBuilder validationErrMsg = new StringBuilder();
                        string schemaFile = Path.Combine(CyApp.Current.InstallLocation, @"dtd\cypdscdefaults.xsd");
                        // Schema validation only runs when an application instance exists.
                        // Problems are collected by the handler instead of being thrown, and any
                        // collected message turns the result into an error.
                        doc.Schemas.Add("http://galdenia.com/xsd/PdscDefaults", schemaFile);
                        doc.Validate((object s, System.Xml.Schema.ValidationEventArgs e) =>
                        {
                            validationErrMsg.Append("Validation error: " + e.Message);
                        });

                        if (validationErrMsg.Length > 0)
                        {
                            return new CyRsltOrErr<CyPdscDefaults>(new CyErr(validationErrMsg.ToString()));
                        }
                    }

                    List<KeyValuePair<string, string>> defaultFilters = new List<KeyValuePair<string, string>>();
                    List<Dictionary<string, string>> defaultComponents = new List<Dictionary<string, string>>();

                    // Only element children are walked, which skips the XML declaration and
                    // comments, so in practice this descends into the root element.
                    foreach (XmlNode childNode in doc.ChildNodes)
                    {
                        if (childNode is XmlElement)
                        {
                            // Loop over the first level of child nodes
                            foreach (XmlNode node in childNode.ChildNodes)
                            {
                                // <defaultFilters>
                                if (node.Name == "defaultFilters")
                                {
                                    foreach (XmlNode n in node.ChildNodes)
                                    {
                                        if (n is XmlElement)
                                        {
                                            XmlAttribute keyAttribute = n.Attributes["key"];
                                            XmlAttribute valueAttribute = n.Attributes["value"];

                                            // Entries missing either the key or the value
                                            // attribute are skipped without an error.
                                            if (keyAttribute != null && valueAttribute != null)
                                            {
                                                defaultFilters.Add(new KeyValuePair<string,string>(keyAttribute.Value, valueAttribute.Value));
                                            }
                                        }
                                    }
                                }
                                // <defaultComponents>
                                else if (node.Name == "defaultComponents")
                                {
                                    foreach (XmlNode n in node.ChildNodes)
                                    {
                                        if (n is XmlElement)
                                        {
                                            // Each child element of defaultComponents becomes one
                                            // dictionary built from its own children's key/value
                                            // attributes.
                                            Dictionary<string, string> group = new Dictionary<string, string>();
                                            foreach (XmlNode c in n.ChildNodes)
                                            {
                                                if (c is XmlElement)
                                                {
                                                    XmlAttribute keyAttribute = c.Attributes["key"];
                                                    XmlAttribute valueAttribute = c.Attributes["value"];

                                                    if (keyAttribute != null && valueAttribute != null)
                                                    {
                                                        // A key repeated inside one group throws, and this
                                                        // fails the whole load.
                                                        group.Add(keyAttribute.Value, valueAttribute.Value);
                                                    }
                                                }
                                            }
                                            if (group.Count > 0)
                                            {
                                                defaultComponents.Add(group);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    return new CyRsltOrErr<CyPdscDefaults>(new CyPdscDefaults(defaultFilters, defaultComponents));
                }
            }
            catch (Exception exc)
            {
                return new CyRsltOrErr<CyPdscDefaults>(new CyErr(exc));
            }
        }

        /// <summary>
        /// Removes entries in DefaultComponents that do not contain the specified attribute with its value.
        /// </summary>
        /// <param name="attribute"></param>
        public void FilterDefaultCompsByAttribute(KeyValuePair<string, string> attribute)
        {
            // Keeps only groups whose value for the key exactly equals the given value, compared
            // case-sensitively. For example, with (Cgroup, Startup), a group {Cgroup=Startup}
            // stays, while {Cgroup=startup} and groups without Cgroup are removed.
            DefaultComponents.RemoveAll((item) =>
            {
                return !item.ContainsKey(attribute.Key) || item[attribute.Key] != attribute.Value;
            });
        }
    }
}
