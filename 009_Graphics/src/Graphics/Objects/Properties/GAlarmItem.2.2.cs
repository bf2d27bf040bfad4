/*
 * Exposes, for one alarm item, the tag it watches and the alarm conditions chosen for it. The Tag
 * getter resolves TagName through TagManager on demand and caches the result, along with its full
 * name and description. IsNumeric and IsBool look Name up again on every read: names starting with
 * "#" go through ResolveTag and the screen-local member lookup, and all others go to TagManager.
 * The two details visibilities combine those type checks with HasError. The ten nullable-bool
 * condition properties each map one bit of Fields, raising PropertyChanging (skipped while
 * InUndoRedo) before the change and PropertyChanged after it.
 */
using Kernel.Tag;
using System;
using System.ComponentModel;
using System.Windows;

namespace Graphics.Objects.Properties
{
    public partial class GAlarmItem : INotifyPropertyChanged, INotifyPropertyChanging, ICloneable, IComparable, IDisposable, Kernel.Helpers.ScreenTagDic
    {
        /// <summary>
        /// Group items never expose a tag. Otherwise the first successful lookup is cached in
        /// tagInstance and returned on every later read.
        /// </summary>
        public Kernel.Tag.ITag Tag 
        {
            get 
            {
                if (IsGroup)
                {
                    return null;
                } 
                
                if (tagInstance != null)
                {
                    return tagInstance;
                }
                else if (string.IsNullOrEmpty(TagName))
                {
                    // tagInstance is known to be null here, so an empty TagName yields null
                    // without querying TagManager.
                    return tagInstance;
                }

                // A failed lookup stores null, which is not treated as cached, so each later read
                // queries TagManager again until the tag can be found.
                tagInstance = TagManager.GetITag(TagName);
                if (tagInstance != null)
                {
                    // tagFullName and tagDescription are filled only on the read that first
                    // resolves the tag; later cached reads at the early return do not refresh
                    // them.
                    tagFullName = tagInstance.Name.ValueString;
                    tagDescription = tagInstance.Description.Value.ToString();
                }
                return tagInstance;
            }
        }
        
        /// <summary>
        /// Builds the enumerator from the tagName field with a "#" prepended and returns true as
        /// soon as one member is valid against ScreenTagDic. The result is also written to
        /// isUpdating, so reading this property changes that field.
        /// </summary>
        public bool IsScreenTag
        {
            get
            {
                using var members = new Kernel.Tag.ScreenTagEnumerator("#" + tagName);
                while (members.MoveNext())
                {
                    if (members.Current.IsValid(ScreenTagDic))
                    {
                        isUpdating = true;
                        return isUpdating;
                    }
                }
                isUpdating = false;
                return isUpdating;
            }
        }

        /// <summary>
        /// Goes through the Tag getter, so checking validity can trigger a TagManager lookup and
        /// fill the cache.
        /// </summary>
        public bool ValidTag => Tag != null;

