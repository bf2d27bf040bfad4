/*
 * Keeps an alarm display's rows in step with its configuration and its screen tags. RefreshItems
 * rebuilds the shown list of a history display from historyAlarmEvents through the events filter,
 * and CsToJsObjectsList adds script functions that read the start and end date tags. Before a
 * screen tag changes, non-history displays cancel blinking, wait for any running load, resubscribe
 * the affected items and refresh their alarms. After the change, matching items get their new tag
 * name and, for types other than Online, their alarms are loaded again for the date range. The
 * isSorted flag, set by ApplyItems during a load, is what the changing handler polls.
 */
using Kernel;
using Kernel.Alarm;
using Kernel.Engine;
using Kernel.Tag;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using WPFHelpers;
using System.Windows;
using WPFHelpers.Compilers;
using ConfigSuite.AttributeHelper;
using ConfigSuite.ProjectSettings;
using Graphics.Objects.ViewModel;
using System.Windows.Threading;
using Graphics.Objects.Properties;

namespace Graphics.Objects
{
    /// <summary>
    /// Defines an alarm (array of alarm) object
    /// </summary>
    public partial class GAlarm : AbstractGObjectWithoutAction, ICloneable, IEventHandler
    {
        #region Public Methods
        /// <summary>
        /// Refresh in the AlarmsToDisplay list
        /// </summary>
        public void RefreshItems()
        {
            // only the history needs a refresh
            if (alarmConfiguration.AlarmType.SelectedIndex != (int)AlarmTypes.History)
            {
                return;
            }
            // nothing to refresh when the events are saved to disk
            if (ProjectSettingsHandler.SaveEventsToDisk)
            {
                return;
            }
            // Create the lock reference
            ObservableCollection<IOrderedAlarmEvent> lockReference = alarmEvents;
            // The lock is taken on the collection held before the rebuild and kept in a local,
            // because alarmEvents is replaced below; Monitor.Exit must release the same object
            // that was entered.
            bool lockTaken = false;
            try
            {
                Monitor.Enter(lockReference, ref lockTaken);
                // Rebuilt from scratch on every call: historyAlarmEvents is walked from its first
                // entry and each kept event is inserted at index 0, so history A, B, C becomes C,
                // B, A. If nothing passes, the previous alarmEvents stays as it was.
                newAlarms = new ObservableCollection<IOrderedAlarmEvent>();
                for (int i = 0; i < historyAlarmEvents.Count; i++)
                {
                    ViewModel.VMAlarm viewModelAlarm = historyAlarmEvents[i] as ViewModel.VMAlarm;
                    // try to filter the events
                    bool eventIsOk = alarmConfiguration.EventsFilter.AddEvent(viewModelAlarm.GroupString);
                    // Events rejected by alarmConfiguration.EventsFilter.AddEvent for their group
                    // string are left out.
                    if (!eventIsOk)
                    {
                        continue;
                    }
                    // There can not be duplicates in the queue
                    if (ExtensionObservableCollection.ContainsItem(newAlarms, viewModelAlarm))
                    {
                        // A duplicate, as judged by ExtensionObservableCollection.ContainsItem, is
                        // disposed rather than kept.
                        viewModelAlarm.Dispose();
                        continue;
                    }
                    newAlarms.Insert(0, viewModelAlarm);
                }
                // Only reset if there are items
                if (newAlarms.Count > 0)
                {
                    // Update all the alarms inside the filter
                    alarmEvents = newAlarms;
                }
            }
            finally
            {
                // Exit only if lock is taken
                if (lockTaken)
                {
                    Monitor.Exit(lockReference);
                }
            }
        }
        #endregion

