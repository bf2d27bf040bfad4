/*
 * Re-sorts the alarm grid's rows, folds related alarm history records into single rows, and
 * refreshes localized column headers. SetGridElementValue either applies a column sort named by
 * the history or event filter, or rebuilds alarmEvents under a lock, ordered by time or by
 * priority, and rebinds the grid. MergeAlarmHistory walks the raw history list and uses
 * FindPreviousAlarmState to fold up to two follow-up records into each row it keeps, changing
 * those records in place. UpdateLanguageExpression registers the header keys, and
 * UpdateLanguageChanged writes the translated text onto the grid columns by position.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Graphics.Objects.Properties;
using WPFHelpers.Controls;
using DataGrid = WPFHelpers.Controls.DataGridFix;
using Kernel.Alarm;
using System.Runtime.Serialization;
using ConfigSuite.AttributeHelper;
using System.ComponentModel;
using Kernel.Helpers;

#pragma warning disable 1591

namespace Graphics.Objects
{
    public partial class GAlarm : AbstractGObjectWithoutAction, ICloneable, Kernel.Tag.IEventHandler
    {
        void SetGridElementValue()
        {
            if (alarmEvents == null)
                return;

            bool hasHistorySort = historyFilter != null && !string.IsNullOrEmpty(historyFilter.SortProperty);
            bool hasEventSort = eventFilter != null && !string.IsNullOrEmpty(eventFilter.SortProperty);
            if (hasHistorySort || hasEventSort)
            {
                // A sort property named by a filter is applied only for AlarmType index 3; for any
                // other type the method returns and the current order stays as it is.
                if (alarmConfiguration.AlarmType.SelectedIndex != 3)
                    return;
                string sortPath = hasHistorySort ? historyFilter.SortProperty : eventFilter.SortProperty;
                sortPath = ResolveColumnKey(sortPath, true);
                // The sort is applied only when a grid column with that sort path exists; with no
                // grid or no such column nothing changes.
                DataGridColumn column = alarmGrid == null ? null : alarmGrid.Columns.FirstOrDefault(col => col.SortMemberPath == sortPath);
                if (column == null)
                    return;
                // Ascending unless sortDirection is explicitly Descending, so an unset direction
                // sorts ascending.
                ApplySort(sortPath, !sortDirection.HasValue || sortDirection.Value == ListSortDirection.Ascending);
                return;
            }

            // alarmEvents is replaced below, so the old instance is captured here and the same
            // object is both locked and released in finally.
            ObservableCollection<IOrderedAlarmEvent> _events = alarmEvents;
            bool lockTook = false;
            try
            {
                Monitor.Enter(_events, ref lockTook);
                IList<IOrderedAlarmEvent> source = alarmEvents;
                IEnumerable<IOrderedAlarmEvent> sorted = null;
                // Index 0 puts the newest OrderTime first. Otherwise rows sort by ascending
                // PriorityInt, then newest first; rows that are not VMAlarm give a null key, which
                // sorts before every priority.
                if (Order.SelectedIndex == 0)
                {
                    sorted = from evn in source.Cast<IOrderedAlarmEvent>()
                             orderby evn.OrderTime descending
                             select evn;
                }
                else
                {
                    sorted = from evn in source.Cast<IOrderedAlarmEvent>()
                             orderby (evn as ViewModel.VMAlarm)?.PriorityInt, evn.OrderTime descending
                             select evn;
                }

                // A new collection is built instead of sorting in place, so the grid must be given
                // the new instance.
                alarmEvents = new ObservableCollection<IOrderedAlarmEvent>(sorted);
                alarmGrid.ItemsSource = alarmEvents;
                RefreshFilters(false);
                ApplySelectedGridIndex(!(alarmConfiguration.AlarmType.SelectedIndex == 3));
            }
            finally
            {
                if (lockTook)
                    Monitor.Exit(_events);
            }
        }
        /// <summary>
        /// Example: A (Active), then B (LastAlarmStateEnum Active, state ActiveAck), then C
        /// (LastAlarmStateEnum ActiveAck, state ReturnedAck), all with the same start time, tag and
        /// type. A takes B's ack time, then C's return and ack times, and ends as ReturnedAck; B
        /// and C are marked absorbed and produce no rows. Empty or null input gives an empty list.
        /// </summary>
        List<AlarmHistItem> MergeAlarmHistory(List<AlarmHistItem> result)
        {
            var filterResult = new List<AlarmHistItem>();
            if (result == null || result.Count == 0)
                return filterResult;
            var remainingItems = new List<AlarmHistItem>();
            foreach (var oitem in result)
            {
                // Absorbed records are skipped only if they come later in the list than the row
                // that took them in; a record placed earlier has already been added as its own
                // row.
                if (!remainingItems.Contains(oitem))
                {
                    filterResult.Add(oitem);
                    AlarmHistItem item = FindPreviousAlarmState(result, oitem);
                    if (item != null)
                    {
                        if (item.AlarmStateEnum == EnumAlarmState.ReturnedAck || item.AlarmStateEnum == EnumAlarmState.ReturnedUnack)
                            oitem.ReturnTimeDate = item.ReturnTimeDate;
                        if (item.AlarmStateEnum == EnumAlarmState.ActiveAck || item.AlarmStateEnum == EnumAlarmState.ReturnedAck)
                            oitem.AckTimeDate = item.AckTimeDate;
                        if(!string.IsNullOrEmpty(item.Commentary))
                            oitem.Commentary = item.Commentary;
                        oitem.LastAlarmStateEnum = item.LastAlarmStateEnum;
                        oitem.AlarmStateEnum = item.AlarmStateEnum;
                        remainingItems.Add(item);

                        // The second step searches from item, whose state is unchanged. A third
                        // follow-up in the chain is not absorbed and becomes its own row.
                        var item2 = FindPreviousAlarmState(result, item);
                        // A second follow-up that is Active again starts a new occurrence, so it
                        // is left as its own row.
                        if (item2 != null && item2.AlarmStateEnum != EnumAlarmState.Active)
                        {
                            if (item2.AlarmStateEnum == EnumAlarmState.ReturnedAck || item2.AlarmStateEnum == EnumAlarmState.ReturnedUnack)
                                oitem.ReturnTimeDate = item2.ReturnTimeDate;
                            if (item2.AlarmStateEnum == EnumAlarmState.ActiveAck || item2.AlarmStateEnum == EnumAlarmState.ReturnedAck)
                                oitem.AckTimeDate = item2.AckTimeDate;
                            if(!string.IsNullOrEmpty(item2.Commentary))
                                oitem.Commentary = item2.Commentary;
                            oitem.LastAlarmStateEnum = item2.LastAlarmStateEnum;
                            oitem.AlarmStateEnum = item2.AlarmStateEnum;
                            remainingItems.Add(item2);
                        }
                    }
                }
            }
            return filterResult;
        }

        AlarmHistItem FindPreviousAlarmState(List<AlarmHistItem> result, AlarmHistItem item)
        {
            // The next record of the same occurrence (start time, Tagname and AlarmType) is the other
            // entry whose LastAlarmStateEnum is this item's state.
            var ItemFound = result.FirstOrDefault(x => x != item && x.StartTimeDate == item.StartTimeDate && x.TagName == item.TagName && x.AlarmType == item.AlarmType && x.LastAlarmStateEnum == item.AlarmStateEnum);
            if (ItemFound != null && item.AlarmStateEnum == ItemFound.LastAlarmStateEnum)
                return ItemFound;
            return null;
        }

        /// <summary>
        /// Applies only to a non-null, non-Active item. It takes the first record with the same tag
        /// and alarm type, whatever its start time, and returns it only when that record's state
        /// equals the item's LastAlarmStateEnum; otherwise it returns null.
        /// </summary>
        AlarmHistItem FindNextAlarmState(List<AlarmHistItem> result, AlarmHistItem item)
        {
            if (item != null && item.AlarmStateEnum != EnumAlarmState.Active)
            {
                var ItemFound = result.FirstOrDefault(x => x.TagName == item.TagName && x.AlarmType == item.AlarmType);
                if (ItemFound != null && item.LastAlarmStateEnum == ItemFound.AlarmStateEnum)
                    return ItemFound;
            }
            return null;
        }
        public override string getIndex()
        {
            return "alarm-object";
        }

        public override void UpdateLanguageExpression()
        {
            if (Kernel.Helpers.LanguageHelper.IsLanguageEnabled)
            {
                // Null column entries are skipped. When language support is off, neither the
                // headers nor the base class are updated.
                foreach (var prop in alarmConfiguration.GridConfig.ColumnsFields)
                {
                    if (prop != null)
                    {
                        Kernel.Helpers.LanguageHelper.UpdateLanguageDictionary(prop.Header);
                    }
                }
                base.UpdateLanguageExpression();
            }
        }

        public override void UpdateLanguageChanged()
        {
            if (Kernel.Helpers.LanguageHelper.IsLanguageEnabled)
            {
                for (int i = 0; i < alarmConfiguration.GridConfig.ColumnsFields.Count; i++)
                {
                    var prop = alarmConfiguration.GridConfig.ColumnsFields[i];
                    // Config fields and grid columns are matched by index; fields beyond the
                    // grid's column count are ignored.
                    if (alarmGrid.Columns.Count > i)
                    {
                        // Underscores are doubled so WPF shows them as text instead of reading
                        // them as access-key markers.
                        alarmGrid.Columns[i].Header = LanguageHelper.GetLanguageValue(prop.Header).Replace("_", "__");
                    }
                }
                base.UpdateLanguageChanged();
            }
        }

        #region Serialization/Deserialization

        /// <summary>
        /// Called by the serializer before this object is written; it changes no state.
        /// </summary>
        [OnSerializing()]
        void CmpSerialize(StreamingContext context)
        {

        }
        #endregion
    }
}
