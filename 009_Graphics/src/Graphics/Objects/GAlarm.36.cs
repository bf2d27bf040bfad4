using Graphics.Objects.Properties;
using Graphics.Objects.ViewModel;
using Kernel.Alarm;
using Kernel.Tag;
using System;
using System.ComponentModel;
using System.Windows.Controls;

namespace Graphics.Objects
{
    public partial class GAlarm : AbstractGObjectWithoutAction, ICloneable, IEventHandler
    {
#if false // nothing creates it (its other half, in GAlarm.35.2.cs, stands in #if false too)
        private sealed partial class AlarmHolder
        {
            internal bool MatchesPriority(object value)
            {
                if (value == null)
                    return false;
                // Null never matches. Otherwise the value's text is compared case-insensitively
                // with the numeric priority.
                return value.ToString().ToLower() == Alarm.PriorityInt.ToString().ToLower();
            }
        }
#endif

        private sealed class AlarmFilterContext
        {
            public VMAlarm Alarm;

            internal bool MatchesAlarmType(object value)
            {
                if (value == null)
                    return false;
                // Null never matches. Otherwise the comparison ignores case.
                return value.ToString().ToLower() == Alarm.AlarmType.ToString().ToLower();
            }
        }

        private sealed class AlarmTimeSelector
        {
            public bool UseMinimumDate;

            /// <summary>
            /// Events that are not VMAlarm get DateTime.MinValue or MaxValue, so they sort together
            /// at one end of the order.
            /// </summary>
            internal object GetStartTime(IOrderedAlarmEvent alarm)
            {
                var vmAlarm = alarm as VMAlarm;
                if (vmAlarm != null)
                    return vmAlarm.StartTimeDate;
                return (DateTime?)(UseMinimumDate ? DateTime.MinValue : DateTime.MaxValue);
            }

            internal object GetReturnTime(IOrderedAlarmEvent alarm)
            {
                var vmAlarm = alarm as VMAlarm;
                if (vmAlarm != null)
                    return vmAlarm.ReturnTimeDate;
                return (DateTime?)(UseMinimumDate ? DateTime.MinValue : DateTime.MaxValue);
            }

            internal object GetAckTime(IOrderedAlarmEvent alarm)
            {
                var vmAlarm = alarm as VMAlarm;
                if (vmAlarm != null)
                    return vmAlarm.AckTimeDate;
                return (DateTime?)(UseMinimumDate ? DateTime.MinValue : DateTime.MaxValue);
            }

            internal object GetEventTime(IOrderedAlarmEvent alarm)
            {
                var vmAlarm = alarm as VMAlarm;
                if (vmAlarm != null)
                    return vmAlarm.EventTime;
                return (DateTime?)(UseMinimumDate ? DateTime.MinValue : DateTime.MaxValue);
            }
        }

#if false // nothing creates it (GAlarm.35.2.cs's stands in #if false too)
        private sealed class PropertyChangedRelay
        {
            public GAlarm Owner;
            public object Sender;
            public PropertyChangedEventArgs Args;

            internal void InvokePropertyChanged()
            {
                // The relay keeps sender and args so the notification can be raised later through
                // the owner.
                Owner.RaisePropertyChanged(Sender, Args);
            }
        }
#endif

        private sealed class PropItemPathFilter
        {
            public string PathName;

            internal bool MatchesPath(GAlarmPropItem item) => item.Path == PathName;
        }

        private sealed class AlarmInserter
        {
            public EventItem EventItem;
            public GAlarm Owner;

