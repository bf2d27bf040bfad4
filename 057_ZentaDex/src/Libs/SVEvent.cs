/*
 * Static entry points for posting events and editing event and trigger settings. The Send
 * overloads each build an EventItem stamped with local time and post it through a new
 * AlarmServiceClients instance for that call. The settings and trigger methods check
 * ViewerTagManager.IsRunning. While the runtime is running they forward their arguments to a
 * service client; otherwise AlarmsUtil or EventsUtil handles them. The only shared state is
 * syncLock, and no method catches exceptions, so client failures reach the caller.
 */
using System;
using System.Collections.Generic;
using AlarmsEditor.Util;
using Kernel.Alarm;
using Kernel.Clients;
using Kernel.Tag;
using EventsEditor.Utils;

namespace ZentaDex.Libs;

/// <summary>
/// Abstract and with only static members, so it cannot be instantiated directly and is used through
/// the type name.
/// </summary>
[BriteDex]
public abstract class SVEvent
{
    #region Events

    [DrasaLin("void Send(string sMessage)", "ZentaDex_CalvoLor_Send1")]
    public static void Send(string sMessage)
    {
        EventItem eventItem = null;

        try
        {
            using (var service = new AlarmServiceClients())
            {
                eventItem = new EventItem
                {
                    MessageString = sMessage,
                    EventTime = DateTime.Now
                };
                // The event is sent before Close, so delivery happens on an open client. Close
                // then runs ahead of disposal at the end of the using block.
                service.setEvent(eventItem);
                service.Close();
            }
        }
        finally
        {
            eventItem = null;
        }
    }

    [DrasaLin("void Send(string sGroup, string sMessage)", "ZentaDex_CalvoLor_Send2")]
    public static void Send(string sGroup, string sMessage)
    {
        EventItem eventItem = null;

        try
        {
            using (var service = new AlarmServiceClients())
            {
                eventItem = new EventItem
                {
                    MessageString = sMessage,
                    GroupString = sGroup,
                    EventTime = DateTime.Now
                };
                service.setEvent(eventItem);
                service.Close();
            }
        }
        finally
        {
            eventItem = null;
        }
    }

    [DrasaLin("void Send(string sGroup, int nPriority, string sMessage)", "ZentaDex_CalvoLor_Send3")]
    public static void Send(string sGroup, int nPriority, string sMessage)
    {
        EventItem eventItem = null;

        try
        {
            using (var service = new AlarmServiceClients())
            {
                eventItem = new EventItem
                {
                    MessageString = sMessage,
                    GroupString = sGroup,
                    PriorityInt = nPriority,
                    EventTime = DateTime.Now
                };
                service.setEvent(eventItem);
                service.Close();
            }
        }
        finally
        {
            eventItem = null;
        }
    }

    #endregion

    #region AlarmsEditor

    [DrasaLin("List <string> GetEventProperties()", "ZentaDex_GetEventProperties")]
    public static List<string> GetEventProperties()
    {
        if (ViewerTagManager.IsRunning)
        {
            // This client is disposed after the call, like the clients in the Send
            // overloads.
            using (var service = new AlarmServiceClients())
            {
                return service.GetEventProperties();
            }
        }

        return AlarmsUtil.GetEventProperties();
    }

    /// <summary>
    /// Shared by every SetEventProperties call, so writers in this process apply settings one at a
    /// time, whichever backend they reach. GetEventProperties does not take it.
    /// </summary>
    private static object syncLock = new();

    [DrasaLin("bool SetEventProperties(bool saveEventsToDisk, bool neverDeleteEventsHistory, int daysToKeepEvents, string databaseConnection)", "ZentaDex_SetEventProperties")]
    public static bool SetEventProperties(bool saveEventsToDisk, bool neverDeleteEventsHistory, int daysToKeepEvents, string databaseConnection)
    {
        bool setProperties;

        lock (syncLock)
        {
            // The runtime route needs a running viewer and a non-negative day count. For example,
            // daysToKeepEvents = -1 while running goes to AlarmsUtil, which decides how to treat
            // it. The else pairs with this if, because the using statement is the whole if body.
            if (ViewerTagManager.IsRunning && daysToKeepEvents >= 0)
                using (var service = new AlarmServiceClients())
                {
                    setProperties = service.SetEventProperties(saveEventsToDisk, neverDeleteEventsHistory, daysToKeepEvents, databaseConnection);
                }
            else
                setProperties = AlarmsUtil.SetEventProperties(
                    saveEventsToDisk, neverDeleteEventsHistory, daysToKeepEvents, databaseConnection);
        }

        return setProperties;
    }

    #endregion

    #region EventsEditor

    [DrasaLin("bool SaveEvent(string docName, string alias, int type, int actionType , string actionValue, string parameter)", "ZentaDex_CalvoLor_SaveEvent")]
    public static bool SaveEvent(string docName, string alias, int type, int actionType, string actionValue, string parameter)
    {
        if (ViewerTagManager.IsRunning)
        {
            using (var service = new EventsServiceClient())
            {
                return service.SaveEvent(docName, alias, type, actionType, actionValue, parameter);
            }
        }

        return EventsUtil.SaveEvent(docName, alias, type, actionType, actionValue, parameter);
    }

    [DrasaLin("bool RemoveEvent(string docName, string alias)", "ZentaDex_CalvoLor_RemoveEvent")]
    public static bool RemoveEvent(string docName, string alias)
    {
        if (ViewerTagManager.IsRunning)
        {
            using (var service = new EventsServiceClient())
            {
                return service.RemoveEvent(docName, alias);
            }
        }

        return EventsUtil.RemoveEvent(docName, alias);
    }

    [DrasaLin("List<string> GetTriggerHeader(string docName)", "ZentaDex_CalvoLor_GetTriggerHeader")]
    public static List<string> GetTriggerHeader(string docName)
    {
        if (ViewerTagManager.IsRunning)
        {
            // As with GetEventProperties, the runtime client here is disposed after the call.
            using (var service = new EventsServiceClient())
            {
                return service.GetTriggerHeader(docName);
            }
        }

        return EventsUtil.GetTriggerHeader(docName);
    }

    [DrasaLin("List<string> GetTriggerInfo(string docName, string alias)", "ZentaDex_CalvoLor_GetTriggerInfo")]
    public static List<string> GetTriggerInfo(string docName, string alias)
    {
        if (ViewerTagManager.IsRunning)
        {
            using (var service = new EventsServiceClient())
            {
                return service.GetTriggerInfo(docName, alias);
            }
        }

        return EventsUtil.GetTriggerInfo(docName, alias);
    }

    [DrasaLin("bool GetTriggerStatus(string docName, string alias)", "ZentaDex_CalvoLor_GetTriggerStatus")]
    public static bool GetTriggerStatus(string docName, string alias)
    {
        if (ViewerTagManager.IsRunning)
        {
            using (var service = new EventsServiceClient())
            {
                return service.GetTriggerStatus(docName, alias);
            }
        }

        return EventsUtil.GetTriggerStatus(docName, alias);
    }

    [DrasaLin("bool CreateTrigger(string docName)", "ZentaDex_CalvoLor_CreateTrigger")]
    public static bool CreateTrigger(string docName)
    {
        if (ViewerTagManager.IsRunning)
        {
            using (var service = new EventsServiceClient())
            {
                return service.CreateTrigger(docName);
            }
        }

        return EventsUtil.CreateTrigger(docName);
    }

    #endregion
}
