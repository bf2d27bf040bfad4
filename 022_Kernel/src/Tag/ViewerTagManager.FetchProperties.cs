/*
 * Fetches property data for groups of tags from the tag client and removes tag subscriptions. With
 * more than one group, GetProperties registers an empty result list in CacheTagChanged under a
 * fresh id. It starts one GetProperty thread per group, waits for them, then copies that list and
 * removes the entry. Each GetProperty thread appends its results to the shared list under a
 * monitor. RemoveSubscription and ClearTagSubscription unsubscribe keys and drop them from TagList
 * while holding its lock; ClearTagSubscription also holds a named mutex.
 */
using ConfigSuite.ProjectSettings;
using Kernel.Clients;
using Kernel.Helpers;
using Kernel.Messages;
using ServiceCommonTypes.Tags;
using System;
using System.Collections.Generic;
using System.Threading;

namespace Kernel.Tag
{
    public partial class ViewerTagManager
    {
        private static List<ChangedItemWithTypeServer> GetProperties(List<List<string>> toGetTags, List<byte> toSubscribe)
        {
            List<ChangedItemWithTypeServer> properties = new List<ChangedItemWithTypeServer>();

            // With zero or one group the work runs inline on the calling thread, and zero groups
            // gives an empty list.
            if (toGetTags.Count > 1)
            {
                long propertyThreadId = GetId();
                // The entry must exist before any thread starts, because GetProperty indexes
                // CacheTagChanged by this id directly.
                CacheTagChanged.Add(propertyThreadId, new List<ChangedItemWithTypeServer>());

                using (ThreadingManager tp = new ThreadingManager(GetProperty, "GetProperties Thread"))
                {
                    foreach (var t in toGetTags)
                    {
                        tp.CreateThread(ApartmentState.MTA, ThreadPriority.Highest, new object[] { t, toSubscribe, propertyThreadId });
                    }
                    // Only the caller's outer list is emptied here; the inner lists stay
                    // referenced by the thread arguments.
                    toGetTags.Clear();
                    toGetTags = null;
                    tp.Start();
                    tp.Join();
                }

                // After Join, the cached list holds the results of all groups that succeeded, in
                // the order the threads appended them.
                properties.AddRange(CacheTagChanged[propertyThreadId]);

                CacheTagChanged[propertyThreadId].Clear();
                CacheTagChanged[propertyThreadId] = null;
                CacheTagChanged.Remove(propertyThreadId);

            }
            else
            {
                foreach (var t in toGetTags)
                {
                    properties.AddRange(m_oTagClient.GetPropertyFromTags(t.ToArray(), toSubscribe.ToArray()));
                }

            }

            return properties;
        }

        private static void GetProperty(object args)
        {
            try
            {
                object[] genericobj = args as object[];
                long propertyThreadId = -1;

                ChangedItemWithTypeServer[] cits = null;
                // Three arguments carry subscribe bytes and use GetPropertyFromTags, while two
                // arguments use GetPropertiesFromTags without them. Any other length leaves cits
                // null, so nothing is added.
                if (genericobj.Length == 3)
                {
                    List<string> toGetTags = genericobj[0] as List<string>;
                    List<byte> toSubscribe = genericobj[1] as List<byte>;
                    propertyThreadId = (long)genericobj[2];
                    cits = m_oTagClient.GetPropertyFromTags(toGetTags.ToArray(), toSubscribe.ToArray());
                    // The group's tag list is emptied once its properties are fetched.
                    toGetTags.Clear();
                }
                else if (genericobj.Length == 2)
                {
                    List<string> toGetTags = genericobj[0] as List<string>;
                    propertyThreadId = (long)genericobj[1];
                    cits = m_oTagClient.GetPropertiesFromTags(toGetTags.ToArray());
                    toGetTags.Clear();
                }

                if (cits != null)
                {
                    List<ChangedItemWithTypeServer> changedItems = CacheTagChanged[propertyThreadId];
                    bool entered = false;
                    try
                    {
                        // Several threads append to the same list, so each AddRange happens under
                        // that list's monitor.
                        Monitor.Enter(changedItems, ref entered);
                        CacheTagChanged[propertyThreadId].AddRange(cits);
                    }
                    finally { if (entered) Monitor.Exit(changedItems); }
                }
            }
            catch (Exception ex)
            {
                // A failing group is logged and contributes nothing, and GetProperties still
                // collects the other groups.
                RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, new MessageData(ex, "ViewerTagManager"));
            }
        }

        private static void PropertyChangedHandler(object args)
        {
            // The batch must be the first element of an object array.
            List<ChangedItemWithTypeServer> cits = (args as object[])[0] as List<ChangedItemWithTypeServer>;
            if (cits != null && cits.Count > 0)
            {
                m_oTagClient.AddPropertyToSubscribe(cits.ToArray(), false);
                // Items are disposed once they are passed on, and each slot is set to null, so the
                // caller's list ends empty.
                for (int i = 0; i < cits.Count; i++)
                {
                    if (cits[i] != null) cits[i].Dispose();
                    cits[i] = null;
                }
                cits.Clear();
            }
        }

        public static void RemoveSubscription(TagKey viewerTag)
        {
            try
            {
                // A null key returns at once, and any error during unsubscribe is swallowed.
                if (viewerTag == null) return;
                lock (TagList)
                {
                    if (TagList.ContainsKey(viewerTag))
                    {
                        m_oTagClient.Unsubscribe(viewerTag.ToString());

                        TagList.Remove(viewerTag);
                    }
                }
            }
            catch { }
        }

        public static void ClearTagSubscription(string name)
        {
            Mutex goAhead = null;
            bool mutexCreated = true;
            try
            {
                // The mutex is requested already owned. If it existed before, ownership is not
                // granted, so the method waits up to one second and returns without changes if it
                // is not acquired.
                goAhead = new Mutex(true, CLEAR_LOCK_MUTEX_NAME, out mutexCreated);
                if (!mutexCreated)
                {
                    mutexCreated = goAhead.WaitOne(1000);
                    if (!mutexCreated) return;
                }

                Monitor.Enter(TagList);

                string viewerTag = TagKey.FormatTagName(GetFullTagName(name));

                List<TagKey> tagKeys = new List<TagKey>();
                // Matching keys are gathered first and removed in a second loop, since removing
                // from TagList while enumerating its Keys would throw.
                foreach (TagKey key in TagList.Keys)
                {
                    if (key.Name.StartsWith(viewerTag.ToUpper())) tagKeys.Add(key);
                }

                foreach (TagKey key in tagKeys)
                {
                    m_oTagClient.Unsubscribe(key.ToString());
                    TagList.Remove(key);
                }
            }
            catch { }
            finally
            {
                // The mutex and the TagList monitor are released together, and only when the mutex
                // was acquired.
                if (goAhead != null && mutexCreated)
                {
                    goAhead.ReleaseMutex();
                    Monitor.Exit(TagList);
                }
            }
        }
    }
}
