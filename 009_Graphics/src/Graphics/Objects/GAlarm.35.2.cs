using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using ConfigSuite.AttributeHelper;
using Graphics.Objects.Properties;
using Graphics.Objects.ViewModel;
using ImagesEditor;
using Kernel;
using Kernel.Alarm;
using Kernel.Tag;

namespace Graphics.Objects
{
    public partial class GAlarm : AbstractGObjectWithoutAction, ICloneable, IEventHandler
    {
#if false // repeat of GAlarm.36.cs
        private sealed partial class AlarmHolder
        {
            internal bool MatchesAlarmType(object value)
            {
                if (value == null)
                    return false;
                // Compared case-insensitively through ToLower on both sides. A null value never
                // matches.
                return value.ToString().ToLower() == AlarmViewModel.AlarmType.ToString().ToLower();
            }
        }
#endif

        private sealed class AlarmDateSelector
        {
            public bool IsFiltered;

            /// <summary>
            /// For sorting, a non-VMAlarm item gets MinValue when filtered and MaxValue otherwise,
            /// so it sorts to one end of the list. The same rule applies in the three getters
            /// below.
            /// </summary>
            internal object GetStartTime(IOrderedAlarmEvent alarm)
            {
                var viewModel = alarm as Graphics.Objects.ViewModel.VMAlarm;
                if (viewModel != null)
                    return viewModel.StartTimeDate;
                return IsFiltered ? DateTime.MinValue : DateTime.MaxValue;
            }

            internal object GetReturnTime(IOrderedAlarmEvent alarm)
            {
                var viewModel = alarm as Graphics.Objects.ViewModel.VMAlarm;
                if (viewModel != null)
                    return viewModel.ReturnTimeDate;
                return IsFiltered ? DateTime.MinValue : DateTime.MaxValue;
            }

            internal object GetAckTime(IOrderedAlarmEvent alarm)
            {
                var viewModel = alarm as Graphics.Objects.ViewModel.VMAlarm;
                if (viewModel != null)
                    return viewModel.AckTimeDate;
                return IsFiltered ? DateTime.MinValue : DateTime.MaxValue;
            }

            internal object GetEventTime(IOrderedAlarmEvent alarm)
            {
                var viewModel = alarm as Graphics.Objects.ViewModel.VMAlarm;
                if (viewModel != null)
                    return viewModel.EventTime;
                return IsFiltered ? DateTime.MinValue : DateTime.MaxValue;
            }
        }

#if false // repeat of GAlarm.36.cs
        private sealed class PropertyChangedRelay
        {
            public GAlarm Owner;
            public object Sender;
            public PropertyChangedEventArgs EventArgs;

            internal void RaisePropertyChanged()
            {
                Owner.OnElementPropertyChanged(Sender, EventArgs);
            }
        }
#endif

        private sealed class AlarmTypePathHolder
        {
            public string Path;

            internal bool MatchesPath(GAlarmPropItem item)
            {
                return item.Path == Path;
            }
        }

        private sealed class AlarmEventContext
        {
            public Kernel.Alarm.EventItem EventItem;
            public GAlarm Owner;

