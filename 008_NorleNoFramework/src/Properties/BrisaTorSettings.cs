/*
 * Holds per-user settings, persisted through CyLocalFileSettingsProvider: dock layouts, toolbar
 * layouts and custom colors. On construction, UpgradeRequired, which defaults to true, triggers a
 * single Upgrade from an earlier settings version. Toolbar layouts have a V2 and a V3 slot. Reads
 * prefer V3 and fall back to V2, and the V2 fallback has obsolete button commands stripped. Writes
 * go only to V3, so the V2 data stops being read once a V3 value exists.
 */
using System;
using NorleNo.Common.Base;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Xml;
using NorleNo.Common;

namespace NorleNo.Framework.Properties
{
    //Make settings file per user.
    [SettingsProvider(typeof(CyLocalFileSettingsProvider))]
    public sealed class BrisaTorSettings : CyApplicationSettingsBase
    {
        /// <summary>
        /// Assembly-qualified type name matched against a Command element's Type attribute.
        /// </summary>
        private const string ButtonCommandTypeName = "NorleNo.Framework.CyButtonCommand, BrisaTor";

        public BrisaTorSettings()
        {
            // A new store reports the default true, so Upgrade copies values from the earlier
            // version once before the flag is cleared.
            if (this.UpgradeRequired)
            {
                this.Upgrade();
                this.UpgradeRequired = false;
            }
        }

        [UserScopedSetting]
        [DefaultSettingValue("true")]
        public bool UpgradeRequired
        {
            get { return (bool)this["UpgradeRequired"]; }
            set { this["UpgradeRequired"] = value; }
        }

        /// <summary>
        /// A null default means callers get null until a layout has been stored.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue(null)]
        public string[] DockLayoutKeys
        {
            get { return (string[])this["DockLayoutKeys"]; }
            set { this["DockLayoutKeys"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue(null)]
        public XmlDocument[] DockLayoutValues
        {
            get { return (XmlDocument[])this["DockLayoutValues"]; }
            set { this["DockLayoutValues"] = value; }
        }

        /// <summary>
        /// Hidden from the editor; read only as the fallback for BarLayoutKeys.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [UserScopedSetting]
        [DefaultSettingValue(null)]
        public string[] BarLayoutKeys_V2
        {
            get { return (string[])this["BarLayoutKeys_V2"]; }
            set { this["BarLayoutKeys_V2"] = value; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [UserScopedSetting]
        [DefaultSettingValue(null)]
        public XmlDocument[] BarLayoutValues_V2
        {
            get { return (XmlDocument[])this["BarLayoutValues_V2"]; }
            set { this["BarLayoutValues_V2"] = value; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [UserScopedSetting]
        [DefaultSettingValue(null)]
        public string[] BarLayoutKeys_V3
        {
            get { return (string[])this["BarLayoutKeys_V3"]; }
            set { this["BarLayoutKeys_V3"] = value; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [UserScopedSetting]
        [DefaultSettingValue(null)]
        public XmlDocument[] BarLayoutValues_V3
        {
            get { return (XmlDocument[])this["BarLayoutValues_V3"]; }
            set { this["BarLayoutValues_V3"] = value; }
        }

        /// <summary>
        /// Returns V3 keys if present and V2 otherwise; the setter writes V3 only.
        /// </summary>
        public string[] BarLayoutKeys
        {
            get
            {
                return BarLayoutKeys_V3 ?? BarLayoutKeys_V2;
            }
            set
            {
                BarLayoutKeys_V3 = value;
            }
        }

        public XmlDocument[] BarLayoutValues
        {
            get
            {
                // A non-null V3 array is returned as is, without any command filtering.
                XmlDocument[] layouts = BarLayoutValues_V3;
                if (layouts != null)
                    return layouts;

                XmlDocument[] oldLayouts = BarLayoutValues_V2;
                if (oldLayouts == null)
                    return null;

                /* Drop commands that older layouts hold but that no longer belong there. */
                List<XmlNode> obsoleteCommands = new List<XmlNode>();
                // Null documents are skipped. Each document and each command has its own catch, so
                // a malformed entry, for instance one missing an attribute, is left in place
                // without stopping the scan.
                foreach (XmlDocument layout in oldLayouts)
                {
                    if (layout == null)
                        continue;
                    try
                    {
                        XmlNodeList commands = layout.GetElementsByTagName("Command");
                        for (int i = 0; commands != null && i < commands.Count; i++)
                        {
                            try
                            {
                                XmlNode command = commands[i];
                                // A missing Type, Category or Name attribute throws on .Value, and
                                // the inner catch swallows it.
                                if (command.Attributes["Type"].Value == ButtonCommandTypeName &&
                                    IsObsoleteCommand(command.Attributes["Category"].Value, command.Attributes["Name"].Value))
                                {
                                    obsoleteCommands.Add(command);
                                }
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }

                // Removal waits until the scan is done, because GetElementsByTagName returns a
                // live list whose indices would shift if nodes were removed while it is being
                // iterated.
                foreach (XmlNode command in obsoleteCommands)
                {
                    try
                    {
                        command.ParentNode.RemoveChild(command);
                    }
                    catch (Exception)
                    {
                    }
                }
                // The cleaned V2 documents are returned, but they are not written to V3 here.
                return oldLayouts;
            }
            set
            {
                BarLayoutValues_V3 = value;
            }
        }

        /// <summary>
        /// Example: ("FileEdit", "GoBack") returns true; ("View", "Zoom In") and any other category
        /// return false.
        /// </summary>
        private static bool IsObsoleteCommand(string category, string name)
        {
            if (category == "View")
                return name == "Zoom Out";
            if (category == "FileEdit")
                return name == "GoBack" || name == "GoForward" || name == "FindAllReferences";
            return false;
        }

        /// <summary>
        /// The default is an XML-serialized array of sixteen ints, which the settings framework
        /// deserializes to int[].
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("<?xml version=\"1.0\" encoding=\"utf-8\"?><ArrayOfInt xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\"><int>14474460</int><int>8454143</int><int>15453831</int><int>9498256</int><int>11394815</int><int>13353215</int><int>16777215</int><int>16777215</int><int>16777215</int><int>16777215</int><int>16777215</int><int>16777215</int><int>16777215</int><int>16777215</int><int>16777215</int><int>16777215</int></ArrayOfInt>")]
        public int[] CustomColors
        {
            get { return (int[])this["CustomColors"]; }
            set { this["CustomColors"] = value; }
        }
    }
}