            internal void InsertAlarmsInOrder()
            {
                try
                {
                    // The event becomes a VMAlarm before the window check, so the check reads its
                    // OrderTime; every early exit below must dispose it unless the list already
                    // holds this exact instance.
                    var alarm = new VMAlarm(EventItem, Owner.RefreshAlarm, Owner.alarmConfiguration.AlarmDates);
                    var inRange = true;
                    // The date window applies only when selector index 3 is chosen; any other
                    // selection accepts every event.
                    if (Owner.alarmConfiguration.AlarmType.SelectedIndex == 3)
                    {
                        var dates = Owner.alarmConfiguration.AlarmDates;
                        var start = dates.StartDate.Value;
                        var end = dates.EndDate.Value;
                        var extendEnd = dates.IndexCBEnd == 2;
                        // A reversed range is swapped. After the swap the old start value is the
                        // upper bound, so the five-minute extension follows the start box's index.
                        // Example: start 10:00, end 09:00, IndexCBStart 2 gives a window of 09:00
                        // to 10:05.
                        if (start > end)
                        {
                            (start, end) = (end, start);
                            extendEnd = dates.IndexCBStart == 2;
                        }
                        if (extendEnd)
                            end += TimeSpan.FromMinutes(5);
                        // Both bounds are inclusive.
                        inRange = alarm.OrderTime >= start && alarm.OrderTime <= end;
                    }

                    if (!inRange)
                    {
                        alarm.Dispose();
                        return;
                    }

                    // This instance is already listed, so it is left undisposed because the list
                    // still uses it.
                    if (Owner.alarmEvents.Contains(alarm))
                        return;

                    // An equal entry held by a different instance makes this new object a
                    // duplicate, so only the new one is disposed.
                    if (Owner.alarmEvents.ContainsItem(alarm))
                    {
                        alarm.Dispose();
                        return;
                    }

                    // The history list gets the alarm at the same index, and only when InsertAlarm
                    // reports a non-negative position, which keeps both lists aligned.
                    var index = Owner.InsertAlarm(alarm);
                    if (index >= 0)
                        Owner.historyAlarmEvents.Insert(index, alarm);
                }
                catch
                {
                }
            }
        }

        private sealed class AlarmItemMatcher
        {
            public GAlarmItem Item;
            public int AlarmTypeIndex;

            internal bool MatchesAlarm(IOrderedAlarmEvent alarm)
            {
                // A VMAlarm matches only when CompareTo returns 0 and the type index is equal.
                // Other events fall back to Equals.
                if (alarm is VMAlarm vmAlarm)
                    return vmAlarm.CompareTo(Item) == 0 && vmAlarm.AlarmTypeIndex == AlarmTypeIndex;
                return alarm.Equals(Item);
            }
        }

        private sealed class ColumnSortMatcher
        {
            public string SortPath;

            internal bool MatchesSortPath(DataGridColumn column) => column.SortMemberPath == SortPath;
        }

        private sealed class NewerHistoryFilter
        {
            public AlarmHistItem Reference;

            internal bool IsNewerSameEvent(AlarmHistItem item)
            {
                if (item.TagName != Reference.TagName)
                    return false;
                if (item.Type != Reference.Type)
                    return false;
                // The comparison is strict, so an entry with equal ticks does not count as newer.
                return item.OrderTime.Ticks > Reference.OrderTime.Ticks;
            }
        }

        private sealed class NextStateMatch
        {
            public AlarmHistItem Reference;

            internal bool IsOlderSameEvent(AlarmHistItem item)
            {
                if (item.TagName != Reference.TagName)
                    return false;
                if (item.Type != Reference.Type)
                    return false;
                // The comparison is strict, so an entry with equal ticks does not count as older.
                return item.OrderTime.Ticks < Reference.OrderTime.Ticks;
            }
        }

        private sealed class FilterMatcher
        {
            public string ExpectedValue;

            internal bool MatchesValue(object value)
            {
                if (value == null)
                    return false;
                // Unlike the priority and type matchers, this comparison is case-sensitive.
                return value.ToString() == ExpectedValue;
            }
        }

        private sealed class TagLookup
        {
            public string TagName;

            /// <summary>
            /// Both names are upper-cased so tag lookup ignores case.
            /// </summary>
            internal bool MatchesTagName(GAlarmItem item) => item.TagName.ToUpper().Equals(TagName.ToUpper());
        }
    }
}
