/*
 * Exports alarm history, user events or the currently shown alarms to a CSV file, and holds
 * helpers that turn the control's filters into database filters and filter items in memory.
 * ExportToCsv checks the path, picks a data source from the AlarmType selected index and hands an
 * array to ExportToCsv2. CloneFilter copies a filter's dictionary into a fresh filter, and
 * ApplyStatusFilter rewrites that filter's "Status" entry. FilterItems wraps each alarm or user
 * event in a VMAlarm so the type filter and Contains can judge it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using WPFHelpers.Controls;

namespace Graphics.Objects;

public partial class GAlarm
{
    /// <summary>
    /// Esporta allarmi e eventi in file csv
    /// </summary>
    /// <param name="filePath"></param>
    /// <returns></returns>
    public bool ExportToCsv(string? filePath)
    {
        var result = false;
        // A null or empty path is logged as an error and returns false without exporting.
        if (string.IsNullOrEmpty(filePath))
        {
            var message = string.Format(ConfigSuite.Internationalization.StringTable.SVAlarm_ExportAlarmsToCsv_InvalidParam_Empty, nameof(filePath), $"{Name.Text}.ExportToCsv");
            Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, Kernel.Messages.RuntimeSource.Device, message);
            return result;
        }
        // The extension check ignores case through ToUpper: "log.csv" and "LOG.CSV" pass,
        // "log.txt" is logged and returns false.
        if (filePath.ToUpper().EndsWith(".CSV") == false)
        {
            var message = string.Format(ConfigSuite.Internationalization.StringTable.SVAlarm_ExportAlarmsToCsv_InvalidParam_WrongExtension, nameof(filePath), $"{Name.Text}.ExportToCsv");
            Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, Kernel.Messages.RuntimeSource.Device, message);
            return result;
        }

        Kernel.Alarm.AlarmHistItem[] alarmHistItems;
        Kernel.Alarm.EventItem[] eventItems;
        var allItems = new List<Kernel.Alarm.IOrderedAlarmEvent>();

        var type = alarmConfiguration.AlarmType.SelectedIndex;

        // Index 1 exports only alarm history, newest OrderTime first; a null history becomes an
        // empty array so the export still runs.
        if (type == 1)
        {
            alarmHistItems = GetAlarmHistory();
            if (alarmHistItems is null)
                alarmHistItems = Array.Empty<Kernel.Alarm.AlarmHistItem>();
            result = ExportToCsv2(filePath, true, alarmHistItems.OrderByDescending(x => x.OrderTime).ToArray());
            return result;
        }

        // Index 2 exports only events, sorted the same way; it is the only branch that passes
        // false to ExportToCsv2.
        if (type == 2)
        {
            eventItems = GetEvents();
            if (eventItems is null)
                eventItems = Array.Empty<Kernel.Alarm.EventItem>();
            result = ExportToCsv2(filePath, false, eventItems.OrderByDescending(x => x.OrderTime).ToArray());
            return result;
        }

        // Any index other than 1, 2 or 3 (for example 0) exports whatever GetSelectedAlarms
        // returns, unsorted and possibly null.
        if (type != 3)
        {
            result = ExportToCsv2(filePath, true, GetSelectedAlarms());
            return result;
        }

        // Index 3 merges history and events into one IOrderedAlarmEvent list so both kinds
        // interleave by OrderTime, newest first, before being cast to IExportToCsv.
        alarmHistItems = GetAlarmHistory();
        if (alarmHistItems is null)
            alarmHistItems = Array.Empty<Kernel.Alarm.AlarmHistItem>();
        eventItems = GetEvents();
        if (eventItems is null)
            eventItems = Array.Empty<Kernel.Alarm.EventItem>();

        allItems.AddRange(alarmHistItems);
        allItems.AddRange(eventItems);
        result = ExportToCsv2(filePath, true, allItems.OrderByDescending(x => x.OrderTime).Cast<Kernel.Alarm.IExportToCsv>().ToArray());
        return result;
        
    }

    /// <summary>
    /// Ritorna gli allarmi visualizzati
    /// </summary>
    /// <returns></returns>
    private Kernel.Alarm.IExportToCsv[]? GetSelectedAlarms()
    {
        // Uses alarmEvents only when alarmGrid is null; otherwise its items.
        return alarmGrid is null ? alarmEvents?.OfType<Kernel.Alarm.IExportToCsv>().ToArray() : alarmGrid.Items.Cast<object>().OfType<Kernel.Alarm.IExportToCsv>().ToArray();
    }

    /// <summary>
    /// Trasforma i filtri del GAllarm in filtri per la DB di allarmi
    /// </summary>
    /// <param name="filters"></param>
    /// <returns></returns>
    private Kernel.Alarm.AlarmHistFilter CloneFilter(Kernel.Alarm.AlarmHistFilter? filters)
    {
        // Starts from zero limit and offset and empty sort values; keys compare ignoring case, so
        // "status" and "Status" reach the same entry.
        var result = new Kernel.Alarm.AlarmHistFilter(0)
            {
                Limit = 0,
                Offset = 0,
                SortProperty = string.Empty,
                SortDirection = string.Empty,
                Filters = new Dictionary<string, List<object>>(StringComparer.OrdinalIgnoreCase),
            };

        // Each value list is copied so edits to the result leave the source filter untouched, and
        // null lists become empty; source keys differing only in case would make Add throw here.
        var prop = filters?.Filters;
        if (prop is not null)
            foreach (var pair in prop)
                result.Filters.Add(pair.Key, pair.Value is null ? new List<object>() : new List<object>(pair.Value));
        return result;
    }

    /// <summary>
    /// Applica filtro selezione dello stato all AlarmFilter per la ricerca in db
    /// </summary>
    /// <param name="alarmFilter"></param>
    private void ApplyStatusFilter(Kernel.Alarm.AlarmHistFilter? alarmFilter)
    {
        // Without a filter dictionary there is nothing to update.
        if (alarmFilter?.Filters is null)
            return;

        List<object>? filter;
        // The "Status" in activeFilters wins: a list is copied, a single string is wrapped, any
        // other value gives null; otherwise the existing entry is copied, else an empty list is
        // used.
        if (activeFilters is not null && activeFilters.TryGetValue("Status", out object? states))
        {
            filter = states switch
            {
                List<object> list => list.ToList(),
                string str => new List<object> { str },
                _ => null
            };
        }
        else if (alarmFilter.Filters.TryGetValue("Status", out var current))
        {
            filter = current is null ? new List<object>() : current.ToList();
        }
        else
        {
            filter = new List<object>();
        }
        filter = AlarmConfiguration.TypeFilter.GetFilteredList(filter);

        // A null list from GetFilteredList leaves the filter unchanged.
        if (filter is null)
            return;

        // Having all three states "active", "normalized" and "acked" restricts nothing, so the
        // list is cleared and the key removed below.
        if (filter.Contains("active") && filter.Contains("normalized") && filter.Contains("acked"))
            filter.Clear();

        if (filter.Count > 0)
        {
            alarmFilter.Filters["Status"] = filter;
            return;
        }

        if (alarmFilter.Filters.ContainsKey("Status"))
            alarmFilter.Filters.Remove("Status");
    }

    /// <summary>
    /// Filtra gli elementi secondo i filtri del GAlarm
    /// </summary>
    /// <typeparam name="TItem"></typeparam>
    /// <param name="items"></param>
    /// <param name="apply"></param>
    /// <returns></returns>
    private TItem[]? FilterItems<TItem>(IEnumerable<TItem>? items, bool apply) where TItem : class,  Kernel.Alarm.IExportToCsv, Kernel.Alarm.IOrderedAlarmEvent
    {
        // Null input gives null, while an empty input gives an empty array.
        if (items is null)
            return null;
        List<TItem> result = new List<TItem>();

        foreach (var item in items)
        {
            Graphics.Objects.ViewModel.VMAlarm? filter = null;

            if (item is Kernel.Alarm.IAlarm alarm)
            {
                filter = new Graphics.Objects.ViewModel.VMAlarm(alarm, null, alarmConfiguration.AlarmDates);
            }
            else if (item is Kernel.Alarm.IUserEvent @event)
            {
                filter = new Graphics.Objects.ViewModel.VMAlarm(@event, null, alarmConfiguration.AlarmDates);
            }

            // Items that are neither IAlarm nor IUserEvent are skipped.
            if (filter is null)
            {
                continue;
            }

            // When apply is true the state must pass the type filter; when false only Contains
            // decides.
            if (apply && !AlarmConfiguration.TypeFilter.ShowAlarmType((int)filter.AlarmStateEnum))
            {
                continue;
            }

            if (Contains(filter))
            {
                result.Add(item);
            }
        }
        // Kept items stay in their input order.
        return result.ToArray();
    }
}
