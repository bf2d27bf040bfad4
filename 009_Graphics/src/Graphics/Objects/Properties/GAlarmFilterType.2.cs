using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Windows;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Kernel.Helpers;
using Kernel.Messages;

namespace Graphics.Objects.Properties
{
    /// <summary>
    /// Serializable class, representing alarm filter types that should be displayed
    /// </summary>
    [DataContract(Name = "GAlarmFilterType", Namespace = "Graphics.Objects.Properties")]
    public class GAlarmFilterType : INotifyPropertyChanged, INotifyPropertyChanging, ICloneable, IDisposable, IComparable, IGraphicProperty, ICommonProperty, ITooltip
    {
        #region public string TooltipAlarmTypeFilter
        /// <summary>
        /// Gets the tooltip for the alarm filter text
        /// </summary>
        [Browsable(false)]
        public string TooltipAlarmTypeFilter
        {
            get
            {
                // Returns null so no tooltip is shown when tooltips are disabled in the project
                // settings.
                if (ProjectSettingsHandler.ShowTooltip == false)
                    return null;

                return StringTable.PropertyGrid_Config_AlarmConfig_TypeFilter;
            }
        }
        #endregion

        #region public Visibility IsVisible

        /// <summary>
        /// Gets or sets the IsVisible property
        /// </summary>
        public Visibility IsVisible
        {
            get { return isVisibility; }
            set
            {
                if (isVisibility != value)
                {
                    // The changing notification is suppressed during undo/redo, while the changed
                    // notification is still raised, so listeners must not rely on the two arriving
                    // in pairs.
                    if (!InUndoRedo) OnPropertyChanging(nameof(IsVisible));
                    isVisibility = value;
                    OnPropertyChanged(nameof(IsVisible));
                }
            }
        }

        /// <summary>
        /// The serialized name differs from the property name; renaming it breaks loading of stored
        /// projects.
        /// </summary>
        [DataMember(Name = "IsVisibility")]
        private Visibility isVisibility = Visibility.Collapsed;

        #endregion

        #region public bool ShowActivated
        /// <summary>
        /// Gets or sets the property ShowActivated
        /// </summary>
        public bool ShowActivated
        {
            get { return showActivated; }
            set
            {
                if (showActivated == value)
                    return;

                // During undo/redo no PropertyChanging is raised, so the change is not recorded
                // again as a new undoable step.
                if (!InUndoRedo)
                    OnPropertyChanging(nameof(ShowActivated));

                showActivated = value;

                OnPropertyChanged(nameof(ShowActivated));
            }
        }

        /// <summary>
        /// Defaults of true apply only when the constructor runs; DataContractSerializer skips
        /// field initializers, so a missing member deserializes as false.
        /// </summary>
        [DataMember(Name = "ShowActivated")]
        private bool showActivated = true;

        #endregion

        #region public bool ShowNormalized
        /// <summary>
        /// Gets or sets the property ShowNormalized
        /// </summary>
        public bool ShowNormalized
        {
            get { return showNormalized; }
            set
            {
                if (showNormalized == value)
                    return;

                if (!InUndoRedo)
                    OnPropertyChanging(nameof(ShowNormalized));

                showNormalized = value;

                OnPropertyChanged(nameof(ShowNormalized));
            }
        }

        [DataMember(Name = "ShowNormalized")]
        private bool showNormalized = true;
        #endregion

        #region public bool ShowAcked
        /// <summary>
        /// Gets or sets the property ShowAcked
        /// </summary>
        public bool ShowAcked
        {
            get { return showAcked; }
            set
            {
                if (showAcked == value)
                    return;

                if (!InUndoRedo)
                    OnPropertyChanging(nameof(ShowAcked));

                showAcked = value;

                OnPropertyChanged(nameof(ShowAcked));
            }
        }

        [DataMember(Name = "ShowAcked")]
        private bool showAcked = true;
        #endregion

        #region public event PropertyChangedEventHandler PropertyChanged
        /// <summary>
        /// Occurs when a property value changes
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Called when [property changed].
        /// </summary>
        private void OnPropertyChanged(string info)
        {
            // Raised even during undo/redo so bound views refresh.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
        #endregion

        #region public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
        /// <summary>
        /// Registers the handler to the PropertyChanged event.
        /// If the given handler already exists, the handler will be unregistered to avoid double events
        /// </summary>
        /// <param name="handler">The handler.</param>
        public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            // Unregisters first so that registering the same handler twice leaves one subscription
            // instead of raising the event twice.
            if (PropertyChanged != null)
            {
                PropertyChanged -= handler;
            }

            PropertyChanged += handler;
        }
        #endregion

