/*
 * Holds an ordered, serializable list of alarm filter items and re-raises their edits as change
 * notifications on the filter itself. Item and collection events are forwarded as
 * PropertyChanging/PropertyChanged under the names "EventsFilter" or "GAlarmEventFilterItem".
 * Edits to an item's ShowTextBlock property are never forwarded, and PropertyChanging is held back
 * while InUndoRedo is set; which handlers get attached depends on the flag given to
 * SetNotificationChanges. Matching is by case-insensitive header, and GetDicFilter groups headers
 * by item Type, feeding both the snapshot taken after deserialization and the JavaScript built by
 * GetHTMLDicFilter. Equality, CompareTo and Clone work item by item in list order; Dispose
 * detaches handlers and drops the list.
 */
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Graphics;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Printing;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Windows;
using System.Xml.Serialization;
using WPFHelpers;
using WPFHelpers.Collections;
using static System.Net.Mime.MediaTypeNames;

namespace Graphics.Objects.Properties
{
    /// <summary>
    /// Properties of an alarm filter element
    /// </summary>
    [DataContract(Name = "GAlarmEventFilter", Namespace = "Graphics.Objects.Properties")]
    public class GAlarmEventFilter : INotifyPropertyChanged, INotifyPropertyChanging, ICloneable, IDisposable, IComparable, IGraphicProperty, Kernel.Helpers.ICommonProperty, Kernel.Helpers.ITooltip
    {
        #region Fields
        /// <summary>
        /// The only serialized content besides the error flag; equality, cloning and every filter
        /// test read this list.
        /// </summary>
        [DataMember(Name = "EventsFilter")]
        PHIObservableCollectionWpf<GAlarmEventFilterItem> m_oEventsFilter;
        [DataMember(Name = "HasError")]
        protected bool m_bHasError = false;
        /// <summary>
        /// Snapshot of GetDicFilter set in the constructor and after deserialization; nothing in
        /// this class rebuilds it after later edits to the list.
        /// </summary>
        private Dictionary<string, object> m_dicFilter;
        /// <summary>
        /// Not a data member and not copied by Clone or compared by IsEventsFilterEqual, so it is
        /// lost on serialization and cloning.
        /// </summary>
        private AlarmTypes? m_eFilterAlarmType;
        /// <summary>
        /// While true, the PropertyChanging relays return early, but PropertyChanged is still
        /// raised.
        /// </summary>
        bool m_bInUndoRedo = false;
        PropertyChangedEventHandler m_PropertyChanged;
        PropertyChangingEventHandler m_PropertyChanging;
        private bool m_bDisposed = false;
        /// <summary>
        /// Set by SetNotificationChanges; when true, item and collection PropertyChanging events
        /// are not hooked, so only completed changes are relayed.
        /// </summary>
        bool m_bSubscribed = false;
        bool m_bIsCommonPropertyEqual = true;
        #endregion

        #region properties
        /// <summary>
        /// Displays/Gets the toolTip of the filterAlarm
        /// </summary>
        [Browsable(false)]
        public string TooltipAlarmFilter
        {
            // Returns null when tooltips are turned off in the project settings, so no tooltip is
            // shown.
            get { return ProjectSettingsHandler.ShowTooltip ? StringTable.PropertyGrid_Config_AlarmConfig_Filters : null; }
        }

