/*
 * Holds the alarm-state filter for a graphic object: a visibility value and three flags that
 * choose which alarm states are shown, all serialized through DataContract. Each setter ignores a
 * value equal to the current one, raises PropertyChanging only while InUndoRedo is false, then
 * always raises PropertyChanged. The PropertyChanging listeners therefore see only edits that are
 * not undo or redo replays. ShowAlarmType maps an integer alarm state onto the flags, and
 * GetFilteredList appends the names of the shown states to a list. Clone, CompareTo and SetValue
 * copy or compare all four values, or one value chosen by name, between instances.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Kernel.Helpers;
using Kernel.Messages;

namespace Graphics.Objects.Properties
{
    [DataContract(Namespace = "Graphics.Objects.Properties", Name = "GAlarmFilterType")]
    public class GAlarmFilterType : INotifyPropertyChanged, INotifyPropertyChanging, ICloneable, IDisposable, IComparable, IGraphicProperty, ICommonProperty, ITooltip
    {
        /// <summary>
        /// Serialized under the name IsVisibility rather than the field name; a new instance starts
        /// Collapsed.
        /// </summary>
        [DataMember(Name = "IsVisibility")] private Visibility isVisible = Visibility.Collapsed;

        public Visibility IsVisible
        {
            get { return isVisible; }
            set
            {
                // Returning on an equal value means setting the same value raises neither event.
                if (isVisible == value) return;
                // During undo or redo the value changes without PropertyChanging, but
                // PropertyChanged below still fires, so bindings still refresh.
                if (InUndoRedo)
                {
                    isVisible = value;
                }
                else
                {
                    OnPropertyChanging("IsVisible");
                    isVisible = value;
                }
                OnPropertyChanged("IsVisible");

            }
        }

        /// <summary>
        /// The DataContractSerializer does not run field initializers, so a deserialized object
        /// missing this member gets false, not true; the same holds for the other two flags.
        /// </summary>
        [DataMember(Name = "ShowActivated")] private bool showActivated = true;

        public bool ShowActivated
        {
            get { return showActivated; }
            set
            {
                if (showActivated == value) return;
                if (InUndoRedo)
                {
                    showActivated = value;
                }
                else
                {
                    OnPropertyChanging("ShowActivated");
                    showActivated = value;
                }
                OnPropertyChanged("ShowActivated");
            }
        }

        [DataMember(Name = "ShowNormalized")] private bool showNormalized = true;

        public bool ShowNormalized
        {
            get { return showNormalized; }
            set
            {
                if (showNormalized == value) return;
                if (InUndoRedo)
                {
                    showNormalized = value;
                }
                else
                {
                    OnPropertyChanging("ShowNormalized");
                    showNormalized = value;
                }
                OnPropertyChanged("ShowNormalized");
            }
        }

        [DataMember(Name = "ShowAcked")] private bool showAcked = true;

        public bool ShowAcked
        {
            get { return showAcked; }
            set
            {
                if (showAcked == value) return;
                if (InUndoRedo)
                {
                    showAcked = value;
                }
                else
                {
                    OnPropertyChanging("ShowAcked");
                    showAcked = value;
                }
                OnPropertyChanged("ShowAcked");
            }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        /// <summary>
        /// An earlier subscription of the same handler is removed first, so registering twice leaves
        /// a single subscription.
        /// </summary>
        public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            // Removing a handler that was never added has no effect, so the removal is harmless on
            // a first registration.
            if (PropertyChanged != null)
            {
                PropertyChanged -= handler;
            }
            PropertyChanged += handler;
        }

        /// <summary>
        /// A subscription is removed when its method matches the handler's method, whatever its
        /// target object is, so the same method subscribed from several instances is removed for
        /// all of them.
        /// </summary>
        public void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (PropertyChanged == null) return;
            // The invocation list is copied into an array first, so removing from the event inside
            // the loop does not change what is being iterated.
            Delegate[] dels = PropertyChanged.GetInvocationList();
            for (int n = 0; n < dels.Length; n++)
            {
                Delegate d = dels[n];
                {
                    if (d.Method != handler.Method) 
                        continue;
                    PropertyChanged -= (PropertyChangedEventHandler)d;
                }
            }
        }

        #endregion

        #region ICommonProperty Members

        /// <summary>
        /// Starts true, so a single instance counts as equal until an editor of several selected
        /// items clears it.
        /// </summary>
        private bool isCommonPropertyEqual = true;
        /// <summary>
        /// Gets or sets whether property has exactly the same value for all selected items.
        /// </summary>
        [Browsable(false)]
        public virtual bool IsCommonPropertyEqual
        {
            get
            {
                return isCommonPropertyEqual;
            }
            set
            {
                if (isCommonPropertyEqual == value) return;
                isCommonPropertyEqual = value;
                OnPropertyChanged("IsCommonPropertyEqual");
            }
        }

        /// <summary>
        /// Stays set until cleared; every setter call made while it is true skips PropertyChanging.
        /// </summary>
        private bool inUndoRedo;

        /// <summary>
        /// Indicates whether the value of property has been changed with undo or redo operation.
        /// </summary>
        public bool InUndoRedo
        {
            get
            {
                return inUndoRedo;
            }
            set
            {
                inUndoRedo = value;
            }
        }

        /// <summary>
        /// Always false, matching Validate, which accepts any input.
        /// </summary>
        [Browsable(false)]
        public bool HasError
        {
            get { return false; }
        }

        #endregion

        #region INotifyPropertyChanging Members

        public event PropertyChangingEventHandler PropertyChanging;

        private void OnPropertyChanging(string info)
        {
            if (PropertyChanging != null)
            {
                PropertyChanging(this, new PropertyChangingEventArgs(info));
            }
        }

        public void RegisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (PropertyChanging != null)
            {
                // Unlike RegisterOnPropertyChanged, this removes earlier subscriptions by method
                // match, including those from other target objects.
                UnregisterOnPropertyChanging(handler);
            }
            PropertyChanging += handler;
        }

        public void UnregisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (PropertyChanging == null) return;
            Delegate[] dels = PropertyChanging.GetInvocationList();
            for (int n = 0; n < dels.Length; n++)
            {
                Delegate d = dels[n];
                {
                    if (d.Method != handler.Method) continue;
                    PropertyChanging -= (PropertyChangingEventHandler)d;
                }
            }
        }

        #endregion

        #region ICloneable Members
        /// <summary>
        /// The argument is used only as a type check: a null or a non-GAlarmFilterType gives null,
        /// and the values copied come from this instance, not from obj. IsCommonPropertyEqual and
        /// InUndoRedo are not copied.
        /// </summary>
        public object Clone(object obj)
        {
            if (!(obj is GAlarmFilterType))
                return null;

            return new GAlarmFilterType()
            {
                IsVisible = IsVisible,
                ShowAcked = ShowAcked,
                ShowActivated = ShowActivated,
                ShowNormalized = ShowNormalized,
            };
            
        }

        public object Clone()
        {
            // The copy goes through the setters of a fresh instance, which has no subscribers, so
            // no events reach anyone.
            return new GAlarmFilterType()
            {
                IsVisible = isVisible,
                ShowAcked = ShowAcked,
                ShowActivated = ShowActivated,
                ShowNormalized = ShowNormalized,
            };
            
        }
        #endregion

        #region IComparable Members

        /// <summary>
        /// Returns 0 only when all four values match and 1 otherwise, including for null or another
        /// type; it never returns a negative number, so it serves as an equality test rather than
        /// an ordering.
        /// </summary>
        public int CompareTo(object obj)
        {

            GAlarmFilterType tmp = obj as GAlarmFilterType;

            if (tmp == null)
                return 1;

            if (!(tmp.IsVisible == IsVisible))
                return 1;

            if (!ShowAcked.Equals(tmp.ShowAcked))
                return 1;

            if (!ShowNormalized.Equals(tmp.ShowNormalized))
                return 1;
            if (!ShowActivated.Equals(tmp.ShowActivated))
                return 1;

            return 0;

        }
        #endregion

        /// <summary>
        /// Copies one value from newValue through the normal setter, so the change events fire as
        /// for a direct edit. A newValue of another type, or an unrecognized name, changes nothing.
        /// </summary>
        public void SetValue(object newValue, string propertyName)
        {
            GAlarmFilterType tmpObj = newValue as GAlarmFilterType;

            if (tmpObj == null)
                return;

            if(propertyName == "ShowActivated")
            {
                ShowActivated = tmpObj.ShowActivated;
                return;
            }
            if (propertyName == "ShowNormalized")
            {
                ShowNormalized = tmpObj.ShowNormalized;
                return;
            }
            if (propertyName == "ShowAcked")
            {
                ShowAcked = tmpObj.ShowAcked;
                return;
            }
            // The visibility value is selected by the name Visibility, not IsVisible.
            if (propertyName == "Visibility")
            {
                IsVisible = tmpObj.IsVisible;
                return;
            }                        
        }

        /// <summary>
        /// Empty; this type has no validation events to copy.
        /// </summary>
        public void CloneValidationEvents(object oTargetObject)
        {

        }

        /// <summary>
        /// Always succeeds and leaves errors untouched.
        /// </summary>
        public bool Validate(string text, ref List<MessageData> errors, string propertyName = "",
            string objectName = "", string fileName = "", string filePath = "")
        {
            return true;
        }

        /// <summary>
        /// Property name to display as tooltip in grid of properties
        /// </summary>
        [Browsable(false)]
        public string TooltipAlarmTypeFilter
        {
            get 
            {
                // Returns null when project settings turn tooltips off, otherwise the localized
                // text from StringTable.
                if (!ProjectSettingsHandler.ShowTooltip)
                {
                    return null;
                }

                return StringTable.PropertyGrid_Config_AlarmConfig_TypeFilter;

            }
        }

        /// <summary>
        /// Updates tooltip text of property.
        /// </summary>
        public void UpdateTooltip()
        {
            // Only raises PropertyChanged with the name TooltipName; nothing is recomputed here.
            OnPropertyChanged("TooltipName");
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private bool isDisposed;
        /// <summary>
        /// Only records that disposal happened; the class holds no resources to release, and
        /// repeated calls do nothing more.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!isDisposed)
            {
                isDisposed = true;
            }
        }
        #endregion

        #region methods

        /// <summary>
        /// Check the alarm type concerning filtering
        /// </summary>
        /// <param name="alarmState">alarm state given by Command Handler</param>
        /// <returns>true if alarm type should be shown</returns>
        public bool ShowAlarmType(int alarmState)
        {
            // States 1, 2 and 3 follow ShowActivated, ShowNormalized and ShowAcked; 0 and any
            // unlisted value are never shown.
            switch (alarmState)
            {
                case 0:
                    return false;
                case 1:
                    return ShowActivated;
                case 2:
                    return ShowNormalized;
                case 3:
                    return ShowAcked;
                // State 4 is shown when either flag allows it: with ShowNormalized false and
                // ShowAcked true it returns true, and it returns false only when both are false.
                case 4:
                    if (ShowNormalized)
                        return true;
                    return ShowAcked;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Add to the list the visible states under strings
        /// </summary>
        /// <param name="list">list of the states to show</param>
        /// <returns>return the list</returns>
        public List<object> GetFilteredList(List<object> list)
        {
            // A null list is replaced by a new one, so the caller must use the return value to see
            // the result in that case.
            if (list == null)
            {
                list = new List<object>();
            }

            if (ShowActivated)
            {
                // The duplicate check looks only at string entries and ignores case, so an
                // existing "Active" stops "active" from being added; entries of other types are
                // ignored. For example, ["ACKED"] with all flags true becomes ["ACKED", "active",
                // "normalized"].
                if (!list.OfType<string>().Any(x => string.Equals(x, "active", StringComparison.OrdinalIgnoreCase)))
                {
                    list.Add("active");
                }

            }
            if (ShowNormalized)
            {
                if (!list.OfType<string>().Any(x => string.Equals(x, "normalized", StringComparison.OrdinalIgnoreCase)))
                {
                    list.Add("normalized");
                }

            }
            if (ShowAcked)
            {
                if (!list.OfType<string>().Any(x => string.Equals(x, "acked", StringComparison.OrdinalIgnoreCase)))
                {
                    list.Add("acked");
                }

            }
            // Entries are only added, never removed, so a flag that is off leaves any existing
            // name in place; the list passed in is changed and returned as the same object.
            return list;
        }
        #endregion
    }
}
