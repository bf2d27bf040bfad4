/*
 * Looks up tag properties in the shared TagList, subscribing missing tags on demand when
 * CanAddSubscriptions allows, and removes groups of subscriptions. The string overloads of
 * GetTagProperty all go through the TagKey overload, which reads TagList or calls
 * AddTagSubscribed. The plain string overload retries with looser names and throws
 * TagPropertyNotFoundException when every lookup fails. ClearTagMembersSubscription takes a named
 * mutex, then a Monitor on TagList, before changing the list. The bulk getters wrap
 * AddTagsSubscribed, GetTagsByName and GetTagsPropertiesByName and return null when subscriptions
 * are disabled or a call fails.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using ServiceCommonTypes.Tags;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Kernel.Clients;
using Kernel.Exceptions;
using Kernel.Helpers;
using Kernel.Messages;
using MessageSeverity = ConfigSuite.ProjectSettings.LogLevel.MessageSeverity;

namespace Kernel.Tag
{
    public partial class ViewerTagManager
    {
        public static void ClearTagMembersSubscription(string[] names)
        {

            Mutex singleMutex = null;
            var mutexWasCreated = false;

            try
            {

                // Asks for initial ownership; if a mutex with this name already exists, ownership
                // is not granted and mutexWasCreated comes back false.
                singleMutex = new Mutex(true, CLEAR_LOCK_MUTEX_NAME, out mutexWasCreated);

                if (!mutexWasCreated)
                {
                    // Waits at most one second; on timeout the method returns without clearing,
                    // and the finally block releases nothing because mutexWasCreated is still
                    // false.
                    mutexWasCreated = singleMutex.WaitOne(1000);

                    if (!mutexWasCreated) return;
                }

                // The Monitor is entered only once the mutex is owned, so the finally block pairs
                // Monitor.Exit with ReleaseMutex under the same condition.
                Monitor.Enter(TagList);

                Console.WriteLine(">> Clearing Tag Subscription " + string.Concat(names));

                var tagsToRemove = new List<TagKey>();

                foreach (var name in names)
                {

                    //is the name that will be subscribed
                    var tag = TagKey.FormatTagName(GetFullTagName(name));

                    foreach (var tagName in TagList.Keys)
                    {
                 
                        // Keys whose segment after ';' is "0", such as "Pump;0", are never
                        // cleared.
                        if (tagName.Name.Split(';')[1].Equals("0")) continue;

                        // An exact match is removed. On an upper-cased prefix match, a key without
                        // '[' is removed; a key with brackets is removed only when its part before
                        // ';' equals the raw requested name.
                        if (tagName.Name.Equals(tag))
                        {
                            //Exact name
                            tagsToRemove.Add(tagName);
                        }
                        else if (tagName.Name.StartsWith(tag.ToUpper()))
                        {
                            //all status
                            if (!tagName.Name.Contains("["))
                            {
                                tagsToRemove.Add(tagName);

                                continue;
                            }

                            if (!tagName.Name.Contains(";")) continue;
                           
                            //With brackets
                            if (tagName.Name.Split(';')[0].Equals(name)) tagsToRemove.Add(tagName);
                        }

                    }

                }

                // Removal is deferred to this second loop because changing a Dictionary while
                // enumerating its Keys throws.
                foreach (var tag in tagsToRemove)
                {
                    try
                    {

                        TagList.Remove(tag);
                        // If removal or unsubscribing by the full key text throws, a second
                        // unsubscribe is tried with just the key's Name.
                        m_oTagClient.Unsubscribe(tag.ToString());
                    }
                    catch
                    {
                        m_oTagClient.Unsubscribe(tag.Name);
                    }
                }

                Console.WriteLine(">> Cleared {0} Tags Subscription ", tagsToRemove.Count);

                return;

            }
            finally
            {
                if (singleMutex != null && mutexWasCreated)
                {
                    // Release mutex to other waiting threads
                    singleMutex.ReleaseMutex();
                    Monitor.Exit(TagList);
                }
            }
        }

        public static ITagProperty GetTagProperty(string name, int index, bool syncSubscription = false)
        {
            // In the default unchecked context an index above 255 wraps; 256 becomes 0.
            return GetTagProperty(new TagKey(name, (byte)index), syncSubscription);
        }
        
        public static ITagProperty GetTagProperty(string name, bool syncSubscription = false)
        {
            ITagProperty tagProperty = null;
            string currentOnlyName = name;

            var firstAttempt = false; 
            try
            {
                var t = new TagKey(name);
                currentOnlyName = t.Name;
                tagProperty = GetTagProperty(t, syncSubscription);
                // For a null or empty name, the first lookup result is returned as is, and the
                // finally block does not throw.
                if (string.IsNullOrEmpty(name)) return tagProperty;
                                
                //attempt by empty (exact name) name
                if (tagProperty == null)
                {
                    firstAttempt = true;
                    // The second lookup uses only the text before ';'. For "Motor[2];3" it looks
                    // up "Motor[2]".
                    tagProperty = GetTagProperty(new TagKey(name.Split(';')[0]), syncSubscription);

                }
                
                //attempt by name without index brackets
                if (tagProperty == null && name.Contains("["))
                { 
                    // Removes the bracketed index but keeps the part after ';', so "Motor[2];3"
                    // becomes "Motor;3". A name without ';' throws here, and the catch turns that
                    // into a not-found result.
                    name = name.Split(';')[0].Remove(name.Split(';')[0].IndexOf("[")) + ";" + name.Split(';')[1];
                    tagProperty = null;
                    tagProperty = GetTagProperty(new TagKey(name), syncSubscription);
                }

                return tagProperty;
            }
            catch (Exception exception)
            {
                tagProperty = null;

                if (exception.InnerException != null)
                    RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Tags,
                        "ViewerTagManager.GetTagProperty: " + exception.InnerException.StackTrace);
                                
            }
            finally
            {

                // This runs even after the catch swallows an exception, and a throw here replaces
                // the return value from the try block.
                if (!string.IsNullOrEmpty(name))
                {

                    if (tagProperty == null)
                    {
                        // currentOnlyName is the Name parsed by the first TagKey, or the raw input
                        // if that constructor threw.
                        throw new TagPropertyNotFoundException(currentOnlyName,
                            string.Format(StringTable.GetTagProperty_InvalidTag, currentOnlyName));
                    }

                    // Set as soon as the first lookup fails, so the name is subscribed again in
                    // its current form, which is bracket-less if the third lookup ran.
                    if (firstAttempt)
                    {
                        AddTagSubscribed(new TagKey(name));
                        RuntimeLogger.Log(MessageSeverity.Debug, RuntimeSource.Tags,
                            ">>> Tag {0} retrieved through exact name", name);
                    }
                }
            }

            return tagProperty;
        }

        /// <summary>
        /// Returns the cached entry when one exists. Otherwise it subscribes only while
        /// CanAddSubscriptions is true. Failures yield null rather than an exception and are logged
        /// only when they carry an InnerException.
        /// </summary>
        public static ITagProperty GetTagProperty(TagKey tagKey, bool syncSubscription = false)
        {
            ITagProperty tagProperty = null;
            try
            {
                if (tagKey == null) return null;
                
                if (TagList.ContainsKey(tagKey))
                {
                    tagProperty = TagList[tagKey];
                }
                else if (CanAddSubscriptions)
                {
                    if (AddTagSubscribed(tagKey, syncSubscription)) tagProperty = TagList[tagKey];
                }
            }
            catch (Exception exception)
            {
                tagProperty = null;
                if (exception.InnerException != null)
                    RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Tags,
                        "ViewerTagManager.GetTagProperty: " + exception.InnerException.StackTrace);
            }

            return tagProperty;
        }

        /// <summary>
        /// Null covers both disabled subscriptions and a failed call, so callers cannot tell the
        /// two apart.
        /// </summary>
        public static Dictionary<int,ITagProperty> GetTagProperties(string name, List<byte> propertiesIndexes)
        {
            try
            {
                if (!CanAddSubscriptions) return null;
                
                return AddTagsSubscribed(name, propertiesIndexes);

            }
            catch (Exception exception)
            {
                if (exception.InnerException != null)
                    RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Tags,
                        "ViewerTagManager.GetTagProperties: " + exception.InnerException.StackTrace);

                return null;
            }
        }

        /// <summary>
        /// Same null contract as GetTagProperties. The log text also names GetTagProperties.
        /// </summary>
        public static Dictionary<TagKey,ITagProperty> GetTagsProperties(List<string> names)
        {
            try
            {
                if(!CanAddSubscriptions) return null;
                
                return GetTagsByName(names);
                
            }
            catch (Exception exception)
            {
                if (exception.InnerException != null)
                    RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Tags,
                        "ViewerTagManager.GetTagProperties: " + exception.InnerException.StackTrace);

                return null;
            }
        }
        
        /// <summary>
        /// Same as the list-only overload, but passes the requested property indexes through to
        /// GetTagsPropertiesByName.
        /// </summary>
        public static Dictionary<TagKey,ITagProperty> GetTagsProperties(List<string> names, List<byte> properties)
        {
            try
            {
                if(!CanAddSubscriptions) return null;
                
                return GetTagsPropertiesByName(names, properties);
                
            }
            catch (Exception exception)
            {
                if (exception.InnerException != null)
                    RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Tags,
                        "ViewerTagManager.GetTagProperties: " + exception.InnerException.StackTrace);

                return null;
            }
        }
    }
}
