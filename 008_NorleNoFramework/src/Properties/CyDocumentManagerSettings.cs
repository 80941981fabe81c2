using System.Configuration;
using NorleNo.Common.Base;

namespace NorleNo.Framework.Properties
{
    /// <summary>
    /// Settings of the document tabs, shown on the Environment/General options page.
    /// </summary>
    [SettingsProvider(typeof(CyLocalFileSettingsProvider))]
    public sealed class CyDocumentManagerSettings : CyApplicationSettingsBase
    {
        /// <summary>
        /// Whether a right click on a document tab selects that tab.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("true")]
        public bool RightClickSelectPage
        {
            get { return (bool)this["RightClickSelectPage"]; }
            set { this["RightClickSelectPage"] = value; }
        }
    }
}
