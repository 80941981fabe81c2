using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace NorleNo.Common.Db.DeviceDb.Catalog
{
    /// <summary>
    /// The data sheet entries of a device (URL_TRM, URL_TRM_REGISTERS, GENERAL_INFO), read from
    /// the data sheet file named by the device parameters: elements under the root named after
    /// the keys; other elements are skipped.
    /// </summary>
    public class CyDcDataSheetInfo
    {
        private readonly Dictionary<CyDcDataSheetRscs, string> m_values = new Dictionary<CyDcDataSheetRscs, string>();

        /// <summary>
        /// Null when the device names no data sheet file or the file cannot be read.
        /// </summary>
        internal static CyDcDataSheetInfo Parse(string file, ICyDcDevice device)
        {
            if (string.IsNullOrEmpty(file))
            {
                return null;
            }
            using (Stream s = CyDcDeviceParams.OpenCyDataFileStream(file))
            {
                if (s == null)
                {
                    return null;
                }
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(s);
                CyDcDataSheetInfo info = new CyDcDataSheetInfo();
                foreach (XmlNode n in doc.DocumentElement.ChildNodes)
                {
                    CyDcDataSheetRscs key;
                    if (n is XmlElement && Enum.TryParse(n.Name, out key))
                    {
                        info.m_values[key] = n.InnerText;
                    }
                }
                return info;
            }
        }
    }
}
