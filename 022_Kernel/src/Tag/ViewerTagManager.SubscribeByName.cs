using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Kernel.Clients;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;
using ConfigSuite.ProjectSettings;
using ServiceCommonTypes.Tags;
using System.Collections.Concurrent;

namespace Kernel.Tag
{
    /// <summary>
    /// Manager dei tag provenienti da un server, in ambiente Viewer
    /// </summary>
    public partial class ViewerTagManager
    {
        private static Boolean AddTagSubscribed(object tagName, Boolean retentive = false)
        {
            Boolean lockTaken = false;
            ITagProperty newT = null;
            try
            {
                ChangedItemWithTypeServer itemOnServer = m_oTagClient.GetPropertyFromTag(((TagKey)tagName).Name, ((TagKey)tagName).PropertyIndex);

                if (itemOnServer != null)
                {
                    if (!String.IsNullOrEmpty(itemOnServer.Key))
                    {
                        newT = TagPropertyFactory(itemOnServer, (TagKey)tagName);

                        Monitor.Enter(TagList);
                        lockTaken = true;
                        try
                        {
                            TagList.Add((TagKey)tagName, newT);

                            if (((TagKey)tagName).PropertyIndex == 0)
                                if (IsViewerTag(((TagKey)tagName).Name))
                                    retentive = true;

                            m_oTagClient.AddPropertyToSubscribe(((TagKey)tagName).Name, ((TagKey)tagName).PropertyIndex, retentive);
                        }
                        catch (ArgumentException)
                        {
                            try
                            {
                                m_oTagClient.AddPropertyToSubscribe(((TagKey)tagName).Name, ((TagKey)tagName).PropertyIndex, retentive);
                                if (!m_oTagClient.IsPropertySubscribed(((TagKey)tagName).Name, ((TagKey)tagName).PropertyIndex))
                                    if (TagList.ContainsKey((TagKey)tagName))
                                    {
                                        m_oTagClient.AddPropertyToSubscribe(((TagKey)tagName).Name, ((TagKey)tagName).PropertyIndex, retentive);
                                    }
                            }
                            catch (Exception exc)
                            {
                                MessageData md = new MessageData(exc);
                                RuntimeLogger.Log(LogLevel.MessageSeverity.Error, md);
                            }
                        }
                        finally
                        {
                            Object v = null;

                            if (((TagKey)tagName).PropertyIndex == 0 && IsViewerTag(((TagKey)tagName).Name))
                            {
                                ITagProperty t = GetTagProperty(new TagKey(((TagKey)tagName).Name, 7), false);
                                if (t != null)
                                    v = t.Value;
                            }
                            else if (IsViewerTag(((TagKey)tagName).Name))
                            {
                                v = LoadViewerTagRetentive(((TagKey)tagName).Name);
                            }
                            if (v != null)
                            {
                                newT.Value = v;
                            }
                        }
                    }
                }
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(TagList);
            }

            return lockTaken;
        }

