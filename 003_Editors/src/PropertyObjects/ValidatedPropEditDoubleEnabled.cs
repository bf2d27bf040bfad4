/*
 * Adds an enabled flag to a validated double property editor and carries that flag through change
 * notification, cloning, comparison and per-property copying. The IsEnabled setter raises
 * SetChanged only on a real change. Clone and SetValue copy the flag along with the base state.
 * CompareTo reports equality only when the base comparison and the flag both match.
 */
namespace Editors.PropertyObjects
{
    using System;
    using System.ComponentModel;
    using System.Runtime.Serialization;


    #region class ValidatedPropEditDoubleEnabled
    [DataContract(Name = "ValidatedPropEditDoubleEnabled", Namespace = "Editors.PropertyObjects")]
    public class ValidatedPropEditDoubleEnabled : ValidatedPropEditDouble, IPropertyEnabled, IDisposable
    {
        #region fields
        private bool isEnabled;
        #endregion 

        #region properties
        public bool IsEnabled { 
            get { return isEnabled; } 
            set 
            { 
                // Skipping equal assignments keeps SetChanged from firing when nothing changed.
                if (isEnabled != value)
                {
                    isEnabled = value;
                    SetChanged("IsEnabled"); 
                }
            } 
        }

        /// <summary>
        /// Overridden only to hide the inherited property from property grids; behaviour stays in
        /// the base.
        /// </summary>
        [Browsable(false)]
        public override bool IsCommonPropertyEqual
        {
            get { return base.IsCommonPropertyEqual; }
            set { base.IsCommonPropertyEqual = value; }
        }

        [Browsable(false)]
        public override bool IsSampleProperty
        {
            get { return base.IsSampleProperty; }
            set { base.IsSampleProperty = value; }
        }
        #endregion

        #region constructor
        public ValidatedPropEditDoubleEnabled() : base() { }
        #endregion

        #region method

        #region public
        public override object Clone()
        {
            // The cast below throws unless base.Clone creates an instance of this runtime type.
            object copy = base.Clone();
            ((ValidatedPropEditDoubleEnabled)copy).IsEnabled = IsEnabled; 

            return copy;
        }

        public override int CompareTo(object obj)
        {
            bool isObjEnabled;
            ValidatedPropEditDoubleEnabled val = obj as ValidatedPropEditDoubleEnabled;
            // Returns only 0 or 1, so it tests equality rather than order; null or another type
            // counts as different.
            if (val == null) return 1; 
            if (base.CompareTo(val) != 0) return 1;


            isObjEnabled = val.IsEnabled;
            if (isObjEnabled.CompareTo(IsEnabled) == 0) return 0;
            return 1;
        }

        public override void SetValue(object newValue, string propertyName)
        {
            ValidatedPropEditDoubleEnabled other = newValue as ValidatedPropEditDoubleEnabled;
            // Any other argument type is ignored for every property name, including base-class
            // properties.
            if (other == null) return;

            if (propertyName == "IsEnabled")
            {
                IsEnabled = other.IsEnabled;
                return;
            }
            base.SetValue(newValue, propertyName);
        }
        #endregion /public
        #endregion /methods
    }
    #endregion
}
