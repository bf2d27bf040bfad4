/*
 * Lets scripts read and set the date of the wrapped picker: SelectedValue goes through the wrapped
 * object's Component, used only when it is an Xceed DateTimePicker, while two static helpers test
 * and return the shared Instance field.
 */
using System;
using Xceed.Wpf.Toolkit;

namespace Graphics.Objects.ScriptObjects
{
    /// <summary>
    /// This class is a wrapper to GDateTimePicker class, which, itself, is a wrapper to DateTimePicker from Xceed library
    /// </summary>
    public class ScriptDateTimePicker : ScriptAbstracGObject, IDateTimePicker
    {
        private GDateTimePicker gObject;
        internal static ScriptDateTimePicker Instance = null;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="gObject">The GDateTimePicker that contains this instance of ScriptDateTimePicker</param>
        public ScriptDateTimePicker(GDateTimePicker gObject) : base(gObject)
        {
            this.gObject = gObject;
        }

        public global::System.DateTime SelectedValue
        {
            get
            {
                if (this.gObject is not null)
                {
                    // The `as` cast gives null when Component is some other control, so the getter
                    // falls through to the default.
                    DateTimePicker dateTimePicker = this.gObject.Component as DateTimePicker;
                    if (dateTimePicker is not null)
                    {
                        if (dateTimePicker.Value.HasValue)
                        {
                            return dateTimePicker.Value.Value;
                        }
                    }
                }
                // Reached for a null object, another control type, or a picker with no value:
                // returns default DateTime, 1 January 0001, 00:00:00.
                return new DateTime();
            }
            set
            {
                if (this.gObject is not null)
                {
                    var dateTimePicker = this.gObject.Component as DateTimePicker;
                    if (dateTimePicker is not null)
                    {
                        // The value converts implicitly to DateTime?, so this setter can never
                        // clear the picker; it does nothing when there is no picker.
                        dateTimePicker.Value = value;
                    }
                }
            }
        }

        internal static bool IsInstanceNull7()
        {
            return Instance == null;
        }

        internal static ScriptDateTimePicker GetInstance9()
        {
            return Instance;
        }
    }
}
