/*
 * A WPF user control for editing the alarm settings of tags, with a grid view and a detail view of
 * TagAlarmItem entries held in an observable collection. Changing the view mode or the selected
 * alarm first calls CommitPendingEdit, then stores the new value and raises PropertyChanged. When
 * an enumeration is renamed, every item that points at the old name is moved to the new one.
 * ToggleAlarmOption flips one flag, picked by matching a localized option name against the item's
 * kind.
 */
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
        private UndoRedoPasteHandler undoRedoHandler;

        #region Properties
        /// <summary>
        /// The three document setters ignore null, so a null assignment keeps the last non-null
        /// value.
        /// </summary>
        public string DocumentName
        {
            get { return documentName; }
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
        /// <summary>
        /// Items whose EnumerationName equals alarmName take the new name, and Enumerations is
        /// reset to null on every item, matched or not. For example, items named "Modes" and
        /// "Other" with ("Modes", "States") become "States" and "Other", and both lose their
        /// Enumerations. A null collection makes this a no-op.
        /// </summary>
        private void OnUpdateAlarmEnumeration(string alarmName, string name)
        {
            if (alarmItems == null) return;
            foreach (TagAlarmItem item in alarmItems)
            {
                if (item.EnumerationName == alarmName)
                {
                    item.EnumerationName = name;
                }
                item.Enumerations = null;
            }
        }
        #endregion

        #region List handlers
        /// <summary>
        /// Null input or an empty option name does nothing, and so does any name that matches no
        /// branch below.
        /// </summary>
        private void ToggleAlarmOption(TagAlarmItem item, string optionName)
        {
            if (item == null) return;
            if (string.IsNullOrEmpty(optionName)) return;
            // Save-history is only honoured when the item has an alarm, and it returns at once so
            // no limit flag can also flip.
            if (item.HasAlarm && optionName == StringTable.Alarm_SaveHistory)
            {
                item.SaveAlarmHistory = !item.SaveAlarmHistory;
                return;
            }
            // Numeric is tested before boolean, so an item reporting both only gets the numeric
            // options.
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
                // Boolean items accept only the True and False enable options.
                if (optionName == StringTable.True_IsEnabled) item.TrueIsEnabled = !item.TrueIsEnabled;
                else if (optionName == StringTable.False_IsEnabled) item.FalseIsEnabled = !item.FalseIsEnabled;
            }
        }
        #endregion

        #region View
        #endregion

        #region Window main events
        /// <summary>
        /// Selection is refreshed once the control has loaded.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            RefreshSelection();
        }
        #endregion

        #region Properties
        public bool IsGridViewSelected
        {
            get { return gridViewSelected; }
            // Setting the same value returns early, so no commit runs and no event is raised. Both
            // names are raised because IsDetailViewSelected is derived from this flag.
            set
            {
                if (gridViewSelected == value) return;
                CommitPendingEdit();
                gridViewSelected = value;
                OnPropertyChanged("IsGridViewSelected");
                OnPropertyChanged("IsDetailViewSelected");
            }
        }
        private bool gridViewSelected;
        /// <summary>
        /// Detail view is always the opposite of grid view and has no backing field of its own.
        /// </summary>
        public bool IsDetailViewSelected { get { return !IsGridViewSelected; } }
        private string selectedTagName;
        private bool isReady;
        public TagAlarmItem SelectedAlarmItem
        {
            get { return selectedAlarm; }
            // The pending edit is committed before the selection changes, so it applies to the
            // item that was being edited.
            set
            {
                if (selectedAlarm == value) return;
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
        private ListCollectionView collectionView;
        private ObservableCollection<TagAlarmItem> alarmItems;

        #region Atributes
        private PropertyChangedEventHandler? propertyChanged;
        #endregion

        private string defaultText;
        private List<string> enumerationNames;

        /// <summary>
        /// Static, so every AlarmsObject instance shares the same dictionary of alarm property
        /// metadata keyed by string.
        /// </summary>
        private static readonly ConcurrentDictionary<string, AlarmPropertyMetadata> cache = new ConcurrentDictionary<string, AlarmPropertyMetadata>();

        private List<string> excludedTagNames;
        private List<string> boolTagNames;

        private bool isLoaded;

        private CommandBinding pasteCommandBinding;

        #region Static Instance
        /// <summary>
        /// Static, so one reference is shared across all instances of the control.
        /// </summary>
        private static AlarmsObject instance;

        #endregion
    }
}
