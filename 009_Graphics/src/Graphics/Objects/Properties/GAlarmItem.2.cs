/*
 * Resolves the alarm item's tag and exposes the item's alarm-field flags as nullable booleans for
 * binding. Tag looks up TagName through TagManager and caches the result in resolvedTag along with
 * its full name and description. IsNumeric and IsBool classify the tag named by Name: names
 * starting with '#' go through the screen-tag lookup in FindTag, which uses ScreenTagDic and
 * propertyMap, and all other names go through TagManager. DetailsVisibility and
 * DetailsBoolVisibility turn those checks into Visible or Collapsed. Each toggle property reads
 * and writes one bit of Fields, raising PropertyChanging before the change (except during
 * undo/redo) and PropertyChanged after it.
 */
using Kernel.Alarm;
using Kernel.Tag;
using System;
using System.ComponentModel;
using System.Windows;

namespace Graphics.Objects.Properties
{
    public partial class GAlarmItem : INotifyPropertyChanged, INotifyPropertyChanging, ICloneable, IComparable, IDisposable, Kernel.Helpers.ScreenTagDic
    {
        /// <summary>
        /// Group items never have a tag. For other items, the tag is looked up once and then served
        /// from resolvedTag. A failed lookup leaves resolvedTag null, so the next read tries
        /// TagManager again.
        /// </summary>
        public ITag Tag
        {
            get
            {
                if (IsGroup)
                    return null;

                if (resolvedTag != null)
                    return resolvedTag;

                if (!string.IsNullOrEmpty(TagName))
                {
                    // Only a successful lookup refreshes tagFullName and tagDescription. A null
                    // result leaves their earlier values untouched.
                    resolvedTag = TagManager.GetITag(TagName);
                    if (resolvedTag != null)
                    {
                        tagFullName = resolvedTag.Name.ValueString;
                        tagDescription = resolvedTag.Description.Value.ToString();
                    }
                }

                return resolvedTag;
            }
        }
        /// <summary>
        /// Prefixes '#' to tagName, takes only the first item the enumerator yields, and checks it
        /// against ScreenTagDic. An empty sequence or a failed check gives false. The result is
        /// also written to screenTagFound on every read. The using block disposes the enumerator
        /// before returning.
        /// </summary>
        public bool IsScreenTag
        {
            get
            {
                using (Kernel.Tag.ScreenTagEnumerator screenTagItemName = new Kernel.Tag.ScreenTagEnumerator("#" + tagName))
                {
                    if (screenTagItemName.MoveNext() && screenTagItemName.Current.IsValid(ScreenTagDic))
                        screenTagFound = true;
                    else
                        screenTagFound = false;
                }
                return screenTagFound;
            }
        }
        /// <summary>
        /// Reading this runs the lazy lookup in Tag, so it can call TagManager. It is false for
        /// every group item.
        /// </summary>
        public bool ValidTag { get => Tag != null; }
        /// <summary>
        /// Uses Name, not TagName. For example, "#Level" is resolved through FindTag and the
        /// screen-tag dictionary, while "Level" goes straight to TagManager. An empty or null Name
        /// returns false without any lookup.
        /// </summary>
        public bool IsNumeric
        {
            get
            {
                if (string.IsNullOrEmpty(Name))
                    return false;

                ITag tag = null;

                if (Name.StartsWith('#'))
                    tag = FindTag(Name);
                else
                    tag = TagManager.GetITag(Name);

                // The type test is false for a null tag, so an unresolved name reports non-numeric
                // instead of throwing.
                if (tag is ITagNumeric)
                    return true;

                return false;
            }
        }
        /// <summary>
        /// Routes Name exactly as IsNumeric does, but tests for ITagBool.
        /// </summary>
        public bool IsBool
        {
            get
            {
                if (string.IsNullOrEmpty(Name))
                {
                    return false;
                }

                ITag tag = null;

                if (Name.StartsWith('#'))
                    tag = FindTag(Name);
                else
                    tag = TagManager.GetITag(Name);

                if (tag is ITagBool)
                    return true;

                return false;
            }
        }
        /// <summary>
        /// Returns null when ScreenTagDic is null, when the enumerator yields nothing, or when its
        /// first item fails IsValid. Validation runs on the name with its '#' still attached. Only
        /// afterwards is one leading '#' stripped for the member lookup in propertyMap. For
        /// example, "#Pump" is validated as "#Pump" and looked up as "Pump". The 'as' cast yields
        /// null when the member found is not an ITag.
        /// </summary>
        private ITag FindTag(string screenTagItemName)
        {
            if (ScreenTagDic != null)
            {
                using (Kernel.Tag.ScreenTagEnumerator itemNames = new Kernel.Tag.ScreenTagEnumerator(screenTagItemName))
                {
                    if (itemNames.MoveNext() && itemNames.Current.IsValid(ScreenTagDic))
                    {
                        if (screenTagItemName.StartsWith('#'))
                            screenTagItemName = screenTagItemName.Substring(1);

                        return Kernel.Tag.ScreenTagEnumerator.GetMember(screenTagItemName, propertyMap) as ITag;
                    }
                }
            }

            return null;
        }


