/*
 * WinForms options page for three source-control settings, each shown as a check box. The
 * constructor builds the controls, sets their captions from resources and copies the settings into
 * the boxes. Only after that does it subscribe to CheckedChanged, so loading raises nothing, and
 * OnLoad copies the settings again. Any later user change raises Dirty. OnApplyOk writes the boxes
 * back into the settings object and saves it, while ResetToDefaults resets the three stored keys
 * and reloads the boxes. Disposing unhooks the handlers.
 */
using System.ComponentModel;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Extensions.Common;

namespace NorleNo.Framework.SCCMgr
{
    public class CySCCPropertyEditor : UserControl, ICyOptionsControl
    {
        private CySCCSettings m_settings;
        /// <summary>
        /// True while UpdateControlValuesFromSettings writes the boxes, so that StateChanged
        /// ignores the CheckedChanged events those writes cause.
        /// </summary>
        private bool m_loading;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.CheckBox m_logSCCActions;
        private System.Windows.Forms.CheckBox m_addOutputToSCC;
        private System.Windows.Forms.CheckBox m_promptAddOutputToSCC;
        /// <summary>
        /// Guards adding and removing handlers on the Dirty event.
        /// </summary>
        private readonly object m_lock = new object();

        /// <summary>
        /// InitializeComponent has to run first because the caption, value and subscription steps
        /// below all use the check boxes it creates.
        /// </summary>
        public CySCCPropertyEditor(CySCCSettings settings) {
            InitializeComponent();

            // Cache the data that will have UI
            m_settings = settings;            

            // Setup state
            m_logSCCActions.Text = NorleNo.Framework.SCCMgr.Resource1.LogSCCActionsPropName;
            m_addOutputToSCC.Text = NorleNo.Framework.SCCMgr.Resource1.AddOutputToSCCPropName;
            m_promptAddOutputToSCC.Text = NorleNo.Framework.SCCMgr.Resource1.PromptAddOutputToSCCPropName;

            // Sync with UI
            UpdateControlValuesFromSettings();

            // Listen to value changes
            m_logSCCActions.CheckedChanged += StateChanged;
            m_addOutputToSCC.CheckedChanged += StateChanged;
            m_promptAddOutputToSCC.CheckedChanged += StateChanged;
        }

        private void PerformDispose() {
            // Stop listening
            m_promptAddOutputToSCC.CheckedChanged -= StateChanged;
            m_addOutputToSCC.CheckedChanged -= StateChanged;
            m_logSCCActions.CheckedChanged -= StateChanged;
        }

        private void UpdateControlValuesFromSettings() {
            m_loading = true;

            m_logSCCActions.Checked = m_settings.LogSCCActions;
            m_addOutputToSCC.Checked = m_settings.AddOutputToSCC;
            m_promptAddOutputToSCC.Checked = m_settings.PromptAddOutputToSCC;

            m_loading = false;
        }

        private void StateChanged(object sender, System.EventArgs e) {
            if (!m_loading) {
                this.OnDirty(System.EventArgs.Empty);
            }
        }

        #region Event declarations

        /// <summary>
        /// Backing delegate for the public Dirty event; it is null when no handler is attached, and
        /// OnDirty hands it to CyBasic.RaiseEvent.
        /// </summary>
        private event System.EventHandler m_dirty;
        protected virtual void OnDirty(System.EventArgs e) {
            CyBasic.RaiseEvent(this.m_dirty, this, e);
        }

        #endregion

        /// <summary>
        /// Rereads the settings when the control loads so that changes made since construction
        /// appear; m_loading keeps this from raising Dirty.
        /// </summary>
        protected override void OnLoad(System.EventArgs e) {
            // Sync with UI
            UpdateControlValuesFromSettings();
            base.OnLoad(e);
        }

        #region ICyOptionsControl Members

        public event System.EventHandler Dirty {
            add {
                lock(m_lock) {
                    m_dirty += value;
                }
            }
            remove {
                lock(m_lock) {
                    m_dirty -= value;
                }
            }
        }

        public System.Windows.Forms.Control Control {
            get { return this; }
        }

        public void OnApplyOk() {
            // Sync settings
            m_settings.LogSCCActions = m_logSCCActions.Checked;
            m_settings.AddOutputToSCC = m_addOutputToSCC.Checked;
            m_settings.PromptAddOutputToSCC = m_promptAddOutputToSCC.Checked;
            // All three values are copied from the boxes before Save, so what is saved matches
            // what the user sees.
            m_settings.Save();
        }

        public void ResetToDefaults() {
            // Reset to defaults
            m_settings.ResetSetting(new string[] { CySCCSettings.LogActions, CySCCSettings.AddOutputSCC, CySCCSettings.PromptAddOutputSCC});

            // Sync with UI
            UpdateControlValuesFromSettings();
        }

        #endregion

        /// <summary>
        /// Unhooks the check box handlers before the designer components and the base control are
        /// disposed.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                PerformDispose();
            }
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Three auto-sized check boxes stacked at x 15 and y 14, 42 and 70, which is a 28-pixel
        /// step; the constructor replaces their placeholder texts.
        /// </summary>
        private void InitializeComponent() {
            this.m_logSCCActions = new System.Windows.Forms.CheckBox();
            this.m_addOutputToSCC = new System.Windows.Forms.CheckBox();
            this.m_promptAddOutputToSCC = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // m_logSCCActions
            // 
            this.m_logSCCActions.AutoSize = true;
            this.m_logSCCActions.Location = new System.Drawing.Point(15, 14);
            this.m_logSCCActions.Name = "m_logSCCActions";
            this.m_logSCCActions.Size = new System.Drawing.Size(141, 21);
            this.m_logSCCActions.TabIndex = 0;
            this.m_logSCCActions.Text = "m_logSCCActions";
            this.m_logSCCActions.UseVisualStyleBackColor = true;
            // 
            // m_addOutputToSCC
            // 
            this.m_addOutputToSCC.AutoSize = true;
            this.m_addOutputToSCC.Location = new System.Drawing.Point(15, 42);
            this.m_addOutputToSCC.Name = "m_addOutputToSCC";
            this.m_addOutputToSCC.Size = new System.Drawing.Size(160, 21);
            this.m_addOutputToSCC.TabIndex = 1;
            this.m_addOutputToSCC.Text = "m_addOutputToSCC";
            this.m_addOutputToSCC.UseVisualStyleBackColor = true;
            // 
            // m_promptAddOutputToSCC
            // 
            this.m_promptAddOutputToSCC.AutoSize = true;
            this.m_promptAddOutputToSCC.Location = new System.Drawing.Point(15, 70);
            this.m_promptAddOutputToSCC.Name = "m_promptAddOutputToSCC";
            this.m_promptAddOutputToSCC.Size = new System.Drawing.Size(205, 21);
            this.m_promptAddOutputToSCC.TabIndex = 2;
            this.m_promptAddOutputToSCC.Text = "m_promptAddOutputToSCC";
            this.m_promptAddOutputToSCC.UseVisualStyleBackColor = true;
            // 
            // CySCCPropertyEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_promptAddOutputToSCC);
            this.Controls.Add(this.m_addOutputToSCC);
            this.Controls.Add(this.m_logSCCActions);
            this.Name = "CySCCPropertyEditor";
            this.Size = new System.Drawing.Size(667, 492);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
