/*
 * Builds the alarm history and event lists for a GAlarm control and writes alarm rows to a CSV
 * file. Both query methods ask AdvanceDateRange for a date range and return null if it fails or
 * leaves either date empty. Otherwise they start the alarm service client if needed, query it with
 * a filter from CloneFilter, and pass the result through FilterItems. The export method writes a
 * header from the grid column configuration and then one line per item, optionally with an extra
 * state column, and logs any exception instead of throwing it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using ConfigSuite.ProjectSettings.LogLevel;
using Graphics.Objects.Properties;
using Kernel.Alarm;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;

namespace Graphics.Objects
{
    public partial class GAlarm : AbstractGObjectWithoutAction, ICloneable, IEventHandler
    {
        private AlarmHistItem[] GetAlarmHistory()
        {
            AlarmHistItem[] alarms = null;
            DateTime? startDate = null, endDate = null;

            // AdvanceDateRange fills both dates by ref, and a false result means the service is
            // never queried.
            if (!AdvanceDateRange(ref startDate, ref endDate))
                return alarms;

            // historico
            if (startDate.HasValue && endDate.HasValue)
            {
                // Each configured tag adds one (tag name, field) pair for every alarm field flag
                // it has set, so a tag with Hi and Lo set adds two pairs.
                var tags = new List<Tuple<string, AlarmFields>>();
                foreach (var p in this.alarmConfiguration.TagConfig.Items)
                {
                    if (p.Fields.HasFlag(AlarmFields.HiHi)) tags.Add(new Tuple<string, AlarmFields>(p.TagName, AlarmFields.HiHi));
                    if (p.Fields.HasFlag(AlarmFields.Hi)) tags.Add(new Tuple<string, AlarmFields>(p.TagName, AlarmFields.Hi));
                    if (p.Fields.HasFlag(AlarmFields.Lo)) tags.Add(new Tuple<string, AlarmFields>(p.TagName, AlarmFields.Lo));
                    if (p.Fields.HasFlag(AlarmFields.LoLo)) tags.Add(new Tuple<string, AlarmFields>(p.TagName, AlarmFields.LoLo));
                    if (p.Fields.HasFlag(AlarmFields.Deviation)) tags.Add(new Tuple<string, AlarmFields>(p.TagName, AlarmFields.Deviation));
                    if (p.Fields.HasFlag(AlarmFields.Freeze)) tags.Add(new Tuple<string, AlarmFields>(p.TagName, AlarmFields.Freeze));
                    if (p.Fields.HasFlag(AlarmFields.WatchDog)) tags.Add(new Tuple<string, AlarmFields>(p.TagName, AlarmFields.WatchDog));
                    if (p.Fields.HasFlag(AlarmFields.True)) tags.Add(new Tuple<string, AlarmFields>(p.TagName, AlarmFields.True));
                    if (p.Fields.HasFlag(AlarmFields.False)) tags.Add(new Tuple<string, AlarmFields>(p.TagName, AlarmFields.False));
                    if (p.Fields.HasFlag(AlarmFields.Enumeration)) tags.Add(new Tuple<string, AlarmFields>(p.TagName, AlarmFields.Enumeration));
                }

                var filter = CloneFilter(this.historyFilter);
                // ApplyStatusFilter works on the value returned by CloneFilter, not on
                // historyFilter directly.
                ApplyStatusFilter(filter);

                // The client is created on first use, and the next call dereferences
                // alarmServiceClient, so StartAlarmClient must leave it set.
                if (alarmServiceClient == null)
                    StartAlarmClient();

                alarms =
                    alarmServiceClient.getAlarmHistory(
                        tags, startDate.Value, endDate.Value, GetHashCode(), filter);

                // Grouping happens before FilterItems, so the filter sees merged items when
                // GroupHistAlarms is on.
                if (alarms != null && AlarmConfiguration.GroupHistAlarms.Value)
                    alarms = MergeAlarmHistory(alarms.ToList()).ToArray();
                // The true argument marks these as alarm history items, while GetEvents passes
                // false.
                alarms = FilterItems(alarms, true);
            }
            return alarms;
        }

        private EventItem[] GetEvents()
        {
            EventItem[] events = null;
            DateTime? startDate = null;
            DateTime? endDate = null;

            if (!AdvanceDateRange(ref startDate, ref endDate)) return events;
            if (!startDate.HasValue || !endDate.HasValue) return events;

            var filter = CloneFilter(this.eventFilter);

            if (alarmServiceClient == null)
                StartAlarmClient();

            // Unlike history, the event query takes no tag list, only the dates and the filter
            // copy.
            events = alarmServiceClient.getEvents(startDate.Value, endDate.Value, filter);

            return FilterItems(events, false);
        }

        /// <summary>
        /// Exports alarms to csv
        /// </summary>
        /// <param name="path"></param>
        /// <param name="exportToCsv"></param>
        /// <param name="alarms"></param>
        private bool exportAlarmsToCsv(string path, bool exportToCsv, IExportToCsv[] alarms = null)
        {
            // This stays true unless an exception is caught. If no items are given and alarmEvents
            // is null, an existing file is still deleted, no new file is created, and true is
            // returned.
            var exportSuccess = true;
            try
            {
                // check if file exists, in this case we delete it and create a new one
                if (File.Exists(path)) File.Delete(path);

                // When no items are passed in, the entries of alarmEvents that implement
                // IExportToCsv are exported.
                if (alarms == null)
                    alarms = this.alarmEvents?.OfType<IExportToCsv>().ToArray();

                if (alarms != null)
                {
                    using (var writer = File.CreateText(path))
                    {
                        var separator = ProjectSettingsHandler.ExportSeparator;
                        // we add the head to the file

                        string strLine;

                        // The header is each grid column's Header, joined with the project's
                        // export separator.
                        strLine = string.Join(separator,
                            AlarmConfiguration.GridConfig.ColumnsFields.Select(d => d.Header));
                        if (exportToCsv)
                            strLine = strLine + separator + StringTable.SVAlarm_ExportAlarmsToCsv_Header_State;
                        writer.WriteLine(strLine);

                        // The field list follows the header order, one RealPath per column plus
                        // "STATE" when exportToCsv is set, so data columns line up with their
                        // headers.
                        var fields = AlarmConfiguration.GridConfig.ColumnsFields.Select(d => d.RealPath).ToList();
                        if (exportToCsv)
                            fields.Add("STATE");
                        foreach (var a in alarms)
                        {
                            var line = a.ConvertToCsvLineFields(fields);
                            // Items that return a null line produce no row in the file.
                            if (line != null)
                            {
                                writer.WriteLine(string.Join(separator, line));
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // The message combines the control's name with the exception text, and the failure
                // is reported through the return value.
                var message =
                    string.Format(StringTable.Alarm_ExportToCsvFile_Error,
                        Name.Text,
                        e.Message);
                RuntimeLogger.Log(MessageSeverity.ERROR,
                    RuntimeSource.ALARM_CONTROL,
                    message);

                exportSuccess = false;
            }
            return exportSuccess;
        }
    }
}