        /// <summary>
        /// Controls the visibility of the tag picker within the alarm item.
        /// </summary>
        public Visibility ShowTagPicker
        {
            get { return showTagPickerValue; }
            // Notifies on every assignment, even when the value is unchanged. There is no
            // PropertyChanging call, so this setting does not go through the undo path the
            // alarm-field setters use.
            set { showTagPickerValue = value; OnPropertyChanged("ShowTagPicker"); }
        }

        /// <summary>
        /// Determines whether or not the numeric details should be displayed, based upon the tag and if the item has an error or not.
        /// </summary>
        public Visibility DetailsVisibility
        {
            // The checks run in order: error, then empty TagName, then IsNumeric. A failed earlier
            // check returns before IsNumeric performs its tag lookup. Note that TagName gates
            // visibility while IsNumeric classifies Name.
            get
            {
                if (HasError)
                {
                    return Visibility.Collapsed;
                }
                if (string.IsNullOrEmpty(TagName))
                {
                    return Visibility.Collapsed;
                }
                if (!IsNumeric)
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        /// <summary>
        /// Determines whether or not the boolean details should be displayed, based upon the tag and if the item has an error or not.
        /// </summary>
        public Visibility DetailsBoolVisibility
        {
            // Follows the same order as DetailsVisibility, so an item with an error stays
            // collapsed even when its tag is boolean.
            get
            {
                if (HasError)
                {
                    return Visibility.Collapsed;
                }
                if (string.IsNullOrEmpty(TagName))
                {
                    return Visibility.Collapsed;
                }
                if (!IsBool)
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        /// <summary>
        /// Represents the bool value of toggling the HiHi field on or off.
        /// </summary>
        public bool? HiHi
        {
            // The type is bool? but the getter only ever returns true or false, never null. It
            // returns true only when AlarmUtils.IsChecked reports the HiHi bit in Fields.
            get
            {
                if (AlarmUtils.IsChecked(Fields, AlarmFields.HiHi))
                {
                    return true;
                }
                return false;
            }
            set
            {
                // A value of null is treated like false and clears the flag, so a three-state
                // check box's indeterminate state turns HiHi off.
                if (value != null && true == value)
                {
                    // PropertyChanging is suppressed while InUndoRedo is set, but PropertyChanged
                    // at the end is still raised.
                    if (!InUndoRedo)
                    {
                        OnPropertyChanging("HiHi");
                    }
                    // OR-ing sets only the HiHi bit and keeps every other flag in Fields. Both
                    // notifications fire even if the bit was already set.
                    Fields |= AlarmFields.HiHi;
                    OnPropertyChanged("HiHi");
                }
                else
                {
                    if (!InUndoRedo)
                    {
                        OnPropertyChanging("HiHi");
                    }
                    // AND with the complement clears just this bit. If the bit was already clear,
                    // Fields is unchanged but both notifications still fire.
                    Fields &= ~AlarmFields.HiHi;
                    OnPropertyChanged("HiHi");
                }
            }
        }
        /// <summary>
        /// Represents the bool value of toggling the Hi field on or off.
        /// </summary>
        public bool? Hi
        {
            // Reads the Hi bit the same way HiHi does, so a null never reaches bindings.
            get
            {
                if (AlarmUtils.IsChecked(Fields, AlarmFields.Hi))
                {
                    return true;
                }
                return false;
            }
            set
            {
                // Both false and null take the clearing branch below.
                if (value != null && true == value)
                {
                    if (!InUndoRedo)
                    {
                        OnPropertyChanging("Hi");
                    }
                    // Changing Hi leaves HiHi, Lo and LoLo untouched. No code here keeps the limit
                    // flags mutually exclusive.
                    Fields |= AlarmFields.Hi;
                    OnPropertyChanged("Hi");
                }
                else
                {
                    if (!InUndoRedo)
                    {
                        OnPropertyChanging("Hi");
                    }
                    Fields &= ~AlarmFields.Hi;
                    OnPropertyChanged("Hi");
                }
            }
        }
        /// <summary>
        /// Represents the bool value of toggling the Lo field on or off.
        /// </summary>
        public bool? Lo
        {
            // Returns true only when the Lo bit is present in Fields.
            get
            {
                if (AlarmUtils.IsChecked(Fields, AlarmFields.Lo))
                {
                    return true;
                }
                return false;
            }
            set
            {
                // Null or false clears Lo. Only an explicit true sets it.
                if (value != null && true == value)
                {
                    if (!InUndoRedo)
                    {
                        OnPropertyChanging("Lo");
                    }
                    Fields |= AlarmFields.Lo;
                    OnPropertyChanged("Lo");
                }
                else
                {
                    if (!InUndoRedo)
                    {
                        OnPropertyChanging("Lo");
                    }
                    // Clears only Lo. The two notification calls follow the same order as in every
                    // other flag setter.
                    Fields &= ~AlarmFields.Lo;
                    OnPropertyChanged("Lo");
                }
            }
        }
        /// <summary>
        /// Represents the bool value of toggling the LoLo field on or off.
        /// </summary>
        public bool? LoLo
        {
            // Returns true only when the LoLo bit is present in Fields.
            get
            {
                if (AlarmUtils.IsChecked(Fields, AlarmFields.LoLo))
                {
                    return true;
                }
                return false;
            }
            set
            {
                // PropertyChanging comes before the bit change so listeners can observe the old
                // Fields value.
                if (value != null && true == value)
                {
                    if (!InUndoRedo)
                    {
                        OnPropertyChanging("LoLo");
                    }
                    Fields |= AlarmFields.LoLo;
                    OnPropertyChanged("LoLo");
                }
                else
                {
                    if (!InUndoRedo)
                    {
                        OnPropertyChanging("LoLo");
                    }
                    Fields &= ~AlarmFields.LoLo;
                    OnPropertyChanged("LoLo");
                }
            }
        }
        /// <summary>
        /// Represents the bool value of toggling the Deviation field on or off.
        /// </summary>
        public bool? Deviation
        {
            // Returns true only when the Deviation bit is present in Fields.
            get
            {
                if (AlarmUtils.IsChecked(Fields, AlarmFields.Deviation))
                {
                    return true;
                }
                return false;
            }
            set
            {
                if (value != null && true == value)
                {
                    if (!InUndoRedo)
                    {
                        OnPropertyChanging("Deviation");
                    }
                    // Sets the Deviation bit and preserves all other flags.
                    Fields |= AlarmFields.Deviation;
                    OnPropertyChanged("Deviation");
                }
                else
                {
                    if (!InUndoRedo)
                    {
                        OnPropertyChanging("Deviation");
                    }
                    Fields &= ~AlarmFields.Deviation;
                    OnPropertyChanged("Deviation");
                }
            }
        }
        /// <summary>
        /// Represents the bool value of toggling the Freeze field on or off.
        /// </summary>
        public bool? Freeze
        {
            // Returns true only when the Freeze bit is present in Fields.
            get
            {
                if (AlarmUtils.IsChecked(Fields, AlarmFields.Freeze))
                {
                    return true;
                }
                return false;
            }
            set
            {
                // Null or false clears Freeze. An explicit true sets it.
                if (value != null && true == value)
                {
                    if (!InUndoRedo)
                    {
                        OnPropertyChanging("Freeze");
                    }
                    Fields |= AlarmFields.Freeze;
                    OnPropertyChanged("Freeze");
                }
                else
                {
                    if (!InUndoRedo)
                    {
                        OnPropertyChanging("Freeze");
                    }
                    Fields &= ~AlarmFields.Freeze;
                    OnPropertyChanged("Freeze");
                }
            }
        }
        /// <summary>
        /// Represents the bool value of toggling the WatchDog field on or off.
        /// </summary>
        public bool? WatchDog
        {
            // Returns true only when the WatchDog bit is present in Fields.
            get
            {
                if (AlarmUtils.IsChecked(Fields, AlarmFields.WatchDog))
                {
                    return true;
                }
                return false;
            }
            set
            {
                if (value != null && true == value)
                {
                    if (!InUndoRedo)
                    {
                        OnPropertyChanging("WatchDog");
                    }
                    // Sets the WatchDog bit and preserves all other flags.
                    Fields |= AlarmFields.WatchDog;
                    OnPropertyChanged("WatchDog");
                }
                else
                {
                    if (!InUndoRedo)
                    {
                        OnPropertyChanging("WatchDog");
                    }
                    Fields &= ~AlarmFields.WatchDog;
                    OnPropertyChanged("WatchDog");
                }
            }
        }
        /// <summary>
        /// Represents the bool value of toggling the True field on or off.
        /// </summary>
        public bool? True
        {
            // Returns true only when the True bit is present in Fields. The property name matches
            // the flag name.
            get
            {
                if (AlarmUtils.IsChecked(Fields, AlarmFields.True))
                {
                    return true;
                }
                return false;
            }
            set
            {
                // The True and False flags are stored as separate bits, so both can be set at the
                // same time. No code here clears one when the other is set.
                if (value != null && true == value)
                {
                    if (!InUndoRedo)
                    {
                        OnPropertyChanging("True");
                    }
                    Fields |= AlarmFields.True;
                    OnPropertyChanged("True");
                }
                else
                {
                    if (!InUndoRedo)
                    {
                        OnPropertyChanging("True");
                    }
                    Fields &= ~AlarmFields.True;
                    OnPropertyChanged("True");
                }
            }
        }
        /// <summary>
        /// Represents the bool value of toggling the False field on or off.
        /// </summary>
        public bool? False
        {
            get
            {
                // Returns true only when the False bit is present in Fields.
                if (AlarmUtils.IsChecked(Fields, AlarmFields.False))
                {
                    return true;
                }
                return false;
            }
            set
            {
                if (value != null && true == value)
                {
                    if (!InUndoRedo)
                    {
                        OnPropertyChanging("False");
                    }
                    // Setting False does not touch the True bit.
                    Fields |= AlarmFields.False;
                    OnPropertyChanged("False");
                }
                else
                {
                    if (!InUndoRedo)
                    {
                        OnPropertyChanging("False");
                    }
                    Fields &= ~AlarmFields.False;
                    OnPropertyChanged("False");
                }
            }
        }
        /// <summary>
        /// Represents the bool value of toggling the Enumeration field on or off.
        /// </summary>
        public bool? Enumeration
        {
            get
            {
                // Returns true only when the Enumeration bit is present in Fields.
                if (AlarmUtils.IsChecked(Fields, AlarmFields.Enumeration))
                {
                    return true;
                }
                return false;
            }
            set
            {
                // Null or false clears Enumeration. In either branch, PropertyChanged is raised
                // even when nothing changed.
                if (value != null && true == value)
                {
                    if (!InUndoRedo)
                    {
                        OnPropertyChanging("Enumeration");
                    }
                    Fields |= AlarmFields.Enumeration;
                    OnPropertyChanged("Enumeration");
                }
                else
                {
                    if (!InUndoRedo)
                    {
                        OnPropertyChanging("Enumeration");
                    }
                    Fields &= ~AlarmFields.Enumeration;
                    OnPropertyChanged("Enumeration");
                }
            }
        }

    }
}
