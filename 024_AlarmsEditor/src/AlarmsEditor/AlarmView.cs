/*
 * The view records edits to alarm settings, the database connection and the alarm type as mementos
 * in an undo history, and keeps the document's dirty flag in step. Property-changing events from
 * alarm item wrappers are routed by property name to per-field handlers. Model property changes
 * mark the document dirty and notify listeners. Undo and Redo replay the history and then refresh
 * the view, and ApplyMemento records nothing while the history reports it is in an undo or redo.
 */
using System;
using System.ComponentModel;
using System.Windows.Controls;
using Editors;
using AlarmsEditor.Controls;
using AlarmsEditor.Mementos;
using AlarmSettingsMementos;
using WPFHelpers.DataVirtualization;
using Memento;

namespace AlarmsEditor
{
    /// <summary>
    /// Interaction logic for View.xaml
    /// </summary>
    public partial class AlarmView : ScrollViewer, IView
    {
        /// <summary>
        /// Records an undo memento holding the current settings of the given alarm
        /// </summary>
        internal void RecordAlarmChange(AlarmItemWrapper a)
        {
            // Stays -1 if no loaded entry has the same Id, and -1 is then stored in the memento as
            // it is.
            int enabledIndex = -1;
            // Every entry is scanned without stopping, so if several share the Id the last match's
            // index is kept; entries with null Data are skipped.
            foreach (DataWrapper<AlarmItemWrapper> data in Items)
            {
                if (data.Data != null)
                    if (data.Data.Id == a.Id)
                    {
                        // IndexOf searches the list again for the entry already in hand.
                        enabledIndex = Items.IndexOf(data);
                    }
            }

            AlarmSettingsMemento m = new AlarmSettingsMemento(enabledIndex, a.Tag, a.Hi, a.HiHi, a.Lo, a.LoLo, a.Deviation, a.Freeze, a.WatchDog, a.True, a.False, a.NeverDeleteHistory, a.Days, a.Item.TagDescription);
            // Unlike ApplyMemento, this pushes without checking InUndoRedo and leaves IsDirty
            // unchanged.
            undoHistory.Do(m);
        }

        /// <summary>
        /// Is number or string changed
        /// </summary>
        private void OnModelPropertyChanged(object a, PropertyChangedEventArgs e)
        {
            // Only IsNumeric and IsBool leave the document clean; any other property name marks it
            // dirty.
            if (e.PropertyName.CompareTo("IsNumeric") != 0 && e.PropertyName.CompareTo("IsBool") != 0)
                document.IsDirty = true;
            // Listeners are notified for every property, including the two that do not dirty the
            // document.
            NotifyViewChanged();
        }
        
        private void OnItemPropertyChanging(object a, PropertyChangingEventArgs e)
        {
            // Property names not listed here are ignored; Tag replaces the item in the list, and
            // NeverDeleteHistory records state instead of calling a Notify handler.
            switch (e.PropertyName)
            {
                case "Tag":
                    ReplaceItemInList((AlarmItemWrapper)a);
                    break;
                case "Hi":
                    NotifyHiChanged((AlarmItemWrapper)a);
                    break;
                case "HiHi":
                    NotifyHiHiChanged((AlarmItemWrapper)a);
                    break;
                case "Lo":
                    NotifyLoChanged((AlarmItemWrapper)a);
                    break;
                case "LoLo":
                    NotifyLoLoChanged((AlarmItemWrapper)a);
                    break;
                case "Deviation":
                    NotifyDeviationChanged((AlarmItemWrapper)a);
                    break;
                case "Freeze":
                    NotifyFreezeChanged((AlarmItemWrapper)a);
                    break;
                case "True":
                    NotifyTrueChanged((AlarmItemWrapper)a);
                    break;
                case "False":
                    NotifyFalseChanged((AlarmItemWrapper)a);
                    break;
                case "NeverDeleteHistory":
                    RecordItemState((AlarmItemWrapper)a);
                    break;
                case "Days":
                    NotifyDaysChanged((AlarmItemWrapper)a);
                    break;
                case "WatchDog":
                    NotifyWatchDogChanged((AlarmItemWrapper)a);
                    break;
            }
        }

        #region Change value handling

        internal void RecordItemState(AlarmItemWrapper prop)
        {
            NeverDeleteHistoryMementos.NeverDeleteHistoryMemento m
                = new NeverDeleteHistoryMementos.NeverDeleteHistoryMemento(prop.Index, prop.NeverDeleteHistory);
            ApplyMemento(m);
            // Set even when ApplyMemento returned early during an undo or redo.
            document.IsDirty = true;
        }
        
        #endregion

        /// <summary>
        /// Number of undo available
        /// </summary>
        public int UndoCount
        {
            get { return undoHistory.UndoCount; }
        }

        /// <summary>
        /// Number of redo available
        /// </summary>
        public int RedoCount
        {
            get { return undoHistory.RedoCount; }
        }

        /// <summary>
        /// Undo last operation
        /// </summary>
        public void Undo()
        {
            if (undoHistory.CanUndo)
            {
                undoHistory.Undo();
                // The history decides the document's dirty state after an undo, whereas Redo
                // always marks it dirty.
                undoHistory.ClearIsDirty(document);
                NotifyViewChanged();
            }
        }

        /// <summary>
        /// Redo previously undone operation
        /// </summary>
        public void Redo()
        {
            if (undoHistory.CanRedo)
            {
                undoHistory.Redo();
                document.IsDirty = true;
                NotifyViewChanged();
            }
        }

        /// <summary>
        /// Atack a memento to the history and set the document as modificat.
        /// </summary>
        private void ApplyMemento(AlarmsMemento m)
        {
            // Returning here keeps changes raised while the history replays from being pushed back
            // onto it.
            if (undoHistory.InUndoRedo)
                return;
            undoHistory.Do(m);
            document.IsDirty = true;
        }

        internal void RecordConnectionChange()
        {
            // The row is found by the position of cbConnItem in alarmRecords, which is -1 if it is
            // not in the list.
            ApplyMemento(new ConnectionMementos.ConnectionMemento(alarmRecords.IndexOf(cbConnItem), document.DatabaseConnection));
            document.IsDirty = true;
        }

        internal void RecordAlarmTypeChange()
        {
            // As with the connection, the memento pairs the position of cbAlarmType in
            // alarmRecords with the document's current alarm type.
            AlarmTypeMementos.AlarmTypeMemento m 
                = new AlarmTypeMementos.AlarmTypeMemento(alarmRecords.IndexOf(cbAlarmType), document.AlarmType);
            ApplyMemento(m);
            document.IsDirty = true;
        }
    }
}
