/*
 * Creates, reads, removes and compile-checks events stored in editor documents under
 * Paths.EventsPath, and lists which events refer to a tag. Most public methods validate their
 * arguments, resolve the document name to a file under that folder with the editor's extension,
 * load it through an Events_Editor and find events in eventsList.EventsSerialization by exact
 * Alias. Failures are logged through RuntimeLogger and returned as false or an empty list instead
 * of thrown. The string-based SaveEvent builds an IEvent and passes it to the IEvent overload,
 * which saves and raises AbstractEngine.UpdateEventsEvent; RemoveEvent raises the same event.
 */
using System;
using System.IO;
using System.Linq;
using Kernel.Logic;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Messages;
using ConfigSuite.ProjectSettings;
using ConfigSuite.Internationalization;
using System.Collections.Generic;
using EventsEditor.EventKernel;

using ILogger = ConfigSuite.ProjectSettings.LogLevel;

namespace EventsEditor.Utils
{
    /// <summary>
    /// Holds no per-instance state: every member is static, so the three fields below are shared by
    /// all callers in the process.
    /// </summary>
    public class EventsUtil
    {
        /// <summary>
        /// Factory for logic compilers; GetTriggerStatus asks it for a new compiler on each call.
        /// </summary>
        private static LogicalFactory lf = new();

        /// <summary>
        /// Compiler built by the latest GetTriggerStatus call; each call replaces it before
        /// configuring it, and no other member reads it.
        /// </summary>
        private static ILogicalCompiler lc;

        /// <summary>
        /// Shared editor used only by TriggersDocs and GetTriggersInfo; the other methods create
        /// their own Events_Editor per call.
        /// </summary>
        private static readonly Events_Editor FEventsEditor = new();

        /// <summary>
        /// Builds an IEvent from plain values and saves it through SaveEvent(string, IEvent). type
        /// picks the trigger kind (0 tag, 1 condition, 2 interval, 3 calendar, any other value
        /// falls back to a tag trigger) and parameter is that trigger's text; actionType 1 makes
        /// actionValue a service, any other value makes it an expression. Returns false, after
        /// logging, when name fails CheckPathName, actionValue or parameter is null, or parameter
        /// does not fit the chosen type.
        /// </summary>
        public static bool SaveEvent(string name, string alias, int type, int actionType, string actionValue,
            string parameter)
        {
            string message;

            // name is checked with the same per-segment rules as CreateTrigger, so 'Area1/Pumps'
            // passes, while '../x', 'a//b' or a name over 128 characters fails.
            if (!CheckPathName(name))
            {
                message = string.Format(StringTable.SVEvent_SaveEvent_InvalidParameter, "name", name);

                RuntimeLogger.Log(ILogger.MessageSeverity.Error, RuntimeSource.EventsUtil, message);

                return false;
            }

            // Null and empty are treated differently: a null actionValue is rejected, while an
            // empty string is stored as the expression or service.
            if (actionValue == null)
            {
                message = string.Format(StringTable.SVEvent_SaveEvent_InvalidParameter, "actionValue", "null");

                RuntimeLogger.Log(ILogger.MessageSeverity.Error, RuntimeSource.EventsUtil, message);

                return false;
            }

            // Only null is rejected here; an empty parameter skips every type-specific check and
            // reaches the switch, giving an empty tag or condition, a zero interval or the current
            // time.
            if (parameter is null)
            {
                message = string.Format(StringTable.SVEvent_SaveEvent_InvalidParameter, "parameter", "null");

                RuntimeLogger.Log(ILogger.MessageSeverity.Error, RuntimeSource.EventsUtil, message);

                return false;
            }

            if (!string.IsNullOrEmpty(parameter))
            {
                // A tag trigger must name a runtime tag that TagManager resolves to an ITag and
                // that IsDummyTag does not flag. This lookup runs only for type 0, so the default
                // branch of the switch stores its parameter without it.
                if (type == 0)
                {
                    var tag = Kernel.Tag.TagManager.GetRuntimeTagFromTagName(parameter) as Kernel.Tag.ITag;

                    if (tag == null || Kernel.Tag.TagManager.IsDummyTag(tag))
                    {
                        message = string.Format(StringTable.SVEvent_SaveEvent_InvalidParameter, "parameter",
                            "contains reserved words or invalid characters");

                        RuntimeLogger.Log(ILogger.MessageSeverity.Error, RuntimeSource.EventsUtil, message);

                        return false;
                    }
                }
                else if (type == 1 && !parameter.Equals("true", StringComparison.OrdinalIgnoreCase) &&
                         !parameter.Equals("false", StringComparison.OrdinalIgnoreCase))
                {
                    // Literal true or false conditions, in any letter case, skip this loop.
                    // Otherwise each @name token from ExtractTagReferences is checked without its
                    // '@' by ValidPathName; for 'Tank_1 > @Level && @Run' the checked names are
                    // 'Level' and 'Run', and the first one that fails ends the save with false.
                    foreach (var tagReference in ExtractTagReferences(parameter))
                    {
                        if (!ValidPathName(tagReference.Substring(1)))
                        {
                            message = string.Format(StringTable.SVEvent_SaveEvent_InvalidParameter, "parameter",
                                "Invalid tag reference: " + tagReference);

                            RuntimeLogger.Log(ILogger.MessageSeverity.Error, RuntimeSource.EventsUtil, message);

                            return false;
                        }
                    }
                }
            }

            // Assigned by exactly one switch branch; every branch either sets it or returns false,
            // so it is always set when the action fields are written below.
            IEvent item;

            switch (type)
            {
                case 0:

                    item = new EventTagTrigger() { TagTrigger = parameter };

                    break;

                case 1:

                    item = new EventCondition { ConditionTrigger = parameter };

                    break;

                case 2:

                    item = new EventInterval();

                    // Zero is what an empty parameter stores; TryParse replaces it only when
                    // parameter is non-empty and parses.
                    TimeSpan timeSpan = new TimeSpan(0, 0, 0);

                    // TimeSpan.TryParse follows the current culture: '00:05:00' gives five minutes
                    // and '1.02:00:00' one day and two hours, while any text it rejects, including
                    // whitespace alone, fails the save.
                    if (parameter != "" && !TimeSpan.TryParse(parameter, out timeSpan))
                    {
                        message = string.Format(StringTable.SVEvent_SaveEvent_InvalidParameter, "parameter", parameter);

                        RuntimeLogger.Log(ILogger.MessageSeverity.Error, RuntimeSource.EventsUtil, message);

                        return false;
                    }

                    ((EventInterval)item).IntervalTrigger = timeSpan;

                    break;

                case 3:

                    item = new EventCalendar();

                    DateTime result;

                    // A blank or whitespace-only parameter schedules the calendar at the moment of
                    // saving, read from the local clock.
                    if (string.IsNullOrWhiteSpace(parameter))
                    {
                        result = DateTime.Now;
                    }
                    else
                    {
                        // TryParseExact tries these patterns in order and keeps the first that
                        // matches, so day-first patterns win over month-first ones: a value
                        // beginning '05/06/' is read as day 5 of month 6. The invariant culture
                        // fixes separators and the AM/PM designator, and every pattern requires a
                        // time with seconds.
                        string[] formats =
                        {
                            // Allowed Format
                            "dd/MM/yyyy hh:mm:ss tt", "MM/dd/yyyy hh:mm:ss tt", "yyyy/MM/dd hh:mm:ss tt",
                            "dd-MM-yyyy hh:mm:ss tt", "MM-dd-yyyy hh:mm:ss tt", "yyyy-MM-dd hh:mm:ss tt",
                            "dd/MM/yyyy hh:mm:ss", "MM/dd/yyyy hh:mm:ss", "yyyy/MM/dd hh:mm:ss", "dd-MM-yyyy hh:mm:ss",
                            "MM-dd-yyyy hh:mm:ss", "yyyy-MM-dd hh:mm:ss",
                        };

                        if (!DateTime.TryParseExact(parameter, formats, 
                                System.Globalization.CultureInfo.InvariantCulture,
                                System.Globalization.DateTimeStyles.None, 
                                out result))
                        {
                            message = string.Format(StringTable.SVEvent_SaveEvent_InvalidParameter, "parameter", parameter);

                            RuntimeLogger.Log(ILogger.MessageSeverity.Error, RuntimeSource.EventsUtil, message);

                            return false;
                        }
                    }

                    ((EventCalendar)item).CalendarTrigger = result;

                    break;

                default:

                    item = new EventTagTrigger() { TagTrigger = parameter };

                    break;
            }

            // Any value other than 1 counts as an expression, so ActionTypeIndex always ends up 0
            // or 1; GetTriggerInfo uses that index to choose between Expression and Service. The
            // ActionType string and the index are written together so they agree.
            if (actionType != 1)
            {
                item.ActionType = EventActionTypes.Expression.ToString();
                item.Expression = actionValue;
                item.ActionTypeIndex = 0;
            }
            else
            {
                item.ActionType = EventActionTypes.Service.ToString();
                item.Service = actionValue;
                item.ActionTypeIndex = 1;
            }

            // Alias is the key the IEvent overload uses to replace an existing event; a null or
            // empty alias means the event is always appended.
            item.Alias = alias;

            return SaveEvent(name, item);
        }

