using ConfigSuite.AttributeHelper;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Graphics.Objects.Properties;
using Graphics.Objects.ViewModel;
using Kernel.Alarm;
using Kernel.Clients;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Schema;
using System.Xml.Serialization;
using WPFHelpers.Compilers;
using static Kernel.Alarm.IOrderedAlarmEvent;


namespace Graphics.Objects
{
    public partial class GAlarm : AbstractGObjectWithoutAction, ICloneable, IEventHandler
    {
        /// <summary>
        /// Returns null when TryAdvanceWindow gives no complete start/end window, so callers must
        /// handle a null result as well as an empty one.
        /// </summary>
        private EventItem[] FetchEvents()
        {
            EventItem[] events = null;
            DateTime? startDate = null;
            DateTime? endDate = null;

            if (TryAdvanceWindow(ref startDate, ref endDate) && startDate.HasValue && endDate.HasValue)
            {
                AlarmHistFilter filter = new AlarmHistFilter(0);

                if (HistoryFilter != null)
                {
                    // Each filter list is copied so that nothing the request does to its filters
                    // reaches HistoryFilter, and later edits to HistoryFilter do not change this
                    // request.
                    Dictionary<string, List<object>> filters = new Dictionary<string, List<object>>();

                    foreach (var kvp in HistoryFilter.Filters)
                    {
                        filters.Add(kvp.Key, new List<object>(kvp.Value));
                    }
                    filter.Filters = filters;
                }

                // The service client is connected lazily, on the first fetch that actually has a
                // window.
                if (alarmServiceClient == null)
                {
                    ConnectAlarmService();
                }
                events = alarmServiceClient.getEvents(startDate.Value, endDate.Value, filter);
            }
            return events;
        }

        /// <summary>
        /// Exports the alarm lines to a CSV File.
        /// Each line of the CSV implements IExportToCsv
        /// </summary>
		private bool ExportToCsv2(string path, bool grouped, IExportToCsv[] csvLines = null)
        {
            IExportToCsv[] list;
            StreamWriter csv;
            string header;
            List<string> customHeader;
            bool retval = false;

            try
            {
                // Any existing file is removed first, so a failed or empty export never leaves
                // stale rows behind.
                if (File.Exists(path))
                {
                    File.Delete(path);
                }

                if (csvLines == null)
                {
                    if (alarmEvents != null)
                    {
                        list = alarmEvents.OfType<IExportToCsv>().ToArray();
                    }
                    else
                    {
                        list = null;
                    }

                    csvLines = list;
                }

                // With no lines to write, the method still returns true, but no file exists at the
                // path.
                if (csvLines != null)
                {
                    using (csv = File.CreateText(path))
                    {
                        string separator = ProjectSettingsHandler.ExportSeparator;

                        // The visible header row uses the configured field names plus a localized
                        // state title. The field keys passed to each row are built separately
                        // below.
                        header = string.Join(separator, AlarmConfiguration.GridConfig.ColumnsFields.Select(v => v.Header));
                        if (grouped)
                        {
                            header += separator + StringTable.SVAlarm_ExportAlarmsToCsv_Header_State;
                        }
                        csv.WriteLine(header);

                        // Rows look their values up by these keys, so the state column key stays
                        // "STATE" whatever the display language.
                        customHeader = AlarmConfiguration.GridConfig.ColumnsFields.Select(v => v.RealPath).ToList();
                        if (grouped)
                        {
                            customHeader.Add("STATE");
                        }

                        object[] lineFields = null;
                        for (int i = 0; i < csvLines.Length; i++)
                        {
                            IExportToCsv csvLine = csvLines[i];
                            lineFields = null;
                            lineFields = csvLine.ConvertToCsvLineFields(customHeader);

                            // A row that yields no fields is skipped rather than written as an
                            // empty line.
                            if (lineFields != null)
                            {
                                csv.WriteLine(string.Join(separator, lineFields));
                            }
                        }
                    }
                }
                retval = true;
            }

            catch (Exception e)
            {
                // Any I/O or conversion failure is logged and reported as false rather than
                // thrown.
                string message = string.Format(StringTable.Alarm_ExportToCsvFile_Error, Name.Text, e.Message);
                RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.View, message);
                retval = false;
            }