        /// <summary>
        /// Display/Gets the Type of the alarm to filter
        /// </summary>
        public AlarmTypes? FilterAlarmType
        {
            get { return m_eFilterAlarmType; }
            // Raises only PropertyChanged, with no PropertyChanging beforehand, and only when the
            // value really differs.
            set { if (m_eFilterAlarmType != value) { m_eFilterAlarmType = value; NotifyPropertyChanged("FilterAlarmType"); } }
        }
        /// <summary>
        /// Displays/Gets the collection of filtered items
        /// </summary>
        public PHIObservableCollectionWpf<GAlarmEventFilterItem> EventsFilter
        {
            get { return m_oEventsFilter; }
            // Replaces the collection reference only when the new list differs item by item; an
            // empty list assigned over an empty one is ignored. Handlers are not moved to the new
            // collection here, unlike SetEventsFilter, which keeps the existing instance.
            set
            {
                if (!IsEventsFilterEqual(value))
                {
                    if (!InUndoRedo) NotifyPropertyChanging("EventsFilter");
                    m_oEventsFilter = value; 
                    NotifyPropertyChanged("EventsFilter");
                }
            }
        }
        /// <summary>
        /// SetsEvents Filters
        /// </summary>
        /// <param name="filters"></param>
        public void SetEventsFilter(PHIObservableCollectionWpf<GAlarmEventFilterItem> filters)
        {
            // Copies the given items into the existing collection instead of swapping it, so the
            // handlers already hooked on the collection stay in place; items are then
            // re-registered, and RegisterOnPropertyChanged drops duplicates.
            if (!IsEventsFilterEqual(filters))
            {
                if (!InUndoRedo) NotifyPropertyChanging("EventsFilter");
                EventsFilter.SetCollection(filters);
                foreach (GAlarmEventFilterItem item in m_oEventsFilter)
                {
                    item.RegisterOnPropertyChanged(ProcessPropertyChanged);
                    if (!m_bSubscribed) item.RegisterOnPropertyChanging(ProcessPropertyChanging);
                }
                NotifyPropertyChanged("EventsFilter");
            }
        }
        /// <summary>
        /// Redirects notify of the filter event
        /// </summary>
        /// <param name="o"></param>
        /// <param name="e"></param>
        private void OnEventsFilterPropertyChanging(object o, PropertyChangingEventArgs e)
        {
            // Relays the collection's pending change as a pending change of EventsFilter, except
            // during undo/redo.
            if (InUndoRedo) return;
            NotifyPropertyChanging("EventsFilter");
        }
        /// <summary>
        /// notify of a new added filter item
        /// </summary>
        /// <param name="o"></param>
        /// <param name="e"></param>
        private void OnEventsFilterPropertyChanged(object o, NotifyCollectionChangedEventArgs e)
        {
            GAlarmEventFilterItem oFilterItem;
            // PropertyChanged is raised for every collection action; only for Add is the first new
            // item then hooked, and any further items in the same event are not.
            NotifyPropertyChanged("EventsFilter");
            if (e.Action == NotifyCollectionChangedAction.Add && e.NewItems.Count > 0)
            {
                oFilterItem = e.NewItems[0] as GAlarmEventFilterItem;
                if (oFilterItem == null) return;
                oFilterItem.RegisterOnPropertyChanged(ProcessPropertyChanged);
                if (!m_bSubscribed) oFilterItem.RegisterOnPropertyChanging(ProcessPropertyChanging);
            }
        }
        /// <summary>
        /// Sets the InUndoRedo property
        /// </summary>
        public bool InUndoRedo
        {
            get { return m_bInUndoRedo; }
            set 
            { 
                // The flag is pushed to every current item so that their own PropertyChanging
                // relays are silenced too; items added later keep whatever flag they had.
                m_bInUndoRedo = value;
                using (IEnumerator<GAlarmEventFilterItem> enumerator = EventsFilter.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                        enumerator.Current.InUndoRedo = value;
                }
            }
        }
        /// <summary>
        /// Stores the initial events filter (would be used for webserver)
        /// </summary>
        public Dictionary<string, object> InitialEventsFilter
        {
            // Read-only view of the snapshot kept in m_dicFilter.
            get { return m_dicFilter; }
        }
        /// <summary>
        /// Tests whether an event group passes the filter (an empty filter lets every group pass)
        /// </summary>
        /// <param name="group"></param>
        /// <returns></returns>
        public bool AddEvent(string group)
        {
            // Example: with items headed "Fire" and "Smoke", group "FIRE" returns true and
            // "Intrusion" returns false; with no items, any group returns true.
            if (EventsFilter.Count != 0)
            {
                using (IEnumerator<GAlarmEventFilterItem> enumerator = EventsFilter.GetEnumerator())
                    while (enumerator.MoveNext())
                        if (enumerator.Current.Header.Equals(group, StringComparison.CurrentCultureIgnoreCase))
                            return true;
                return false;
            }
            return true;
        }
        /// <summary>
        /// Sets events notification
        /// </summary>
        public void SetNotificationChange()
        {
            // Unlike SetNotificationChanges, hooks item PropertyChanging regardless of
            // m_bSubscribed and uses the child-level handlers that report "GAlarmEventFilterItem".
            EventsFilter.RegisterOnPropertyChanging(OnEventsFilterChildPropertyChanging);
            using (IEnumerator<GAlarmEventFilterItem> enumerator = EventsFilter.GetEnumerator())
                while (enumerator.MoveNext())
                {
                    GAlarmEventFilterItem item = enumerator.Current;
                    item.RegisterOnPropertyChanged(ProcessPropertyChanged);
                    item.RegisterOnPropertyChanging(ProcessPropertyChanging);
                }
            EventsFilter.RegisterOnCollectionChanged(OnEventsFilterItemsChanged);
        }