        private static List<string> ExtractTagReferences(object c)
        {
            List<string> tagReferences = new List<string>();

            string content = (string)c;

            for (int i = 0; i < content.Length; i++)
            {
                // Jumps i to the next '@'; the loop's i++ then moves one past it, so in '@@x' the
                // first '@' adds nothing and the second yields '@x'.
                i = content.IndexOf('@', i);

                if (i == -1) break;

                int j = i + 1;

                // Unicode letters, digits and '_' extend a name; any other character, including
                // '.', ends it.
                while (j < content.Length && (char.IsLetterOrDigit(content[j]) || content[j] == '_'))
                        j++;

                if (j > i + 1) tagReferences.Add(content.Substring(i, j - i));
            }

            return tagReferences;
        }

        /// <summary>
        /// Writes one event into the document named docName, building a blank document when the
        /// editor gives none. An event with a non-empty Alias replaces the first stored event with
        /// the same Alias; otherwise it is appended. Listeners of AbstractEngine.UpdateEventsEvent
        /// then receive Save, docName as given, the alias and the event's list position. Any
        /// exception is logged and yields false.
        /// </summary>
        public static bool SaveEvent(string docName, IEvent item)
        {
            bool ds_result = true;

            string path;

            try
            {
                if (string.IsNullOrEmpty(docName))
                {
                    var message =
                        string.Format(StringTable.SVEvent_SaveEvent_InvalidParameter, "docName", docName);

                    RuntimeLogger.Log(ILogger.MessageSeverity.Error, RuntimeSource.EventsUtil, message);

                    return false;
                }

                // A null item returns false without a log entry, unlike the other rejected inputs.
                if (item == null)
                {
                    return false;
                }

                EventsDocument ds;

                // Path.Combine returns a rooted docName on its own, discarding Paths.EventsPath;
                // the containment check below then rejects it.
                path = System.IO.Path.Combine(Paths.EventsPath, docName);

                var editor = new Events_Editor();

                // The extension is appended with a dot only when docName does not already end with
                // it: if Extention were 'ev', 'Pumps' would become 'Pumps.ev' under
                // Paths.EventsPath while 'Pumps.ev' would be used unchanged.
                if (!docName.EndsWith(editor.Extention))
                {
                    path = path + "." + editor.Extention;
                }

                // Rejects names that resolve outside Paths.EventsPath after normalisation, such as
                // '../other', so nothing is written there.
                if (!IsInsideEventsPath(path))
                {
                    var message =
                        string.Format(StringTable.SVEvent_SaveEvent_InvalidParameter, "docName", docName);

                    RuntimeLogger.Log(ILogger.MessageSeverity.Error, RuntimeSource.EventsUtil, message);

                    return false;
                }

                // When CreateDocument yields nothing usable as an EventsDocument, a blank one is
                // bound to this editor and path so the save below can still create the file.
                ds = editor.CreateDocument(path) as EventsDocument;

                if (ds is null)
                {
                    ds = new EventsDocument();
                    ds.Editor = editor;
                    ds.Path = path;
                }

                // Alias comparison is exact and case-sensitive. With stored aliases 'A' and 'B',
                // saving alias 'B' overwrites index 1 and keeps the count at 2; saving 'C', or any
                // event with an empty alias, appends at index 2.
                var itemIndex = string.IsNullOrEmpty(item.Alias)
                    ? -1
                    : ds.eventsList.EventsSerialization.FindIndex(ev => ev.Alias == item.Alias);

                if (itemIndex >= 0)
                {
                    ds.eventsList.EventsSerialization[itemIndex] = item;
                }
                else
                {
                    ds.eventsList.EventsSerialization.Add(item);
                }

                // Taken after the replace or append, so it is the position the event now holds and
                // the index reported to listeners.
                var savedIndex = ds.eventsList.EventsSerialization.IndexOf(item);

                // A document that already has a file is saved in place; a new one is written with
                // SaveAs using only the file-name part of docName, such as 'Pumps' from
                // 'Area1/Pumps'.
                if (ds.HasFile)
                {
                    ds.Save();
                }
                else
                {
                    ds.SaveAs(System.IO.Path.GetFileName(docName));
                }

                // The delegate is read once into a local and invoked only when a listener is
                // attached; docName is passed as the caller gave it, not the resolved path.
                var onevEvent = AbstractEngine.UpdateEventsEvent;
                onevEvent?.Invoke(UpdateEventsEnum.Save, docName, item.Alias, savedIndex);
            }
            catch (Exception e)
            {
                // The file may already be written when this runs, since listeners are invoked
                // after the save; a listener that throws still makes the method return false.
                RuntimeLogger.Log(ILogger.MessageSeverity.Error, RuntimeSource.EventsUtil, e);

                ds_result = false;
            }

            return ds_result;
        }

