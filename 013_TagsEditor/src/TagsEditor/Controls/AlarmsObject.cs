using AlarmsEditor;
using ConfigSuite.Internationalization;
using Kernel.Tag;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace TagsEditor.Controls
{
    /// <summary>
    /// Interaction logic for AlarmsObject.xaml
    /// </summary>
    public partial class AlarmsObject : UserControl, INotifyPropertyChanged, IDisposable
    {
        public event UndoRedoPasteHandler UndoRedoPasteEvent
        {
            add { undoRedoHandler += value; }
            remove { undoRedoHandler -= value; }
        }
        private UndoRedoPasteHandler undoRedoHandler;
        public void RegisterUndoRedoPaste(UndoRedoPasteHandler handler)
        {
            // Any delegate already subscribed with the same method as the new handler is removed
            // first, whatever its target, so registering one method twice leaves a single
            // subscription.
            if (undoRedoHandler != null) UnregisterUndoRedoPaste(handler);
            UndoRedoPasteEvent += handler;
        }
        public void UnregisterUndoRedoPaste(UndoRedoPasteHandler handler)
        {
            if (undoRedoHandler == null) return;
            // The loop walks a snapshot of the invocation list, so removing delegates inside it
            // does not disturb the iteration.
            var ar = undoRedoHandler.GetInvocationList();
            for (int i = 0; i < ar.Length; i++)
            {
                var delegat = ar[i];
                // Delegates are matched by method only, so subscriptions from other instances that
                // use the same method are removed too.
                if (delegat.Method == handler.Method)
                    UndoRedoPasteEvent -= (UndoRedoPasteHandler)delegat;
            }
        }

        #region Properties
        public string DocumentName
        {
            get { return documentName; }
            // A null value is ignored and the previous name is kept; the constructor starts it as
            // empty, so the getter never returns null.
            set { if (value != null) documentName = value; }
        }
        public string DocumentFullName
        {
            get { return documentFullName; }
            set { if (value != null) documentFullName = value; }
        }
        public string DocumentFolder
        {
            get { return documentFolder; }
            set { if (value != null) documentFolder = value; }
        }
        #endregion

        #region Ctor Dtor
        public AlarmsObject()
        {
            InitializeComponent();
            gridViewSelected = true;
            selectedTagName = string.Empty;
            documentName = string.Empty;
            documentFullName = string.Empty;
            documentFolder = string.Empty;
            defaultText = AlarmsEditor.Resources.Localization_resources.str_extendedLevel + ":";

            // Attaching this binding to the grid makes the select-all command there run
            // OnSelectAllExecuted.
            pasteCommandBinding = new CommandBinding(ApplicationCommands.SelectAll, OnSelectAllExecuted);

            Loaded += OnLoaded;

            gridTags.CommandBindings.Add(pasteCommandBinding);

            TagManager.RegisterUpdateAlarmEnumerationEvent(OnUpdateAlarmEnumeration);
        }
        private void OnUpdateAlarmEnumeration(string alarmName, string name)
        {
            if (alarmItems == null) return;
            // Every item drops its Enumerations list, including items whose EnumerationName did
            // not change.
            foreach (TagAlarmItem item in alarmItems)
            {
                if (item.EnumerationName == alarmName)
                {
                    item.EnumerationName = name;
                }
                item.Enumerations = null;
            }
        }
        private void OnSelectAllExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            gridTags.SelectAll();
            // Marking the command handled stops it from routing further up the tree.
            e.Handled = true;
            gridTags.Focus();
        }
        #endregion

        #region List handlers
        private void ToggleAlarmOption(TagAlarmItem item, string optionName)
        {
            if (item == null) return;
            if (string.IsNullOrEmpty(optionName)) return;
            // Save-history toggles only for items that have an alarm; the limit and state options
            // below apply by tag kind.
            if (item.HasAlarm && optionName == StringTable.Alarm_SaveHistory)
            {
                item.SaveAlarmHistory = !item.SaveAlarmHistory;
                return;
            }
            // An option name that does not fit the item's kind matches no branch and changes
            // nothing.
            if (item.IsNumeric)
            {
                if (optionName == StringTable.LoLo_IsEnabled) item.LoLoIsEnabled = !item.LoLoIsEnabled;
                else if (optionName == StringTable.Lo_IsEnabled) item.LoIsEnabled = !item.LoIsEnabled;
                else if (optionName == StringTable.Hi_IsEnabled) item.HiIsEnabled = !item.HiIsEnabled;
                else if (optionName == StringTable.HiHi_IsEnabled) item.HiHiIsEnabled = !item.HiHiIsEnabled;
                else if (optionName == StringTable.Deviation_IsEnabled) item.DeviationIsEnabled = !item.DeviationIsEnabled;
                else if (optionName == StringTable.Freeze_IsEnabled) item.FreezeIsEnabled = !item.FreezeIsEnabled;
                else if (optionName == StringTable.WatchDog_IsEnabled) item.WatchDogIsEnabled = !item.WatchDogIsEnabled;
                else if (optionName == StringTable.Enumeration_IsEnabled) item.EnumerationIsEnabled = !item.EnumerationIsEnabled;
            }
            else if (item.IsBoolean)
            {
                if (optionName == StringTable.True_IsEnabled) item.TrueIsEnabled = !item.TrueIsEnabled;
                else if (optionName == StringTable.False_IsEnabled) item.FalseIsEnabled = !item.FalseIsEnabled;
            }
        }
        #endregion

        #region View
        public void FillView(IList<object> oTags, List<AlarmItem> alarms)
        {
            // The name is read before the items are rebuilt so that the same tag can be selected
            // again afterwards. In grid view the name is empty.
            string detailViewSelectedTag_Name = IsDetailViewSelected ? selectedTagName : string.Empty;
            alarmItems = new ObservableCollection<TagAlarmItem>();
            int i = 0;
            foreach (object tag in oTags)
            {
                AddAlarmItems(tag, i, alarms);
                i++;
            }
            // Items is announced before the view is built on it, so bindings see the new
            // collection first.
            OnPropertyChanged("Items");

            collectionView = new ListCollectionView(Items);
            // The filter is set on a new view each time FillView runs, because the previous view
            // wrapped the old collection.
            collectionView.Filter = new Predicate<object>(Filter);

            OnPropertyChanged("View");

            SelectAlarmByTagName(detailViewSelectedTag_Name);
            RefreshSelection();
        }
        public void GridFocus()
        {
            gridTags.Focus();
        }
        #endregion

        #region Window main events
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            RefreshSelection();
        }
        #endregion

        #region Properties
        public bool IsGridViewSelected
        {
            get { return gridViewSelected; }
            set
            {
                if (gridViewSelected == value) return;
                // A pending edit is committed before the layout changes.
                CommitPendingEdit();
                gridViewSelected = value;
                OnPropertyChanged("IsGridViewSelected");
                // IsDetailViewSelected is derived from this flag, so it is announced as well.
                OnPropertyChanged("IsDetailViewSelected");
            }
        }
        private bool gridViewSelected;
        public bool IsDetailViewSelected { get { return !IsGridViewSelected; } }
        private string selectedTagName;
        private bool isReady;
        public TagAlarmItem SelectedAlarmItem
        {
            get { return selectedAlarm; }
            set
            {
                if (selectedAlarm == value) return;
                // A pending edit is committed to the current item before the selection moves.
                CommitPendingEdit();
                selectedAlarm = value;
                OnPropertyChanged("SelectedAlarmItem");
            }
        }
        private TagAlarmItem selectedAlarm;
        #endregion

        private string documentName;
        private string documentFullName;
        private string documentFolder;

        private bool editPending;

        public ICollectionView View
        {
            get { return collectionView; }
        }
        private ListCollectionView collectionView;
        public ObservableCollection<TagAlarmItem> Items { get { return alarmItems; } }
        private ObservableCollection<TagAlarmItem> alarmItems;

        #region Atributes
        private PropertyChangedEventHandler? propertyChanged;
        #endregion

        private string defaultText;
        private List<string> enumerationNames;

        /// <summary>
        /// This cache is static, so all instances share it; the concurrent dictionary allows access
        /// from several threads.
        /// </summary>
        private static readonly ConcurrentDictionary<string, AlarmPropertyMetadata> cache = new ConcurrentDictionary<string, AlarmPropertyMetadata>();

        private List<string> excludedTagNames;
        private List<string> boolTagNames;

        private bool isLoaded;
        private bool isDisposed;

        private CommandBinding pasteCommandBinding;

        #region Static Instance
        private static AlarmsObject instance;

        #endregion
    }
}
