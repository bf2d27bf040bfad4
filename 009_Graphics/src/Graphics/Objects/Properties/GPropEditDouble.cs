using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.Serialization;
using Kernel.Messages;
using WPFHelpers.Converters;
using ConfigSuite.Internationalization;
using Kernel.Helpers;

namespace Graphics.Objects.Properties
{
    /// <summary>Class for double type properties for the editor.</summary>
    public class GPropEditDouble : Editors.AbstractPropertyContainer, ICloneable, IComparable, IGraphicProperty, ICommonProperty
    {
        #region Fields

        private double m_dValue;
        private double m_dMinValue;
        private string m_sError;
        private bool m_bAcceptValue;
        private bool m_bCanChanging;
        private bool m_bIsEnabled;
        private bool m_bCanValidate;
        private bool m_bIsCommonPropEqual;
        private bool bDisposed;

        #endregion Fields

        #region Events

        /// <summary> The event launched when the Property has to Accept the value</summary>
        public event AcceptValueDoubleHandler AcceptValueDoubleEvent2;

        /// <summary>Event that notifies the Value Conversion. </summary>
        public event gAngle_dValue gAngle_dValueEvent;

        /// <summary> Event handler to ask if the value can be changes </summary>
        public delegate bool canChanging();
        /// <summary> Event handler to ask if the value can be changes </summary>
        private event canChanging canChangingEvent;

        /// <summary> Handler called when the Property has to Accept the value</summary>
        public delegate bool AcceptValueDoubleHandler(GPropEditDouble property, ref double minValue, double? newValue, ref string m_sError);

        /// <summary> Handler that converts the value before it is stored</summary>
        public delegate double gAngle_dValue(double value);

        #endregion Events

        #region Publics

        /// <summary>Initializes a new instance of the <see cref="GPropEditDouble"/> class.</summary>
        public GPropEditDouble()
        {
            m_bCanChanging = true;
            m_bIsEnabled = true;
            m_bCanValidate = true;
            m_bIsCommonPropEqual = true;
        }

        /// <summary>Gets or sets the Value.</summary>
        /// <value>The Value.</value>
        [Editors.HideProperty]
        public virtual double Value
        {
            get
            {
                return m_dValue;
            }

            set
            {
                // convert numbers to a common format by removing any exponents and noting the number of decimal
                // places, to prevent a decimal place issue
                int valueDPCount = ExponentialToDoubleConverter.getDecimalCount((double?)value, CultureInfo.CurrentCulture);
                int mDValueDPCount = ExponentialToDoubleConverter.getDecimalCount((double?)m_dValue, CultureInfo.CurrentCulture);

                if (valueDPCount == mDValueDPCount)
                {
                    if (valueDPCount == 0 && mDValueDPCount == 0)
                    {
                        // With no decimals, equal default strings mean nothing changed, so no
                        // validation or undo entry happens.
                        if (m_dValue.ToString().Equals(value.ToString()))
                            return;
                    }
                    else if (valueDPCount > 0 && mDValueDPCount > 0)
                    {
                        // only check they are equal if we know we have the same number of decimal places
                        if (m_dValue.ToString("e" + mDValueDPCount.ToString(), System.Globalization.CultureInfo.InvariantCulture).Equals(value.ToString("e" + valueDPCount.ToString(), System.Globalization.CultureInfo.InvariantCulture)))
                            return;
                    }
                    else
                        return;
                }

                List<MessageData> errors = new List<MessageData>();
                // ToString and TryParse in Validate both use the current culture, so the text
                // parses back to this value.
                m_bAcceptValue = Validate(value.ToString(), ref errors);
                m_bCanChanging = OnCanChanging();

                // Only the validation result gates the store. AcceptValue stays false from
                // construction until a set has been validated.
                if (AcceptValue)
                {
                    // update
                    if (gAngle_dValueEvent != null)
                        value = gAngle_dValueEvent(value);

                    // SetChanging runs before the field is written, so the old value is still in
                    // place. It is skipped during undo or redo so replaying does not record again.
                    if (!InUndoRedo)
                        SetChanging("Value");

                    m_dValue = value;
                    SetChanged("Value");
                }
            }
        }