        /// <summary>
        /// Deletes the first event whose Alias matches exactly and saves the document. Both
        /// arguments must be non-empty, the resolved path must lie under Paths.EventsPath and the
        /// file must already exist; otherwise the call logs and returns false without touching the
        /// file. Listeners are then told Remove, with -1 in place of a list position.
        /// </summary>
        public static bool RemoveEvent(string docName, string alias)
        {
            bool ds_result;

            try
            {
                if (string.IsNullOrEmpty(docName))
                {
                    var message = string.Format(StringTable.SVEvent_RemoveEvent_InvalidParameter, "docName", docName);

                    RuntimeLogger.Log(ILogger.MessageSeverity.Error, RuntimeSource.EventsUtil, message);

                    return false;
                }

                if (string.IsNullOrEmpty(alias))
                {
                    var message = string.Format(StringTable.SVEvent_RemoveEvent_InvalidParameter, "alias", alias);

                    RuntimeLogger.Log(ILogger.MessageSeverity.Error, RuntimeSource.EventsUtil, message);

                    return false;
                }

                var editor = new Events_Editor();

                var path = System.IO.Path.Combine(Paths.EventsPath, docName);

                if (!docName.EndsWith(editor.Extention))
                {
                    path = path + "." + editor.Extention;
                }

                if (!IsInsideEventsPath(path))
                {
                    var message = string.Format(StringTable.SVEvent_RemoveEvent_InvalidParameter, "docName", docName);

                    RuntimeLogger.Log(ILogger.MessageSeverity.Error, RuntimeSource.EventsUtil, message);

                    return false;
                }

                // Removal never creates a file: a missing document is logged and reported as
                // false.
                if (!System.IO.File.Exists(path))
                {
                    var message = string.Format(StringTable.SVEvent_RemoveEvent_FileNotExist, docName);

                    RuntimeLogger.Log(ILogger.MessageSeverity.Error, RuntimeSource.EventsUtil, message);

                    return false;
                }

                var ds = editor.CreateDocument(path) as EventsDocument;

                if (ds is not null)
                {
                    var itemRemoveIndex = ds.eventsList.EventsSerialization.FindIndex(ev => ev.Alias == alias);

                    // Only the first event with this alias is removed; any later event sharing it
                    // stays in the document.
                    if (itemRemoveIndex >= 0)
                    {
                        ds.eventsList.EventsSerialization.RemoveAt(itemRemoveIndex);
                        // Saved only when something was removed, so an unknown alias leaves the
                        // file as it was.
                        ds.Save();
                    }
                    else
                    {
                        var message =
                            string.Format(StringTable.SVEvent_RemoveEvent_InvalidParameter, "alias", alias);
                        RuntimeLogger.Log(ILogger.MessageSeverity.Error, RuntimeSource.EventsUtil, message);

                        return false;
                    }
                }

                var onevEvent = AbstractEngine.UpdateEventsEvent;
                onevEvent?.Invoke(UpdateEventsEnum.Remove, docName, alias, -1);

                ds_result = true;
            }
            catch (Exception e)
            {
                RuntimeLogger.Log(ILogger.MessageSeverity.Error, RuntimeSource.EventsUtil, e);

                ds_result = false;
            }

            return ds_result;
        }

        /// <summary>
        /// Get the enable header of an event document
        /// </summary>
        /// <param name="docName">Name of event document</param>
        public static List<string> GetTriggerHeader(string docName)
        {
            // Returns a one-element list holding the document's Enable value. Every failure gives
            // an empty list: an empty docName, a path outside Paths.EventsPath, a missing file, a
            // result that is not an EventsDocument, or an exception.
            try
            {
                if (string.IsNullOrEmpty(docName))
                {
                    var message = string.Format(StringTable.SVEvent_GetTriggerHeader_InvalidParameter, "docName",
                        docName);
                    RuntimeLogger.Log(ILogger.MessageSeverity.Error, RuntimeSource.EventsUtil, message);
                    return new List<string>();
                }

                var editor = new Events_Editor();

                var path = System.IO.Path.Combine(Paths.EventsPath, docName);

                if (!docName.EndsWith(editor.Extention))
                {
                    path = path + "." + editor.Extention;
                }

                if (!IsInsideEventsPath(path))
                {
                    var message = string.Format(StringTable.SVEvent_GetTriggerHeader_InvalidParameter, "docName",
                        docName);
                    RuntimeLogger.Log(ILogger.MessageSeverity.Error, RuntimeSource.EventsUtil, message);
                    return new List<string>();
                }

                // A missing file is logged and falls through to the empty list at the end; a
                // document the editor cannot give as an EventsDocument yields the same empty list
                // without a message.
                if (System.IO.File.Exists(path))
                {
                    var ds = editor.CreateDocument(path) as EventsDocument;

                    if (ds is not null)
                    {
                        return new List<string>() { ds.Enable };
                    }
                }
                else
                {
                    var message = string.Format(StringTable.SVEvent_GetTriggerHeader_FileNotExist, docName);
                    RuntimeLogger.Log(ILogger.MessageSeverity.Error, RuntimeSource.EventsUtil, message);
                }
            }
            catch (Exception e)
            {
                RuntimeLogger.Log(ILogger.MessageSeverity.Error, RuntimeSource.EventsUtil, e);

                return new List<string>();
            }

            return new List<string>();
        }

