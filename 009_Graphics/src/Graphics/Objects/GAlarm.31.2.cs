using Graphics.Objects.Properties;
using Graphics.Objects.ViewModel;
using Kernel;
using Kernel.Alarm;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using WPFHelpers;

namespace Graphics.Objects
{
    public partial class GAlarm : AbstractGObjectWithoutAction, ICloneable, IEventHandler
    {
        #region Public functions
#if false // repeat of GAlarm.32.cs
        /// <summary>
        /// Runs before a screen tag placeholder is rebound: resubscribes each alarm item resolving
        /// to "#" plus the tag name and refreshes its shown alarms.
        /// </summary>
        public override void CompiledObject_ScreenTagChangingDelegate(string screenTagName)
        {
            // Alarm type index 2 does not follow screen tags here.
            if (alarmConfiguration.AlarmType.SelectedIndex == 2)
                return;

            Dictionary<string, string> idTagVariables = GetIdTagVariables();
            IsTagValueConfigured();

            // Blocks the UI thread until any running history publish ends, pumping dispatcher
            // messages so the queued RefreshAlarmView can still run meanwhile.
            while (isAlarmRunning)
            {
                WPFHelper.DoEvents();
                System.Threading.Thread.Sleep(50);
            }

            var configObjects = alarmConfiguration.TagConfig.Items.GetEnumerator();
            try
            {
                //Subscribe the tags
                while (configObjects.MoveNext())
                {
                    GAlarmItem item = configObjects.Current;
                    if (!ResolveScreenTag(item.OriginalName, idTagVariables).Equals("#" + screenTagName))
                        continue;

                    // Resubscribes this item with false, as opposed to the true passed after it is
                    // rebound in ApplyAlarmTag.
                    item.Subscribe(this, engine, false, HasGroupColumn());

                    List<VMAlarm> alarmData = new List<VMAlarm>();
                    if (alarmEvents == null)
                        continue;

                    var events = alarmEvents.GetEnumerator();
                    try
                    {
                        while (events.MoveNext())
                        {
                            VMAlarm alarm = (VMAlarm)events.Current;
                            if (ResolveScreenTag(alarm.OriginalName, idTagVariables) == "#" + screenTagName)
                                alarmData.Add(alarm);
                        }
                    }
                    finally
                    {
                        events.Dispose();
                    }

                    // Matches are collected before the lock, so alarmEvents is only held while the
                    // alarms refresh.
                    var lockedEvents = alarmEvents;
                    System.Threading.Monitor.Enter(lockedEvents);
                    try
                    {
                        var enumerator = alarmData.GetEnumerator();
                        try
                        {
                            while (enumerator.MoveNext())
                            {
                                VMAlarm alarm = enumerator.Current;
                                RefreshAlarm(alarm);
                            }
                        }
                        finally
                        {
                            enumerator.Dispose();
                        }
                    }
                    finally
                    {
                        System.Threading.Monitor.Exit(lockedEvents);
                    }
                }
            }
            finally
            {
                (configObjects as IDisposable)?.Dispose();
            }
        }

        /// <summary>
        /// Runs after the rebinding: rebinds matching items, reloads their fields and limit states,
        /// and publishes history for them unless the alarm type index is 0.
        /// </summary>
        public override void CompiledObject_ScreenTagChangedDelegate(string screenTagName)
        {
            if (alarmConfiguration.AlarmType.SelectedIndex == 2)
                return;

            Dictionary<string, string> idTagVariables = GetIdTagVariables();

            var _data = new List<GAlarmItem>();

            var configObjects = alarmConfiguration.TagConfig.Items.GetEnumerator();
            try
            {
                string screenTag = null;
                GAlarmItem item = null;
                while (configObjects.MoveNext())
                {
                    item = configObjects.Current;
                    screenTag = ResolveScreenTag(item.OriginalName, idTagVariables);
                    if (!screenTag.Equals("#" + screenTagName))
                        continue;

                    ApplyAlarmTag(item, screenTag, screenTagName);

                    if (alarmConfiguration.AlarmType.SelectedIndex != 0)
                        _data.Add(item);
                }

            }
            finally
            {
                (configObjects as IDisposable)?.Dispose();
            }

            if (_data.Count <= 0)
                return;

            PublishAlarms(_data);
        }
#endif