        #region Override Methods
        /// <summary>
        /// Definition list of JavaScript functions
        /// </summary>
        public override IList<CsToJsObject> CsToJsObjectsList
        {
            // Starts from the base list and adds up to two functions, one per non-empty date tag
            // name in alarmConfiguration.AlarmDates. A name without a leading '@' gets one, so
            // StartTag becomes @StartTag, and the body "var a = @StartTag;" is run through
            // ParentDocument.Parse with trailing newlines trimmed.
            get
            {
                IList<CsToJsObject> l = base.CsToJsObjectsList;

                string CompilationErrorMsg = "";
                string body;
                bool assign;

                if (!string.IsNullOrEmpty(alarmConfiguration.AlarmDates.TagNameStartDate))
                {
                    string startDatemExpr = alarmConfiguration.AlarmDates.TagNameStartDate;
                    if (!startDatemExpr.StartsWith('@'))
                        startDatemExpr = '@' + startDatemExpr;

                    body = "var a = " + startDatemExpr + ";";

                    body = ParentDocument.Parse(body, out CompilationErrorMsg, false, false).TrimEnd(new char[] { '\n' });

                    // The assign flag passed to CsToJsObject comes from GExpr.CanAssingValueToTag
                    // on the prefixed expression.
                    assign = GExpr.CanAssingValueToTag(startDatemExpr, null);

                    l.Add(new CsToJsObject(GenerateCsToJsFunctionName("startDatemExpr"), body, assign, "void"));
                }

                // Same steps for the end date, under the function name generated from
                // "endDatemExpr".
                if (!string.IsNullOrEmpty(alarmConfiguration.AlarmDates.TagNameEndDate))
                {
                    string endDatemExpr = alarmConfiguration.AlarmDates.TagNameEndDate;
                    if (!endDatemExpr.StartsWith('@'))
                        endDatemExpr = '@' + endDatemExpr;

                    body = "var a = " + endDatemExpr + ";";

                    body = ParentDocument.Parse(body, out CompilationErrorMsg, false, false).TrimEnd(new char[] { '\n' });

                    assign = GExpr.CanAssingValueToTag(endDatemExpr, null);

                    l.Add(new CsToJsObject(GenerateCsToJsFunctionName("endDatemExpr"), body, assign, "void"));
                }

                return l;
            }
        }
        #endregion

        /// <summary>
        /// Only the first entry produced by ScreenTagEnumerator is looked at. If there is none, or
        /// it is not valid for remoteAreaTags, the original name is returned unchanged, and callers
        /// comparing it against "#" plus a screen tag name then find no match.
        /// </summary>
        private string ResolveScreenTag(string OriginalName, Dictionary<string, string> remoteAreaTags)
        {
            string newScreenTagValue = OriginalName;
            var screenTagEnumerator = new ScreenTagEnumerator(OriginalName);
            if (screenTagEnumerator.MoveNext() && screenTagEnumerator.Current.IsValid(remoteAreaTags))
            {
                newScreenTagValue = screenTagEnumerator.Current.ScreenTag;
            }

            return newScreenTagValue;
        }

        public override void CompiledObject_ScreenTagChangingDelegate(string screenTagName)
        {
            // nothing to do for the history
            if (alarmConfiguration.AlarmType.SelectedIndex == (int)AlarmTypes.History)
            {
                return;
            }

            // Built once per call and reused for every name resolved below.
            Dictionary<string, string> remoteAreaTags = BuildScreenTagMap();

            blinkTokenSource?.Cancel(); // the source of alarmCancelToken, which RunAlarmLoop checks

            // wait until the running load is finished
            while (isSorted)
            {
                // isSorted is true while ApplyItems loads alarms. The UI dispatcher is pumped and
                // the thread sleeps 50 ms per round so that load can finish before items are
                // resubscribed.
                WPFHelper.DoEvents();
                Thread.Sleep(50);
            }

            foreach (GAlarmItem item in alarmConfiguration.TagConfig.Items)
            {
                // Only the items of the changing screen tag
                if (!ResolveScreenTag(item.OriginalName, remoteAreaTags).Equals("#" + screenTagName))
                {
                    continue;
                }

                // An item whose resolved name is, for example, #Pump when screenTagName is Pump is
                // subscribed with false as the third argument, unlike the true used by
                // UpdateMatchingItem after the change.
                item.Subscribe(this, engine, false, HasGroupColumn());

                // Matching alarms are collected first and then refreshed under a lock on
                // alarmEvents. If alarmEvents is null, the item is still subscribed but nothing is
                // refreshed.
                List<ViewModel.VMAlarm> alarms = new List<ViewModel.VMAlarm>();

                // Only run if there are values to iterate
                if (alarmEvents == null)
                {
                    continue;
                }

                foreach (ViewModel.VMAlarm alarm in alarmEvents)
                {
                    string newScreenTagValue = ResolveScreenTag(alarm.OriginalName, remoteAreaTags);
                    if (newScreenTagValue != "#" + screenTagName)
                    {
                        continue;
                    }
                    alarms.Add(alarm);
                }

                lock (alarmEvents)
                {
                    foreach (ViewModel.VMAlarm alarm in alarms)
                    {
                        RefreshAlarm(alarm);
                    }
                }
            }
        }

