/*
 * Models a simulation endpoint on top of CommURI and stores its settings as colon-separated
 * fields. Group holds the simulation type and the sample count, and Item holds the frequency, a
 * linear-return flag and a pause flag. Typed properties read and write those fields directly.
 * SamplesString and FrequencyString take user text, check each value against the other, set Error,
 * and only commit valid numbers back into Group or Item. Error drives BorderThickness, and changes
 * are announced through SetChanged.
 */
using System;
using ConfigSuite;
using System.Text.RegularExpressions;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;

namespace Kernel.Helpers
{
    /// <summary>
    /// Class that represent a Simulation Protocol.
    /// </summary>
    public class SimURI : CommURI, ISimURI
    {
        /// <summary>
        /// Constructor with a URI.
        /// </summary>
        /// <param name="uri">URI of the protocol. Format: schema://userinfo@{Device}:{Channel}[?params=value[&params=value]*][#fragment]</param>
        public SimURI(string uri): base(uri)
        {
            //Initiate Strings.
            _samples_string = "";
            _frequency_string = "";

            //Format Strings correctly.
            _samples_string = Samples.ToString();
            // The text mirrors start from the values parsed out of the URI, so a URI without them
            // shows the defaults of 10 samples and 10000.
            _frequency_string = Frequency.ToString();
        }

        //Protocol Parameters.
        public SimulationType SimType
        {
            get
            {
                // Element 0 of Group is the type name. An empty field falls back to Linear, and a
                // name that is not a SimulationType member makes Enum.Parse throw.
                string type = StringLine.GetElement(Group, 0, ':');
                if (!String.IsNullOrEmpty(type))
                    return (SimulationType)Enum.Parse(typeof(SimulationType), type);
                else
                    return SimulationType.Linear;
            }
            set
            {
                if (SimType != value)
                {
                    // The old Group is kept because the reset below depends on the type being
                    // left, not the one being entered.
                    string oldValue = Group;
                    Group = StringLine.SetElement(Group, 0, value.ToString(), ':');
                    //Change default parameters on type changing.
                    if (oldValue.Split(':')[0] == SimulationType.RandomNumbers.ToString())
                    {
                        // Leaving RandomNumbers restores a frequency of 10000 and 10 samples in
                        // both the URI fields and the backing values. The text mirrors are then
                        // refreshed so the view shows the new defaults.
                        Item = StringLine.SetElementInt(Item, 0, 10000, ':');
                        Group = StringLine.SetElementInt(Group, 1, 10, ':');
                        Frequency = 10000;
                        Samples = 10;
                        _frequency_string = Frequency.ToString();
                        _samples_string = Samples.ToString();
                        SetChanged("FrequencyString");
                        SetChanged("SamplesString");
                    }
                    SetChanged("SimType");
                }
            }
        }

        //Error status.
        private string _Error;

        /// <summary>
        /// Thickness of the border to show this protocol has an error.
        /// </summary>
        public int BorderThickness
        {
            get
            {
                // Any non-empty error message gives a border of 1, so the view outlines the
                // protocol while an error is set.
                if (String.IsNullOrEmpty(_Error))
                    return 0;
                else
                    return 1;
            }
        }

        /// <summary>
        /// Error status.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public string Error
        {
            get
            {
                return _Error;
            }
            set
            {
                if (_Error != value)
                {
                    _Error = value;
                    SetChanged("Error");
                }
            }
        }


        //Samples: [Simulation Type]:[Number of Samples]
        private int _samples;
        private string _samples_string;

        /// <summary>
        /// Number of samples of the signal. This needs to be of higher value to smooth the signal and allow higher frequencies but use more memory.
        /// </summary>
        public string SamplesString
        {
            get
            {
                return _samples_string;
            }
            set
            {
                int n;
                // Input is checked in layers: syntax, then parse, then range. Each failure writes
                // its own message into Error and logs it.
                if (RegularExpressions.NumericSintax.IsMatch(value)) //Numbers only.
                {
                    // TryParse fails for digit strings too large for Int32, which is why its else
                    // branch is treated as out of range.
                    if (Int32.TryParse(value, out n)) //Is a number.
                    {
                        if (n < 3)
                        {
                            Error = string.Format(StringTable.Communication_SineSamples_Error, 3);
                        }
                        else if (Frequency / n >= 500)
                        {
                            // Integer division of frequency by samples must reach 500. With a
                            // frequency of 10000, 20 samples gives 500 and passes, while 21 gives
                            // 476 and sets the ratio error.
                            Error = null;
                        }
                        else
                        {
                            Error = string.Format(StringTable.Communication_Ratio_PeriodSamples_Error, 500);
                        }

                        // Repeating the current text skips the commit and the log, although Error
                        // has already been updated above.
                        if (_samples_string != value)
                        {
                            _samples_string = value; //Assign final value.
                            // Invalid numbers are still shown as typed, but only valid ones reach
                            // Samples and element 1 of Group.
                            if (!String.IsNullOrEmpty(Error))
                            {
                                Logger.Log(LogLevel.MessageSeverity.Error, Error);
                            }
                            else
                            {
                                Samples = n; //Set Value.
                                Group = StringLine.SetElementInt(Group, 1, n, ':');
                            }
                            // Both mirrors are announced because the validity of each one depends
                            // on the value of the other.
                            SetChanged("SamplesString");
                            SetChanged("FrequencyString");
                        }
                    }
                    else //Out of range.
                    {
                        Error = StringTable.Communication_Ratio_InvalidMaxValue;
                        Logger.Log(LogLevel.MessageSeverity.Error, Error);
                    }
                }
                else if (!String.IsNullOrEmpty(value)) //No a valid number.
                {
                    Error = StringTable.Communication_Ratio_InvalidSyntax;
                    Logger.Log(LogLevel.MessageSeverity.Error, Error);
                }
                else //Empty String.
                {
                    Error = StringTable.Communication_Ratio_UndefinedValue;
                    Logger.Log(LogLevel.MessageSeverity.Error, Error);
                }
                // This runs on every path so the border follows whatever Error became.
                SetChanged("BorderThickness");
            }
        }