        private static Dictionary<Int32, ITagProperty> AddTagsSubscribed(object tagName, List<Byte> tagPropertiesIndex)
        {
            bool lockTaken = false;
            Dictionary<Int32, ITagProperty> Result = new Dictionary<Int32, ITagProperty>();

            if (tagPropertiesIndex == null || tagPropertiesIndex.Count == 0)
            {
                return Result;
            }

            //Mi levo tutte le proprietà che già ho
            for (Int32 x = 0; x < tagPropertiesIndex.Count; )
            {
                Byte propertyIndex = tagPropertiesIndex[x];
                TagKey key = new TagKey(((String)tagName), propertyIndex);
                if (TagList.ContainsKey(key))
                {
                    Result.Add(propertyIndex, TagList[key]);
                    tagPropertiesIndex.RemoveAt(x);
                }
                else
                    x++;
            }

            try
            {
                if (tagPropertiesIndex.Count > 0)
                {
                    List<ChangedItemWithTypeServer> serverTags = m_oTagClient.GetPropertiesFromTag(((String)tagName).ToUpper(), tagPropertiesIndex.ToArray()).ToList<ChangedItemWithTypeServer>();


                    for (Int32 i = 0; i < serverTags.Count; i++)
                    {
                        if (!String.IsNullOrEmpty(serverTags[i].Key))
                        {
                            TagKey key = new TagKey(serverTags[i]);
                            if (!TagList.ContainsKey(key))
                            {
                                ITagProperty newT = TagPropertyFactory(serverTags[i], key);

                                if (!lockTaken)
                                {
                                    Monitor.Enter(TagList);
                                    lockTaken = true;
                                }
                                try
                                {
                                    Result.Add(key.PropertyIndex, newT);
                                    TagList.Add(key, newT);
                                    m_oTagClient.AddPropertyToSubscribe(((String)tagName).ToUpper(), key.PropertyIndex, false);
                                }
                                catch (ArgumentException)
                                {
                                    if (TagList.ContainsKey(key))
                                        if (!m_oTagClient.IsPropertySubscribed(((String)tagName).ToUpper(), key.PropertyIndex))
                                            m_oTagClient.AddPropertyToSubscribe(((String)tagName).ToUpper(), key.PropertyIndex, false);
                                }
                            }
                            else
                            {
                                Result.Add(key.PropertyIndex, TagList[key]);
                            }
                        }

                        //for "release" working set
                        serverTags[i].Dispose();
                        serverTags[i] = null;
                    }
                    //for "release" working set
                    serverTags.Clear();
                    serverTags = null;
                }
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(TagList);
            }

            return Result;
        }

        public static void DownloadAllTags()
        {
            if(m_oTagClient != null)
            {
                ChangedItemDownload[] all_tags = m_oTagClient.DownloadAllTags();

                for (int i = 0; i < all_tags.Length; i++)
                {
                    ChangedItemDownload current = all_tags[i];
                    TagKey key = null;

                    if (current != null)
                    {
                        if (!String.IsNullOrEmpty(current.Key))
                        {
                            key = new TagKey(current);
                            // The property is built by DownloadTagPropertyFactory (ViewerTagManager.TagQueries.cs), the twin of the buffer-based
                            // property this block constructed with members declared nowhere.
                            ITagProperty cpp = DownloadTagPropertyFactory(current, key);
#if true
                            bool lockTaken = false;
                            try
                            {
                                Monitor.Enter(TagList);
                                lockTaken = true;

                                try
                                {
                                    m_oTagClient.AddPropertyToSubscribe(key.Name, key.PropertyIndex, false);
                                    TagList.Add(key, cpp);
                                }
                                catch (ArgumentException)
                                {
                                    // Already in cache -> no need to do nothing here
                                    if (TagList.ContainsKey(key))
                                        if (!m_oTagClient.IsPropertySubscribed(key.Name, key.PropertyIndex))
                                        {
                                            m_oTagClient.AddPropertyToSubscribe(key.Name, key.PropertyIndex, false);
                                        }
                                }
                            }
                            finally
                            {
                                if (lockTaken)
                                    Monitor.Exit(TagList);
                            }
#endif
                        }
                    }
                    if (current != null)
                        current.Dispose();
                    all_tags[i] = null;
                }
            }
        }

        public static string ChangeTagsNameToValue(string expr)
        {
            string s = m_oTagClient.ChangeTagsNameToValue(expr);
            return s;
        }

        private static long GetId()
        {
            return Interlocked.Increment(ref lastId);
        }

        private static Dictionary<ServiceCommonTypes.Tags.TagKey, ITagProperty> GetTagsByName(List<string> tagsName)
        {
            Dictionary<ServiceCommonTypes.Tags.TagKey, ITagProperty> Result = new Dictionary<ServiceCommonTypes.Tags.TagKey, ITagProperty>();

            if (tagsName == null || tagsName.Count == 0)
            {
                return Result;
            }

            SearchCachedTagsByName(tagsName, Result);

            if(tagsName.Count > 0)
            {
                try
                {
                    List<ChangedItemWithTypeServer> serverTags = new List<ChangedItemWithTypeServer>();
                    List<List<string>> tagsNameList = new List<List<string>>();

                    FixBufferByName(tagsName, tagsNameList);

                    serverTags = GetOnServerTagsMultithread(tagsNameList);

                    AddTagSubscribedCache(Result, serverTags);

                    Thread subscribeThread = new Thread(new ParameterizedThreadStart(PropertyChangedHandler));
                    subscribeThread.SetApartmentState(ApartmentState.MTA);
                    subscribeThread.Priority = ThreadPriority.AboveNormal;
                    subscribeThread.Name = "DoAddPropertyToSubscribe Thread";
                    subscribeThread.Start(new object[] { serverTags });
                }
                catch (Exception ec)
                {
                    MessageData md = new MessageData(ec, "");
                    RuntimeLogger.Log(LogLevel.MessageSeverity.Error, md);
                }                
            }
            return Result;
        }

