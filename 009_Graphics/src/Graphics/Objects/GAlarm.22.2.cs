using ConfigSuite.AttributeHelper;
using Graphics.Objects.Properties;
using Kernel;
using Kernel.Alarm;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using WPFHelpers.Controls;

namespace Graphics.Objects
{
    public partial class GAlarm : AbstractGObjectWithoutAction, Kernel.Tag.IEventHandler, ICloneable
    {
        private void updateEvents()
        {
            if (alarmEvents == null)
            {
                return;
            }
            // When a column sort was chosen, it replaces the order set by Order, and the event
            // list is left untouched.
            if ((historyFilter != null && !string.IsNullOrEmpty(historyFilter.SortProperty)) || (HistoryFilter != null && !string.IsNullOrEmpty(HistoryFilter.SortProperty)))
            {
                // A chosen sort is re-applied only for alarm type index 3, and only when a grid
                // column binds that sort path; no sort path means ascending.
                if (alarmConfiguration.AlarmType.SelectedIndex == 3)
                {
                    string sortPath = string.IsNullOrEmpty(historyFilter?.SortProperty) ? HistoryFilter.SortProperty : historyFilter.SortProperty;
                    sortPath = ResolveColumnKey(sortPath, true);
                    DataGridColumn sortColumn = alarmGrid?.Columns.FirstOrDefault((DataGridColumn column) => column.SortMemberPath == sortPath);
                    if (sortColumn != null)
                    {
                        ApplySort(sortPath, !sortDirection.HasValue || sortDirection.Value == ListSortDirection.Ascending);
                    }
                }
                return;
            }
            // Locked so the list is not changed while it is sorted and swapped.
            lock (alarmEvents)
            {
                IList<IOrderedAlarmEvent> aux = alarmEvents;
                IEnumerable<IOrderedAlarmEvent> enumerable = null;
                if (Order.SelectedIndex == 0)
                {
                    // Index 0 shows newest first; any other index sorts by Priority ascending and
                    // breaks ties newest first.
                    enumerable = aux.Cast<IOrderedAlarmEvent>().OrderByDescending<IOrderedAlarmEvent, DateTime>((IOrderedAlarmEvent x) => x.OrderTime);
                }
                else
                {
                    enumerable = aux.Cast<IOrderedAlarmEvent>().OrderBy((IOrderedAlarmEvent x) => (x as ViewModel.VMAlarm)?.PriorityInt).ThenByDescending((IOrderedAlarmEvent x) => x.OrderTime);
                }
                // A new collection replaces the old one, and the grid is rebound to it.
                alarmEvents = new ObservableCollection<IOrderedAlarmEvent>(enumerable);
                alarmGrid.ItemsSource = alarmEvents;
                RefreshView(false);
                ApplySelectedGridIndex(alarmConfiguration.AlarmType.SelectedIndex != 3);
            }
        }

        /// <summary>
        /// Collapses each alarm's chain of history records into one row: the row takes the return
        /// time, acknowledge time, comment and states of up to two linked follow-up records, which
        /// are then dropped from the output. Null or empty input yields an empty list.
        /// </summary>
        private List<AlarmHistItem> MergeHistoryItems(List<AlarmHistItem> historicAlarmEvents)
        {
            List<AlarmHistItem> result = new List<AlarmHistItem>();
            if (historicAlarmEvents == null || historicAlarmEvents.Count == 0)
            {
                return result;
            }
            List<AlarmHistItem> excludeAlarm = new List<AlarmHistItem>();
            foreach (AlarmHistItem alarm in historicAlarmEvents)
            {
                // Records already folded into an earlier row are skipped; this relies on a record
                // appearing in the list after the row it was merged into.
                if (excludeAlarm.Contains(alarm))
                {
                    continue;
                }
                result.Add(alarm);
                AlarmHistItem ackAlarm = FindLinkedItem(historicAlarmEvents, alarm);
                if (ackAlarm == null)
                {
                    continue;
                }
                // Only Ok or Blocked records carry a return time, and only Acknowledged or Ok
                // records carry an acknowledge time, so each field is copied just from the states
                // that set it.
                if (ackAlarm.AlarmStateEnum == EnumAlarmState.ReturnedAck || ackAlarm.AlarmStateEnum == EnumAlarmState.ReturnedUnack)
                {
                    alarm.ReturnTimeDate = ackAlarm.ReturnTimeDate;
                }
                if (ackAlarm.AlarmStateEnum == EnumAlarmState.ActiveAck || ackAlarm.AlarmStateEnum == EnumAlarmState.ReturnedAck)
                {
                    alarm.AckTimeDate = ackAlarm.AckTimeDate;
                }
                // An empty comment on the follow-up never overwrites a comment already on the row.
                if (!string.IsNullOrEmpty(ackAlarm.Commentary))
                {
                    alarm.Commentary = ackAlarm.Commentary;
                }
                // The row's states end up as those of the last record merged, so the next lookup
                // below matches against the updated state.
                alarm.LastAlarmStateEnum = ackAlarm.LastAlarmStateEnum;
                alarm.AlarmStateEnum = ackAlarm.AlarmStateEnum;
                excludeAlarm.Add(ackAlarm);
                // Second step of the chain; a NotAcknowledge record here is not merged and stays
                // its own row.
                ackAlarm = FindLinkedItem(historicAlarmEvents, ackAlarm);
                if (ackAlarm != null && ackAlarm.AlarmStateEnum != EnumAlarmState.Active)
                {
                    if (ackAlarm.AlarmStateEnum == EnumAlarmState.ReturnedAck || ackAlarm.AlarmStateEnum == EnumAlarmState.ReturnedUnack)
                    {
                        alarm.ReturnTimeDate = ackAlarm.ReturnTimeDate;
                    }
                    if (ackAlarm.AlarmStateEnum == EnumAlarmState.ActiveAck || ackAlarm.AlarmStateEnum == EnumAlarmState.ReturnedAck)
                    {
                        alarm.AckTimeDate = ackAlarm.AckTimeDate;
                    }
                    if (!string.IsNullOrEmpty(ackAlarm.Commentary))
                    {
                        alarm.Commentary = ackAlarm.Commentary;
                    }
                    alarm.LastAlarmStateEnum = ackAlarm.LastAlarmStateEnum;
                    alarm.AlarmStateEnum = ackAlarm.AlarmStateEnum;
                    excludeAlarm.Add(ackAlarm);
                }
            }
            return result;
        }

