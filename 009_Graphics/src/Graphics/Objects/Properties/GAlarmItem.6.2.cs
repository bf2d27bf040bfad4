/*
 * Works out the tri-state "select all" value from an alarm item's alarm-type flags, compares two
 * items by those flags, and rebuilds the item's alarm-property dictionary from its tag.
 * AllSelected has no backing value of its own: the getter reads the flags every time, and the
 * setter only writes to AllSelectedAux. Because of this, callers use SetChangedAllSelected to tell
 * bindings the value may have changed. IsEqual and CompareTo both compare the flags, but each also
 * checks a different set of identity fields.
 */
using System;
using System.Collections.Generic;

using System.ComponentModel;
using Kernel;
using Kernel.Tag;
using Kernel.Helpers;

namespace Graphics.Objects.Properties
{
    // Class to get the alarm item properties
    public partial class GAlarmItem : INotifyPropertyChanged, INotifyPropertyChanging, ICloneable, IComparable, IDisposable, ScreenTagDic
    {
        public Boolean? AllSelected
        {
            get
            {
                // True when all seven numeric flags are set, or when all three boolean flags
                // (True, False, Enumeration) are set. For example, with only Hi set the first test
                // fails and SomeSelected is true, so the result is null.
                if ((this.Hi == true && this.HiHi == true &&
                    this.Lo == true && this.LoLo == true &&
                    this.Deviation == true && this.Freeze == true &&
                    this.WatchDog == true) ||
                    (this.True == true && this.False == true &&
                    this.Enumeration == true))
                {
                    return true;
                }
                else if(this.SomeSelected)
                {
                    return null;
                }
                return false;
            }

            set
            {
                // A null value is stored as false. The setter writes only AllSelectedAux, so the
                // getter still reports the current flags and no change notification is raised
                // here.
                this.AllSelectedAux = value.GetValueOrDefault();
            }
        }

        public void SetChangedAllSelected()
        {
            // The getter is derived from the flags, so this must be called after the flags change
            // or a bound checkbox keeps showing a stale value.
            this.RaisePropertyChanged("AllSelected");
        }
        // For the "select all" checkbox
        public Boolean SomeSelected
        {
            get
            {
                // True if any one of the ten flags is set; AllSelected uses this to tell a partial
                // selection (null) from an empty one (false).
                if (this.HiHi == true || this.Hi == true ||
                    this.LoLo == true || this.Lo == true ||
                    this.Deviation == true || this.Freeze == true ||
                    this.WatchDog == true || this.True == true ||
                    this.False == true || this.Enumeration == true)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary> Check equality between objects</summary>
        /// <param name="item">GAlarmItem to be checked</param>
        /// <returns>True or False</returns>
        public Boolean IsEqual(GAlarmItem item)
        {            
            // Compares the ten flags plus TagName and IsGroup. Unlike CompareTo, it ignores Name,
            // IsNumeric and IsBool.
            if (this.HiHi != item.HiHi || this.Hi != item.Hi || this.Lo != item.Lo || this.LoLo != item.LoLo ||
                this.Deviation != item.Deviation || this.Freeze != item.Freeze || this.WatchDog != item.WatchDog ||
                this.True != item.True || this.False != item.False || this.Enumeration != item.Enumeration ||
                this.TagName != item.TagName || this.IsGroup != item.IsGroup)
            {
                return false;
            }

            return true;
        }

        /// <summary>Compare current object with other</summary>
        /// <param name="obj">Object to compare</param>
        /// <returns>Returns rather it is equal or not</returns>
        public int CompareTo(object obj)
        {
            // A null argument and a non-GAlarmItem argument both give 1, the same result as an
            // item that differs.
            if (obj == null)
            {
                return 1;
            }

            GAlarmItem item = obj as GAlarmItem;
            if (item == null)
            {
                return 1;
            }

            // The result is 0 only when all ten flags, IsNumeric, IsBool, Name and IsGroup match;
            // any difference gives 1, and -1 is never returned.
            if (this.HiHi == item.HiHi)
            {
                if (this.Hi == item.Hi)
                {
                    if (this.LoLo == item.LoLo)
                    {
                        if (this.Lo == item.Lo)
                        {
                            if (this.Deviation == item.Deviation)
                            {
                                if (this.Freeze == item.Freeze)
                                {
                                    if (this.WatchDog == item.WatchDog)
                                    {
                                        if (this.True == item.True)
                                        {
                                            if (this.False == item.False)
                                            {
                                                if (this.Enumeration == item.Enumeration)
                                                {
                                                    if (this.IsNumeric == item.IsNumeric)
                                                    {
                                                        if (this.IsBool == item.IsBool)
                                                        {
                                                            if (this.Name == item.Name)
                                                            {
                                                                if (this.IsGroup == item.IsGroup)
                                                                {
                                                                    return 0;
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            
            return 1;
        }

        /// <summary>Set dictionary of all alarms</summary>
        public void UpdateAlarmPropertiesDictionary()
        {
            // Create the dictionary for all values
            this.alarmProperties = new Dictionary<int, List<GAlarmTagProperty>>();

            // Get the tag specific properties
            ITagNumeric tagNumeric = this.Tag as ITagNumeric;

            // Check if is a numeric tag
            if (tagNumeric != null)
            {
                    // A numeric tag takes precedence: the early return means the boolean
                    // properties are never added for a tag matched as numeric.
                    this.BuildNumericAlarmProperties(tagNumeric);

                    return;
            }

            // If the tag is neither numeric nor boolean, alarmProperties stays as the new empty
            // dictionary, replacing any earlier contents.
            ITagBool tagBool = this.Tag as ITagBool;

            // Check if is a bool tag
            if (tagBool != null)
            {
                this.AddBooleanAlarmTagProperties(tagBool);
            }
        }
    }
}
