/*
 * Describes one M0S8 clock-tree configuration as small remotable records, one per clock element:
 * oscillators with frequency and accuracy, PLL and high-frequency clock settings, system and
 * low-frequency clock source selections, and watchdog timer and RTC settings. Most records carry
 * an Enabled flag. The disabled form comes only from a private parameterless constructor reached
 * through a static factory, while public constructors give enabled records unless they take an
 * enabled argument. Field initializers such as Enabled = true run before any constructor body, so
 * a private constructor's Enabled = false wins. Selection enums are stored as given, with no check
 * against the other records.
 */
#region Using Statements
#endregion

namespace NorleNo.JalneMex {
	#region generic

    [System.Serializable]
    public class CyAutoDwrClockM0S8BleEcoInfo : System.MarshalByRefObject {

        public readonly bool Enabled;

        public readonly uint UndividedFrequencyMhz;

        /// <summary>
        /// Divider is the one field here that is not readonly, so it can be changed after
        /// construction, even on a disabled record.
        /// </summary>
        public uint Divider;

        public readonly double PlusAccuracy;

        public readonly double MinusAccuracy;

        public readonly CyAutoDwrClockAccuracyUnit AccuracyUnit;

        public readonly uint CapacitanceTrimIn;
        public readonly uint CapacitanceTrimOut;

        /// <summary>
        /// Enabled has no initializer, so it is already false here; the disabled record leaves
        /// every other field at zero.
        /// </summary>
        private CyAutoDwrClockM0S8BleEcoInfo() {
            Enabled = false;
        }

        public CyAutoDwrClockM0S8BleEcoInfo(
            uint undividedFrequencyMhz, uint divider, double plusAccuracy, double minusAccuracy, CyAutoDwrClockAccuracyUnit accuracyUnit,
            uint capacitanceTrimIn, uint capacitanceTrimOut) {
            Enabled = true;
            UndividedFrequencyMhz = undividedFrequencyMhz;
            Divider = divider;                
            PlusAccuracy = plusAccuracy; MinusAccuracy = minusAccuracy; AccuracyUnit = accuracyUnit;            
            CapacitanceTrimIn = capacitanceTrimIn; CapacitanceTrimOut = capacitanceTrimOut;
        }

        /// <summary>
        /// Goes through the private constructor, the only way to get Enabled false.
        /// </summary>
        public static CyAutoDwrClockM0S8BleEcoInfo CreateDisabledCfg() {
            return new CyAutoDwrClockM0S8BleEcoInfo();
        }

        /// <summary>
        /// A null lease keeps the remoted record alive until its app domain unloads; the other
        /// MarshalByRefObject records below do the same.
        /// </summary>
        public override object InitializeLifetimeService() {
            return null;
        }

    }//class CyAutoDwrClockM0S8BleEcoInfo


    [System.Serializable]
    public class CyAutoDwrClockM0S8SrssEcoInfo : System.MarshalByRefObject {

        public readonly bool Enabled;

        public readonly double FrequencyInMHz;

        public readonly double PlusAccuracy;

        public readonly double MinusAccuracy;

        public readonly CyAutoDwrClockAccuracyUnit AccuracyUnit;

        public readonly int DriveLevel;

        public readonly int Esr;

        public readonly int CLoad;

        /// <summary>
        /// As with the BLE record, the disabled form leaves frequency, accuracy and drive settings
        /// at zero.
        /// </summary>
        private CyAutoDwrClockM0S8SrssEcoInfo() {
            Enabled = false;
        }

        public CyAutoDwrClockM0S8SrssEcoInfo(
            double frequencyInMHz,
            double plusAccuracy, double minusAccuracy, CyAutoDwrClockAccuracyUnit accuracyUnit,
            int driveLevel, int esr, int cLoad) {
            Enabled = true;
            FrequencyInMHz = frequencyInMHz;
            PlusAccuracy = plusAccuracy; MinusAccuracy = minusAccuracy; AccuracyUnit = accuracyUnit;            
            DriveLevel = driveLevel; Esr = esr; CLoad = cLoad;
        }

        public static CyAutoDwrClockM0S8SrssEcoInfo CreateDisabledCfg() {
            return new CyAutoDwrClockM0S8SrssEcoInfo();
        }

        public override object InitializeLifetimeService() {
            return null;
        }

    }//class CyAutoDwrClockM0S8SrssEcoInfo


    [System.Serializable]
    public class CyAutoDwrClockM0S8ImoInfo : System.MarshalByRefObject {

        #region trim enum
        public enum CyAutoDwrTrim {
            NONE,
            WCO,
            USB,
        }
        #endregion

        public readonly double FrequencyInMHz;

        public readonly CyAutoDwrTrim TrimmedWith;

