/*
 * Stores each settings group as a flat XML file of root children, one element per setting.
 * GetPropertyValues reads the file named after the context's group and fills in the values it
 * finds. SetPropertyValues rebuilds the whole document from the values that have a serialized
 * form. The two calls share only the path derived from the context, so each save replaces
 * everything written before for that group.
 */
using System;
using System.Collections.Specialized;
using System.Configuration;
using System.IO;
using System.Xml;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Keeps each settings class in its own XML file in the user's application data folder
    /// (NorleNo/&lt;settings class&gt;.xml); settings not in the file take their defaults.
    /// </summary>
    public class CyLocalFileSettingsProvider : SettingsProvider
    {
        public override string ApplicationName { get; set; }

        public override void Initialize(string name, NameValueCollection config)
        {
            // Falls back to a fixed provider name when none is given, because the base Initialize
            // requires a name.
            base.Initialize(name ?? "CyLocalFileSettingsProvider", config);
        }

        /// <summary>
        /// Folder of the settings files.
        /// </summary>
        public static string SettingsFolder
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "NorleNo"); }
        }

        private static string GetPath(SettingsContext context)
        {
            // The file name is the context's "GroupName" entry plus ".xml", e.g. group "UserPrefs"
            // gives the folder above joined with "UserPrefs.xml".
            return Path.Combine(SettingsFolder, (string)context["GroupName"] + ".xml");
        }

        public override SettingsPropertyValueCollection GetPropertyValues(SettingsContext context, SettingsPropertyCollection properties)
        {
            XmlDocument doc = new XmlDocument();
            string path = GetPath(context);
            // A missing file leaves the document without a root element, which the lookup below
            // treats as no stored values.
            if (File.Exists(path))
            {
                doc.Load(path);
            }
            SettingsPropertyValueCollection values = new SettingsPropertyValueCollection();
            foreach (SettingsProperty property in properties)
            {
                SettingsPropertyValue value = new SettingsPropertyValue(property);
                // Only direct children of the root whose name equals the property name count; a
                // property without one keeps no serialized value, so the settings base falls back
                // to its default.
                XmlElement element = doc.DocumentElement == null ? null : doc.DocumentElement[property.Name];
                if (element != null)
                {
                    value.SerializedValue = element.InnerText;
                    // A value just read from disk is not an edit, so it is marked clean.
                    value.IsDirty = false;
                }
                values.Add(value);
            }
            return values;
        }

        public override void SetPropertyValues(SettingsContext context, SettingsPropertyValueCollection values)
        {
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement("Settings");
            doc.AppendChild(root);
            foreach (SettingsPropertyValue value in values)
            {
                object serialized = value.SerializedValue;
                // Values without a serialized form are left out, so the next load returns their
                // defaults.
                if (serialized != null)
                {
                    XmlElement element = doc.CreateElement(value.Name);
                    // Byte arrays are written as Base64 text; every other serialized value through
                    // ToString.
                    element.InnerText = serialized is byte[] ? Convert.ToBase64String((byte[])serialized) : serialized.ToString();
                    root.AppendChild(element);
                }
            }
            // Creates the folder on the first save; an existing folder is left as it is.
            Directory.CreateDirectory(SettingsFolder);
            doc.Save(GetPath(context));
        }
    }
}
