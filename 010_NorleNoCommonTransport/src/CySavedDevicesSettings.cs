using System.Collections.Generic;
using System.Configuration;
using NorleNo.Common.Base;

namespace NorleNo.Common.Transport
{
    /// <summary>
    /// The user-defined devices, kept in the settings file as XML; null until one is saved.
    /// </summary>
    [SettingsProvider(typeof(CyLocalFileSettingsProvider))]
    public sealed class CySavedDevicesSettings : CyApplicationSettingsBase
    {
        [UserScopedSetting()]
        [SettingsSerializeAs(SettingsSerializeAs.Xml)]
        public List<CySavedDevice> SavedDevices
        {
            get { return (List<CySavedDevice>)this["SavedDevices"]; }
            set { this["SavedDevices"] = value; }
        }
    }
}
