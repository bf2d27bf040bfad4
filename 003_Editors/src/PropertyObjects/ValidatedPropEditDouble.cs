/*
 * Holds an editable nullable double that has to pass an optional acceptance callback before it is
 * stored, and reports the outcome to WPF binding through IDataErrorInfo. The Value setter first
 * snaps float-limit values for properties named MaxValue or MinValue. It then asks the registered
 * handler, or accepts by default, and stores the value only when its text at the compared
 * precision differs, raising SetChanging and SetChanged around the store. The indexer reads the
 * _validationError and _msgValidation state that the setter leaves behind, so it always reflects
 * the last assignment. Name, Foreground, cloning, comparison and SetValue extend the base editor.
 */
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using LogLevel = ConfigSuite.ProjectSettings.LogLevel;
using Kernel.Exceptions;
using Kernel.Helpers;
using Kernel.Properties;
using System;
using System.ComponentModel;
using System.Resources;
using System.Runtime.Serialization;
using System.Windows.Media;

namespace Editors.PropertyObjects
{
    [DataContract(Namespace = "Editors.PropertyObjects", Name = "ValidatedPropEditDouble")]
    public class ValidatedPropEditDouble : PropEditDouble, IDataErrorInfo
    {
        /// <summary>
        /// Null until a value has been validated, true after acceptance, false after rejection; the
        /// indexer reports an error only for false.
        /// </summary>
        private bool? _validationError;
        private bool _acceptNullValue;
        /// <summary>
        /// Passed by ref to the acceptance handler, so the handler can write the message that the
        /// indexer later shows.
        /// </summary>
        private string _msgValidation;
        private string _name;

        private Brush _foreground;

        [HideProperty]
        public override double? Value
        {
            get
            {
                return m_dValue;
            }
            set
            {
                if (!m_dValue.Equals(value))
                {
                    double? checkedValue;
                    // Only the MaxValue and MinValue properties can be snapped here; the
                    // replacement is never null when this returns true.
                    if (AcceptMinAndMAxValue(value, out checkedValue))
                    {
                        value = checkedValue.Value;
                    }

                    if (AcceptValueDoubleEvent != null)
                    {
                        // With several handlers subscribed, the delegate returns the last
                        // handler's result.
                        _validationError = AcceptValueDoubleEvent(this, value, ref _msgValidation);
                    }
                    else
                    {
                        // Without a handler, every value is accepted.
                        _validationError = true;
                    }

                    if (_validationError.Value)
                    {
                        int decimalCount1;
                        int decimalCount2;

                        // The decimal counts of the new and old values decide whether they differ
                        // visibly; different counts always store the value.
                        decimalCount1 = WPFHelpers.Converters.ExponentialToDoubleConverter.getDecimalCount(value, System.Globalization.CultureInfo.CurrentCulture);
                        decimalCount2=WPFHelpers.Converters.ExponentialToDoubleConverter.getDecimalCount(m_dValue, System.Globalization.CultureInfo.CurrentCulture);

                        if (decimalCount1 != decimalCount2)
                        {
                            if (!InUndoRedo)
                            {
                                SetChanging("Value");
                            }

                            m_dValue = value;
                            SetChanged("Value");
                        }
                        else if ((decimalCount1 == 0 && decimalCount2 == 0 && !m_dValue.ToString().Equals(value.ToString())) || (decimalCount1 > 0 && decimalCount2 > 0 && !m_dValue.Value.ToString("e"+ decimalCount2.ToString(), System.Globalization.CultureInfo.CurrentCulture).Equals(value.Value.ToString("e" + decimalCount1.ToString(), System.Globalization.CultureInfo.CurrentCulture))))
                        {
                            if (!InUndoRedo)
                            {
                                SetChanging("Value");
                            }

                            m_dValue = value;
                            SetChanged("Value");
                        }
                    }
                    else
                    {
                        // A rejected value is not stored, and the handler's message is logged;
                        // _validationError stays false so the indexer reports it.
                        Foreground = Brushes.Black;
                        Logger.Log(LogLevel.MessageSeverity.SERVICE_ERROR, _msgValidation);
                    }
                }
                else
                {
                    // Setting the stored value again, before any validation has run or after a
                    // rejected value, marks the property as valid with an empty message. This keeps
                    // the indexer from reading a null _validationError.
                    if (_validationError != true)
                    {
                        
                        _validationError = true;
                        _msgValidation = "";
                    }
                }
            }
        }

