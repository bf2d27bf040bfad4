using Graphics.Objects.Properties;
using Graphics.Objects.ViewModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows.Threading;
using Kernel.Engine;
using Kernel.Alarm;
using Kernel.Tag;
using Kernel.Clients;

namespace Graphics.Objects
{
    public partial class GAlarm : AbstractGObjectWithoutAction, ICloneable, IEventHandler
    {
#if false // repeat of GAlarm.16.2.cs
        public override void Subscribe(IEngine e, bool activate)
        {
            // Dispatcher.CurrentDispatcher gives the calling thread's dispatcher, creating one if
            // needed, so this must be called on the screen's UI thread.
            dispatcher = Dispatcher.CurrentDispatcher;
            engine = e;
            base.Subscribe(e, activate);
            if (activate)
            {
                // The client and the rebuilt items must exist before the bindings and
                // subscriptions below iterate them.
                StartAlarmClient();
                alarmConfiguration.TagConfig.Items = BuildAlarmItems(false);
            }
            else
            {
                CloseAlarmClient();
            }
            if (activate && alarmConfiguration.AlarmType.SelectedIndex != 2)
            {
                ApplyScreenTagBindings();
            }
            if (alarmConfiguration.AlarmType.SelectedIndex == 0)
            {
                //Subscribe tags to alarm
                foreach (GAlarmItem current in alarmConfiguration.TagConfig.Items)
                {
                    current.Subscribe(this, e, activate, HasGroupColumn());
                }
                //Update items
                if (activate)
                {
                    RefreshOrderedAlarms();
                }
            }
            else
            {
                // A false result returns at once, so neither the alarm-type subscriptions nor the
                // release of alarm entries at the end run.
                if (!SubscribeTagAndUpdate(e, activate, true, alarmConfiguration.AlarmDates.IndexCBStart, alarmConfiguration.AlarmDates.TagNameStartDate))
                {
                    return;
                }
                if (!SubscribeTagAndUpdate(e, activate, false, alarmConfiguration.AlarmDates.IndexCBEnd, alarmConfiguration.AlarmDates.TagNameEndDate))
                {
                    return;
                }
                alarmDateFilter = default(DateTime?);
                switch ((AlarmTypes)alarmConfiguration.AlarmType.SelectedIndex)
                {
                    case AlarmTypes.Event:
                        SubscribeAlarmEvents(activate);
                        break;
                    case AlarmTypes.EventAndHistory:
                        SubscribeAlarmEvents(activate);
                        SubscribeAlarmItems(e, activate);
                        break;
                    case AlarmTypes.History:
                        SubscribeAlarmItems(e, activate);
                        break;
                }
            }
            //Disposing the alarms when the object is deactivated
            if ((object)ParentDocument != null && !ParentDocument.Cache.IsEnable.Value && !activate && alarmEvents != null)
            {
                // Entries are released only on deactivation, with the document cache disabled and
                // a list present.
                var savedAlarms = alarmEvents;
                bool lockWasTaken = false;
                try
                {
                    //Wait until the object is free
                    System.Threading.Monitor.Enter(savedAlarms, ref lockWasTaken);
                    for (int i = 0; i < alarmEvents.Count; i++)
                    {
                        if (alarmEvents[i] is VMAlarm alarm)
                        {
                            alarm.UpdateMessageTagValue(true);
                            alarm.Dispose();
                        }
                    }
                }
                finally
                {
                    if (lockWasTaken)
                    {
                        System.Threading.Monitor.Exit(savedAlarms);
                    }
                }
                // Cleared after the lock is released, so later calls see no list.
                alarmEvents = null;
            }
        }
#endif

        private void RefreshOrderedAlarms()
        {
            // Only type index 0 with a non-empty list is reordered.
            if (alarmConfiguration.AlarmType.SelectedIndex != 0 || alarmEvents == null || alarmEvents.Count <= 0)
            {
                return;
            }
            // The list is kept in a local so that Monitor.Exit is given the same object that
            // Monitor.Enter locked.
            var alarms = alarmEvents;

            bool lockWasTaken = false;
            try
            {
                //Wait until the object is free
                System.Threading.Monitor.Enter(alarms, ref lockWasTaken);

                var lastAlarms = alarmEvents;
                //Always ordering by the most recent; the locked list is reordered in place
                var sorted = lastAlarms.Cast<IOrderedAlarmEvent>().OrderByDescending(p => p.OrderTime).ToList();
                alarmEvents.Clear();
                foreach (var ev in sorted)
                    alarmEvents.Add(ev);
                alarmGrid.ItemsSource = alarmEvents;
                RefreshFilters(false);
            }
            finally
            {
                if (lockWasTaken)
                {
                    System.Threading.Monitor.Exit(alarms);
                }
            }
        }

        private void ApplyScreenTagBindings()
        {
            Dictionary<string, string> dictionary = BuildScreenTagMap();
            foreach (GAlarmItem current in alarmConfiguration.TagConfig.Items)
            {
                if (current.Name.StartsWith("#"))  //Has format example: #Property
                {
                    string tag = ResolveScreenTag(current.OriginalName, dictionary);
                    UpdateMatchingItem(current, tag, tag);
                }
            }
        }

        private Dictionary<string, string> BuildScreenTagMap()
        {
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            if (ParentDocument != null && ParentDocument.ScreenTags != null)
            {
                foreach (Properties.ScreenTagItem tagItem in ParentDocument.ScreenTags.Items)
                {
                    // Null or empty names are skipped, and the first entry wins for a duplicate
                    // name.
                    if (!string.IsNullOrEmpty(tagItem.Name) && !dictionary.ContainsKey(tagItem.Name))
                    {
                        dictionary.Add(tagItem.Name, tagItem.Type);
                    }
                }
            }
            return dictionary;
        }

#if false // repeat of GAlarm.16.2.cs
        private string GetScreenTagValue(string tagName)
        {
            // Yields an empty string when there is no compiled object or the value is null.
            var str = string.Empty;
            if (CompiledObject != null)
            {
                var t = CompiledObject.getScreenTagValue(tagName);
                if (t != null)
                {
                    str = t.ToString();
                }
            }
            return str;
        }
#endif

        private void StartAlarmClient()
        {
            // Any previous client is closed first, so only one is open.
            if (alarmServiceClient != null)
            {
                alarmServiceClient.Close();
                alarmServiceClient = null;
            }
            alarmServiceClient = new AlarmServiceClients();
            if (alarmConfiguration.AlarmType.SelectedIndex == 2 || alarmConfiguration.AlarmType.SelectedIndex == 3)
            {
                // Stream name is Name.Text, an underscore, then the hash code, e.g.
                // "AlarmView_4711".
                alarmServiceClient.CheckEventsStream(string.Concat(Name.Text, "_", this.GetHashCode().ToString()));
                alarmServiceClient.OnReceiveEventItemEvent += new AlarmServiceClients.OnReceiveEventItemHandler(ApplyEventItem);
            }
        }
    }
}
