/*
 * Holds how many decimals an object shows, plus a flag to use the default instead, as a serialized
 * property with change notification. Setters ignore equal values, call SetChanging only outside
 * undo/redo, and then raise SetChanged. SetValue copies one or both fields from another instance,
 * CompareTo tells only equal from unequal, and Validate reports a count outside 0 to MAX_DECIMALS.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using Editors;
using ConfigSuite.Internationalization;
using Kernel.Messages;

namespace Graphics.Objects.Properties
{
    /// <summary>
    /// How many decimals an object shows of a numeric value (INumberOfDecimals: buttons, text boxes, lists,
    /// grids, trends). With UseDefault the value is shown as it comes (the web export writes -1); otherwise
    /// it is rounded to Value decimals. Saved with the screen.
    /// </summary>
    [DataContract(Name = "GNumberOfDecimals", Namespace = "Graphics.Objects.Properties")]
    public class GNumberOfDecimals : AbstractPropertyContainer, ICloneable, IComparable, IGraphicProperty
    {
        /// <summary>
        /// Upper bound checked by HasError: 15 passes, 16 fails.
        /// </summary>
        public const int MAX_DECIMALS = 15;

        [DataMember(Name = "Value")]
        private int _value = 2;

        [DataMember(Name = "UseDefault")]
        private bool _useDefault;

        /// <summary>
        /// Not serialized and not copied by Clone or SetValue, so a clone always starts at true.
        /// </summary>
        private bool _isCommonPropertyEqual = true;

        public int Value
        {
            get { return _value; }
            set
            {
                if (_value == value)
                    return;
                // SetChanging is skipped while InUndoRedo is set, but SetChanged is raised either
                // way.
                if (!InUndoRedo)
                    SetChanging(nameof(Value));
                _value = value;
                SetChanged(nameof(Value));
            }
        }

        public bool UseDefault
        {
            get { return _useDefault; }
            set
            {
                if (_useDefault == value)
                    return;
                if (!InUndoRedo)
                    SetChanging(nameof(UseDefault));
                _useDefault = value;
                SetChanged(nameof(UseDefault));
            }
        }

        [Browsable(false)]
        public bool IsCommonPropertyEqual
        {
            get { return _isCommonPropertyEqual; }
            set
            {
                if (_isCommonPropertyEqual == value)
                    return;
                _isCommonPropertyEqual = value;
                SetChanged(nameof(IsCommonPropertyEqual));
            }
        }

        [Browsable(false)]
        public bool HasError
        {
            // Checks the count even when UseDefault is true, so a bad count still fails
            // validation.
            get { return _value < 0 || _value > MAX_DECIMALS; }
        }

        public object Clone()
        {
            return new GNumberOfDecimals { _value = _value, _useDefault = _useDefault };
        }

        public int CompareTo(object obj)
        {
            GNumberOfDecimals other = obj as GNumberOfDecimals;
            if (other == null)
                return 1;
            // Any difference gives 1 and never -1, so the result tells equal from unequal but
            // gives no order.
            return other._value == _value && other._useDefault == _useDefault ? 0 : 1;
        }

        public void SetValue(object newValue, string propertyName)
        {
            GNumberOfDecimals other = newValue as GNumberOfDecimals;
            if (other == null)
                return;
            // A null or empty property name copies both fields. Otherwise only the named field is
            // copied, and any other name copies nothing.
            if (string.IsNullOrEmpty(propertyName) || propertyName == nameof(Value))
                Value = other.Value;
            if (string.IsNullOrEmpty(propertyName) || propertyName == nameof(UseDefault))
                UseDefault = other.UseDefault;
        }

        public void CloneValidationEvents(object oTargetObject)
        {
        }

        /// <summary>
        /// The number of decimals must lie between 0 and MAX_DECIMALS.
        /// </summary>
        public bool Validate(string text, ref List<MessageData> errors, string propertyName = "", string objectName = "", string fileName = "", string filePath = "")
        {
            // The errors list may be null; the return value alone then reports the failure. The
            // message is formatted with the count, the object name and the property name.
            if (!HasError)
                return true;
            if (errors != null)
                errors.Add(new MessageData(string.Format(StringTable.GeneralValidation_Error, _value, objectName, propertyName), fileName));
            return false;
        }

        public override string ToString()
        {
            // With UseDefault the text is empty; otherwise it is the count, for example "2" for a
            // new instance.
            return _useDefault ? string.Empty : _value.ToString();
        }
    }
}
