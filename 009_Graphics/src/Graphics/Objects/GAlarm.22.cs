/*
 * Background work for the alarm widget: it fetches alarm history and event data and pushes the
 * results to the widget's grid on its UI dispatcher. RunAlarmLoop and RunEventLoop each check
 * their own cancellation token, work out a time window through AdvanceDateRange, fetch data, then
 * run SetGridElementValue on the widget's dispatcher. QueryHistory applies the status filter and
 * paging offset held in historyFilter, calls the alarm service, and passes the results to
 * BuildAlarmViewModels on the UI thread. Cancellation surfaces as OperationCanceledException from
 * CheckCancellation, and both loops catch it and clear cancelSource.
 */
using Graphics.Objects.Properties;
using Kernel.Alarm;
using Kernel.Clients;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;


namespace Graphics.Objects
{
    #region Alarms GObject
    public partial class GAlarm : AbstractGObjectWithoutAction, ICloneable, IEventHandler
    {
        #region private methods

        /// <summary>
        /// Main query thread method.
        /// </summary>
        private void RunAlarmLoop()
        {
            try
            {
                // Stops before any service call if alarmCancelToken is already cancelled; the
                // resulting OperationCanceledException is caught below.
                CheckCancellation(alarmCancelToken);

                DateTime? startDate = null;
                DateTime? endDate = null;

                // A query runs only for a usable window (start set, and start and end not equal);
                // otherwise the run ends without touching the grid.
                if (AdvanceDateRange(ref startDate, ref endDate))
                {
                    CheckCancellation(alarmCancelToken);
                    // isSorted stays true for the query and is reset in the finally block on every
                    // exit path, including cancellation and errors.
                    isSorted = true;
                    GetAlarms(startDate.Value, endDate.Value);

                    // The grid refresh is skipped when the selected alarm type index is 3.
                    if (alarmConfiguration.AlarmType.SelectedIndex != 3)
                    {
                        // widget Dispatcher
                        System.Windows.Threading.Dispatcher dispatcher = Component.Dispatcher;
                        bool lockTaken = false;
                        try
                        {
                            // BeginInvoke only queues SetGridElementValue, so the monitor on the
                            // dispatcher is released before the grid update actually runs.
                            Monitor.Enter(dispatcher, ref lockTaken);
                            Component.Dispatcher.BeginInvoke(new ThreadStart(SetGridElementValue));
                        }
                        finally
                        {
                            if (lockTaken) Monitor.Exit(dispatcher);
                        }
                    }
                }
            }
            catch (OperationCanceledException)
            {
                // After a cancelled run cancelSource is cleared and nothing is rethrown.
                this.cancelSource = null;
            }
            catch (Exception ex)
            {
                // Thread abort and interrupt are not logged; every other failure is logged as a
                // warning and swallowed.
                if (!(ex is ThreadAbortException) && !(ex is ThreadInterruptedException))
                {
                    RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Warning, RuntimeSource.Editor, "GAlarm.threadAlarm", ex);
                }
            }
            finally
            {
                isSorted = false;
            }
        }

