using ConfigSuite;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Kernel;
using Kernel.Helpers;
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;

namespace Graphics.Objects.Properties
{
#if false // repeat of GAlarmEventFilterItem.2.cs
    [DataContract(Name = "GAlarmEventFilterItem", Namespace = "Graphics.Objects.Properties")]
#endif
    public partial class GAlarmEventFilterItem : INotifyPropertyChanged, INotifyPropertyChanging, ICloneable, IDisposable, IComparable, ITooltip
    {
        #region Members        
        [DataMember(Name = "Header")]
        private string header;
        [DataMember(Name = "Type")]
        private string type;
        #endregion

        #region Properties
        private bool inUndoRedo = false; // Flag to identify a undo or redo operation
        #endregion

        /// <summary>
        /// Returns the tooltip if should or if should not
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public string TooltipGAlarmEventsFilter => ProjectSettingsHandler.ShowTooltip ? ConfigSuite.Internationalization.StringTable.PropertyGrid_Config_AlarmConfig_Filters : null;

        #region Header

        /// <summary>
        /// Gets or sets Header
        /// </summary>
        public string Header
        {
            get => this.header;
            set
            {
                if (this.header != value)
                {
                    // PropertyChanging is raised before the field is written so listeners can
                    // record the old value as an undo step. While InUndoRedo is set it is
                    // suppressed, so replaying a change is not recorded again, but PropertyChanged
                    // still fires so bindings refresh.
                    if (!this.InUndoRedo)
                    {
                        this.SendOnPropertyChanging("Header");
                    }

                    this.header = value;
                    this.RaisePropertyChanged("Header");
                }
            }
        }
        #endregion

        #region Type

        /// <summary>
        /// Gets or sets Type
        /// </summary>
        public string Type
        {
            get => this.type;
            set
            {
                if (this.type != value)
                {
                    // Same rule as Header: no PropertyChanging during undo or redo, and
                    // PropertyChanged always follows a real change.
                    if (!this.InUndoRedo)
                    {
                        this.SendOnPropertyChanging("Type");
                    }

                    this.type = value;
                    this.RaisePropertyChanged("Type");
                }
            }
        }
        #endregion

        #region iType
        /// <summary>
        /// Gets or sets Type index
        /// </summary>
        public int iType
        {
            get
            {
                // A null or unparseable Type yields 0. Numeric strings also parse, so "2" returns
                // 2 even if no named value matches.
                if (Enum.TryParse(typeof(AlarmFilter), this.Type, out object filter))
                    return (int)filter;
                else
                    return 0;

            }
            set
            {
                // The cast does not check the value. An undefined number is stored as its digits,
                // for example 99 becomes "99", and the getter reads it back as 99.
                var state = (AlarmFilter)value;
                this.Type = state.ToString();
            }
        }
        #endregion

        #region ShowTextBlock
        private Visibility showTextBlock = Visibility.Visible;
        public Visibility ShowTextBlock
        {
            get => this.showTextBlock;
            set
            {
                // Raises no PropertyChanging, so visibility changes never become undo steps.
                if (this.showTextBlock != value)
                {
                    this.showTextBlock = value;
                    this.RaisePropertyChanged("ShowTextBlock");
                }
            }
        }
        #endregion

        /// <summary>
        /// Updates tooltip if exists
        /// </summary>
        public void UpdateTooltip()
        {
            this.RaisePropertyChanged("TooltipName");
        }

        /// <summary>
        /// Undo redo flag property
        /// </summary>
        public bool InUndoRedo
        {
            get => this.inUndoRedo;

            set => this.inUndoRedo = value;
        }

        #region DataContract
        /// <summary>
        /// DataContract deserialization skips constructors and field initializers, so a header or
        /// type missing from saved data arrives as null; this replaces them with an empty header
        /// and the "Group" type.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            if (this.header == null)
                this.header = "";

            if (this.type == null)
                this.type = "Group";
        }
        #endregion

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises a property changed event.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        private void RaisePropertyChanged(string propertyName)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Automatically register the event after checking that the event is not already registered..
        /// </summary>
        /// <param name="handler">A reference to an instance of PropertyChangedEventHandler</param>
        public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            // With no subscribers there is nothing to deduplicate, so the handler is added
            // directly.
            if (this.PropertyChanged == null)
            {
                this.PropertyChanged += handler;
                return;
            }

            Delegate[] delegates = this.PropertyChanged.GetInvocationList();