        /// <summary>
        /// Starts with an empty list and an empty snapshot, and hooks relays with PropertyChanging
        /// enabled.
        /// </summary>
        public GAlarmEventFilter()
        {
            m_oEventsFilter = new PHIObservableCollectionWpf<GAlarmEventFilterItem>();
            m_dicFilter = new Dictionary<string, object>();
            SetNotificationChanges(false);
        }
        /// <summary>
        /// Sets filters notification
        /// </summary>
        /// <param name="subscribed">true: pending updates of the filter items are not notified</param>
        public void SetNotificationChanges(bool subscribed)
        {
            // Collection PropertyChanging is hooked only when not subscribed; CollectionChanged
            // and item PropertyChanged are hooked in both modes.
            m_bSubscribed = subscribed;
            if (!m_bSubscribed) m_oEventsFilter.RegisterOnPropertyChanging(OnEventsFilterPropertyChanging);
            m_oEventsFilter.RegisterOnCollectionChanged(OnEventsFilterPropertyChanged);
            foreach(GAlarmEventFilterItem item in m_oEventsFilter)
            {
                item.RegisterOnPropertyChanged(ProcessPropertyChanged);
                if(!m_bSubscribed) item.RegisterOnPropertyChanging(ProcessPropertyChanging);
            }
        }
        /// <summary>
        /// notifica element model if a filter item is updated
        /// </summary>
        /// <param name="o"></param>
        /// <param name="e"></param>
        private void OnEventsFilterItemsChanged(object o, NotifyCollectionChangedEventArgs e)
        {
            // Every item of an Add is hooked, null entries skipped; PropertyChanged is raised for
            // any action, including Remove and Reset.
            if (e.Action == NotifyCollectionChangedAction.Add)
                if (e.NewItems.Count > 0)
                    foreach (GAlarmEventFilterItem item in e.NewItems)
                    {
                        if (item == null) continue;
                        item.RegisterOnPropertyChanged(ProcessPropertyChanged);
                        if (!m_bSubscribed) item.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    }
            NotifyPropertyChanged("GAlarmEventFilterItem");
        }
        /// <summary>
        /// Notifies of a change for a given filter item
        /// </summary>
        /// <param name="o"></param>
        /// <param name="e"></param>
        private void OnEventsFilterChildPropertyChanging(object o, PropertyChangingEventArgs e)
        {
            // Pending change of the collection reported as a pending item change, except during
            // undo/redo.
            if (InUndoRedo) return;
            NotifyPropertyChanging("GAlarmEventFilterItem");
        }
        /// <summary>
        /// Modified only display property
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="e"></param>
        protected void ProcessPropertyChanged(object obj, PropertyChangedEventArgs e)
        {
            // ShowTextBlock is treated as display-only, so toggling it does not mark the filter as
            // changed.
            if (e.PropertyName == "ShowTextBlock") return;
            NotifyPropertyChanged("GAlarmEventFilterItem");
        }
        /// <summary>
        /// Modified only display property
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="e"></param>
        protected void ProcessPropertyChanging(object obj, PropertyChangingEventArgs e)
        {
            // Same rule as ProcessPropertyChanged, applied to the pending-change event.
            if (e.PropertyName != "ShowTextBlock") 
                NotifyPropertyChanging("GAlarmEventFilterItem");
        }
        /// <summary>
        /// Tests filter items existance
        /// </summary>
        /// <param name="header"></param>
        /// <returns></returns>
        public bool ContainsItem(string header)
        {
            // Same case-insensitive match as AddEvent, but an empty list returns false here.
            using (IEnumerator<GAlarmEventFilterItem> enumerator = EventsFilter.GetEnumerator())
                while (enumerator.MoveNext())
                    if (enumerator.Current.Header.Equals(header, StringComparison.CurrentCultureIgnoreCase))
                        return true;
            return false;
        }
        /// <summary>
        /// Gets filter item dictionnary
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, object> GetDicFilter()
        {
            // Groups headers under their item Type, keeping list order and duplicates. Example:
            // (Zone, A), (Zone, B), (Area, C) gives {"Zone": [A, B], "Area": [C]}. A null Type
            // makes the Dictionary lookup throw ArgumentNullException.
            Dictionary<string, object> dicFilter = new Dictionary<string, object>();
            foreach (GAlarmEventFilterItem filterItem in EventsFilter)
            {
                List<object> itemCollection = null;
                if (dicFilter.ContainsKey(filterItem.Type))
                    itemCollection = dicFilter[filterItem.Type] as List<object>;
                else {
                    itemCollection = new List<object>();
                    dicFilter.Add(filterItem.Type, itemCollection);
                }
                if (itemCollection != null)
                    itemCollection.Add(filterItem.Header);
            }
            return dicFilter;
        }
        /// <summary>
        /// Effectives remoteweb creation process completion
        /// </summary>
        /// <param name="ctx"></param>
        [OnDeserialized]
        void OnDeserializedMethod(StreamingContext ctx)
        {
            // DataContractSerializer does not run the constructor, so the snapshot field would
            // otherwise stay null; it is rebuilt from the deserialized items.
            m_dicFilter = GetDicFilter();
            if (m_dicFilter == null) m_dicFilter = new Dictionary<string, object>();
        }

