using ConfigSuite.AttributeHelper;
using DynamicExpresso;
using Graphics.Objects.ViewModel;
using Kernel;
using Kernel.Alarm;
using Kernel.Clients;
using Kernel.Tag;
using Memento;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using WPFHelpers.Converters;

namespace Graphics.Objects
{
    #region GAlarm
    public partial class GAlarm : AbstractGObjectWithoutAction, IEventHandler, ICloneable
    {
        #region Functions
        private void RefreshEvents(DateTime start, DateTime end)
        {
            EventItem[] items = null;
            // Cancellation is checked before the service call, after it and after dispatching, so
            // a stale request stops as early as possible.
            CheckCancellation(eventCancelToken);
            AlarmTypes alarmType = (AlarmTypes)alarmConfiguration.AlarmType.SelectedIndex;
            // Only the modes that include old alarms read history from the service.
            if (alarmType != AlarmTypes.Event
                && alarmType != AlarmTypes.EventAndHistory)
            {
                return;
            }
            if (alarmServiceClient == null)
            {
                ConnectAlarmService();
            }
            items = alarmServiceClient.getEvents(start, end, HistoryFilter);
            if (items != null && HistoryFilter != null)
            {
                //Se ho caricato il massimo risultato disponibilie => aumento l'offset e ricarico altri dati
                if (items.Length == HistoryFilter.Limit)
                {
                    // A full page means more events may remain, so the next call starts after the
                    // rows already read.
                    HistoryFilter.Offset += items.Length;
                }
                else
                {
                    // A short page means the range is exhausted; -1 marks that no further page
                    // should be fetched.
                    HistoryFilter.Offset = -1;
                }
            }
            CheckCancellation(eventCancelToken);
            if (items != null && items.Length != 0)
            {
                // Items are applied on the UI thread because alarmEvents is an
                // ObservableCollection bound to the view; the token is passed so a cancelled fetch
                // is dropped there too.
                Component.Dispatcher.Invoke(new AlarmItemsCallbacks.AlarmItemsHandler(UpdateEventItems), items, eventCancelToken);
            }
            CheckCancellation(eventCancelToken);
        }

        private void AddHistoryItems(AlarmHistItem[] arr)
        {
            if (alarmEvents == null)
                return;
            var tags = new Dictionary<string, string>();
            for (int i = 0; i < arr.Length; i++)
            {
                var item = arr[i];
                VMAlarm alarm = new VMAlarm(item, RefreshAlarm, alarmConfiguration.AlarmDates);
                string type = "";
                // Tag types are cached per call, so each tag name is looked up only once per
                // batch.
                if (!tags.TryGetValue(item.TagName, out type))
                {
                    type = ViewerTagManager.GetTagType(item.TagName);
                    tags.Add(item.TagName, type);
                }

                //Ogni float viene trasformao in esponenziale : gestire nel caso dedcimali
                if (type == "Float")
                {
                    alarm.TagValue = new ExponentialToDoubleConverter().Convert(alarm.TagValue, typeof(double), null, Thread.CurrentThread.CurrentCulture).ToString();
                }

                // Alarms already present, or of a state the user hides, are disposed instead of
                // added.
                if (alarmEvents.ContainsItem(alarm)
                    || !AlarmConfiguration.TypeFilter.ShowAlarmType((int)alarm.AlarmStateEnum))
                {
                    //Rimuovo l'alarm
                    alarm.Dispose();
                }
                else
                {
                    alarm.OriginalName = item.OriginalName;
                    lock (alarmEvents)
                    {
                        alarmEvents.Add(alarm);
                    }
                }

                //Per vedere se è attivo il filtro:
                int? idx = alarmConfiguration?.AlarmType?.SelectedIndex;
                // Index 3 selects the filtered view, which is refreshed after every item.
                if (idx != null && idx == 3)
                {
                    updateEvents();
                }
            }
        }

#if false // repeat of GAlarm.23.cs
        public void UpdateEventItems(EventItem[] items, CancellationToken cancellationToken)
        {
            if (cancellationToken.IsCancellationRequested)
            {
                return;
            }
            HashSet<IOrderedAlarmEvent> toRemove = null;
            if (alarmEvents == null)
            {
                alarmEvents = new ObservableCollection<IOrderedAlarmEvent>();
            }
            lock (alarmEvents)
            {
                // Snapshot under the lock so the duplicate test below runs without holding it
                // while VMAlarm objects are built.
                toRemove = new HashSet<IOrderedAlarmEvent>(alarmEvents);
            }
            List<VMAlarm> toAdd = new List<VMAlarm>(items.Length);
            EventItem[] eventItems = items;
            for (int i = 0; i < eventItems.Length; i++)
            {
                EventItem item = eventItems[i];
                if (cancellationToken.IsCancellationRequested)
                {
                    return;
                }
                VMAlarm alarm = new VMAlarm(item, RefreshAlarm, alarmConfiguration.AlarmDates);
                // An event already shown is discarded, so repeated pages or overlapping ranges
                // never add it twice.
                if (toRemove.Contains(alarm))
                {
                    //Rimuovo l'alarm
                    alarm.Dispose();                    
                    continue;
                }
                toAdd.Add(alarm);
            }
            if (cancellationToken.IsCancellationRequested)
            {
                return;
            }
            // Nothing new means no lock and no view refresh.
            if (toAdd.Count<=0)
            {
                return;
            }
            lock (alarmEvents)
            {
                foreach (var item in toAdd)
                {
                    alarmEvents.Add(item);
                }
            }
            updateEvents();
        }
#endif
        #endregion
    }
    #endregion
}
