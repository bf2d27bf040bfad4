/*
 * Handles events for an alarm display object and picks one of four paths from the event's Id and
 * Aux. Id -1 is an enable-flag change: it updates the item's field mask and subscription. With
 * alarm type index 0, other events update or refresh matching rows. An Aux of "AlamsDates" resets
 * the date range and restarts blinking. Any other "State" change becomes a history row, which is
 * inserted into alarmEvents when it falls inside the configured date range.
 */
using Graphics.Objects.Properties;
using Graphics.Objects.ViewModel;
using Kernel;
using Kernel.Alarm;
using Kernel.Tag;
using ServiceCommonTypes.Tags;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Graphics.Objects
{
    public partial class GAlarm : AbstractGObjectWithoutAction, ICloneable, IEventHandler
    {
        public void ProcessEvent(IEvent ev)
        {
            // Events that arrive after disposal are ignored, so a disposed object gets no
            // subscription or list change.
            if (disposed)
                return;

            // Negative ids are control events, and only -1 is handled: a change of one enable
            // flag. For it, ev.Info is an object array whose slot 1 holds the property name and
            // slot 2 the GAlarmItem.
            if (ev.Id < 0)
            {
                if (ev.Id != -1)
                    return;

                string propName = ((object[])ev.Info)[1] as string;
                AlarmFields field;
                // Each listed "Enable_" name maps to one AlarmFields flag. Any other name,
                // including null, falls through to LoLo.
                switch (propName)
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
                    default:
                        field = AlarmFields.LoLo;
                        break;
                }

                GAlarmItem visAlPr = ((object[])ev.Info)[2] as GAlarmItem;
                int alarmRefreshRate;
                // ev.Aux carries the refresh rate as text. A value that is not an integer aborts
                // before the mask changes.
                if (!int.TryParse(ev.Aux, out alarmRefreshRate))
                    return;

                // The field, cast to int, selects that alarm's IsEnabled property. If the item has
                // none, nothing changes.
                ITagProperty enabled = visAlPr.GetAlarmProperty((int)field, "IsEnabled");
                if (enabled == null)
                    return;

                if (enabled.ValueBool)
                {
                    // When enabled, the field's bit is set in the item's mask (a mask of Hi with
                    // Lo enabled becomes Hi|Lo). The item is then subscribed with the flag and
                    // with whether a group column exists.
                    visAlPr.Fields = visAlPr.Fields | field;
                    visAlPr.Subscribe(this, engine, enabled.ValueBool, HasGroupColumn());
                }
                else
                {
                    // When disabled, the bit is cleared and only the enable property stays
                    // subscribed, at the parsed rate, so a later re-enable reaches this method
                    // again. With alarm type index 0, alarms of this field and tag are also taken
                    // out of the list.
                    visAlPr.Fields = visAlPr.Fields & ~field;
                    visAlPr.subscribeAlarmPropEnable(this, engine, true, alarmRefreshRate);
                    if (alarmConfiguration.AlarmType.SelectedIndex == 0)
                        ExtractMatchingAlarms((int)field, visAlPr.TagName);
                }
                return;
            }

            // Here slot 0 of ev.Info is the field id, slot 1 the changed property name and slot 2
            // the item.
            if (alarmConfiguration.AlarmType.SelectedIndex == 0)
            {
                int idAlPr = (int)((object[])ev.Info)[0];
                string refreshTitle = ((object[])ev.Info)[1] as string;
                GAlarmItem visAlPr = ((object[])ev.Info)[2] as GAlarmItem;
                AlarmFields idAlPr1 = (AlarmFields)Enum.ToObject(typeof(AlarmFields), ev.Id);
                ITagProperty enabled = visAlPr.GetAlarmProperty(idAlPr, "IsEnabled");

                // Only enabled alarms change. A null or "State" title rebuilds the row through
                // updateAlarm; any other title updates just that property on the row
                // FindMatchingAlarm returns.
                if (enabled != null && enabled.ValueBool)
                {
                    if (refreshTitle == null || refreshTitle == "State")
                    {
                        updateAlarm(visAlPr, idAlPr, idAlPr1, false);
                    }
                    else
                    {
                        VMAlarm item = FindMatchingAlarm(visAlPr, idAlPr) as VMAlarm;
                        if (item != null)
                            item.updateProperties(refreshTitle);
                    }
                }

                // The view is refreshed even when the alarm was disabled or no row matched.
                if (alarmView != null)
                    alarmView.Refresh();
                return;
            }

            // For date events, slot 0 of ev.Info is the tag name, and "@" is removed before the
            // lookup. Id 0 sets the start date and id 1 the end date.
            if (ev.Aux == "AlamsDates")
            {
                string tagName = ((object[])ev.Info)[0] as string;
                ITagProperty dateTag = ViewerTagManager.GetTagProperty(TagKey.FormatTagName(((object[])ev.Info)[0].ToString().Replace("@", "")), 0, true);
                if (dateTag == null || string.IsNullOrEmpty(tagName))
                    return;

                // Blinking is cancelled and the call waits on alarmCancelToken's handle, so the
                // list is cleared only after that wait returns.
                if (blinkTokenSource != null)
                {
                    blinkTokenSource.Cancel();
                    alarmCancelToken.WaitHandle.WaitOne();
                    blinkTokenSource = null;
                }

                // The list is emptied under its own lock, and later receives refill it for the new
                // range.
                lock (alarmEvents)
                {
                    alarmEvents.Clear();
                }

                if (ev.Id == 0)
                {
                    DateTime startDate;
                    // DateTime tags are read directly, while other tags are parsed from text. An
                    // unparsable value leaves the date as it was.
                    if (ViewerTagManager.GetTagType(tagName) == "DateTime")
                        alarmConfiguration.AlarmDates.StartDate = dateTag.ValueDateTime;
                    else if (DateTime.TryParse(dateTag.ValueString, out startDate))
                        alarmConfiguration.AlarmDates.StartDate = startDate;
                }
                else if (ev.Id == 1)
                {
                    DateTime endDate;
                    if (ViewerTagManager.GetTagType(tagName) == "DateTime")
                        alarmConfiguration.AlarmDates.EndDate = dateTag.ValueDateTime;
                    else if (DateTime.TryParse(dateTag.ValueString, out endDate))
                        alarmConfiguration.AlarmDates.EndDate = endDate;
                }

                // With alarm type index 3, the cached date filter is dropped and periodic receive
                // restarts. Blinking restarts in every case.
                if (AlarmConfiguration.AlarmType.SelectedIndex == 3)
                {
                    alarmDateFilter = null;
                    StartPeriodicReceive(true);
                }
                RestartBlink(true);
                return;
            }

            {
                // For the remaining events, only a "State" change produces a history row.
                int idAlPr = (int)((object[])ev.Info)[0];
                string refreshTitle = ((object[])ev.Info)[1] as string;
                GAlarmItem visAlPr = ((object[])ev.Info)[2] as GAlarmItem;
                if (refreshTitle != "State")
                    return;

                ITagProperty state = visAlPr.GetAlarmProperty(idAlPr, "State");
                ITagProperty lastState = visAlPr.GetAlarmProperty(idAlPr, "LastState");
                // The tag name is the text after the last '/', so "Area/Pump1" gives "Pump1".
                string tagName = visAlPr != null ? visAlPr.ToString() : string.Empty;
                if (tagName.Contains("/"))
                    tagName = tagName.Substring(tagName.LastIndexOf('/') + 1);

                // When the state is 1 and the last state is 4, 2 or 0, the tag's current value,
                // read as "name;0", is copied onto the item.
                if (!string.IsNullOrEmpty(tagName) && state.ValueInt == 1
                    && (lastState.ValueInt == 4 || lastState.ValueInt == 2 || lastState.ValueInt == 0))
                {
                    ITagProperty valueTag = ViewerTagManager.GetTagProperty(tagName + ";0", false);
                    if (valueTag != null)
                        visAlPr.TagValue = GetTagValueText(valueTag);
                }

                // The "g" format gives the field's member name, or its number if no member
                // matches. Together with the tag name, this fetches the acknowledgement
                // commentary.
                string fieldName = Enum.Format(typeof(AlarmFields), idAlPr, "g");
                visAlPr.AckCommentary = GetCommentary(tagName, fieldName);

                // This temporary VMAlarm supplies the derived display values that are copied into
                // the history item, and it is disposed at the end.
                VMAlarm alarm = new VMAlarm(visAlPr, idAlPr, null, alarmConfiguration.AlarmDates);
                if (HasTagValueColumn() || alarm.IsEnumeration)
                {
                    ITagProperty valueTag = ViewerTagManager.GetTagProperty(alarm.TagName + ";0", false);
                    if (valueTag != null)
                        alarm.TagValue = GetTagValueText(valueTag);
                }

                AlarmHistItem histItem = new AlarmHistItem();
                histItem.PriorityInt = alarm.PriorityInt;
                histItem.MessageString = alarm.MessageString;
                histItem.GroupString = alarm.GroupString;
                // A missing start time falls back to the current time.
                histItem.StartTimeDate = alarm.StartTimeDate.HasValue ? alarm.StartTimeDate.Value : DateTime.Now;
                histItem.ReturnTimeDate = alarm.ReturnTimeDate;
                histItem.AckTimeDate = alarm.AckTimeDate;
                histItem.AlarmStateEnum = alarm.AlarmStateEnum;
                histItem.LastAlarmStateEnum = alarm.LastAlarmStateEnum;
                histItem.TagName = alarm.TagName;
                histItem.TagDescription = alarm.TagDescription;
                histItem.TagValue = alarm.TagValue;
                // Enumeration alarms store TypeAlarm instead of Type.
                histItem.Type = idAlPr != (int)AlarmFields.Enumeration ? alarm.Type : alarm.TypeAlarm;
                histItem.AlarmType = alarm.AlarmType;
                histItem.Commentary = alarm.Commentary;

                // With grouping on, history rows already in the list are keyed by their
                // AlarmHistItem. The row whose item FindNextAlarmState returns for the new item is
                // removed, so the new state takes its place.
                if (AlarmConfiguration.GroupHistAlarms.Value)
                {
                    Dictionary<AlarmHistItem, IOrderedAlarmEvent> histAlarms = new Dictionary<AlarmHistItem, IOrderedAlarmEvent>();
                    foreach (IOrderedAlarmEvent el in alarmEvents)
                    {
                        VMAlarm vmAlarm = el as VMAlarm;
                        if (vmAlarm != null)
                        {
                            AlarmHistItem hist = vmAlarm.Alarm as AlarmHistItem;
                            if (hist != null)
                                histAlarms.Add(hist, el);
                        }
                    }

                    AlarmHistItem nextState = FindNextAlarmState(histAlarms.Keys.ToList(), histItem);
                    IOrderedAlarmEvent previous;
                    if (nextState != null && histAlarms.TryGetValue(nextState, out previous))
                        alarmEvents.Remove(previous);
                }

                VMAlarm histAlarm = new VMAlarm(histItem, new VMAlarm.AlarmHandler(RefreshAlarm), alarmConfiguration.AlarmDates);
                // The original name is copied when the item's name differs from its tag name, or
                // when the new row has none.
                if (!visAlPr.OriginalName.Equals(visAlPr.TagName) || string.IsNullOrEmpty(histAlarm.OriginalName))
                    histAlarm.OriginalName = visAlPr.OriginalName;

                DateTime start = alarmConfiguration.AlarmDates.StartDate.Value;
                DateTime now = DateTime.Now;
                DateTime end = alarmConfiguration.AlarmDates.EndDate.Value;
                bool startIsNow = alarmConfiguration.AlarmDates.IndexCBStart == 2;
                bool endIsNow = alarmConfiguration.AlarmDates.IndexCBEnd == 2;

                // A reversed range is swapped together with its "now" flags, so start 10:00 and
                // end 09:00 become 09:00 to 10:00.
                if (start > end)
                {
                    DateTime swapDate = end;
                    end = start;
                    start = swapDate;
                    bool swapFlag = endIsNow;
                    endIsNow = startIsNow;
                    startIsNow = swapFlag;
                }

                // An end that tracks now (index 2) gets five minutes of slack, so alarms arriving
                // just after the range was set still fall inside it.
                if (endIsNow)
                    end = end + TimeSpan.FromMinutes(5d);

                bool inRange;
                // In absolute mode, the current time is tested: start must have passed, and end
                // must lie ahead or track now. Otherwise, the alarm's start time must lie within
                // start and end, both ends included.
                if (alarmConfiguration.AlarmDates.IsAbsolut)
                    inRange = start <= now && (end >= now | endIsNow);
                else
                    inRange = histAlarm.StartTimeDate >= start && histAlarm.StartTimeDate <= end;

                if (inRange)
                {
                    // A row already in the list is not added twice, and the unused copy is
                    // disposed.
                    if (!ExtensionObservableCollection.ContainsItem(alarmEvents, histAlarm))
                        InsertAlarm(histAlarm);
                    else
                        histAlarm.Dispose();
                }

                alarm.Dispose();
            }
        }
    }
}
