/*
 * Turns property-change notifications from history items and the document into undo-history
 * entries. OnPropertyChanging picks a handler by property name: Record methods build a memento
 * holding the new value's location (an index into gridItemList, plus a row index for per-row
 * properties) and pass it to RecordHistory. Other names go to Apply methods, and this file records
 * no memento for them. RecordHistory is the single path into undoHistory and the dirty flag, and
 * it drops anything raised while an undo or redo is in progress.
 */
using System;
using System.Data.Common;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using WPFHelpers.Controls;
using Memento;
using Editors;
using HistoryEditor.Mementos;

namespace HistoryEditor
{
    /// <summary>
    /// Interaction logic for HistoryView.xaml
    /// </summary>
    public partial class HistoryView : ScrollViewer
    {
        /// <summary>
        /// Reads the value from the sender at the moment the changing notification fires, so what
        /// each memento stores depends on when the sender raises the event. Most branches cast
        /// sender directly to HistoryItem and throw if it is anything else; the SaveTsFormatted
        /// branch uses as, passing null instead.
        /// </summary>
        private void OnPropertyChanging(object sender, PropertyChangingEventArgs e)
        {
            // A null name is the convention for "many or all properties changed", which has no
            // single memento, so nothing is recorded.
            if (e.PropertyName == null)
                return;

            int length = e.PropertyName.Length;
            // Narrows by name length before comparing whole strings, and every branch still
            // confirms the full name, so a length match alone never triggers a handler. Names not
            // listed fall through and do nothing.
            switch (length)
            {
                case 6:
                    if (e.PropertyName == "Enable")
                        RecordEnableChange();
                    return;
                case 7:
                    switch (e.PropertyName[1])
                    {
                        case 'a':
                            if (e.PropertyName == "TagName")
                                RecordTagNameChange((HistoryItem)sender);
                            return;
                        case 'r':
                            if (e.PropertyName == "Trigger")
                                ApplyTagPickerTrigger();
                            return;
                        default:
                            return;
                    }
                case 9:
                    // All three nine-letter names differ at index 5: "TableName" has 'N',
                    // "TableType" has 'T' and "IsTrigger" has 'g'.
                    switch (e.PropertyName[5])
                    {
                        case 'N':
                            if (e.PropertyName == "TableName")
                                ApplyTableName();
                            return;
                        case 'T':
                            if (e.PropertyName == "TableType")
                                ApplyTableType();
                            return;
                        case 'g':
                            if (e.PropertyName == "IsTrigger")
                                RecordIsTriggerChange((HistoryItem)sender);
                            return;
                        default:
                            return;
                    }
                case 10:
                    // These cases use break and then the shared return below, which behaves the
                    // same as returning directly.
                    switch (e.PropertyName[0])
                    {
                        case 'D':
                            if (e.PropertyName == "DaysToKeep")
                                RecordDaysToKeepChange((HistoryItem)sender);
                            break;

                        case 'S':
                            if (e.PropertyName == "SaveToDisk")
                                RecordSaveToDiskChange((HistoryItem)sender);
                            break;

                        default:
                            return;
                    }
                    return;
                case 11:
                    if (e.PropertyName == "HistoryType")
                        ApplyHistoryType((HistoryItem)sender);
                    return;
                case 12:
                    if (e.PropertyName == "StoreQuality")
                        ApplyStoreQuality();
                    return;
                case 13:
                    // Index 1 separates "TimeFrequency" ('i') from "TsFormatIndex" ('s').
                    switch (e.PropertyName[1])
                    {
                        case 'i':
                            if (e.PropertyName == "TimeFrequency")
                                RecordTimeFrequencyChange((HistoryItem)sender);
                            return;
                        case 's':
                            if (e.PropertyName == "TsFormatIndex")
                                ApplyTsFormat((HistoryItem)sender);
                            return;
                        default:
                            return;
                    }
                case 14:
                    if (e.PropertyName == "IsOnTagChanged")
                        RecordIsOnTagChangedChange((HistoryItem)sender);
                    return;
                case 15:
                    switch (e.PropertyName[0])
                    {
                        case 'I':
                            if (e.PropertyName == "IsTimeFrequency")
                                RecordIsTimeFrequencyChange((HistoryItem)sender);
                            return;
                        case 'S':
                            if (e.PropertyName == "SaveTsFormatted")
                                ApplySaveTsFormat(sender as HistoryItem);
                            return;
                        default:
                            return;
                    }
                case 17:
                    // Index 1 separates "TagChangeDeadBand" ('a') from "TsFormatTypeIndex" ('s'),
                    // both seventeen letters long.
                    switch (e.PropertyName[1])
                    {
                        case 'a':
                            if (e.PropertyName == "TagChangeDeadBand")
                                RecordTagChangeDeadBandChange((HistoryItem)sender);
                            return;
                        case 's':
                            if (e.PropertyName == "TsFormatTypeIndex")
                                ApplyTsFormatType((HistoryItem)sender);
                            return;
                        default:
                            return;
                    }
                case 18:
                    // "DatabaseConnection" and "NeverDeleteHistory" are both eighteen letters and
                    // differ in their first character.
                    switch (e.PropertyName[0])
                    {
                        case 'D':
                            if (e.PropertyName == "DatabaseConnection")
                                ApplyDatabaseConnection((HistoryItem)sender);
                            return;
                        case 'N':
                            if (e.PropertyName == "NeverDeleteHistory")
                                RecordNeverDeleteChange((HistoryItem)sender);
                            return;
                        default:
                            return;
                    }
            }
        }

