/*
 * Static tag queries and edits that pass through to the shared tag client m_oTagClient, plus
 * bookkeeping of dynamic-vector size properties in the shared TagList dictionary. A size property
 * is built from the client's subscription result, stored in TagList and then registered for
 * subscription, all while TagList is locked, so repeated requests reuse the stored property. Many
 * methods return an empty result, -1 or the localized engine-error text when no client is set;
 * others call the client directly. Removing an element from a dynamic vector is serialized through
 * a named mutex built from the vector name and the process GUID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using ServiceCommonTypes.Tags;
using Kernel.Clients;
using Kernel.Helpers;
using Kernel.Messages;

namespace Kernel.Tag
{
    public partial class ViewerTagManager
    {
        /// <summary>
        /// Returns the size property of a dynamic vector, creating and subscribing it on the first
        /// request and returning the stored one afterwards. It returns null when there is no client
        /// or TagList, when the key is not stored and cannot be created, or when anything inside
        /// the try throws.
        /// </summary>
        public static ITagProperty GetDynamicVectorSize(string name)
        {
            if (m_oTagClient == null)
                return null;
            if (TagList == null)
                return null;

            TagKey key = null;
            ITagProperty prop = null;
            // Holding the lock makes the contains-check and Add one step with respect to the other
            // methods here that lock TagList, so two callers cannot both add the same key.
            lock (TagList)
            {
                try
                {
                    string sizePropName = m_oTagClient.GetSizePropertyName(name);
                    key = new TagKey(sizePropName);

                    // A key with an empty name is never created; it falls to the else branch and
                    // yields only what is already stored under it, otherwise null.
                    if (!string.IsNullOrEmpty(key.Name) && !TagList.ContainsKey(key))
                    {
                        // The property is added to TagList before AddPropertyToSubscribe, so a
                        // later call finds the key and returns the stored property instead of
                        // subscribing again.
                        prop = TagPropertyFactory(m_oTagClient.SubscribeDynamicSize(name), key);
                        TagList.Add(key, prop);

                        m_oTagClient.AddPropertyToSubscribe(key.Name, key.PropertyIndex, false);
                    }
                    else
                    {
                        if (TagList.ContainsKey(key))
                            prop = TagList[key];
                    }

                    key = null;
                    return prop;
                }
                catch
                {
                    // Every exception is swallowed here, including an invalid cast in
                    // TagPropertyFactory; if the failure came after TagList.Add, the key stays
                    // stored.
                    return null;
                }
            }
        }

        /// <summary>
        /// Creates size properties for every dynamic tag name the client reports. The list holds
        /// each newly created property and, when returnSubscribedProps is true, also the ones
        /// already in TagList, in the client's name order. Example: names A and B with A already
        /// stored give [B] with false and [A, B] with true.
        /// </summary>
        public static List<ITagProperty> SubscribeDynamicVectorsSizes(bool returnSubscribedProps, bool retrieveDatatype)
        {
            List<ITagProperty> retorno = new List<ITagProperty>();
            lock (TagList)
            {
                string[] tagNames = m_oTagClient.RetrieveDynamicTagsNames(retrieveDatatype);
                // A null name array leaves the result empty; names whose size property name is
                // empty are skipped below.
                if (tagNames != null)
                {
                    ITagProperty prop = null;
                    foreach (var name in tagNames)
                    {
                        TagKey key = new TagKey(m_oTagClient.GetSizePropertyName(name));
                        if (!string.IsNullOrEmpty(key.Name))
                        {
                            if (!TagList.ContainsKey(key))
                            {
                                prop = TagPropertyFactory(m_oTagClient.SubscribeDynamicSize(name), key);
                                TagList.Add(key, prop);

                                m_oTagClient.AddPropertyToSubscribe(key.Name, key.PropertyIndex, false);

                                retorno.Add(prop);
                            }
                            else if (returnSubscribedProps)
                            {
                                retorno.Add(TagList[key]);
                            }
                        }
                    }
                }
            }

            return retorno;
        }

        /// <summary>
        /// Reads only what TagList already holds and subscribes nothing. The result is a new list
        /// built under the lock, so callers can iterate it without holding TagList; keys with a
        /// null name are skipped.
        /// </summary>
        public static List<ITagProperty> GetSubscribedDynamicVectorMembers(string dynamicVectorName)
        {
            List<ITagProperty> retorno = new List<ITagProperty>();
            lock (TagList)
            {
                // This is a prefix match: for "VEC" it returns "VEC.X" but not keys of other
                // vectors such as "MYVEC.SIZE" or "A.VEC.X".
                retorno = (from kvp in TagList
                          where kvp.Key.Name != null && kvp.Key.Name.StartsWith(dynamicVectorName + ".")
                          select kvp.Value).ToList();
            }

            return retorno;
        }

        /// <summary>
        /// Unpacks a ChangedItemWithTypeServer into a TagProperty, converting its Type to
        /// EnumTagType; any other object type makes the cast throw InvalidCastException.
        /// </summary>
        private static ITagProperty TagPropertyFactory(object CII, object key)
        {
            return new TagProperty(key, (EnumTagType)((ChangedItemWithTypeServer)CII).Type, ((ChangedItemWithTypeServer)CII).PropertyIndex, ((ChangedItemWithTypeServer)CII).Value);
        }

        /// <summary>
        /// Same construction as TagPropertyFactory, but for a ChangedItemDownload.
        /// </summary>
        private static ITagProperty DownloadTagPropertyFactory(object CII, object key)
        {
            return new TagProperty(key, (EnumTagType)((ChangedItemDownload)CII).Type, ((ChangedItemDownload)CII).PropertyIndex, ((ChangedItemDownload)CII).Value);
        }

        /// <summary>
        /// Returns an empty string with no client; otherwise the client's answer is passed through
        /// TagKey.FormatTagName before being returned.
        /// </summary>
        public static string GetPropertyFromName(string tagName)
        {
            if (m_oTagClient == null)
                return "";
            return TagKey.FormatTagName(m_oTagClient.GetPropertyFromName(tagName));
        }

        /// <summary>
        /// An empty array stands for "no client", so callers need no null check.
        /// </summary>
        public static string[] GetTagValues(string tagName, string members)
        {
            if (m_oTagClient == null)
                return new string[0];
            return m_oTagClient.GetTagValues(tagName, members);
        }

        public static string[] GetTagMembers(string tagName)
        {
            if (m_oTagClient == null)
                return new string[0];
            return m_oTagClient.GetTagMembers(tagName);
        }

        /// <summary>
        /// Devolve todos os membros relacionados a um TAG, inclusive no caso de Array de Estruturas
        /// </summary>
        public static List<string> GetTagAllMembers(string tagName)
        {
            List<string> retorno = new List<string>();
            // Recursion expands each member until a name has no members of its own, so only leaves
            // are returned. Example: S with members S.A and S.B, where S.A has S.A.X and S.A.Y,
            // gives [S.A.X, S.A.Y, S.B]. A name without members, including every name when there
            // is no client, returns just itself.
            string[] tagMembers = GetTagMembers(tagName);
            if (tagMembers.Length > 0)
            {
                foreach (string nome in tagMembers)
                {
                    retorno.AddRange(GetTagAllMembers(nome));
                }
            }
            else
                retorno.Add(tagName);

            return retorno;
        }

        public static Dictionary<TagKey, ITagProperty> GetTagsPropertiesFromTagName(string tagName)
        {
            // GetTagValues already returns an empty array when there is no client, so this call is
            // safe to make before the client check.
            List<string> members = GetTagValues(tagName, "").ToList();
            if (m_oTagClient == null)
                return new Dictionary<TagKey, ITagProperty>();
            else
                return (GetTagsProperties(members));
        }

        public static int[] GetAlarmPropsIndex(string tagName, string prop)
        {
            if (m_oTagClient == null)
                return new int[0];
            return m_oTagClient.GetAlarmPropsIndex(tagName, prop);
        }

        /// <summary>
        /// Metodo que retorna o tipo de um determinado tag
        /// </summary>
        public static string GetTagType(string tagName)
        {
            if (m_oTagClient == null)
                return "";
            return m_oTagClient.GetTagType(tagName);
        }

        public static void ChangeTagProperty(string propertyName, object value)
        {
            if (m_oTagClient != null)
                m_oTagClient.ChangeTagProperty(propertyName, value);
        }

        /// <summary>
        /// Unlike the single-property overload above, this calls the client without checking for
        /// null.
        /// </summary>
        public static void ChangeTagProperty(Dictionary<string, object> properties)
        {
            m_oTagClient.ChangeTagProperty(properties);
        }

        public static int AddTagToDynamicVector(string vectorName, Dictionary<string, object> properties, bool canPauseUnpause = true, bool canSaveManager = true)
        {
            return m_oTagClient.AddTagToDynamicVector(vectorName, properties, canPauseUnpause, canSaveManager);
        }

        /// <summary>
        /// Removes one element of a dynamic vector under a named mutex. The index is checked
        /// against the size of dimension 0: with size 3, index 2 is removed, while 3 or -1 only
        /// logs an error and removes nothing.
        /// </summary>
        public static void RemoveTagFromDynamicVector(string vectorName, int index, bool isRemovingTun, bool canPauseUnpause = true)
        {
            Mutex mut = null;
            try
            {
                string mutName = vectorName + ConfigSuite.RuntimeConfiguration.Program.ProcessGuid;
                bool createdNew = false;
                // With initiallyOwned true the caller owns the mutex only when it is newly
                // created; when it already exists, WaitOne blocks until the other holder releases
                // it.
                mut = new Mutex(true, mutName, out createdNew);
                if (!createdNew)
                {
                    mut.WaitOne();//segura o programa rodando até o cliente deixar de usar o vetor dinamico
                }

                // The size is read after the mutex is held, so the bound check uses the size at
                // the time of removal.
                int size = GetTagSize(vectorName, 0);
                if (index >= 0)
                {
                    if (index < size)
                    {
                        m_oTagClient.RemoveTagFromDynamicVector(vectorName, index, isRemovingTun, canPauseUnpause);
                    }
                    else
                    {
                        MessageData msg = new MessageData(string.Format(ConfigSuite.Internationalization.StringTable.RemoveDynamicVector_InvalidIndex, vectorName), "");
                        RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.ERROR, msg);
                    }

                }
                else
                {
                    MessageData msg = new MessageData(string.Format(ConfigSuite.Internationalization.StringTable.RemoveDynamicVector_InvalidIndex, vectorName), "");
                    RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.ERROR, msg);
                }
            }
            finally
            {
                // Releasing in finally frees the mutex even when the client call or logging
                // throws.
                if (mut != null)
                {
                    mut.ReleaseMutex();
                    mut = null;
                }
            }
        }

        public static int DynamicLength(string tagName)
        {
            return m_oTagClient.DynamicLength(tagName);
        }

        /// <summary>
        /// RemoveTagFromDynamicVector and ClearDynamicVector pass dim 0 and use the result as the
        /// vector's element count.
        /// </summary>
        public static int GetTagSize(string tagName, int dim)
        {
            return m_oTagClient.GetTagSize(tagName, dim);
        }

        public static void ClearDynamicVector(string vectorName, bool isRemovingTun, bool canPauseUnpause = true)
        {
            // A size of zero or less skips the client call, so clearing an empty vector does
            // nothing.
            if (GetTagSize(vectorName, 0) <= 0)
                return;
            m_oTagClient.ClearDynamicVector(vectorName, isRemovingTun, canPauseUnpause);
        }

        public static MultiTagViewerRowConfig[] GetMTVRowConfiguration(string dataSource, string[] columnsPaths)
        {
            return m_oTagClient.GetMTVRowConfiguration(dataSource, columnsPaths);
        }

        public static string[] GetMTVColumnsFields(string dataSource, string[] columnsPaths)
        {
            return m_oTagClient.GetMTVColumnsFields(dataSource, columnsPaths);
        }

        public static List<TagPickerFeederItem> RetrieveFeederItems()
        {
            return m_oTagClient.RetrieveFeederItems();
        }

        public static string GetFullTagName(string tagName)
        {
            return m_oTagClient.GetFullTagName(tagName);
        }
        /// <summary>
        /// With no client this returns the localized engine-error text instead of the client's
        /// string.
        /// </summary>
        public static string IsValidTag(string tagName, string type, bool adressesITag, bool acceptTagIndex, bool acceptsScreenTag,bool acceptsDynamicVector)
        {
            if (m_oTagClient != null)
                return m_oTagClient.IsValidTag(tagName, type, adressesITag, acceptTagIndex, acceptsScreenTag,acceptsDynamicVector);
            return ConfigSuite.Internationalization.StringTable.ViewerTagManager_EngineError;
        }

        /// <summary>
        /// With no client the array holds the engine-error text as its only element rather than
        /// being empty, so callers get one entry.
        /// </summary>
        public static string[] GetChartCategoryTagNames(string tagName)
        {
            if (m_oTagClient != null)
            {
                return m_oTagClient.GetChartCategoryTagNames(tagName);
            }
            return new string[] { ConfigSuite.Internationalization.StringTable.ViewerTagManager_EngineError };
        }

        public static string[] GetChartValuesName(string tagName, int chartType, string serieName)
        {
            if (m_oTagClient != null)
            {
                return m_oTagClient.GetChartValuesName(tagName, chartType, serieName);
            }
            return new string[] { ConfigSuite.Internationalization.StringTable.ViewerTagManager_EngineError };
        }

        public static string[] GetChartValuesName(string[] tagNames, int chartType, string serieName)
        {
            if (m_oTagClient != null)
            {
                return m_oTagClient.GetChartValuesName(tagNames, chartType, serieName);
            }
            return new string[] { ConfigSuite.Internationalization.StringTable.ViewerTagManager_EngineError };
        }

        public static string GetManagerNameFromTagName(string tagName)
        {
            if (m_oTagClient != null)
            {
                return m_oTagClient.GetManagerNameFromTagName(tagName);
            }
            return ConfigSuite.Internationalization.StringTable.ViewerTagManager_EngineError;
        }

        /// <summary>
        /// -1 is returned when there is no client.
        /// </summary>
        public static int GetRowStructTypeFromTagName(string tagName)
        {
            if (m_oTagClient != null)
            {
                return m_oTagClient.GetRowStructTypeFromTagName(tagName);
            }
            return -1;
        }

        public static void StartStopTagSimulation(string tagName, bool startSimulation)
        {
            if (m_oTagClient != null)
                m_oTagClient.StartStopTagSimulation(tagName, startSimulation);
        }

        public static void RemoveTagCommunication(string tagName)
        {
            if (m_oTagClient != null)
                m_oTagClient.RemoveTagCommunication(tagName);
        }

        /// <summary>
        /// With no client this returns null rather than an empty list, unlike the array-returning
        /// methods above.
        /// </summary>
        public static List<DataWatcherItem> LoadAllTagsDataWatcher(bool loadSystemTags, bool LoadAll, List<string> tagsToImport = null)
        {
            List<DataWatcherItem> ret = null;
            if (m_oTagClient != null)
            {
                ret = m_oTagClient.LoadAllTagsDataWatcher(loadSystemTags, LoadAll, tagsToImport);
            }
            return ret;
        }
    }
}
