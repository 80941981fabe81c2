/*
 * Describes a P35 clock configuration as remotable records: Xtal32kHz on or off, PLL source and
 * frequency, master clock source with either a frequency or a divider, ILO value, USB clock
 * source, and bus clock frequency or divider. Records with two public constructors fill one group
 * of fields and leave the other at its default, so a reader must know which constructor was used.
 * Disabled forms come from private constructors behind static factories. Each record's null
 * InitializeLifetimeService keeps remoted instances alive without a lease.
 */
#region Using statements
#endregion

namespace NorleNo.JalneMex {
    #region generic
    [System.Serializable]
    public class CyAutoDwrClockP35Xtal32kHzInfo : System.MarshalByRefObject {

        public readonly bool Enabled = true;

        /// <summary>
        /// Only the two factories below call this; the argument overwrites the true initializer.
        /// </summary>
        private CyAutoDwrClockP35Xtal32kHzInfo(bool enabled) {
            Enabled = enabled;
        }

        public static CyAutoDwrClockP35Xtal32kHzInfo CreateDisabledCfg() {
            return new CyAutoDwrClockP35Xtal32kHzInfo(false);
        }

        public static CyAutoDwrClockP35Xtal32kHzInfo CreateEnabledCfg() {
            return new CyAutoDwrClockP35Xtal32kHzInfo(true);
        }

        public override object InitializeLifetimeService() {
            return null;
        }

    }


    #endregion



    [System.Serializable]
    public class CyAutoDwrClockP35PllInfo : System.MarshalByRefObject {

        public enum Source {
            Imo,
            DigSig,
            Xtal,
        }

        public readonly Source PllSource;

        public readonly double Frequency;

        public readonly CyAutoDwrClockFrequencyUnit FrequencyUnit = CyAutoDwrClockFrequencyUnit.MHz;

        public readonly bool Enabled = true;

        /// <summary>
        /// Runs after the initializers, so the disabled record has Enabled false, PllSource Imo
        /// (the zero value), Frequency 0 and unit MHz.
        /// </summary>
        private CyAutoDwrClockP35PllInfo() {
            Enabled = false;
        }

        public CyAutoDwrClockP35PllInfo(Source pllSource, double frequency, CyAutoDwrClockFrequencyUnit frequencyUnit) {
            PllSource = pllSource;
            Frequency = frequency;
            FrequencyUnit = frequencyUnit;
        }

        public static CyAutoDwrClockP35PllInfo CreateDisabledCfg() {
            return new CyAutoDwrClockP35PllInfo();
        }
        public override object InitializeLifetimeService() {
            return null;
        }

    }//CyAutoDwrClockP35PllInfo

    [System.Serializable]
    public class CyAutoDwrClockP35MasterInfo : System.MarshalByRefObject {

        public enum Source {
            DigSig,
            Imo,
            PllOut,
            Xtal,
        }

        public readonly Source MasterSource = Source.Imo;

        public readonly double Frequency;

        public readonly CyAutoDwrClockFrequencyUnit FrequencyUnit = CyAutoDwrClockFrequencyUnit.MHz;

        public readonly uint Divider;

        /// <summary>
        /// Sets Frequency and FrequencyUnit and leaves Divider at 0.
        /// </summary>
        public CyAutoDwrClockP35MasterInfo(Source masterSource, double frequency, CyAutoDwrClockFrequencyUnit frequencyUnit) {
            MasterSource = masterSource;
            Frequency = frequency;
            FrequencyUnit = frequencyUnit;
        }

        /// <summary>
        /// Sets Divider and leaves Frequency 0 with the MHz initializer; for example, (PllOut, 2)
        /// gives Divider 2 and Frequency 0.
        /// </summary>
        public CyAutoDwrClockP35MasterInfo(Source masterSource, uint divider) {
            MasterSource = masterSource;
            Divider = divider;
        }

        public override object InitializeLifetimeService() {
            return null;
        }

    }//CyAutoDwrClockP35MasterInfo

    [System.Serializable]
    public class CyAutoDwrClockP35IloInfo : System.MarshalByRefObject {
       
        /// <summary>
        /// Members carry no explicit values, so _1kHz is 0, _33kHz is 1 and _100kHz is 2; the
        /// number in a name is not its integer value.
        /// </summary>
        public enum Value {
            _1kHz,
            _33kHz,
            _100kHz,
        } 

        
        public readonly Value IloValue;