        /// <summary>Raise Event</summary>
        /// <returns>True or not depends on EventHandler</returns>
        public bool OnCanChanging()
        {
            if (canChangingEvent != null)
            {
                return canChangingEvent();
            }

            return true;
        }

        /// <summary>Register on Event</summary>
        /// <param name="handler">On Event</param>
        public void RegisterCanChanging(canChanging handler)
        {
            if (canChangingEvent == null)
            {
                canChangingEvent += handler;
            }
            else
            {
                // Any handler with the same method is removed first, so registering twice leaves
                // one entry.
                UnregisterCanChanging(handler);
                canChangingEvent += handler;
            }
        }

        /// <summary>Unregister on Event</summary>
        /// <param name="handler">On Event</param>
        public void UnregisterCanChanging(canChanging handler)
        {
            if (canChangingEvent != null)
            {
                Delegate[] ev = canChangingEvent.GetInvocationList();
                for (int i = 0; i < ev.Length; i++)
                {
                    // Handlers are matched by method alone. The same method bound to another
                    // instance is removed too.
                    if (ev[i].Method == handler.Method)
                    {
                        canChangingEvent -= (canChanging)ev[i];
                    }
                }
            }
        }
        #region TOVALIDATE
        /// <summary>Gets  the value of the parameter.</summary>
        /// <value>  The value of the parameter.</value>
        [Editors.HideProperty]
        public bool AcceptValue
        {
            get
            {
                return m_bAcceptValue;
            }

        }

        /// <summary>Gets the a text with the error in the import of the parameter.</summary>
        /// <value> The text with the error in the import of the parameter</value>
        [Editors.HideProperty]
        public string Error
        {
            get
            {
                return null;
            }
        }

        #endregion

        /// <summary>Revalidates the value before serializing when there is a validation error.</summary>
        [OnSerializing]
        private void OnSerializing(StreamingContext context)
        {
            // Revalidation runs only when an error is already recorded, so the serialized HasError
            // follows the current handlers. The collected messages are discarded.
            if (m_hasError)
            {
                List<MessageData> errors = new List<MessageData>();
                Validate(m_dValue.ToString(), ref errors);
                // empty out the errors
                errors.Clear();
                errors = null;
            }
        }

        /// <summary>
        /// Serialized under the name "HasError".
        /// </summary>
        [DataMember(Name = "HasError")]
        private bool m_hasError;

        /// <summary> 
        /// Indicates whether the entity has any validation error.
        /// </summary>
        /// <value></value>
        /// <returns>True if the value has error otherwise false.</returns>
        [Browsable(false)]
        public bool HasError
        {
            get
            {
                return m_hasError;
            }
        }

        /// <summary>Returns whether the value that is being set can be accepted.</summary>
        /// <param name="text">Value to check if accepts.</param>
        /// <param name="errors">Errors of the validation</param>
        /// <param name="propertyName">Name of the property</param>
        /// <param name="objectName">Name of the object</param>
        /// <param name="fileName">Name of the file</param>
        /// <param name="filePath">Path of the file</param>
        /// <returns>Returns TRUE if value can be accepted, FALSE otherwise.</returns>
        public bool Validate(string text, ref List<MessageData> errors, string propertyName = "", string objectName = "", string fileName = "", string filePath = "")
        {
            // errors must not be null, because the finally block adds to it when an error is set.
            try
            {
                double value = 0;
                // Text that fails to parse is validated as 0.
                double.TryParse(text, out value);
                // The handler's return value is ignored. Only m_sError decides the outcome, and it
                // is not cleared here, so an earlier error stays until a handler resets it.
                OnAcceptValueDouble(this, ref m_dMinValue, value, ref m_sError);
            }
            catch (Exception)
            {
            }
            finally
            {
                if (string.IsNullOrEmpty(m_sError))
                {
                    m_hasError = false;
                }
                else
                {
                    m_hasError = true;
                    errors.Add(new MessageData(string.Format(StringTable.GeneralValidation_Error, m_sError, objectName, propertyName), fileName));
                }
            }

            return !m_hasError;
        }