        #endregion

        #region Private functions
        void ApplyAlarmTag(GAlarmItem  showAlarmItem, string prevTagName, string tagNameShow)
        {
            string newTagName = GetScreenTagValue(tagNameShow);

            // When the item name extends past the placeholder, the suffix is carried over. With
            // OriginalName "#Pump.Level" resolving to "#Pump", the placeholder's value "Tank1"
            // becomes "Tank1.Level".
            if (!String.IsNullOrEmpty(newTagName) && !prevTagName.Equals(showAlarmItem.OriginalName))
                newTagName += showAlarmItem.OriginalName.Substring(prevTagName.Length);

            // Leaves the item bound to its old tag when the placeholder has no value.
            if (String.IsNullOrEmpty(newTagName)) return;

            showAlarmItem.UpdateScreenTag(newTagName);

            showAlarmItem.ResetAlarmsProperties();

            LoadAlarmFields(showAlarmItem, newTagName);

            showAlarmItem.Subscribe(this, engine, true, HasGroupColumn());
        }

        private void PublishAlarms(List<GAlarmItem> sItems)
        {
            DateTime? init = null;
            DateTime? end = null;

            // Returns without publishing when no time window can be advanced.
            if (!TryAdvanceWindow(ref init, ref end))
                return;

            try
            {
                isAlarmRunning = true;

                CollectAlarmsInRange(sItems, init.Value, end.Value);
                // The refresh is queued on the component's dispatcher because alarm views belong
                // to the UI thread; PublishAlarms can run on another thread.
                lock (Component.Dispatcher)
                {
                    Component.Dispatcher.BeginInvoke(new ThreadStart(updateEvents), null);
                }
            }
            catch (OperationCanceledException) { }
            finally
            {
                // Cleared even on cancellation or failure, so the wait loop in
                // CompiledObject_ScreenTagChangingDelegate never spins forever.
                isAlarmRunning = false;
            }
        }

#if false // repeat of GAlarm.33.cs
        void LoadAlarmFields(GAlarmItem item, string iDCreated)
        {
            if (alarmServiceClient == null)
                ConnectAlarmService();

            // Fields are cleared first so a failed lookup leaves no fields from the previous tag.
            item.Fields = AlarmFields.None;

            Kernel.Alarm.AlarmFields confields;
            // Reads the alarm fields from the alarm service while the viewer tag manager runs,
            // otherwise from the local tag manager by the item's current tag name.
            if (ViewerTagManager.IsRunning)
                confields = (AlarmFields)alarmServiceClient.GetAlarmConfiguration(iDCreated);
            else
                confields = (AlarmFields)TagManager.GetAlarmFields(item.TagName);

            item.Fields = confields;

            ApplyAlarmTypeStates(item, iDCreated);
        }
#endif

        /// <summary>
        /// Applies the limit flags one alarm type at a time, for each of the ten types listed.
        /// </summary>
        void ApplyAlarmTypeStates(GAlarmItem item, string Id)
        {
            ApplyAlarmPropertyFlags(item, Id, "LoLo");
            ApplyAlarmPropertyFlags(item, Id, "Lo");
            ApplyAlarmPropertyFlags(item, Id, "HiHi");
            ApplyAlarmPropertyFlags(item, Id, "Hi");
            ApplyAlarmPropertyFlags(item, Id, "Deviation");
            ApplyAlarmPropertyFlags(item, Id, "Freeze");
            ApplyAlarmPropertyFlags(item, Id, "WatchDog");
            ApplyAlarmPropertyFlags(item, Id, "True");
            ApplyAlarmPropertyFlags(item, Id, "False");
            ApplyAlarmPropertyFlags(item, Id, "Enumeration");
        }
        #endregion
    }
}
