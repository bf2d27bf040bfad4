using ConfigSuite.AttributeHelper;
using Graphics.Objects.Properties;
using Kernel.Alarm;
using Kernel.Clients;
using Kernel.Messages;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.Json.Serialization;
using System.Threading;
using System.Windows;
using Kernel.Helpers;

namespace Graphics.Objects
{
    #region GAlarm
    public partial class GAlarm : AbstractGObjectWithoutAction, ICloneable, IEventHandler
    {
        #region Private Methods

        /// <summary>
        /// Worker for historical alarms. Cancellation through ackCancelToken is checked between
        /// steps and ends the run without logging; isAlarmRunning is reset in finally on every
        /// exit.
        /// </summary>
        void RunAlarmThread()
        {
            try
            {
                CheckCancellation(ackCancelToken);
                DateTime? startQ = null;
                DateTime? endQ = null;
                if (!TryAdvanceWindow(ref startQ, ref endQ))
                    return;
                CheckCancellation(ackCancelToken);
                isAlarmRunning = true;
                RefreshAlarmsInRange(startQ.Value, endQ.Value);
                // For alarm type index 3 the querying status is not removed by this thread.
                if (alarmConfiguration.AlarmType.SelectedIndex == 3)
                    return;
                var dispatcher = Component.Dispatcher;
                lock (dispatcher)
                {
                    // BeginInvoke queues the status removal without waiting for the UI thread.
                    Component.Dispatcher.BeginInvoke(new ThreadStart(updateEvents), null);
                }
            }
            catch (OperationCanceledException oce)
            {
                // Cancellation is an expected exit, so it is not logged; only the source reference
                // is dropped.
                refreshCancelSource = null;
            }
            catch (Exception ee)
            {
                // Abort and interrupt exceptions come from stopping the thread and are not logged
                // as errors.
                if (!(ee is System.Threading.ThreadAbortException) && !(ee is System.Threading.ThreadInterruptedException))
                {
                    RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, RuntimeSource.Alarm, "GAlarm.threadAlarm", ee);
                }
            }
            finally
            {
                isAlarmRunning = false;
            }
        }

        /// <summary>
        /// Fills the query window from the configured dates. Returns false when there is no start
        /// date or start equals end. A missing end means now; reversed dates are swapped; an end in
        /// the future is capped at now. Example: start 10:00, end 08:00 gives 08:00 to 10:00.
        /// </summary>
        private bool TryAdvanceWindow(ref DateTime? startQ, ref DateTime? endQ)
        {
            startQ = alarmConfiguration.AlarmDates.StartDate.Value;
            if (!startQ.HasValue)
                return false;
            endQ = alarmConfiguration.AlarmDates.EndDate.Value;
            if (!endQ.HasValue)
            {
                // The future-end cap is skipped on this path, since now is already the upper
                // bound.
                endQ = DateTime.Now;
                return true;
            }
            if (endQ.Value == startQ.Value)
                return false;
            if (endQ.Value < startQ.Value)
            {
                DateTime swap = startQ.Value;
                startQ = endQ.Value;
                endQ = swap;
            }
            if (endQ.Value > DateTime.Now)
                endQ = DateTime.Now;
            return true;
        }

        /// <summary>
        /// Worker for events. After the first run it continues from PendingDate up to now, so each
        /// run only asks for events newer than the previous one.
        /// </summary>
        private void RunEventThread()
        {
            try
            {
                CheckCancellation(eventCancelToken);
                DateTime startQ, endQ;
                if (PendingDate.HasValue)
                {
                    startQ = PendingDate.Value;
                    endQ = DateTime.Now;
                }
                else
                {
                    DateTime? windowStart = null;
                    DateTime? windowEnd = null;
                    if (TryAdvanceWindow(ref windowStart, ref windowEnd))
                    {
                        startQ = windowStart.Value;
                        endQ = windowEnd.Value;
                    }
                    else
                    {
                        // With no usable configured window the query starts at the oldest event
                        // the service holds.
                        startQ = alarmServiceClient.getOldestEvent();
                        endQ = DateTime.Now;
                    }
                }
                CheckCancellation(eventCancelToken);
                RefreshEvents(startQ, endQ);
                CheckCancellation(eventCancelToken);
                // PendingDate is advanced only after RefreshEvents finished without cancellation,
                // so a cancelled run repeats the same window next time.
                PendingDate = endQ;
                var dispatcher = Component.Dispatcher;
                lock (dispatcher)
                {
                    // Unlike the alarm thread, this waits for the UI thread to remove the querying
                    // status.
                    Component.Dispatcher.Invoke(new ThreadStart(updateEvents), null);
                }
            }
            catch (OperationCanceledException oce)
            {
                refreshCancelSource = null;
            }
            catch (Exception ee)
            {
                if (!(ee is System.Threading.ThreadAbortException) && !(ee is System.Threading.ThreadInterruptedException))
                {
                    RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, RuntimeSource.Alarm, "GAlarm.threadEvent", ee);
                }
            }
        }

