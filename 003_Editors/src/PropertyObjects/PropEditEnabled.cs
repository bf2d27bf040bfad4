/*
 * Extends PropEdit with an enabled flag and a reserved-words flag whose setters call SetChanged
 * only when the value really changes. Clone, CompareTo and SetValue handle IsEnabled here and pass
 * the inherited state to the PropEdit versions.
 */
using System;
using System.Windows;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using LibUA.Core;

using Editors;

using ConfigSuite.Configuration;


namespace Editors.PropertyObjects
{
    [DataContract(Name = "PropEdit", Namespace = "Editors.PropertyObjects")]
    public class PropEditEnabled : PropEdit, IPropertyEnabled, IDisposable
    {
        bool isEnabled = false;
        public bool IsEnabled
        {
            get { return isEnabled; }
            set { if (isEnabled != value) { isEnabled = value; SetChanged("IsEnabled"); } }
        }

        #region Construction / destruction / copying
        public PropEditEnabled()
        {
        }
        #endregion Construction / destruction

        #region Object interface
        public override object Clone()
        {
            // The cast below assumes base.Clone returns an instance of this class.
            var c = base.Clone();
            (c as PropEditEnabled).IsEnabled = IsEnabled;
            return c;
        }

        /// <summary>
        /// Works as an equality test, not an ordering: a null or foreign argument or any difference
        /// gives 1, a full match gives 0, so objects differing only in IsEnabled give 1 in either
        /// order.
        /// </summary>
        public override int CompareTo(object obj)
        {
            PropEditEnabled e = obj as PropEditEnabled;

            if (e == null) return 1;

            if (base.CompareTo(e) != 0)
                return 1;

            if (IsEnabled.CompareTo(e.IsEnabled) != 0)
                return 1;

            return 0;
        }
        #endregion Object interface

        #region Routine Helpers

        public override void SetValue(object newValue, string propertyName)
        {
            PropEditEnabled v = newValue as PropEditEnabled;
            // Any other source type is ignored, so not even base properties are copied from it.
            if (v == null) return;

            // Only the named property is copied; other names go to PropEdit.
            if (propertyName == "IsEnabled") { IsEnabled = v.IsEnabled; return; }

            base.SetValue(newValue, propertyName);
        }

        /// <summary>
        /// Hidden from property browsing; only forwards to the base.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public override bool IsCommonPropertyEqual { get { return base.IsCommonPropertyEqual; } set { base.IsCommonPropertyEqual = value; } }

        [System.ComponentModel.Browsable(false)]
        public override bool IsSampleProperty { get { return base.IsSampleProperty; } set { base.IsSampleProperty = value; } }


        bool acceptReservedWords = false;
        [System.ComponentModel.Browsable(false)]
        public bool AcceptReservedWords
        {
            get { return acceptReservedWords; }
            set { if (acceptReservedWords != value) { acceptReservedWords = value; SetChanged("AcceptReservedWords"); } }
        }
        #endregion
    }
}
