namespace Graphics.Objects.Properties
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using System.Runtime.Serialization;
    using System.Threading;

    using ConfigSuite.Internationalization;

    using Editors;
    using WPFHelpers.Converters;
    using Kernel.Messages;
    using Graphics.Objects.Properties;
    using Kernel.Helpers;

    /// <summary>
    /// Editable graphic property that holds a double value.
    /// </summary>
    public class GPropEditDouble : AbstractPropertyContainer, ICloneable, IComparable, IGraphicProperty, ICommonProperty
    {
        #region Fields

        /// <summary>
        /// Holds a value that is true, if the current value is accepted, otherwise false.
        /// </summary>
        private bool m_bAcceptValue;

        /// <summary>
        /// Holds a value that returns the validation error as a string, if none is found, it returns
        /// null.
        /// </summary>
        private string m_sError;

        private double m_dMinValue;

        /// <summary>
        /// Holds a value, if the value can changing.
        /// </summary>
        private bool m_bCanChanging = true;

        /// <summary>
        /// double - Holds the current value of the property.
        /// </summary>
        private double m_internalValue;

        private canChanging canChanging;

        [DataMember(Name = "HasError")]
        private bool hasError;

        private AcceptValueDoubleHandler acceptValueDoubleEvent;

        /// <summary>
        /// Can the property be validated, default value is true.
        /// </summary>
        private bool canValidate = true;

        /// <summary>
        /// bool - Holds the Enabled property as true or false, default value is true.
        /// </summary>
        private bool enable = true;

        /// <summary>
        /// bool - Holds the CommonProperty as true or false, default value is true.
        /// </summary>
        private bool commonPropertyEqual = true;

        /// <summary>
        /// true, if the property was disposed, otherwise false
        /// </summary>
        private bool _disposed = false;

        #endregion Fields

        #region Events

        /// <summary>
        /// gAngle_dValue event
        /// </summary>
        public event gAngle_dValue gAngle_dValueEvent;

        #endregion Event Handlers

        #region Properties

        /// <summary>
        /// Property - holds the property of the graphic property
        /// </summary>
        [HideProperty()]
        public virtual double Value
        {
            get
            {
                return this.m_internalValue;
            }

            set
            {
                int iDecimalCountValue;
                int iDataValue;

                //*** check if value set is same like actual value
                iDecimalCountValue = ExponentialToDoubleConverter.getDecimalCount(value, CultureInfo.CurrentCulture);

                iDataValue = ExponentialToDoubleConverter.getDecimalCount(this.m_internalValue, CultureInfo.CurrentCulture);

                // The value counts as unchanged only when both values have the same decimal count
                // and also print the same. A differing count always falls through to validation
                // and storage.
                if (iDataValue == iDecimalCountValue)
                {
                    if ((iDecimalCountValue == 0) && (iDataValue == 0))
                    {
                        // Both values have no decimals, so they are compared as current-culture
                        // strings rather than with ==.
                        if (this.m_internalValue.ToString().Equals(value.ToString()))
                        {
                            return;
                        }
                    }
                    else if ((iDecimalCountValue > 0) && (iDataValue > 0))
                    {
                        // Both values are formatted in invariant scientific notation with their
                        // shared decimal count, so only those digits take part. For example, with
                        // a count of 3, 1.234 formats as "1.234e+000".
                        if (this.m_internalValue.ToString("e" + iDataValue.ToString(), CultureInfo.InvariantCulture).Equals(value.ToString("e" + iDecimalCountValue.ToString(), CultureInfo.InvariantCulture)))
                        {
                            return;
                        }
                    }
                    else
                    {
                        // Reached when the counts are equal but are neither both zero nor both
                        // positive. The value is then treated as unchanged and the setter stops
                        // here.
                        return;
                    }
                }

                List<MessageData> errors = new List<MessageData>();
                // The validation result is stored before the early return below. AcceptValue and
                // the indexer therefore reflect a rejected value even though m_internalValue keeps
                // the old one.
                this.m_bAcceptValue = this.Validate(value.ToString(), ref errors, "");

                // check if the value canChanging
                this.m_bCanChanging = this.OnCanChanging();

                // Only the validation result can block the assignment here.
                if (this.m_bAcceptValue == false)
                {
                    return;
                }

                // The transform runs after validation. The stored value can therefore differ from
                // the value the handlers checked.
                if (this.gAngle_dValueEvent != null)
                {
                    value = this.gAngle_dValueEvent(value);
                }

                // Inside undo/redo only SetChanged is raised. Outside it, SetChanging must come
                // before the field is written.
                if (this.InUndoRedo == false)
                {
                    this.SetChanging("Value");
                }

                this.m_internalValue = value;
                this.SetChanged("Value");
            }
        }

        /// <summary>
        /// Registers a handler that detects whether the Value can be changed.
        /// </summary>
        public void RegisterCanChanging(canChanging handler)
        {
            // On an empty list the handler is added directly. Otherwise any handler with the same
            // Method is removed first, so each method is registered once.
            if (this.canChanging == null)
            {
                // no system event handler so far -> add the handler
                this.AddCanChanging(handler);
                return;
            }
            // unregister the handler first before adding it back, so it can only added once
            this.UnregisterCanChanging(handler);
            this.AddCanChanging(handler);
        }

        public void UnregisterCanChanging(canChanging handler)
        {
            if (this.canChanging != null)
            {
                // GetInvocationList returns an array that is not changed by the removals made
                // inside this loop.
                Delegate[] list = this.canChanging.GetInvocationList();
                for (int i = 0; i < list.Length; i++)
                {
                    Delegate delg = list[i];
                    // Matching is by Method only. The same method bound to different targets
                    // counts as one handler, and all of them are removed.
                    if (delg.Method == handler.Method)
                    {
                        this.RemoveCanChanging(delg as canChanging);
                    }
                }
            }
        }

        #region custom add- and removemethods for events

        private void AddCanChanging(canChanging value)
        {
            canChanging combine;
            canChanging oldValue;
            // This is a lock-free update. If another thread replaced the delegate between the read
            // and the swap, CompareExchange fails and the combine is retried on the newer list.
            do
            {
                oldValue = this.canChanging;
                combine = (canChanging)Delegate.Combine(oldValue, value);
            }
            while (oldValue != Interlocked.CompareExchange(ref this.canChanging, combine, oldValue));
        }

        private void RemoveCanChanging(canChanging value)
        {
            canChanging remove;
            canChanging oldValue;
            // This is the same retry loop as AddCanChanging, but it removes the handler instead.
            do
            {
                oldValue = this.canChanging;
                remove = (canChanging)Delegate.Remove(oldValue, value);
            }
            while (oldValue != Interlocked.CompareExchange(ref this.canChanging, remove, oldValue));
        }

        #endregion

        public bool OnCanChanging()
        {
            if (this.canChanging != null)
            {
                // For a multicast delegate every handler runs, but only the last handler's result
                // is returned.
                return this.canChanging();
            }

            // With no handler registered, the value may always change.
            return true;
        }

        /// <summary>
        /// Property to check if the value is ok
        /// </summary>
        [HideProperty()]
        public bool AcceptValue
        {
            get
            {
                return this.m_bAcceptValue;
            }
        }  	

        #region IDataErrorInfo rules

          /// <summary>
        /// Property to set the error a given string when the value is not valided.
        /// </summary>
        [HideProperty()]
        public String Error
        {
            get
            {
                return null;
            }          
        }

        [OnSerializing]
        private void OnSerializing(StreamingContext sc)
        {
            // Validation runs again before serializing, so the serialized hasError matches the
            // current value. The collected messages are not kept.
            if (this.hasError == true)
            {
                List<MessageData> errors = new List<MessageData>();  
                this.Validate(this.m_internalValue.ToString(), ref errors, "");	
                errors.Clear();
                errors = null;  
            }
        }

        [Browsable(false)]
        public bool HasError
        {
            get
            {
                return this.hasError;
            }
        }

        /// <summary>
        /// Validation method, check if value is valid, true, false 
        /// </summary>
        public bool Validate(string text, ref List<MessageData> errors, string propertyName = "", string objectName = "", string fileName = "", string filePath = "")
        {
            try
            {
                // The text is parsed with the current culture. If parsing fails, handlers receive
                // 0.
                double.TryParse(text, out double testValue);
                // The handlers' return value is ignored; only m_sError decides the outcome. The
                // field is passed by ref, so an error stays set until a handler clears it.
                this.OnAcceptValueDouble(this, ref this.m_dMinValue, testValue, ref this.m_sError);
            }
            catch (Exception)
            {
            }


            // A non-empty error string adds one message to the caller's list and sets hasError.
            // Otherwise hasError is cleared.
            if (string.IsNullOrEmpty(this.m_sError) == false)
            {
                errors.Add(new MessageData(String.Format(StringTable.GeneralValidation_Error, this.m_sError, objectName, propertyName), fileName));
                this.hasError = true;
            }
            else
            {
                this.hasError = false;
            }
            return this.hasError == false;
        }

        #endregion IDataErrorInfo rules

        #region Validation Events

        /// <summary>
        /// AcceptValueDouble Event Handler
        /// </summary>
        public delegate bool AcceptValueDoubleHandler(GPropEditDouble property, ref double minValue,
            double? newValue, ref string m_sError);

        /// <summary>
        /// AcceptValueDouble Event
        /// </summary>
        public event AcceptValueDoubleHandler AcceptValueDoubleEvent2
        {
            add
            {
                AcceptValueDoubleHandler oldValue;
                AcceptValueDoubleHandler combine;
                // This is the same lock-free retry as AddCanChanging, applied to the validation
                // handlers.
                do
                {
                    oldValue = this.acceptValueDoubleEvent;
                    combine = (AcceptValueDoubleHandler)Delegate.Combine(oldValue, value);
                } while (oldValue != Interlocked.CompareExchange(ref this.acceptValueDoubleEvent, combine, oldValue));
            }

            remove
            {
                AcceptValueDoubleHandler oldValue;
                AcceptValueDoubleHandler remove;
                do
                {
                    oldValue = this.acceptValueDoubleEvent;
                    remove = (AcceptValueDoubleHandler)Delegate.Remove(oldValue, value);
                } while (oldValue != Interlocked.CompareExchange(
                                 ref this.acceptValueDoubleEvent, remove, oldValue));
            }
        }

        /// <summary>
        /// Detects if the OnAcceptValueDouble event is called
        /// </summary>
        /// <param name="property">Editproperty with a double property</param>
        /// <param name="minValue">Minimal value</param>
        /// <param name="newValue">New value for the double</param>
        /// <param name="m_sError">Error string</param>
        /// <returns>true if OK</returns>
        public bool OnAcceptValueDouble(GPropEditDouble property, ref double minValue, double? newValue,
            ref string m_sError)
        {
            if (this.acceptValueDoubleEvent != null)
            {
                // All handlers run, but only the last one's return value is returned. Each handler
                // sees the minValue and error string left by the previous one.
                return this.acceptValueDoubleEvent(property, ref minValue, newValue, ref m_sError);
            }

            // With no handler registered, every value is accepted.
            return true;
        }

        /// <summary>
        /// Register for the AcceptValueDouble Event
        /// </summary>
        /// <param name="handler">handler</param>
        public void RegisterOnAcceptValueDouble(AcceptValueDoubleHandler handler)
        {
            // A handler whose Method is already registered is removed first, so the handler is
            // added only once.
            if (this.acceptValueDoubleEvent == null)
            {
                this.AcceptValueDoubleEvent2 += handler;
                return;
            }

            this.UnregisterOnAcceptValueDouble(handler);
            this.AcceptValueDoubleEvent2 += handler;
        }

        /// <summary>
        /// Unregister for the AcceptValueDouble Event
        /// </summary>
        /// <param name="handler">handler</param>
        public void UnregisterOnAcceptValueDouble(AcceptValueDoubleHandler handler)
        {
            if (this.acceptValueDoubleEvent != null)
            {
                Delegate[] list = this.acceptValueDoubleEvent.GetInvocationList();
                for (int i = 0; i < list.Length; i++)
                {
                    // Matching is by Method, but the -= call removes the passed handler itself,
                    // which must be equal to a list entry to have any effect.
                    if (list[i].Method == handler.Method)
                    {
                        this.AcceptValueDoubleEvent2 -= handler;
                    }
                }
            }
        }

        /// <summary>
        /// Tests if the method on the delegate is contained
        /// </summary>
        /// <param name="handler">Delegate method</param>
        /// <returns>True if contained, else false</returns>
        public bool IsOnAcceptValueRegistered(AcceptValueDoubleHandler handler)
        {
            bool retValue = false;

            if (this.acceptValueDoubleEvent != null)
            {
                var invokeList = acceptValueDoubleEvent.GetInvocationList();
                for (int i = 0; i < invokeList.Length; ++i)
                {
                    // Registration counts as present if any entry has the same Method, whatever
                    // its target.
                    if (((AcceptValueDoubleHandler)invokeList[i]).Method == handler.Method)
                    {
                        retValue = true;
                        break;
                    }
                }
            }

            return retValue;
        }

        #endregion

        public string this[string columnName]
        {
            get
            {
                string sError = null;
                // Only "Value" can report an error, and only while validation handlers exist and
                // the last value was rejected.
                if (columnName == "Value")
                {
                    if (this.acceptValueDoubleEvent != null)
                    {
                        try
                        {
                            if (this.m_bAcceptValue == false)
                            {
                                sError = this.m_sError;
                            }
                        }
                        catch (Exception e)
                        {
                            sError = e.Message;
                        }
                    }
                }

                // An empty string, never null, means no error.
                return sError ?? string.Empty;
            }
        }

        /// <summary>
        /// Property to enable or disable the property, this is reflected in the property list. if the value is set to false, the property is disabled (gray).
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                return this.enable;
            }
            set
            {
                // Setting the same value raises no notification.
                if (this.enable == value)
                {
                    return;
                }

                this.enable = value;
                this.SetChanged("IsEnabled");
            }
        }

        #endregion Properties

        public virtual void RegisterGAngleDouble(gAngle_dValue handler)
        {
            // A handler whose Method is already registered is removed first, so each transform
            // method is applied once.
            if (this.gAngle_dValueEvent == null)
            {
                this.gAngle_dValueEvent += handler;
                return;
            }

            this.UnregisteraGAngleDouble(handler);
            this.gAngle_dValueEvent += handler;
        }

        public void UnregisteraGAngleDouble(gAngle_dValue handler)
        {
            if (this.gAngle_dValueEvent != null)
            {
                Delegate[] list = this.gAngle_dValueEvent.GetInvocationList();

                for (int i = 0; i < list.Length; ++i)
                {
                    Delegate delg = list[i];

                    if (delg.Method == handler.Method)
                    {
                        // The matched list entry is removed, not the argument, so an entry with a
                        // different target is removed too.
                        this.gAngle_dValueEvent -= (gAngle_dValue)delg;
                    }
                }
            }
        }

        public bool IsGAngleDoubleRegistered(gAngle_dValue handler)
        {
            bool retValue = false;

            if (this.gAngle_dValueEvent != null)
            {
                var invokeList = gAngle_dValueEvent.GetInvocationList();
                for (int i = 0; i < invokeList.Length; ++i)
                {
                    if (((gAngle_dValue)invokeList[i]).Method == handler.Method)
                    {
                        retValue = true;
                        break;
                    }
                }
            }

            return retValue;
        }

        public delegate double gAngle_dValue(double value);

        #region Methods - IComparable
        /// <summary>
        /// Required to sort tabs on properties
        /// </summary>
        /// <param name="obj">other object</param>
        /// <returns>
        /// A signed number indicating the relative values of this instance and the value parameter.
        /// </returns>
        public int CompareTo(object obj)
        {
            // Instances are ordered by their values. A null or another type
            // returns 1.
            GPropEditDouble other = obj as GPropEditDouble;
            if (other == null)
            {
                return 1;
            }

            return this.Value.CompareTo(other.Value);
        }

        #endregion Methods

        #region ICloneable member

        /// <summary>
        /// Clones the current instance.
        /// </summary>
        /// <returns>
        /// cloned instance (copy of this instance) and not just its reference!
        /// </returns>
        public object Clone()
        {
            // A derived type must have a public parameterless constructor. The copy passes through
            // the Value setter on a fresh instance, so no validation or transform handlers are
            // carried over.
            object retValue = Activator.CreateInstance(this.GetType());
            ((GPropEditDouble)retValue).Value = this.Value;
            ((GPropEditDouble)retValue).IsEnabled = this.IsEnabled;

            return retValue;
        }

        #endregion

        #region Properties - CanValidate

        /// <summary>
        /// Get/Sets if the property can be validated.
        /// </summary>
        public bool CanValidate
        {
            get
            {
                return this.canValidate;
            }

            set
            {
                if (this.canValidate != value)
                {
                    {
                        this.canValidate = value;
                    }
                }
            }
        }

        #endregion Properties - CanValidate

        #region Methods

        /// <summary>
        /// Sets a command value
        /// </summary>
        /// <param name="newValue">The new value to set.</param>
        /// <param name="propertyName">Name of the property.</param>
        public void SetValue(object newValue, string propertyName)
        {
            GPropEditDouble newGraphicProperty;

            // Anything that is not a GPropEditDouble is ignored without a notification.
            newGraphicProperty = newValue as GPropEditDouble;

            if (newGraphicProperty == null)
            {
                return;
            }

            this.canValidate = false;
            // The setter may skip an unchanged value or reject it in validation.
            this.Value = newGraphicProperty.Value;
            this.canValidate = true;
            // Value is notified here even when the setter above stored nothing, and it is notified
            // a second time when it did.
            this.SetChanged("Value");
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is common property equal.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is common property equal; otherwise, <c>false</c>.
        /// </value>
        [Browsable(false)]
        public bool IsCommonPropertyEqual
        {
            get
            {
                return this.commonPropertyEqual;
            }

            set
            {
                // The notification is raised only on an actual change.
                if (this.commonPropertyEqual != value)
                {
                    this.commonPropertyEqual = value;
                    this.SetChanged("IsCommonPropertyEqual");
                }
            }
        }

        /// <summary>
        /// Clones the validation events.
        /// </summary>
        /// <param name="oTargetObject">The o target object.</param>
        public virtual void CloneValidationEvents(object oTargetObject)
        {
            // do nothing
        }

        #endregion Methods
        #region Dispose

        protected override void Dispose(bool disposing)
        {
            // Repeated calls do nothing after the first one.
            if (this._disposed)
            {
                return;
            }

            base.Dispose(disposing);

            // The flag is set only after base cleanup, so while that runs, derived classes still
            // see the object as not yet disposed.
            this._disposed = true;  //must set to true last! (child classes could rely on that flag!)
        }

        #endregion

        #region Constructor



        public GPropEditDouble()
        {
            this.m_bCanChanging = true;
            this.enable = true;
            this.canValidate = true;
            this.commonPropertyEqual = true;
        }

        #endregion Constructor
    }
}
