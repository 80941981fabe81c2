/*
 * Holds two per-user find and replace flags, both true by default and stored through
 * CyLocalFileSettingsProvider; each property reads and writes the base class's indexer under a key
 * equal to its own name.
 */
using System.Configuration;
using NorleNo.Common.Base;

namespace NorleNo.Framework.FindReplace
{
    /// <summary>
    /// Settings of find and replace, shown on its options page.
    /// </summary>
    [SettingsProvider(typeof(CyLocalFileSettingsProvider))]
    public sealed class CyFindReplaceSettings : CyApplicationSettingsBase
    {
        [UserScopedSetting]
        [DefaultSettingValue("true")]
        public bool ShowInfoMessages
        {
            // The key string must match the property name exactly, and the cast assumes the stored
            // value is a bool.
            get { return (bool)this["ShowInfoMessages"]; }
            set { this["ShowInfoMessages"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("true")]
        public bool PopulateFindWhat
        {
            get { return (bool)this["PopulateFindWhat"]; }
            set { this["PopulateFindWhat"] = value; }
        }
    }
}
