/*
 * Keeps a serializable, editable list of alarm items and turns every change to that list, or to
 * any item in it, into "Items" PropertyChanging and PropertyChanged notifications for subscribers
 * such as an undo/redo mechanism. Collection changes go through OnItemsCollectionChanged, which
 * hooks the new item and calls UpdateTags to rebuild allTags, a copy grouped by tag type and
 * sorted by name. UpdateItems takes the other direction: it copies per-item "all selected" values
 * into each threshold flag and then puts the resulting list back into Items. Screen tags are
 * obtained on demand through the getScreenTag delegate, cached in screenTagDictionary and handed
 * to each item as a name-to-type map. The notificationChanged flag, set by SetNotificationChanges,
 * decides whether PropertyChanging handlers are attached, and Dispose detaches the handlers and
 * clears the list.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Threading;
using System.Windows;
using WPFHelpers.Collections;

namespace Graphics.Objects.Properties
{
    /// <summary>
    /// Represents an <see cref="IGraphicProperty"/> that contains a collection of alarm tags with associated 
    /// configuration settings and allows for dynamic tag management in a graphical interface.
    /// </summary>
    /// <remarks>The <see cref="GAlarmTagEdit"/> class provides capabilities to manipulate alarm tags,
    /// including adding, editing, and removing tags as well as managing selection state and notification events for
    /// dynamic updates based on user interactions. Each <see cref="GAlarmItem"/> within the collection is tied to a
    /// specific alarm tag and its configuration settings, which define behavior and thresholds.</remarks>
    [DataContract(Name = "GAlarmTagEdit", Namespace = "Graphics.Objects.Properties")]
    public partial class GAlarmTagEdit : INotifyPropertyChanged, INotifyPropertyChanging, ICloneable, IComparable, IGraphicProperty, Kernel.Helpers.ICommonProperty, IDisposable, Kernel.Helpers.ITooltip
    {
        #region Fields
        /// <summary>
        /// The only field marked for data contract serialization; its collection events feed
        /// OnItemsCollectionChanged.
        /// </summary>
        [DataMember(Name = "Items")]
        private PHIObservableCollectionWpf<GAlarmItem> items = new PHIObservableCollectionWpf<GAlarmItem>();

        /// <summary>
        /// Filled by OnDeserialized with a new list over the deserialized items, so adding or
        /// removing items later does not change which items it holds.
        /// </summary>
        private List<GAlarmItem> initialTags = new List<GAlarmItem>();
        /// <summary>
        /// When false, PropertyChanging handlers are attached to the items and the collection as
        /// well as PropertyChanged; when true, only PropertyChanged handlers are attached.
        /// </summary>
        private bool notificationChanged = false;
        bool inUndoRedo = false;
        /// <summary>
        /// Holds the same item references as items, grouped by type and name-sorted by UpdateTags;
        /// it can be null, since data contract deserialization skips field initializers.
        /// </summary>
        private PHIObservableCollectionWpf<GAlarmItem> allTags = new PHIObservableCollectionWpf<GAlarmItem>();

        private GAlarmItem selectedItem;
        private int selectedIndex;
        private ScreenTags getScreenTagHandler;
        DictionaryOfScreenTags screenTagDictionary;
        private Visibility IsVisible_Data;
        Boolean compoundDo;
        private PropertyChangedEventHandler propertyChanged;
        private PropertyChangingEventHandler propertyChanging;
        bool isCommonPropertyEqual = true;
        private bool disposed;

        //**********TOOLTIP
        [Browsable(false)]
        public string TooltipAlarmTagConfig
        {
            get
            {
                // Returns null when tooltips are turned off in project settings, so no tooltip
                // text is shown.
                if (!ConfigSuite.ProjectSettings.ProjectSettingsHandler.ShowTooltip)
                    return null;
                else
                    return ConfigSuite.Internationalization.StringTable.PropertyGrid_Config_AlarmConfig_TagConfig;
            }
        }
        //******************************

        #endregion Fields

        #region Properties
        /// <summary>
        /// Gets or sets a value indicating whether the instance is currently processing an undo or redo operation.
        /// </summary>
        /// <remarks>Set this property to synchronize the undo/redo state across the object and its
        /// child items. When set to <see langword="true"/>, all child items in the collection are also marked as
        /// undergoing an undo or redo operation.</remarks>
        public bool InUndoRedo
        {
            get
            {
                return this.inUndoRedo;
            }
            set
            {
                this.inUndoRedo = value;

                // The flag is pushed down to every item currently in Items, so items added
                // afterwards keep their own value.
                foreach (GAlarmItem alarm in this.Items)
                    alarm.InUndoRedo = this.inUndoRedo;
            }

        }

        /// <summary>
        /// Initializes the class.
        /// </summary>
        public GAlarmTagEdit()
        {
            // The list is still empty here, so the effect is to attach the collection-level
            // handlers and to leave the flag false, which means PropertyChanging is relayed too.
            SetNotificationChanges(false);
        }

        /// <summary>
        /// Sets the notification changes.
        /// </summary>
        public void SetNotificationChanges(bool subscribed)
        {
            // Stored first because the checks below, and later registrations in other methods,
            // read this flag.
            this.notificationChanged = subscribed;

            foreach (var item in this.items)
            {
                // PropertyChanged is always hooked; PropertyChanging is hooked only when the flag
                // is false.
                item.RegisterOnPropertyChanged(OnItemsPropertyChanged);

                if (!this.notificationChanged)
                    item.RegisterOnPropertyChanging(OnItemsPropertyChanging);
            }

            if (!this.notificationChanged)
                this.items.RegisterOnPropertyChanging(OnItemsPropertyChanging);
            this.items.RegisterOnCollectionChanged(OnItemsCollectionChanged);
        }

        /// <summary>
        /// Sets the items notification changes used in the undo/redo mechanism.
        /// </summary>
        /// <param name="item">The alarm item to be handled.</param>
        public void SetItemsNotificationChanges(GAlarmItem item = null)
        {
            // With an item, only that item is hooked and the method returns; with null, every
            // current item is hooked.
            if (item != null)
            {
                item.RegisterOnPropertyChanged(OnItemsPropertyChanged);

                if (!this.notificationChanged)
                    item.RegisterOnPropertyChanging(OnItemsPropertyChanging);
                return;
            }

            foreach (var item1 in this.items)
            {
                item1.RegisterOnPropertyChanged(OnItemsPropertyChanged);

                if (!this.notificationChanged)
                    item1.RegisterOnPropertyChanging(OnItemsPropertyChanging);
            }
        }

        private void OnItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // "Items" is raised for every kind of collection change before the new item is hooked.
            SetChanged("Items");

            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                // Handlers are attached to NewItems[0] only, and an entry that is not a GAlarmItem
                // is skipped by the as-cast.
                if (e.NewItems.Count > 0)
                {
                    GAlarmItem alarm = e.NewItems[0] as GAlarmItem;

                    if (alarm != null)
                    {
                        alarm.RegisterOnPropertyChanged(OnItemsPropertyChanged);
                        if (!this.notificationChanged)
                            alarm.RegisterOnPropertyChanging(OnItemsPropertyChanging);
                    }
                }
            }

            // The sorted copy is rebuilt and "AllTags" is raised after every action, including
            // Remove and Reset.
            UpdateTags();
        }

        private void OnItemsPropertyChanging(object sender, PropertyChangingEventArgs e)
        {
            // Any item that is about to change is reported as the whole list changing.
            SetChanging("Items");
        }

        private void OnItemsPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Changes to ShowTagPicker do not mark the list as changed, so opening or closing the
            // picker is not recorded.
            if (e.PropertyName != "ShowTagPicker")
                SetChanged("Items");
        }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>
        /// The value.
        /// </value>
        public PHIObservableCollectionWpf<GAlarmItem> Items
        {
            get
            {
                return this.items;
            }
            set
            {
                // Assigning a list that matches element by element under CompareTo does nothing
                // and raises no events.
                if (this.CompareItems(value))
                    return;

                // During undo/redo only PropertyChanging is suppressed; PropertyChanged below is
                // still raised.
                if(!InUndoRedo)
                    this.SetChanging("Items");

                this.items = value;
                // Only the collection handler is attached to the new instance; its items are
                // hooked separately, for example by the loop at the end of UpdateItems.
                this.items.RegisterOnCollectionChanged(OnItemsCollectionChanged);
                this.SetChanged("Items");
            }
        }

        /// <summary>
        /// Gets the backup of the tags.
        /// </summary>
        /// <value>
        /// All tags.
        /// </value>
        public PHIObservableCollectionWpf<GAlarmItem> AllTags
        {
            get
            {
                // Rebuilt lazily without raising "AllTags", so reading the property does not
                // itself produce a change notification.
                if (this.allTags == null || this.allTags.Count == 0)
                    this.UpdateTags(setchanged:false);
                
                return this.allTags;
            }
            set
            {
                this.allTags = value;
                this.SetChanged("AllTags");
            }
        }

        /// <summary>
        /// Updates the tags.
        /// </summary>
        public void UpdateTags(bool setchanged = true)
        {
            // A temporary copy is passed to Sort because Sort removes every element it places from
            // its argument, which would otherwise empty Items.
            PHIObservableCollectionWpf<GAlarmItem> alarmTags = new PHIObservableCollectionWpf<GAlarmItem>();

            foreach (var item in this.Items)
            {
                alarmTags.Add(item);
            }

            alarmTags = this.Sort(alarmTags);

            // Assigned to the field directly, not through the setter, so "AllTags" is raised only
            // when setchanged is true.
            this.allTags = alarmTags;

            if (setchanged)
                SetChanged("AllTags");
        }

        /// <summary>
        /// Updates the items.
        /// </summary>
        public void UpdateItems(PHIObservableCollectionWpf<GAlarmItem> actualTags = null)
        {
            PHIObservableCollectionWpf<GAlarmItem> items = new PHIObservableCollectionWpf<GAlarmItem>();

            // CompoundDo is raised around the per-item edits only when it was not already set, so
            // a caller that already opened a compound step keeps control of the flag.
            bool oldCompoundDo = this.CompoundDo;
            if (!oldCompoundDo)
                this.CompoundDo = true;

            // Built once from the cached screenTagDictionary without calling the delegate, and the
            // same dictionary instance is shared by every item.
            Dictionary<string, string> dic = ConvertScreenTagDic();
            // With no argument, AllTags is the source, which may first be rebuilt from Items.
            foreach (var item in actualTags == null? this.AllTags : actualTags)
            {
                item.ScreenTagDic = dic;

                // When AllSelectedAux holds a value, it is copied into every flag for the item's
                // type and then cleared. For example, with a value of true on a numeric item, Hi,
                // HiHi, Lo, LoLo, Deviation, Freeze, WatchDog and Enumeration all become true. An
                // item that is neither numeric nor boolean only has the value cleared.
                if (item.AllSelectedAux.HasValue)
                {
                    if (item.IsNumeric)
                    {
                        item.Hi = item.AllSelectedAux;
                        item.HiHi = item.AllSelectedAux;
                        item.Lo = item.AllSelectedAux;
                        item.LoLo = item.AllSelectedAux;
                        item.Deviation = item.AllSelectedAux;
                        item.Freeze = item.AllSelectedAux;
                        item.WatchDog = item.AllSelectedAux;
                        item.Enumeration = item.AllSelectedAux;
                    }
                    else if (item.IsBool)
                    {
                        item.True = item.AllSelectedAux;
                        item.False = item.AllSelectedAux;
                    }

                    item.AllSelectedAux = null;
                }

                items.Add(item);
            }

            // CompoundDo is reset before the list is swapped, so the Items notifications below are
            // raised with the flag back at its earlier value.
            if (!oldCompoundDo)
                this.CompoundDo = false;

            // If the new list matches the current one under CompareItems, the setter leaves the
            // old instance in place and the loop below runs over that instance.
            this.Items = items;

            foreach(var item in this.Items)
            {
                item.RegisterOnPropertyChanged(OnItemsPropertyChanged);

                if (!this.notificationChanged)
                    item.RegisterOnPropertyChanging(OnItemsPropertyChanging);

                // Handlers are attached again to each item in the final list, and each item raises
                // its own "all selected" change.
                item.SetChangedAllSelected();
            }
        }

        /// <summary>
        /// Sorts the tags according to their type.
        /// </summary>
        public PHIObservableCollectionWpf<GAlarmItem> Sort(PHIObservableCollectionWpf<GAlarmItem> toSort)
        {
            // Groups items by TagType into Boolean, Float, Integer and everything else, sorts each
            // group's names with the default string comparer, then moves items from toSort into
            // the result group by group. For example, [Float "b", Boolean "z", Float "a"] gives z,
            // a, b, and toSort ends up empty.
            PHIObservableCollectionWpf<GAlarmItem> sorted = new PHIObservableCollectionWpf<GAlarmItem>();
            Dictionary<string, List<String>> dic = new Dictionary<string, List<string>>();

            List<String> Boolean = new List<String>();
            List<String> Float = new List<string>();
            List<String> Integer = new List<string>();
            List<String> other = new List<string>();
            foreach (var item in toSort)
            {
                if (item.TagType == "Boolean")
                    Boolean.Add(item.TagName);
                else if (item.TagType == "Float")
                    Float.Add(item.TagName);
                else if (item.TagType == "Integer")
                    Integer.Add(item.TagName);
                else
                    other.Add(item.TagName);

            }

            Boolean.Sort();
            Float.Sort();
            Integer.Sort();
            other.Sort();

            dic.Add("Boolean", Boolean);
            dic.Add("Float", Float);
            dic.Add("Integer", Integer);
            dic.Add("None", other);

            // Keys are walked in the order the four groups were added, so the output runs Boolean,
            // Float, Integer, then the rest.
            foreach (string s in dic.Keys)
            {
                List<String> list = new List<string>();
                // The list allocated above is replaced by the one stored in the dictionary.
                dic.TryGetValue(s, out list);

                foreach (string t in list)
                    for (int i = 0; i<toSort.Count ; i++)
                    {
                        // The first remaining item with the name is moved and removed, so two
                        // items that share a name each match a different entry in the name list.
                        if(toSort[i].TagName == t)
                        {
                            sorted.Add(toSort[i]);
                            toSort.RemoveAt(i);
                            break;
                        }
                    }
            }
            return sorted;
        }

        /// <summary>
        /// Gets or sets the selected item.
        /// </summary>
        /// <value>
        /// The selected item.
        /// </value>
        public GAlarmItem SelectedItem
        {
            get
            {
                return this.selectedItem;
            }
            set
            {                
                // The value is skipped only when the current item compares equal; while nothing is
                // selected, every assignment, including null, raises the events.
                if (this.selectedItem != null && this.selectedItem.CompareTo(value) == 0)
                    return;

                this.selectedItem = value;
                SetChanged("SelectedItem");
                // GroupBoxVisibility is computed from SelectedItem, so its change is raised
                // together with it.
                SetChanged("GroupBoxVisibility");
            }
        }

        /// <summary>
        /// Gets the groupBox visibility property.
        /// </summary>
        /// <value>
        /// Returns the Collapsed visibility when <see cref="SelectedItem"/> is null. Visible otherwise.
        /// </value>
        public Visibility GroupBoxVisibility
        {
            get
            {
                if (this.SelectedItem != null)
                    return System.Windows.Visibility.Visible;
                else
                    return System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Gets or sets the index of the selected.
        /// </summary>
        /// <value>
        /// The index of the selected.
        /// </value>
        public int SelectedIndex
        {
            get
            {
                return this.selectedIndex;
            }
            set
            {
                if (this.selectedIndex == value)
                    return;

                this.selectedIndex = value;

                SetChanged("SelectedIndex");
            }
        }

        /// <summary>
        /// Sets the items.
        /// </summary>
        /// <param name="items">The items.</param>
        public void SetItems(PHIObservableCollectionWpf<GAlarmItem> items)
        {
            // During undo/redo the contents are applied even when they compare equal.
            if (this.CompareItems(items) && !InUndoRedo)
                return;

            int previousIndex = this.SelectedIndex;

            if(!InUndoRedo)
                SetChanging("Items");

            // The existing collection instance is kept, so the collection handler already
            // registered on it keeps receiving its events.
            this.Items.SetCollection(items);

            // The earlier index is put back after the contents change; the setter raises
            // "SelectedIndex" only when the current value differs from it.
            this.SelectedIndex = previousIndex;
        }
        #endregion Properties

        #region Private Methods
        /// <summary>
        /// Equal means the same count and CompareTo returning 0 at each position, so the order
        /// matters: [A, B] does not equal [B, A].
        /// </summary>
        private bool CompareItems(PHIObservableCollectionWpf<GAlarmItem> other)
        {
            if (this.items.Count != other.Count)
                return false;

            for (int i = 0; i < this.items.Count; i++)
            {
                if (this.items[i].CompareTo(other[i]) != 0)
                    return false;
            }
            return true;
        }
        #endregion Private Methods

        /// <summary>
        /// Events.
        /// </summary>
        public event ScreenTags getScreenTag
        {
            // The handler is combined in a compare-exchange loop, which repeats if another thread
            // changed the field between the read and the write.
            add
            {
                ScreenTags prevHandler;
                ScreenTags newHandler;

                do
                {
                    prevHandler = this.getScreenTagHandler;
                    newHandler = (ScreenTags)Delegate.Combine(prevHandler, value);
                }
                while (Interlocked.CompareExchange(ref this.getScreenTagHandler, newHandler, prevHandler) != prevHandler);

            }
            remove
            {
                ScreenTags prevHandler;
                ScreenTags newHandler;

                do
                {
                    prevHandler = this.getScreenTagHandler;
                    newHandler = (ScreenTags)Delegate.Remove(prevHandler, value);
                }
                while (Interlocked.CompareExchange(ref this.getScreenTagHandler, newHandler, prevHandler) != prevHandler);

            }
        }
        /// <summary>
        /// Registers events.
        /// </summary>
        public void RegisterOnGetScreenTag(ScreenTags handler)
        {
            // Any existing handler with the same method is removed first, so repeated registration
            // leaves only one copy.
            UnregisterOnGetScreenTag(handler);
            this.getScreenTag += handler;
        }
        /// <summary>
        /// Delegates.
        /// </summary>
        public delegate DictionaryOfScreenTags ScreenTags();
        /// <summary>
        /// Unregisters .
        /// </summary>
        public void UnregisterOnGetScreenTag(ScreenTags handler)
        {
            if (this.getScreenTagHandler == null)
                return;

            Delegate[] list = this.getScreenTagHandler.GetInvocationList();

            for (int i = 0; i < list.Length; i++)
            {
                Delegate d = list[i];

                // Handlers are matched by Method alone, without checking the target, and only the
                // first match is removed.
                if (d.Method == handler.Method)
                {
                    this.getScreenTag -= (ScreenTags)d;
                    break;
                }
            }
        }

        public DictionaryOfScreenTags ScreenTagDic
        {
            get
            {
                // With a handler present, the delegate is called on every read; if several
                // handlers are attached, the result is the return value of the last one invoked.
                // Each item then gets its own freshly converted map. Without a handler, the cached
                // value is returned, which can be null.
                if (this.getScreenTagHandler != null)
                {
                    this.screenTagDictionary = getScreenTagHandler();

                    foreach (GAlarmItem item in this.Items)
                        item.ScreenTagDic = ConvertScreenTagDic();
                }

                return this.screenTagDictionary;
            }
        }
        /// <summary>
        /// Gets ConvertScreenTagDictionary.
        /// </summary>
        /// <returns>Gets the string version of ScreenTagDic for the alarm types. For an specific alarm, some tags might not be available.</returns>
        public Dictionary<string, string> ConvertScreenTagDic()
        {
            Dictionary<string, string> ScreenTagDicResult = new Dictionary<string, string>();

            if (this.screenTagDictionary != null)
            {
                foreach (ScreenTagItem tagItem in this.screenTagDictionary.Items)
                {
                    // Empty or null names are skipped and the first entry for a name wins, so for
                    // entries (T1, Int) and (T1, Bool) the map holds T1 → Int.
                    if (!string.IsNullOrEmpty(tagItem.Name) && !ScreenTagDicResult.ContainsKey(tagItem.Name))
                    {
                        ScreenTagDicResult.Add(tagItem.Name, tagItem.Type);
                    }
                }
            }
            return ScreenTagDicResult;
        }

        [Browsable(false)]
        public Visibility IsVisible
        {
            get
            {
                return this.IsVisible_Data;
            }
            set
            {
                if (this.IsVisible_Data == value)
                    return;

                this.IsVisible_Data = value;
                SetChanged("IsVisible");
            }
        }

        [Browsable(false)]
        public Boolean CompoundDo
        {
            get
            {
                return this.compoundDo;
            }
            set
            {
                // The change is raised on every assignment, even when the value is the same.
                this.compoundDo = value;
                SetChanged("CompoundDo");
            }
        }

        public List<GAlarmItem> InitialTags
        {
            get
            {
                return initialTags;
            }
        }

        /// <summary>
        /// Called after deserialization.
        /// </summary>
        /// <param name="context">The streaming context.</param>
        [OnDeserialized()]
        void OnDeserialized(StreamingContext context)
        {
            // A null list after deserialization gives an empty snapshot instead of null.
            this.initialTags = this.items != null ? new List<GAlarmItem>(this.items) : new List<GAlarmItem>();
        }

        /// <inheritdoc/>
        public event PropertyChangedEventHandler PropertyChanged
        {
            // Handlers are combined with the same compare-exchange loop used for getScreenTag.
            add
            {
                PropertyChangedEventHandler prevHandler;
                PropertyChangedEventHandler newHandler;

                do
                {
                    prevHandler = this.propertyChanged;
                    newHandler = (PropertyChangedEventHandler)Delegate.Combine(prevHandler, value);
                }
                while (Interlocked.CompareExchange(ref this.propertyChanged, newHandler, prevHandler) != prevHandler);
            }

            remove
            {
                PropertyChangedEventHandler prevHandler;
                PropertyChangedEventHandler newHandler;

                do
                {
                    prevHandler = this.propertyChanged;
                    newHandler = (PropertyChangedEventHandler)Delegate.Remove(prevHandler, value);
                }
                while (Interlocked.CompareExchange(ref this.propertyChanged, newHandler, prevHandler) != prevHandler);
            }
        }

        /// <inheritdoc/>
        protected void SetChanged(string prop)
        {
            // The handler field is read once, so a handler removed on another thread before the
            // check is not called.
            if (this.propertyChanged != null)
                this.propertyChanged(this, new PropertyChangedEventArgs(prop));
        }

        /// <inheritdoc/>
        public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            // Perform the subscription only on runtime.
            if (Kernel.Logic.LogicalCompiler.ValidatingApplication)
                return;

            // If it is already registered, we unregister it.
            if (propertyChanged != null)
                UnregisterOnPropertyChanged(handler);

            // Skipped entirely while the application is being validated; otherwise earlier entries
            // with the same method are dropped first, so handlers are not doubled.
            propertyChanged += handler;
        }

        /// <inheritdoc/>
        public void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (this.propertyChanged == null)
                return;

            Delegate[] list = this.propertyChanged.GetInvocationList();

            for (int i = 0; i < list.Length; i++)
            {
                Delegate d = list[i];

                // Unlike the getScreenTag version, there is no break, so every entry with the same
                // method is removed.
                if (d.Method == handler.Method)
                {
                    propertyChanged -= (PropertyChangedEventHandler)d;
                }
            }
        }

        /// <inheritdoc/>
        public event PropertyChangingEventHandler PropertyChanging
        {
            add
            {
                PropertyChangingEventHandler prevHandler;
                PropertyChangingEventHandler newHandler;

                do
                {
                    prevHandler = this.propertyChanging;
                    newHandler = (PropertyChangingEventHandler)Delegate.Combine(prevHandler, value);
                }
                while (Interlocked.CompareExchange(ref this.propertyChanging, newHandler, prevHandler) != prevHandler);
            }

            remove
            {
                PropertyChangingEventHandler prevHandler;
                PropertyChangingEventHandler newHandler;

                do
                {
                    prevHandler = this.propertyChanging;
                    newHandler = (PropertyChangingEventHandler)Delegate.Remove(prevHandler, value);
                }
                while (Interlocked.CompareExchange(ref this.propertyChanging, newHandler, prevHandler) != prevHandler);
            }
        }

        /// <inheritdoc/>
        protected void SetChanging(string prop)
        {
            // Sent before a value changes so that subscribers can record the old state.
            if (this.propertyChanging != null)
                this.propertyChanging(this, new PropertyChangingEventArgs(prop));
        }

        /// <inheritdoc/>
        public void RegisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            // Perform the subscription only on runtime.
            if (Kernel.Logic.LogicalCompiler.ValidatingApplication)
                return;

            // If it is already registered, we unregister it.
            if (propertyChanging != null)
                UnregisterOnPropertyChanging(handler);

            // Like PropertyChanged, any earlier entry with the same method is removed first.
            propertyChanging += handler;

        }

        /// <inheritdoc/>
        public void UnregisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (this.propertyChanging == null)
                return;

            Delegate[] list = this.propertyChanging.GetInvocationList();

            for (int i = 0; i < list.Length; i++)
            {
                Delegate d = list[i];

                if (d.Method == handler.Method)
                {
                    // Every entry whose method matches is removed, whatever its target.
                    propertyChanging -= (PropertyChangingEventHandler)d;
                }
            }
        }

        /// <inheritdoc/>
        public object Clone()
        {
            // The clone starts with its own empty collection from the constructor and is filled
            // through SetItems; if this list is empty, CompareItems finds the two equal and
            // nothing is copied.
            GAlarmTagEdit myClone = new GAlarmTagEdit();
            myClone.SetItems(this.items);
            return myClone;
        }

        /// <inheritdoc/>
        public int CompareTo(object obj)
        {
            // Only ever returns 0 or 1, so it works as an equality test rather than an ordering.
            GAlarmTagEdit test = obj as GAlarmTagEdit;

            if (test == null)
                return 1;

            if (!test.CompareItems(this.Items))
                return 1;

            return 0;
        }

        /// <inheritdoc/>
        public void SetValue(object newValue, string propertyName)
        {
            GAlarmTagEdit merged = newValue as GAlarmTagEdit;

            if (merged == null)
                return;

            // Selection-related properties are ignored so that a merge never copies selection
            // state; any other name replaces the items.
            if (propertyName == "SelectedItem" || propertyName == "GroupBoxVisibility")
                return;

            this.SetItems(merged.Items);
        }

        /// <inheritdoc/>
        [Browsable(false)]
        public bool IsCommonPropertyEqual
        {
            get
            {
                return this.isCommonPropertyEqual;
            }

            set
            {
                if (this.isCommonPropertyEqual == value)
                    return;

                this.isCommonPropertyEqual = value;

                SetChanged("IsCommonPropertyEqual");
            }
        }

        /// <inheritdoc/>
        public virtual void CloneValidationEvents(object oTargetObject) { }

        /// <inheritdoc/>
        [Browsable(false)]
        public bool HasError
        {
            get
            {
                // True as soon as one item reports an error; an empty list gives false.
                bool toReturn = false;
                foreach (var item in this.items)
                {
                    if (item.HasError)
                    {
                        toReturn = true;
                        break;
                    }
                }
                return toReturn;
            }
        }

        /// <inheritdoc/>
        public bool Validate(string text, ref List<Kernel.Messages.MessageData> errors, string propertyName = "", string objectName = "", string fileName = "", string filePath = "")
        {
            bool bCorrectData = true;

            // Uses &= so that every item is validated and all errors are collected even after one
            // item fails; text and filePath are not passed to the items.
            foreach (GAlarmItem alarm in this.items)
                bCorrectData &= alarm.Validate(ref errors, propertyName, objectName, fileName);

            return bCorrectData;
        }

        /// <inheritdoc/>
        public void UpdateTooltip()
        {
            // Raises "TooltipName" so that bound tooltip text is read again.
            SetChanged("TooltipName");
        }

        public void Dispose()
        {
            this.Dispose(true);
            // Finalization is suppressed because cleanup has already run.
            System.GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Repeated calls return here, so cleanup runs once.
            if (this.disposed)
            {
                return;
            }

            if (disposing)
            {
                if (this.items != null)
                {
                    //Dereference events
                    this.items.UnregisterOnCollectionChanged(this.OnItemsCollectionChanged);
                    // Collection and item handlers are detached so the items and the collection do
                    // not keep this object reachable through their events.
                    this.items.UnregisterOnPropertyChanging(this.OnItemsPropertyChanging);
                    for (int i = 0; i < this.items.Count; i++)
                    {
                        this.items[i].UnregisterOnPropertyChanging(this.OnItemsPropertyChanging);
                        this.items[i].UnregisterOnPropertyChanged(this.OnItemsPropertyChanged);
                        // Each slot is set to null before the list is cleared.
                        this.items[i] = null;
                    }

                    // Clear child objects
                    this.items.Clear();
                    items = null;
                }

                // Dispose Screen Tags
                if (this.screenTagDictionary != null)
                {
                    // The screen tag dictionary is disposed here and the reference is dropped
                    // below.
                    this.screenTagDictionary.Dispose();
                }

                this.screenTagDictionary = null;
            }
            // Set even when disposing is false, so a later call does nothing.
            this.disposed = true;
        }
    }
}