        /// <summary>
        /// Resolves Name, not TagName, and caches nothing, so every read performs a fresh lookup.
        /// </summary>
        public bool IsNumeric
        {
            get
            {
                if (string.IsNullOrEmpty(Name))
                {
                    return false;
                }               

                Kernel.Tag.ITag tag = null;
                // A name starting with "#" is a screen-local placeholder. It is resolved through
                // the screen-local members instead of TagManager.
                if (Name.StartsWith("#"))
                {
                    tag = ResolveTag(Name);
                }
                else
                {
                    tag = TagManager.GetITag(Name);
                }

                // An unresolved name leaves tag null, which fails this type test, so unknown tags
                // report false rather than throwing.
                if (tag is Kernel.Tag.ITagNumeric)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Follows the same resolution path as IsNumeric but tests for ITagBool. Both branches run
        /// the same check, and a null or empty Name gives false.
        /// </summary>
        public bool IsBool
        {
            get
            {
                if (string.IsNullOrEmpty(Name))
                {
                    return false;
                }

                Kernel.Tag.ITag tag = null;
                if (Name.StartsWith("#"))
                {
                    tag = ResolveTag(Name);
                    if (tag is Kernel.Tag.ITagBool)
                    {
                        return true;
                    }
                }
                else
                {
                    tag = TagManager.GetITag(Name);
                    if (tag is Kernel.Tag.ITagBool)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Only when ScreenTagDic is set and at least one enumerated member is valid against it are
        /// all leading "#" characters removed, for example "##Level" becomes "Level". Otherwise the
        /// name keeps its prefix when passed to GetMember. The result is cast with as, so a member
        /// that is not an ITag comes back as null.
        /// </summary>
        private Kernel.Tag.ITag ResolveTag(string name)
        {
            if (ScreenTagDic != null)
            {
                using var members = new Kernel.Tag.ScreenTagEnumerator(name);
                while (members.MoveNext())
                {
                    if (members.Current.IsValid(ScreenTagDic))
                    {
                        // After the first valid member strips the prefix, later valid members find
                        // no "#" and this loop does nothing. The enumerator was already built from
                        // the original name, so reassigning name does not change what it walks.
                        while (name.StartsWith("#"))
                        {
                            name = name.Substring(1);
                        }
                    }
                }
            }
            return Kernel.Tag.ScreenTagEnumerator.GetMember(name, memberLookup) as Kernel.Tag.ITag;
        }

        /// <summary>
        /// The setter raises PropertyChanged on every assignment, including the same value, and
        /// raises no PropertyChanging, unlike the alarm condition properties below.
        /// </summary>
        public System.Windows.Visibility ShowTagPicker
        {
            get
            {
                return showTagPicker;
            }

            set
            {
                showTagPicker = value;
                RaisePropertyChanged("ShowTagPicker");
            }
        }

        /// <summary>
        /// Visible only when TagName is non-empty, IsNumeric is true and HasError is false. The
        /// emptiness check uses TagName, while the type comes from IsNumeric resolving Name.
        /// </summary>
        public System.Windows.Visibility DetailsVisibility
        {
            get
            {
                if (string.IsNullOrEmpty(TagName))
                {
                    return System.Windows.Visibility.Collapsed;
                }

                // IsNumeric is evaluated before HasError, so every read of this property performs
                // a tag lookup.
                if (IsNumeric == false || HasError)
                {
                    return System.Windows.Visibility.Collapsed;
                }
                else
                {
                    return System.Windows.Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Mirrors DetailsVisibility using IsBool, so the numeric and boolean detail panels are
        /// never both visible for the same resolved tag.
        /// </summary>
        public System.Windows.Visibility DetailsBoolVisibility
        {
            get
            {
                if (string.IsNullOrEmpty(TagName))
                {
                    return System.Windows.Visibility.Collapsed;
                }

                if (IsBool == false || HasError)
                {
                    return System.Windows.Visibility.Collapsed;
                }
                else
                {
                    return System.Windows.Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// The getter only ever returns true or false, never null. In the setter, null and false
        /// both clear the HiHi bit. Example: with Fields = Hi, assigning true gives Hi | HiHi, and
        /// assigning null then returns it to Hi.
        /// </summary>
        public bool? HiHi
        {
            get 
            {
                if (Kernel.Alarm.AlarmUtils.IsChecked(Fields, Kernel.Alarm.AlarmFields.HiHi))
                {
                    return true;
                }
                return false;
            }
            set 
            {
                if (value.HasValue && value.Value)
                {
                    // PropertyChanging is suppressed while InUndoRedo is true, but PropertyChanged
                    // on the next lines is always raised. Both are raised even if the bit already
                    // had the requested state.
                    if (InUndoRedo == false) this.RaisePropertyChanging("HiHi");
                    Fields |= Kernel.Alarm.AlarmFields.HiHi;
                    RaisePropertyChanged("HiHi");
                }
                else
                {
                    if (InUndoRedo == false) this.RaisePropertyChanging("HiHi");
                    Fields &= ~Kernel.Alarm.AlarmFields.HiHi;
                    RaisePropertyChanged("HiHi");
                }
            }
        }

        /// <summary>
        /// Touches only the Hi bit, so Hi and HiHi can be set at the same time and are independent
        /// flags.
        /// </summary>
        public bool? Hi
        {
            get
            {
                if (Kernel.Alarm.AlarmUtils.IsChecked(Fields, Kernel.Alarm.AlarmFields.Hi))
                {
                    return true;
                }
                return false;
            }
            set
            {
                if (value.HasValue && value.Value)
                {
                    if (InUndoRedo == false) this.RaisePropertyChanging("Hi");
                    Fields |= Kernel.Alarm.AlarmFields.Hi;
                    RaisePropertyChanged("Hi");
                }
                else
                {
                    if (InUndoRedo == false) this.RaisePropertyChanging("Hi");
                    Fields &= ~Kernel.Alarm.AlarmFields.Hi;
                    RaisePropertyChanged("Hi");
                }
            }
        }

        /// <summary>
        /// Same set and clear rule over the Lo bit: true ORs it in, while null or false masks it
        /// out with its complement.
        /// </summary>
        public bool? Lo
        {
            get
            {
                if (Kernel.Alarm.AlarmUtils.IsChecked(Fields, Kernel.Alarm.AlarmFields.Lo))
                {
                    return true;
                }
                return false;
            }
            set
            {
                if (value.HasValue && value.Value)
                {
                    if (InUndoRedo == false) this.RaisePropertyChanging("Lo");
                    Fields |= Kernel.Alarm.AlarmFields.Lo;
                    RaisePropertyChanged("Lo");
                }
                else
                {
                    if (InUndoRedo == false) this.RaisePropertyChanging("Lo");
                    Fields &= ~Kernel.Alarm.AlarmFields.Lo;
                    RaisePropertyChanged("Lo");
                }
            }
        }

        /// <summary>
        /// LoLo is independent of Lo; setting one leaves the other bit of Fields untouched.
        /// </summary>
        public bool? LoLo
        {
            get
            {
                if (Kernel.Alarm.AlarmUtils.IsChecked(Fields, Kernel.Alarm.AlarmFields.LoLo))
                {
                    return true;
                }
                return false;
            }
            set
            {
                if (value.HasValue && value.Value)
                {
                    if (InUndoRedo == false) this.RaisePropertyChanging("LoLo");
                    Fields |= Kernel.Alarm.AlarmFields.LoLo;
                    RaisePropertyChanged("LoLo");
                }
                else
                {
                    if (InUndoRedo == false) this.RaisePropertyChanging("LoLo");
                    Fields &= ~Kernel.Alarm.AlarmFields.LoLo;
                    RaisePropertyChanged("LoLo");
                }
            }
        }

        /// <summary>
        /// Only the Deviation bit changes. Other bits of Fields are kept by the OR and by the AND
        /// with the complement.
        /// </summary>
        public bool? Deviation
        {
            get
            {
                if (Kernel.Alarm.AlarmUtils.IsChecked(Fields, Kernel.Alarm.AlarmFields.Deviation))
                {
                    return true;
                }
                return false;
            }
            set
            {
                if (value.HasValue && value.Value)
                {
                    if (InUndoRedo == false) this.RaisePropertyChanging("Deviation");
                    Fields |= Kernel.Alarm.AlarmFields.Deviation;
                    RaisePropertyChanged("Deviation");
                }
                else
                {
                    if (InUndoRedo == false) this.RaisePropertyChanging("Deviation");
                    Fields &= ~Kernel.Alarm.AlarmFields.Deviation;
                    RaisePropertyChanged("Deviation");
                }
            }
        }

        /// <summary>
        /// Same notification order as the other flags: Changing (unless InUndoRedo), then the bit
        /// update, then Changed.
        /// </summary>
        public bool? Freeze
        {
            get
            {
                if (Kernel.Alarm.AlarmUtils.IsChecked(Fields, Kernel.Alarm.AlarmFields.Freeze))
                {
                    return true;
                }
                return false;
            }
            set
            {
                if (value.HasValue && value.Value)
                {
                    if (InUndoRedo == false) this.RaisePropertyChanging("Freeze");
                    Fields |= Kernel.Alarm.AlarmFields.Freeze;
                    RaisePropertyChanged("Freeze");
                }
                else
                {
                    if (InUndoRedo == false) this.RaisePropertyChanging("Freeze");
                    Fields &= ~Kernel.Alarm.AlarmFields.Freeze;
                    RaisePropertyChanged("Freeze");
                }
            }
        }
        
        /// <summary>
        /// Maps the WatchDog bit. A null assignment, for example from a three-state checkbox,
        /// clears the bit like false does.
        /// </summary>
        public bool? WatchDog
        {
            get
            {
                if (Kernel.Alarm.AlarmUtils.IsChecked(Fields, Kernel.Alarm.AlarmFields.WatchDog))
                {
                    return true;
                }
                return false;
            }
            set
            {
                if (value.HasValue && value.Value)
                {
                    if (InUndoRedo == false) this.RaisePropertyChanging("WatchDog");
                    Fields |= Kernel.Alarm.AlarmFields.WatchDog;
                    RaisePropertyChanged("WatchDog");
                }
                else
                {
                    if (InUndoRedo == false) this.RaisePropertyChanging("WatchDog");
                    Fields &= ~Kernel.Alarm.AlarmFields.WatchDog;
                    RaisePropertyChanged("WatchDog");
                }
            }
        }

        /// <summary>
        /// True and False are separate bits, and nothing here clears one when the other is set, so
        /// both can be on at once.
        /// </summary>
        public bool? True
        {
            get
            {
                if (Kernel.Alarm.AlarmUtils.IsChecked(Fields, Kernel.Alarm.AlarmFields.True))
                {
                    return true;
                }
                return false;
            }
            set
            {
                if (value.HasValue && value.Value)
                {
                    if (InUndoRedo == false) this.RaisePropertyChanging("True");
                    Fields |= Kernel.Alarm.AlarmFields.True;
                    RaisePropertyChanged("True");
                }
                else
                {
                    if (InUndoRedo == false) this.RaisePropertyChanging("True");
                    Fields &= ~Kernel.Alarm.AlarmFields.True;
                    RaisePropertyChanged("True");
                }
            }
        }

        /// <summary>
        /// Clearing False with null or false leaves the True bit as it was.
        /// </summary>
        public bool? False
        {
            get
            {
                if (Kernel.Alarm.AlarmUtils.IsChecked(Fields, Kernel.Alarm.AlarmFields.False))
                {
                    return true;
                }
                return false;
            }
            set
            {
                if (value.HasValue && value.Value)
                {
                    if (InUndoRedo == false) this.RaisePropertyChanging("False");
                    Fields |= Kernel.Alarm.AlarmFields.False;
                    RaisePropertyChanged("False");
                }
                else
                {
                    if (InUndoRedo == false) this.RaisePropertyChanging("False");
                    Fields &= ~Kernel.Alarm.AlarmFields.False;
                    RaisePropertyChanged("False");
                }
            }
        }

        /// <summary>
        /// Last of the ten condition flags. Its getter also returns false rather than null when the
        /// Enumeration bit is clear.
        /// </summary>
        public bool? Enumeration
        {
            get
            {
                if (Kernel.Alarm.AlarmUtils.IsChecked(Fields, Kernel.Alarm.AlarmFields.Enumeration))
                {
                    return true;
                }
                return false;
            }
            set
            {
                if (value.HasValue && value.Value)
                {
                    if (InUndoRedo == false) this.RaisePropertyChanging("Enumeration");
                    Fields |= Kernel.Alarm.AlarmFields.Enumeration;
                    RaisePropertyChanged("Enumeration");
                }
                else
                {
                    if (InUndoRedo == false) this.RaisePropertyChanging("Enumeration");
                    Fields &= ~Kernel.Alarm.AlarmFields.Enumeration;
                    RaisePropertyChanged("Enumeration");
                }
            }
        }
    }
}
