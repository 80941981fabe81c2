#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

#endregion

namespace NorleNo.Common.Base.Controls
{
	/// <summary>
	/// Allows the user to enter a frequency value, and one of several units
	/// </summary>
	public sealed class CyFreqControl : UserControl
	{
		#region Fields

		private readonly object m_lock = new object();
		private CyFrequency m_min;
		private CyFrequency m_max;
		private bool m_userSetFrequency;
		private bool m_displayHzAsOption;

		private bool m_convertWhenSwitchingUnits;
		private CyFrequency m_currentFrequency;

		private List<CyPair<string, byte>> m_unitList;

		private IContainer components = null;
		private ComboBox m_unitComboBox;
		private CyNumberTextBox m_freqTextBox;

		#endregion

		#region Events

		private event EventHandler m_freqChanged;

		/// <summary>
		/// Fired every time the frequency CyFrequency object changes.
		/// </summary>
		public event EventHandler FrequencyChanged
		{
			add
			{
				lock (m_lock)
					m_freqChanged += value;
			}
			remove
			{
				lock (m_lock)
					m_freqChanged -= value;
			}
		}

		#endregion

		#region Properties

		/// <summary>
		/// Allows the user to switch to displaying values in Hz even if one of the other options is selected (thushiding the freq unit)
		/// </summary>
		public bool DisplayHzAsOption
		{
			get { return m_displayHzAsOption; }
			set
			{
				m_displayHzAsOption = value;
				SyncUI();
			}
		}

		/// <summary>
		/// When switching units, the value entered is converted to the new units.
		/// If set to false, the number entered will stay the same, but will be in the new scale.
		/// </summary>
		public bool ConvertWhenSwitchingUnits
		{
			get { return m_convertWhenSwitchingUnits; }
			set { m_convertWhenSwitchingUnits = value; }
		}

		/// <summary>
		/// Gets the new value allowed by the user.
		/// </summary>
		public CyFrequency Frequency
		{
			get { return m_currentFrequency; }
			set
			{
				m_currentFrequency = value;
				SyncUI();
			}
		}

		/// <summary>
		/// The lower bound for entered values, a non-editble range.
		/// </summary>
		public CyFrequency MinimumFreq
		{
			get { return m_min; }
			set
			{
				m_min = value;
				SyncUI();
			}
		}

		/// <summary>
		/// The upper bound fr entered values.
		/// </summary>
		public CyFrequency MaximumFreq
		{
			get { return m_max; }
			set
			{
				m_max = value;
				SyncUI();
			}
		}

		/// <summary>
		/// False if the control is readonly
		/// </summary>
		public bool UserCanSetUnits
		{
			get
			{
				return m_unitComboBox.Enabled;
			}
			set
			{
				m_unitComboBox.Enabled = value;
			}
		}

		#endregion

		/// <summary>
		/// Constructor.
		/// The frequency is initialized to 24Mhz
		/// </summary>
		public CyFreqControl()
		{
			InitializeComponent();
			// The controls get repositioned slightly if the main form has a default font other than
			// Pt 8.25 Microsoft Sans Serif.  The code was written to account for a form with that
			// default font, so inheriting AutoScaleMode means that the same resizing doesn't occur.
			AutoScaleMode = AutoScaleMode.Inherit;
			// Sets the background to control's parent's color so the control won't be misaligned because of
			// unit differences
			BackColor = Color.Transparent;
			m_unitComboBox.DisplayMember = "First";
			m_unitComboBox.ValueMember = "Second";
			m_unitComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			// The value starts at 24 MHz. Since no limits are set yet, it is not clamped.
			m_currentFrequency = new CyFrequency(24, CyFrequency.Units.Mhz);
		}

		/// <summary>
		/// Manual clean up function, and makes sure everything is unhooked so there are no memory leaks.
		/// </summary>
		private void PerformDispose()
		{
			UnhookEventHandlers();
		}

		private void OnFrequencyChanged(EventArgs e)
		{
			CyBasic.RaiseEvent(m_freqChanged, this, e);
		}