        /// <summary>
        /// The initializer makes Enabled true for the public constructor; the private constructor
        /// below runs after it and resets it.
        /// </summary>
        public readonly bool Enabled = true;

        /// <summary>
        /// Disabled form: FrequencyInMHz 0 and TrimmedWith NONE, the enum's zero value.
        /// </summary>
        private CyAutoDwrClockM0S8ImoInfo() {
            Enabled = false;
        }

        public CyAutoDwrClockM0S8ImoInfo(double frequencyInMHz, CyAutoDwrTrim trimmedWith) {
            FrequencyInMHz = frequencyInMHz;
            TrimmedWith = trimmedWith;
        }

        public static CyAutoDwrClockM0S8ImoInfo CreateDisabledCfg() {
            return new CyAutoDwrClockM0S8ImoInfo();
        }

        public override object InitializeLifetimeService() {
            return null;
        }

    }//class CyAutoDwrClockM0S8ImoInfo


    /// <summary>
    /// Unlike the other records here, this class does not derive from MarshalByRefObject, so as a
    /// Serializable type it is copied by value when passed across app domains.
    /// </summary>
    [System.Serializable]
    public class CyAutoDwrClockM0S8ExtClkInfo {

        /// <summary>
        /// The disabled record keeps int.MaxValue for both port number and offset; the public
        /// constructor overwrites both.
        /// </summary>
        public readonly int PortNumber = int.MaxValue;

        public readonly int PortOffest = int.MaxValue;

        public readonly double Frequency;

        /// <summary>
        /// MHz stays only on a disabled record; the public constructor replaces it with its
        /// argument.
        /// </summary>
        public readonly CyAutoDwrClockFrequencyUnit FrequencyUnit = CyAutoDwrClockFrequencyUnit.MHz;

        public readonly double PlusAccuracy;

        public readonly double MinusAccuracy;

        public readonly CyAutoDwrClockAccuracyUnit AccuracyUnit;

        public readonly bool Enabled = true;

        private CyAutoDwrClockM0S8ExtClkInfo() {
            Enabled = false;
        }

        public CyAutoDwrClockM0S8ExtClkInfo(int portNumber, int portOffset,
            double frequency, CyAutoDwrClockFrequencyUnit frequencyUnit,
			double plusAccuracy, double minusAccuracy, CyAutoDwrClockAccuracyUnit accuracyUnit) {
            PortNumber = portNumber; PortOffest = portOffset;
			Frequency = frequency; FrequencyUnit = frequencyUnit;
            PlusAccuracy = plusAccuracy; MinusAccuracy = minusAccuracy; AccuracyUnit = accuracyUnit;            
        }

        public static CyAutoDwrClockM0S8ExtClkInfo CreateDisabledCfg() {
            return new CyAutoDwrClockM0S8ExtClkInfo();
        }
    }//class CyAutoDwrClockM0S8ExtClkInfo

    [System.Serializable]
    public class CyAutoDwrClockM0S8DigSigInfo : System.MarshalByRefObject {

        public readonly string SignalName;

        public readonly double Frequency;

        public readonly CyAutoDwrClockFrequencyUnit FrequencyUnit = CyAutoDwrClockFrequencyUnit.MHz;

        public readonly double PlusAccuracyPercent;

        public readonly double MinusAccuracyPercent;

        public readonly CyAutoDwrClockAccuracyUnit AccuracyUnit;

        public readonly bool Enabled = true;

        private CyAutoDwrClockM0S8DigSigInfo() {
            Enabled = false;
        }

        /// <summary>
        /// Disabled record: null SignalName, frequency 0 in MHz, Enabled false.
        /// </summary>
        public static CyAutoDwrClockM0S8DigSigInfo CreateDisabledCfg() {
            return new CyAutoDwrClockM0S8DigSigInfo();
        }

        public CyAutoDwrClockM0S8DigSigInfo(
            string signalName,
            double frequency, CyAutoDwrClockFrequencyUnit frequencyUnit,
            double plusAccuracyPercent, double minusAccuracyPercent, CyAutoDwrClockAccuracyUnit accuracyUnit
            ) {
            SignalName = signalName;
            Frequency = frequency; FrequencyUnit = frequencyUnit;
            PlusAccuracyPercent = plusAccuracyPercent; MinusAccuracyPercent = minusAccuracyPercent; AccuracyUnit = accuracyUnit;
        }

        public override object InitializeLifetimeService() {
            return null;
        }

    }//class CyAutoDwrClockM0S8DigSigInfo

    [System.Serializable]
    public class CyAutoDwrClockM0S8PllDPllDirectSelInfo : System.MarshalByRefObject {

        #region sel source