        public int Samples
        {
            get
            {
                // Reads element 1 of Group on every access, so the backing field only caches the
                // latest read. A zero or missing field means the default of 10.
                _samples = StringLine.GetElementInt(Group, 1, ':');
                if (_samples == 0) //No Value
                    _samples = 10;
                return _samples;
            }
            set
            {
                if (_samples != value)
                {
                    _samples = value;
                    SetChanged("Samples");
                }
            }
        }
        

        //Frequency: [Sine:Frequency in Hz]:[0:Off or 1:On VariableFrequency]:[0:Off or 1:On Pause]
        private int _frequency;
        private string _frequency_string;

        /// <summary>
        /// Frequency of the sinusoidal signal or the random signal.
        /// </summary>
        public string FrequencyString
        {
            get
            {
                return _frequency_string;
            }
            set
            {
                int n;
                if (RegularExpressions.NumericSintax.IsMatch(value)) //Numbers only.
                {
                    if (Int32.TryParse(value, out n)) //Is a number.
                    {
                        // Random signals only need a frequency of at least 500. Other types need
                        // frequency divided by Samples to reach 500; for example, 5000 with 10
                        // samples gives 500 and passes.
                        if (SimType == SimulationType.RandomNumbers)
                        {
                            if (n >= 500)
                            {
                                Error = null;
                            }
                            else //Out of range.
                            {
                                Error = string.Format(StringTable.Communication_RandomFrequency_Error, 500);
                            }
                        }
                        else
                        {
                            // Values below 1 are rejected before dividing.
                            if (n >= 1)
                            {
                                if (n / Samples >= 500)
                                {
                                    Error = null;
                                }
                                else
                                {
                                    Error = string.Format(StringTable.Communication_Ratio_PeriodSamples_Error, 500);
                                }
                            }
                            else //Out of range.
                            {
                                Error = StringTable.Communication_Ratio_InvalidValue;
                            }
                        }

                        if (_frequency_string != value)
                        {
                            _frequency_string = value;
                            // Only an error-free value is written to Frequency and to element 0 of
                            // Item. The typed text is kept either way.
                            if (!String.IsNullOrEmpty(Error))
                            {
                                Logger.Log(LogLevel.MessageSeverity.Error, Error);
                            }
                            else
                            {
                                Frequency = n;
                                Item = StringLine.SetElementInt(Item, 0, n, ':');
                            }
                            SetChanged("FrequencyString");
                            SetChanged("SamplesString");
                        }
                    }
                    else //Out of range.
                    {
                        Error = StringTable.Communication_Ratio_InvalidMaxValue;
                        Logger.Log(LogLevel.MessageSeverity.Error, Error);
                    }
                }
                else if (!String.IsNullOrEmpty(value)) //No a valid number.
                {
                    Error = StringTable.Communication_Ratio_InvalidSyntax;
                    Logger.Log(LogLevel.MessageSeverity.Error, Error);
                }
                else //Empty String.
                {
                    Error = StringTable.Communication_Ratio_UndefinedValue;
                    Logger.Log(LogLevel.MessageSeverity.Error, Error);
                }
                SetChanged("BorderThickness");
            }
        }

        public int Frequency
        {
            get
            {
                // Frequency lives in element 0 of Item. Zero is treated as unset and reported as
                // 10000.
                _frequency = StringLine.GetElementInt(Item, 0, ':');
                if (_frequency == 0) //No Value
                    _frequency = 10000;
                return _frequency;
            }
            set
            {
                if (_frequency != value)
                {
                    _frequency = value;
                    SetChanged("Frequency");
                }
            }
        }

        public bool ApplyLinearReturn
        {
            // Any positive value in element 1 of Item counts as on.
            get { return StringLine.GetElementInt(Item, 1, ':') > 0; }
            set
            {
                // The change test runs before the write, because afterwards the getter already
                // returns the new value. The field is rewritten even when the value is unchanged,
                // but only a real change is announced.
                bool change = (ApplyLinearReturn != value);
                Item = StringLine.SetElementInt(Item, 1, value == true ? 1 : 0, ':');
                if (change)
                    SetChanged("ApplyLinearReturn");
            }
        }

        public bool Paused
        {
            // Element 2 of Item holds the pause flag, read and written the same way as the
            // linear-return flag.
            get { return StringLine.GetElementInt(Item, 2, ':') > 0; }
            set
            {
                bool change = (Paused != value);
                Item = StringLine.SetElementInt(Item, 2, value == true ? 1 : 0, ':');
                if (change)
                    SetChanged("Paused");
            }
        }

    }
}
