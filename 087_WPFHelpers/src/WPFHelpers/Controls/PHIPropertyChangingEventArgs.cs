/*
 * Defines two event-args classes that extend the standard PropertyChanging and PropertyChanged
 * args with a sub-property name, a child object and a kind string, so listeners can tell which
 * nested object was added, removed or changed. The two classes mirror each other. Their values are
 * set only in the constructor and exposed read-only.
 */
using System;
using System.ComponentModel;

namespace WPFHelpers.Controls
{
    public class PHIPropertyChangingEventArgs : PropertyChangingEventArgs
    {
        public const string PROP_CHANGING_ADD = "Add";
        public const string PROP_CHANGING_REMOVE = "Remove";
        /// <summary>
        /// This constant holds the text "Changed", the same value as PROP_CHANGED_CHANGED, so kind
        /// strings compare equal across the two classes.
        /// </summary>
        public const string PROP_CHANGING_CHANGING = "Changed";

        private string subPropertyName = "";
        private object childObject = null;
        private string changingType = "";

        /// <summary>
        /// changingType defaults to PROP_CHANGING_CHANGING, but any string is accepted, not only
        /// the three constants, and every argument is stored unchecked.
        /// </summary>
        public PHIPropertyChangingEventArgs(string propertyName, string subPropertyName, object childObject, String changingType = PHIPropertyChangingEventArgs.PROP_CHANGING_CHANGING)
            : base(propertyName)
        {
            this.changingType = changingType;
            this.childObject = childObject;
            this.subPropertyName = subPropertyName;
        }

        public string SubPropertyName
        {
            get
            {
                return subPropertyName;
            }
        }

        /// <summary>
        /// Returns whatever the constructor received, which may be null.
        /// </summary>
        public object ChildObject
        {
            get
            {
                return childObject;
            }
        }

        public string ChangingType
        {
            get
            {
                return changingType;
            }
        }
    }

    public class PHIPropertyChangedEventArgs : PropertyChangedEventArgs
    {
        public const string PROP_CHANGED_ADD = "Add";
        public const string PROP_CHANGED_REMOVE = "Remove";
        public const string PROP_CHANGED_CHANGED = "Changed";

        private string subPropertyName = "";
        private object childObject = null;
        private string changedType = "";

        /// <summary>
        /// As in the changing variant, changedType defaults to PROP_CHANGED_CHANGED and every value
        /// is kept as passed.
        /// </summary>
        public PHIPropertyChangedEventArgs(string propertyName, string subPropertyName, object childObject, String changedType = PHIPropertyChangedEventArgs.PROP_CHANGED_CHANGED)
            : base(propertyName)
        {
            this.changedType = changedType;
            this.childObject = childObject;
            this.subPropertyName = subPropertyName;
        }

        public string SubPropertyName
        {
            get
            {
                return subPropertyName;
            }
        }

        public object ChildObject
        {
            get
            {
                return childObject;
            }
        }

        public string ChangedType
        {
            get
            {
                return changedType;
            }
        }
    }
}