        /// <summary>
        /// Get information about a tag trigger
        /// </summary>
        /// <param name="docName">Name of the event document</param>
        /// <param name="alias">Alias of the Trigger</param>
        public static List<string> GetTriggerInfo(string docName, string alias)
        {
            // Result layout by position: trigger kind label, action kind label, trigger value,
            // then calendar extras if any, then the action value and the Alias. Labels come from
            // StringTable and every flag is the string 'True' or 'False'. All failures return an
            // empty list, so callers can test Count.
            try
            {
                if (string.IsNullOrEmpty(docName))
                {
                    var message = string.Format(StringTable.SVEvent_GetTriggerInfo_InvalidParameter, "docName", docName);
                    RuntimeLogger.Log(ILogger.MessageSeverity.Error, RuntimeSource.EventsUtil, message);
                    return new List<string>();
                }

                if (string.IsNullOrEmpty(alias))
                {
                    var message = string.Format(StringTable.SVEvent_GetTriggerInfo_InvalidParameter, "alias", alias);
                    RuntimeLogger.Log(ILogger.MessageSeverity.Error, RuntimeSource.EventsUtil, message);
                    return new List<string>();
                }

                var editor = new Events_Editor();

                var path = System.IO.Path.Combine(Paths.EventsPath, docName);

                if (!docName.EndsWith(editor.Extention))
                {
                    path = path + "." + editor.Extention;
                }

                if (!IsInsideEventsPath(path))
                {
                    var message = string.Format(StringTable.SVEvent_GetTriggerInfo_InvalidParameter, "docName", docName);
                    RuntimeLogger.Log(ILogger.MessageSeverity.Error, RuntimeSource.EventsUtil, message);
                    return new List<string>();
                }

                if (System.IO.File.Exists(path))
                {
                    var ds = editor.CreateDocument(path) as EventsDocument;

                    if (ds is not null)
                    {
                        // Exact, case-sensitive alias match; only the first event with this alias
                        // is described.
                        int itemIndex = ds.eventsList.EventsSerialization.FindIndex(ev => ev.Alias == alias);

                        if (itemIndex >= 0)
                        {
                            var ConfList = new List<string>();
                            var baseEvent = ds.eventsList.EventsSerialization[itemIndex];

                            // Only the first matching case runs. An event of none of these four
                            // types adds nothing here, and the list then holds only the action
                            // value and Alias.
                            switch (baseEvent)
                            {
                                case EventCondition ev when ev is EventCondition:
                                    ConfList.Add(StringTable.ListEvent_ComboCondition);
                                    // ActionTypeIndex 0 labels the action as expressions and 1 as
                                    // services; any other value adds an empty string, which keeps
                                    // every later entry at its position.
                                    ConfList.Add(ev.ActionTypeIndex == 0
                                        ? StringTable.ListEvent_ComboExpressions
                                        : (ev.ActionTypeIndex == 1 ? StringTable.ListEvent_ComboServices : ""));
                                    ConfList.Add(ev.ConditionTrigger);
                                    break;

                                case EventInterval ev:
                                    ConfList.Add(StringTable.ListEvent_ComboInterval);
                                    ConfList.Add(ev.ActionTypeIndex == 0
                                        ? StringTable.ListEvent_ComboExpressions
                                        : (ev.ActionTypeIndex == 1 ? StringTable.ListEvent_ComboServices : ""));
                                    // TimeSpan.ToString gives the constant format, so five minutes
                                    // appears as '00:05:00', text that SaveEvent's
                                    // TimeSpan.TryParse accepts.
                                    ConfList.Add(ev.IntervalTrigger.ToString());
                                    break;

                                case EventTagTrigger ev:
                                    ConfList.Add(StringTable.ListEvent_ComboTrigger);
                                    ConfList.Add(ev.ActionTypeIndex == 0
                                        ? StringTable.ListEvent_ComboExpressions
                                        : (ev.ActionTypeIndex == 1 ? StringTable.ListEvent_ComboServices : ""));
                                    ConfList.Add(ev.TagTrigger);
                                    break;

                                case EventCalendar ev:
                                    ConfList.Add(StringTable.ListEvent_ComboCalendar);
                                    ConfList.Add(ev.ActionTypeIndex == 0
                                        ? StringTable.ListEvent_ComboExpressions
                                        : (ev.ActionTypeIndex == 1 ? StringTable.ListEvent_ComboServices : ""));
                                    // Formatted with the current culture's default date and time
                                    // pattern.
                                    ConfList.Add(ev.CalendarTrigger.ToString());

                                    // evWrapper decides the recurrence extras: daily adds its
                                    // label and day interval; weekly adds its label, week interval
                                    // and seven day flags; monthly adds its label, twelve month
                                    // flags and then either a Days block or an On block.
                                    if (ev.evWrapper is EventDailyCalendar)
                                    {
                                        var ev2 = ev.evWrapper as EventDailyCalendar;
                                        ConfList.Add(StringTable.Event_Daily);
                                        ConfList.Add(ev2.RecurEvery_Days.ToString());
                                    }
                                    else if (ev.evWrapper is EventWeeklyCalendar)
                                    {
                                        var ev2 = ev.evWrapper as EventWeeklyCalendar;
                                        ConfList.Add(StringTable.Event_Weekly);
                                        ConfList.Add(ev2.RecurEvery_Weeks.ToString());
                                        // SelectedDays is text holding day digits; flag n is
                                        // 'True' when digit n appears anywhere in it, so '135'
                                        // sets flags 1, 3 and 5 and leaves the rest 'False'. A
                                        // null SelectedDays gives seven 'False' entries.
                                        ConfList.Add(ev2.SelectedDays != null && ev2.SelectedDays.Contains('1')
                                            ? "True"
                                            : "False");
                                        ConfList.Add(ev2.SelectedDays != null && ev2.SelectedDays.Contains('2')
                                            ? "True"
                                            : "False");
                                        ConfList.Add(ev2.SelectedDays != null && ev2.SelectedDays.Contains('3')
                                            ? "True"
                                            : "False");
                                        ConfList.Add(ev2.SelectedDays != null && ev2.SelectedDays.Contains('4')
                                            ? "True"
                                            : "False");
                                        ConfList.Add(ev2.SelectedDays != null && ev2.SelectedDays.Contains('5')
                                            ? "True"
                                            : "False");
                                        ConfList.Add(ev2.SelectedDays != null && ev2.SelectedDays.Contains('6')
                                            ? "True"
                                            : "False");
                                        ConfList.Add(ev2.SelectedDays != null && ev2.SelectedDays.Contains('7')
                                            ? "True"
                                            : "False");
                                    }
                                    else if (ev.evWrapper is EventMonthlyCalendar)
                                    {
                                        var ev2 = ev.evWrapper as EventMonthlyCalendar;
                                        ConfList.Add(StringTable.Event_Monthly);
                                        // Months are tested by matching the month number against
                                        // the numbers in the selection text.
                                        ConfList.Add(ev2._selectedMonths != null && ContainsNumber(ev2._selectedMonths, 1)
                                            ? "True"
                                            : "False");
                                        ConfList.Add(ev2._selectedMonths != null && ContainsNumber(ev2._selectedMonths, 2)
                                            ? "True"
                                            : "False");
                                        ConfList.Add(ev2._selectedMonths != null && ev2._selectedMonths.Contains('3')
                                            ? "True"
                                            : "False");
                                        ConfList.Add(ev2._selectedMonths != null && ev2._selectedMonths.Contains('4')
                                            ? "True"
                                            : "False");
                                        ConfList.Add(ev2._selectedMonths != null && ev2._selectedMonths.Contains('5')
                                            ? "True"
                                            : "False");
                                        ConfList.Add(ev2._selectedMonths != null && ev2._selectedMonths.Contains('6')
                                            ? "True"
                                            : "False");
                                        ConfList.Add(ev2._selectedMonths != null && ev2._selectedMonths.Contains('7')
                                            ? "True"
                                            : "False");
                                        ConfList.Add(ev2._selectedMonths != null && ev2._selectedMonths.Contains('8')
                                            ? "True"
                                            : "False");
                                        ConfList.Add(ev2._selectedMonths != null && ev2._selectedMonths.Contains('9')
                                            ? "True"
                                            : "False");
                                        ConfList.Add(ev2._selectedMonths != null && ev2._selectedMonths.Contains("10")
                                            ? "True"
                                            : "False");
                                        ConfList.Add(ev2._selectedMonths != null && ev2._selectedMonths.Contains("11")
                                            ? "True"
                                            : "False");
                                        ConfList.Add(ev2._selectedMonths != null && ev2._selectedMonths.Contains("12")
                                            ? "True"
                                            : "False");

                                        // evMthWrapper selects the second monthly block; when it
                                        // is neither kind, the list moves straight on to the
                                        // action value and Alias.
                                        if (ev2.evMthWrapper is EventMonthlyDaysCalendar)
                                        {
                                            var ev3 = ev2.evMthWrapper as EventMonthlyDaysCalendar;
                                            ConfList.Add(StringTable.Event_DaysColon);
                                            // Thirty-one day flags follow the Days label. Days 1
                                            // to 9 go through ContainsNumber, so for '1,15,23' day
                                            // 1 is 'True' while days 2, 3 and 5 are 'False',
                                            // because 15 and 23 count as whole numbers rather than
                                            // as their digits.
                                            ConfList.Add(
                                                ev3.SelectedDays != null && ContainsNumber(ev3.SelectedDays, 1)
                                                    ? "True"
                                                    : "False");
                                            ConfList.Add(
                                                ev3.SelectedDays != null && ContainsNumber(ev3.SelectedDays, 2)
                                                    ? "True"
                                                    : "False");
                                            ConfList.Add(
                                                ev3.SelectedDays != null && ContainsNumber(ev3.SelectedDays, 3)
                                                    ? "True"
                                                    : "False");
                                            ConfList.Add(
                                                ev3.SelectedDays != null && ContainsNumber(ev3.SelectedDays, 4)
                                                    ? "True"
                                                    : "False");
                                            ConfList.Add(
                                                ev3.SelectedDays != null && ContainsNumber(ev3.SelectedDays, 5)
                                                    ? "True"
                                                    : "False");
                                            ConfList.Add(
                                                ev3.SelectedDays != null && ContainsNumber(ev3.SelectedDays, 6)
                                                    ? "True"
                                                    : "False");
                                            ConfList.Add(
                                                ev3.SelectedDays != null && ContainsNumber(ev3.SelectedDays, 7)
                                                    ? "True"
                                                    : "False");
                                            ConfList.Add(
                                                ev3.SelectedDays != null && ContainsNumber(ev3.SelectedDays, 8)
                                                    ? "True"
                                                    : "False");
                                            ConfList.Add(
                                                ev3.SelectedDays != null && ContainsNumber(ev3.SelectedDays, 9)
                                                    ? "True"
                                                    : "False");
                                            ConfList.Add(
                                                ev3.SelectedDays != null && ev3.SelectedDays.Contains("10")
                                                    ? "True"
                                                    : "False");
                                            ConfList.Add(
                                                ev3.SelectedDays != null && ev3.SelectedDays.Contains("11")
                                                    ? "True"
                                                    : "False");
                                            ConfList.Add(
                                                ev3.SelectedDays != null && ev3.SelectedDays.Contains("12")
                                                    ? "True"
                                                    : "False");
                                            ConfList.Add(
                                                ev3.SelectedDays != null && ev3.SelectedDays.Contains("13")
                                                    ? "True"
                                                    : "False");
                                            ConfList.Add(
                                                ev3.SelectedDays != null && ev3.SelectedDays.Contains("14")
                                                    ? "True"
                                                    : "False");
                                            ConfList.Add(
                                                ev3.SelectedDays != null && ev3.SelectedDays.Contains("15")
                                                    ? "True"
                                                    : "False");
                                            ConfList.Add(
                                                ev3.SelectedDays != null && ev3.SelectedDays.Contains("16")
                                                    ? "True"
                                                    : "False");
                                            ConfList.Add(
                                                ev3.SelectedDays != null && ev3.SelectedDays.Contains("17")
                                                    ? "True"
                                                    : "False");
                                            ConfList.Add(
                                                ev3.SelectedDays != null && ev3.SelectedDays.Contains("18")
                                                    ? "True"
                                                    : "False");
                                            ConfList.Add(
                                                ev3.SelectedDays != null && ev3.SelectedDays.Contains("19")
                                                    ? "True"
                                                    : "False");
                                            ConfList.Add(
                                                ev3.SelectedDays != null && ev3.SelectedDays.Contains("20")
                                                    ? "True"
                                                    : "False");
                                            ConfList.Add(
                                                ev3.SelectedDays != null && ev3.SelectedDays.Contains("21")
                                                    ? "True"
                                                    : "False");
                                            ConfList.Add(
                                                ev3.SelectedDays != null && ev3.SelectedDays.Contains("22")
                                                    ? "True"
                                                    : "False");
                                            ConfList.Add(
                                                ev3.SelectedDays != null && ev3.SelectedDays.Contains("23")
                                                    ? "True"
                                                    : "False");
                                            ConfList.Add(
                                                ev3.SelectedDays != null && ev3.SelectedDays.Contains("24")
                                                    ? "True"
                                                    : "False");
                                            ConfList.Add(
                                                ev3.SelectedDays != null && ev3.SelectedDays.Contains("25")
                                                    ? "True"
                                                    : "False");
                                            ConfList.Add(
                                                ev3.SelectedDays != null && ev3.SelectedDays.Contains("26")
                                                    ? "True"
                                                    : "False");
                                            ConfList.Add(
                                                ev3.SelectedDays != null && ev3.SelectedDays.Contains("27")
                                                    ? "True"
                                                    : "False");
                                            ConfList.Add(
                                                ev3.SelectedDays != null && ev3.SelectedDays.Contains("28")
                                                    ? "True"
                                                    : "False");
                                            ConfList.Add(
                                                ev3.SelectedDays != null && ev3.SelectedDays.Contains("29")
                                                    ? "True"
                                                    : "False");
                                            ConfList.Add(
                                                ev3.SelectedDays != null && ev3.SelectedDays.Contains("30")
                                                    ? "True"
                                                    : "False");
                                            ConfList.Add(
                                                ev3.SelectedDays != null && ev3.SelectedDays.Contains("31")
                                                    ? "True"
                                                    : "False");
                                        }
                                        else if (ev2.evMthWrapper is EventMonthlyOnCalendar)
                                        {
                                            var ev3 = ev2.evMthWrapper as EventMonthlyOnCalendar;
                                            ConfList.Add(StringTable.Event_On);
                                            // On block: five flags for digits 1 to 5 of
                                            // SelectedOn, then seven flags for digits 1 to 7 of
                                            // SelectedWeekDays, each 'True' when that digit occurs
                                            // in its text and 'False' when the text is null.
                                            ConfList.Add(
                                                ev3.SelectedOn != null && ev3.SelectedOn.Contains('1') ? "True" : "False");
                                            ConfList.Add(
                                                ev3.SelectedOn != null && ev3.SelectedOn.Contains('2') ? "True" : "False");
                                            ConfList.Add(
                                                ev3.SelectedOn != null && ev3.SelectedOn.Contains('3') ? "True" : "False");
                                            ConfList.Add(
                                                ev3.SelectedOn != null && ev3.SelectedOn.Contains('4') ? "True" : "False");
                                            ConfList.Add(
                                                ev3.SelectedOn != null && ev3.SelectedOn.Contains('5') ? "True" : "False");

                                            ConfList.Add(
                                                ev3.SelectedWeekDays != null && ev3.SelectedWeekDays.Contains('1')
                                                    ? "True"
                                                    : "False");
                                            ConfList.Add(
                                                ev3.SelectedWeekDays != null && ev3.SelectedWeekDays.Contains('2')
                                                    ? "True"
                                                    : "False");
                                            ConfList.Add(
                                                ev3.SelectedWeekDays != null && ev3.SelectedWeekDays.Contains('3')
                                                    ? "True"
                                                    : "False");
                                            ConfList.Add(
                                                ev3.SelectedWeekDays != null && ev3.SelectedWeekDays.Contains('4')
                                                    ? "True"
                                                    : "False");
                                            ConfList.Add(
                                                ev3.SelectedWeekDays != null && ev3.SelectedWeekDays.Contains('5')
                                                    ? "True"
                                                    : "False");
                                            ConfList.Add(
                                                ev3.SelectedWeekDays != null && ev3.SelectedWeekDays.Contains('6')
                                                    ? "True"
                                                    : "False");
                                            ConfList.Add(
                                                ev3.SelectedWeekDays != null && ev3.SelectedWeekDays.Contains('7')
                                                    ? "True"
                                                    : "False");
                                        }
                                    }

                                    break;
                            }

                            // Appended after any calendar extras, so the action value and Alias
                            // are always the last two entries. Worked counts: a non-calendar event
                            // gives 5 entries, a daily calendar 7, a weekly one 14, a monthly one
                            // with an On block 31 and with a Days block 50.
                            ConfList.Add(baseEvent.ActionTypeIndex == 0
                                ? baseEvent.Expression
                                : (baseEvent.ActionTypeIndex == 1 ? baseEvent.Service : ""));
                            ConfList.Add(baseEvent.Alias);

                            return ConfList;
                        }
                        else
                        {
                            // The document exists but no event carries this alias.
                            var message = string.Format(StringTable.SVEvent_GetTriggerInfo_InvalidParameter, "alias",
                                alias);
                            RuntimeLogger.Log(ILogger.MessageSeverity.Error, RuntimeSource.EventsUtil, message);
                            return new List<string>();
                        }
                    }
                }
                else
                {
                    // The file is missing: logged, then the method reaches the empty list at its
                    // end.
                    var message = string.Format(StringTable.SVEvent_GetTriggerInfo_FileNotExist, docName);
                    RuntimeLogger.Log(ILogger.MessageSeverity.Error, RuntimeSource.EventsUtil, message);
                }
            }
            catch (Exception e)
            {
                RuntimeLogger.Log(ILogger.MessageSeverity.Error, RuntimeSource.EventsUtil, e);

                return new List<string>();
            }

            return new List<string>();
        }