            for (int i = 0; i < delegates.Length; i++)
            {
                Delegate delegateToRemove = delegates[i];

                // Matching is by method only, not by target, so a handler from the same method on
                // any other object is removed as well. After registering, each method is
                // subscribed at most once.
                if (delegateToRemove.Method == handler.Method)
                {
                    this.PropertyChanged -= (PropertyChangedEventHandler)delegateToRemove;
                }
            }

            this.PropertyChanged += handler;
        }

        /// <summary>
        /// Automatically unregister the event after checking that the event is not null.
        /// </summary>
        /// <param name="handler">A reference to an instance of PropertyChangedEventHandler</param>
        public void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (this.PropertyChanged != null)
            {
                Delegate[] delegates = this.PropertyChanged.GetInvocationList();

                for (int i = 0; i < delegates.Length; i++)
                {
                    Delegate delegateToRemove = delegates[i];

                    // Removes every subscription whose method matches, whatever object it belongs
                    // to.
                    if (delegateToRemove.Method == handler.Method)
                    {
                        this.PropertyChanged -= (PropertyChangedEventHandler)delegateToRemove;
                    }
                }
            }
        }
        #endregion

        #region INotifyPropertyChanging Members

        /// <summary>
        /// Occurs before a property value changes.
        /// </summary>
        public event PropertyChangingEventHandler PropertyChanging;

        /// <summary>
        /// Raises a OnPropertyChanging event.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        private void SendOnPropertyChanging(string propertyName)
        {
            if (this.PropertyChanging != null)
            {
                this.PropertyChanging(this, new PropertyChangingEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Automatically register the event after checking that the event is not already registered..
        /// </summary>
        /// <param name="handler">A reference to an instance of PropertyChangingEventHandler</param>
        public void RegisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (this.PropertyChanging == null)
            {
                this.PropertyChanging += handler;
                return;
            }

            Delegate[] delegates = this.PropertyChanging.GetInvocationList();

            for (int i = 0; i < delegates.Length; i++)
            {
                Delegate delegateToRemove = delegates[i];

                if (delegateToRemove.Method == handler.Method)
                {
                    this.PropertyChanging -= (PropertyChangingEventHandler)delegateToRemove;
                }
            }

            this.PropertyChanging += handler;
        }

        /// <summary>
        /// Automatically unregister the event after checking that the event is not null.
        /// </summary>
        /// <param name="handler">A reference to an instance of PropertyChangingEventHandler</param>
        public void UnregisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (this.PropertyChanging != null)
            {
                Delegate[] delegates = this.PropertyChanging.GetInvocationList();

                for (int i = 0; i < delegates.Length; i++)
                {
                    Delegate delegateToRemove = delegates[i];

                    if (delegateToRemove.Method == handler.Method)
                    {
                        this.PropertyChanging -= (PropertyChangingEventHandler)delegateToRemove;
                    }
                }
            }
        }
        #endregion

        #region ICloneable Members
        /// <summary>
        /// Returns a copy of this filter item
        /// </summary>
        public object Clone()
        {
            GAlarmEventFilterItem tmp = new GAlarmEventFilterItem();

            // Header and Type must be non-null here, and Dispose sets both to null. The copy gets
            // only these two values. Undo state, visibility and subscribers are not copied.
            tmp.Header = this.Header.Clone() as string;
            tmp.Type = this.Type.Clone() as string;

            return tmp;
        }
        #endregion

        #region IDisposable Members
        /// <summary>
        /// Disposes this instance.
        /// </summary>
        public void Dispose()
        {
            // Dispose of resources held by this instance.
            this.Dispose(true);

            // Suppress finalization of this disposed instance.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // Repeated calls do nothing after the first.
            if (this.isDisposed)
                return;

            if (disposing)
            {
                // Clearing the fields leaves the getters returning null, so Clone and iType must
                // not rely on values after disposal.
                this.header = null;
                this.type = null;
            }

            this.isDisposed = true;
        }

        /// <summary>
        /// Disposed flag
        /// </summary>
        private bool isDisposed = false;

        #endregion

        #region IComparable

        /// <summary>
        /// Compares if the value is the same as other
        /// </summary>
        /// <param name="obj">Object to be compared</param>
        /// <returns>0 if they are equal, 1 if not</returns>
        public int CompareTo(object obj)
        {
            // This is an equality test, not an ordering. It returns 0 only when Header and Type
            // both match, and 1 otherwise, including for null or another type.
            GAlarmEventFilterItem b = obj as GAlarmEventFilterItem;

            if (b != null)
            {
                if (b.Header == this.Header &&
                    b.Type == this.Type)
                    return 0;
            }

            return 1;
        }
        #endregion
    }
}
