using System;
using System.Collections.Generic;
using Kernel.Alarm;
using Kernel.History;

// Written from their callers: the handlers the services' static events hold, with the
// signatures of the methods the runtime (004, 047), the alarms engine (025), the history engine (035)
// and the web API (086) register.
namespace GrpcService.Services
{
    // MasterListenerService: the redundancy partner's calls.
    public delegate void ActivateRedundancyHandler();
    public delegate void DeactivateRedundancyHandler();
    public delegate void ActivateRuntimeHandler();
    public delegate void DeactivateRuntimeHandler();
    public delegate void StandByHandler();
    public delegate void ProjectSavedHandler();
    public delegate void StartSecondaryAloneHandler();
    public delegate Dictionary<string, List<HistoryItem>> GetDiscrepantHistoryHandler(List<string> tagNames, DateTime startDate, DateTime endDate);
    public delegate Dictionary<string, List<AlarmEngItem>> GetDiscrepantAlarmHandler(List<string> docNames, DateTime startDate, DateTime endDate);
    public delegate List<EventEngItem> GetDiscrepantEventHandler(DateTime startDate, DateTime endDate);

    // AlarmsService: the alarms engine's history and events.
    public delegate AlarmHistItem[] GetAlarmHistoryHandlerItems(List<Tuple<string, AlarmFields>> itemsName, DateTime start, DateTime end, AlarmHistFilter alarmHistFilter);
    public delegate DateTime GetOldestEventHandler();
    public delegate EventItem[] GetEventsHandler(DateTime start, DateTime end, AlarmHistFilter eventHistFilter);
    public delegate void SetEventHandler(EventItem eventItem);

    // HistoryService: the history engine's reads.
    public delegate HistoryItem[] GetHistoryHandler(string tagName, DateTime start, DateTime end, long interval);
    public delegate HistoryItem[] GetTagsHistoryHandler(List<string> tagsName, DateTime start, DateTime end, long interval);
    public delegate DateTime GetFirstHistoricDateHandler(string tagName);
}