		private void m_freqTextBox_TextChanged(object sender, EventArgs e)
		{
			// This flag is never cleared, so after the first edit every later sync clamps to the
			// limits.
			m_userSetFrequency = true;
		}

		private void m_unitComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			// With conversion on, 24 MHz switched to kHz becomes 24000 kHz. With it off, the
			// number 24 is kept and becomes 24 kHz.
			byte newUnitVal = (byte)m_unitComboBox.SelectedValue;
			double newFreq = m_convertWhenSwitchingUnits
			                 	? m_currentFrequency.GetFrequencyIn(newUnitVal)
			                 	: m_currentFrequency.FreqValue;
			m_currentFrequency = new CyFrequency(newFreq, newUnitVal);
			SyncUI();
			OnFrequencyChanged(EventArgs.Empty);
		}

		private void m_freqTextBox_Validated(object sender, EventArgs e)
		{
			double newFreqVal;
			// This uses the current culture, as the text is checked and written with.
			// Text that fails to parse leaves the frequency unchanged and raises no event.
			bool success = double.TryParse(m_freqTextBox.Text, out newFreqVal);
			if (success)
			{
				// The frequency is clamped to the limits and the UI is synced before the event is raised.
				m_currentFrequency = new CyFrequency(newFreqVal, m_currentFrequency.Unit);
				EnsureFreqIsInRange();
				SyncUI();
				OnFrequencyChanged(EventArgs.Empty);
			}
		}

		private void SyncUI()
		{
			// Handlers are detached while the text box and combo box are rewritten, so the
			// assignments below do not mark the value as user-set or re-enter the unit change
			// handler.
			UnhookEventHandlers();

			// Clamping only starts once the text has been edited, so a value set from code before
			// any typing is shown as given even if it lies outside the limits.
			if (m_userSetFrequency)
			{
				EnsureFreqIsInRange();
			}

			m_freqTextBox.Text = m_currentFrequency.FreqValue.ToString(CultureInfo.CurrentCulture);
			
			m_unitList = new List<CyPair<string, byte>>();
			if (m_displayHzAsOption || m_currentFrequency.Unit == CyFrequency.Units.Hz)
			{
				m_unitList.Add(new CyPair<string, byte>("Hz", CyFrequency.Units.Hz));
			}
			// kHz is listed unless both limits are set and the range between them, in kHz, does not
			// overlap [1, 1000). For example, a minimum of 2 MHz (2000 kHz) and a maximum of 5 MHz
			// (5000 kHz) drop kHz from the list.
			if (!(m_min != null && m_max != null && (m_max.GetFrequencyIn(CyFrequency.Units.Khz) < 1 ||
			                                         m_min.GetFrequencyIn(CyFrequency.Units.Khz) >= 1000)))
			{
				m_unitList.Add(new CyPair<string, byte>("kHz", CyFrequency.Units.Khz));
			}
			// The same rule applies for MHz: it is dropped only when both limits exist and the range
			// between them does not overlap [1, 1000) MHz.
			if (!(m_min != null && m_max != null && (m_max.GetFrequencyIn(CyFrequency.Units.Mhz) < 1 ||
			                                         m_min.GetFrequencyIn(CyFrequency.Units.Mhz) >= 1000)))
			{
				m_unitList.Add(new CyPair<string, byte>("MHz", CyFrequency.Units.Mhz));
			}
			// GHz, THz and PHz are never offered as choices. They appear only so that a value
			// already in that unit can still be selected.
			if (m_currentFrequency.Unit == CyFrequency.Units.Ghz)
			{
				m_unitList.Add(new CyPair<string, byte>("GHz", CyFrequency.Units.Ghz));
			}
			if (m_currentFrequency.Unit == CyFrequency.Units.Thz)
			{
				m_unitList.Add(new CyPair<string, byte>("THz", CyFrequency.Units.Thz));
			}
			if (m_currentFrequency.Unit == CyFrequency.Units.Phz)
			{
				m_unitList.Add(new CyPair<string, byte>("PHz", CyFrequency.Units.Phz));
			}
			m_unitComboBox.DataSource = m_unitList;
			// This must come after the DataSource is set. If the current unit is not in the list,
			// the selection stays empty.
			m_unitComboBox.SelectedValue = m_currentFrequency.Unit;

			HookupEventHandlers();
		}

