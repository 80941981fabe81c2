/*
 * User-scoped source-control preferences stored through a settings provider, plus an adapter that
 * lets an extension's option page serve as a framework options control. The settings class indexes
 * its three boolean preferences by public string constants, which the options page also passes to
 * ResetSetting. On construction it calls Upgrade when UpgradeRequired is set, and that flag
 * defaults to true.
 */
using System;
using System.Configuration;
using NorleNo.Common.Base;
using NorleNo.Extensions.Scc;

namespace NorleNo.Framework.SCCMgr {
    // Settings data that get saved
    [SettingsProvider(typeof(NorleNo.Common.Base.CyLocalFileSettingsProvider))]
    public sealed class CySCCSettings : CyApplicationSettingsBase, ICySCCSettings_v1 {
        /// <summary>
        /// Keys used by the indexer in the properties below and by callers that reset settings;
        /// each equals the name of its property.
        /// </summary>
        public const string LogActions = "LogSCCActions";
        public const string AddOutputSCC = "AddOutputToSCC";
        public const string PromptAddOutputSCC = "PromptAddOutputToSCC";

        public CySCCSettings() {
            // Because UpgradeRequired defaults to true, a fresh store runs Upgrade on first
            // construction, and the flag is then cleared in this object.
            if (UpgradeRequired) {
                Upgrade();
                UpgradeRequired = false;
            }
        }

        /// <summary>
        /// Indexed by its literal name instead of a constant, unlike the other three settings.
        /// </summary>
        [UserScopedSetting()]
        [DefaultSettingValue("true")]
        public bool UpgradeRequired {
            get {
                return (bool)(this["UpgradeRequired"]);
            }
            set {
                this["UpgradeRequired"] = (bool)value;
            }
        }

        [UserScopedSetting()]
        [DefaultSettingValue("false")]
        public bool AddOutputToSCC {
            get {
                return (bool)(this[AddOutputSCC]);
            }
            set {
                this[AddOutputSCC] = (bool)value;
            }
        }


        [UserScopedSetting()]
        [DefaultSettingValue("false")]
        public bool LogSCCActions {
            get {
                return ((bool)(this[LogActions]));
            }
            set {
                this[LogActions] = (bool)value;
            }
        }        
        
        [UserScopedSetting()]
        [DefaultSettingValue("false")]
        public bool PromptAddOutputToSCC {
            get {
                return (bool)(this[PromptAddOutputSCC]);
            }
            set {
                this[PromptAddOutputSCC] = (bool)value;
            }
        }
    }

    /// <summary>
    /// Forwards every ICyOptionsControl member to the wrapped extension control, including Dirty
    /// subscriptions, which are added and removed under a lock.
    /// </summary>
    internal sealed class CySCCPluginOptionsControl : ICyOptionsControl {
        NorleNo.Extensions.Common.ICyExtOptionControl_v1 m_data;
        private readonly object m_lock = new object();
                        
        internal CySCCPluginOptionsControl(NorleNo.Extensions.Common.ICyExtOptionControl_v1 control) {
            this.m_data = control;
            return ;
        }

        #region ICyOptionsControl Members

        public event EventHandler Dirty {
            add {
                lock(m_lock) {
                    m_data.Dirty += value;
                }
            }
            remove {
                lock (m_lock) {
                    m_data.Dirty -= value;
                }
            }
        }

        public System.Windows.Forms.Control Control {
            get { return m_data.Control; }
        }

        public void OnApplyOk() {
            m_data.OnApplyOk();
        }

        public void ResetToDefaults() {
            m_data.ResetToDefaults();
        }

        #endregion
    }
}
