/*
 * Exports the alarm view's data to a CSV file. ExportToCsv checks the path, then picks a data
 * source from the selected index of the alarm type setting and hands ExportToCsv2 the path, a
 * boolean flag and an optional pre-sorted array. Alarm history comes from LoadAlarmHistory2, which
 * computes a time window, builds a per-tag list of requested fields, copies the current history
 * filter and queries the alarm service client, connecting first if there is none. Events come from
 * FetchEvents. Null results from either loader become empty arrays, and every loaded array is
 * sorted newest first before export.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ConfigSuite;
using Kernel;
using Kernel.Alarm;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;

namespace Graphics.Objects
{
    public partial class GAlarm : AbstractGObjectWithoutAction, ICloneable, IEventHandler
    {
        #region EXPORT
        /// <summary>
        /// Esporta le informazioni dell'allarme nel file indicato
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public bool ExportToCsv(string filePath)
        {
            // Stays false when the path is rejected; otherwise it takes whatever ExportToCsv2
            // returns.
            bool result = false;
            if (string.IsNullOrEmpty(filePath))
            {
                // A null or empty path is logged as an error naming the parameter and a label
                // built from Name.Text, and no export is attempted.
                var tmpString = string.Format(ConfigSuite.Internationalization.StringTable.SVAlarm_ExportAlarmsToCsv_InvalidParam_Empty, "filePath", $"{Name.Text}.ExportToCsv");
                RuntimeLogger.Log(ProjectSettings.LogLevel.MessageSeverity.Error, RuntimeSource.Client, tmpString);
            }
            else if (!filePath.ToUpper().EndsWith(".CSV"))
            {
                // The extension check is case-insensitive through ToUpper, so "data.Csv" passes
                // while "data.txt" is logged as an error and rejected.
                var tmpString = string.Format(ConfigSuite.Internationalization.StringTable.SVAlarm_ExportAlarmsToCsv_InvalidParam_WrongExtension, "filePath", $"{Name.Text}.ExportToCsv");
                RuntimeLogger.Log(ProjectSettings.LogLevel.MessageSeverity.Error, RuntimeSource.Client, tmpString);
            }
            else
            {
                //In base alla selezione, prelevo i dati
                var alarmType = alarmConfiguration.AlarmType.SelectedIndex;
                AlarmHistItem[] alarms;
                EventItem[] events;
                // Index 1 exports alarm history, 2 exports events and 3 exports both merged; any
                // other index passes null with the flag set to true.
                switch (alarmType)
                {
                    case 1:
                        // When the filter offset is negative, nothing is loaded here and null is
                        // passed in place of an array.
                        if (historyFilter != null && historyFilter.Offset < 0)
                        {
                            result = ExportToCsv2(filePath, true, null);
                        }
                        else
                        {
                            // The ?? guard turns a null history, such as when no time window could
                            // be computed, into an empty array, so the sort never receives null.
                            alarms = LoadAlarmHistory2() ?? new AlarmHistItem[0];
                            result = ExportToCsv2(filePath, true, alarms.OrderByDescending(_ => _.OccurTime).ToArray());
                        }
                        break;
                    case 2:
                        if (HistoryFilter != null && HistoryFilter.Offset < 0)
                        {
                            result = ExportToCsv2(filePath, false, null);
                        }
                        else
                        {
                            // Same null guard as the alarm branch, with events sorted by their
                            // DateTime, newest first.
                            events = FetchEvents() ?? new EventItem[0];
                            result = ExportToCsv2(filePath, false, events.OrderByDescending(_ => _.DateTime).ToArray());
                        }
                        break;
                    case 3:
                        if (HistoryFilter != null && HistoryFilter.Offset < 0)
                        {
                            result = ExportToCsv2(filePath, true, null);
                        }
                        else
                        {
                            alarms = LoadAlarmHistory2() ?? new AlarmHistItem[0];
                            events = FetchEvents() ?? new EventItem[0];
                            // Both kinds share IOrderedAlarmEvent, so one list can hold them and
                            // sort by OrderDateTime. Since OrderByDescending is stable, an alarm
                            // and an event with equal times keep list order, alarm first.
                            var exportAll = new List<IOrderedAlarmEvent>();
                            exportAll.AddRange(alarms);
                            exportAll.AddRange(events);
                            result = ExportToCsv2(filePath, true, exportAll.OrderByDescending(_ => _.OrderDateTime).ToArray());
                        }
                        break;
                    default:
                        result = ExportToCsv2(filePath, true, null);
                        break;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns null, not an empty array, when TryAdvanceWindow fails or leaves either bound
        /// unset, and callers replace it with ??.
        /// </summary>
        private AlarmHistItem[] LoadAlarmHistory2()
        {
            AlarmHistItem[] results = null;
            DateTime? timeStart = null;
            DateTime? timeEnd = null;
            // Calcolo dell'intervallo di ricerca
            if (!TryAdvanceWindow(ref timeStart, ref timeEnd) || !timeStart.HasValue || !timeEnd.HasValue)
                return results;

            // Holds one (tag name, field) pair per flag set on each configured tag, tested in a
            // fixed order. A tag whose Fields hold Message and Severity adds two pairs, Message
            // first, and a tag with none of the listed flags adds nothing.
            var param = new List<Tuple<string, AlarmFields>>();
            foreach (var gAlarmItem in alarmConfiguration.TagConfig.Items)
            {
                if (((Enum)gAlarmItem.Fields).HasFlag(AlarmFields.Message))
                    param.Add(new Tuple<string, AlarmFields>(gAlarmItem.TagName, AlarmFields.Message));
                if (((Enum)gAlarmItem.Fields).HasFlag(AlarmFields.Value))
                    param.Add(new Tuple<string, AlarmFields>(gAlarmItem.TagName, AlarmFields.Value));
                if (((Enum)gAlarmItem.Fields).HasFlag(AlarmFields.TagDescription))
                    param.Add(new Tuple<string, AlarmFields>(gAlarmItem.TagName, AlarmFields.TagDescription));
                if (((Enum)gAlarmItem.Fields).HasFlag(AlarmFields.Area))
                    param.Add(new Tuple<string, AlarmFields>(gAlarmItem.TagName, AlarmFields.Area));
                if (((Enum)gAlarmItem.Fields).HasFlag(AlarmFields.Severity))
                    param.Add(new Tuple<string, AlarmFields>(gAlarmItem.TagName, AlarmFields.Severity));
                if (((Enum)gAlarmItem.Fields).HasFlag(AlarmFields.IsRead))
                    param.Add(new Tuple<string, AlarmFields>(gAlarmItem.TagName, AlarmFields.IsRead));
                if (((Enum)gAlarmItem.Fields).HasFlag(AlarmFields.AckTime))
                    param.Add(new Tuple<string, AlarmFields>(gAlarmItem.TagName, AlarmFields.AckTime));
                if (((Enum)gAlarmItem.Fields).HasFlag(AlarmFields.OnTime))
                    param.Add(new Tuple<string, AlarmFields>(gAlarmItem.TagName, AlarmFields.OnTime));
                if (((Enum)gAlarmItem.Fields).HasFlag(AlarmFields.RetTime))
                    param.Add(new Tuple<string, AlarmFields>(gAlarmItem.TagName, AlarmFields.RetTime));
                if (((Enum)gAlarmItem.Fields).HasFlag(AlarmFields.Operator))
                    param.Add(new Tuple<string, AlarmFields>(gAlarmItem.TagName, AlarmFields.Operator));
            }

            // Recupero dei filtri
            AlarmHistFilter curFilter = new AlarmHistFilter(0);
            if (historyFilter != null)
            {
                // Each value list is copied into a new list, so the request's filter does not
                // share list instances with historyFilter.
                var filters = new Dictionary<string, List<object>>();
                foreach (var keyValue in historyFilter.Filters)
                    filters.Add(keyValue.Key, new List<object>(keyValue.Value));

                curFilter.Filters = filters;
            }

            // Connects only when no client exists yet, so later exports reuse the same client.
            if (alarmServiceClient == null)
                ConnectAlarmService();
            // The query sends the per-tag field list, both window bounds, this object's hash code
            // and the copied filter.
            results = alarmServiceClient.getAlarmHistory(param, timeStart.Value, timeEnd.Value, GetHashCode(), curFilter);
            return results;
        }
        #endregion
    }
}
