using System.Configuration;
using NorleNo.Common.Base;
using NorleNo.JalneMex;

namespace NorleNo.Common.Debugger.Properties
{
    /// <summary>
    /// The debugger's general options (Tools > Options), persisted per user through
    /// CyLocalFileSettingsProvider. The property names are the setting names that
    /// GarneZaGeneralOptionsControl resets. The views of values take their radix from it, and
    /// follow its PropertyChanged.
    /// </summary>
    [SettingsProvider(typeof(CyLocalFileSettingsProvider))]
    public sealed class GarneZaSettings : CyApplicationSettingsBase, ICyRadixPreference
    {
        /// <summary>Source files are read-only while a debug session runs.</summary>
        [UserScopedSetting]
        [DefaultSettingValue("false")]
        public bool SourceMatch
        {
            get { return (bool)this["SourceMatch"]; }
            set { this["SourceMatch"] = value; }
        }

        /// <summary>Ask before all breakpoints are deleted.</summary>
        [UserScopedSetting]
        [DefaultSettingValue("true")]
        public bool DeleteAll
        {
            get { return (bool)this["DeleteAll"]; }
            set { this["DeleteAll"] = value; }
        }

        /// <summary>How many children of a variable are expanded in the variable windows.</summary>
        [UserScopedSetting]
        [DefaultSettingValue("100")]
        public int ExpandChildren
        {
            get { return (int)this["ExpandChildren"]; }
            set { this["ExpandChildren"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("MAIN")]
        public CyRunDebugTill RunTo
        {
            get { return (CyRunDebugTill)this["RunTo"]; }
            set { this["RunTo"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("ON_FIRST")]
        public CySwBreakpointWarnLevel BreakpointWarnings
        {
            get { return (CySwBreakpointWarnLevel)this["BreakpointWarnings"]; }
            set { this["BreakpointWarnings"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("Hex")]
        public CyAutoDbgRadix DefaultRadix
        {
            get { return (CyAutoDbgRadix)this["DefaultRadix"]; }
            set { this["DefaultRadix"] = value; }
        }

        public string DefaultRadixName
        {
            get
            {
                switch (DefaultRadix)
                {
                    case CyAutoDbgRadix.Bin:
                        return cydebugviewmsg.generic_menu_bin;
                    case CyAutoDbgRadix.Oct:
                        return cydebugviewmsg.generic_menu_oct;
                    case CyAutoDbgRadix.Dec:
                        return cydebugviewmsg.generic_menu_dec;
                    default:
                        return cydebugviewmsg.generic_menu_hex;
                }
            }
        }

        [UserScopedSetting]
        [DefaultSettingValue("true")]
        public bool AutoResetAfterProgram
        {
            get { return (bool)this["AutoResetAfterProgram"]; }
            set { this["AutoResetAfterProgram"] = value; }
        }

        /// <summary>Registers that clear when read are kept from being read by the debugger.</summary>
        [UserScopedSetting]
        [DefaultSettingValue("true")]
        public bool DisableClearOnRead
        {
            get { return (bool)this["DisableClearOnRead"]; }
            set { this["DisableClearOnRead"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("false")]
        public bool AutoOpenDisassembly
        {
            get { return (bool)this["AutoOpenDisassembly"]; }
            set { this["AutoOpenDisassembly"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("false")]
        public bool AllowDebugIfBuildFailed
        {
            get { return (bool)this["AllowDebugIfBuildFailed"]; }
            set { this["AllowDebugIfBuildFailed"] = value; }
        }
    }
}