        private AlarmHistItem FindLinkedItem(List<AlarmHistItem> historicAlarmEvents, AlarmHistItem alarm)
        {
			// A follow-up is another record of the same occurrence (start time, tag and alarm type)
			// whose LastAlarmStateEnum equals the alarm's current state.
			AlarmHistItem composedAlarm = historicAlarmEvents.FirstOrDefault((AlarmHistItem x) => x != alarm && x.StartTimeDate == alarm.StartTimeDate && x.TagName == alarm.TagName && x.AlarmType == alarm.AlarmType && x.LastAlarmStateEnum == alarm.AlarmStateEnum);
			if (composedAlarm != null && alarm.AlarmStateEnum == composedAlarm.LastAlarmStateEnum)
			{
				return composedAlarm;
			}
			return null;
		}

        private AlarmHistItem FindPredecessorItem(List<AlarmHistItem> historicAlarmEvents, AlarmHistItem alarm)
        {
            if (alarm != null && alarm.AlarmStateEnum != EnumAlarmState.Active)
            {
                AlarmHistItem composedAlarm = historicAlarmEvents.FirstOrDefault((AlarmHistItem x) =>
					x.TagName == alarm.TagName && x.AlarmType == alarm.AlarmType);
                if (composedAlarm != null && alarm.LastAlarmStateEnum == composedAlarm.AlarmStateEnum)
                {
                    return composedAlarm;
                }
            }
            return null;
        }

#if false // repeat of GAlarm.24.cs
        public override string getIndex()
        {
            return "alarm-object";
        }

        public override void UpdateLanguageExpression()
        {
            if (Kernel.Helpers.LanguageHelper.IsLanguageEnabled)
            {
                foreach (GAlarmPropItem gridConfigField in alarmConfiguration.GridConfig.ColumnsFields)
                {
                    if (gridConfigField != null)
                    {
                        Kernel.Helpers.LanguageHelper.UpdateLanguageDictionary(gridConfigField.Header);
                    }
                }
            }
            base.UpdateLanguageExpression();
        }

        public override void UpdateLanguageChanged()
        {
            if (Kernel.Helpers.LanguageHelper.IsLanguageEnabled)
            {
                for (int i = 0; i < alarmConfiguration.GridConfig.ColumnsFields.Count; i++)
                {
                    GAlarmPropItem columnsField = alarmConfiguration.GridConfig.ColumnsFields[i];
                    // Stops when there are more configured fields than grid columns; fields and
                    // columns are paired by index.
                    if (alarmGrid.Columns.Count <= i)
                    {
                        break;
                    }
                    // Single underscores are doubled because WPF reads "_" in a header as an
                    // access-key marker; "A_B" becomes "A__B" so it displays literally.
                    alarmGrid.Columns[i].Header = Kernel.Helpers.LanguageHelper.GetLanguageValue(columnsField.Header).Replace("_", "__");
                }
                // The base update runs only when language support is enabled.
                base.UpdateLanguageChanged();
            }
        }
#endif

#if false // repeat of GAlarm.24.cs's CmpSerialize (one OnSerializing a type)
        [OnSerializing]
        private void PrepareForSerialization(StreamingContext context)
        {
        }
#endif
    }
}