        /// <summary>
        /// Reports whether the expression of the event with this Alias compiles. Returns false,
        /// with a log entry, for empty arguments, a path outside Paths.EventsPath, a missing file,
        /// an unknown alias or an exception; a document that is not an EventsDocument also gives
        /// false, without logging.
        /// </summary>
        public static bool GetTriggerStatus(string docName, string alias)
        {
            bool result;

            try
            {
                if (string.IsNullOrEmpty(docName))
                {
                    var message = string.Format(StringTable.SVEvent_GetTriggerStatus_InvalidParameter, "docName",
                        docName);

                    RuntimeLogger.Log(ILogger.MessageSeverity.Error, RuntimeSource.EventsUtil, message);

                    return false;
                }

                if (string.IsNullOrEmpty(alias))
                {
                    var message = string.Format(StringTable.SVEvent_GetTriggerStatus_InvalidParameter, "alias", alias);

                    RuntimeLogger.Log(ILogger.MessageSeverity.Error, RuntimeSource.EventsUtil, message);

                    return false;
                }

                var editor = new Events_Editor();

                var path = System.IO.Path.Combine(Paths.EventsPath, docName);

                if (!docName.EndsWith(editor.Extention))
                {
                    path = path + "." + editor.Extention;
                }

                if (!IsInsideEventsPath(path))
                {
                    var message = string.Format(StringTable.SVEvent_GetTriggerStatus_InvalidParameter, "docName",
                        docName);

                    RuntimeLogger.Log(ILogger.MessageSeverity.Error, RuntimeSource.EventsUtil, message);

                    return false;
                }

                if (System.IO.File.Exists(path))
                {
                    var ds = editor.CreateDocument(path) as EventsDocument;

                    if (ds is not null)
                    {
                        var index = ds.eventsList.EventsSerialization.FindIndex(ev => ev.Alias == alias);

                        if (index >= 0)
                        {
                            var bEvent = ds.eventsList.EventsSerialization[index];

                            // A new compiler replaces the static lc on each call, and only this
                            // event's LogicalExpression is added to its Units before compiling.
                            lc = lf.CreateCompiler(true);

                            lc.Name = "Triggers";

                            lc.Path = Paths.EventsPath;

                            lc.EditorType = "Trigger";

                            lc.GenerateDll = false;

                            lc.Units.Add(bEvent.LogicalExpression);

                            // Compile's boolean becomes the method's result; no DLL is requested,
                            // as GenerateDll was set to false.
                            result = lc.Compile(false);
                        }
                        else
                        {
                            var message = string.Format(StringTable.SVEvent_GetTriggerStatus_InvalidParameter, "alias",
                                alias);

                            RuntimeLogger.Log(ILogger.MessageSeverity.Error, RuntimeSource.EventsUtil, message);

                            result = false;
                        }
                    }
                    else
                    {
                        result = false;
                    }
                }
                else
                {
                    var message = string.Format(StringTable.SVEvent_GetTriggerStatus_FileNotExist, docName);

                    RuntimeLogger.Log(ILogger.MessageSeverity.Error, RuntimeSource.EventsUtil, message);

                    result = false;
                }
            }
            catch (Exception e)
            {
                RuntimeLogger.Log(ILogger.MessageSeverity.Error, RuntimeSource.EventsUtil, e);

                result = false;
            }

            return result;
        }