        private static List<ChangedItemWithTypeServer> GetOnServerTagsMultithread(List<List<string>> tagsNameList)
        {
            List<ChangedItemWithTypeServer> serverTags = new List<ChangedItemWithTypeServer>();
            if (tagsNameList.Count > 1)
            {
                long id = GetId();

                CacheTagChanged.Add(id, new List<ChangedItemWithTypeServer>());

                using (ThreadingManager readStates = new ThreadingManager(new ParameterizedThreadStart(GetProperty), "GetProperties Thread"))
                {
                    foreach (List<string> tagsNameBuffer in tagsNameList)
                    {
                        readStates.CreateThread(System.Threading.ApartmentState.MTA, System.Threading.ThreadPriority.Highest, new object[] { tagsNameBuffer, id });
                    }

                    tagsNameList.Clear();
                    tagsNameList = null;

                    readStates.Start();
                    readStates.Join();                    
                }

                serverTags.AddRange(CacheTagChanged[id]);

                CacheTagChanged[id].Clear();
                CacheTagChanged[id] = null;

                CacheTagChanged.Remove(id);
            }
            else if (tagsNameList.Count == 1)
            {
                serverTags = m_oTagClient.GetPropertiesFromTags(tagsNameList[0].ToArray()).ToList<ChangedItemWithTypeServer>();
            }
            return serverTags;
        }

        private static void AddTagSubscribedCache(Dictionary<TagKey, ITagProperty> cache, List<ChangedItemWithTypeServer> itemOnServer)
        {
            bool lockTaken = false;
            try
            {
                for (Int32 i = 0; i < itemOnServer.Count; i++)
                {
                    if (!String.IsNullOrEmpty(itemOnServer[i].Key))
                    {
                        TagKey key = new TagKey(itemOnServer[i]);
                        if (!cache.ContainsKey(key))
                        {
                            ITagProperty newT = TagPropertyFactory(itemOnServer[i], key);                            

                            if (!lockTaken)
                            {
                                Monitor.Enter(TagList);
                                lockTaken = true;
                            }
                            try
                            {
                                cache.Add(key, newT);
                                TagList.Add(key, newT);
                            }
                            catch (ArgumentException)
                            { /*nothing to do*/ }
                        }
                    }
                }
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(TagList);
            }
        }

        private static void SearchCachedTagsByName(List<string> tagsName, Dictionary<ServiceCommonTypes.Tags.TagKey, ITagProperty> cache)
        {
            int i = 0;
            if (TagList.Count > 0)
            {
                List<int> keyToRemove = new List<int>();
                for (; i < tagsName.Count; i++)
                {
                    ServiceCommonTypes.Tags.TagKey key = new TagKey(ServiceCommonTypes.Tags.TagKey.FormatTagName(tagsName[i]));
                    bool contains = TagList.ContainsKey(key);
                    bool containsResponse = cache.ContainsKey(key);

                    if (contains && !containsResponse)
                    {
                        cache.Add(key, TagList[key]);
                        keyToRemove.Add(i);
                    }
                    else
                    {
                        if (containsResponse)
                        {
                            keyToRemove.Add(i);
                        }
                    }
                }

                if (keyToRemove.Count > 0 && keyToRemove.Count < tagsName.Count)
                {
                    for (int i2 = keyToRemove.Count - 1; i2 >= 0; i2--)
                    {
                        tagsName.RemoveAt(keyToRemove[i2]);
                    }
                    return;
                }

                if (keyToRemove.Count == tagsName.Count)
                {
                    tagsName.Clear();
                }
            }
        }