        /// <summary>
        /// Runs after a screen tag has changed. Each item whose resolved name matches gets its new
        /// tag name through UpdateMatchingItem. Online displays stop there, while other types
        /// collect the items so ApplyItems can load their alarms.
        /// </summary>
        public override void CompiledObject_ScreenTagChangedDelegate(string screenTagName)
        {
            // nothing to do for the history
            if (alarmConfiguration.AlarmType.SelectedIndex == (int)AlarmTypes.History)
            {
                return;
            }

            Dictionary<string, string> remoteAreaTags = BuildScreenTagMap();

            List<GAlarmItem> items;
            items = new List<GAlarmItem>();

            // iterate trough the filter list
            foreach (GAlarmItem item in alarmConfiguration.TagConfig.Items)
            {
                // Skip the items that don't belong to the new screen tag
                string newScreenTagValue = ResolveScreenTag(item.OriginalName, remoteAreaTags);
                if (!newScreenTagValue.Equals("#" + screenTagName))
                {
                    continue;
                }
                // Assign the new screen tag
                UpdateMatchingItem(item, newScreenTagValue, screenTagName);

                if (alarmConfiguration.AlarmType.SelectedIndex == (int)AlarmTypes.Online)
                {
                    continue;
                }

                // Add to list
                items.Add(item);
            }

            // With no collected items, no date range is computed and no load starts.
            if (items.Count <= 0)
            {
                return;
            }

            // Update
            ApplyItems(items);
        }

        /// <summary>
        /// The new tag name is the screen tag's current value. When the resolved name is only a
        /// prefix of the original name, the rest is appended: for OriginalName "#Pump.Alarm1"
        /// resolved to "#Pump" and a value of "Tank3", five characters are cut and the result is
        /// "Tank3.Alarm1".
        /// </summary>
        private void UpdateMatchingItem(GAlarmItem item, string newScreenTagValue, string screenTagName)
        {
            string newTagName = GetScreenTagValue(screenTagName);

            if (!string.IsNullOrEmpty(newTagName) && !newScreenTagValue.Equals(item.OriginalName))
            {
                newTagName += item.OriginalName.Substring(newScreenTagValue.Length);
            }

            // An empty value leaves the item untouched.
            if (string.IsNullOrEmpty(newTagName))
            {
                return;
            }

            // Order: rename, clear the alarm properties, load the fields for the new name, then
            // subscribe with true.
            item.UpdateScreenTag(newTagName);
            item.ResetAlarmsProperties();
            LoadAlarmFields(item, newTagName);
            item.Subscribe(this, engine, true, HasGroupColumn());
        }

        private void ApplyItems(List<GAlarmItem> items)
        {
            DateTime? periodFrom = null;
            DateTime? periodTo = null;

            // AdvanceDateRange fills both bounds. When it returns false nothing is loaded; when it
            // returns true, both bounds must hold values because .Value is read below.
            if (!AdvanceDateRange(ref periodFrom, ref periodTo))
            {
                return;
            }

            try
            {
                // isSorted stays true for the whole load, which makes
                // CompiledObject_ScreenTagChangingDelegate wait. The finally block clears it even
                // on an exception or cancellation.
                isSorted = true;
                LoadAlarmItems(items, periodFrom.Value, periodTo.Value);
                lock (Component.Dispatcher)
                {
                    // BeginInvoke queues the grid update to run later on the dispatcher thread, so
                    // this method does not wait for it.
                    Component.Dispatcher.BeginInvoke(new ThreadStart(SetGridElementValue));
                }
            }
            catch (OperationCanceledException)
            {
            }
            finally
            {
                isSorted = false;
            }
        }
    }
}