        /// <summary>
        /// Emits JavaScript that rebuilds the type-to-headers map, each line prefixed with ident.
        /// Example: ident "  " and {"Zone": ["A\B"]} give "  var dicFilter = new JSDictionary();\n
        /// var array = [];\n  array.push('A/B');\n  dicFilter.Add('Zone', array);\n". Redeclaring
        /// array with var for each type is valid JavaScript.
        /// </summary>
        public string GetHTMLDicFilter(string ident)
        {
            Dictionary<string, object> dicFilter = GetDicFilter();
            string oString = ident + "var dicFilter = new JSDictionary();\n";
            foreach (KeyValuePair<string, object> filterTypeItem in dicFilter)
            {
                oString += ident + "var array = [];\n";
                List<object> filterItems = filterTypeItem.Value as List<object>;
                if (filterItems != null)
                {
                    // Backslashes in headers become slashes before escaping, so only keys can
                    // carry escaped backslashes into the output.
                    foreach(object value in filterItems)
                        oString += ident + "array.push('" + EscapeJsString((value.ToString()).Replace(@"\","/")) + "');\n";
                    oString += ident + "dicFilter.Add('" + EscapeJsString(filterTypeItem.Key) + "', array);\n";
                }
            }
            return oString;
        }
        /// <summary>
        /// Escapes text for use inside a single-quoted JavaScript string literal
        /// </summary>
        private static string EscapeJsString(string text)
        {
            // Backslashes are doubled first so the backslashes added by the later replacements are
            // not doubled again. Example: it's becomes it\'s. U+2028 and U+2029 are escaped
            // because they act as line terminators inside JavaScript string literals.
            return text.Replace("\\", "\\\\").Replace("'", "\\'").Replace("\r", "\\r").Replace("\n", "\\n").Replace("\u2028", "\\u2028").Replace("\u2029", "\\u2029");
        }
        #region public methods

        #region property changement (INotifyPropertyChanged)

        /// <summary>
        /// INotifyPropertyChanged is used to update the IHM
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            // Lock-free subscription: the combined delegate is stored only if the field still
            // holds the value read, otherwise the loop rereads and retries, so concurrent adds are
            // not lost.
            add
            {
                PropertyChangedEventHandler uiHandler, prevUiHandler, newUiHandler;
                do
                {
                    uiHandler = m_PropertyChanged;
                    newUiHandler = (PropertyChangedEventHandler)Delegate.Combine(uiHandler, value);
                    prevUiHandler = System.Threading.Interlocked.CompareExchange(ref m_PropertyChanged, newUiHandler, uiHandler);
                } while (prevUiHandler != uiHandler);
            }
            // Same compare-and-swap retry as add, using Delegate.Remove.
            remove
            {
                PropertyChangedEventHandler uiHandler, prevUiHandler, newUiHandler;
                do
                {
                    uiHandler = m_PropertyChanged;
                    newUiHandler = (PropertyChangedEventHandler)Delegate.Remove(uiHandler, value);
                    prevUiHandler = System.Threading.Interlocked.CompareExchange(ref m_PropertyChanged, newUiHandler, uiHandler);
                } while (prevUiHandler != uiHandler);
            }
        }
        /// <summary>
        /// Notifies of property changes
        /// </summary>
        /// <param name="propertyName"></param>
        void NotifyPropertyChanged(string propertyName)
        {
            // Raised synchronously on the calling thread, with this filter as sender.
            if (m_PropertyChanged != null) 
                m_PropertyChanged(this, new PropertyChangedEventArgs(propertyName)); 
        }

        /// <summary>
        /// Registers a property changement event handler
        /// </summary>
        /// <param name="handler"></param>
        public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            // After adding, every delegate with the same method is removed and one is added back,
            // so repeated registration leaves exactly one copy. Matching is by method alone, so a
            // delegate of that method bound to another target is removed as well.
            PropertyChanged += handler;
            if (m_PropertyChanged != null)
            {
                UnregisterOnPropertyChanged(handler);
                PropertyChanged += handler;
            }
        }
        /// <summary>
        /// Unsubscribes a property changement event
        /// </summary>
        /// <param name="handler"></param>
        public void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            // Walks a copy of the invocation list, so removing entries during the loop does not
            // disturb the iteration.
            if (m_PropertyChanged == null) return;
            Delegate[] oDelArray = m_PropertyChanged.GetInvocationList();
            for (int i = 0; i < oDelArray.Length; i++)
            {
                Delegate oDel = oDelArray[i];
                if (oDel.Method == handler.Method)
                    PropertyChanged -= (PropertyChangedEventHandler)oDel;
            }
        }