        #region History Item changed events

        /// <summary>
        /// A per-row property, so the memento needs two coordinates: the grid's position in
        /// gridItemList and the item's row in HistoryItems.
        /// </summary>
        internal void RecordTagNameChange(HistoryItem c)
        {
            int index = HistoryItems.IndexOf(c);
            TagNameChange d = new TagNameChange(gridItemList.IndexOf(dgHistoryItems), index, c.TagName);
            RecordHistory(d);
        }

        /// <summary>
        /// Locates the change through document.DefaultItem's position in gridItemList rather than
        /// through a row, even though the value is read from the sender c.
        /// </summary>
        internal void RecordNeverDeleteChange(HistoryItem c)
        {
            NeverDeleteChange d = new NeverDeleteChange(gridItemList.IndexOf(document.DefaultItem), c.NeverDeleteHistory);
            RecordHistory(d);
        }

        internal void RecordSaveToDiskChange(HistoryItem c)
        {
            SaveToDiskChange d = new SaveToDiskChange(gridItemList.IndexOf(document.DefaultItem), c.SaveToDisk);
            RecordHistory(d);
        }

        /// <summary>
        /// Same pattern as the other default-item records: the grid slot comes from
        /// document.DefaultItem and the stored value comes from c.DaysToKeep.
        /// </summary>
        internal void RecordDaysToKeepChange(HistoryItem c)
        {

            DaysToKeepChange d = new DaysToKeepChange(gridItemList.IndexOf(document.DefaultItem), c.DaysToKeep);
            RecordHistory(d);
        }

        internal void RecordTimeFrequencyChange(HistoryItem c)
        {
            TimeFrequencyChange d = new TimeFrequencyChange(gridItemList.IndexOf(document.DefaultItem), c.TimeFrequency);
            RecordHistory(d);
        }

        /// <summary>
        /// Per-row like the tag name: it pairs the grid index of dgHistoryItems with c's row in
        /// HistoryItems.
        /// </summary>
        internal void RecordTagChangeDeadBandChange(HistoryItem c)
        {
            int index = HistoryItems.IndexOf(c);
            TagChangeDeadBandChange e = new TagChangeDeadBandChange(gridItemList.IndexOf(dgHistoryItems), index, c.TagChangeDeadBand);

            RecordHistory(e);
        }

        /// <summary>
        /// Takes no item, because the flag is read from the Document property and located through
        /// EnableControl's position in gridItemList.
        /// </summary>
        internal void RecordEnableChange()
        {
            EnableChange e = new EnableChange(gridItemList.IndexOf(EnableControl), Document.Enable);
            RecordHistory(e);
        }

        internal void RecordIsOnTagChangedChange(HistoryItem c)
        {
            IsOnTagChangedChange d = new IsOnTagChangedChange(gridItemList.IndexOf(document.DefaultItem), c.IsOnTagChanged);
            RecordHistory(d);
        }

        internal void RecordIsTimeFrequencyChange(HistoryItem c)
        {
            IsTimeFrequencyChange d = new IsTimeFrequencyChange(gridItemList.IndexOf(document.DefaultItem), c.IsTimeFrequency);
            RecordHistory(d);
        }

        /// <summary>
        /// Every default-item record (never-delete, save-to-disk, days-to-keep, frequency,
        /// on-tag-changed, is-time-frequency, is-trigger) follows this one shape, so a new flag of
        /// that kind needs a memento type and a case in OnPropertyChanging.
        /// </summary>
        internal void RecordIsTriggerChange(HistoryItem c)
        {
            IsTriggerChange d = new IsTriggerChange(gridItemList.IndexOf(document.DefaultItem), c.IsTrigger);
            RecordHistory(d);
        }

        #endregion

        /// <summary>
        /// The only place mementos reach undoHistory, so marking the document dirty here covers
        /// every recorded change.
        /// </summary>
        private void RecordHistory(HistoryEditor.Mementos.HistoryMemento c)
        {
            // Restoring a memento sets properties that raise these same notifications. Without
            // this guard an undo would be recorded as a fresh step and the history would grow or
            // loop.
            if (undoHistory.InUndoRedo)
                return;

            undoHistory.Do(c);
            // Set only after Do, so a change skipped during undo or redo leaves the dirty flag as
            // it was.
            document.IsDirty = true;
        }

    }
}
