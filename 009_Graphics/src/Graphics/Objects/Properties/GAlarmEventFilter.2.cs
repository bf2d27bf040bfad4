/*
 * Holds a data-contract alarm-event filter: an observable list of filter items, each with a Header
 * and a Type, whose changes are relayed as this object's own PropertyChanging/PropertyChanged
 * events. SetNotificationChanges, called by the constructor, hooks the collection and its items;
 * m_bSubscribed decides whether "changing" notifications are hooked as well. GetDicFilter groups
 * item headers by Type, OnDeserialized caches that grouping, and GetHTMLDicFilter turns it into
 * JavaScript that fills a JSDictionary. Equality is element-wise and order-sensitive through
 * IsEventsFilterEqual, which the setters, Clone and CompareTo all rely on.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Linq;
using Kernel.Globalization;
using Kernel.Messages;
using WPFHelpers.Collections;
using ConfigSuite.Internationalization;
using Kernel.Helpers;
using ConfigSuite.ProjectSettings;
using ConfigSuite;

namespace Graphics.Objects.Properties
{
    /// <summary>
    /// Only the two DataMember fields belong to the contract; the type dictionary is not stored and
    /// is rebuilt from the list in OnDeserialized.
    /// </summary>
    [DataContract(Name = "GAlarmEventFilter", Namespace = "Graphics.Objects.Properties")]
    public class GAlarmEventFilter : INotifyPropertyChanged, INotifyPropertyChanging, ICloneable, IDisposable, IComparable, IGraphicProperty, ICommonProperty, ITooltip
    {
        // Fields        
        [DataMember(Name="EventsFilter")]        
        private PHIObservableCollectionWpf<GAlarmEventFilterItem> m_eventsFilter;        

        [DataMember(Name="HasError")]
        protected bool m_bHasError;

        // Variables
        private Dictionary<string, object> m_dicFilters;        
        /// <summary>
        /// Nullable and null by default; only FilterAlarmType reads or writes it.
        /// </summary>
        private AlarmTypes? m_type = null;

        // Private members
        private bool m_bInUndoRedo = false;
        /// <summary>
        /// When true, SetNotificationChanges, SetEventsFilter and EventsFilter_OnCollectionChanged
        /// hook only PropertyChanged on items and skip every PropertyChanging hook.
        /// </summary>
        private bool m_bSubscribed = false;

        private bool m_disposed = false;
        /// <summary>
        /// Backing field for IsCommonPropertyEqual; starts true.
        /// </summary>
        private bool m_bCommonPropertyEqual = true;
        
        [Browsable(false)]
        public String TooltipAlarmFilter
        {
            get
            {
                // With tooltips switched off in the project settings the property yields null
                // instead of the localized text.
                if (ProjectSettingsHandler.ShowTooltip == false)
                    return null;
                else
                    return StringTable.PropertyGrid_Config_AlarmConfig_Filters;
            }
        }

        public AlarmTypes? FilterAlarmType
        {
            get { return m_type; }
            set
            {
                // Notifies only on a real change, and raises no PropertyChanging first, unlike
                // EventsFilter.
                if (value != m_type)
                {
                    m_type = value;
                    OnPropertyChanged("FilterAlarmType");
                }
            }
        }

        public PHIObservableCollectionWpf<GAlarmEventFilterItem> EventsFilter
        {
            get { return m_eventsFilter; }
            set
            {
                // Content comparison, not reference comparison: assigning a list whose items
                // compare equal in the same order does nothing. Only the reference is swapped; no
                // handlers are attached to the new collection or its items here.
                if (!IsEventsFilterEqual(value))
                {
                    // While undo/redo is running only PropertyChanged is raised.
                    if (!InUndoRedo)
                        OnPropertyChanging("EventsFilter");

                    m_eventsFilter = value;

                    OnPropertyChanged("EventsFilter");
                }
            }
        }

        /// <summary>
        /// Fills the existing collection instance through SetCollection instead of replacing the
        /// reference, then hooks every item now in it. SetValue uses this path.
        /// </summary>
        public void SetEventsFilter(PHIObservableCollectionWpf<GAlarmEventFilterItem> filters)
        {
            if (!IsEventsFilterEqual(filters))
            {
                if (!InUndoRedo)
                    OnPropertyChanging("EventsFilter");

                // EventsFilter and m_eventsFilter are the same instance here, so the loop below
                // walks the newly set contents.
                EventsFilter.SetCollection(filters);

                foreach (GAlarmEventFilterItem alarmItem in m_eventsFilter)
                {
                    alarmItem.RegisterOnPropertyChanged(ProcessPropertyChanged);

                    if(!m_bSubscribed)
                        alarmItem.RegisterOnPropertyChanging(ProcessPropertyChanging);
                }

                OnPropertyChanged("EventsFilter");
            }
        }

        private void EventsFilter_OnCollectionChanging(object sender, global::System.ComponentModel.PropertyChangingEventArgs e)
        {
            OnPropertyChanging("EventsFilter");
        }

        private void EventsFilter_OnCollectionChanged(object sender, global::System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            GAlarmEventFilterItem item;

            OnPropertyChanged("EventsFilter");

            // Only Add actions need wiring; removals and resets just raise the notification above.
            if (e.Action != NotifyCollectionChangedAction.Add)
                return;

            if (e.NewItems.Count <= 0)
                return;
            // Only the first new item is hooked, so a multi-item Add leaves the rest unwired by
            // this handler.
            item = e.NewItems[0] as GAlarmEventFilterItem;

            
            if (item == null)
                return;

            item.RegisterOnPropertyChanged(ProcessPropertyChanged);

            if (!m_bSubscribed)
                item.RegisterOnPropertyChanging(ProcessPropertyChanging);
        }

        /// <summary>
        /// Pushes the flag to the items present now; items added later keep their own value.
        /// </summary>
        public bool InUndoRedo
        {
            get { return m_bInUndoRedo; }
            set
            {
                m_bInUndoRedo = value;

                foreach (GAlarmEventFilterItem item in EventsFilter)
                    item.InUndoRedo = value;
            }
        }

        /// <summary>
        /// Set empty by the constructor and refilled only in OnDeserialized, so it reflects the
        /// list as loaded, not later edits.
        /// </summary>
        public Dictionary<string, object> InitialEventsFilter
        {
            get { return m_dicFilters; }
        }

        /// <summary>
        /// An empty list accepts any group; otherwise a header must match under the current
        /// culture, ignoring case. Example: headers {"Boiler"} give true for "BOILER" and false for
        /// "Pump". This differs from ContainsItem only for the empty list.
        /// </summary>
        public bool AddEvent(string group)
        {
            if (EventsFilter.Count == 0)
                return true;

            foreach (GAlarmEventFilterItem oItem in EventsFilter)
                if (oItem.Header.Equals(group, StringComparison.CurrentCultureIgnoreCase))
                    return true;

            return false;
        }

        /// <summary>
        /// Alternative wiring that reports changes as "GAlarmEventFilterItem" and hooks
        /// PropertyChanging on every item whatever m_bSubscribed says.
        /// </summary>
        public void SetNotificationChange()
        {
            EventsFilter.RegisterOnPropertyChanging(this.EventsFilterItems_OnCollectionChanging);
            EventsFilter.RegisterOnCollectionChanged(this.EventsFilterItems_OnCollectionChanged);

            foreach (GAlarmEventFilterItem oItem in EventsFilter)
            {
                oItem.RegisterOnPropertyChanged(ProcessPropertyChanged);
                oItem.RegisterOnPropertyChanging(ProcessPropertyChanging);
            }
        }

        public GAlarmEventFilter()
        {
            m_eventsFilter = new PHIObservableCollectionWpf<GAlarmEventFilterItem>();
            m_dicFilters = new Dictionary<string, object>();
            m_bCommonPropertyEqual = true;

            // The list is still empty, so at this point only the collection-level hooks take
            // effect.
            SetNotificationChanges(false);
        }

        public void SetNotificationChanges(bool subscribed)
        {
            m_bSubscribed = subscribed;                             // Using this variable to know if subscribed or not

            foreach (GAlarmEventFilterItem oItem in EventsFilter)
            {
                oItem.RegisterOnPropertyChanged(ProcessPropertyChanged);

                if (!m_bSubscribed)
                    oItem.RegisterOnPropertyChanging(ProcessPropertyChanging);
            }

            // The collection-changed hook is added in both modes; the PropertyChanging hook below
            // only when not subscribed.
            EventsFilter.RegisterOnCollectionChanged(this.EventsFilter_OnCollectionChanged);

            if (m_bSubscribed)
                return;

            EventsFilter.RegisterOnPropertyChanging(this.EventsFilter_OnCollectionChanging);
        }

        private void EventsFilterItems_OnCollectionChanged(object obj, global::System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged("GAlarmEventFilterItem");

            if (e.Action != NotifyCollectionChangedAction.Add)
                return;

            if (e.NewItems.Count <= 0)
                return;

            // The typed foreach casts each new item, so an item of another type throws
            // InvalidCastException; null entries are skipped.
            foreach (GAlarmEventFilterItem item in e.NewItems)
            {
                if (item != null)
                {
                    item.RegisterOnPropertyChanged(ProcessPropertyChanged);
                    item.RegisterOnPropertyChanging(ProcessPropertyChanging);
                }
            }
        }

        private void EventsFilterItems_OnCollectionChanging(object sender, global::System.ComponentModel.PropertyChangingEventArgs e)
        {
            // Unlike ProcessPropertyChanging, this suppresses the notification during undo/redo.
            if (!InUndoRedo)
                this.OnPropertyChanging("GAlarmEventFilterItem");
        }

        protected void ProcessPropertyChanged(object obj, PropertyChangedEventArgs e)
        {
            // Item changes to "ShowTextBlock" are not forwarded; every other item change is
            // reported under the single name "GAlarmEventFilterItem".
            if (e.PropertyName == "ShowTextBlock")
                return;
                        
            OnPropertyChanged("GAlarmEventFilterItem");
        }

        protected void ProcessPropertyChanging(object obj, PropertyChangingEventArgs e)
        {
            if (e.PropertyName == "ShowTextBlock")
                return;

            OnPropertyChanging("GAlarmEventFilterItem");
        }

        public bool ContainsItem(string header)
        {
            foreach (GAlarmEventFilterItem oItem in EventsFilter)
            {
                if (oItem.Header.Equals(header, StringComparison.CurrentCultureIgnoreCase))
                    return true;
            }

            return false;
        }

        public Dictionary<string, object> GetDicFilter()
        {
            // This local shadows the field: the method builds and returns a new dictionary and
            // leaves the field untouched.
            Dictionary<string, object> m_dicFilters = new Dictionary<string, object>();

            foreach (GAlarmEventFilterItem oItem in EventsFilter)
            {
                // Example: items (A,"x"), (A,"y"), (B,"z") give {A:["x","y"], B:["z"]}. Duplicate
                // headers within a Type are kept twice, and a null Type makes the dictionary
                // lookup throw.
                List<object> targets = null;

                if (m_dicFilters.ContainsKey(oItem.Type))
                {
                    object o = m_dicFilters[oItem.Type];
                    targets = o as List<object>;
                }
                else
                {
                    targets = new List<object>();
                    m_dicFilters.Add(oItem.Type, targets);
                }

                if (targets != null)
                    targets.Add(oItem.Header);
            }

            return m_dicFilters;
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            if (m_dicFilters == null)
            {
                m_dicFilters = new Dictionary<string, object>();
            }

            // The field is replaced with the grouping of the deserialized list.
            m_dicFilters = GetDicFilter();
        }

        public string GetHTMLDicFilter(string ident)
        {
            Dictionary<string, object> dicFilter = GetDicFilter();
            // Each emitted line starts with ident. For {A:["x"]} and ident "  " the result is the
            // JSDictionary line, then "  var array = [];", "  array.push('x');" and "
            // dicFilter.Add('A', array);". An empty list yields only the first line.
            string text2 = ident + "var dicFilter = new JSDictionary();\n";
            foreach (KeyValuePair<string, object> o in dicFilter)
            {
                List<object> list = o.Value as List<object>;
                if (list != null)
                {
                    // Re-running "var array = [];" per Type binds a fresh array, so arrays already
                    // added to dicFilter keep their contents.
                    text2 = text2 + ident + "var array = [];\n";
                    foreach (object obj2 in list)
                    {
                        // Backslashes in headers become forward slashes before escaping, so "a\b"
                        // is emitted as 'a/b'; keys keep theirs and are escaped.
                        text2 = text2 + ident + "array.push('" + EscapeScriptString(obj2.ToString().Replace(@"\", "/")) + "');\n";
                    }
                    text2 = text2 + ident + "dicFilter.Add('" + EscapeScriptString(o.Key.ToString()) + "', array);\n";
                }
            }
            return text2;
        }

        private static string EscapeScriptString(string value)
        {
            // The backslash is doubled first so the backslashes inserted by later replacements are
            // not doubled again. Turning "<" into \x3C stops a value such as "</script>" from
            // ending an enclosing script element.
            return value.Replace(@"\", @"\\").Replace("'", @"\'").Replace("\"", "\\\"")
                        .Replace("\r", @"\r").Replace("\n", @"\n").Replace("<", @"\x3C");
        }

        #region INotifyPropertyChanged
        // Methods
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged == null)
                return;
            
            PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        
        public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            // Removes an earlier handler with the same method before adding, so repeated
            // registration leaves one copy.
            if (PropertyChanged != null)
                UnregisterOnPropertyChanged(handler);

            PropertyChanged += handler;
        }
        
        public void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (PropertyChanged == null)
                return;

            Delegate[] delegates = PropertyChanged.GetInvocationList();

            for (int i = 0; i < delegates.Length; i++)
            {
                Delegate @delegate = delegates[i];
                // Matches on Method only, ignoring Target: the same method bound to another
                // instance counts as a match and is removed. Only the first match is removed.
                if (@delegate.Method == handler.Method)
                {
                    PropertyChanged -= (PropertyChangedEventHandler)@delegate;
                    break;
                }
            }
        }

        // Event
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region INotifyPropertyChanging
        private void OnPropertyChanging(string propertyName)
        {
            if (PropertyChanging != null)
                PropertyChanging(this, new PropertyChangingEventArgs(propertyName));
        }

        /// <summary>
        /// Adds a handler to the PropertyChanging event.
        /// </summary>
        public void RegisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (PropertyChanging != null) 
                UnregisterOnPropertyChanging(handler);

            PropertyChanging += handler;
        }

        /// <summary>
        /// Removes a handler from the PropertyChanging event.
        /// </summary>
        public void UnregisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (PropertyChanging == null)
                return;

            Delegate[] delegates = PropertyChanging.GetInvocationList();
            for (int i = 0; i < delegates.Length; i++)
            {
                Delegate @delegate = delegates[i];
                // Same Method-only match as UnregisterOnPropertyChanged.
                if (@delegate.Method == handler.Method)
                {
                    // Delete
                    PropertyChanging -= (PropertyChangingEventHandler)@delegate;
                    break;
                }
            }
        }                             
                
        public event PropertyChangingEventHandler PropertyChanging;
        #endregion

        #region ICloneable
        public object Clone(Object obj)
        {
            GAlarmEventFilter stateBuffer;

            // Returns null when obj is not a GAlarmEventFilter. Returns an empty filter when obj's
            // list differs from this one, and clones this list only when the two are equal.
            if (!(obj is GAlarmEventFilter))
                return null;

            stateBuffer = new GAlarmEventFilter();

            if (!IsEventsFilterEqual(((GAlarmEventFilter)obj).EventsFilter))
                return stateBuffer;

            stateBuffer = (GAlarmEventFilter)Clone();

            return stateBuffer;
        }

        public object Clone()
        {
            // The constructor already gives the new object a wired empty collection. Assigning
            // another empty one on the next line compares equal (both counts are 0), so the setter
            // does nothing and the wired collection stays.
            GAlarmEventFilter returnObject = new GAlarmEventFilter();
            returnObject.EventsFilter = new PHIObservableCollectionWpf<GAlarmEventFilterItem>();

            // Items are cloned one by one; each Add goes through EventsFilter_OnCollectionChanged,
            // which hooks the clone's handlers. FilterAlarmType and IsCommonPropertyEqual are not
            // copied.
            foreach (GAlarmEventFilterItem eventsFilter in this.EventsFilter)
                returnObject.EventsFilter.Add(eventsFilter.Clone() as GAlarmEventFilterItem);

            return returnObject;
        }
        #endregion

        #region IDisposable
        public void Dispose()
        {
            // The shown class declares no finalizer.
            GC.SuppressFinalize(this);
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Makes a second Dispose a no-op.
            if (m_disposed)
                return;

            if (disposing)
            {
                // Unhooked first, so the Replace notifications caused by nulling slots below do
                // not come back to this object.
                EventsFilter.UnregisterOnCollectionChanged(EventsFilter_OnCollectionChanged);
                EventsFilter.UnregisterOnPropertyChanging(EventsFilter_OnCollectionChanging);

                for (int i = 0; i < EventsFilter.Count; i++)
                {
                    if (EventsFilter[i] == null)
                        continue;

                    EventsFilter[i].UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    EventsFilter[i].UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    EventsFilter[i].Dispose();
                    EventsFilter[i] = null;
                }

                EventsFilter.Clear();
                // After disposal EventsFilter returns null, so any member that walks the list
                // throws.
                m_eventsFilter = null;
            }

            m_disposed = true;
        }
        #endregion

        #region IComparable        
        public bool IsEventsFilterEqual(PHIObservableCollectionWpf<GAlarmEventFilterItem> oFilters)
        {
            // Order-sensitive: the same items in another order compare unequal. A null argument
            // throws when Count is read.
            if (oFilters.Count != EventsFilter.Count)
                return false;

            for (int i = 0; i < oFilters.Count; i++)
            {
                if (oFilters[i].CompareTo(EventsFilter[i]) != 0)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Returns only 0 (equal lists) or 1, never a negative value, so it works for equality
        /// tests but gives no ordering.
        /// </summary>
        public int CompareTo(Object obj)
        {
            GAlarmEventFilter alarmEvents;

            if (obj == null)
                return 1;

            alarmEvents = obj as GAlarmEventFilter;

            if (alarmEvents == null)
                return 1;

            if (alarmEvents.IsEventsFilterEqual(EventsFilter))
                return 0;

            return 1;
        }
        #endregion

        #region IProperty
        public void SetValue(object newValue, string propertyName)
        {
            GAlarmEventFilter value = newValue as GAlarmEventFilter;

            if (value == null)
                return;

            // Empty string, null and "EventsFilter" all copy the list; any other name, or a value
            // that is not a GAlarmEventFilter, changes nothing.
            switch (propertyName)
            {
                case "":
                case null:
                case "EventsFilter":
                    SetEventsFilter(value.EventsFilter);
                    break;
            }
        }

        [Browsable(false)]
        public virtual bool IsCommonPropertyEqual {
            get { return m_bCommonPropertyEqual; }
            set {
                if (m_bCommonPropertyEqual == value)
                    return;

                m_bCommonPropertyEqual = value;
                OnPropertyChanged("IsCommonPropertyEqual"); 
            }
        }
        #endregion

        #region ISimpleValidation
        public void CloneValidationEvents(object oTargetObject)
        {
        }

        public bool Validate(string text, ref List<MessageData> errors, string propertyName = "", string objectName = "",
                             string fileName = "", string filePath = "")
        {
            // No rule is checked; every input passes and errors is left unchanged.
            return true;
        }
        #endregion

        #region ICommonProperty
        public void UpdateTooltip()
        {
            // Raises a notification named "TooltipName" for listeners bound to that name.
            OnPropertyChanged("TooltipName");
        }
        #endregion

        #region IGraphicProperty
        [Browsable(false)]
        public bool HasError
        {
            // Always false, whatever the serialized m_bHasError holds.
            get { return false; }
        }
        #endregion
    }
}
