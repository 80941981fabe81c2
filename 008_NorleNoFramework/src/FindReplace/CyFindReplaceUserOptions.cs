/*
 * An options page for find and replace with two check boxes bound to CyFindReplaceSettings. Values
 * are loaded from the settings, and any change to a check box raises Dirty so the host knows there
 * is something to apply. OnApplyOk writes both values back and saves. ResetToDefaults resets just
 * these two settings and reloads the boxes.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using NorleNo.Common.Base;

namespace NorleNo.Framework.FindReplace
{
	public class CyFindReplaceUserOptions : UserControl, ICyOptionsControl
	{
		private CyFindReplaceSettings m_settings;

		private IContainer components;
		private CheckBox m_displayInfoCheckbox;
		private CheckBox m_populateTextCheckBox;

		public CyFindReplaceUserOptions(CyFindReplaceSettings settings)
		{
			InitializeComponent();

			m_settings = settings;
			// Values are loaded before the CheckedChanged handlers are attached, so filling the
			// boxes here does not raise Dirty.
			UpdateControlValuesFromSettings();

			m_displayInfoCheckbox.CheckedChanged += StateChanged;
			m_populateTextCheckBox.CheckedChanged += StateChanged;
		}

		private void PerformDispose()
		{
			m_displayInfoCheckbox.CheckedChanged -= StateChanged;
			m_populateTextCheckBox.CheckedChanged -= StateChanged;
		}

		#region UserControlSettingsPage form methods

		protected override void OnLoad(EventArgs e)
		{
			// The handlers are attached by now, so if the settings changed since construction,
			// updating a box raises Dirty.
			UpdateControlValuesFromSettings();
			base.OnLoad(e);
		}

		private void UpdateControlValuesFromSettings()
		{
			m_displayInfoCheckbox.Checked = m_settings.ShowInfoMessages;
			m_populateTextCheckBox.Checked = m_settings.PopulateFindWhat;
		}

		private event EventHandler m_dirty;
		protected virtual void OnDirty(EventArgs e)
		{
			CyBasic.RaiseEvent(m_dirty, this, e);
		}
		public event EventHandler Dirty
		{
			add { m_dirty += value; }
			remove { m_dirty -= value; }
		}

		private void StateChanged(object sender, EventArgs e)
		{
			OnDirty(e);
		}

		#endregion

		#region ICyOptionsControl Members

		public Control Control
		{
			get { return this; }
		}

		public void OnApplyOk()
		{
			m_settings.ShowInfoMessages = m_displayInfoCheckbox.Checked;
			m_settings.PopulateFindWhat = m_populateTextCheckBox.Checked;

			m_settings.Save();
		}

		public void ResetToDefaults()
		{
			m_settings.ResetSetting("ShowInfoMessages", "PopulateFindWhat");
			// Reloading the boxes raises Dirty once for each box whose value changes.
			UpdateControlValuesFromSettings();
		}

		#endregion

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				PerformDispose();
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.m_displayInfoCheckbox = new System.Windows.Forms.CheckBox();
			this.m_populateTextCheckBox = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// m_displayInfoCheckbox
			// 
			this.m_displayInfoCheckbox.AutoSize = true;
			this.m_displayInfoCheckbox.Location = new System.Drawing.Point(5, 6);
			this.m_displayInfoCheckbox.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
			this.m_displayInfoCheckbox.Name = "m_displayInfoCheckbox";
			this.m_displayInfoCheckbox.Size = new System.Drawing.Size(229, 21);
			this.m_displayInfoCheckbox.TabIndex = 0;
			this.m_displayInfoCheckbox.Text = "Display informational messages";
			this.m_displayInfoCheckbox.UseVisualStyleBackColor = true;
			// 
			// m_populateTextCheckBox
			// 
			this.m_populateTextCheckBox.AutoSize = true;
			this.m_populateTextCheckBox.Location = new System.Drawing.Point(5, 34);
			this.m_populateTextCheckBox.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
			this.m_populateTextCheckBox.Name = "m_populateTextCheckBox";
			this.m_populateTextCheckBox.Size = new System.Drawing.Size(390, 21);
			this.m_populateTextCheckBox.TabIndex = 1;
			this.m_populateTextCheckBox.Text = "Automatically populate Find What with text from the editor";
			this.m_populateTextCheckBox.UseVisualStyleBackColor = true;
			// 
			// CyFindReplaceUserOptions
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoScroll = true;
			this.Controls.Add(this.m_populateTextCheckBox);
			this.Controls.Add(this.m_displayInfoCheckbox);
			this.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
			this.Name = "CyFindReplaceUserOptions";
			this.Size = new System.Drawing.Size(440, 370);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
