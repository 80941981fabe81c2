/*
 * Stores the font and color styles for debugger indicators (breakpoint, software breakpoint,
 * current line, current stack frame, stack element) as user-scoped settings kept by
 * CyLocalFileSettingsProvider, and exposes them through ICyFontColorSettings. Each style has a
 * typed property, a default string applied by DefaultSettingValue, and an entry in m_settings
 * giving its display text and enablement. Callers list styles through SettingKeys, read and write
 * them by key through the interface indexer, and rebuild a default with GetDefault. The
 * constructor fills m_settings and runs Upgrade once when UpgradeRequired is set.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using NorleNo.Framework.FontColor;
using NorleNo.Common.Base;
using NorleNo.Framework;
using NorleNo.Common.Debugger.Preferences;
using System.ComponentModel;

namespace NorleNo.Common.Debugger.Properties
{
    [SettingsProvider(typeof(CyLocalFileSettingsProvider))]
    public sealed class CyIndicatorSettings :  CyApplicationSettingsBase, ICyFontColorSettings  
    {
        /// <summary>
        /// Each key constant equals the name of its property, because the property getters, the
        /// interface indexer and m_settings all look a style up by this same string.
        /// </summary>
        private const String BREAKPOINT = "Breakpoint";
        /// <summary>
        /// Defaults are newline-separated field strings parsed by the CyFontColor type converter;
        /// GetDefault parses these same constants, so editing one changes both the attribute
        /// default and GetDefault.
        /// </summary>
        private const String BREAKPOINT_DEFAULT = "Microsoft Sans Serif\n8\nfalse\nWhite\nff963a46";
        private const String SOFTWARE_BREAKPOINT = "SoftwareBreakpoint";
        private const String SOFTWARE_BREAKPOINT_DEFAULT = "Microsoft Sans Serif\n8\nfalse\nWhite\nff37a54b";
        private const String CURRENT_LINE = "CurrentLine";
        private const String CURRENT_LINE_DEFAULT = "Microsoft Sans Serif\n8\nfalse\nBlack\nffffee62";
        private const String CURRENT_STACK = "CurrentStack";
        private const String CURRENT_STACK_DEFAULT = "Microsoft Sans Serif\n8\nfalse\nBlack\nffb4e4b4";
        private const String STACK_ELEMENT = "StackElement";
        private const String STACK_ELEMENT_DEFAULT = "Microsoft Sans Serif\n8\nfalse\nBlack\nffd4d4d4";
        
        
        /// <summary>
        /// Starts true in a fresh settings store; the constructor reads it to run Upgrade once and
        /// then sets it to false.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("true")]
        public bool UpgradeRequired
        {
            get { return (bool)this["UpgradeRequired"]; }
            set { this["UpgradeRequired"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue(BREAKPOINT_DEFAULT)]
        public CyFontColor Breakpoint
        {
            get { return (CyFontColor)this[BREAKPOINT]; }
            set { this[BREAKPOINT] = value; }
        }
        [UserScopedSetting]
        [DefaultSettingValue(SOFTWARE_BREAKPOINT_DEFAULT)]
        public CyFontColor SoftwareBreakpoint
        {
            get { return (CyFontColor)this[SOFTWARE_BREAKPOINT]; }
            set { this[SOFTWARE_BREAKPOINT] = value; }
        }
        [UserScopedSetting]
        [DefaultSettingValue(CURRENT_LINE_DEFAULT)]
        public CyFontColor CurrentLine
        {
            get { return (CyFontColor)this[CURRENT_LINE]; }
            set { this[CURRENT_LINE] = value; }
        }
        [UserScopedSetting]
        [DefaultSettingValue(CURRENT_STACK_DEFAULT)]
        public CyFontColor CurrentStack
        {
            get { return (CyFontColor)this[CURRENT_STACK]; }
            set { this[CURRENT_STACK] = value; }
        }
        [UserScopedSetting]
        [DefaultSettingValue(STACK_ELEMENT_DEFAULT)]
        public CyFontColor StackElement
        {
            get { return (CyFontColor)this[STACK_ELEMENT]; }
            set { this[STACK_ELEMENT] = value; }
        }

        /// <summary>
        /// Maps each style key to its localized display name (First) and enablement option
        /// (Second); SettingKeys reports these keys, so a style left out here is not listed through
        /// the interface.
        /// </summary>
        public CyDictionary<String, CyPair<String,CyFontColorGroup.EnablementOpts>> m_settings;

        public CyIndicatorSettings()
        {
            m_settings = new CyDictionary<string, CyPair<string, CyFontColorGroup.EnablementOpts>>();
            m_settings.Add(BREAKPOINT, new CyPair<string,CyFontColorGroup.EnablementOpts>(cypreferencemsg.indicator_breakpoint,CyFontColorGroup.EnablementOpts.ALL ));
            m_settings.Add(SOFTWARE_BREAKPOINT, new CyPair<string,CyFontColorGroup.EnablementOpts>(cypreferencemsg.indicator_breakpoint_sw,CyFontColorGroup.EnablementOpts.ALL ));
            m_settings.Add(CURRENT_LINE, new CyPair<string,CyFontColorGroup.EnablementOpts>(cypreferencemsg.indicator_current_line,CyFontColorGroup.EnablementOpts.ALL ));
            m_settings.Add(CURRENT_STACK, new CyPair<string,CyFontColorGroup.EnablementOpts>(cypreferencemsg.indicator_current_frame,CyFontColorGroup.EnablementOpts.ALL ));
            m_settings.Add(STACK_ELEMENT, new CyPair<string,CyFontColorGroup.EnablementOpts>(cypreferencemsg.indicator_stack_element,CyFontColorGroup.EnablementOpts.ALL ));

            // Upgrade copies user values from a previously stored settings version; clearing the
            // flag afterwards keeps later constructions from repeating it.
            if (UpgradeRequired)
            {
                this.Upgrade();
                UpgradeRequired = false;
            }
        } 
        #region object overrides
        public override String ToString()
        {
            return cypreferencemsg.preference_group_indicators;
        }
        #endregion

        #region ICyFontColorSettings Implementations
        public string Key
        {
            // The key is the localized group name returned by ToString.
            get { return ToString(); }
        }

        public IEnumerable<String> SettingKeys
        {
            get { return m_settings.Keys ; }
        }

        CyFontColor ICyFontColorSettings.this[String key]
        {
            get
            {
                // The as operator yields null when the stored value is missing or not a
                // CyFontColor, where the typed properties' casts would throw for a wrong type.
                return this[key] as CyFontColor;
            }
            set
            {
                this[key] = value;
            }
        }

        /// <summary>
        /// DisplayName and Enablement read the pair stored under the key in m_settings, which holds
        /// only the five constants above.
        /// </summary>
        public String DisplayName(String key)
        {
            return m_settings[key].First;
        }

        public CyFontColorGroup.EnablementOpts Enablement( String key )
        {
            return m_settings[key].Second ;
        }

        public CyFontColor GetDefault(String key)
        {
            // Parses the matching default string on each call instead of reading the stored value;
            // GetDefault("CurrentLine") parses CURRENT_LINE_DEFAULT even after the user has
            // changed CurrentLine.
            TypeConverter convert = TypeDescriptor.GetConverter(typeof(CyFontColor));

            switch (key)
            {
                case BREAKPOINT: return (CyFontColor)convert.ConvertFromString(BREAKPOINT_DEFAULT);
                case SOFTWARE_BREAKPOINT: return (CyFontColor)convert.ConvertFromString(SOFTWARE_BREAKPOINT_DEFAULT);
                case CURRENT_LINE: return (CyFontColor)convert.ConvertFromString(CURRENT_LINE_DEFAULT);
                case CURRENT_STACK: return (CyFontColor)convert.ConvertFromString(CURRENT_STACK_DEFAULT);
                case STACK_ELEMENT: return (CyFontColor)convert.ConvertFromString(STACK_ELEMENT_DEFAULT);
            }

            // A key that matches none of the constants returns null.
            return null;
        }

        void ICyFontColorSettings.Reset()
        {
            // Forwards to the settings base class's own Reset.
            Reset();
        }
        #endregion

    }
}