        /// <summary>
        /// Property Name.
        /// </summary>
        public string Name
        {
            get { return _name; }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    SetChanged(nameof(Name));
                }
            }
        }

        public Brush Foreground
        {
            get { return _foreground; }
            set 
            {
                if (_foreground != value)
                {
                    _foreground = value;
                    SetChanged(nameof(Foreground));
                }
            }
        }

        /// <summary>
        /// Event that accept the value of the property.
        /// </summary>
        public event AcceptValueDoubleHandler AcceptValueDoubleEvent;

        /// <summary>
        /// When handlers already exist, any handler with the same method is removed first, so
        /// registering twice leaves one subscription.
        /// </summary>
        public virtual void RegisteAcceptValueDoubleEvent(AcceptValueDoubleHandler handler)
        {
            if (this.AcceptValueDoubleEvent == null)
            {
                AcceptValueDoubleEvent += handler;
                return;
            }

            UnregisterAcceptValueDoubleEvent(handler);
            this.AcceptValueDoubleEvent += handler;
        }

        public virtual void UnregisterAcceptValueDoubleEvent(AcceptValueDoubleHandler handler)
        {
            if (this.AcceptValueDoubleEvent == null)
                return;

            // GetInvocationList returns an array that is separate from the event, so removing
            // handlers inside the loop does not disturb the iteration.
            Delegate[] arrayEvents = AcceptValueDoubleEvent.GetInvocationList();
            for (int i = 0; i < arrayEvents.Length; ++i)
            {
                Delegate d = arrayEvents[i];
                // Matching uses Method alone, so delegates for the same method on different target
                // objects are all removed.
                if (d.Method == handler.Method)
                {
                    this.AcceptValueDoubleEvent -= (AcceptValueDoubleHandler)d;
                }
            }
        }

        /// <summary>
        /// Property Accep null value.
        /// </summary>
        public bool AcceptNullValue
        {
            get { return _acceptNullValue; }
            set { if (_acceptNullValue != value) _acceptNullValue = value; }
        }
        /// <summary>
        /// Constructor.
        /// </summary>
        public ValidatedPropEditDouble()
            : base()
        {
            // Non-null defaults let CompareTo call Name.CompareTo and let the indexer read the
            // message without null checks.
            _name = "";
            _foreground = Brushes.Black;
            _msgValidation = "";
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public ValidatedPropEditDouble(bool acceptNullValue)
            : this()
        {
            _acceptNullValue = acceptNullValue;
        }

        [Browsable(false)]
        public string Error
        {
            get { return null; }
        }

        /// <summary>
        /// Property for the field validation. This property return the error for the specific field.
        /// </summary>
        /// <param name="columnName">
        /// Field name. This parameter contain the field name for look for the field that generate the error.
        /// </param>
        /// <returns>Return a string with the message error.</returns>
        public string this[string columnName]
        {
            get
            {
                string result = null;

                // Only the "Value" column can report an error; every other column name returns
                // null.
                switch (columnName)
                {
                    case "Value":
                        // Error always returns null here, so without a callback the "Value" column
                        // reports the generic number message only for a rejected value.
                        if (AcceptValueDoubleEvent == null)
                        {
                            if (Error != null)
                                result = Error;
                            else if (_validationError == false)
                                result = StringTable.InvalidTagRagerException_Number;
                        }
                        else
                        {
                            // An exception raised while building the message becomes the error
                            // text instead of escaping into the binding engine.
                            try
                            {
                                // If no value has been validated yet, _validationError is null
                                // and no error is reported.
                                if (_validationError == false)
                                {
                                    // An empty or null handler message falls back to the generic
                                    // number message.
                                    result = !string.IsNullOrEmpty(_msgValidation) ? _msgValidation : StringTable.InvalidTagRagerException_Number;
                                }
                            }
                            catch (Exception ex)
                            {
                                result = ex.Message;
                            }
                        }
                        break;
                }

                return result;
            }
        }

        public override object Clone()
        {
            // Name is the only member set here on top of what base.Clone produces.
            object clon = base.Clone();
            ((ValidatedPropEditDouble)clon).Name = Name;
            return clon;
        }

        public override int CompareTo(object obj)
        {
            ValidatedPropEditDouble another = obj as ValidatedPropEditDouble;
            if (another != null)
            {
                // Returns 0 only when the base comparison is equal and the names match. Every
                // other case returns 1, including a null or a different type, so this acts as an
                // equality test rather than an ordering.
                if (base.CompareTo(obj) == 0 && another.Name.CompareTo(this.Name) == 0)
                {
                    return 0;
                }
            }

            return 1;
        }

        public override void SetValue(object newValue, string propertyName)
        {
            // An argument of another type, or null, leaves this object unchanged.
            ValidatedPropEditDouble newObjAsIpsPropEdit = newValue as ValidatedPropEditDouble;
            if (newObjAsIpsPropEdit != null)
            {
                if (propertyName == "Value")
                {
                    // Assigning through this.Value rather than the field means the copied value
                    // still passes snapping, the handler and change notification.
                    this.Value = newObjAsIpsPropEdit.Value;
                    return;
                }
                else
                {
                    base.SetValue(newValue, propertyName);
                }
            }
        }

        /// <summary>
        /// These overrides add Browsable(false), which hides the base flags from property grids
        /// without changing their behaviour.
        /// </summary>
        [Browsable(false)]
        public override bool IsCommonPropertyEqual
        {
            get
            {
                return base.IsCommonPropertyEqual;
            }
            set
            {
                base.IsCommonPropertyEqual = value;
            }
        }

        [Browsable(false)]
        public override bool IsSampleProperty
        {
            get
            {
                return base.IsSampleProperty;
            }
            set
            {
                base.IsSampleProperty = value;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The _disposed guard makes repeated Dispose calls return early, so base.Dispose runs
            // at most once.
            if (_disposed)
                return;

            if (disposing)
            {
                _name = null;
                _foreground = null;
            }

            base.Dispose(disposing);

            _disposed = true;
        }
        private bool AcceptMinAndMAxValue(double? dValue,out double? double_value)
        {
            double_value = null;
            if(Name=="MaxValue" || Name== "MinValue")
            {
                double? min_value;
                // Parsing float.MaxValue's current-culture text gives the double that replaces any
                // value which rounds to float.MaxValue when cast to float.
                if (double.TryParse(float.MaxValue.ToString(), out double doubleMAxValue))
                    min_value = doubleMAxValue;
                else
                    min_value = null;

                double? max_value;
                if (double.TryParse(float.MinValue.ToString(), out double doublMinValue))
                    max_value = doublMinValue;
                else
                    max_value = null;
                
                // The dValue != min_value test stops an already snapped value from being reported
                // again. For example, a double just above float.MaxValue that casts to it is
                // replaced by the parsed value, and assigning that value again returns false.
                if (min_value.HasValue && dValue != min_value && dValue.HasValue && (float)dValue.Value==float.MaxValue)
                {
                    double_value = min_value;
                    return true;
                }
                // The same rule applies at the low end: a value whose float cast equals
                // float.MinValue is replaced by the double parsed from float.MinValue's text.
                if (max_value.HasValue && dValue != max_value && dValue.HasValue && (float)dValue.Value == float.MinValue)
                {
                    double_value = max_value;
                    return true;
                }

            }
            return false;
        }
    }
}
