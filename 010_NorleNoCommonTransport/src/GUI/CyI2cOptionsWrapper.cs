/*
 * A WinForms options control that puts an I2C address box and a sub-address size list above
 * another options control, which it hosts in a panel. The constructor loads both values from the
 * settings object into the inputs and their backing fields, docks the given control into the
 * panel, and only then attaches change handlers. Edits go through OptionChanged into the Address
 * and SubAddressSize fields and raise DoOptionsChanged. SaveSettings writes those fields to the
 * settings object, saves it, and then saves the hosted control.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

using NorleNo.Common.Transport;
using NorleNo.Common.Transport.Settings;

namespace NorleNo.Common.Transport.GUI
{
	/// <summary>
	/// Description of CyI2cOptionsWrapper.
	/// </summary>
	public class CyI2cOptionsWrapper : BrinoVexOptions
	{
#region Members



		/// <summary>
		/// SupportsSubAddr
		/// </summary>
		private bool m_supportsSubAddr;
		/// <summary>
		/// ControlBase
		/// </summary>
		private BrinoVexOptions m_baseControl;
		/// <summary>
		/// components
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		/// <summary>
		/// CboMemOffsetSize
		/// </summary>
		private System.Windows.Forms.ComboBox m_cboMemOffsetSize;
		/// <summary>
		/// LblMemOffsetSize
		/// </summary>
		private System.Windows.Forms.Label m_lblMemOffsetSize;
		/// <summary>
		/// TxtAddress
		/// </summary>
		private System.Windows.Forms.TextBox m_txtAddress;
		/// <summary>
		/// LblAddress
		/// </summary>
		private System.Windows.Forms.Label m_lblAddress;
		/// <summary>
		/// PnlHost
		/// </summary>
		private System.Windows.Forms.Panel m_pnlHost;
		/// <summary>
		/// ToolTip
		/// </summary>
		private System.Windows.Forms.ToolTip m_toolTip;
		/// <summary>
		/// CySettings
		/// </summary>
		private ICyI2cSettings m_settings;
		/// <summary>
		/// IntAddress
		/// </summary>
		private int m_address;
		/// <summary>
		/// IntSubAddressSize
		/// </summary>
		private int m_subAddressSize;
#endregion
#region Properties

		/// <summary>
		/// CySettings
		/// </summary>
		public ICyI2cSettings Settings
		{	get { return m_settings;  }
			private set { m_settings = value; }
		}
		/// <summary>
		/// SupportSubAddress
		/// </summary>
		public bool SupportSubAddress
		{	get { return m_supportsSubAddr; }
            set
            {
                m_supportsSubAddr = value;
                // The label and the list are hidden together, but SubAddressSize keeps its value
                // and SaveSettings still writes it.
                m_cboMemOffsetSize.Visible = value;
                m_lblMemOffsetSize.Visible = value;

                // When shown, the panel starts below the list, leaving the same gap as between the
                // address box and the list; with the designer sizes that is 50 + (29 - 23) = 56.
                // When hidden, the panel moves up to the list's own top, 29.
                m_pnlHost.Top = value ? m_cboMemOffsetSize.Bottom + (m_cboMemOffsetSize.Top - m_txtAddress.Bottom) : m_cboMemOffsetSize.Top;
                // Stretches the panel to the bottom of this control, so with a height of 106 and a
                // top of 56 it becomes 50 high.
                m_pnlHost.Height = Height - m_pnlHost.Top;
            }
		}
		/// <summary>
		/// Address
		/// </summary>
        public int Address
        {
            get { return m_address; }
            set { m_address = value; }
        }
		/// <summary>
		/// SubAddressSize
		/// </summary>
        public int SubAddressSize
        {
            get { return m_subAddressSize; }
            private set { m_subAddressSize = value; }
        }

        /// <summary>
        /// Valid Settings
        /// </summary>
        public override bool ValidSettings
        {
            get
            {
                int test = 0;
                bool parsed = NorleNo.Common.Base.CyBasic.ParseIntegerStrict(m_txtAddress.Text, out test);
                // A strict parse plus the non-negative check rejects empty, non-numeric and
                // negative text; the hosted control must also report valid settings.
                return parsed && test >= 0 && m_baseControl.ValidSettings;
            }
        }
#endregion

#region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public CyI2cOptionsWrapper(ICyI2cChannel channel, ICyI2cSettings settings, BrinoVexOptions baseControl)
        {
            InitializeComponent();
            Settings = settings;

            // Sets the field directly so the layout code in the property setter does not run; the
            // designer layout already shows the sub-address row.
            m_supportsSubAddr = true;

            m_txtAddress.Text = Settings.SelectedI2cAddress.ToString();
            Address = Settings.SelectedI2cAddress;
            
            // The list index is the stored size, so 0, 1 and 2 map to None, 1-Byte and 2-Bytes; a
            // stored value outside -1 to 2 makes SelectedIndex throw ArgumentOutOfRangeException.
            m_cboMemOffsetSize.SelectedIndex = Settings.SelectedI2cMemoryOffsetSize;
            SubAddressSize = Settings.SelectedI2cMemoryOffsetSize;

            // Initialize ToolTips
            m_toolTip.SetToolTip(m_txtAddress, NorleNo.Common.Transport.resource.I2cAddrToolTip);

            // Add base control
            baseControl.Dock = DockStyle.Fill;
            m_pnlHost.Controls.Add(baseControl);
            m_baseControl = baseControl;

            // Add event handlers

            m_txtAddress.TextChanged += OptionChanged;
            // Handlers are attached after the initial values are set, so loading the settings does
            // not fire OptionChanged or DoOptionsChanged.
            m_cboMemOffsetSize.SelectedIndexChanged += OptionChanged;            
        }
#endregion
#region Methods
        /// <summary>
        /// Save Settings
        /// </summary>
        public override void SaveSettings()
        {
            this.Settings.SelectedI2cMemoryOffsetSize= SubAddressSize;
            this.Settings.SelectedI2cAddress = Address;
            // The wrapper's own values are saved before the hosted control's settings.
            this.Settings.Save();

            // Save the base settings
            if (m_pnlHost.Controls.Count > 0)
            {
                // The panel's first child is the control added in the constructor; the type check
                // skips saving if it is not an options control.
                BrinoVexOptions baseControl = m_pnlHost.Controls[0] as BrinoVexOptions;
                if (baseControl != null)
                    baseControl.SaveSettings();
            }
        }
    #endregion

        /// <summary>
        /// OptionChanged
        /// </summary>
        private void OptionChanged(object sender, EventArgs e)
        {
            int result = 0;
            // The parse result is not checked here; ValidSettings parses the text again on its own
            // to decide whether the address is usable.
            Common.Base.CyBasic.ParseIntegerStrict(m_txtAddress.Text, out result);
            Address = result;
            SubAddressSize = m_cboMemOffsetSize.SelectedIndex;
            DoOptionsChanged();
        }
#region Dispose
        /// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if ( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            this.m_cboMemOffsetSize = new System.Windows.Forms.ComboBox();
            this.m_lblMemOffsetSize = new System.Windows.Forms.Label();
            this.m_txtAddress = new System.Windows.Forms.TextBox();
            this.m_lblAddress = new System.Windows.Forms.Label();
            this.m_pnlHost = new System.Windows.Forms.Panel();
            this.m_toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.SuspendLayout();
            // 
            // m_cboMemOffsetSize
            // 
            this.m_cboMemOffsetSize.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_cboMemOffsetSize.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_cboMemOffsetSize.FormattingEnabled = true;
            this.m_cboMemOffsetSize.Items.AddRange(new object[] {
            "None",
            "1-Byte",
            "2-Bytes"});
            this.m_cboMemOffsetSize.Location = new System.Drawing.Point(77, 29);
            this.m_cboMemOffsetSize.Margin = new System.Windows.Forms.Padding(3, 3, 15, 3);
            this.m_cboMemOffsetSize.Name = "m_cboMemOffsetSize";
            this.m_cboMemOffsetSize.Size = new System.Drawing.Size(59, 21);
            this.m_cboMemOffsetSize.TabIndex = 29;
            // 
            // m_lblMemOffsetSize
            // 
            this.m_lblMemOffsetSize.AutoSize = true;
            this.m_lblMemOffsetSize.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.m_lblMemOffsetSize.Location = new System.Drawing.Point(2, 32);
            this.m_lblMemOffsetSize.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.m_lblMemOffsetSize.Name = "m_lblMemOffsetSize";
            this.m_lblMemOffsetSize.Size = new System.Drawing.Size(69, 13);
            this.m_lblMemOffsetSize.TabIndex = 30;
            this.m_lblMemOffsetSize.Text = "Sub-address:";
            this.m_lblMemOffsetSize.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // m_txtAddress
            // 
            this.m_txtAddress.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_txtAddress.Location = new System.Drawing.Point(77, 3);
            this.m_txtAddress.Margin = new System.Windows.Forms.Padding(3, 3, 15, 3);
            this.m_txtAddress.Name = "m_txtAddress";
            this.m_txtAddress.Size = new System.Drawing.Size(59, 20);
            this.m_txtAddress.TabIndex = 27;
            // 
            // m_lblAddress
            // 
            this.m_lblAddress.AutoSize = true;
            this.m_lblAddress.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.m_lblAddress.Location = new System.Drawing.Point(2, 6);
            this.m_lblAddress.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.m_lblAddress.Name = "m_lblAddress";
            this.m_lblAddress.Size = new System.Drawing.Size(66, 13);
            this.m_lblAddress.TabIndex = 28;
            this.m_lblAddress.Text = "I2C address:";
            this.m_lblAddress.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // m_pnlHost
            // 
            this.m_pnlHost.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_pnlHost.Location = new System.Drawing.Point(0, 55);
            this.m_pnlHost.Margin = new System.Windows.Forms.Padding(2);
            this.m_pnlHost.Name = "m_pnlHost";
            this.m_pnlHost.Size = new System.Drawing.Size(150, 51);
            this.m_pnlHost.TabIndex = 31;
            // 
            // CyI2cOptionsWrapper
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_pnlHost);
            this.Controls.Add(this.m_cboMemOffsetSize);
            this.Controls.Add(this.m_lblMemOffsetSize);
            this.Controls.Add(this.m_txtAddress);
            this.Controls.Add(this.m_lblAddress);
            this.Margin = new System.Windows.Forms.Padding(2);
            this.Name = "CyI2cOptionsWrapper";
            this.Size = new System.Drawing.Size(150, 106);
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion
#endregion
    }
}