		private void HookupEventHandlers()
		{
			m_freqTextBox.Validated += new EventHandler(m_freqTextBox_Validated);
			m_freqTextBox.TextChanged += new EventHandler(m_freqTextBox_TextChanged);
			m_unitComboBox.SelectedIndexChanged += new EventHandler(m_unitComboBox_SelectedIndexChanged);
		}

		private void UnhookEventHandlers()
		{
			m_freqTextBox.Validated -= new EventHandler(m_freqTextBox_Validated);
			m_freqTextBox.TextChanged -= new EventHandler(m_freqTextBox_TextChanged);
			m_unitComboBox.SelectedIndexChanged -= new EventHandler(m_unitComboBox_SelectedIndexChanged);
		}

		/// <summary>
		/// Makes sure the current CyFrequency object is within the range specified
		/// </summary>
		private void EnsureFreqIsInRange()
		{
			double newValue = m_currentFrequency.FreqValue;
			if (MinimumFreq != null)
			{
				double minVal = MinimumFreq.GetFrequencyIn(m_currentFrequency.Unit);
				newValue = Math.Max(newValue, minVal);
			}
			if (MaximumFreq != null)
			{
				double maxVal = MaximumFreq.GetFrequencyIn(m_currentFrequency.Unit);
				newValue = Math.Min(newValue, maxVal);
			}
			// A new object is built even when nothing changed, so the min/max result always
			// replaces the current frequency. Both limits are converted to the current unit first.
			m_currentFrequency = new CyFrequency(newValue, m_currentFrequency.Unit);
		}

		/// <summary>
		/// Makes sure the UI is synced with the data.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnLoad(EventArgs e)
		{
			// This first sync hooks up the child control handlers. Until it runs, typing and unit
			// changes are ignored.
			SyncUI();
			base.OnLoad(e);
		}

		/// <summary>
		/// Sends the focus to the frequency entry UI
		/// </summary>
		/// <param name="selectAll">True if the entire chaarcter should be selected too</param>
		public void FocusFrequency(bool selectAll)
		{
			if (selectAll)
			{
				// The selection is made before focus is given, so it is in place when the box
				// becomes active.
				m_freqTextBox.SelectAll();
			}
			m_freqTextBox.Focus();
		}

		/// <summary>
		/// Cleanup events
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// This unhooks the child handlers before the components are disposed.
				PerformDispose();
			}
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			m_unitComboBox = new ComboBox();
			m_freqTextBox = new CyNumberTextBox();
			SuspendLayout();
			// 
			// m_unitComboBox
			// 
			m_unitComboBox.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			m_unitComboBox.FormattingEnabled = true;
			m_unitComboBox.Location = new Point(55, 0);
			m_unitComboBox.Name = "m_unitComboBox";
			m_unitComboBox.Size = new Size(59, 21);
			m_unitComboBox.TabIndex = 2;
			// 
			// m_freqTextBox
			// 
			m_freqTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			m_freqTextBox.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
			m_freqTextBox.Location = new Point(0, 0);
			m_freqTextBox.Name = "m_freqTextBox";
			m_freqTextBox.RequireInteger = false;
			m_freqTextBox.Size = new Size(53, 21);
			m_freqTextBox.TabIndex = 1;
			// 
			// CyFreqControl
			// 
			AutoScaleMode = AutoScaleMode.Inherit;
			AutoSizeMode = AutoSizeMode.GrowAndShrink;
			BackColor = Color.Transparent;
			Controls.Add(m_freqTextBox);
			Controls.Add(m_unitComboBox);
			Name = "CyFreqControl";
			Size = new Size(115, 24);
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