#if false // repeat of GAlarm.22.cs
        /// <summary>
        /// Throws OperationCanceledException when cancellation was requested, so callers unwind
        /// through their catch blocks.
        /// </summary>
        private void CheckCancellation(CancellationToken token)
        {
            if (token.IsCancellationRequested)
            {
                token.ThrowIfCancellationRequested();
            }
        }
#endif

        /// <summary>
        /// Retrieves a collection of alarms, begining with tagList that are inside declared limits
        /// </summary>
        /// <param name="tagList">Tag list</param>
        /// <param name="startTime">Earliest result time</param>
        /// <param name="endTime">Newest alarm time</param>
        private void QueryAlarmHistory(List<Tuple<GAlarmItem, AlarmFields>> tagList, DateTime startTime, DateTime endTime)
        {
            DateTime startQ = startTime;
            DateTime endQ = endTime;
            // The service takes tag names paired with their fields rather than the GAlarmItem
            // objects.
            var l = new List<Tuple<string, AlarmFields>>();
            foreach (var t in tagList)
            {
                l.Add(new Tuple<string, AlarmFields>(t.Item1.TagName, t.Item2));
            }
            CheckCancellation(ackCancelToken);
            AlarmHistItem[] alarms = null;
            switch ((AlarmTypes)alarmConfiguration.AlarmType.SelectedIndex)
            {
                case AlarmTypes.History:
                case AlarmTypes.EventAndHistory:
                    // Connects lazily on first history query.
                    if (alarmServiceClient == null)
                        ConnectAlarmService();
                    if (historyFilter != null)
                    {
                        List<object> stateFilter = null;
                        // With no Status entry an empty list is used, which later removes any
                        // Status filter left from an earlier query; a value that is neither a list
                        // nor a string leaves the history filter untouched.
                        if (filterData.TryGetValue("Status", out object status))
                        {
                            if (status is List<object> listStatus)
                            {
                                stateFilter = listStatus;
                            }
                            else if (status is string strStatus)
                            {
                                stateFilter = new List<object> { strStatus };
                            }
                        }
                        else
                        {
                            stateFilter = new List<object>();
                        }
                        if (stateFilter != null)
                        {
                            stateFilter = AlarmConfiguration.TypeFilter.GetFilteredList(stateFilter);
                            if (stateFilter != null)
                            {
                                // Selecting active, normalized and acked together is treated as no
                                // status restriction, so the list is cleared and the Status filter
                                // removed instead of sent.
                                if (stateFilter.Contains("active") && stateFilter.Contains("normalized") && stateFilter.Contains("acked"))
                                    stateFilter.Clear();
                                if (stateFilter.Count > 0)
                                {
                                    if (historyFilter.Filters.ContainsKey("Status"))
                                    {
                                        historyFilter.Filters["Status"] = stateFilter;
                                    }
                                    else
                                    {
                                        historyFilter.Filters.Add("Status", stateFilter);
                                    }
                                }
                                else
                                {
                                    if (historyFilter.Filters.ContainsKey("Status"))
                                    {
                                        historyFilter.Filters.Remove("Status");
                                    }
                                }
                            }
                        }
                    }
                    alarms = alarmServiceClient.getAlarmHistory(l, startTime, endTime, GetHashCode(), historyFilter);
                    if (alarms != null)
                    {
                        if (historyFilter != null)
                        {
                            // A page exactly as long as the limit may mean more rows exist, so the
                            // offset advances for the next call; a shorter page ends paging by
                            // setting the offset to -1.
                            if (alarms.Length == historyFilter.Limit)
                            {
                                historyFilter.Offset += alarms.Length;
                            }
                            else
                            {
                                historyFilter.Offset = -1;
                            }
                        }
                        if (AlarmConfiguration.GroupHistAlarms.Value) alarms = MergeHistoryItems(alarms.ToList()).ToArray();
                    }
                    break;
                default:
                    // Types other than History and EventAndHistory query nothing and return
                    // without touching the UI.
                    return;
            }
            CheckCancellation(ackCancelToken);
            if (alarms != null && alarms.Length > 0)
            {
                try
                {
                    // The oldest returned event time becomes the new end bound; a failure here is
                    // only logged and the rows are still added.
                    endTime = new DateTime(alarms.Min(x => x.OrderTime.Ticks));
                }
                catch (Exception e)
                {
                    RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Warn, RuntimeSource.Alarm, "queryService -- ", e);
                }
                // Each renamed tag gives its original name to its own rows only.
                foreach (var t in tagList)
                {
                    if (!t.Item1.OriginalName.Equals(t.Item1.TagName))
                        foreach (var alarm in alarms)
                            if (string.Equals(alarm.TagName, t.Item1.TagName, StringComparison.OrdinalIgnoreCase))
                                alarm.OriginalName = t.Item1.OriginalName;
                }
                // Rows are added on the UI thread; Invoke blocks this worker until the dispatcher
                // has run AddNewRow.
                Component.Dispatcher.Invoke(new Action<AlarmHistItem[]>(AddHistoryItems), new object[] { alarms });
            }
            CheckCancellation(ackCancelToken);
        }
        #endregion Private Methods
    }
    #endregion GAlarm
}