            return retval;
        }

#if false // repeat of GAlarm.32.cs
        public void RefreshItems()
        {
            bool lockTaken = false;
            ObservableCollection<IOrderedAlarmEvent> lockObject;

            // Only alarm type index 2 is rebuilt here, and only when events are not saved to disk.
            if (alarmConfiguration.AlarmType.SelectedIndex == 2)
            {
                if (!ProjectSettingsHandler.SaveEventsToDisk)
                {
                    // The current collection instance is captured so that Exit releases the same
                    // object that was locked, even after alarmEvents is replaced below.
                    lockObject = alarmEvents;
                    try
                    {
                        System.Threading.Monitor.Enter(lockObject, ref lockTaken);

                        pendingAlarms = new ObservableCollection<IOrderedAlarmEvent>();

                        VMAlarm alarm;
                        for (int i = 0; i < historyAlarmEvents.Count; i++)
                        {
                            alarm = historyAlarmEvents[i] as VMAlarm;

                            // Alarms that EventsFilter rejects are left untouched and not
                            // disposed.
                            if (!alarmConfiguration.EventsFilter.AddEvent(alarm.GroupString))
                                continue;

                            // A duplicate alarm is disposed because it never joins the new list.
                            // Insert(0) reverses the source order, so the last source item ends up
                            // first.
                            if (pendingAlarms.ContainsItem(alarm))
                            {
                                alarm.Dispose();
                                alarm = null;
                            }
                            else
                                pendingAlarms.Insert(0, alarm);
                        }

                        // The displayed list is only swapped when the rebuild produced something,
                        // so an empty or fully filtered pass keeps the previous alarms.
                        if (historyAlarmEvents.Count > 0 && pendingAlarms.Count > 0)
                        {
                            alarmEvents = pendingAlarms;
                        }
                    }
                    finally
                    {
                        if (lockTaken)
                        {
                            System.Threading.Monitor.Exit(lockObject);
                        }
                    }
                }
            }
        }
#endif
        #region TraductionProperties

#if false // repeat of GAlarm.32.cs
        public override IList<CsToJsObject> CsToJsObjectsList
        {
            get
            {
                IList<CsToJsObject> csToJsObjectList = base.CsToJsObjectsList;
                string error = "";
                string parseResult = "";
                bool enabled;

                if (!string.IsNullOrEmpty(alarmConfiguration.AlarmDates.TagNameStartDate))
                {
                    string gExpr = alarmConfiguration.AlarmDates.TagNameStartDate;

                    // Tag names are stored with or without the leading '@', and the expression
                    // syntax needs it.
                    if (!gExpr.StartsWith('@'))
                        gExpr = "@" + gExpr;

                    // The tag is wrapped as an assignment statement so Parse accepts it. The
                    // trailing newline is trimmed from the result.
                    parseResult = "var a = " + gExpr + ";";
                    parseResult = ParentDocument.Parse(parseResult, out error, false, false).TrimEnd('\n');
                    // The script function is enabled only when the expression can take a value, so
                    // read-only expressions are exported but disabled.
                    enabled = (GExpr.CanAssingValueToTag(gExpr, null));

                    csToJsObjectList.Add(new CsToJsObject(GenerateCsToJsFunctionName("startDatemExpr"), parseResult, enabled, "void"));
                }
                if (!string.IsNullOrEmpty(alarmConfiguration.AlarmDates.TagNameEndDate))
                {
                    var gExpr = alarmConfiguration.AlarmDates.TagNameEndDate;

                    if (!gExpr.StartsWith('@'))
                        gExpr = "@" + gExpr;

                    parseResult = "var a = " + gExpr + ";";
                    parseResult = ParentDocument.Parse(parseResult, out error, false, false).TrimEnd('\n');
                    enabled = (GExpr.CanAssingValueToTag(gExpr, null));

                    csToJsObjectList.Add(new CsToJsObject(GenerateCsToJsFunctionName("endDatemExpr"), parseResult, enabled, "void"));
                }
                return csToJsObjectList;
            }
        }

        private string ResolveScreenTag(string csExpr, Dictionary<string, string> changedTagNames)
        {
            // Only the first screen tag in the expression is checked. If it is missing or not
            // valid for the renamed tags, the expression is returned unchanged.
            ScreenTagEnumerator screenTag = new ScreenTagEnumerator(csExpr);
            if (screenTag.MoveNext())
            {
                if (screenTag.Current.IsValid(changedTagNames))
                    csExpr = screenTag.Current.ScreenTag;
            }
            return csExpr;
        }
#endif
        #endregion
    }
}
