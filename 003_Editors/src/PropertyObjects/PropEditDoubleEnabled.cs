/*
 * Extends the double property with an enabled flag that raises a change notification when it
 * flips, and carries that flag through cloning, comparison and value copying.
 */
using System;
using Editors;
using System.Xml.Serialization;


namespace Editors.PropertyObjects
{
    public class PropEditDoubleEnabled : PropEditDouble, IPropertyEnabled, IDisposable
    {
        private bool m_bIsEnabled = false;
        public bool IsEnabled 
        { 
            get { return m_bIsEnabled; }
            set { 
                if (m_bIsEnabled != value) {
                    m_bIsEnabled = value;
                    SetChanged("IsEnabled");
                }
            }
        }

        public PropEditDoubleEnabled()
            : base()
        {

        }

        public override object Clone()
        {
            // base.Clone builds an instance of this runtime type, so the cast holds and only the
            // flag needs copying.
            PropEditDoubleEnabled prop = (PropEditDoubleEnabled)base.Clone();
            prop.IsEnabled = IsEnabled;
            return prop;
        }

        /// <summary>
        /// Returns only 0 or 1: 0 when the flags match and the base comparison is 0, otherwise 1,
        /// so it tells equality rather than order.
        /// </summary>
        public override int CompareTo(object obj)
        {
            PropEditDoubleEnabled prop = obj as PropEditDoubleEnabled;
            bool enabled;
            if (prop == null)
                return 1;
            enabled = prop.IsEnabled;
            if (enabled.CompareTo(IsEnabled) == 0)
            {
                if (base.CompareTo(prop) == 0)
                    return 0;
            }

            return 1;
        }

        public override void SetValue(object newValue, string propertyName)
        {
            PropEditDoubleEnabled source = newValue as PropEditDoubleEnabled;
            if (source == null)
                return;
            // The "IsEnabled" name copies only the flag; any other name falls through to copy
            // Value.
            if (propertyName == "IsEnabled") {
                IsEnabled = source.IsEnabled;
                return;
            }
            base.SetValue(newValue, propertyName);
        }

        /// <summary>
        /// These overrides only forward to the base properties.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public override bool IsCommonPropertyEqual {
            get
            {
                return base.IsCommonPropertyEqual;
            }
            set {
                base.IsCommonPropertyEqual = value;
            }
        }

        [System.ComponentModel.Browsable(false)]
        public override bool IsSampleProperty
        {
            get { return base.IsSampleProperty; }
            set { base.IsSampleProperty = value; 
            }
        }
    }
}
