/*
 * Fills a WPF data grid with one TagAlarmItem per tag, taken from single tags, tag managers or tag
 * vectors, and exposes the result through a filtered ListCollectionView. FillView walks the input
 * list, AddTagAlarms dispatches each object by its type and AddVectorAlarms recurses into vectors,
 * all appending to the shared items collection. After filling, enumeration renames reported by
 * TagManager are pushed into the existing items, and header-based toggles flip single alarm flags.
 * The undo/redo/paste event keeps its handler list with lock-free updates.
 */
using AlarmsEditor;
using ConfigSuite;
using ConfigSuite.Internationalization;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Kernel;
using Kernel.Tag;
using WPFHelpers.Controls;

namespace TagsEditor.Controls
{
	/// <summary>
	/// Interaction logic for AlarmsObject.xaml
	/// </summary>
	public partial class AlarmsObject : UserControl, INotifyPropertyChanged, IDisposable
	{
        /// <summary>
        /// Backing delegate for UndoRedoPasteEvent; it stays null while no handler is attached.
        /// </summary>
        private UndoRedoPasteHandler undoRedoPasteDelegate = null;
        private List<string> filterNames;
        private List<string> booleanPropertyNames;
        private CommandBinding GridCommandBinding;
        private ListCollectionView itemsView;
        /// <summary>
        /// Replaced by each FillView call; AddTagAlarms appends to whichever collection is current.
        /// </summary>
        private ObservableCollection<TagAlarmItem> items;
        private PropertyChangedEventHandler propertyChangedHandlers;
        private string filterText = "";
        private List<string> selectedTags;
        private bool editSuppressed;
        private bool isDisposed;

        public event UndoRedoPasteHandler UndoRedoPasteEvent
        {
            add
            {
                UndoRedoPasteHandler eventPrivateCaller = undoRedoPasteDelegate;
                UndoRedoPasteHandler eventTemp;

                // Lock-free add: Delegate.Combine builds a new list from the snapshot, and
                // CompareExchange stores it only if the field still holds that snapshot; otherwise
                // the loop retries with the value another thread stored.
                do
                {
                    eventTemp = eventPrivateCaller;
                    eventPrivateCaller = System.Threading.Interlocked.CompareExchange(ref undoRedoPasteDelegate, (UndoRedoPasteHandler)Delegate.Combine(eventTemp, value), eventTemp);

                } while (eventPrivateCaller != eventTemp);
            }

            remove
            {
                UndoRedoPasteHandler eventPrivateCaller = undoRedoPasteDelegate;
                UndoRedoPasteHandler eventTemp;

                // Same retry loop as add, but with Delegate.Remove.
                do
                {
                    eventTemp = eventPrivateCaller;
                    eventPrivateCaller = System.Threading.Interlocked.CompareExchange(ref undoRedoPasteDelegate, (UndoRedoPasteHandler)Delegate.Remove(eventTemp, value), eventTemp);
                } while (eventPrivateCaller != eventTemp);
            }
        }


        /// <summary>
        /// Keeps one subscription per handler method: earlier entries with the same method are
        /// removed first, so registering the same handler twice still raises it once.
        /// </summary>
        public void RegisterUndoRedoPaste(UndoRedoPasteHandler handler)
        {

            if (undoRedoPasteDelegate == null)
            {
                UndoRedoPasteEvent += handler;
            }
            else
            {
                UnregisterUndoRedoPaste(handler);
                UndoRedoPasteEvent += handler;
            }
        }

        public void UnregisterUndoRedoPaste(UndoRedoPasteHandler handler)
        {

            if (undoRedoPasteDelegate == null) return;
            // Matches by Method only, so every entry with that method is removed, even one bound
            // to a different target object.
            foreach (Delegate e in undoRedoPasteDelegate.GetInvocationList())
                if (e.Method == handler.Method)
                    UndoRedoPasteEvent -= (UndoRedoPasteHandler)e;
        }

		public AlarmsObject()
		{
			this.InitializeComponent();
            // Handles SelectAll on the grid itself so it selects every row and keeps keyboard
            // focus there.
            GridCommandBinding = new CommandBinding(ApplicationCommands.SelectAll, OnSelectAllExecuted);
            gridTags.CommandBindings.Add(GridCommandBinding);
            TagManager.RegisterUpdateAlarmEnumerationEvent(OnAlarmEnumerationUpdated);
		}

        /// <summary>
        /// Receives the old and new name of an enumeration. Items using the old name take the new
        /// one, and every item has Enumerations set to null, renamed or not.
        /// </summary>
        void OnAlarmEnumerationUpdated(string lastName, string name)
        {
            if (Items == null) return;
            foreach (TagAlarmItem ai in Items)
            {
                if (ai.EnumerationName == lastName)
                {
                    ai.EnumerationName = name;
                }
                ai.Enumerations = null;
            }
        }

        private void OnSelectAllExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            gridTags.SelectAll();
            gridTags.Focus();
            // Marks the command handled so it routes no further.
            e.Handled = true;
        }