        /// <summary>
        /// Searches new events on the event server since the last refresh and updates the view.
        /// </summary>
        private void RunEventLoop()
        {
            try
            {
                // This loop checks cancellationToken, not the alarmCancelToken used by the alarm
                // and history paths.
                CheckCancellation(cancellationToken);

                DateTime oldTimestamp;
                DateTime currentTimestamp;

                // After a completed run, alarmDateFilter holds the end of the previous window, so
                // later runs only fetch events from that point up to now.
                if (alarmDateFilter.HasValue)
                {
                    oldTimestamp = alarmDateFilter.Value;
                    currentTimestamp = DateTime.Now;
                }
                else
                {
                    DateTime? startDate = null;
                    DateTime? endDate = null;
                    if (AdvanceDateRange(ref startDate, ref endDate))
                    {
                        oldTimestamp = startDate.Value;
                        currentTimestamp = endDate.Value;
                    }
                    else
                    {
                        // With no usable configured window, the range reaches back to the oldest
                        // event the server reports.
                        oldTimestamp = alarmServiceClient.getOldestEvent();
                        currentTimestamp = DateTime.Now;
                    }
                }

                CheckCancellation(cancellationToken);
                RefreshEventItems(oldTimestamp, currentTimestamp);
                // This is stored only after RefreshEventItems returns, so a cancelled or failed
                // refresh keeps the old timestamp and the next run covers the same span again.
                alarmDateFilter = currentTimestamp;

                // widget Dispatcher
                System.Windows.Threading.Dispatcher dispatcher = Component.Dispatcher;
                bool lockTaken = false;
                try
                {
                    Monitor.Enter(dispatcher, ref lockTaken);
                    // Invoke blocks until SetGridElementValue has run on the UI thread, so here
                    // the dispatcher monitor is held for the whole update.
                    Component.Dispatcher.Invoke(new ThreadStart(SetGridElementValue));
                }
                finally
                {
                    if (lockTaken) Monitor.Exit(dispatcher);
                }
            }
            catch (OperationCanceledException)
            {
                this.cancelSource = null;
            }
            catch (Exception ex)
            {
                if (!(ex is ThreadAbortException) && !(ex is ThreadInterruptedException))
                {
                    RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Warning, RuntimeSource.Editor, "GAlarm.threadEvent", ex);
                }
            }
        }

        /// <summary>
        /// Fills a and b with the configured window and reports whether it can be queried. It
        /// returns false when there is no start date (b is then left unchanged) or when start
        /// equals end. A missing end becomes now, and reversed dates are swapped: start 10:00 with
        /// end 09:00 gives 09:00 to 10:00. An end later than now is clamped to now.
        /// </summary>
        private bool AdvanceDateRange(ref DateTime? a, ref DateTime? b)
        {
            a = alarmConfiguration.AlarmDates.StartDate;
            if (!a.HasValue)
                return false;

            b = alarmConfiguration.AlarmDates.EndDate;
            if (!b.HasValue)
            {
                b = DateTime.Now;
                return true;
            }

            if (b.Value == a.Value)
                return false;

            if (b.Value < a.Value)
            {
                DateTime swap = a.Value;
                a = b.Value;
                b = swap;
            }

            if (b.Value > DateTime.Now)
                b = DateTime.Now;

            return true;
        }

        /// <summary>
        /// Throws OperationCanceledException through ThrowIfCancellationRequested only when
        /// cancellation was requested; otherwise it does nothing.
        /// </summary>
        private void CheckCancellation(CancellationToken ct)
        {
            if (ct.IsCancellationRequested)
            {
                ct.ThrowIfCancellationRequested();
            }
        }

        /// <summary>
        /// Only the History and EventAndHistory alarm types reach the service; any other type
        /// returns without a query.
        /// </summary>
        private void QueryHistory(List<Tuple<GAlarmItem, AlarmFields>> alarmItems, DateTime start, DateTime end) 
        {
            // The service request takes tag names, so each item is reduced to its TagName and
            // field set.
            var items = new List<Tuple<string, AlarmFields>>();
            foreach (var i in alarmItems)
                items.Add(new Tuple<string, AlarmFields>(i.Item1.TagName, i.Item2));

            CheckCancellation(alarmCancelToken);
            AlarmHistItem[] alarms = null;
            switch ((AlarmTypes)alarmConfiguration.AlarmType.SelectedIndex)
            {
                case AlarmTypes.History:
                case AlarmTypes.EventAndHistory:
                    if (alarmServiceClient == null)
                        StartAlarmClient();

                    if (historyFilter != null)
                    {
                        List<object> list = null;

                        // A "Status" value may be a list, or a single string that gets wrapped in
                        // a list. A missing key gives an empty list, which removes any earlier
                        // status filter. A value of any other type leaves list null and the
                        // existing status entry unchanged.
                        if (activeFilters.TryGetValue("Status", out object dv))
                        {
                            if (dv is List<object> obj)
                                list = obj;
                            else if (dv is string dvs)
                                list = new List<object>() { dvs };
                        }
                        else
                            list = new List<object>();

                        if (list != null)
                        {
                            List<object> filterStatus = AlarmConfiguration.TypeFilter.GetFilteredList(list);
                            if (filterStatus != null)
                            {
                                // Selecting all three of active, normalized and acked counts as no
                                // status filter, so the list is cleared and the "Status" entry is
                                // removed below.
                                if (filterStatus.Contains("active")
                                    && filterStatus.Contains("normalized")
                                    && filterStatus.Contains("acked"))
                                {
                                    filterStatus.Clear();
                                }

                                if (filterStatus.Count > 0)
                                {
                                    if(historyFilter.Filters.ContainsKey("Status"))
                                        historyFilter.Filters["Status"] = filterStatus;
                                    else
                                        historyFilter.Filters.Add("Status", filterStatus);
                                }
                                else if (historyFilter.Filters.ContainsKey("Status"))
                                    historyFilter.Filters.Remove("Status");

                            }
                        }
                    }
                    alarms = alarmServiceClient.getAlarmHistory(items, start, end, GetHashCode(), historyFilter);
                    if (alarms != null )
                    {
                        if (historyFilter != null)
                        {
                            // A full page means more rows may follow, so Offset advances by its
                            // size: Limit 100 with 100 rows moves Offset from 0 to 100. A shorter
                            // page sets Offset to -1, and a null result leaves it unchanged.
                            if (alarms.Length == historyFilter.Limit)
                                historyFilter.Offset += alarms.Length;
                            else
                                historyFilter.Offset = -1;
                        }

                        // Grouping happens after paging, so the Offset above counts rows before
                        // they are merged.
                        if (AlarmConfiguration.GroupHistAlarms.Value == true)
                            alarms = MergeAlarmHistory(alarms.ToList()).ToArray();
                    }

                    break;
                default:
                    return;
            }

            CheckCancellation(alarmCancelToken);

            if (alarms != null && alarms.Length > 0)
            {
                foreach (var i in alarmItems)
                {
                    // Items whose OriginalName differs from the queried TagName pass that name on
                    // to every history row with the same tag, compared case-insensitively.
                    if (!i.Item1.OriginalName.Equals(i.Item1.TagName))
                    {
                        foreach (var hist in alarms)
                        {
                            if (string.Equals(hist.TagName, i.Item1.TagName, StringComparison.OrdinalIgnoreCase))
                                hist.OriginalName = i.Item1.OriginalName;
                        }
                    }
                }

                // Runs BuildAlarmViewModels synchronously on the UI thread; no view models are
                // built for a null or empty result.
                Component.Dispatcher.Invoke(new Action<AlarmHistItem[]>(BuildAlarmViewModels), new object[] { alarms });

            }
            // A cancellation requested during the UI update surfaces here as
            // OperationCanceledException.
            CheckCancellation(alarmCancelToken);

        }
        #endregion

    }
    #endregion
}
