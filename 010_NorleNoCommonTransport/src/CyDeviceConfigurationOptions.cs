/*
 * A user control for an options page that lists saved devices from CySavedDevicesSettings and lets
 * the user add, edit and remove them in an inline edit panel. Each list item's Tag holds a
 * CySavedDevice object. Save puts a new object into the Tag, and OnApplyOk writes the tags back to
 * the settings in list order. Changes raise Dirty. Configure records an ID that the next OnLoad
 * uses to open the add panel with that ID filled in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using NorleNo.Common.Base.Controls;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
    public partial class CyDeviceConfigurationOptions : UserControl, Framework.ICyOptionsControl
    {
        /// <summary>
        /// Settings object shared with the app; it is only written in OnApplyOk and
        /// ResetToDefaults.
        /// </summary>
        private CySavedDevicesSettings m_settings;
        /// <summary>
        /// List item whose device the open panel is editing. Null means Save appends a new item.
        /// </summary>
        private ListViewItem m_item;
        /// <summary>
        /// ID text set by Configure and consumed once by OnLoad.
        /// </summary>
        private string m_toConfigure;
        /// <summary>
        /// Guards subscribe and unsubscribe on m_dirty.
        /// </summary>
        private readonly object m_lock = new object();

        private event EventHandler m_dirty;

        public event EventHandler Dirty
        {
            add 
            {
                lock(m_lock)
                {
                    m_dirty += value;
                }
            }
            remove
            {
                lock(m_lock)
                {
                    m_dirty -= value;
                }
            }
        }

        public Control Control { get { return this; } }

        public CyDeviceConfigurationOptions()
        {
            m_settings = CyApp.AquireSettings<CySavedDevicesSettings>();

            InitializeComponent();

            m_item = null;
            m_toConfigure = null;
            // Must run after InitializeComponent because it clears the panel fields and fills the
            // list.
            UpdateControlValuesFromSettings();
            
            // Called with nulls so that Edit and Remove start out matching the empty selection,
            // which means disabled.
            m_lstDevices_SelectedIndexChanged(null, null);
        }

        public void OnApplyOk()
        {
            // Rebuilt in list order from the item tags, and edits replaced those tag objects,
            // so saving persists them.
            m_settings.SavedDevices = new List<CySavedDevice>(m_lstDevices.Items.Count);
            for (int i = 0; i < m_lstDevices.Items.Count; i++)
            {
                m_settings.SavedDevices.Add((CySavedDevice)m_lstDevices.Items[i].Tag);
            }

            // Only here do list changes reach stored settings; closing without apply leaves them
            // unsaved.
            m_settings.Save();
        }

        public void ResetToDefaults()
        {
            // Repopulating the list leaves nothing selected, so Edit and Remove are disabled by
            // hand below.
            m_settings.ResetSetting("SavedDevices");
            UpdateControlValuesFromSettings();
            m_btnEdit.Enabled = false;
            m_btnRemove.Enabled = false;
        }

        /// <summary>
        /// Configures for specified device ID
        /// </summary>
        /// <param name="id">Device ID to configure for</param>
        public void Configure(UInt32 id)
        {
            // Uses the same format as Edit, for example 305419896 becomes "0x12345678": always
            // eight lowercase hex digits.
            m_toConfigure = "0x" + id.ToString("x8");
        }

        private void UpdateControlValuesFromSettings()
        {
            // Closes any open edit first, so m_item cannot keep pointing at an item the next line
            // removes.
            m_btnCancel_Click(null, null);

            m_lstDevices.Items.Clear();
            if (m_settings.SavedDevices != null)
            {
                ListViewItem item;
                foreach (CySavedDevice device in m_settings.SavedDevices)
                {
                    // The item text is the device's ToString, and the Tag keeps the object that
                    // OnApplyOk will save.
                    item = m_lstDevices.Items.Add(device.ToString());
                    item.Tag = device;
                }
            }
        }
        #region Events

        private void m_btnAdd_Click(object sender, EventArgs e)
        {
            // Does not touch m_item or the fields, which lets Edit reuse it after filling them.
            m_pnlEditDevice.Visible = true;
            m_txtName.Focus();
        }

        private void m_btnRemove_Click(object sender, EventArgs e)
        {
            var items = m_lstDevices.SelectedItems;
            foreach (ListViewItem item in items)
            {
                m_lstDevices.Items.Remove(item);
            }

            // Raised even when nothing was selected.
            this.m_dirty.RaiseEvent(this, e);
        }

        private void m_btnEdit_Click(object sender, EventArgs e)
        {
            // Requires at least one selected item. If several are selected, only the first is
            // edited.
            m_item = m_lstDevices.SelectedItems[0];
            var device = (CySavedDevice)m_item.Tag;
            m_txtName.Text = device.Name;
            m_txtId.Text = "0x" + device.ID.ToString("x8");
            m_chkJtag.Checked = device.JTAG != CySavedDevice.CyJtagOptions.NOT_AVAILABLE;
            // A saved device keeps no SWD flag: one without JTAG is an SWD device.
            m_chkSwd.Checked = !m_chkJtag.Checked;
            if (m_chkJtag.Checked)
            {
                // The IR size is filled only for JTAG devices; otherwise the field keeps whatever
                // it held, which after a cancel is empty.
                m_txtIrSize.Text = device.JTAG.IrSize.ToString();
            }
            m_txtName.Focus();
            // Opens the panel with the fields already filled. Because m_item is set, Save replaces
            // that item's device.
            m_btnAdd_Click(sender, e);   // Since we are doing the same...
        }

        private void m_btnSave_Click(object sender, EventArgs e)
        {
            // Each failing check appends its label text and a space, and the combined text is
            // passed to trn.SaveConfiguredDevice when any check fails.
            string errors = String.Empty;
            UInt32 id = 0;
            UInt32 irSize = 0;
            // A name made only of spaces is rejected, and an accepted name is stored trimmed.
            bool valid = m_txtName.Text.Trim() != String.Empty;
            if (!valid)
            {
                errors = m_lblName.Text + " ";
            }
            // The ID must be non-empty and accepted by ParseUnsignedIntegerStrict.
            if (m_txtId.Text == String.Empty || !CyBasic.ParseUnsignedIntegerStrict(m_txtId.Text, out id))
            {
                valid = false;
                errors = errors + m_lblId.Text + " ";
            }
            // At least one transport box must be checked.
            if (!(m_chkJtag.Checked || m_chkSwd.Checked))
            {
                valid = false;
                errors = errors + resource.DeviceConfigurationTransport + " ";
            }
            // The IR size is checked only for JTAG. With only SWD it is ignored and irSize stays
            // 0.
            if (m_chkJtag.Checked && (m_txtIrSize.Text == String.Empty || !CyBasic.ParseUnsignedIntegerStrict(m_txtIrSize.Text, out irSize)))
            {
                valid = false;
                errors = errors + m_lblIrSize.Text + " ";
            }
            if (valid)
            {
                // A new device is always created. For an edit it replaces the tag of m_item, so
                // the saved settings object is left untouched until apply.
                var device = new CySavedDevice(String.Empty, 0, CySavedDevice.CyJtagOptions.NOT_AVAILABLE);
                device.Name = m_txtName.Text.Trim();
                device.ID = id;
                if (m_chkJtag.Checked)
                {
                    device.JTAG = new CySavedDevice.CyJtagOptions(irSize);
                }
                else
                {
                    device.JTAG = CySavedDevice.CyJtagOptions.NOT_AVAILABLE;
                }

                if (m_item == null)
                {
                    var newItem = m_lstDevices.Items.Add(device.ToString());
                    newItem.Tag = device;
                }
                else
                {
                    // The tag is replaced and the displayed text refreshed.
                    m_item.Tag = device;
                    m_item.Text = device.ToString();
                }

                // Closes the panel and clears m_item, so the next Save adds again.
                m_btnCancel_Click(sender, e);
                this.m_dirty.RaiseEvent(this, e);
            }
            else
            {
                trn.SaveConfiguredDevice(CyApp.GetCurrentApp().MessageManager, errors);
            }
        }

        private void m_btnCancel_Click(object sender, EventArgs e)
        {
            // Clearing m_item here is what ends an edit. Cancel is also used as the reset step
            // after Save and on reload.
            m_item = null;
            m_pnlEditDevice.Visible = false;
            m_txtName.Text = String.Empty;
            m_txtId.Text = String.Empty;
            m_txtIrSize.Text = String.Empty;
            // Unchecking JTAG fires CheckedChanged, which hides the IR size controls.
            m_chkJtag.Checked = false;
            m_chkSwd.Checked = false;
        }

        private void m_chkJtag_CheckedChanged(object sender, EventArgs e)
        {
            m_txtIrSize.Visible = m_chkJtag.Checked;
            m_lblIrSize.Visible = m_chkJtag.Checked;
        }

        private void m_lstDevices_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Edit and Remove are enabled together, only while something is selected.
            m_btnRemove.Enabled = m_lstDevices.SelectedItems.Count > 0;
            m_btnEdit.Enabled = m_btnRemove.Enabled;
        }

        private void m_lstDevices_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // A double click does no selection check of its own before going to Edit.
            m_btnEdit_Click(this, null);
        }

        #endregion

        protected override void WndProc(ref Message message)
        {
            // On message 0xF the only column is widened to the list width minus 5, so names use
            // the full row.
            if (message.Msg == 0xF)
            {
                m_lstDevices.Columns[0].Width = m_lstDevices.Width - 5;
            }
            base.WndProc(ref message);
        }

        protected override void OnLoad(EventArgs e)
        {
            // Need to call here as well as constructor because options ui seems to temp dispose and reload options pages...
            UpdateControlValuesFromSettings();
            base.OnLoad(e);

            // For some reason we can't do this in the constructor
            if (!String.IsNullOrEmpty(m_toConfigure))
            {
                m_btnAdd_Click(null, null);
                m_txtId.Text = m_toConfigure;
            }
            // Cleared so later reloads of the page do not reopen the panel.
            m_toConfigure = null;
        }

        protected override void Dispose(bool disposing)
        {
            // Unhooks the panel and button handlers before the designer components are disposed.
            if (disposing && (components != null))
            {
                m_btnAdd.Click -= m_btnAdd_Click;
                m_btnRemove.Click -= m_btnRemove_Click;
                m_btnEdit.Click -= m_btnEdit_Click;
                m_chkJtag.CheckedChanged -= m_chkJtag_CheckedChanged;
                m_btnSave.Click -= m_btnSave_Click;
                m_btnCancel.Click -= m_btnCancel_Click;
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