        /// <summary>
        /// Flips the flag whose localized column header matches, and the first match returns. Save
        /// history is checked for any item with an alarm; numeric items then check only their eight
        /// flags and return, so a numeric item never reaches the True/False checks. An unknown
        /// header changes nothing.
        /// </summary>
        void ToggleAlarmEnabled(TagAlarmItem item, string columnHeader)
        {
            if (item == null) return;
            if (string.IsNullOrEmpty(columnHeader)) return;
            if (item.HasAlarm)
            {
                if (columnHeader == StringTable.Alarm_SaveHistory)
                    { item.SaveAlarmHistory = !item.SaveAlarmHistory; return; }
            }
            if (item.IsNumeric)
            {
                if (columnHeader == StringTable.Hi_IsEnabled)        { item.HiIsEnabled = !item.HiIsEnabled; return; }
                if (columnHeader == StringTable.HiHi_IsEnabled)      { item.HiHiIsEnabled = !item.HiHiIsEnabled; return; }
                if (columnHeader == StringTable.Lo_IsEnabled)        { item.LoIsEnabled = !item.LoIsEnabled; return; }
                if (columnHeader == StringTable.LoLo_IsEnabled)      { item.LoLoIsEnabled = !item.LoLoIsEnabled; return; }
                if (columnHeader == StringTable.Deviation_IsEnabled) { item.DeviationIsEnabled = !item.DeviationIsEnabled; return; }
                if (columnHeader == StringTable.Freeze_IsEnabled)    { item.FreezeIsEnabled = !item.FreezeIsEnabled; return; }
                if (columnHeader == StringTable.WatchDog_IsEnabled)  { item.WatchDogIsEnabled = !item.WatchDogIsEnabled; return; }
                if (columnHeader == StringTable.Enumeration_IsEnabled) { item.EnumerationIsEnabled = !item.EnumerationIsEnabled; return; }
                return;
            }
            if (item.IsBoolean)
            {
                if (columnHeader == StringTable.False_IsEnabled)     { item.FalseIsEnabled = !item.FalseIsEnabled; return; }
                if (columnHeader == StringTable.True_IsEnabled)      { item.TrueIsEnabled = !item.TrueIsEnabled; return; }
            }
        }

        /// <summary>
        /// Builds a fresh item list and view on every call. extCounter grows once per top-level
        /// object, so all tags from one TagManager or vector share an index: for [tag, manager of 3
        /// tags, vector] the indices are 0, then 1, 1, 1, then 2 for every vector entry.
        /// </summary>
        public void FillView(IList<object> oTags, List<AlarmItem> alarms)
        {
            items = new ObservableCollection<TagAlarmItem>();
            int extCounter = 0;
            foreach (object o in oTags)
            {
                AddTagAlarms(o, extCounter++, alarms);
            }
            // Items is announced before the view is rebuilt; bindings to View keep the old view
            // until the second notification.
            RaisePropertyChanged("Items");
            itemsView = new ListCollectionView(Items);
            itemsView.Filter = Filter;
            RaisePropertyChanged("View");
        }


        public void GridFocus() { gridTags.Focus(); }

        /// <summary>
        /// Tests the types in this order; an object that is none of ITag, TagManager or
        /// AbstractVector adds nothing.
        /// </summary>
        void AddTagAlarms(object o, int extCounter, List<AlarmItem> alarms)
        {
            ITag tag = o as ITag;
            if (tag != null)
            {
                TagAlarmItem i = CreateTagAlarmItem(tag, extCounter, alarms);
                items.Add(i);
                return;
            }
            TagManager tags = o as TagManager;
            if (tags != null)
            {
                // Each flat tag of the manager becomes its own item.
                foreach (ITag t in tags.FlatTags)
                {
                    TagAlarmItem i = CreateTagAlarmItem(t, extCounter, alarms);
                    items.Add(i);
                }
                return;
            }

            AbstractVector vect = o as AbstractVector;
            if (vect != null)
            {
                AddVectorAlarms(vect, extCounter, alarms);
                return;
            }
        }

        /// <summary>
        /// Vector entries go back through AddTagAlarms, so nested vectors and managers are expanded
        /// recursively with the same extCounter.
        /// </summary>
        void AddVectorAlarms(AbstractVector vect, int extCounter, List<AlarmItem> alarms)
        {
            DynamicVector dv = vect as DynamicVector;
            if (dv != null)
            {
                bool createdNew;
                // A named mutex keyed by the vector's AtomicName serializes enumeration with other
                // holders of that name; if the mutex already existed, initial ownership was not
                // granted, so WaitOne blocks until it is acquired.
                dv.mutex = new Mutex(true, vect.AtomicName, out createdNew);
                if (!createdNew)
                    dv.mutex.WaitOne();
            }
            try
            {
                // Reset restarts the enumeration so every entry is visited from the first one.
                vect.Reset();
                while (vect.MoveNext())
                {
                    object o = vect.Current;
                    AddTagAlarms(o, extCounter, alarms);
                }
            }
            finally
            {
                DynamicVector dv2 = vect as DynamicVector;
                if (dv2 != null)
                {
                    // Released after enumeration ends, also when it throws.
                    dv2.mutex.ReleaseMutex();
                    // Disposed right after release, so each call creates its own mutex object.
                    dv2.mutex.Dispose();
                }
            }
        }
    }
}