        /// <summary>
        /// Validates a document name that may contain folders: it must be 1 to 128 characters long,
        /// and after each '/' becomes the platform separator every segment must pass
        /// IsValidFolderName. 'Area1/Pumps' passes; '/Pumps', 'Area1/' and 'a//b' fail because
        /// splitting leaves an empty segment, and 'Area1/../x' fails on '..'.
        /// </summary>
        public static bool CheckPathName(string docName)
        {
            // 1) Null, empty or 128+
            if (string.IsNullOrEmpty(docName) || docName.Length > 128)
            {
                return false;
            }

            // 2) First verify for invalid characters. (wild card characters included)
            var t = docName.Replace('/', Path.DirectorySeparatorChar)
                .Split(Path.DirectorySeparatorChar);
            
            // The first segment that fails ends the check with false.
            for (var i = 0; i < t.Length; i++)
            {
                if (!IsValidFolderName(t[i]))
                {
                    return false;
                }
            }
            // 3) Good to go.
            return true;
        }

        /// <summary>
        /// Checks one path segment, cast to string at each test. Tests run in a fixed order, and
        /// only a segment that passes them all and does not start with a digit is handed to
        /// ReservedWords().IsValid: 'Pumps' reaches that call, while '1Pumps', ' Pumps' and '..'
        /// return false before it.
        /// </summary>
        private static bool IsValidFolderName(object c)
        {
            // 1) Empty
            if (string.IsNullOrEmpty((string)c))
            {
                return false;
            }

            // 2) dot or ..
            if ((string)c is ".." or ".")
            {
                return false;
            }

            // 3) Whitespace
            if (((string)c).Trim() != (string)c)
            {
                return false;
            }

            // 4) Invalid characters
            if (((string)c).Any(ch => Constants.InvalidFolderChars.Contains(ch)))
            {
                return false;
            }

            // 5) Reserved words and initial number
            if (!char.IsDigit(((string)c)[0]))
            {
                return new ReservedWords().IsValid((string)c, true);
            }

            // Reached only when the segment starts with a digit.
            return false;
        }