            /// <summary>
            /// Builds a view-model for one incoming event, keeps it only if it falls in the
            /// selected date window and is not already listed, then inserts it in order. Any
            /// exception drops the event without reporting it.
            /// </summary>
            internal void SyncAlarms()
            {
                try
                {
                    var alarm = new Graphics.Objects.ViewModel.VMAlarm(EventItem, new Graphics.Objects.ViewModel.VMAlarm.AlarmHandler(Owner.RefreshAlarm), Owner.alarmConfiguration.AlarmDates);
                    // Only alarm-type index 3 is checked against the date window; every other
                    // selection accepts the event at once.
                    bool accepted = Owner.alarmConfiguration.AlarmType.SelectedIndex != 3;

                    if (!accepted)
                    {
                        DateTime rookieTime = Owner.alarmConfiguration.AlarmDates.StartDate.Value;
                        DateTime endTime = Owner.alarmConfiguration.AlarmDates.EndDate.Value;
                        bool enableRookieTime = Owner.alarmConfiguration.AlarmDates.IndexCBStart == 2;
                        bool enableEndTime = Owner.alarmConfiguration.AlarmDates.IndexCBEnd == 2;

                        // A start later than the end is swapped so the window is never empty. The
                        // "use this bound" flags are swapped along with the dates so each flag
                        // stays with its own date.
                        if (rookieTime > endTime)
                        {
                            var t = endTime;
                            endTime = rookieTime;
                            rookieTime = t;
                            var t1 = enableEndTime;
                            enableEndTime = enableRookieTime;
                            enableRookieTime = t1;
                        }
                        // When the end bound is enabled, five minutes are added to it. For
                        // example, an end of 10:00 accepts events ordered up to 10:05.
                        if (enableEndTime)
                            endTime += TimeSpan.FromMinutes(5d);

                        // Both bounds are inclusive. The check uses the dates whether or not their
                        // enable flags are set; the flags only decide the five-minute extension.
                        accepted = alarm.OrderTime >= rookieTime && alarm.OrderTime <= endTime;
                    }

                    if (!accepted)
                    {
                        alarm.Dispose();
                        return;
                    }

                    // A reference already in the list needs no work. It returns without Dispose
                    // because that same instance is in use.
                    if (Owner.alarmEvents.Contains(alarm))
                        return;

                    // An equal but separate item is already listed, so this new duplicate is
                    // disposed before it is dropped.
                    if (ExtensionObservableCollection.ContainsItem(Owner.alarmEvents, alarm))
                    {
                        alarm.Dispose();
                        return;
                    }

                    // A negative index means no row is inserted; the row list mirrors the event
                    // list only for non-negative indexes.
                    int index = Owner.InsertAlarmAndRestoreScroll(alarm);
                    if (index >= 0)
                        Owner.alarmRows.Insert(index, alarm);
                }
                catch
                {
                }
            }
        }

        private sealed class AlarmMatchContext
        {
            public GAlarmItem Item;
            public int AlarmTypeIndex;

            /// <summary>
            /// A plain event is matched by Equals. A VMAlarm needs both CompareTo equal to zero and
            /// the same alarm-type index.
            /// </summary>
            internal bool MatchesItem(IOrderedAlarmEvent alarm)
            {
                var viewModel = alarm as Graphics.Objects.ViewModel.VMAlarm;
                if (viewModel == null)
                    return alarm.Equals(Item);
                if (viewModel.CompareTo(Item) != 0)
                    return false;
                return viewModel.AlarmTypeIndex == AlarmTypeIndex;
            }
        }

#if false // repeat of GAlarm.36.cs
        private sealed class ColumnSortMatcher
        {
            public string SortPath;

            internal bool MatchesSortPath(DataGridColumn column)
            {
                return column.SortMemberPath == SortPath;
            }
        }
#endif

        private sealed class HistoryNewerCheck
        {
            public AlarmHistItem Reference;

            internal bool IsNewerThan(AlarmHistItem i)
            {
                // Matches an entry for the same tag and type with a strictly later order time;
                // equal times do not count.
                return i.TagName == Reference.TagName && i.Type == Reference.Type && i.OrderTime > Reference.OrderTime;
            }
        }

        private sealed class HistoryOlderCheck
        {
            public AlarmHistItem Reference;

            internal bool IsOlderThan(AlarmHistItem i)
            {
                // Strictly earlier entry for the same tag and type; equal times do not count.
                return i.TagName == Reference.TagName && i.Type == Reference.Type && i.OrderTime < Reference.OrderTime;
            }
        }

        private sealed class ValueStringMatcher
        {
            public string ExpectedValue;

            internal bool MatchesValue(object value)
            {
                if (value == null)
                    return false;
                // Exact, case-sensitive comparison of the value's string form. A null value never
                // matches.
                return value.ToString() == ExpectedValue;
            }
        }

        private sealed class TagMatcher2
        {
            public string TagName;

            internal bool MatchesTagName(GAlarmItem item)
            {
                // Case-insensitive tag comparison. A null TagName on either side throws.
                return item.TagName.ToUpper().Equals(TagName.ToUpper());
            }
        }
    }
}
