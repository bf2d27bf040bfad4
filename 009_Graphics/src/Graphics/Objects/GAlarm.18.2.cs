/*
 * Routes events received by a GAlarm display through four paths, chosen by the event id, the alarm
 * type selector and the event's Aux text: turning one alarm limit on or off, updating live alarm
 * rows, changing the date window, and turning a state change into a history row. The non-date
 * paths read ev.Info as an object array whose slot 1 is a property name and whose slot 2 is the
 * source GAlarmItem. The date path cancels pending acknowledgement work, clears alarmEvents,
 * changes a date and restarts polling. History rows pass through optional grouping and a
 * date-range filter before they are inserted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Memento;
using WPFHelpers;
using ConfigSuite.AttributeHelper;
using ConfigSuite.FileHelper;
using SymbolFactory.Serialization;
using Configuration;
using System.Printing;
using System.Windows.Controls;
using FactoryPanel.Configuration;
using Kernel.Alarm;
using Graphics.Objects.ViewModel;
using Kernel.Tag;
using FactoryPanel.Controller;
using ServiceCommonTypes.Tags;

namespace Graphics.Objects
{
    public partial class GAlarm : AbstractGObjectWithoutAction, ICloneable, IEventHandler
    {
        #region IEventHandler Members

        public void ProcessEvent(IEvent ev)
        {
            // Events that arrive after disposal are ignored.
            if (disposed)
                return;

            if (ev.Id < 0)
            {
                // Negative ids other than -1 are ignored. Id -1 signals that one limit's IsEnabled
                // flag changed, and slot 1 names that limit as Enable_ followed by the limit name.
                if (ev.Id != -1)
                    return;

                // enable/disable of a single alarm limit
                string propertyName = ((object[])ev.Info)[1] as string;
                AlarmFields field;
                switch (propertyName)
                {
                    case "Enable_Hi":
                        field = AlarmFields.Hi;
                        break;

                    case "Enable_Lo":
                        field = AlarmFields.Lo;
                        break;

                    case "Enable_HiHi":
                        field = AlarmFields.HiHi;
                        break;

                    case "Enable_LoLo":
                        field = AlarmFields.LoLo;
                        break;

                    case "Enable_True":
                        field = AlarmFields.True;
                        break;

                    case "Enable_False":
                        field = AlarmFields.False;
                        break;

                    case "Enable_Freeze":
                        field = AlarmFields.Freeze;
                        break;

                    case "Enable_WatchDog":
                        field = AlarmFields.WatchDog;
                        break;

                    case "Enable_Deviation":
                        field = AlarmFields.Deviation;
                        break;

                    case "Enable_Enumeration":
                        field = AlarmFields.Enumeration;
                        break;

                    // An unrecognised name falls back to LoLo, so the event is handled as if the
                    // LoLo limit changed.
                    default:
                        field = AlarmFields.LoLo;
                        break;
                }

                Properties.GAlarmItem alarmItem = ((object[])ev.Info)[2] as Properties.GAlarmItem;
                int tagIndex;
                // Aux carries the tag index for the enable subscription, and a non-numeric Aux
                // returns before any field bit changes.
                if (!int.TryParse(ev.Aux, out tagIndex))
                    return;

                ITagProperty enableProperty = alarmItem.GetAlarmProperty((int)field, "IsEnabled");
                if (enableProperty == null)
                    return;

                // Enabling sets the field bit and subscribes to the alarm. Disabling clears the
                // bit and subscribes through subscribeAlarmPropEnable for this tag index. For
                // example, Fields Hi|Lo becomes Hi when Lo is disabled.
                if (enableProperty.ValueBool)
                {
                    alarmItem.Fields |= field;
                    alarmItem.Subscribe(this, subscriberName, enableProperty.ValueBool, GetSubscriptionOptions());
                    return;
                }

                alarmItem.Fields &= ~field;
                alarmItem.subscribeAlarmPropEnable(this, subscriberName, true, tagIndex);
                // With alarm type index 0, rows already shown for this tag and limit are removed.
                if (alarmConfiguration.AlarmType.SelectedIndex == 0)
                    RemoveMatchingAlarms((int)field, alarmItem.TagName);
                return;
            }

            // For alarm type index 0, ev.Id is the AlarmFields value and slot 0 is the alarm
            // index; rows change only for enabled limits.
            if (alarmConfiguration.AlarmType.SelectedIndex == 0)
            {
                int alarmIndex = (int)((object[])ev.Info)[0];
                string changedProperty = ((object[])ev.Info)[1] as string;
                Properties.GAlarmItem sourceGAlarm = ((object[])ev.Info)[2] as Properties.GAlarmItem;
                AlarmFields changedField = (AlarmFields)Enum.ToObject(typeof(AlarmFields), ev.Id);
                ITagProperty enable = sourceGAlarm.GetAlarmProperty(alarmIndex, "IsEnabled");

                if (enable != null && enable.ValueBool)
                {
                    // A null or State change re-evaluates the whole alarm row. Any other property
                    // only updates that property on the matching shown row, if there is one.
                    if (changedProperty == null || changedProperty == "State")
                    {
                        updateAlarm(sourceGAlarm, alarmIndex, changedField, false);
                    }
                    else
                    {
                        VMAlarm vmAlarm = FindMatchingAlarm(sourceGAlarm, alarmIndex) as VMAlarm;
                        if (vmAlarm != null)
                            vmAlarm.updateProperties(changedProperty);
                    }
                }

                // The view is refreshed even when the limit is disabled and nothing changed.
                if (alarmsView != null)
                    alarmsView.Refresh();
                return;
            }

            // Aux text AlamsDates marks a change of a date tag, with id 0 for the start of the
            // window and id 1 for the end. It is an exact string comparison, so the sender must
            // use the same spelling.
            if (ev.Aux == "AlamsDates")
            {
                string dateTagName = ((object[])ev.Info)[0] as string;
                string rawTagName = ((object[])ev.Info)[0].ToString();
                // The tag is looked up with any @ removed, and both the lookup result and the name
                // from slot 0 must be present.
                ITagProperty dateTag = ViewerTagManager.GetTagProperty(TagKey.FormatTagName(rawTagName.Replace("@", "")), 0, true);
                if (dateTag == null || string.IsNullOrEmpty(dateTagName))
                    return;

                // Running acknowledgement work is cancelled and its source dropped before the
                // event list is cleared under its lock.
                if (ackCancelSource != null)
                {
                    ackCancelSource.Cancel();
                    ackCancelToken.WaitHandle.WaitOne();
                    ackCancelSource = null;
                }

                lock (alarmEvents)
                {
                    alarmEvents.Clear();
                }

                DateTime parsedDate;
                // A DateTime tag is used directly, and any other type must parse as text,
                // otherwise the date stays unchanged. Ids other than 0 and 1 change no date but
                // still clear the list and restart.
                if (ev.Id == 0)
                {
                    if (ViewerTagManager.GetTagType(dateTagName) == "DateTime")
                        alarmConfiguration.AlarmDates.StartDate = dateTag.ValueDateTime;
                    else if (DateTime.TryParse(dateTag.ValueString, out parsedDate))
                        alarmConfiguration.AlarmDates.StartDate = parsedDate;
                }
                else if (ev.Id == 1)
                {
                    if (ViewerTagManager.GetTagType(dateTagName) == "DateTime")
                        alarmConfiguration.AlarmDates.EndDate = dateTag.ValueDateTime;
                    else if (DateTime.TryParse(dateTag.ValueString, out parsedDate))
                        alarmConfiguration.AlarmDates.EndDate = parsedDate;
                }

                // Alarm type index 3 also drops PendingDate and restarts refresh, and every date
                // event restarts polling.
                if (AlarmConfiguration.AlarmType.SelectedIndex == 3)
                {
                    PendingDate = null;
                    RestartRefresh(true);
                }

                RestartPolling(true);
                return;
            }

            // All remaining events become history rows, and only State changes count.
            int stateIndex = (int)((object[])ev.Info)[0];
            string stateProperty = ((object[])ev.Info)[1] as string;
            Properties.GAlarmItem stateItem = ((object[])ev.Info)[2] as Properties.GAlarmItem;
            if (stateProperty != "State")
                return;

            ITagProperty state = stateItem.GetAlarmProperty(stateIndex, "State");
            ITagProperty lastState = stateItem.GetAlarmProperty(stateIndex, "LastState");
            string tagName = stateItem == null ? string.Empty : stateItem.ToString();
            // Only the segment after the last slash is used as the tag name, so a/b/Level gives
            // Level.
            if (tagName.Contains("/"))
                tagName = tagName.Substring(tagName.LastIndexOf('/') + 1);

            // When the state becomes 1 from 0, 2 or 4, the current value is read from the tag's ;0
            // property, so the row shows the value at that moment.
            if (!string.IsNullOrEmpty(tagName) && state.ValueInt == 1 &&
                (lastState.ValueInt == 4 || lastState.ValueInt == 2 || lastState.ValueInt == 0))
            {
                ITagProperty valueTag = ViewerTagManager.GetTagProperty(tagName + ";0", false);
                if (valueTag != null)
                    stateItem.TagValue = GetTagDisplayValue(valueTag);
            }

            // Enum.Format with g yields the field name, or the number itself if stateIndex matches
            // no defined field; the result keys the commentary lookup.
            string fieldName = Enum.Format(typeof(AlarmFields), stateIndex, "g");
            stateItem.AckCommentary = GetCommentary(tagName, fieldName);
            // This VMAlarm only supplies the values for the history item and is disposed at the
            // end.
            VMAlarm alarm = new VMAlarm(stateItem, stateIndex, null, alarmConfiguration.AlarmDates);

            if (IsTagValueConfigured() || alarm.IsEnumeration)
            {
                ITagProperty currentValue = ViewerTagManager.GetTagProperty(alarm.TagName + ";0", false);
                if (currentValue != null)
                    alarm.TagValue = GetTagDisplayValue(currentValue);
            }

            // A missing start time falls back to now, and enumeration alarms take TypeAlarm
            // instead of Type.
            AlarmHistItem histItem = new AlarmHistItem()
            {
                PriorityInt = alarm.PriorityInt,
                MessageString = alarm.MessageString,
                GroupString = alarm.GroupString,
                StartTimeDate = alarm.StartTimeDate.HasValue ? alarm.StartTimeDate.Value : DateTime.Now,
                ReturnTimeDate = alarm.ReturnTimeDate,
                AckTimeDate = alarm.AckTimeDate,
                AlarmStateEnum = alarm.AlarmStateEnum,
                LastAlarmStateEnum = alarm.LastAlarmStateEnum,
                TagName = alarm.TagName,
                TagDescription = alarm.TagDescription,
                TagValue = alarm.TagValue,
                Type = stateIndex == (int)AlarmFields.Enumeration ? alarm.TypeAlarm : alarm.Type,
                AlarmType = alarm.AlarmType,
                Commentary = alarm.Commentary
            };

            // With grouping on, shown history items are mapped back to their events, and the one
            // FindPredecessorItem picks for the new item is removed before the new row is
            // considered.
            if (AlarmConfiguration.GroupHistAlarms.Value)
            {
                Dictionary<AlarmHistItem, IOrderedAlarmEvent> shownItems = new Dictionary<AlarmHistItem, IOrderedAlarmEvent>();
                foreach (IOrderedAlarmEvent alarmEvent in alarmEvents)
                {
                    VMAlarm shownAlarm = alarmEvent as VMAlarm;
                    if (shownAlarm == null)
                        continue;

                    AlarmHistItem shownItem = shownAlarm.Alarm as AlarmHistItem;
                    if (shownItem != null)
                        shownItems.Add(shownItem, alarmEvent);
                }

                AlarmHistItem predecessor = FindPredecessorItem(shownItems.Keys.ToList(), histItem);
                IOrderedAlarmEvent predecessorEvent;
                if (predecessor != null && shownItems.TryGetValue(predecessor, out predecessorEvent))
                    alarmEvents.Remove(predecessorEvent);
            }

            VMAlarm histAlarm = new VMAlarm(histItem, RefreshAlarm, alarmConfiguration.AlarmDates);
            // The item's OriginalName is copied when it differs from its tag name or when the new
            // row has none.
            if (!stateItem.OriginalName.Equals(stateItem.TagName) || string.IsNullOrEmpty(histAlarm.OriginalName))
                histAlarm.OriginalName = stateItem.OriginalName;

            // Both dates must be set, because .Value throws on a null DateTime?. Selector index 2
            // flags a bound as now.
            DateTime startDate = alarmConfiguration.AlarmDates.StartDate.Value;
            DateTime now = DateTime.Now;
            DateTime endDate = alarmConfiguration.AlarmDates.EndDate.Value;
            bool startIsNow = alarmConfiguration.AlarmDates.IndexCBStart == 2;
            bool endIsNow = alarmConfiguration.AlarmDates.IndexCBEnd == 2;

            // Reversed bounds are swapped together with their flags, so a start of 10:00 and an
            // end of 09:00 become a window from 09:00 to 10:00.
            if (startDate > endDate)
            {
                DateTime swapDate = startDate;
                startDate = endDate;
                endDate = swapDate;

                bool swapFlag = startIsNow;
                startIsNow = endIsNow;
                endIsNow = swapFlag;
            }

            // An end flagged at index 2 gets five minutes of slack. In the swapped window above
            // the end becomes 10:05, so an alarm started at 10:03 passes the relative test.
            if (endIsNow)
                endDate += TimeSpan.FromMinutes(5d);

            bool inRange;
            // In absolute mode the bounds are tested against the current time, not the alarm, and
            // an end flag makes the end test always pass. Otherwise the alarm's start time must
            // lie within both bounds, inclusive.
            if (alarmConfiguration.AlarmDates.IsAbsolut)
                inRange = startDate <= now && (endDate >= now | endIsNow);
            else
                inRange = histAlarm.StartTimeDate >= startDate && histAlarm.StartTimeDate <= endDate;

            if (inRange)
            {
                // A row already present is disposed rather than inserted twice.
                if (alarmEvents.ContainsItem(histAlarm))
                    histAlarm.Dispose();
                else
                    InsertAlarmAndRestoreScroll(histAlarm);
            }

            alarm.Dispose();
        }

        #endregion

    }
}
