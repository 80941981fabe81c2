using System.Configuration;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Base of the program's settings classes.
    /// </summary>
    public abstract class CyApplicationSettingsBase : ApplicationSettingsBase
    {
        /// <summary>
        /// Puts the named settings back to their default values.
        /// </summary>
        public void ResetSetting(params string[] names)
        {
            foreach (string name in names)
            {
                SettingsProperty property = Properties[name];
                this[name] = new SettingsPropertyValue(property) { SerializedValue = property.DefaultValue, Deserialized = false }.PropertyValue;
            }
        }
    }
}