        public enum Source {
            ECO,
            IMO,
            EXTCLK,
            DIGSIG1,
            DIGSIG2,
            DIGSIG3,
            DIGSIG4,
        }//enum Source

        #endregion

        /// <summary>
        /// SelSource is a plain field, so the chosen source can be switched after construction.
        /// </summary>
        public Source SelSource;

        public CyAutoDwrClockM0S8PllDPllDirectSelInfo(Source src) {
            SelSource = src;
        }

        public override object InitializeLifetimeService() {
            return null;
        }

    }//class CyAutoDwrClockM0S8PllDPllDirectSelInfo

    public class CyAutoDwrClockM0S8PllInfo : System.MarshalByRefObject {

        public readonly double FrequencyInMHz;

        /// <summary>
        /// True only while both P and Q are -1, which holds after the frequency constructor and for
        /// the disabled record. For example, new (48.0) gives true and new (4, 2) gives false.
        /// Check Enabled first, since a disabled record also reports true.
        /// </summary>
        public bool DesiredFrequencySet {
            get {
                return (P == -1 && Q == -1);
            }
        }

        public readonly bool Enabled = true;

        /// <summary>
        /// -1 is the starting value for P and Q; only the (p, q) constructor changes them.
        /// </summary>
        public readonly int P = -1;

        public readonly int Q = -1;

        private CyAutoDwrClockM0S8PllInfo() {
            Enabled = false;
        }
        
        public CyAutoDwrClockM0S8PllInfo(double frequencyInMHz) {
            FrequencyInMHz = frequencyInMHz;
        }

        /// <summary>
        /// Leaves FrequencyInMHz at 0. Passing -1 for just one of p and q makes both
        /// DesiredFrequencySet and PQSet false.
        /// </summary>
        public CyAutoDwrClockM0S8PllInfo(int p, int q) {
            P = p; Q = q;
        }

        /// <summary>
        /// True only when neither P nor Q is -1; for example, (4, 2) gives true and (4, -1) gives
        /// false.
        /// </summary>
        public bool PQSet { get { return (this.P != -1 && this.Q != -1); } }

        public static CyAutoDwrClockM0S8PllInfo CreateDisabledCfg() {
            return new CyAutoDwrClockM0S8PllInfo();
        }

        public override object InitializeLifetimeService() {
            return null;
        }

    }//CyAutoDwrClockM0S8PllInfo

    [System.Serializable]
    public class CyAutoDwrClockM0S8HfClkInfo : System.MarshalByRefObject {

        /// <summary>
        /// Explicit values 0 to 7 fix each source's integer value, so casts to and from int stay
        /// stable even if members are reordered.
        /// </summary>
        public enum Source {
            DirectSel=0,
            PLL1Sel=1,
            PLL1=2,
            PLL0Sel=3,
            PLL0=4,
            DPLLSel=5,
            ExtClk=6,
            Eco=7,
        }

        public readonly Source HfClkSource;

        /// <summary>
        /// Stored as given, with no range check.
        /// </summary>
        public readonly uint Divider;

        public CyAutoDwrClockM0S8HfClkInfo(Source hfClkSource, uint divider) {
            HfClkSource = hfClkSource;
            Divider = divider;
        }

        public override object InitializeLifetimeService() {
            return null;
        }

    }//class CyAutoDwrClockM0S8HfClkInfo

    [System.Serializable]
    public class CyAutoDwrClockM0S8SysClkInfo : System.MarshalByRefObject {

        /// <summary>
        /// Each member's value equals its division ratio, so (int)Divider._16 is 16. A cast from
        /// another int such as 3 still compiles and yields an unnamed value.
        /// </summary>
        public enum Divider {
            _1=1,
            _2=2,
            _4=4,
            _8=8,
            _16=16,
            _32=32,
            _64=64,
            _128=128,
        }

        public readonly Divider SysClkDivider;

        public CyAutoDwrClockM0S8SysClkInfo(Divider sysClkDivider) {
            SysClkDivider = sysClkDivider;
        }

        public override object InitializeLifetimeService() {
            return null;
        }

    }//CyAutoDwrClockM0S8SysClkInfo

    [System.Serializable]
    public class CyAutoDwrClockM0S8IloInfo : System.MarshalByRefObject {

        public readonly bool Enabled = true;

        /// <summary>
        /// Private, so records come only from the two factories below; the argument overwrites the
        /// Enabled initializer.
        /// </summary>
        private CyAutoDwrClockM0S8IloInfo(bool enabled) {
            Enabled = enabled;
        }

        public static CyAutoDwrClockM0S8IloInfo CreateDisabledCfg() {
            return new CyAutoDwrClockM0S8IloInfo(false);
        }

        public static CyAutoDwrClockM0S8IloInfo  CreateEnabledCfg() {
            return new CyAutoDwrClockM0S8IloInfo(true);
        }