        /// <summary>
        /// True when path, once resolved to a full path, lies in or below the events folder. The
        /// relative path from the folder is tested: '..' or a '..' prefix means it climbs out, and
        /// a rooted result means no relative path exists, as for another drive on Windows. Example:
        /// folder '/data/events' and path '/data/events/../x.ev' resolve to '/data/x.ev', relative
        /// '../x.ev', so false; the folder itself gives '.', so true.
        /// </summary>
        private static bool IsInsideEventsPath(string path)
        {
            // An empty Paths.EventsPath is taken as the current directory.
            var basePath = Path.GetFullPath(string.IsNullOrEmpty(Paths.EventsPath) ? "." : Paths.EventsPath);
            var relative = Path.GetRelativePath(basePath, Path.GetFullPath(path));

            return relative != ".." &&
                   !relative.StartsWith(".." + Path.DirectorySeparatorChar) &&
                   !relative.StartsWith(".." + Path.AltDirectorySeparatorChar) &&
                   !Path.IsPathRooted(relative);
        }

        /// <summary>
        /// Checks a tag name taken from a condition, without its '@', only with
        /// ReservedWords().IsValid, the same call IsValidFolderName ends with, but without its
        /// character, whitespace and leading-digit tests.
        /// </summary>
        private static bool ValidPathName(object c)
        {
            var x = new ReservedWords();
            return x.IsValid((string)c, true);
        }