        /// <summary> The event launched when the Property has to Accept the value</summary>
        /// <param name="property">The property that calls to AcceptValueDoubleEvent2</param>
        /// <param name="minValue">The minimum value of the property</param>
        /// <param name="newValue">The new value</param>
        /// <param name="m_sError">The error signalized</param>
        public bool OnAcceptValueDouble(GPropEditDouble property, ref double minValue, double? newValue, ref string m_sError)
        {
            // With several handlers the last one's result is returned. Each handler sees the ref
            // values left by the previous one.
            if (AcceptValueDoubleEvent2 != null)
                return AcceptValueDoubleEvent2(property, ref minValue, newValue, ref m_sError);

            // With no handler the value is accepted and m_sError is left as it was.
            return true;
        }

        /// <summary>RegisterOnAcceptValueDouble on Event</summary>
        /// <param name="handler">RegisterOnAcceptValueDouble method on Event</param>
        public void RegisterOnAcceptValueDouble(AcceptValueDoubleHandler handler)
        {
            if (AcceptValueDoubleEvent2 == null)
                AcceptValueDoubleEvent2 += handler;
            else
            {
                // The same-method removal keeps one registration per method.
                UnregisterOnAcceptValueDouble(handler);
                AcceptValueDoubleEvent2 += handler;
            }
        }

        /// <summary>UnregisterOnAcceptValueDouble on Event</summary>
        /// <param name="handler">UnregisterOnAcceptValueDouble method on Event</param>
        public void UnregisterOnAcceptValueDouble(AcceptValueDoubleHandler handler)
        {
            if (AcceptValueDoubleEvent2 != null)
            {
                Delegate[] ev = AcceptValueDoubleEvent2.GetInvocationList();
                for (int i = 0; i < ev.Length; i++)
                {
                    if (ev[i].Method == handler.Method)
                    {
                        AcceptValueDoubleEvent2 -= handler;
                    }
                }
            }
        }

        /// <summary>IsOnAcceptValueRegistered on Event</summary>
        /// <param name="handler">IsOnAcceptValueRegistered method on Event</param>
        /// <returns>if the Event is registered</returns>
        public bool IsOnAcceptValueRegistered(AcceptValueDoubleHandler handler)
        {
            // Matching is by method only, so a handler bound to another instance counts as
            // registered.
            if (AcceptValueDoubleEvent2 != null)
            {
                Delegate[] ev = AcceptValueDoubleEvent2.GetInvocationList();
                for (int i = 0; i < ev.Length; i++)
                {
                    if (((AcceptValueDoubleHandler)ev[i]).Method == handler.Method)
                        return true;
                }
            }

            return false;
        }

        /// <summary>Gets validation result for a given property.</summary>
        /// <param name="columnName">Name of the column, where validation failed.</param>
        /// <value>Error text or null if validation passed.</value>
        public string this[string columnName]
        {
            get
            {
                string result = null;

                // Only "Value" is validated. The text is returned only when a handler is
                // registered and the last set was rejected.
                if (columnName == "Value")
                {
                    if (AcceptValueDoubleEvent2 != null)
                    {
                        try
                        {
                            if (!m_bAcceptValue)
                            {
                                result = m_sError;
                            }
                        }
                        catch (Exception ex)
                        {
                            result = ex.Message;
                        }
                    }
                }
                // Never null: an empty string means no error.
                return (result != null) ? result : String.Empty;
            }
        }

