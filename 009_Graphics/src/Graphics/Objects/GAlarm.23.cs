/*
 * Fetches alarm events from the alarm service client and merges them, along with alarm history
 * items, into the shared alarmEvents collection as VMAlarm view models, dropping entries the
 * collection already contains. RefreshEventItems pages through events with the filter's Offset and
 * hands each non-empty batch to UpdateEventItems on the component's dispatcher. Each merge path
 * locks the collection instance it read into a local before adding. Cancellation is checked
 * between steps, and a cancelled run stops before further work.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Kernel.Alarm;
using ConfigSuite.AttributeHelper;
using Kernel.Tag;
using System.Collections.ObjectModel;
using System.Linq;
using Kernel.Clients;
using System.Threading;
using System.Windows;
using Graphics.Objects.Properties;
using Graphics.Objects.ViewModel;
using WPFHelpers.Converters;

namespace Graphics.Objects
{
    public partial class GAlarm : AbstractGObjectWithoutAction, ICloneable, IEventHandler
    {
        private void RefreshEventItems(DateTime start, DateTime end)
        {
            CheckCancellation(cancellationToken);

            EventItem[] events = null;

            var alarmType = (AlarmTypes)alarmConfiguration.AlarmType.SelectedIndex;

            // Only the Event and EventAndHistory alarm types fetch events; any other selection
            // returns without contacting the client.
            if (alarmType != AlarmTypes.Event && alarmType != AlarmTypes.EventAndHistory)
                return;

            // The client is started on first use.
            if (alarmServiceClient == null)
                StartAlarmClient();

            events = alarmServiceClient.getEvents(start, end, eventFilter);

            if (events != null && eventFilter != null)
            {
                // A full batch advances the offset for the next page, e.g. Limit 100, Offset 0 and
                // 100 events returned gives Offset 100. A batch of any other length sets Offset to
                // -1.
                if (events.Length != eventFilter.Limit)
                    eventFilter.Offset = -1;
                else
                    eventFilter.Offset += events.Length;
            }

            CheckCancellation(cancellationToken);

            // Dispatcher.Invoke blocks until UpdateEventItems has run on the dispatcher thread, so
            // the cancellation check after it sees the finished merge.
            if (events?.Length > 0)
                Component.Dispatcher.Invoke(new AlarmItemsCallbacks.AlarmItemsHandler(UpdateEventItems), events, cancellationToken);

            CheckCancellation(cancellationToken);
        }

        private void BuildAlarmViewModels(AlarmHistItem[] alarmItems)
        {
            if (alarmEvents == null)
                return;

            // Caches tag types by name so ViewerTagManager is asked once per distinct tag in this
            // batch rather than once per item.
            Dictionary<string, string> tagTypes = new Dictionary<string, string>();

            for (int i = 0; i < alarmItems.Length; i++)
            {
                var item = alarmItems[i];

                var alarm = new VMAlarm(item, RefreshAlarm, alarmConfiguration.AlarmDates);

                string tagType = "";

                if (!tagTypes.TryGetValue(item.TagName, out tagType))
                {

                    tagType = ViewerTagManager.GetTagType(item.TagName);

                    tagTypes.Add(item.TagName, tagType);
                }

                // Float tag values are rewritten through ExponentialToDoubleConverter using the
                // current thread's culture.
                if (tagType == "Float")
                {
                    var cultureConverter = new ExponentialToDoubleConverter();
                    alarm.TagValue = cultureConverter.Convert(alarm.TagValue, typeof(double), null, System.Threading.Thread.CurrentThread.CurrentCulture).ToString();
                }

                // An alarm already in the collection, or whose state the type filter hides, is
                // disposed instead of added.
                if (ExtensionObservableCollection.ContainsItem(alarmEvents, alarm)
                    || !AlarmConfiguration.TypeFilter.ShowAlarmType((int)alarm.AlarmStateEnum))
                {
                    alarm.Dispose();
                    alarm = null;
                }
                else
                {
                    // Workaround to show both alarm state and condition in alarm data view.
                    alarm.OriginalName = item.OriginalName;

                    // Locking and unlocking the same local reference keeps Enter and Exit paired
                    // even if the field is reassigned meanwhile.
                    var alarmItemsCopy = alarmEvents;
                    bool lockTaken = false;

                    try
                    {
                        Monitor.Enter(alarmItemsCopy, ref lockTaken);
                        alarmEvents.Add(alarm);
                    }
                    finally
                    {
                        if (lockTaken)
                            Monitor.Exit(alarmItemsCopy);
                    }
                }

                // Runs for every processed item, including discarded ones, when the alarm type
                // index is 3.
                if (alarmConfiguration?.AlarmType?.SelectedIndex == 3)
                    SetGridElementValue();
            }
        }

        public void UpdateEventItems(EventItem[] items, CancellationToken cancellationToken)
        {
            if (cancellationToken.IsCancellationRequested)
                return;

            if (alarmEvents == null)
                alarmEvents = new ObservableCollection<IOrderedAlarmEvent>();

            var alarmItemsCopy = alarmEvents;

            HashSet<IOrderedAlarmEvent> alarms;
            bool lockTaken = false;

            try
            {
                Monitor.Enter(alarmItemsCopy, ref lockTaken);
                // The snapshot is taken under the lock, so the per-item duplicate checks below run
                // without holding it; matching relies on VMAlarm's equality and hashing.
                alarms = new HashSet<IOrderedAlarmEvent>(alarmEvents);
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(alarmItemsCopy);
            }

            List<VMAlarm> events = new List<VMAlarm>(items.Length);

            for (int i = 0; i < items.Length; i++)
            {
                var item = items[i];

                if (cancellationToken.IsCancellationRequested)
                    return;

                var alarm = new VMAlarm(item, RefreshAlarm, alarmConfiguration.AlarmDates);

                if (alarms.Contains(alarm))
                {
                    alarm.Dispose();
                    continue;
                }

                events.Add(alarm);
            }

            if (cancellationToken.IsCancellationRequested)
                return;

            // With nothing new, neither the collection nor the grid is touched.
            if (events.Count == 0)
                return;

            // The field is read again because it may have been replaced while the batch was being
            // built.
            alarmItemsCopy = alarmEvents;
            lockTaken = false;

            try
            {
                Monitor.Enter(alarmItemsCopy, ref lockTaken);

                foreach (var alarm in events)
                    alarmEvents.Add(alarm);
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(alarmItemsCopy);
            }

            SetGridElementValue();
        }
    }
}