        public override object InitializeLifetimeService() {
            return null;
        }

    }//CyAutoDwrClockM0S8IloInfo

    [System.Serializable]
    public class CyAutoDwrClockM0S8LfClkInfo : System.MarshalByRefObject {

        /// <summary>
        /// WCO is 0, so a default Source is WCO.
        /// </summary>
        public enum Source { 
            WCO=0,
            ILO=1,
        }

        public readonly Source LfClkSource;

        public CyAutoDwrClockM0S8LfClkInfo(Source source) {
            LfClkSource = source;
        }

        public override object InitializeLifetimeService() {
            return null;
        }

    }//CyAutoDwrClockM0S8LfClkInfo 

    [System.Serializable]
    public class CyAutoDwrClockM0S8WcoInfo : System.MarshalByRefObject {


        public readonly double PlusAccuracy;

        public readonly double MinusAccuracy;

        public readonly CyAutoDwrClockAccuracyUnit AccuracyUnit;

        /// <summary>
        /// The true initializers are always overwritten by the constructor's arguments, and that
        /// constructor is the only way to build this record.
        /// </summary>
        public readonly bool HighPower = true;

        public readonly bool Enabled = true;

        public CyAutoDwrClockM0S8WcoInfo(double plusAccuracy, double minusAccuracy, CyAutoDwrClockAccuracyUnit accuracyUnit, bool highPower, bool enabled) {            
            PlusAccuracy = plusAccuracy; MinusAccuracy = minusAccuracy; AccuracyUnit = accuracyUnit;
            HighPower = highPower; Enabled = enabled;
        }

        public override object InitializeLifetimeService() {
            return null;
        }

    }//class CyAutoDwrClockM0S8WcoInfo  

    [System.Serializable]
    public class CyAutoDwrClockM0S8WdtIsrInfo : System.MarshalByRefObject {

        public readonly bool GenerateIsr;

        public CyAutoDwrClockM0S8WdtIsrInfo(bool generateIsr) {
            GenerateIsr = generateIsr;
        }

        public override object InitializeLifetimeService() {
            return null;
        }

    }//CyAutoDwrClockM0S8WdtIsrInfo

    [System.Serializable]
    public class CyAutoDwrClockM0S8TimerSelInfo : System.MarshalByRefObject {

        public enum Source {
            WCO=0,
            ILO=1,
        }

        public Source TimerSelSource;

        public CyAutoDwrClockM0S8TimerSelInfo(Source src) {
            TimerSelSource = src;
        }

        public override object InitializeLifetimeService() {
            return null;
        }

    }//class CyAutoDwrClockM0S8TimerSelInfo

    [System.Serializable]
    public class CyAutoDwrClockM0S8TimerInfo : System.MarshalByRefObject {

        public enum WdtMode {
            FREE_RUNNING_TIMER,
            PERIODIC_TIMER,
            WATCHDOG,
            WATCHDOG_WITH_ISR,
        }

        /// <summary>
        /// Mode, DividerIdx and Enabled are plain fields and can be changed after construction.
        /// </summary>
        public WdtMode Mode;

        public uint DividerIdx;

        public bool Enabled = true;

        /// <summary>
        /// Keeps Enabled true from the field initializer.
        /// </summary>
        public CyAutoDwrClockM0S8TimerInfo(WdtMode wdtMode, uint dividerIdx) {
            Mode = wdtMode; DividerIdx = dividerIdx;
        }

        /// <summary>
        /// The private constructor sets Enabled false, then the object initializer sets it back to
        /// true. The result is an enabled record with Mode FREE_RUNNING_TIMER and DividerIdx 0.
        /// </summary>
        public static CyAutoDwrClockM0S8TimerInfo CreateEnabledCfg() {
                return new CyAutoDwrClockM0S8TimerInfo() { Enabled = true };
        }

        private CyAutoDwrClockM0S8TimerInfo() {
            Enabled = false;
        }

        public override object InitializeLifetimeService() {
            return null;
        }

    }//class CyAutoDwrClockM0S8TimerInfo


    [System.Serializable]
    public class CyAutoDwrClockM0S8RtcSelInfo : System.MarshalByRefObject {

        /// <summary>
        /// NONE is the zero value, so it is the default for an unset Source.
        /// </summary>
        public enum Source {
            NONE,
            Timer0,
            Timer1,
            Timer2,
        }

        public Source RtcSelSource;

        public CyAutoDwrClockM0S8RtcSelInfo(Source src) {
            RtcSelSource = src;
        }

        public override object InitializeLifetimeService() {
            return null;
        }

    }//class CyAutoDwrClockM0S8RtcSelInfo

    #endregion

}
