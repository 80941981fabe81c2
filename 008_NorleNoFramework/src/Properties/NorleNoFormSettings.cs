using System.Configuration;
using System.Drawing;
using System.Windows.Forms;
using NorleNo.Common.Base;

namespace NorleNo.Framework.Properties
{
    /// <summary>
    /// Where the main window was: its normal bounds and its state; FreshStart is true until the
    /// first run has placed the window.
    /// </summary>
    [SettingsProvider(typeof(CyLocalFileSettingsProvider))]
    public sealed class NorleNoFormSettings : CyApplicationSettingsBase
    {
        [UserScopedSetting]
        [DefaultSettingValue("true")]
        public bool FreshStart
        {
            get { return (bool)this["FreshStart"]; }
            set { this["FreshStart"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("0, 0, 800, 600")]
        public Rectangle Bounds
        {
            get { return (Rectangle)this["Bounds"]; }
            set { this["Bounds"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("Normal")]
        public FormWindowState WindowState
        {
            get { return (FormWindowState)this["WindowState"]; }
            set { this["WindowState"] = value; }
        }
    }
}