        #region public void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
        /// <summary>
        /// Unregisters the handler from the PropertyChanged event.
        /// </summary>
        /// <param name="handler">The handler.</param>
        public void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            // Removes every subscriber whose target method equals the handler's method, ignoring
            // the target instance. Handlers of the same method on other objects are removed too.
            if (PropertyChanged != null)
            {
                Delegate[] subscribers = PropertyChanged.GetInvocationList();

                for (int i = 0; i < subscribers.Length; i++)
                {
                    Delegate d = subscribers[i];

                    if (d.Method == handler.Method)
                    {
                        PropertyChanged -= (PropertyChangedEventHandler)d;
                    }
                }
            }
        }
        #endregion

        #region public bool IsCommonPropertyEqual
        /// <summary>
        /// Gets or sets the flag if property is the common property equal for all selected graphics.
        /// </summary>
        [Browsable(false)]
        public virtual bool IsCommonPropertyEqual
        {
            get { return this.isCommonPropertyEqual; }
            set
            {
                if (this.isCommonPropertyEqual == value)
                    return;

                this.isCommonPropertyEqual = value;
                // Raised without a PropertyChanging notification, so this flag is not part of the
                // undo history.
                OnPropertyChanged(nameof(IsCommonPropertyEqual));
            }
        }

        private bool isCommonPropertyEqual = true;
        #endregion

        #region public bool InUndoRedo
        /// <summary>
        /// Gets or sets, if last operation is undo/redo
        /// </summary>
        public bool InUndoRedo
        {
            get { return this.inUndoRedo; }
            set { this.inUndoRedo = value; }

        }
        private bool inUndoRedo;
        #endregion

        #region public bool HasError
        /// <summary>
        /// Gets has error
        /// </summary>
        [Browsable(false)]
        public bool HasError { get { return false; } }
        #endregion

        #region public event PropertyChangingEventHandler PropertyChanging
        /// <summary>
        /// Occurs when a property value is changing
        /// </summary>
        public event PropertyChangingEventHandler PropertyChanging;

        /// <summary>
        /// Called when [property changing].
        /// </summary>
        private void OnPropertyChanging(string info)
        {
            if (PropertyChanging != null)
            {
                PropertyChanging(this, new PropertyChangingEventArgs(info));
            }
        }

