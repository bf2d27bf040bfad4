/*
 * Wraps a nullable double as an editable property object with change notification, cloning,
 * ordering and value copying. Value's setter stores a new number only when it differs in the count
 * from ExponentialToDoubleConverter.getDecimalCount or in its text at that precision. It raises
 * SetChanging before storing, unless undo/redo is running, and SetChanged after. Clone and
 * SetValue both assign through Value, so copies obey the same change rule.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Serialization;
using Editors;
using WPFHelpers;
using WPFHelpers.Converters;

namespace Editors.PropertyObjects
{
    public class PropEditDouble : AbstractPropertyContainer, ICloneable, IComparable, ICommonTagProperty
    {
        [DataMember(Name = "Value")]
        /// <summary>
        /// value
        /// </summary>
        protected Nullable<double> m_dValue;
        [HideProperty]
        public virtual Nullable<double> Value
        {
            get { return m_dValue; }
            set {
                // A new value counts as different when the two counts differ, when both counts are
                // zero and the default ToString texts differ, or when both counts are positive and
                // the invariant exponential strings at each value's own count differ.
                if(ExponentialToDoubleConverter.getDecimalCount(value, System.Globalization.CultureInfo.CurrentCulture) !=
                ExponentialToDoubleConverter.getDecimalCount(m_dValue, System.Globalization.CultureInfo.CurrentCulture) ||
                ((ExponentialToDoubleConverter.getDecimalCount(value, System.Globalization.CultureInfo.CurrentCulture)==0 
                && ExponentialToDoubleConverter.getDecimalCount(m_dValue, System.Globalization.CultureInfo.CurrentCulture) == 0
                && !m_dValue.ToString().Equals(value.ToString())) || 
                    (ExponentialToDoubleConverter.getDecimalCount(value, System.Globalization.CultureInfo.CurrentCulture) > 0
                    && ExponentialToDoubleConverter.getDecimalCount(m_dValue, System.Globalization.CultureInfo.CurrentCulture) > 0 
                    && !m_dValue.Value.ToString("e" + ExponentialToDoubleConverter.getDecimalCount(m_dValue, System.Globalization.CultureInfo.CurrentCulture).ToString(), System.Globalization.CultureInfo.InvariantCulture).Equals(value.Value.ToString("e" + ExponentialToDoubleConverter.getDecimalCount(value, System.Globalization.CultureInfo.CurrentCulture).ToString(), System.Globalization.CultureInfo.InvariantCulture)))))
                {
                    // During undo/redo only the after-change notification is raised.
                    if (!InUndoRedo) {
                        SetChanging("Value");
                    }
                    m_dValue = value;
                    SetChanged("Value");
                }
            }
        }

        public virtual object Clone() {
            // Creates an instance of the runtime type, so subclasses clone as themselves; that
            // type needs a public parameterless constructor.
            object prop = Activator.CreateInstance(GetType());
            ((PropEditDouble)prop).Value = Value;
            return prop;
        }

        /// <summary>
        /// Compares the other object's value against this one: with this at 2 and the other at 1,
        /// the result is 1.CompareTo(2), which is -1. A non-PropEditDouble or a null value on
        /// either side gives 1, and two nulls give 0.
        /// </summary>
        public virtual int CompareTo(object obj) {
            Nullable<double> value;
            PropEditDouble prop = obj as PropEditDouble;
            if (prop == null)
                return 1;
            value = prop.Value;
            if (!value.HasValue) {
                value = Value;
                if (!value.HasValue)
                    return 0;
                return 1;
            }
            double tempVal = value.Value;
            value = Value;
            if (!value.HasValue)
                return 1;
            return tempVal.CompareTo(value.Value);            
        }

        /// <summary>
        /// propertyName is unused here; only Value is copied, and a source of another type is
        /// ignored.
        /// </summary>
        public virtual void SetValue(object newValue, string propertyName) {
            PropEditDouble source = newValue as PropEditDouble;
            if (source == null)
                return;
            Value = source.Value;
        }

        private bool m_bIsCommonPropertyEqual = true;
        [Browsable(false)]
        public virtual bool IsCommonPropertyEqual { get { return m_bIsCommonPropertyEqual; } 
            set { 
                if (m_bIsCommonPropertyEqual != value) {
                    m_bIsCommonPropertyEqual = value;
                    SetChanged("IsCommonPropertyEqual");
                }
            } }

        private bool m_IsSampleProperty = false;
        [Browsable(false)]
        public virtual bool IsSampleProperty
        {
            get { return m_IsSampleProperty; }
            set
            {
                // Unlike IsCommonPropertyEqual, this setter raises no change notification.
                m_IsSampleProperty = value;
            }
        }

        /// <summary>
        /// Starts at 0.0, not null.
        /// </summary>
        public PropEditDouble()
            : base()
        {
            // required for WPF - PropertyGrid
            m_dValue = 0.0;
        }

    }
}
