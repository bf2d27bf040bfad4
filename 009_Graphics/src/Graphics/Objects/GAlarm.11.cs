/*
 * Reorders the alarm event list shown in the grid by the column named in the call, then re-applies
 * the grid's filters and selection. A key selector is picked from the column name, and the list is
 * sorted ascending or descending into a new list. The shared list is then refilled in that order
 * while its lock is held. Locking alarmEvents serialises this with any other code that locks the
 * same list.
 */
using AlarmsEditor.Controls;
using ConfigSuite;
using ConfigSuite.AttributeHelper;
using Editors.DataGrid;
using Editors.DataGrid.Columns;
using Editors.DataGrid.EventArgsCollection;
using Graphics.Attributes;
using Graphics.Controls;
using Kernel.Alarm;
using Kernel.Attributes;
using Kernel.EditorInterface;
using Kernel.Log;
using Kernel.Messages;
using Kernel.Services;
using Kernel.Tag;
using Kernel.Tag.Events;
using Kernel.TagInterfaces;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Effects;
using System.Xml.Serialization;
using WPFHelpers.Controls;

namespace Graphics.Objects
{
    public partial class GAlarm : AbstractGObjectWithoutAction, ICloneable, IEventHandler
    {
        /// <summary>
        /// Sorts ascending when refreshProps is true and descending when it is false, so
        /// RefreshDataGrid("GroupString", false) puts the highest group key first. The same flag is
        /// also set on the time selector used for the StartTime, AckTime, ReturnTime and EventTime
        /// keys.
        /// </summary>
        void RefreshDataGrid(string s, bool refreshProps)
        {
            AlarmTimeSelector seletor = new AlarmTimeSelector();
            seletor.UseMinimumDate = refreshProps;
            if (alarmEvents == null)
            {
                // A null list has nothing to sort, and returning here also avoids locking on null,
                // which throws.
                return;
            }
            lock (alarmEvents)
            {
                IList<IOrderedAlarmEvent> listaOriginal = alarmEvents;
                Func<IOrderedAlarmEvent, object> chave;
                // Several names map to one key, such as "Priority" and "PriorityInt". Any other
                // name, null included, falls to the default case and sorts by order time.
                switch (s)
                {
                    case "Type":
                        // The ??= stores the default selector in DateKeySelectors on first use,
                        // and later calls reuse whatever is stored there.
                        chave = DateKeySelectors.SelectType ??= DateKeySelectors.Default.GetType;
                        break;
                    case "Group":
                    case "GroupString":
                        chave = DateKeySelectors.SelectGroup ??= DateKeySelectors.Default.GetGroup;
                        break;
                    case "Message":
                    case "MessageString":
                        chave = DateKeySelectors.SelectMessage ??= DateKeySelectors.Default.GetMessage;
                        break;
                    case "TagName":
                        chave = DateKeySelectors.SelectTagName ??= DateKeySelectors.Default.GetTagName;
                        break;
                    case "TagValue":
                        chave = DateKeySelectors.SelectTagValue ??= DateKeySelectors.Default.GetTagValue;
                        break;
                    case "TagDescription":
                        chave = DateKeySelectors.SelectTagDescription ??= DateKeySelectors.Default.GetTagDescription;
                        break;
                    case "Priority":
                    case "PriorityInt":
                        chave = DateKeySelectors.SelectPriority ??= DateKeySelectors.Default.GetPriority;
                        break;
                    case "Commentary":
                        chave = DateKeySelectors.SelectCommentary ??= DateKeySelectors.Default.GetCommentary2;
                        break;
                    case "StartTime":
                        // Time keys come from the selector created for this call rather than from
                        // a stored one.
                        chave = seletor.GetStartTime;
                        break;
                    case "AckTime":
                        chave = seletor.GetAckTime;
                        break;
                    case "ReturnTime":
                        chave = seletor.GetReturnTime;
                        break;
                    case "EventTime":
                        chave = seletor.GetEventTime;
                        break;
                    default:
                        chave = DateKeySelectors.SelectOrderTime ??= DateKeySelectors.Default.GetOrderTime;
                        break;
                }

                // OrderBy is lazy and stable. The sequence is only enumerated when the sorted
                // list is built below, still inside the lock, and equal keys keep their
                // current relative order.
                IEnumerable<IOrderedAlarmEvent> listaOrd = seletor.UseMinimumDate
                                 ? listaOriginal.OrderBy(chave)
                                 : listaOriginal.OrderByDescending(chave);

                List<IOrderedAlarmEvent> listaOrdenada = listaOrd.ToList();
                // listaOriginal is the same object as alarmEvents, so the sorted copy must be
                // built first. Clearing before ToList would leave nothing to enumerate.
                alarmEvents.Clear();
                foreach (IOrderedAlarmEvent evento in listaOrdenada)
                {
                    alarmEvents.Add(evento);
                }

                // The grid is rebound to the reordered collection.
                alarmGrid.ItemsSource = alarmEvents;

                RefreshFilters(false);
                // Passes false only when the alarm type selection index is 3, and true for every
                // other index.
                ApplySelectedGridIndex(!(alarmConfiguration.AlarmType.SelectedIndex == 3));
            }
        }
    }
}
