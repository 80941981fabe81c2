/*
 * Embeds a port settings control in an options page. The constructor docks the control's UI to
 * fill a host panel and subscribes to the control's setting-change event. Each such change is
 * forwarded as the page's options-changed notification. Saving is passed straight to the wrapped
 * control, and the page always reports its settings as valid.
 */
using System;
using System.Windows.Forms;
using NorleNo.Common.Base;
using System.ComponentModel;
using NorleNo.Common.Transport.GUI;

namespace NorleNo.Common.Transport.PPDeviceIO
{
    class BrinoVexOptionsWrapper : BrinoVexOptions
    {
        CyPortSettingsControl m_baseControl;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel m_pnlHost;
        internal BrinoVexOptionsWrapper(CyPortSettingsControl baseControl)
        {
            InitializeComponent();
            m_baseControl = baseControl;
            baseControl.Control.Dock = global::System.Windows.Forms.DockStyle.Fill;
            this.m_pnlHost.Controls.Add(baseControl.Control);
            m_baseControl.OnSettingChange += new EventHandler(OnSettingChange);

        }

        public override bool ValidSettings
        {
            get
            {
                // Always true, whatever the wrapped control currently holds.
                return true;
            }
        }

        public override void SaveSettings()
        {
            m_baseControl.SaveSettings();
        }

        private void OnSettingChange(object sender, EventArgs e)
        {
            // Turns a change reported by the wrapped control into the base page's options-changed
            // notification.
            DoOptionsChanged();
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                m_baseControl.OnSettingChange -= new EventHandler(OnSettingChange);
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.m_pnlHost = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // m_pnlHost
            // 
            this.m_pnlHost.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.m_pnlHost.Location = new System.Drawing.Point(0, 0);
            this.m_pnlHost.Name = "m_pnlHost";
            this.m_pnlHost.Size = new System.Drawing.Size(150, 150);
            this.m_pnlHost.TabIndex = 0;
            // 
            // CyOptionsWrapper
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_pnlHost);
            this.Name = "CyOptionsWrapper";
            this.ResumeLayout(false);

        }

    }
}
