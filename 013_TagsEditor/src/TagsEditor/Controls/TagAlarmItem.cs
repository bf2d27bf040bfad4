/*
 * Holds the editable alarm settings of one tag as an object that raises change events. The
 * settings fall into alarm groups: LoLo, Lo, Hi, HiHi, Deviation, Freeze, WatchDog, True, False,
 * Enumeration and alarm history, each with an enabled flag, a message, a priority and some
 * group-specific thresholds. Numeric settings are kept as strings, and each setter passes them
 * through ValidateNumericValueField; text that fails is dropped with no error and no event, so the
 * previous text stays. An accepted change raises PropertyChanging with the group name while the
 * old value is still in place, then assigns the field, then raises PropertyChanged with the
 * property name. IsFloat must be set before limits are typed in, because it decides at assignment
 * time whether decimals pass.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Kernel.Alarm;
using ConfigSuite.ProjectSettings;


namespace TagsEditor.Controls
{
    /// <summary>
    /// The identification and type fields at the top raise no events; only the alarm group
    /// properties below them notify PropertyChanging and PropertyChanged listeners.
    /// </summary>
    public class TagAlarmItem : INotifyPropertyChanged
    {
        private string _tagName;
        /// <summary>
        /// Plain storage with no equality check and no event, like WrapperIndex, IsNumeric and
        /// IsFloat, so a bound view is not told when these change.
        /// </summary>
        public string TagName
        {
            get
            {
                return _tagName;
            }
            set
            {
                _tagName = value;
            }
        }

        private int _wrapperIndex;
        public int WrapperIndex
        {
            get
            {
                return _wrapperIndex;
            }
            set
            {
                _wrapperIndex = value;
            }
        }

        private int _rowIndex;
        /// <summary>
        /// The equality check only skips a redundant write: no event is raised whether or not the
        /// value differs.
        /// </summary>
        public int RowIndex
        {
            get
            {
                return _rowIndex;
            }
            set
            {
                if (_rowIndex == value)
                {
                    return;
                }
                _rowIndex = value;
            }
        }

        private string _tagType;
        /// <summary>
        /// Stored text only; validation in this class reads IsNumeric, IsFloat and IsBoolean, never
        /// TagType.
        /// </summary>
        public string TagType
        {
            get
            {
                return _tagType;
            }
            set
            {
                if (_tagType == value)
                {
                    return;
                }
                _tagType = value;
            }
        }

        private bool _isNumeric;
        /// <summary>
        /// One of the two inputs of HasAlarm; setting it raises nothing, so HasAlarm listeners get
        /// no notice either.
        /// </summary>
        public bool IsNumeric
        {
            get
            {
                return _isNumeric;
            }
            set
            {
                _isNumeric = value;
            }
        }

        private bool _isFloat;
        /// <summary>
        /// Read by the LoLo, Lo, Hi and HiHi limit setters and by Variance, DeadBand and FreezeTime
        /// at the moment they are assigned. With false, "12.5" is rejected for those fields unless
        /// it is a limit written as a percentage. Flipping it later does not recheck strings
        /// already stored.
        /// </summary>
        public bool IsFloat
        {
            get
            {
                return _isFloat;
            }
            set
            {
                _isFloat = value;
            }
        }

        private bool _isBoolean;
        /// <summary>
        /// Second input of HasAlarm; the early return skips an identical write, but a real change
        /// also raises no event.
        /// </summary>
        public bool IsBoolean
        {
            get
            {
                return _isBoolean;
            }
            set
            {
                if (_isBoolean == value)
                {
                    return;
                }
                _isBoolean = value;
            }
        }

        /// <summary>
        /// Computed on each read: IsNumeric true gives true at once; otherwise the result is
        /// IsBoolean. For example, IsNumeric false and IsBoolean true gives true, and both false
        /// gives false.
        /// </summary>
        public bool HasAlarm
        {
            get
            {
                if (IsNumeric)
                    return true;

                return IsBoolean;
            }
        }

        private bool _loloIsEnabled;
        /// <summary>
        /// Enabled flags run the same sequence as the other group setters: PropertyChanging is
        /// raised with the group name "LoLo" before the bool changes, so handlers still read the
        /// old state, and PropertyChanged with "LoLoIsEnabled" follows it.
        /// </summary>
        public bool LoLoIsEnabled
        {
            get
            {
                return _loloIsEnabled;
            }
            set
            {
                if (_loloIsEnabled == value)
                {
                    return;
                }
                SetChanging("LoLo");
                _loloIsEnabled = value;

                NotifyPropChange("LoLoIsEnabled");
            }
        }

        /// <summary>
        /// Starts at "0" so a fresh item already holds text that passes validation.
        /// </summary>
        private string _loloLimit = "0";
        public string LoLoLimit
        {
            get
            {
                return _loloLimit;
            }
            // Limits are the only fields that accept a percent sign. With IsFloat false: "80"
            // passes as an int; "80.5" fails and is dropped; "80.5%" passes, because a percentage
            // is parsed as a double; "8%0%" fails on the second '%'. A rejected value leaves
            // _loloLimit unchanged and raises no event.
            set
            {
                if (_loloLimit == value)
                {
                    return;
                }
                if (ValidateNumericValueField(IsFloat, value, true))
                {
                    SetChanging("LoLo");
                    _loloLimit = value;
                    NotifyPropChange("LoLoLimit");
                }
            }
        }

        private string _loloMesssage;
        /// <summary>
        /// Message setters do no validation; null and empty text are stored as given, and the field
        /// starts as null.
        /// </summary>
        public string LoLoMessage
        {
            get
            {
                return _loloMesssage;
            }
            set
            {
                if (_loloMesssage == value)
                {
                    return;
                }
                SetChanging("LoLo");
                _loloMesssage = value;
                NotifyPropChange("LoLoMessage");
            }
        }

        private string _loloPriority = "0";
        public string LoLoPriority
        {
            get
            {
                return _loloPriority;
            }
            // Priorities are always parsed as int, whatever IsFloat says: "3.5" is rejected, and
            // "3000000000" is rejected because it is outside the Int32 range. A leading sign is
            // allowed by the default integer parse, so "-1" is stored.
            set
            {
                if (_loloPriority == value)
                {
                    return;
                }
                if (ValidateNumericValueField(false, value, false))
                {
                    SetChanging("LoLo");
                    _loloPriority = value;
                    NotifyPropChange("LoLoPriority");
                    return;
                }
            }
        }

        private bool _loIsEnabled;
        /// <summary>
        /// Same as LoLoIsEnabled, but for the "Lo" group.
        /// </summary>
        public bool LoIsEnabled
        {
            get
            {
                return _loIsEnabled;
            }
            set
            {
                if (_loIsEnabled == value)
                {
                    return;
                }
                SetChanging("Lo");
                _loIsEnabled = value;
                NotifyPropChange("LoIsEnabled");
            }
        }

        private string _loLimit = "0";
        public string LoLimit
        {
            get
            {
                return _loLimit;
            }
            // Follows the LoLoLimit rules, with or without a percent sign. No ordering against the
            // LoLo, Hi or HiHi limits is checked here; each limit is judged only on its own text.
            set
            {
                if (_loLimit == value)
                {
                    return;
                }
                if (ValidateNumericValueField(IsFloat, value, true))
                {
                    SetChanging("Lo");
                    _loLimit = value;
                    NotifyPropChange("LoLimit");
                    return;
                }
            }
        }

        private string _loMessage;
        /// <summary>
        /// Free text; PropertyChanging carries "Lo", not "LoMessage", so a listener learns which
        /// group changed, not which field.
        /// </summary>
        public string LoMessage
        {
            get
            {
                return _loMessage;
            }
            set
            {
                if (_loMessage == value)
                {
                    return;
                }
                SetChanging("Lo");

                _loMessage = value;
                NotifyPropChange("LoMessage");
            }
        }

        private string _loPriority = "0";
        public string LoPriority
        {
            get
            {
                return _loPriority;
            }
            // Integer only, as for LoLoPriority.
            set
            {
                if (_loPriority == value)
                {
                    return;
                }
                if (ValidateNumericValueField(false, value, false))
                {
                    SetChanging("Lo");
                    _loPriority = value;
                    NotifyPropChange("LoPriority");
                    return;
                }
            }
        }

        private bool _hiIsEnabled;
        /// <summary>
        /// Enabled flag of the "Hi" group.
        /// </summary>
        public bool HiIsEnabled
        {
            get
            {
                return _hiIsEnabled;
            }
            set
            {
                if (_hiIsEnabled == value)
                {
                    return;
                }
                SetChanging("Hi");
                _hiIsEnabled = value;
                NotifyPropChange("HiIsEnabled");
            }
        }

        private string _hiLimit = "0";    
        public string HiLimit
        {
            get
            {
                return _hiLimit;
            }
            // Same percentage and IsFloat rules as the other three limits.
            set
            {
                if (_hiLimit == value)
                {
                    return;
                }
                if (ValidateNumericValueField(IsFloat, value, true))
                {
                    SetChanging("Hi");
                    _hiLimit = value;
                    NotifyPropChange("HiLimit");
                    return;
                }
            }
        }

        private string _hiMessage;
        /// <summary>
        /// Free text for the "Hi" group.
        /// </summary>
        public string HiMessage
        {
            get
            {
                return _hiMessage;
            }
            set
            {
                if (_hiMessage == value)
                {
                    return;
                }
                SetChanging("Hi");
                _hiMessage = value;
                NotifyPropChange("HiMessage");
            }
        }

        private string _hiPriority = "0";
        public string HiPriority
        {
            get
            {
                return _hiPriority;
            }
            // Integer only; a failed parse keeps the old priority text.
            set
            {
                if (_hiPriority == value)
                {
                    return;
                }
                if (ValidateNumericValueField(false, value, false))
                {
                    SetChanging("Hi");
                    _hiPriority = value;
                    NotifyPropChange("HiPriority");
                    return;
                }
            }
        }

        private bool _hihiIsEnabled;
        /// <summary>
        /// Enabled flag of the "HiHi" group.
        /// </summary>
        public bool HiHiIsEnabled
        {
            get
            {
                return _hihiIsEnabled;
            }
            set
            {
                if (_hihiIsEnabled == value)
                {
                    return;
                }
                SetChanging("HiHi");
                _hihiIsEnabled = value;
                NotifyPropChange("HiHiIsEnabled");
            }
        }

        private string _hihiLimit = "0";
        public string HiHiLimit
        {
            get
            {
                return _hihiLimit;
            }
            // Same rules as the other limits: one '%' at most, decimals only with IsFloat or a
            // percentage.
            set
            {
                if (_hihiLimit == value)
                {
                    return;
                }
                if (ValidateNumericValueField(IsFloat, value, true))
                {
                    SetChanging("HiHi");
                    _hihiLimit = value;
                    NotifyPropChange("HiHiLimit");
                    return;
                }
            }
        }

        private string _hihiMessage;
        /// <summary>
        /// Free text for the "HiHi" group.
        /// </summary>
        public string HiHiMessage
        {
            get
            {
                return _hihiMessage;
            }
            set
            {
                if (_hihiMessage == value)
                {
                    return;
                }
                SetChanging("HiHi");
                _hihiMessage = value;
                NotifyPropChange("HiHiMessage");
            }
        }

        private string _hihiPriority = "0";
        public string HiHiPriority
        {
            get
            {
                return _hihiPriority;
            }
            // Integer only, as for the other priorities.
            set
            {
                if (_hihiPriority == value)
                {
                    return;
                }
                if (ValidateNumericValueField(false, value, false))
                {
                    SetChanging("HiHi");
                    _hihiPriority = value;
                    NotifyPropChange("HiHiPriority");
                    return;
                }
            }
        }

        private bool _deviationIsEnabled;
        /// <summary>
        /// Enabled flag of the "Deviation" group, which also owns Variance, TimeToLevelUp,
        /// DeviationMessage and DeviationPriority.
        /// </summary>
        public bool DeviationIsEnabled
        {
            get
            {
                return _deviationIsEnabled;
            }
            set
            {
                if (_deviationIsEnabled == value)
                {
                    return;
                }
                SetChanging("Deviation");
                _deviationIsEnabled = value;
                NotifyPropChange("DeviationIsEnabled");
            }
        }

        private string _variance = "0";
        public string Variance
        {
            get
            {
                return _variance;
            }
            // Validated like a limit, but with canBePercentage false, so "5%" is rejected here
            // even though limits accept it; decimals pass only when IsFloat is true.
            set
            {
                if (_variance == value)
                {
                    return;
                }
                if (ValidateNumericValueField(IsFloat, value, false))
                {
                    SetChanging("Deviation");
                    _variance = value;
                    NotifyPropChange("Variance");
                    return;
                }
            }
        }

        private string _timeToLevelUp = "0";
        public string TimeToLevelUp
        {
            get
            {
                return _timeToLevelUp;
            }
            // Integer only, whatever IsFloat says: "2.5" is rejected even for a float tag.
            set
            {
                if (_timeToLevelUp == value)
                {
                    return;
                }
                if (ValidateNumericValueField(false, value, false))
                {
                    SetChanging("Deviation");
                    _timeToLevelUp = value;
                    NotifyPropChange("TimeToLevelUp");
                    return;
                }
            }
        } 

        private string _deviationMessage;
        /// <summary>
        /// Free text for the "Deviation" group.
        /// </summary>
        public string DeviationMessage
        {
            get
            {
                return _deviationMessage;
            }
            set
            {
                if (_deviationMessage == value)
                {
                    return;
                }
                SetChanging("Deviation");
                _deviationMessage = value;
                NotifyPropChange("DeviationMessage");
            }
        }
        private string _deviationPriority = "0";
        public string DeviationPriority
        {
            get
            {
                return _deviationPriority;
            }
            // Integer only.
            set
            {
                if (_deviationPriority == value)
                {
                    return;
                }
                if (ValidateNumericValueField(false, value, false))
                {
                    SetChanging("Deviation");
                    _deviationPriority = value;
                    NotifyPropChange("DeviationPriority");
                    return;
                }
            }
        }

        private bool _freezeIsEnabled;
        /// <summary>
        /// Enabled flag of the "Freeze" group, which also owns DeadBand, FreezeTime, FreezeMessage
        /// and FreezePriority.
        /// </summary>
        public bool FreezeIsEnabled
        {
            get
            {
                return _freezeIsEnabled;
            }
            set
            {
                if (_freezeIsEnabled == value)
                {
                    return;
                }
                SetChanging("Freeze");
                _freezeIsEnabled = value;
                NotifyPropChange("FreezeIsEnabled");
            }
        }

        private string _deadBand = "0";
        public string DeadBand
        {
            get
            {
                return _deadBand;
            }
            // Follows IsFloat with no percentage: for an integer tag "0.5" is rejected, for a
            // float tag it is stored.
            set
            {
                if (_deadBand == value)
                {
                    return;
                }
                if (ValidateNumericValueField(IsFloat, value, false))
                {
                    SetChanging("Freeze");
                    _deadBand = value;
                    NotifyPropChange("DeadBand");
                    return;
                }
            }
        }

        private string _freezeTime = "0";
        public string FreezeTime
        {
            get
            {
                return _freezeTime;
            }
            // Also tied to IsFloat rather than forced to an integer, unlike TimeToLevelUp and
            // Time, so a float tag may store "1.5" here.
            set
            {
                if (_freezeTime == value)
                {
                    return;
                }
                if (ValidateNumericValueField(IsFloat, value, false))
                {
                    SetChanging("Freeze");
                    _freezeTime = value;
                    NotifyPropChange("FreezeTime");
                    return;
                }
            }
        }

        private string _freezeMessage;
        /// <summary>
        /// Free text for the "Freeze" group.
        /// </summary>
        public string FreezeMessage
        {
            get
            {
                return _freezeMessage;
            }
            set 
            {
                if (_freezeMessage == value)
                {
                    return;
                } 
                SetChanging("Freeze");
                _freezeMessage = value;
                NotifyPropChange("FreezeMessage");
            }
        }

        private string _freezePriority = "0";
        public string FreezePriority
        {
            get
            {
                return _freezePriority;
            }
            // Integer only.
            set
            {
                if (_freezePriority == value)
                {
                    return;
                }
                if (ValidateNumericValueField(false, value, false))
                {
                    SetChanging("Freeze");
                    _freezePriority = value;
                    NotifyPropChange("FreezePriority");
                    return;
                }
            }
        }

        private bool _watchDogIsEnabled;
        public bool WatchDogIsEnabled
        {
            get
            {
                return _watchDogIsEnabled;
            }
            // Enabled flag of the "WatchDog" group.
            set
            {
                if (_watchDogIsEnabled == value)
                {
                    return;
                }
                SetChanging("WatchDog");
                _watchDogIsEnabled = value;
                NotifyPropChange("WatchDogIsEnabled");
            }
        }

        private string _time="0";
        public string Time
        {
            get
            {
                return _time;
            }
            // Integer only, whatever IsFloat says, unlike FreezeTime.
            set
            {
                if (_time == value)
                {
                    return;
                }
                if (ValidateNumericValueField(false, value, false))
                {
                    SetChanging("WatchDog");
                    _time = value;
                    NotifyPropChange("Time");
                    return;
                }
            }
        }

        private string _watchDogMessage;
        public string WatchDogMessage
        {
            get
            {
                return _watchDogMessage;
            }
            // Free text for the "WatchDog" group.
            set
            {
                if (_watchDogMessage == value)
                {
                    return;
                }
                SetChanging("WatchDog");
                _watchDogMessage = value;
                NotifyPropChange("WatchDogMessage");
            }
        }

        private string _watchDogPriority = "0";
        public string WatchDogPriority
        {
            get
            {
                return _watchDogPriority;
            }
            // Integer only.
            set
            {
                if (_watchDogPriority == value)
                {
                    return;
                }
                if (ValidateNumericValueField(false, value, false))
                {
                    SetChanging("WatchDog");
                    _watchDogPriority = value;
                    NotifyPropChange("WatchDogPriority");
                    return;
                }
            }
        }

        private bool _trueIsEnabled;
        public bool TrueIsEnabled
        {
            get
            {
                return _trueIsEnabled;
            }
            // Enabled flag of the "True" group; this group and the False group have no threshold,
            // only message and priority.
            set
            {
                if (_trueIsEnabled == value)
                {
                    return;
                }
                SetChanging("True");
                _trueIsEnabled = value;
                NotifyPropChange("TrueIsEnabled");
            }
        }

        private string _trueMessage;
        public string TrueMessage
        {
            get
            {
                return _trueMessage;
            }
            // Free text for the "True" group.
            set
            {
                if (_trueMessage == value)
                {
                    return;
                }
                SetChanging("True");
                _trueMessage = value;
                NotifyPropChange("TrueMessage");
            }
        }

        private string _truePriority = "0";
        public string TruePriority
        {
            get
            {
                return _truePriority;
            }
            // Integer only.
            set
            {
                if (_truePriority == value)
                {
                    return;
                }
                if (ValidateNumericValueField(false, value, false))
                {
                    SetChanging("True");
                    _truePriority = value;
                    NotifyPropChange("TruePriority");
                    return;
                }
            }
        }

        private bool _falseIsEnabled;
        public bool FalseIsEnabled
        {
            get
            {
                return _falseIsEnabled;
            }
            // Enabled flag of the "False" group.
            set
            {
                if (_falseIsEnabled == value)
                {
                    return;
                }
                SetChanging("False");
                _falseIsEnabled = value;
                NotifyPropChange("FalseIsEnabled");
            }
        }

        private string _falseMessage;
        public string FalseMessage
        {
            get
            {
                return _falseMessage;
            }
            // Free text for the "False" group.
            set
            {
                if (_falseMessage == value)
                {
                    return;
                }
                SetChanging("False");
                _falseMessage = value;
                NotifyPropChange("FalseMessage");
            }
        }

        private string _falsePriority = "0";
        public string FalsePriority
        {
            get
            {
                return _falsePriority;
            }
            // Integer only.
            set
            {
                if (_falsePriority == value)
                {
                    return;
                }
                if (ValidateNumericValueField(false, value, false))
                {
                    SetChanging("False");
                    _falsePriority = value;
                    NotifyPropChange("FalsePriority");
                    return;
                }
            }
        }

        private bool _enumerationIsEnabled;
        public bool EnumerationIsEnabled
        {
            get
            {
                return _enumerationIsEnabled;
            }
            // Enabled flag of the "Enumeration" group.
            set
            {
                if (_enumerationIsEnabled == value)
                {
                    return;
                }
                SetChanging("Enumeration");
                _enumerationIsEnabled = value;
                NotifyPropChange("EnumerationIsEnabled");
            }
        }

        private string _enumerationName = "";
        public string EnumerationName
        {
            get
            {
                return _enumerationName;
            }
            // Not checked against Enumerations; any text, including a name missing from that list,
            // is stored.
            set
            {
                if (_enumerationName == value)
                {
                    return;
                }
                SetChanging("Enumeration");
                _enumerationName = value;
                NotifyPropChange("EnumerationName");
            }
        }

        private List<string> _enumerations;
        public List<string> Enumerations
        {
            // Built on first read and then cached, so later changes to
            // ProjectSettingsHandler.AlarmEnumerationConfig are not seen unless the list is
            // replaced. The list always starts with an empty string, which gives an empty choice,
            // and then adds the Name of each config entry that deserializes; entries for which
            // Deserialize returns null are skipped.
            get 
            {
                if (_enumerations == null)
                {
                    _enumerations = new List<string>()
                    {
                        ""
                    };
                    foreach (string s in ProjectSettingsHandler.AlarmEnumerationConfig)
                    {
                        AlarmEnumeration alarmEnumration = AlarmEnumeration.Deserialize(s);
                        if (alarmEnumration != null)
                        {
                            _enumerations.Add(alarmEnumration.Name);
                        }
                    }
                }
                return _enumerations;
            }
            // No equality check, and no PropertyChanging, unlike the group setters. Assigning null
            // makes the next read rebuild the list from the project settings.
            set
            {
                _enumerations = value;
                NotifyPropChange("Enumerations");
            }
        }

        private bool _saveAlarmHistory;
        /// <summary>
        /// Shares the group name "AlarmHistoryProperty" with DaysToKeep for PropertyChanging.
        /// </summary>
        public bool SaveAlarmHistory
        {
            get
            {
                return _saveAlarmHistory;
            }
            set
            {
                if (_saveAlarmHistory == value)
                {
                    return;
                }
                SetChanging("AlarmHistoryProperty");
                _saveAlarmHistory = value;
                NotifyPropChange("SaveAlarmHistory");
            }
        }

        private string _daysToKeep;
        public string DaysToKeep
        {
            get
            {
                return _daysToKeep;
            }
            // Integer only. The field has no initializer; the constructor gives it "0".
            set
            {
                if (_daysToKeep == value)
                {
                    return;
                }
                if (ValidateNumericValueField(false, value, false))
                {
                    SetChanging("AlarmHistoryProperty");
                    _daysToKeep = value;
                    NotifyPropChange("DaysToKeep");
                    return;
                }
            }
        }

        /// <summary>
        /// Returns whether value may be stored; it never throws on a bad number and never changes
        /// any field. The IsFloat parameter hides the property of the same name, so callers choose
        /// the mode explicitly. Parsing uses the current culture's number format.
        /// </summary>
        private bool ValidateNumericValueField(bool IsFloat, string value, bool canBePercentage = false)
        {
            bool percentage = false;
            double i;

            // Only the limit setters pass true. Otherwise a '%' reaches the parse below unchanged
            // and fails, so "5%" is rejected.
            if (canBePercentage)
            {
                if (value.Contains("%"))
                {
                    // More than one '%' is rejected outright; a single one is removed wherever it
                    // sits, so "%50" and "50%" both become "50".
                    if (value.Count(c => c == '%') > 1)
                        return false;

                    value = value.Replace("%", "");
                    percentage = true;
                }      
            }

            //This would allow both int and double to be parsed.
            if (IsFloat || percentage)
            {
                if (!double.TryParse(value, out i))
                    return false;

                return true;
            }

            int d;
            // Empty text fails here, so a field cannot be cleared to "" and keeps its old value; a
            // value outside the Int32 range also fails.
            if (!int.TryParse(value, out d))
                return false;

            return true;
        }

        public event PropertyChangingEventHandler PropertyChanging;
        /// <summary>
        /// Receives a group name such as "Hi" or "Freeze", not the name of the property, and is
        /// called before the field is assigned, so handlers still read the old value.
        /// </summary>
        protected void SetChanging(String prop)
        {
            if (PropertyChanging != null)
                PropertyChanging(this, new PropertyChangingEventArgs(prop));
        }
        /// <summary>
        /// Removes any earlier subscription of the same method before adding the handler, so
        /// registering twice does not produce two calls per change.
        /// </summary>
        public void RegisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (PropertyChanging != null)
            {
                UnregisterOnPropertyChanging(handler);
            }
            this.PropertyChanging += handler;
        }

        /// <summary>
        /// Matches on Method only, not on Target, so a subscription of the same method from another
        /// instance is also removed.
        /// </summary>
        public void UnregisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (this.PropertyChanging != null)
            {
                // The invocation list is copied before the loop, so removing entries from the
                // event during the loop does not affect the loop itself.
                Delegate[] d = this.PropertyChanging.GetInvocationList();
                for (int i = 0; i < d.Length; i++)
                {
                    var dd = d[i];
                    if (dd.Method == handler.Method)
                    {
                        this.PropertyChanging -= (PropertyChangingEventHandler)dd;
                    }
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Called only after the field is assigned, so PropertyChanged handlers read the new value;
        /// the argument is the property name, not the group.
        /// </summary>
        private void NotifyPropChange(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            //to avoid multiple invocation:  in case a registerPropChange is triggered twice, we have to unregister before register.
            if (PropertyChanged != null)
            {
                UnregisterOnPropertyChanged(handler);
            }
            PropertyChanged += handler;
        }

        /// <summary>
        /// Runs "-= handler" once for each subscribed entry whose Method matches. Removing a
        /// delegate that is not in the list does nothing.
        /// </summary>
        public void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (this.PropertyChanged != null)
            {
                Delegate[] d = this.PropertyChanged.GetInvocationList();
                for (int i = 0; i < d.Length; i++)
                {
                    var dd = d[i];
                    if (dd.Method == handler.Method)
                        this.PropertyChanged -= handler;
                }
            }
        }

        /// <summary>
        /// Sets the same defaults that the field initializers set, and also sets the ones that have
        /// no initializer. As a result every numeric string starts as "0", which passes validation,
        /// and EnumerationName starts as "", which is the empty first entry of Enumerations.
        /// </summary>
        public TagAlarmItem()
        {
            _loLimit = "0";
            _hiLimit = "0";
            _loloLimit = "0";
            _hihiLimit = "0";
            _loPriority = "0";
            _hiPriority = "0";
            _loloPriority = "0";
            _hihiPriority = "0";
            _variance = "0";
            _timeToLevelUp = "0";
            _deviationPriority = "0";
            _deadBand = "0";
            _freezeTime = "0";
            _freezePriority = "0";
            // _daysToKeep has no field initializer, so this assignment is what keeps it from
            // starting as null.
            _daysToKeep = "0";
            _enumerationName = "";
        }
    }
}