        /// <summary>
        /// Registers the handler to the PropertyChanging event.
        /// </summary>
        /// <param name="handler">The handler.</param>
        public void RegisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            // Same duplicate guard as for PropertyChanged.
            if (PropertyChanging != null)
                UnregisterOnPropertyChanging(handler);
            PropertyChanging += handler;
        }

        /// <summary>
        /// Unregisters the handler from the PropertyChanging event.
        /// </summary>
        /// <param name="handler">The handler.</param>
        public void UnregisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (PropertyChanging != null)
            {
                Delegate[] subscribers = PropertyChanging.GetInvocationList();

                for (int i = 0; i < subscribers.Length; i++)
                {
                    Delegate d = subscribers[i];

                    if (d.Method == handler.Method)
                    {
                        PropertyChanging -= (PropertyChangingEventHandler) d;
                    }
                }
            }
        }
        #endregion

        #region public object Clone(objectore obj)
        /// <summary>
        /// Clones the specified object.
        /// </summary>
        /// <returns></returns>
        public object Clone(object obj)
        {
            // Returns null when the argument is not a GAlarmFilterType; otherwise the copy is
            // built from the argument.
            if (!(obj is GAlarmFilterType source))
                return null;

            // Only the visibility and the three Show flags are copied; subscribers, InUndoRedo and
            // IsCommonPropertyEqual keep their defaults in the new object.
            return new GAlarmFilterType
            {
                IsVisible = source.IsVisible,
                ShowAcked = source.ShowAcked,
                ShowActivated = source.ShowActivated,
                ShowNormalized = source.ShowNormalized
            };
        }
        #endregion

        #region public object Clone()
        /// <summary>
        /// Clones the specified object.
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            return new GAlarmFilterType
            {
                IsVisible = IsVisible,
                ShowAcked = ShowAcked,
                ShowActivated = ShowActivated,
                ShowNormalized = ShowNormalized
            };
        }
        #endregion

        #region public int CompareTo(object obj)
        /// <summary>
        /// Compares to.
        /// </summary>
        /// <param name="obj">The obj.</param>
        /// <returns></returns>
        public int CompareTo(object obj)
        {
            // Returns only 0 for equal and 1 otherwise, never a negative value, so the result
            // serves as an equality test and cannot order a sort.
            if (!(obj is GAlarmFilterType title))
                return 1;

            if (title.IsVisible != IsVisible)
                return 1;

            var temp = title.ShowAcked;
            if (temp != ShowAcked)
                return 1;

            temp = title.ShowActivated;
            if (temp != ShowActivated)
                return 1;

            temp = title.ShowNormalized;
            if (temp != ShowNormalized)
                return 1;

            return 0;
        }
        #endregion

        #region public void SetValue(object newValue, string propertyName)
        public void SetValue(object newValue, string propertyName)
        {
            // Copies one property selected by name from another filter; an unknown name or a value
            // of another type changes nothing.
            if (!(newValue is GAlarmFilterType tValue))
                return;

            // The name checked here is "Visibility", not nameof(IsVisible), so callers must pass
            // that literal.
            if (propertyName == "Visibility")
            {
                IsVisible = tValue.IsVisible;
            }
            else if (propertyName == nameof(ShowNormalized))
            {
                ShowNormalized = tValue.ShowNormalized;
            }
            else if (propertyName == nameof(ShowActivated))
            {
                ShowActivated = tValue.ShowActivated;
            }
            else if (propertyName == nameof(ShowAcked))
            {
                ShowAcked = tValue.ShowAcked;
            }
        }
        #endregion

        #region public void CloneValidationEvents(object oTargetObject)
        /// <summary>
        /// Clones the validation events of a specific object to this object
        /// </summary>
        public void CloneValidationEvents(object oTargetObject)
        {
        }
        #endregion

        #region public bool Validate(string text, ref List<MessageData> errors, string propertyName = ""...
        /// <summary>
        /// Validates the specified value
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="errors">The errors.</param>
        /// <param name="propertyName">The property name.</param>
        /// <param name="objectName">The object name.</param>
        public bool Validate(string text, ref List<MessageData> errors, string propertyName = "", string objectName = "", string fileName = "", string filePath = "")
        {
            return true;
        }
        #endregion

        #region public void UpdateTooltip()
        /// <summary>
        /// Update the property tooltip (called by ProjectSettingsHandler)
        /// </summary>
        public void UpdateTooltip()
        {
            // Raises a notification for "TooltipName", a name that has no property in this class.
            OnPropertyChanged("TooltipName");
        }
        #endregion

        #region public void Dispose()
        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or
        /// resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            // Makes repeated Dispose calls harmless; there are no resources to release beyond
            // setting the flag.
            if (isDisposed) 
                return;

            isDisposed = true;
        }

        private bool isDisposed;
        #endregion

        #region public bool ShowAlarmType(int alarmState)
        /// <summary>
        /// Maps a numeric alarm state to the matching Show flag. 0 and any value outside 1..4 are
        /// never shown. State 4 is shown when either ShowNormalized or ShowAcked is set, so with
        /// ShowNormalized false and ShowAcked true the result is true.
        /// </summary>
        public bool ShowAlarmType(int alarmState)
        {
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
                case 4:
                    // Equivalent to ShowNormalized || ShowAcked; clearing only one of the two
                    // flags does not hide state 4.
                    return ShowNormalized ? true : ShowAcked;
                default:
                    return false;
            }
        }
        #endregion

        #region public List<object> GetFilteredList(List<object> list)
        /// <summary>
        /// Adds the names of the enabled states to the given list and returns that same list, so
        /// the caller's list is changed in place. States whose flag is false are never removed if
        /// already present.
        /// </summary>
        public List<object> GetFilteredList(List<object> list)
        {
            // A null argument yields a fresh list holding only the enabled state names, e.g. all
            // three flags true gives "active", "normalized", "acked".
            if (list == null)
                list = new List<object> { };

            if (ShowActivated)
            {
                // The check is case-insensitive and only looks at string entries, so an existing
                // "ACTIVE" prevents a duplicate while non-string items are ignored.
                if (!list.OfType<string>().Any(x => string.Equals(x, "active", StringComparison.OrdinalIgnoreCase)))
                    list.Add("active");
            }

            if (ShowNormalized)
            {
                if (!list.OfType<string>().Any(x => string.Equals(x, "normalized", StringComparison.OrdinalIgnoreCase)))
                    list.Add("normalized");
            }

            if (ShowAcked)
            {
                if(!list.OfType<string>().Any(x => string.Equals(x, "acked", StringComparison.OrdinalIgnoreCase)))
                    list.Add("acked");
            }

            return list;
        }
        #endregion
    }
}
