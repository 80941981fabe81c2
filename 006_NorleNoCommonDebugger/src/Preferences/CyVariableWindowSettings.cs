using NorleNo.Common.Base;

namespace NorleNo.Common.Debugger.Preferences
{
    /// <summary>
    /// Base of the settings of a variable window; each window keeps its settings under its
    /// preference group.
    /// </summary>
    public abstract class CyVariableWindowSettings : CyApplicationSettingsBase
    {
        protected CyVariableWindowSettings(string group)
        {
            SettingsKey = group;
        }
    }
}
