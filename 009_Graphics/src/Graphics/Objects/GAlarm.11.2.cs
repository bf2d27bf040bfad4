/*
 * Reorders the alarm events by a named column. It picks a key selector from the column name,
 * orders the collection ascending or descending, and writes the result back into that same
 * collection. It then points the grid at it, refreshes the view and reapplies the grid selection,
 * all while holding a lock on the event collection.
 */
using ConfigSuite.AttributeHelper;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Kernel;
using Kernel.Alarm;
using Kernel.Tag;
using WPFHelpers.Controls;

namespace Graphics.Objects
{
    public partial class GAlarm : AbstractGObjectWithoutAction, ICloneable, IEventHandler
    {
        /// <summary>
        /// Select and sort logic and set down to display. 
        /// It can be sorting by one or with depth sort sorting
        /// </summary>
        private void ApplySort(string sortOn, bool sortDepth)
        {
            // When alarmEvents is null the method does nothing: no lock, no grid update and no
            // refresh.
            if (alarmEvents != null)
                lock (alarmEvents)
                {
                    IEnumerable<IOrderedAlarmEvent> orderel;
                    // Each column name maps to one property of the event cast to VMAlarm. Events
                    // that are not a VMAlarm yield a null key through the ?. operator, and the
                    // default comparer places null keys first when ascending.
                    Func<IOrderedAlarmEvent, object> colsort = null;

                    switch (sortOn)
                    {
                        // Both spellings sort by the numeric PriorityInt, as Group/GroupString and
                        // Message/MessageString below also share one key.
                        case "PriorityInt":
                        case "Priority":
                            colsort = p => (p as ViewModel.VMAlarm)?.PriorityInt;
                            break;
                        case "StartTime":
                            colsort = p => (p as ViewModel.VMAlarm)?.StartTimeDate;
                            break;
                        case "EventTime":
                            colsort = p => (p as ViewModel.VMAlarm)?.EventTime;
                            break;
                        case "Type":
                            colsort = p => (p as ViewModel.VMAlarm)?.Type;
                            break;
                        case "TagName":
                            colsort = p => (p as ViewModel.VMAlarm)?.TagName;
                            break;
                        case "TagDescription":
                            colsort = p => (p as ViewModel.VMAlarm)?.TagDescription;
                            break;
                        case "AckTime":
                            colsort = p => (p as ViewModel.VMAlarm)?.AckTimeDate;
                            break;
                        case "ReturnTime":
                            colsort = p => (p as ViewModel.VMAlarm)?.ReturnTimeDate;
                            break;
                        case "TagValue":
                            colsort = p => (p as ViewModel.VMAlarm)?.TagValue;
                            break;
                        case "Group":
                        case "GroupString":
                            colsort = p => (p as ViewModel.VMAlarm)?.GroupString;
                            break;
                        case "Message":
                        case "MessageString":
                            colsort = p => (p as ViewModel.VMAlarm)?.MessageString;
                            break;
                        case "Commentary":
                            colsort = p => (p as ViewModel.VMAlarm)?.Commentary;
                            break;
                        // Any other name, including null or an empty string, falls back to
                        // OrderTime from IOrderedAlarmEvent, which every event has whether or not
                        // it is a VMAlarm.
                        default: 
                            colsort = p => p.OrderTime;
                            break;
                    }

                    // True gives ascending order and false descending; for example, StartTime with
                    // false puts the latest start date first.
                    if (sortDepth)
                        orderel = alarmEvents.OrderBy(colsort);
                    else
                        orderel = alarmEvents.OrderByDescending(colsort);

                    // Sorting reorders the existing collection in place, so the locked instance
                    // and the grid binding stay the same.
                    var sorted = orderel.ToList();
                    // The ToList above must run before Clear, because orderel is a lazy query over
                    // alarmEvents and would enumerate an emptied collection otherwise.
                    alarmEvents.Clear();
                    foreach (var ev in sorted)
                        alarmEvents.Add(ev);
                    alarmGrid.ItemsSource = alarmEvents;
                    RefreshView(false);
                    // The argument is false only when the alarm type selector sits at index 3.
                    ApplySelectedGridIndex(alarmConfiguration.AlarmType.SelectedIndex != 3);
                }
        }

    }
}
