/*
 * Edits one clock definition in a WinForms panel and validates it after every change. The user
 * picks a source clock and then enters a frequency with a unit, enters a divider, or chooses an
 * existing clock, and may turn on a plus/minus tolerance. Initialize fills the pickers, writes the
 * given values into the controls and stores the frequency and divider limits while m_initializing
 * holds back most change hooks, then validates once. Every later edit goes through a virtual hook
 * whose base body calls Validate. Validate runs the validators in a fixed order and puts the first
 * error into the message label.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;

namespace NorleNo.Common.Base.Dialogs
{
    /// <summary>
    /// Edits one clock: either a new clock driven by a source clock, set by a desired frequency or
    /// by a divider of the source, or an existing clock; with an optional +/- tolerance. Each entry
    /// is checked by its validator and the first error shows in the message line.
    /// </summary>
    public class CyBaseClockControl : UserControl
    {
        private readonly RadioButton m_rbFreq = new RadioButton { Text = "Frequency:", AutoSize = true };
        private readonly RadioButton m_rbDivider = new RadioButton { Text = "Divider:", AutoSize = true };
        private readonly RadioButton m_rbExisting = new RadioButton { Text = "Existing clock:", AutoSize = true };
        private readonly TextBox m_tbFreq = new TextBox();
        private readonly ComboBox m_cbUnit = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly TextBox m_tbDivider = new TextBox();
        private readonly ComboBox m_cbNewSrc = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly ComboBox m_cbExisting = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly CheckBox m_chkTolerance = new CheckBox { Text = "Tolerance +/- %:", AutoSize = true };
        private readonly TextBox m_tbPlus = new TextBox();
        private readonly TextBox m_tbMinus = new TextBox();
        private readonly Label m_lblMessage = new Label { AutoSize = true };

        /// <summary>
        /// The position of each name is its unit code: the selected index is passed straight to
        /// CyFrequency as the unit, and CyFrequency.Units.Mhz is used as an index into this list.
        /// </summary>
        private static readonly string[] m_units = { "Hz", "kHz", "MHz", "GHz", "THz", "PHz" };

        /// <summary>
        /// Kept beside the radio buttons so the type survives while none of them is checked;
        /// ClockTypeChanged only overwrites it when one of them is checked.
        /// </summary>
        private CyClockControl.CyClockType m_clockType;
        private CyInputClock m_sourceClk;
        /// <summary>
        /// True only inside Initialize; while it is set, Changed skips the text, unit, tolerance
        /// and source hooks.
        /// </summary>
        private bool m_initializing;

        public CyBaseClockControl()
        {
            m_cbUnit.Items.AddRange(m_units);
            m_cbUnit.SelectedIndex = CyFrequency.Units.Mhz;
            TableLayoutPanel table = new TableLayoutPanel { ColumnCount = 3, Dock = DockStyle.Fill, AutoSize = true };
            table.Controls.Add(new Label { Text = "Source:", AutoSize = true }, 0, 0);
            table.Controls.Add(m_cbNewSrc, 1, 0);
            table.Controls.Add(m_rbFreq, 0, 1);
            table.Controls.Add(m_tbFreq, 1, 1);
            table.Controls.Add(m_cbUnit, 2, 1);
            table.Controls.Add(m_rbDivider, 0, 2);
            table.Controls.Add(m_tbDivider, 1, 2);
            table.Controls.Add(m_rbExisting, 0, 3);
            table.Controls.Add(m_cbExisting, 1, 3);
            table.Controls.Add(m_chkTolerance, 0, 4);
            table.Controls.Add(m_tbPlus, 1, 4);
            table.Controls.Add(m_tbMinus, 2, 4);
            table.Controls.Add(m_lblMessage, 0, 5);
            table.SetColumnSpan(m_lblMessage, 3);
            Controls.Add(table);

            // The radio handlers do not go through Changed, so they also run during Initialize;
            // each one fires for the button that becomes unchecked as well as for the one that
            // becomes checked.
            m_rbFreq.CheckedChanged += delegate { ClockTypeChanged(); OnUseFreqChanged(); };
            m_rbDivider.CheckedChanged += delegate { ClockTypeChanged(); OnUseDividerChanged(); };
            m_rbExisting.CheckedChanged += delegate { ClockTypeChanged(); OnIsNewChanged(); };
            m_tbFreq.TextChanged += delegate { Changed(OnFreqChanged); };
            m_cbUnit.SelectedIndexChanged += delegate { Changed(OnFreqChanged); };
            m_tbDivider.TextChanged += delegate { Changed(OnDividerChanged); };
            // SelectionChangeCommitted fires only for choices the user makes, not when Fill sets
            // SelectedItem in code, so filling the pickers never changes the source.
            m_cbNewSrc.SelectionChangeCommitted += delegate { NewSourceChosen(); };
            m_cbExisting.SelectionChangeCommitted += delegate { SetSource(m_cbExisting.SelectedItem as CyInputClock); };
            m_chkTolerance.CheckedChanged += delegate { Changed(OnCheckToleranceChanged); };
            m_tbPlus.TextChanged += delegate { Changed(OnPlusToleranceChanged); };
            m_tbMinus.TextChanged += delegate { Changed(OnMinusToleranceChanged); };
        }

        public virtual CyClockControl.CyClockToleranceInfo ToleranceInfo
        {
            get
            {
                double plus, minus;
                // A text that is not a number leaves plus or minus at 0, so the returned info
                // never signals a parse failure; the validators in Validate see the raw text
                // instead.
                double.TryParse(m_tbPlus.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out plus);
                double.TryParse(m_tbMinus.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out minus);
                return new CyClockControl.CyClockToleranceInfo(plus, minus, m_chkTolerance.Checked);
            }
            set
            {
                m_tbPlus.Text = value.PlusTolerancePercent.ToString(CultureInfo.InvariantCulture);
                m_tbMinus.Text = value.MinusTolerancePercent.ToString(CultureInfo.InvariantCulture);
                m_chkTolerance.Checked = value.UseToleranceChecked;
            }
        }

        public virtual CyClockControl.CyClockType ClockType
        {
            get { return m_clockType; }
            set
            {
                // m_clockType is set before the radios change. Unchecking the old button calls
                // ClockTypeChanged while no button is checked, and that call must keep the new
                // value. For example, going from Freq to Existing first unchecks m_rbFreq while
                // nothing is checked.
                m_clockType = value;
                m_rbFreq.Checked = value == CyClockControl.CyClockType.Freq;
                m_rbDivider.Checked = value == CyClockControl.CyClockType.Divider;
                m_rbExisting.Checked = value == CyClockControl.CyClockType.Existing;
            }
        }

        public virtual uint Divider
        {
            get
            {
                uint divider;
                // Parsed with the current culture, unlike the other fields. Empty, negative,
                // fractional or too-large text gives 0, which Validate then treats as below any
                // nonzero minimum.
                return uint.TryParse(m_tbDivider.Text, out divider) ? divider : 0;
            }
            set { m_tbDivider.Text = value.ToString(CultureInfo.InvariantCulture); }
        }

        public virtual CyInputClock SourceClk
        {
            // Changes only through SetSource, which ignores null, and through Initialize.
            get { return m_sourceClk; }
        }

        public virtual string Message
        {
            get { return m_lblMessage.Text; }
            set { m_lblMessage.Text = value; }
        }

        /// <summary>
        /// Each validator takes the raw control text and returns a CyErr; Check treats a null
        /// validator as accepting everything.
        /// </summary>
        public virtual CyClockControl.CyValidator FreqValidator { get; set; }

        public virtual CyClockControl.CyValidator FreqUnitValidator { get; set; }

        public virtual CyClockControl.CyValidator DividerValidator { get; set; }

        public virtual CyClockControl.CyValidator PlusValidator { get; set; }

        public virtual CyClockControl.CyValidator MinusValidator { get; set; }

        public virtual CyClockControl.CyValidator SourceClkIdValidator { get; set; }

        /// <summary>
        /// The desired frequency; null while the text is no number.
        /// </summary>
        public virtual CyFrequency Frequency
        {
            get
            {
                double value;
                // The unit is the combo's index cast to byte; for example, text "2" with "kHz"
                // selected gives new CyFrequency(2, 1).
                return double.TryParse(m_tbFreq.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out value)
                    ? new CyFrequency(value, (byte)m_cbUnit.SelectedIndex) : null;
            }
            set
            {
                // Null clears the text but keeps the current unit.
                m_tbFreq.Text = value == null ? string.Empty : value.FreqValue.ToString(CultureInfo.InvariantCulture);
                if (value != null)
                {
                    m_cbUnit.SelectedIndex = value.Unit;
                }
            }
        }

        /// <summary>
        /// Fills the pickers and the entries. The additional options are shown by their first
        /// item; choosing one asks its delegate for the clock. readOnly disables editing,
        /// hideTolerance hides the tolerance line; a zero limit means none.
        /// </summary>
        public void Initialize(CyClockControl.CyClockType clkType, CyClockControl.CyClockToleranceInfo toleranceInfo,
                               IEnumerable<CyInputClock> newClkSrcOptions,
                               IEnumerable<CyInputClock> existingClkSrcOptions,
                               IEnumerable<CyPair<object, CyClockControl.CyGetClockDelegate>> additionalNewSrcClkOptions,
                               IEnumerable<CyPair<object, CyClockControl.CyGetClockDelegate>> additionalExistingSrcClkOptions,
                               CyInputClock defaultNewClkSrc, CyInputClock defaultExistingClkSrc,
                               CyFrequency freq, uint divider, CyInputClock srcClk,
                               bool readOnly, bool hideTolerance,
                               double minFreqHz, double maxFreqHz, uint minDivider, uint maxDivider)
        {
            // Set first so the text and picker assignments below trigger no hook; Validate at the
            // end then runs once, with everything, including the limits, in place.
            m_initializing = true;
            Fill(m_cbNewSrc, newClkSrcOptions, additionalNewSrcClkOptions, defaultNewClkSrc);
            Fill(m_cbExisting, existingClkSrcOptions, additionalExistingSrcClkOptions, defaultExistingClkSrc);
            ToleranceInfo = toleranceInfo;
            Frequency = freq;
            Divider = divider;
            ClockType = clkType;
            // A missing srcClk falls back to the default of the picker that matches the clock
            // type: the existing-clock default for Existing, otherwise the new-clock default.
            m_sourceClk = srcClk ?? (clkType == CyClockControl.CyClockType.Existing ? defaultExistingClkSrc : defaultNewClkSrc);
            m_chkTolerance.Visible = m_tbPlus.Visible = m_tbMinus.Visible = !hideTolerance;
            foreach (Control c in new Control[] { m_rbFreq, m_rbDivider, m_rbExisting, m_tbFreq, m_cbUnit, m_tbDivider, m_cbNewSrc, m_cbExisting, m_chkTolerance, m_tbPlus, m_tbMinus })
            {
                c.Enabled = !readOnly;
            }
            // The limits are stored only after the controls are filled, which is why the hooks
            // must stay silent until here; a zero limit turns off that side of the range check.
            m_minFreqHz = minFreqHz;
            m_maxFreqHz = maxFreqHz;
            m_minDivider = minDivider;
            m_maxDivider = maxDivider;
            m_initializing = false;
            Validate();
        }

        private double m_minFreqHz;
        private double m_maxFreqHz;
        private uint m_minDivider;
        private uint m_maxDivider;

        private static void Fill(ComboBox box, IEnumerable<CyInputClock> clocks,
                                 IEnumerable<CyPair<object, CyClockControl.CyGetClockDelegate>> extra, CyInputClock selected)
        {
            box.Items.Clear();
            // A null list adds nothing. Plain clocks come first and the extra options after them,
            // so an extra option is a CyPair item rather than a CyInputClock.
            foreach (CyInputClock clk in clocks ?? new CyInputClock[0])
            {
                box.Items.Add(clk);
            }
            foreach (CyPair<object, CyClockControl.CyGetClockDelegate> option in extra ?? new CyPair<object, CyClockControl.CyGetClockDelegate>[0])
            {
                box.Items.Add(option);
            }
            box.SelectedItem = selected;
        }

        private void NewSourceChosen()
        {
            CyPair<object, CyClockControl.CyGetClockDelegate> option = m_cbNewSrc.SelectedItem as CyPair<object, CyClockControl.CyGetClockDelegate>;
            // An extra option's delegate receives the current source and returns the new one,
            // while a plain item is used as it is. Either way, a null result leaves the source
            // unchanged.
            SetSource(option != null ? option.Second(m_sourceClk) : m_cbNewSrc.SelectedItem as CyInputClock);
        }

        private void SetSource(CyInputClock clk)
        {
            if (clk != null)
            {
                m_sourceClk = clk;
                Changed(OnSourceClkChanged);
            }
        }

        /// <summary>
        /// Makes the clock of the given id and name the source.
        /// </summary>
        public virtual void SetSourceClk(string clkID, string clkName)
        {
            // Goes through SetSource, so it also triggers OnSourceClkChanged unless Initialize is
            // running.
            SetSource(new CyInputClock(clkID, clkName, null));
        }

        private void ClockTypeChanged()
        {
            // Checked in the order Existing, Divider, Freq; with no button checked, the previous
            // type stays.
            if (m_rbExisting.Checked) m_clockType = CyClockControl.CyClockType.Existing;
            else if (m_rbDivider.Checked) m_clockType = CyClockControl.CyClockType.Divider;
            else if (m_rbFreq.Checked) m_clockType = CyClockControl.CyClockType.Freq;
        }

        private void Changed(Action hook)
        {
            if (!m_initializing)
            {
                hook();
            }
        }

        /// <summary>
        /// Runs the validators of the entries in use and shows the first error; true when none.
        /// </summary>
        public new bool Validate()
        {
            // The source check always runs first; when there is no source, the validator is given
            // an empty string.
            CyErr err = Check(SourceClkIdValidator, m_sourceClk != null ? m_sourceClk.Id : string.Empty);
            if (m_clockType == CyClockControl.CyClockType.Freq)
            {
                // Each step runs only while err is still OK, so the message shows the first
                // failure in the order source, frequency text, unit, range, plus, minus.
                err = err.IsOk ? Check(FreqValidator, m_tbFreq.Text) : err;
                err = err.IsOk ? Check(FreqUnitValidator, (string)m_cbUnit.SelectedItem) : err;
                CyFrequency f = Frequency;
                // The range is compared in Hz and is skipped while the text is not a number. For
                // example, min 1000 and max 0 with "0.5" kHz gives 500 Hz, which is below 1000, so
                // the range error appears and names both limits even though one of them is 0.
                if (err.IsOk && f != null && ((m_minFreqHz > 0 && f.GetFrequencyIn(CyFrequency.Units.Hz) < m_minFreqHz) ||
                                              (m_maxFreqHz > 0 && f.GetFrequencyIn(CyFrequency.Units.Hz) > m_maxFreqHz)))
                {
                    err = new CyErr("The frequency must be between {0} Hz and {1} Hz.", m_minFreqHz, m_maxFreqHz);
                }
            }
            else if (m_clockType == CyClockControl.CyClockType.Divider)
            {
                err = err.IsOk ? Check(DividerValidator, m_tbDivider.Text) : err;
                // Divider parses the text again. With min 2, text "1" fails, and text "abc" reads
                // as 0 and fails too, unless DividerValidator has already reported it.
                if (err.IsOk && ((m_minDivider > 0 && Divider < m_minDivider) || (m_maxDivider > 0 && Divider > m_maxDivider)))
                {
                    err = new CyErr("The divider must be between {0} and {1}.", m_minDivider, m_maxDivider);
                }
            }
            // The tolerance entries count only while the box is checked; when hideTolerance hides
            // them, they are still checked if the box is checked.
            if (m_chkTolerance.Checked)
            {
                err = err.IsOk ? Check(PlusValidator, m_tbPlus.Text) : err;
                err = err.IsOk ? Check(MinusValidator, m_tbMinus.Text) : err;
            }
            // An OK result clears any earlier message.
            Message = err.IsOk ? string.Empty : err.Message;
            return err.IsOk;
        }

        private static CyErr Check(CyClockControl.CyValidator validator, string value)
        {
            return validator != null ? validator(value) : CyErr.Ok;
        }

        /// <summary>
        /// These hooks are the only reaction to edits. Each base version just revalidates, so an
        /// override that skips the base leaves the message stale.
        /// </summary>
        protected virtual void OnFreqChanged()
        {
            Validate();
        }

        protected virtual void OnDividerChanged()
        {
            Validate();
        }

        protected virtual void OnSourceClkChanged()
        {
            Validate();
        }

        protected virtual void OnUseFreqChanged()
        {
            Validate();
        }

        protected virtual void OnIsNewChanged()
        {
            Validate();
        }

        protected virtual void OnUseDividerChanged()
        {
            Validate();
        }

        protected virtual void OnPlusToleranceChanged()
        {
            Validate();
        }

        protected virtual void OnMinusToleranceChanged()
        {
            Validate();
        }

        protected virtual void OnCheckToleranceChanged()
        {
            Validate();
        }
    }
}