        private static Dictionary<ServiceCommonTypes.Tags.TagKey, ITagProperty> GetTagsPropertiesByName(List<string> tagsName, List<byte> tagsPropertyIndex)
        {
            Dictionary<ServiceCommonTypes.Tags.TagKey, ITagProperty> Result = new Dictionary<ServiceCommonTypes.Tags.TagKey, ITagProperty>();

            if (tagsName == null || tagsName.Count == 0)
            {
                return Result;
            }

            SearchCachedTagsByName(tagsName, tagsPropertyIndex, Result);

            if (tagsName.Count > 0)
            {
                try
                {
                    List<ChangedItemWithTypeServer> serverTags = new List<ChangedItemWithTypeServer>();
                    List<List<string>> tagsNameList = new List<List<string>>();

                    FixBufferByName(tagsName, tagsNameList, tagsPropertyIndex.Count);

                    serverTags = GetProperties(tagsNameList, tagsPropertyIndex);

                    AddTagSubscribedCache(Result, serverTags);

                    Thread subscribeThread = new Thread(new ParameterizedThreadStart(PropertyChangedHandler));
                    subscribeThread.SetApartmentState(ApartmentState.MTA);
                    subscribeThread.Priority = ThreadPriority.AboveNormal;
                    subscribeThread.Name = "DoAddPropertyToSubscribe Thread";
                    subscribeThread.Start(new object[] { serverTags });
                }
                catch (Exception ec)
                {
                    MessageData md = new MessageData(ec, "");
                    RuntimeLogger.Log(LogLevel.MessageSeverity.Error, md);
                }
            }

            return Result;
        }

        private static void SearchCachedTagsByName(List<string> tagsName, List<byte> tagsPropertyIndex, Dictionary<ServiceCommonTypes.Tags.TagKey, ITagProperty> cache)
        {
            int i = 0;
            if (TagList.Count > 0)
            {
                List<int> keyToRemove = new List<int>();
                for (; i < tagsName.Count; i++)
                {
                    byte containsResponses = 0;
                    byte containss = 0;
                    bool containsRes = false;

                    foreach (byte tagPropIndex in tagsPropertyIndex)
                    {
                        ServiceCommonTypes.Tags.TagKey key = new TagKey(tagsName[i], tagPropIndex);
                        bool contains = TagList.ContainsKey(key);
                        containsRes = cache.ContainsKey(key);

                        if (contains && !containsRes)
                        {
                            cache.Add(key, TagList[key]);
                            ++containsResponses;
                        }
                        else
                        {
                            if (containsRes)
                                ++containss;
                        }
                    }

                    if (containsResponses == tagsPropertyIndex.Count || containss == tagsPropertyIndex.Count)
                    {
                        keyToRemove.Add(i);
                    }                    
                }

                if (keyToRemove.Count > 0 && keyToRemove.Count < tagsName.Count)
                {
                    for (int i2 = keyToRemove.Count - 1; i2 >= 0; i2--)
                    {
                        tagsName.RemoveAt(keyToRemove[i2]);
                    }
                    return;
                }

                if (keyToRemove.Count == tagsName.Count)
                {
                    tagsName.Clear();
                }
            }
        }

        private static void FixBufferByName(List<string> tagsName, List<List<string>> tagsNameList, int limit = 0)
        {
            int i = 0;
            while (i < tagsName.Count)
            {
                int length = limit;
                int toAdd = 0;
                List<string> tagsNameBuffer = new List<string>();
                for (; length < 1500000 && i < tagsName.Count; i++)
                {
                    toAdd = tagsName[i].Length * 2;
                    if (length + toAdd >= 1500000 && tagsNameBuffer.Count > 0)
                    {
                        break;
                    }
                    length += toAdd;
                    tagsNameBuffer.Add(ServiceCommonTypes.Tags.TagKey.FormatTagName(tagsName[i]));
                    tagsName[i] = null;
                }
                tagsNameList.Add(tagsNameBuffer);
            }
            tagsName.Clear();
            tagsName = null;
        }
    }
}
