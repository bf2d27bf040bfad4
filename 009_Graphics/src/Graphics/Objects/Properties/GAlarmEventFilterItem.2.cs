using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Kernel.Helpers;
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;

namespace Graphics.Objects.Properties
{
    [DataContract(Name = "GAlarmEventFilterItem", Namespace = "Graphics.Objects.Properties")]
    public partial class GAlarmEventFilterItem : INotifyPropertyChanged, INotifyPropertyChanging, ICloneable, IDisposable, IComparable, ITooltip
    {
#if false // repeat of GAlarmEventFilterItem.cs
        [DataMember(Name = "Header")]
        private string header = null;

        [DataMember(Name = "Type")]
        private string type = null;

        private bool inUndoRedo = false;
        private Visibility showTextBlock;
#endif
        private bool disposed;

#if false // repeat of GAlarmEventFilterItem.cs
        public event PropertyChangedEventHandler PropertyChanged;
        public event PropertyChangingEventHandler PropertyChanging;

        [System.ComponentModel.BrowsableAttribute(false)]
        public string TooltipGAlarmEventsFilter
        {
            get
            {
                // Yields null when tooltips are off, so no tooltip is shown.
                if (ProjectSettingsHandler.ShowTooltip)
                    return StringTable.PropertyGrid_Config_AlarmConfig_Filters;
                else return null;
            }
        }

        public string Header
        {
            get { return header; }
            set
            {
                if (header != value)
                {
                    // The changing notice comes before the field write so listeners can capture
                    // the old value for undo; during undo or redo it is suppressed so replaying a
                    // change does not record a new one.
                    if (!InUndoRedo) RaisePropertyChanging("Header");
                    header = value;
                    RaisePropertyChanged("Header");
                }
            }
        }

        public string Type
        {
            get { return type; }
            set
            {
                if (type != value)
                {
                    if (!InUndoRedo) RaisePropertyChanging("Type");
                    type = value;
                    RaisePropertyChanged("Type");
                }
            }
        }

        public int iType
        {
            get
            {
                // A type string that is null or not an AlarmFilter name reads as 0 rather than
                // throwing.
                if (!Enum.TryParse<AlarmFilter>(type, out AlarmFilter result)) return 0;
                return (int)result;
            }
            set
            {
                // Any int is accepted; a value with no named member is stored as its digits and
                // then reads back as that number.
                Type = ((AlarmFilter)value).ToString();
            }
        }
#endif

        #region note: no undo action needed!
#if false // repeat of GAlarmEventFilterItem.cs
        public Visibility ShowTextBlock
        {
            get { return showTextBlock; }
            set
            {
                if (showTextBlock != value)
                {
                    // Display-only state, so no changing notice is raised and the change is not
                    // recorded for undo.
                    showTextBlock = value;
                    RaisePropertyChanged("ShowTextBlock");
                }
            }
        }

        public void UpdateTooltip()
        {
            RaisePropertyChanged("TooltipName");
        }
#endif
        #endregion

#if false // repeat of GAlarmEventFilterItem.cs
        public bool InUndoRedo
        {
            get { return inUndoRedo; }
            set
            {
                inUndoRedo = value;
            }
        }
#endif

#if false // repeat of GAlarmEventFilterItem.cs's OnDeserialized (one OnDeserialized a type)
        /// <summary>
        /// Runs after loading, because a missing or null member in the stored data leaves the field
        /// null; this fills in an empty header and the "Group" type.
        /// </summary>
        [OnDeserialized]
        private void OnDeserializedItem(StreamingContext context)
        {
            // The fields are set directly so loading raises no change notices.
            if (header == null) header = "";
            if (type == null) type = "Group";
        }
#endif

#if false // repeat of GAlarmEventFilterItem.cs
        private void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (PropertyChanged != null)
            {
                foreach (Delegate existing in PropertyChanged.GetInvocationList())
                {
                    // Handlers are matched by method only, not by target, so registering replaces
                    // any handler backed by the same method, even one bound to another instance.
                    // This keeps repeated registration from stacking duplicates.
                    if (existing.Method == handler.Method)
                        PropertyChanged -= (PropertyChangedEventHandler)existing;
                }
            }
            PropertyChanged += handler;
        }

        public void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (PropertyChanged == null) return;
            foreach (Delegate existing in PropertyChanged.GetInvocationList())
            {
                // Removes every handler backed by the same method, whichever instance it was bound
                // to.
                if (existing.Method == handler.Method)
                    PropertyChanged -= (PropertyChangedEventHandler)existing;
            }
        }
#endif

        private void RaisePropertyChanging(string propertyName)
        {
            if (PropertyChanging != null)
                PropertyChanging(this, new PropertyChangingEventArgs(propertyName));
        }

#if false // repeat of GAlarmEventFilterItem.cs
        public void RegisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (PropertyChanging != null)
            {
                foreach (Delegate existing in PropertyChanging.GetInvocationList())
                {
                    if (existing.Method == handler.Method)
                        PropertyChanging -= (PropertyChangingEventHandler)existing;
                }
            }
            PropertyChanging += handler;
        }

        public void UnregisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (PropertyChanging == null) return;
            foreach (Delegate existing in PropertyChanging.GetInvocationList())
            {
                if (existing.Method == handler.Method)
                    PropertyChanging -= (PropertyChangingEventHandler)existing;
            }
        }

        /// <summary>
        /// The copy carries no event handlers and starts outside undo or redo.
        /// </summary>
        public object Clone()
        {
            return new GAlarmEventFilterItem() { Header = Header.Clone() as string, Type = Type.Clone() as string };
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the first call clears the fields; later calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed) return;
            if (disposing)
            {
                header = null;
                type = null;
            }
            disposed = true;
        }

        /// <summary>
        /// Returns 0 only when header and type both match, and 1 otherwise, so this serves as an
        /// equality test rather than an ordering.
        /// </summary>
        public int CompareTo(object obj)
        {
            GAlarmEventFilterItem other = obj as GAlarmEventFilterItem;
            if (other == null) return 1;
            if (other.Header == Header && other.Type == Type) return 0;
            return 1;
        }
#endif
    }
}