        /// <summary>
        /// True when number appears as a whole number in text. Every distinct non-digit character
        /// in text becomes a separator, so '1,12;3' splits into 1, 12 and 3: numbers 1 and 12
        /// match, 2 does not. A digits-only text has no separators and is read as one number, so
        /// '12' matches 12 but not 1 or 2; empty or null text matches nothing.
        /// </summary>
        private static bool ContainsNumber(string text, int number)
        {
            return text != null && text
                .Split(text.Where(ch => !char.IsDigit(ch)).Distinct().ToArray(), StringSplitOptions.RemoveEmptyEntries)
                .Any(part => int.TryParse(part, out var n) && n == number);
        }

        /// <summary>
        /// Create a new trigger document
        /// </summary>
        /// <param name="docName">Name of the document</param>
        public static bool CreateTrigger(string docName)
        {
            // Creates an empty events document for docName. The name must pass CheckPathName and
            // no file may exist at the resolved path; the document is written with SaveAs using
            // only the file-name part of docName, and success is logged as information. Each
            // failure is logged and returns false, except when the editor gives no EventsDocument,
            // which returns false without a message.
            bool result;

            try
            {
                if (CheckPathName(docName))
                {
                    var editor = new Events_Editor();

                    // CheckPathName has already rejected empty, '.' and '..' segments before the
                    // name is combined with Paths.EventsPath.
                    var path = System.IO.Path.Combine(Paths.EventsPath, docName);

                    if (!docName.EndsWith(editor.Extention))
                    {
                        path = path + "." + editor.Extention;
                    }

                    // An existing file is never overwritten; the call only logs and returns false.
                    if (System.IO.File.Exists(path))
                    {
                        var m2 = string.Format(StringTable.SVEvent_CreateTrigger_FileExist, docName);

                        RuntimeLogger.Log(ILogger.MessageSeverity.Error, RuntimeSource.EventsUtil, m2);

                        result = false;
                    }
                    else
                    {
                        var ds = editor.CreateDocument(path) as EventsDocument;

                        if (ds is not null)
                        {
                            ds.SaveAs(System.IO.Path.GetFileName(docName));

                            var m = string.Format(StringTable.SVEvent_CreateTrigger_FileCreated, docName);

                            RuntimeLogger.Log(ILogger.MessageSeverity.Information, RuntimeSource.EventsUtil, m);

                            result = true;
                        }
                        else
                        {
                            result = false;
                        }
                    }
                }
                else
                {
                    var m = string.Format(StringTable.SVEvent_CreateTrigger_InvalidParameter, "docName", docName);

                    RuntimeLogger.Log(ILogger.MessageSeverity.Error, RuntimeSource.EventsUtil, m);

                    result = false;
                }
            }
            catch (Exception e)
            {
                RuntimeLogger.Log(ILogger.MessageSeverity.Error, RuntimeSource.EventsUtil, e);

                result = false;
            }

            return result;
        }

        /// <summary>
        /// Gets trigger files
        /// </summary>
        public static IList<string> TriggersDocs
        {
            // Delegates to the shared FEventsEditor; GetTriggersInfo hands each returned entry
            // back to the same editor's CreateDocument.
            get { return FEventsEditor.GetAllDocuments(); }
        }

        /// <summary>
        /// Finds events that refer to tagName and returns them as flat pairs: document full name,
        /// then Alias or an empty string. An event counts when it is a tag trigger naming the tag,
        /// a condition whose text contains '@' plus the tag, or any event whose Expression contains
        /// that text. Example: tag 'Level' used by alias 'Fill' in one document gives [that
        /// document's FullNameDocument, 'Fill']. A null or empty tagName returns an empty list.
        /// </summary>
        public static List<string> GetTriggersInfo(string tagName)
        {
            var result = new List<string>();

            if (!string.IsNullOrEmpty(tagName))
            {
                var triggerDocs = TriggersDocs;

                foreach (string doc in triggerDocs)
                {
                    // Entries that do not yield an EventsDocument, or whose eventsList is null,
                    // are skipped without logging.
                    var ds = FEventsEditor.CreateDocument(doc) as EventsDocument;

                    if (ds is not null)
                    {
                        if (ds.eventsList != null)
                        {
                            foreach (var e in ds.eventsList.EventsSerialization)
                            {
                                var inner = false;

                                // Tag triggers compare whole names, ignoring letter case and a
                                // leading '@' on either side, so '@level' matches 'Level'.
                                if (e is EventTagTrigger trigger)
                                {
                                    var tag_check = trigger.TagTrigger;

                                    if (!string.IsNullOrEmpty(tag_check))
                                    {
                                        if (tag_check.StartsWith('@')) tag_check = tag_check.Substring(1);

                                        // tagName loses its '@' here and stays stripped for the
                                        // rest of the scan; the Contains checks below add '@' back
                                        // when it is missing, so they search for the same text
                                        // either way.
                                        if (tagName.StartsWith('@')) tagName = tagName.Substring(1);

                                        if (tag_check.ToUpper() == tagName.ToUpper()) inner = true;
                                    }
                                }
                                else
                                {
                                    // Condition and expression checks are case-insensitive
                                    // substring searches for '@' followed by the tag name.
                                    if (e is EventCondition { ConditionTrigger: not null } cond)
                                    {
                                        if (cond.ConditionTrigger.Contains(tagName.StartsWith('@') ? tagName : "@" + tagName,
                                                StringComparison.InvariantCultureIgnoreCase))
                                            inner = true;
                                    }
                                }

                                if (!string.IsNullOrEmpty(e.Expression))
                                {
                                    if (e.Expression.Contains(tagName.StartsWith('@') ? tagName : "@" + tagName,
                                            StringComparison.InvariantCultureIgnoreCase))
                                        inner = true;
                                }

                                // inner is a single flag, so an event that matches as a trigger
                                // and also in its Expression still adds only one pair.
                                if (inner)
                                {
                                    result.Add(ds.FullNameDocument);
                                    result.Add(!string.IsNullOrEmpty(e.Alias) ? e.Alias : "");
                                }
                            }
                        }
                    }
                }
            }

            return result;
        }
    }
}
