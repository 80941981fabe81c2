/*
 * Settings for the globals variable window: the constructor passes the globals preference group to
 * the base class, and CyLocalFileSettingsProvider stores the values.
 */
using NorleNo.Common.Debugger.Preferences;
using NorleNo.Common.Base;
using System.Configuration;

namespace NorleNo.Common.Debugger.Properties
{
    [SettingsProvider(typeof(CyLocalFileSettingsProvider))]
    public sealed class CyGlobalsWindowSettings : CyVariableWindowSettings
    {
        public CyGlobalsWindowSettings()
            :base(cypreferencemsg.preference_group_globals)
        {

        }
    }
}
