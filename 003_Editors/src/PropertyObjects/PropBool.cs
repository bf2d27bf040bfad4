/*
 * Wraps one boolean as an editable property object that reports changes through the base
 * container's SetChanging and SetChanged calls. The Value setter skips writes that don't change
 * the value unless the force flag is set. SetValue uses that flag to copy a value from another
 * PropBool and still raise a notification. Only the value is serialized, and after loading it is
 * also kept as InitialValue.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;
namespace Editors.PropertyObjects
{
    [DataContract(Name = "PropBool", Namespace = "Editors.PropertyObjects")]
    public class PropBool : AbstractPropertyContainer, ICloneable, IComparable, ICommonTagProperty
    {
        /// <summary>
        /// One-shot flag that the Value setter clears, so it forces at most one notification.
        /// </summary>
        private bool m_bForceChanged;
        [DataMember(Name = "Value")]
        protected bool m_bValue;
        private bool m_bInitialValue = false;
        [HideProperty]
        public virtual bool Value
        {
            get
            {
                return m_bValue;
            }
            set
            {
                if (this.m_bValue == value && !m_bForceChanged)
                    return;
                m_bForceChanged = false;
                // During undo or redo, only SetChanged is raised.
                if (!InUndoRedo)
                    SetChanging(nameof(Value));
                this.m_bValue = value;
                SetChanged(nameof(Value));
            }
        }
        public virtual bool ForceChanged {
            get { return m_bForceChanged; }
            set { m_bForceChanged = value; }
        }
        [Browsable(false)]
        public bool InitialValue {
            get { return m_bInitialValue; }
        }

        private Visibility m_visibility = Visibility.Visible;
        public virtual Visibility Visibility {
            get { return m_visibility; }
            set {
                if (m_visibility != value) {
                    m_visibility = value;
                    SetChanged(nameof(Visibility));
                };
            }
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context) {
            // Runs after DataContract deserialization. For objects built in code, InitialValue
            // stays false.
            m_bInitialValue = m_bValue;
        }

        public PropBool()
        {
        }
        public virtual object Clone()
        {
            // Only Value is copied, so Visibility and the flags keep their defaults.
            var retItem = new PropBool();
            retItem.Value = this.Value;
            return retItem;
        }

        public virtual int CompareTo(object obj)
        {
            PropBool obj2 = obj as PropBool;
            if (obj2 == null) return 1;
            // The other value is compared against this one, so with this true and the other false
            // the result is false.CompareTo(true), which is -1.
            return obj2.Value.CompareTo(Value);
        }

        public virtual void SetValue(object newValue, string propertyName)
        {
            var dv = newValue as PropBool;
            // Null or any non-PropBool input is ignored.
            if(dv == null) return;
            
            switch (propertyName)
            {
                case "Value":
                    {
                        // Forcing makes the setter notify even when the incoming value equals the
                        // current one.
                        m_bForceChanged = true;
                        Value = dv.Value;
                        m_bForceChanged = false;
                    }
                    break;
                // Other names copy without forcing, so an equal value raises nothing.
                default:
                    Value = dv.Value;
                    return;
            }

        }
        private bool m_bIsCommonPropertyEqual = true;
        [Browsable(false)]
        public virtual bool IsCommonPropertyEqual
        {
            get { return m_bIsCommonPropertyEqual; }
            set
            {
                if (m_bIsCommonPropertyEqual == value) return;
                m_bIsCommonPropertyEqual = value;
                SetChanged(nameof(IsCommonPropertyEqual));
            }
        }
        private bool m_bIsSampleProperty;
        [Browsable(false)]
        public virtual bool IsSampleProperty
        {
            get { return m_bIsSampleProperty; }
            set
            {
                // Unlike IsCommonPropertyEqual, this raises no change notification.
                m_bIsSampleProperty = value;
            }
        }
    }
}