        /// <summary>
        /// Obtiene o establece el valor del parámetro que indica si el parámetro está habilitado.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                return m_bIsEnabled;
            }
            set
            {
                // Notifies only on an actual change.
                if (m_bIsEnabled != value)
                {
                    m_bIsEnabled = value;
                    SetChanged("IsEnabled");
                }
            }
        }
        #region Method gAngle_dValue

        /// <summary>RegisterGAngleDouble on Event</summary>
        /// <param name="handler">RegisterGAngleDouble method on Event</param>
        public virtual void RegisterGAngleDouble(gAngle_dValue handler)
        {
            if (gAngle_dValueEvent == null)
                gAngle_dValueEvent += handler;
            else
            {
                // The same-method removal keeps one conversion per method.
                UnregisteraGAngleDouble(handler);
                gAngle_dValueEvent += handler;
            }
        }

        /// <summary>UnregisteraGAngleDouble on Event</summary>
        /// <param name="handler">UnregisteraGAngleDouble method on Event</param>
        public void UnregisteraGAngleDouble(gAngle_dValue handler)
        {
            if (gAngle_dValueEvent != null)
            {
                Delegate[] ev = gAngle_dValueEvent.GetInvocationList();
                for (int i = 0; i < ev.Length; i++)
                {
                    if (ev[i].Method == handler.Method)
                    {
                        gAngle_dValueEvent -= (gAngle_dValue)ev[i];
                    }
                }
            }
        }

        /// <summary>IsGAngleDoubleRegistered on Event</summary>
        /// <param name="handler">IsGAngleDoubleRegistered method on Event</param>
        /// <returns>if the Event is registered</returns>
        public bool IsGAngleDoubleRegistered(gAngle_dValue handler)
        {
            if (gAngle_dValueEvent != null)
            {
                Delegate[] ev = gAngle_dValueEvent.GetInvocationList(); for (int i = 0; i < ev.Length; i++)
                {
                    if (((gAngle_dValue)ev[i]).Method == handler.Method)
                        return true;
                }
            }

            return false;
        }

        #endregion
        #region IComparable Members

        /// <summary> Defines a compare method of objects.</summary>
        /// <param name="obj">The compare object.</param>
        /// <returns> An int value.</returns>
        public int CompareTo(object obj)
        {
            // Instances are ordered by their values. A null or another type returns 1.
            GPropEditDouble pD = obj as GPropEditDouble;
            if (pD == null)
            {
                return 1;
            }

            return Value.CompareTo(pD.Value);
        }

        #endregion
        /// <summary> Returns a copy of this object. </summary>
        public object Clone()
        {
            // CreateInstance keeps the runtime subclass and needs a public parameterless
            // constructor.
            object clon = Activator.CreateInstance(GetType());

            ((GPropEditDouble)clon).Value = Value;
            ((GPropEditDouble)clon).IsEnabled = IsEnabled;
            return clon;
        }

        /// <summary> Obtiene o establece si se puede validar el valor del parámetro.</summary>
        public bool CanValidate
        {
            get
            {
                return m_bCanValidate;
            }
            set
            {
                m_bCanValidate = value;
            }
        }

        /// <summary>Sets a value to a object</summary>
        /// <param name="propertyName">The name of the property to set the value.</param>
        /// <param name="newValue">The value that will set to the property with the name</param>
        public void SetValue(object newValue, string propertyName)
        {
            GPropEditDouble gobject = newValue as GPropEditDouble;
            // Values of any other type are ignored.
            if (gobject != null)
            {
                m_bCanValidate = false;
                Value = gobject.Value;
                m_bCanValidate = true;
                // This is raised even when the setter dropped an equal value, so listeners always
                // hear of the copy.
                SetChanged("Value");
            }
        }

        #endregion

        #region Private and real protected methods

        /// <summary> Whether the contained property is set or not. </summary>
        [Browsable(false)]
        public bool IsCommonPropertyEqual
        {
            get
            {
                return this.m_bIsCommonPropEqual;
            }
            set
            {
                if (this.m_bIsCommonPropEqual != value)
                {
                    this.m_bIsCommonPropEqual = value;
                    this.SetChanged("IsCommonPropertyEqual");
                }
            }
        }

        /// <summary>Clone Validation Events</summary>
        /// <param name="oTargetObject">Target Object</param>
        public virtual void CloneValidationEvents(object oTargetObject)
        {
        }

        /// <summary> Spanish: Realiza las tareas definidas por la aplicación asociadas a la liberación o al restablecimiento de recursos no administrados.</summary>
        /// <param name="disposing"> Whether the object is disposing or not.</param>
        /// <filterpriority>2</filterpriority>
        protected override void Dispose(bool disposing)
        {
            // The flag makes repeated Dispose calls reach the base only once.
            if (!bDisposed)
            {
                base.Dispose(disposing);
                bDisposed = true;
            }
        }
        #endregion Privates
    }
}
