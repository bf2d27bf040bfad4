/*
 * Connects an alarm display object to the engine and an alarm service client, and switches how
 * alarms are gathered by the selected alarm type index. Subscribe is the entry point. On
 * activation it opens a fresh service client, rebuilds the alarm items and resolves "#" screen-tag
 * names. Index 0 subscribes each item and re-sorts the event list. Other types subscribe start and
 * end date tags, then history items, periodic event reception, or both. On deactivation it closes
 * the client and, unless the parent document's cache is enabled, disposes the held alarm events.
 * The dispatcher, engine, client and event collection are shared state.
 */
using Graphics.Objects.Properties;
using Graphics.Objects.ViewModel;
using Kernel.Alarm;
using Kernel.Clients;
using Kernel.Engine;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Graphics.Objects
{
    public partial class GAlarm : AbstractGObjectWithoutAction, ICloneable, IEventHandler
    {
        #region Interface   

        #region Methods
        /// <summary>
        /// The dispatcher is captured from the calling thread, and base.Subscribe runs before the
        /// alarm client is opened or closed.
        /// </summary>
        public override void Subscribe(IEngine e, bool activate)
        {
            dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
            engine = e;

            base.Subscribe(e, activate);

            if (activate)
            {
                ConnectAlarmService();
                // Items are rebuilt here, before tag resolution and the per-item subscription loop
                // below, so both work on the new list.
                alarmConfiguration.TagConfig.Items = BuildAlarmItems(false);
            }
            else
            {
                DisconnectAlarmService();
            }

            if (activate && alarmConfiguration.AlarmType.SelectedIndex != 2)
            {
                ResolveTagNames();
            }

            if (alarmConfiguration.AlarmType.SelectedIndex == 0)
            {
                foreach (GAlarmItem item in alarmConfiguration.TagConfig.Items)
                {
                    item.Subscribe(this, e, activate, HasGroupColumn());
                }

                if (activate)
                {
                    RefreshAlarmList2();
                }
            }
            else
            {
                // If either date-tag subscription returns false, the method returns at once,
                // skipping the PendingDate reset, the type switch and the event cleanup below.
                if (!SubscribeAlarmTags(e, activate, true, alarmConfiguration.AlarmDates.IndexCBStart, alarmConfiguration.AlarmDates.TagNameStartDate))
                    return;
                if (!SubscribeAlarmTags(e, activate, false, alarmConfiguration.AlarmDates.IndexCBEnd, alarmConfiguration.AlarmDates.TagNameEndDate))
                    return;

                PendingDate = null;

                switch ((AlarmTypes)alarmConfiguration.AlarmType.SelectedIndex)
                {
                    case AlarmTypes.History:
                        SubscribeAlarmItems(e, activate);
                        break;
                    case AlarmTypes.Event:
                        StartPeriodicReceive(activate);
                        break;
                    case AlarmTypes.EventAndHistory:
                        StartPeriodicReceive(activate);
                        SubscribeAlarmItems(e, activate);
                        break;
                }
            }

            // Cleanup happens only when there is a parent document whose cache is disabled; with
            // no parent the events are left untouched.
            if (ParentDocument == null || ParentDocument.Cache.IsEnable.Value)
            {
                return;
            }

            if (!activate)
            {
                if (alarmEvents != null)
                {
                    // The lock is taken on the same collection that RefreshAlarmList2 locks while
                    // re-sorting, so disposal and sorting do not overlap.
                    lock (alarmEvents)
                    {
                        foreach (var alarm in alarmEvents)
                        {
                            if (alarm is VMAlarm item)
                            {
                                item.UpdateMessageTagValue(true);
                                item.Dispose();
                            }
                        }
                    }

                    // Setting the field to null makes a later RefreshAlarmList2 return early,
                    // until a new collection is assigned.
                    alarmEvents = null;
                }
            }
        }

        private void RefreshAlarmList2()
        {
            // Only index 0 re-sorts; a null or empty collection is left as it is.
            if (alarmConfiguration.AlarmType.SelectedIndex != 0)
                return;

            if (alarmEvents == null || alarmEvents.Count <= 0)
                return;

            lock (alarmEvents)
            {
                var listToSort = alarmEvents;

                // Every element must implement IOrderedAlarmEvent, or Cast throws. The locked
                // collection is reordered in place, newest first.
                var sorted = listToSort.Cast<IOrderedAlarmEvent>().OrderByDescending(x => x.OrderTime).ToList();
                alarmEvents.Clear();
                foreach (var ev in sorted)
                    alarmEvents.Add(ev);

                // The grid is bound to the same collection that was just reordered.
                alarmGrid.ItemsSource = alarmEvents;

                RefreshView(false);
            }
        }

        private void ResolveTagNames()
        {
            var screenTags = ScreenTagsCollection();

            foreach (GAlarmItem item in alarmConfiguration.TagConfig.Items)
            {
                // Only items whose Name starts with "#" are resolved. The lookup uses
                // OriginalName, and the resolved name is passed as both name arguments.
                if (item.Name.StartsWith("#"))
                {
                    string tagName = ResolveScreenTag(item.OriginalName, screenTags);
                    ApplyAlarmTag(item, tagName, tagName);
                }
            }
        }

        private void ConnectAlarmService()
        {
            // Any earlier client is closed first, so a repeated activation never keeps two clients
            // open.
            if (alarmServiceClient != null)
            {
                alarmServiceClient.Close();
                alarmServiceClient = null;
            }

            alarmServiceClient = new AlarmServiceClients();

            if (alarmConfiguration.AlarmType.SelectedIndex == 2 || alarmConfiguration.AlarmType.SelectedIndex == 3)
            {
                // The stream id joins the object name and its hash code; a name of Alarm1 with
                // hash 42 gives "Alarm1_42".
                alarmServiceClient.CheckEventsStream(string.Concat(Name.Text, "_", GetHashCode().ToString()));
                alarmServiceClient.OnReceiveEventItemEvent += ApplyEventItem;
            }
        }

        private void DisconnectAlarmService()
        {
            if (alarmServiceClient != null)
            {
                alarmServiceClient.Close();
                alarmServiceClient = null;
            }
        }

        #endregion

        #endregion

        #region InitializePickers
        /// <summary>
        /// Maps screen-tag name to type. Empty names are skipped, the first entry wins on duplicate
        /// names, and an empty dictionary is returned when there is no parent or no screen tags.
        /// </summary>
        private Dictionary<string, string> ScreenTagsCollection()
        {
            var items = new Dictionary<string, string>();

            if (ParentDocument != null && ParentDocument.ScreenTags != null)
            {
                foreach (var item in ParentDocument.ScreenTags.Items)
                {
                    if (!string.IsNullOrEmpty(item.Name) && !items.ContainsKey(item.Name))
                    {
                        items.Add(item.Name, item.Type);
                    }
                }
            }

            return items;
        }

        /// <summary>
        /// Returns an empty string when there is no compiled object or the tag value is null;
        /// otherwise it returns the value's ToString.
        /// </summary>
        private string GetScreenTagValue(string tagName)
        {
            string tagNameContent = string.Empty;

            if (CompiledObject != null)
            {
                object objContent = CompiledObject.getScreenTagValue(tagName);
                if (objContent != null)
                    tagNameContent = objContent.ToString();
            }

            return tagNameContent;
        }

        #endregion
    }
}