        public CyAutoDwrClockP35IloInfo(Value iloValue) {
            IloValue = iloValue;
        }

        public override object InitializeLifetimeService() {
            return null;
        }

    }

    [System.Serializable]
    public class CyAutoDwrClockP35UsbInfo : System.MarshalByRefObject {

        public enum Source {
            Imo1x,
            Imo2x,
            Pll,
            Signal,
        }

        /// <summary>
        /// Enabled is declared first and so has value 0; the constructors turn this enum into the
        /// DivideByTwo bool.
        /// </summary>
        public enum DivideBy2 {
            Enabled,
            Disabled,
        }

        public readonly Source UsbSource = Source.Imo2x;

        public readonly bool Enabled = true;

        public readonly string SourceSignalName;

        public readonly double SourceSignalFrequency;

        public readonly CyAutoDwrClockFrequencyUnit SourceSignalFrequencyUnit = CyAutoDwrClockFrequencyUnit.MHz;

        public readonly double SourceSignalPlusAccuracy;

        public readonly double SourceSignalMinusAccuracy;

        public readonly CyAutoDwrClockAccuracyUnit SourceSignalAccuracyUnit;

        public readonly bool DivideByTwo;

        private CyAutoDwrClockP35UsbInfo() {
            Enabled = false;
        }

        /// <summary>
        /// Fills only UsbSource and DivideByTwo; the signal fields stay null, 0 and MHz. Passing
        /// Source.Signal here leaves no signal details.
        /// </summary>
        public CyAutoDwrClockP35UsbInfo(Source usbSouce, DivideBy2 div2) {
            UsbSource = usbSouce;
            // For example, DivideBy2.Disabled gives DivideByTwo false.
            DivideByTwo =  (div2 == DivideBy2.Enabled) ;
        }

        /// <summary>
        /// Forces UsbSource to Signal and copies the signal's name, frequency and accuracy.
        /// </summary>
        public CyAutoDwrClockP35UsbInfo(
            string sourceSignalName,
            double sourceSignalFrequency, CyAutoDwrClockFrequencyUnit sourceSignalFrequencyUnit,
            double sourceSignalPlusAccuracy, double sourceSignalMinusAccuracy, CyAutoDwrClockAccuracyUnit sourceSignalAccuracyUnit,
            DivideBy2 div2) {
            UsbSource = Source.Signal;
            SourceSignalName = sourceSignalName;
            SourceSignalFrequency = sourceSignalFrequency;
            SourceSignalFrequencyUnit = sourceSignalFrequencyUnit;
            SourceSignalPlusAccuracy = sourceSignalPlusAccuracy;
            SourceSignalMinusAccuracy = sourceSignalMinusAccuracy;
            SourceSignalAccuracyUnit = sourceSignalAccuracyUnit;
            DivideByTwo = (div2 == CyAutoDwrClockP35UsbInfo.DivideBy2.Enabled);
        }

        /// <summary>
        /// Disabled record: Enabled false, UsbSource Imo2x from its initializer, DivideByTwo false.
        /// </summary>
        public static CyAutoDwrClockP35UsbInfo CreatrDisabledCfg() {
            return new CyAutoDwrClockP35UsbInfo();
        }

        public override object InitializeLifetimeService() {
            return null;
        }

    }//CyAutoDwrClockP35UsbInfo

    [System.Serializable]
    public class CyAutoDwrClockP35BusInfo : System.MarshalByRefObject {

        public readonly double Frequency;
        
        public readonly CyAutoDwrClockFrequencyUnit FrequencyUnit = CyAutoDwrClockFrequencyUnit.MHz;

        public readonly uint Divider;

        /// <summary>
        /// Frequency form: Divider stays 0.
        /// </summary>
        public CyAutoDwrClockP35BusInfo(double frequency, CyAutoDwrClockFrequencyUnit frequencyUnit) {
            Frequency = frequency;
            FrequencyUnit = frequencyUnit;            
        }

        /// <summary>
        /// Divider form: Frequency stays 0 and FrequencyUnit MHz.
        /// </summary>
        public CyAutoDwrClockP35BusInfo(uint divider) {            
            Divider = divider;
        }
        public override object InitializeLifetimeService() {
            return null;
        }

    }//CyAutoDwrClockP35BusInfo


}//namespace NorleNo.JalneMex
