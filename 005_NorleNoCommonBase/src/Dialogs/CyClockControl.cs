/*
 * Dialog control for choosing and configuring a clock, layered over CyBaseClockControl. It
 * declares the nested types the control works with: the tolerance record, the clock-type choice,
 * and the delegates for fetching a clock and validating text. Every property and
 * change-notification override here only forwards to the base class, so the behaviour lives in the
 * base. The added Initialize overload takes a shorter argument list and fills in the base method's
 * extra arguments with empty or zero values.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace NorleNo.Common.Base.Dialogs
{
    public class CyClockControl : CyBaseClockControl
    {
        /// <summary>
        /// An immutable record of the plus/minus tolerance percentages and the checkbox state; its
        /// private setters allow values only through the constructor.
        /// </summary>
        public class CyClockToleranceInfo
        {
            public double PlusTolerancePercent { get; private set; }
            public double MinusTolerancePercent { get; private set; }
            public bool UseToleranceChecked { get; private set; }

            public CyClockToleranceInfo(double plus, double minus, bool isChecked)
            {
                PlusTolerancePercent = plus;
                MinusTolerancePercent = minus;
                UseToleranceChecked = isChecked;
            }
        }

        /// <summary>
        /// Selects whether the clock is given by frequency or by divider, or is an existing clock.
        /// </summary>
        public enum CyClockType
        {
            Freq,
            Divider,
            Existing,
        }

        /// <summary>
        /// Takes the currently selected input clock and returns the clock to use in its place.
        /// </summary>
        public delegate CyInputClock CyGetClockDelegate(CyInputClock currentInputClk);

        /// <summary>
        /// Checks one text value and reports the result as a CyErr.
        /// </summary>
        public delegate CyErr CyValidator(string value);

        /// <summary>
        /// Each property override below reads and writes the base implementation directly, with no
        /// checking or conversion added.
        /// </summary>
        public override CyClockToleranceInfo ToleranceInfo
        {
            get { return base.ToleranceInfo; }

            set { base.ToleranceInfo = value; }
        }

        public override CyClockType ClockType
        {
            get { return base.ClockType; }

            set { base.ClockType = value; }
        }

        public override uint Divider
        {
            get { return base.Divider; }

            set { base.Divider = value; }
        }

        /// <summary>
        /// Only the getter is overridden here; the source clock is changed through SetSourceClk.
        /// </summary>
        public override CyInputClock SourceClk
        {
            get { return base.SourceClk; }
        }

        public override string Message
        {
            get { return base.Message; }

            set { base.Message = value; }
        }

        public override CyValidator FreqValidator
        {
            get { return base.FreqValidator; }

            set { base.FreqValidator = value; }
        }

        public override CyValidator FreqUnitValidator
        {
            get { return base.FreqUnitValidator; }

            set { base.FreqUnitValidator = value; }
        }

        public override CyValidator DividerValidator
        {
            get { return base.DividerValidator; }

            set { base.DividerValidator = value; }
        }

        public override CyValidator PlusValidator
        {
            get { return base.PlusValidator; }

            set { base.PlusValidator = value; }
        }

        public override CyValidator MinusValidator
        {
            get { return base.MinusValidator; }

            set { base.MinusValidator = value; }
        }

        public override CyValidator SourceClkIdValidator
        {
            get { return base.SourceClkIdValidator; }

            set { base.SourceClkIdValidator = value; }
        }

        public override CyFrequency Frequency
        {
            get { return base.Frequency; }

            set { base.Frequency = value; }
        }

        /// <summary>
        /// Forwards to the longer base Initialize. It passes a new empty array for the second list
        /// of clock-source options, false for two flags, and 0 for the four numeric arguments that
        /// follow. Callers who need those extra arguments must call the base overload themselves.
        /// </summary>
        public void Initialize(CyClockType clkType, CyClockToleranceInfo toleranceInfo,
                               IEnumerable<CyInputClock> newClkSrcOptions,
                               IEnumerable<CyInputClock> existingClkSrcOptions,
                               IEnumerable<CyPair<object, CyGetClockDelegate>> additionalNewSrcClkOptions,
                               CyInputClock defaultNewClkSrc, CyInputClock defaultExistingClkSrc,
                               CyFrequency freq, uint divider, CyInputClock srcClk)
        {
            Initialize(clkType, toleranceInfo, newClkSrcOptions, existingClkSrcOptions, additionalNewSrcClkOptions,new CyPair<object, CyGetClockDelegate>[0],
                defaultNewClkSrc, defaultExistingClkSrc, freq, divider, srcClk, false, false, 0, 0, 0, 0);
        }

        /// <summary>
        /// Each change hook below only calls the base handler, so whatever the base class does when
        /// a value changes is left as it is.
        /// </summary>
        protected override void OnFreqChanged()
        {
            base.OnFreqChanged();
        }

        protected override void OnDividerChanged()
        {
            base.OnDividerChanged();
        }

        protected override void OnSourceClkChanged()
        {
            base.OnSourceClkChanged();
        }

        protected override void OnUseFreqChanged()
        {
            base.OnUseFreqChanged();
        }

        protected override void OnIsNewChanged()
        {
            base.OnIsNewChanged();
        }

        protected override void OnUseDividerChanged()
        {
            base.OnUseDividerChanged();
        }

        protected override void OnPlusToleranceChanged()
        {
            base.OnPlusToleranceChanged();
        }

        protected override void OnMinusToleranceChanged()
        {
            base.OnMinusToleranceChanged();
        }


        protected override void OnCheckToleranceChanged()
        {
            base.OnCheckToleranceChanged();
        }

        /// <summary>
        /// Passes the clock ID and name straight to the base class.
        /// </summary>
        public override void SetSourceClk(string clkID, string clkName)
        {
            base.SetSourceClk(clkID, clkName);
        }
    }
}