        #endregion with IChangePropertyNotification

        #region update notification (INotifyPropertyChanging)

        /// <summary>
        /// Notifies a pending update
        /// </summary>
        public event PropertyChangingEventHandler PropertyChanging
        {
            add
            {
                PropertyChangingEventHandler uiHandler, prevUiHandler, newUiHandler;
                do
                {
                    uiHandler = m_PropertyChanging;
                    newUiHandler = (PropertyChangingEventHandler)Delegate.Combine(uiHandler, value);
                    prevUiHandler = System.Threading.Interlocked.CompareExchange(ref m_PropertyChanging, newUiHandler, uiHandler);
                } while (prevUiHandler != uiHandler);
            }
            remove
            {
                PropertyChangingEventHandler uiHandler, prevUiHandler, newUiHandler;
                do
                {
                    uiHandler = m_PropertyChanging;
                    newUiHandler = (PropertyChangingEventHandler)Delegate.Remove(uiHandler, value);
                    prevUiHandler = System.Threading.Interlocked.CompareExchange(ref m_PropertyChanging, newUiHandler, uiHandler);
                } while (prevUiHandler != uiHandler);
            }
        }
        /// <summary>
        /// Notifies of a pending update
        /// </summary>
        /// <param name="propertyName"></param>
        void NotifyPropertyChanging(string propertyName)
        {
            if (m_PropertyChanging != null) m_PropertyChanging(this, new PropertyChangingEventArgs(propertyName)); 
        }
        /// <summary>
        /// Registers a notification event
        /// </summary>
        /// <param name="handler"></param>
        public void RegisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            // Same single-copy registration as RegisterOnPropertyChanged, for the pending-change
            // event.
            PropertyChanging += handler;
            if (m_PropertyChanging != null)
            {
                UnregisterOnPropertyChanging(handler);
                PropertyChanging += handler;
            }
        }
        /// <summary>
        /// Unsubscribes a notification event
        /// </summary>
        /// <param name="handler"></param>
        public void UnregisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            // Same method-based removal as UnregisterOnPropertyChanged.
            if (m_PropertyChanging == null) return;
            Delegate[] oDelArray = m_PropertyChanging.GetInvocationList();
            for (int i = 0; i < oDelArray.Length; i++)
            {
                Delegate oDel = oDelArray[i];
                if (oDel.Method == handler.Method)
                    PropertyChanging -= (PropertyChangingEventHandler)oDel;
            }
        }
        #endregion with IChangeUndoableProperty
        /// <summary>
        /// Clones the filter when the given object holds the same filter, otherwise returns an empty filter
        /// </summary>
        /// <param name="obj">object to copy value from</param>
        /// <returns>Copy of the object</returns>
        public object Clone(object obj)
        {
            // Returns null for a non-filter argument, an empty new filter when the item lists
            // differ, and a full copy of this filter only when they are equal in order.
            GAlarmEventFilter oFilter;
            if (!(obj is GAlarmEventFilter)) return null;
            oFilter = new GAlarmEventFilter();
            if (IsEventsFilterEqual(((GAlarmEventFilter)obj).EventsFilter))
                oFilter = (GAlarmEventFilter)Clone();
            return oFilter;
        }
        /// <summary>
        /// Clones a filter object
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            GAlarmEventFilterItem oFilterItem;
            GAlarmEventFilter clone = new GAlarmEventFilter();
            // The constructor's list is already empty, so this setter sees equal lists and keeps
            // it; items added below go through its CollectionChanged hook. Only the items are
            // copied.
            clone.EventsFilter = new PHIObservableCollectionWpf<GAlarmEventFilterItem>();

            using (IEnumerator<GAlarmEventFilterItem> enumerator = EventsFilter.GetEnumerator())
                while(enumerator.MoveNext())
                {
                    oFilterItem = enumerator.Current;
                    clone.EventsFilter.Add(oFilterItem.Clone() as GAlarmEventFilterItem);
                }
            return clone;
        }
        /// <summary>
        /// Deletes filter ressources
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        #region protected methods
        /// <summary>
        /// Handlers are detached before the list is changed, so nulling and clearing slots raise no
        /// relayed events. Repeat calls do nothing; afterwards EventsFilter is null and members
        /// that read it would throw.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (m_bDisposed) return;

            if (disposing)
            {
                m_oEventsFilter.UnregisterOnCollectionChanged(OnEventsFilterPropertyChanged);
                m_oEventsFilter.UnregisterOnPropertyChanging(OnEventsFilterPropertyChanging);
                int nCpt = 0;
                while (nCpt < m_oEventsFilter.Count)
                {
                    if (m_oEventsFilter[nCpt] != null)
                    {
                        m_oEventsFilter[nCpt].UnregisterOnPropertyChanged(ProcessPropertyChanged);
                        m_oEventsFilter[nCpt].UnregisterOnPropertyChanging(ProcessPropertyChanging);
                        m_oEventsFilter[nCpt].Dispose();
                        // Each disposed item is also removed from its slot before the final Clear.
                        m_oEventsFilter[nCpt] = null;
                    }
                    nCpt++;
                }
                m_oEventsFilter.Clear();
                m_oEventsFilter = null;
            }
            m_bDisposed = true;
        }
        #endregion

        /// <summary>
        /// Lists match only with the same count and each pair at the same index comparing as 0, so
        /// [A, B] and [B, A] differ.
        /// </summary>
        public bool IsEventsFilterEqual(PHIObservableCollectionWpf<GAlarmEventFilterItem> oFilters)
        {
            if (oFilters.Count != EventsFilter.Count) return false;
            for (int nCpt = 0; nCpt < oFilters.Count; nCpt++)
                if (oFilters[nCpt].CompareTo(EventsFilter[nCpt]) != 0) return false;
            return true;
        }
        /// <summary>
        /// Returns 0 for a filter with an equal item list and 1 in every other case, including
        /// null; it never returns a negative value, so it gives no sort order.
        /// </summary>
        public int CompareTo(object obj)
        {
            GAlarmEventFilter oFilter = obj as GAlarmEventFilter;
            if (oFilter == null) return 1;
            if (oFilter.IsEventsFilterEqual(EventsFilter)) return 0;
            return 1;
        }
        #endregion
        #region Comparaisons

        /// <summary>
        /// Standard setter
        /// </summary>
        /// <param name="newValue"></param>
        /// <param name="propertyName"></param>
        public void SetValue(object newValue, string propertyName)
        {
            // Values that are not filters are ignored, and only the names "EventsFilter", empty or
            // null lead to an update.
            GAlarmEventFilter oAlarmsFilter = newValue as GAlarmEventFilter;
            if (oAlarmsFilter == null) return;
            if (propertyName == "EventsFilter") SetEventsFilter(oAlarmsFilter.EventsFilter);
            else if (string.IsNullOrEmpty(propertyName)) SetEventsFilter(oAlarmsFilter.EventsFilter);
        }

        #endregion
        #region ICommonProperty
        [Browsable(false)]
        public virtual bool IsCommonPropertyEqual 
        {
            get { return m_bIsCommonPropertyEqual; }
            set
            {
                // Raises PropertyChanged only when the flag actually flips.
                if (m_bIsCommonPropertyEqual != value)
                {
                    m_bIsCommonPropertyEqual = value;
                    NotifyPropertyChanged("IsCommonPropertyEqual");
                }
            }
        }
        /// <summary>
        /// Does nothing
        /// </summary>
        /// <param name="oTargetObject"></param>
		public void CloneValidationEvents(object oTargetObject)
        {
            // Filters have no validation events to copy.
            return;
        }
        /// <summary>
        /// always true
        /// </summary>
        /// <param name="text"></param>
        /// <param name="errors"></param>
        /// <param name="propertyName"></param>
        /// <param name="objectName"></param>
        /// <param name="fileName"></param>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public bool Validate(string text, ref List<Kernel.Messages.MessageData> errors, string propertyName = "", string objectName = "", string fileName = "", string filePath = "")
        {
            // Nothing is checked and errors is left untouched.
            return true;
        }
        #endregion
        #region ITooltip
        /// <summary>
        /// Notifies a tooltip update
        /// </summary>
        public void UpdateTooltip()
        {
            // Raised under the name "TooltipName", which binders of the tooltip must listen for.
            NotifyPropertyChanged("TooltipName");
        }
        #endregion
        #region HasError
        /// <summary>
        /// Always false
        /// </summary>
        [Browsable(false)]
        public bool HasError
        {
            // Ignores the serialized m_bHasError value.
            get { return false; }
        }
        #endregion
    }
}
