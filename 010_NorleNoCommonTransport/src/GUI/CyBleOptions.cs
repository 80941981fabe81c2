/*
 * Implements a Windows Forms options panel for picking a BLE device and its pairing parameters:
 * I/O capabilities, security level and a 32-bit passkey shown in hex. The public constructor fills
 * the combos, selects the stored settings, copies the controls into private fields and lists the
 * channel's targets before it subscribes to any events. Each later control change runs
 * ReverseSaveSettings to refresh those fields, then DoOptionsChanged. SaveSettings writes the
 * fields back to the settings object. Scanning is toggled through the channel, and device-list
 * events are moved onto the UI thread before the table is rebuilt.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.Base;
using NorleNo.Common.Transport.Settings;

namespace NorleNo.Common.Transport.GUI
{
	public class CyBleOptions : BrinoVexOptions
	{
		public readonly ICyBleSettings Settings;
		private bool m_isScaning;

		/// <summary>
		/// The getter returns the field last filled by ReverseSaveSettings, not the live combo. The
		/// setter updates the field and, once the combo exists, its selection.
		/// </summary>
		public CyDeviceIoCapabilities IoCapabilities
		{
			get { return m_ioCapabilities; }
			set
			{
				m_ioCapabilities = value;
				if (m_cboIoCapabilities != null)
					m_cboIoCapabilities.SelectedItem = value;
			}
		}
		public CyLocalDeviceSecurityLevel DeviceSecurity
		{
			get { return m_deviceSecurity; }
			set
			{
				m_deviceSecurity = value;
				if (m_cboSecurityLevel != null)
					m_cboSecurityLevel.SelectedItem = value;
			}
		}
		/// <summary>
		/// Shown as 0x followed by eight upper-case hex digits, e.g. 255 becomes 0x000000FF.
		/// </summary>
		public UInt32 EncryptionKey
		{
			get { return m_encryptionKey; }
			set 
			{ 
				m_encryptionKey = value; 
				if (m_txtEncryptionKey != null)
					m_txtEncryptionKey.Text = "0x" + value.ToString("X8"); 
			}
		}

		#region Properties
		/// <summary>
		/// Returns null when no row is selected; otherwise the row's Tag, which UpdateDeviceList
		/// sets to the device.
		/// </summary>
		public ICyBleTarget SelectedTarget
		{
			get
			{
				if (m_tblDevices.Selection.SelectedItem == null)
				{
					return null;
				}

				return (ICyBleTarget)m_tblDevices.Selection.SelectedItem.Tag;
			}
		}

		/// <summary>
		/// Requires a selected device, a choice in both combos, no scan in progress and key text
		/// that parses strictly.
		/// </summary>
		public override bool ValidSettings
		{
			get
			{
				ulong encryptionKey;
				return m_tblDevices.Selection.SelectedItem != null &&
					   m_cboIoCapabilities.SelectedIndex >= 0 &&
					   m_cboSecurityLevel.SelectedIndex >= 0 &&
					   !m_isScaning &&
					   CyBasic.ParseUnsignedLongStrict(m_txtEncryptionKey.Text, out encryptionKey);
			}
		}
		#endregion

		#region Constructor
		/// <summary>
		/// Creating the handle here gives the control the thread affinity that the InvokeRequired
		/// check in DeviceListChanged relies on. The device table gets a single read-only column
		/// that fills its width.
		/// </summary>
		private CyBleOptions()
		{
			InitializeComponent();
			this.CreateHandle();

			m_tblDevices = new CyTableView<CyTableViewRowSelector>();
			m_tblDevices.RowHeadersVisible = false;
			m_tblDevices.ColumnHeadersVisible = false;
			m_tblDevices.DefaultCellStyle.BorderStyle = ButtonBorderStyle.None;
			m_tblDevices.BackColor = System.Drawing.SystemColors.ControlLightLight;
			m_tblDevices.CurrentCellRequired = false;

			CyTableViewColumn detailsColumn = new CyTableViewColumn();
			detailsColumn.SizeMode = CyTableViewSizeMode.Fill;
			detailsColumn.Readonly = true;
			m_tblDevices.Columns.Add(detailsColumn);

			m_tblDevices.Dock = DockStyle.Fill;
			m_pnlDevices.Controls.Add(m_tblDevices);
		}

		public CyBleOptions(ICyBleChannel channel, ICyBleSettings settings, Action<ICyBleTarget> updateTarget)
			: this()
		{
			Settings = settings;
			m_updateBleTarget = updateTarget;

			m_cboIoCapabilities.Items.Add(CreateComboBoxItem(CyDeviceIoCapabilities.DISPLAY_ONLY));
			m_cboIoCapabilities.Items.Add(CreateComboBoxItem(CyDeviceIoCapabilities.DISPLAY_YES_NO));
			m_cboIoCapabilities.Items.Add(CreateComboBoxItem(CyDeviceIoCapabilities.KEYBOARD_DISPLAY));
			m_cboIoCapabilities.Items.Add(CreateComboBoxItem(CyDeviceIoCapabilities.KEYBOARD_ONLY));
			m_cboIoCapabilities.Items.Add(CreateComboBoxItem(CyDeviceIoCapabilities.NO_INPUT_NO_OUTPUT));

			m_cboSecurityLevel.Items.Add(CreateComboBoxItem(CyLocalDeviceSecurityLevel.NO_SECURITY));
			m_cboSecurityLevel.Items.Add(CreateComboBoxItem(CyLocalDeviceSecurityLevel.UNAUTHENTICATED_WITH_ENCRYPTION));
			m_cboSecurityLevel.Items.Add(CreateComboBoxItem(CyLocalDeviceSecurityLevel.AUTHENTICATED_WITH_ENCRYPTION));
			m_cboSecurityLevel.Items.Add(CreateComboBoxItem(CyLocalDeviceSecurityLevel.UNAUTHENTICATED_WITH_DATA_SIGNING));
			m_cboSecurityLevel.Items.Add(CreateComboBoxItem(CyLocalDeviceSecurityLevel.AUTHENTICATED_WITH_DATA_SIGNING));

			m_channel = channel;

			// Selects the entry whose wrapped enum equals the stored setting. If none matches, the
			// combo stays unselected and ValidSettings is false.
			foreach (CyComboItem<CyDeviceIoCapabilities> item in m_cboIoCapabilities.Items)
			{
				if (item.Item == settings.SelectedBleIoCapabilities)
				{
					m_cboIoCapabilities.SelectedItem = item;
				}
			}

			foreach (CyComboItem<CyLocalDeviceSecurityLevel> item in m_cboSecurityLevel.Items)
			{
				if (item.Item == settings.SelectedBleSecurityLevel)
				{
					m_cboSecurityLevel.SelectedItem = item;
				}
			}

			m_txtEncryptionKey.Text = "0x" + settings.SelectedBlePasskey.ToString("X8");

			// Must run after the selections above so the fields start from the shown values.
			// Handlers are attached below, so this setup raises no OptionChanged.
			ReverseSaveSettings();
			UpdateDeviceList();

			m_channel.OnDeviceListChanged += DeviceListChanged;
			m_tblDevices.Selection.SelectionChanged += TargetDeviceChanged;
			m_cboSecurityLevel.SelectedIndexChanged += OptionChanged;
			m_cboIoCapabilities.SelectedIndexChanged += OptionChanged;
			m_txtEncryptionKey.TextChanged += OptionChanged;
			// SelectionChanged has two handlers: one tells the owner the target changed, the other
			// refreshes the fields and revalidates.
			m_tblDevices.Selection.SelectionChanged += OptionChanged;
		}

		private static CyComboItem<CyDeviceIoCapabilities> CreateComboBoxItem(CyDeviceIoCapabilities enumValue)
		{
			return new CyComboItem<CyDeviceIoCapabilities>(enumValue, CyBleUtils.GetPrettyNameForEnum(enumValue));
		}

		private static CyComboItem<CyLocalDeviceSecurityLevel> CreateComboBoxItem(CyLocalDeviceSecurityLevel enumValue)
		{
			return new CyComboItem<CyLocalDeviceSecurityLevel>(enumValue, CyBleUtils.GetPrettyNameForEnum(enumValue));
		}
		#endregion

		#region Options Update
		/// <summary>
		/// Passes the newly selected target, or null when the selection is cleared, to the owner's
		/// callback.
		/// </summary>
		private void TargetDeviceChanged(object sender, EventArgs args)
		{
			ICyBleTarget target = (m_tblDevices.Selection.SelectedItem != null) ? (ICyBleTarget)m_tblDevices.Selection.SelectedItem.Tag : null;
			m_updateBleTarget(target);
		}

		/// <summary>
		/// Device has been added/removed.
		/// </summary>
		private void DeviceListChanged(object sender, EventArgs args)
		{
			// In graphical mode a call from another thread re-enters this handler on the table's
			// thread through Invoke, which blocks until the rebuild finishes.
			if (CyApp.GetCurrentApp().IsGraphical && m_tblDevices.InvokeRequired)
				m_tblDevices.Invoke(new Action<object, EventArgs>(DeviceListChanged), new object[] {sender, args});
			else
			UpdateDeviceList();
		}

		private void m_btnScan_Click(object sender, EventArgs args)
		{
			// Stopping restores the button caption. Starting clears the table first; rows return
			// when the channel raises OnDeviceListChanged.
			if (m_isScaning)
			{
				m_btnScan.Text = resource.BleStartScan;
				m_channel.StopScan();
			}
			else
			{
				m_tblDevices.Rows.Clear();

				m_btnScan.Text = resource.BleStopScan;
				m_channel.StartScan();
			}

			// The flag flips after the channel call, so the OptionChanged call below sees the new
			// state; ValidSettings stays false while scanning.
			m_isScaning = !m_isScaning;

			OptionChanged(this, null);
		}

		private void UpdateDeviceList()
		{
			//Same selection after update.
			string name = null;
			// The selection is remembered by display name because the rows are rebuilt. If two
			// devices share that name, the last one listed ends up selected.
			var selectedItem = m_tblDevices.Selection.SelectedItem;

			m_tblDevices.SuspendLayout();

			if (selectedItem != null)
			{
				name = selectedItem.Cells[0].Value.ToString();
			}

			m_tblDevices.Rows.Clear();

			foreach (IBrinoVexTarget device in m_channel.Targets)
			{
				var cell = new CyTableViewTextCell(false, device.DisplayName);
				cell.ToolTipText = device.Description;

				var row = new CyTableViewRow();
				row.Cells.Add(cell);
				row.Tag = device;

				m_tblDevices.Rows.Add(row);
				
				if (cell.Text == name)
				{
					m_tblDevices.Selection.SelectedItem = row;
				}
			}

			m_tblDevices.ResumeLayout();
		}

		/// <summary>
		/// Saves the values ReverseSaveSettings last captured, not the live controls. The pairing
		/// device is the selected row's text, or empty.
		/// </summary>
		public override void SaveSettings()
		{
			Settings.SelectedBleIoCapabilities = IoCapabilities;
			Settings.SelectedBleSecurityLevel = DeviceSecurity;
			Settings.SelectedBlePasskey = EncryptionKey;
			Settings.SelectedBlePairingDevice = m_device;

			Settings.Save();
		}

		private void ReverseSaveSettings()
		{
			m_device = (m_tblDevices.Selection.SelectedItem != null) ? m_tblDevices.Selection.SelectedItem.Cells[0].Value.ToString() : string.Empty;

			var tempKey = 0U;
			// Key text that fails strict parsing becomes 0 here, e.g. "0xZZ" yields 0.
			m_encryptionKey = CyBasic.ParseUnsignedIntegerStrict(m_txtEncryptionKey.Text, out tempKey) ? (uint)tempKey : 0;

			// Empty combos fall back to the stored settings rather than a default enum value.
			m_ioCapabilities = (m_cboIoCapabilities.SelectedItem != null) ? ((CyComboItem<CyDeviceIoCapabilities>)m_cboIoCapabilities.SelectedItem).Item : Settings.SelectedBleIoCapabilities;
			m_deviceSecurity = (m_cboSecurityLevel.SelectedItem != null) ? ((CyComboItem<CyLocalDeviceSecurityLevel>)m_cboSecurityLevel.SelectedItem).Item : Settings.SelectedBleSecurityLevel;
		}

		private void OptionChanged(object sender, EventArgs e)
		{
			ReverseSaveSettings();
			DoOptionsChanged();
		}
		#endregion

		#region IDisposable
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// Unsubscribing keeps the channel from calling into a disposed control.
				if (m_channel != null)
					m_channel.OnDeviceListChanged -= DeviceListChanged;
				if (components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			m_lblScannedDevices = new System.Windows.Forms.Label();
			m_txtEncryptionKey = new System.Windows.Forms.TextBox();
			m_lblEncryptionKey = new System.Windows.Forms.Label();
			m_cboIoCapabilities = new System.Windows.Forms.ComboBox();
			m_lblIOCapabilities = new System.Windows.Forms.Label();
			m_cboSecurityLevel = new System.Windows.Forms.ComboBox();
			m_lblSecurityLevel = new System.Windows.Forms.Label();
			m_btnScan = new System.Windows.Forms.Button();
			m_pnlDevices = new System.Windows.Forms.Panel();
			this.SuspendLayout();
			// 
			// m_lblScannedDevices
			// 
			this.m_lblScannedDevices.AutoSize = true;
			this.m_lblScannedDevices.Location = new System.Drawing.Point(4, 6);
			this.m_lblScannedDevices.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.m_lblScannedDevices.Name = "m_lblScannedDevices";
			this.m_lblScannedDevices.Size = new System.Drawing.Size(95, 13);
			this.m_lblScannedDevices.TabIndex = 0;
			this.m_lblScannedDevices.Text = "Scanned Devices:";
			// 
			// m_txtEncryptionKey
			// 
			this.m_txtEncryptionKey.Anchor = ((AnchorStyles)(((AnchorStyles.Bottom | AnchorStyles.Left) 
            | AnchorStyles.Right)));
			this.m_txtEncryptionKey.Location = new System.Drawing.Point(7, 194);
			this.m_txtEncryptionKey.Margin = new System.Windows.Forms.Padding(2);
			this.m_txtEncryptionKey.Name = "m_txtEncryptionKey";
			this.m_txtEncryptionKey.Size = new System.Drawing.Size(186, 20);
			this.m_txtEncryptionKey.TabIndex = 8;
			// 
			// m_lblEncryptionKey
			// 
			this.m_lblEncryptionKey.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | 
            AnchorStyles.Left)));
			this.m_lblEncryptionKey.AutoSize = true;
			this.m_lblEncryptionKey.Location = new System.Drawing.Point(4, 179);
			this.m_lblEncryptionKey.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.m_lblEncryptionKey.Name = "m_lblEncryptionKey";
			this.m_lblEncryptionKey.Size = new System.Drawing.Size(81, 13);
			this.m_lblEncryptionKey.TabIndex = 7;
			this.m_lblEncryptionKey.Text = "Encryption Key:";
			// 
			// m_cboIoCapabilities
			// 
			this.m_cboIoCapabilities.Anchor = ((AnchorStyles)(((AnchorStyles.Bottom | AnchorStyles.Left) 
            | AnchorStyles.Right)));
			this.m_cboIoCapabilities.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.m_cboIoCapabilities.FormattingEnabled = true;
			this.m_cboIoCapabilities.Location = new System.Drawing.Point(7, 156);
			this.m_cboIoCapabilities.Margin = new System.Windows.Forms.Padding(2);
			this.m_cboIoCapabilities.Name = "m_cboIoCapabilities";
			this.m_cboIoCapabilities.Size = new System.Drawing.Size(186, 21);
			this.m_cboIoCapabilities.TabIndex = 6;
			// 
			// m_lblIOCapabilities
			// 
			this.m_lblIOCapabilities.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | 
            AnchorStyles.Left)));
			this.m_lblIOCapabilities.AutoSize = true;
			this.m_lblIOCapabilities.Location = new System.Drawing.Point(4, 141);
			this.m_lblIOCapabilities.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.m_lblIOCapabilities.Name = "m_lblIOCapabilities";
			this.m_lblIOCapabilities.Size = new System.Drawing.Size(82, 13);
			this.m_lblIOCapabilities.TabIndex = 5;
			this.m_lblIOCapabilities.Text = "I/O Capabilities:";
			// 
			// m_cboSecurityLevel
			// 
			this.m_cboSecurityLevel.Anchor = ((AnchorStyles)(((AnchorStyles.Bottom | AnchorStyles.Left) 
            | AnchorStyles.Right)));
			this.m_cboSecurityLevel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.m_cboSecurityLevel.FormattingEnabled = true;
			this.m_cboSecurityLevel.Location = new System.Drawing.Point(7, 118);
			this.m_cboSecurityLevel.Margin = new System.Windows.Forms.Padding(2);
			this.m_cboSecurityLevel.Name = "m_cboSecurityLevel";
			this.m_cboSecurityLevel.Size = new System.Drawing.Size(186, 21);
			this.m_cboSecurityLevel.TabIndex = 4;
			// 
			// m_lblSecurityLevel
			// 
			this.m_lblSecurityLevel.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | 
            AnchorStyles.Left)));
			this.m_lblSecurityLevel.AutoSize = true;
			this.m_lblSecurityLevel.Location = new System.Drawing.Point(4, 103);
			this.m_lblSecurityLevel.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.m_lblSecurityLevel.Name = "m_lblSecurityLevel";
			this.m_lblSecurityLevel.Size = new System.Drawing.Size(77, 13);
			this.m_lblSecurityLevel.TabIndex = 3;
			this.m_lblSecurityLevel.Text = "Security Level:";
			// 
			// m_btnScan
			// 
			this.m_btnScan.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
			this.m_btnScan.Location = new System.Drawing.Point(128, 2);
			this.m_btnScan.Margin = new System.Windows.Forms.Padding(2);
			this.m_btnScan.Name = "m_btnScan";
			this.m_btnScan.Size = new System.Drawing.Size(65, 21);
			this.m_btnScan.TabIndex = 1;
			this.m_btnScan.Text = "Start Scan";
			this.m_btnScan.UseVisualStyleBackColor = true;
			this.m_btnScan.Click += new System.EventHandler(this.m_btnScan_Click);
			// 
			// m_pnlDevices
			// 
			this.m_pnlDevices.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) 
            | AnchorStyles.Left) 
            | AnchorStyles.Right)));
			this.m_pnlDevices.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.m_pnlDevices.Location = new System.Drawing.Point(7, 27);
			this.m_pnlDevices.Margin = new System.Windows.Forms.Padding(2);
			this.m_pnlDevices.Name = "m_pnlDevices";
			this.m_pnlDevices.Size = new System.Drawing.Size(186, 74);
			this.m_pnlDevices.TabIndex = 2;
			// 
			// CyBleOptions
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.m_pnlDevices);
			this.Controls.Add(this.m_txtEncryptionKey);
			this.Controls.Add(this.m_lblEncryptionKey);
			this.Controls.Add(this.m_cboIoCapabilities);
			this.Controls.Add(this.m_lblIOCapabilities);
			this.Controls.Add(this.m_cboSecurityLevel);
			this.Controls.Add(this.m_lblSecurityLevel);
			this.Controls.Add(this.m_lblScannedDevices);
			this.Controls.Add(this.m_btnScan);
			this.Margin = new System.Windows.Forms.Padding(2);
			this.Name = "CyBleOptions";
			this.Size = new System.Drawing.Size(200, 216);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// Owner's callback receiving the selected target, or null.
		/// </summary>
		private Action<ICyBleTarget> m_updateBleTarget;

		private IContainer components = null;
		private System.Windows.Forms.Label m_lblScannedDevices;
		private CyTableView<CyTableViewRowSelector> m_tblDevices;
		private System.Windows.Forms.TextBox m_txtEncryptionKey;
		private System.Windows.Forms.Label m_lblEncryptionKey;
		private System.Windows.Forms.ComboBox m_cboIoCapabilities;
		private System.Windows.Forms.Label m_lblIOCapabilities;
		private System.Windows.Forms.ComboBox m_cboSecurityLevel;
		private System.Windows.Forms.Label m_lblSecurityLevel;
		private System.Windows.Forms.Button m_btnScan;
		private System.Windows.Forms.Panel m_pnlDevices;

		/// <summary>
		/// The fields below are filled by ReverseSaveSettings and read by the properties and by
		/// SaveSettings.
		/// </summary>
		private readonly ICyBleChannel m_channel;
		private CyDeviceIoCapabilities m_ioCapabilities;
		private CyLocalDeviceSecurityLevel m_deviceSecurity;
		private UInt32 m_encryptionKey;
		private string m_device;
	}
}
