/*
 * Keeps each engine's tag subscriptions and its tags and file service clients, along with a
 * process-wide reload event that callers register on and raise. RestartServers takes a copy of the
 * subscriptions, calls StopServers and then RunServers, and afterwards calls SubscribeProperty
 * again for each copied key. StopServers closes the file service clients only while
 * ViewerTagManager is not running, and always calls StopTagsServer. ClearSubscriptions passes each
 * stored event back to its property's Subscribe, then disposes it and empties the map.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using ServiceCommonTypes.Tags;

using Kernel.Tag;

namespace Kernel.Clients
{
    public partial class TagsClientEngine :
        Engine.AbstractEngine
    {
        public const int MAX_RECEIVED_PROPS = 10240;
        public const int MAX_PROP_PACKET = 20480;

        public static readonly string APP_CLIENT_ENGINE_RELOAD;

        private static ChangedItemWithTypeServer[] m_ChangedItems;
        private static string[] m_TagNames;
        private static long m_PacketId;
        private static Dictionary<long, List<ChangedItem>> m_ReceivedPackets;

        private static event EventHandler AppClientEngineReloaded;

        private bool m_IsRunning;
        private System.Threading.Timer m_Timer;
        private List<object> m_PendingItems = new List<object>();
        private List<IEvent> m_Events = new List<IEvent>();
        private Dictionary<TagKey, IEvent> m_Subscriptions = new Dictionary<TagKey, IEvent>();
        private TagEventType m_EventType = TagEventType.Asynchronous;
        private CancellationTokenSource m_ReadCancellation;
        private CancellationTokenSource m_FeedCancellation;
        private CancellationTokenSource m_WatchCancellation;
        private GrpcProto.Protos.Tags.TagsClient m_TagsServer;
        private FileServiceClients m_FileServiceClients;
        private bool m_IsStopping;

        /// <summary>
        /// Each name appends the process GUID from the runtime configuration, so processes with
        /// different GUIDs get different names.
        /// </summary>
        private readonly string m_FeederMutexName = string.Concat("TagsClientEngine_FeederMutex", ConfigSuite.RuntimeConfiguration.Program.ProcessGuid);
        private readonly string m_GetChartValuesName = string.Concat("TagsClientEngine_GetChartValuesName", ConfigSuite.RuntimeConfiguration.Program.ProcessGuid);
        private readonly string m_RetrieveAllTagsName = string.Concat("TagsClientEngine_RetrieveAllTagsName", ConfigSuite.RuntimeConfiguration.Program.ProcessGuid);
        private readonly string m_RetrieveTagsNameByManagerName = string.Concat("TagsClientEngine_RetrieveTagsNameByManager", ConfigSuite.RuntimeConfiguration.Program.ProcessGuid);
        private readonly string m_RetrieveDynamicTagsNamesName = string.Concat("TagsClientEngine_RetrieveDynamicTagsNames", ConfigSuite.RuntimeConfiguration.Program.ProcessGuid);
        private readonly string m_GetManagersName = string.Concat("TagsClientEngine_GetManagers", ConfigSuite.RuntimeConfiguration.Program.ProcessGuid);
        private readonly string m_GetUdtsName = string.Concat("TagsClientEngine_GetUDTs", ConfigSuite.RuntimeConfiguration.Program.ProcessGuid);

        protected GrpcProto.Protos.Tags.TagsClient TagsServer
        {
            get { return m_TagsServer; }
            set { m_TagsServer = value; }
        }

        private FileServiceClients FileClients
        {
            get { return m_FileServiceClients; }
            set { m_FileServiceClients = value; }
        }

        private bool IsTagsServerNull
        {
            get { return m_TagsServer == null; }
        }

        public TagsClientEngine(TagEventType eventType = TagEventType.Asynchronous)
        {
            m_EventType = eventType;
        }

        public static void OnAppClientEngineReloaded()
        {
            // The null check matters because invoking an event with no handlers would throw; when
            // handlers exist, each one gets a null sender and null arguments.
            if (AppClientEngineReloaded != null)
                AppClientEngineReloaded.Invoke(null, null);
        }

        public static void RegisterOnAppClientEngineReloaded(EventHandler handler)
        {
            // Any handler with the same method is removed first, so registering the same handler
            // twice still leaves it called only once per raise.
            if (AppClientEngineReloaded != null)
                UnregisterOnAppClientEngineReloaded(handler);

            AppClientEngineReloaded += handler;
        }

        public static void UnregisterOnAppClientEngineReloaded(EventHandler handler)
        {
            if (AppClientEngineReloaded == null)
                return;

            // The invocation list is copied before the loop, so removing handlers inside the loop
            // does not change the array being walked.
            Delegate[] handlers = AppClientEngineReloaded.GetInvocationList();

            for (int i = 0; i < handlers.Length; i++)
            {
                // Handlers are matched by method only, and each match removes the passed delegate;
                // removing a delegate that is no longer present does nothing.
                if (handlers[i].Method == handler.Method)
                    AppClientEngineReloaded -= handler;
            }
        }

        public void RestartServers()
        {
            // TryEnter returns at once if another thread already holds the lock on this engine, so
            // a second restart is skipped rather than queued.
            if (!Monitor.TryEnter(this))
                return;

            try
            {
                // The copy fixes the list of keys to resubscribe, whatever StopServers and
                // RunServers do to m_Subscriptions in the meantime.
                Dictionary<TagKey, IEvent> subscriptions = new Dictionary<TagKey, IEvent>(m_Subscriptions);

                StopServers();
                RunServers();

                foreach (KeyValuePair<TagKey, IEvent> subscription in subscriptions)
                {
                    ITagProperty property = ViewerTagManager.GetTagProperty(subscription.Key, false);
                    SubscribeProperty(property, false);
                }
            }
            finally
            {
                // The monitor is released in finally, so an exception during restart does not
                // leave the engine locked.
                Monitor.Exit(this);
            }
        }

        public void StopServers()
        {
            // While ViewerTagManager is running, the file service clients stay open and only the
            // tags server is stopped.
            if (!ViewerTagManager.IsRunning)
            {
                if (m_FileServiceClients != null)
                {
                    m_FileServiceClients.Close();
                    m_FileServiceClients = null;
                }
            }

            StopTagsServer();
        }

        private void ClearSubscriptions()
        {
            // Keys are copied to a list so the dictionary is not enumerated directly while its
            // events are handled.
            List<TagKey> keys = m_Subscriptions.Keys.ToList();

            for (int i = 0; i < keys.Count; i++)
            {
                if (m_Subscriptions.ContainsKey(keys[i]))
                {
                    IEvent tagEvent = m_Subscriptions[keys[i]];

                    if (tagEvent != null)
                    {
                        ITagProperty property = null;

                        // Info may hold either the property itself or only its key; for a key, the
                        // property has to be looked up.
                        if (tagEvent.Info is ITagProperty)
                        {
                            property = (TagProperty)tagEvent.Info;
                        }
                        else if (tagEvent.Info is TagKey)
                        {
                            // CanAddSubscriptions is set to false for this lookup only and set
                            // back to true straight after it.
                            ViewerTagManager.CanAddSubscriptions = false;
                            property = ViewerTagManager.GetTagProperty(tagEvent.Info as TagKey, false);
                            ViewerTagManager.CanAddSubscriptions = true;
                        }

                        // When no property is found, the event is still disposed, just without the
                        // Subscribe call.
                        if (property != null)
                        {
                            property.Subscribe(tagEvent, false, false);
                            property.NeedsSync = false;
                        }

                        tagEvent.Dispose();
                    }

                    keys[i] = null;
                }
            }

            keys.Clear();
            // Entries whose event is null are skipped above but are still removed here along with
            // all others.
            m_Subscriptions.Clear();
        }
    }
}
