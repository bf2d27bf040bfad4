/*
 * Wraps an integer editor property so that each change can first be checked by registered
 * AcceptValueIntHandler delegates before it is stored. The Value setter asks the delegate chain
 * and keeps the outcome in _valid and any message in _lastValidationErrorText. It then either
 * commits the value with change notifications or logs a warning and keeps the old value. The
 * IDataErrorInfo indexer reads that same state to give bindings an error string for "Value".
 * PropValidated stores values without asking the validators and, by passing the already-stored
 * value to the base setter, resets the validation state to valid.
 */
using System.Runtime.Serialization;
using ConfigSuite.Internationalization;
using Kernel.Helpers;
using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace Editors.PropertyObjects
{
    ///-----------------------------------------------------------------------------
    /// <summary>
    /// PropInt with Validation helper
    /// </summary>
    [DataContract(Name = "ValidatedPropEditInt", Namespace = "Editors.PropertyObjects")]
    public class ValidatedPropEditInt : PropEditInt, System.ComponentModel.IDataErrorInfo
    {
        /// <summary>
        /// Null until a validation has run or a same-value assignment has reset it; then true or
        /// false for the latest attempt.
        /// </summary>
        private Nullable<bool> _valid = null;
        private string _name = "";
        private Brush _foreground = Brushes.Black;
        private AcceptValueIntHandler _acceptValueIntEvent = null;
        /// <summary>
        /// Filled by the validator through its ref parameter and reused by the warning log and the
        /// error indexer.
        /// </summary>
        private string _lastValidationErrorText = "";

        #region Properties

        [HideProperty()]
        public override int Value
        {
            get
            {
                return m_nValue;
            }
            set
            {
                // Assigning the current value again skips validation; if the last attempt had
                // failed, it clears the failure instead.
                if (!m_nValue.Equals(value))
                {
                    // With several handlers combined, the delegate call returns only the last
                    // handler's result, while all of them share the one ref message string.
                    if (_acceptValueIntEvent != null)
                        _valid = _acceptValueIntEvent(this, value, ref _lastValidationErrorText);
                    else
                        _valid = true;

                    if (_valid.HasValue && _valid.Value)
                    {
                        // SetChanging is skipped while InUndoRedo is set, but SetChanged still
                        // fires once the new value is stored.
                        if (!InUndoRedo)
                            SetChanging("Value");
                        m_nValue = value;
                        SetChanged("Value");
                    }
                    else
                    {
                        // A rejected value is never written, so m_nValue keeps its previous value
                        // while the warning carries the validator's message.
                        Foreground = Brushes.Black;
                        Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Warning, _lastValidationErrorText);
                    }
                }
                else if (_valid != true)
                {
                    _valid = true;
                    _lastValidationErrorText = "";
                }
            }
        }

        public string Name
        {
            get { return _name; }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    SetChanged("Name");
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
                    SetChanged("Foreground");
                }
            }
        }

        public event AcceptValueIntHandler AcceptValueIntEvent
        {
            add
            {
                // Lock-free combine: it retries until no other thread has replaced the delegate
                // field between the read and the CompareExchange.
                AcceptValueIntHandler temp;
                AcceptValueIntHandler obj = _acceptValueIntEvent;
                do
                {
                    temp = obj;
                    obj = System.Threading.Interlocked.CompareExchange<AcceptValueIntHandler>(ref _acceptValueIntEvent, (AcceptValueIntHandler)System.Delegate.Combine(temp, value), temp);
                } while (obj != temp);
            }
            remove
            {
                AcceptValueIntHandler temp;
                AcceptValueIntHandler obj = _acceptValueIntEvent;
                do
                {
                    temp = obj;
                    obj = System.Threading.Interlocked.CompareExchange<AcceptValueIntHandler>(ref _acceptValueIntEvent, (AcceptValueIntHandler)System.Delegate.Remove(temp, value), temp);
                } while (obj != temp);
            }
        }

        public virtual void RegisteAcceptValueIntEvent(AcceptValueIntHandler handler)
        {
            // Any existing registration of the same method is removed before adding, so
            // registering handler A twice leaves one copy.
            if (_acceptValueIntEvent != null)
                UnregisterAcceptValueIntEvent(handler);
            AcceptValueIntEvent += handler;
        }

        public virtual void UnregisterAcceptValueIntEvent(AcceptValueIntHandler handler)
        {
            if (_acceptValueIntEvent != null)
                foreach (Delegate handlerDel in _acceptValueIntEvent.GetInvocationList())
                {
                    // Matching is by Method alone, so delegates for the same method on other
                    // targets are removed too. GetInvocationList returns a snapshot, so removing
                    // while iterating is fine.
                    if (handlerDel.Method == handler.Method)
                        AcceptValueIntEvent -= (AcceptValueIntHandler)handlerDel;
                }
        }

        #endregion
        public ValidatedPropEditInt()
            : base()
        {
        }

        #region IDataErrorInfo Members

        /// <summary>
        /// Always null, so no object-level error is reported; per-property messages come from the
        /// indexer.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public string Error
        {
            get { return null; }
        }

        public string this[string columnName]
        {
            get
            {
                string result = null;

                // Only "Value" is validated; any other column name yields null, meaning no error.
                if (columnName == "Value")
                {
                    if (_acceptValueIntEvent != null)
                    {
                        try
                        {
                            // _valid being null (never validated) or true gives no error; when it
                            // is false and no message is set, the fallback string table text is
                            // used.
                            if (_valid.HasValue && !_valid.Value)
                            {
                                if (string.IsNullOrEmpty(_lastValidationErrorText))
                                    result = StringTable.InvalidTagRagerException_Number;
                                else
                                    result = _lastValidationErrorText;
                            }
                        }
                        catch (Exception tagException)
                        {
                            result = tagException.Message;
                        }
                    }
                    else if (Error != null)
                        result = Error;
                    else if (_valid.HasValue && !_valid.Value)
                        result = StringTable.InvalidTagRagerException_Number;
                }

                return result;
            }
        }

        #endregion


        /// <summary>
        /// Clone, CompareTo and SetValue pass straight through to the base class unchanged.
        /// </summary>
        public override object Clone()
        {
            return base.Clone();
        }

        public override int CompareTo(Object obj)
        {
            return base.CompareTo(obj);
        }

        public override void SetValue(object newValue, string propertyName)
        {
            base.SetValue(newValue, propertyName);
        }

        /// <summary>
        /// This property should not be viewed on the Tag Editor.
        /// Each Concrete type derived tag should have its own member variable
        /// and implement the virtual property
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public override bool IsCommonPropertyEqual
        {
            get { return base.IsCommonPropertyEqual; }
            set { base.IsCommonPropertyEqual = value; }
        }

        /// <summary>
        /// For those properties that the SampleTransation form works on 
        /// and implements IsPropertyEqual and IsPropertyEqualToSample, 
        /// this property should be set in those properties BEFORE and AFTER it is
        /// modified. Because of the large number of properties in the Tag editor and 
        /// that they are derived from numerous different base classes, it was difficult to have
        /// each class auto-determine whether one of its properties should be listed as a SampleProperty
        /// Each Concrete type derived tag should have its own member variable and implement this virtual interface
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public override bool IsSampleProperty
        {
            get { return base.IsSampleProperty; }
            set { base.IsSampleProperty = value; }
        }


        protected override void Dispose(bool disposing)
        {
            // Repeat Dispose calls return at once; the flag is set only after base.Dispose
            // completes.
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
    }

    public class PropValidated : ValidatedPropEditInt, System.ComponentModel.IDataErrorInfo
    {
        #region Properties

        public override int Value
        {
            get
            {
                return base.Value;
            }
            set
            {
                if (!m_nValue.Equals(value))
                {
                    if (!InUndoRedo)
                    {
                        SetChanging("Value");
                    }
                    // Example: with the old value 3 and the new value 5, m_nValue becomes 5 first.
                    // The base setter then sees equal values, skips validation and resets _valid
                    // to true with an empty message.
                    base.Value = m_nValue = value;
                    SetChanged("Value");
                }
            }
        }

        #endregion

        public PropValidated()
            : base()
        {
        }
    }
}
