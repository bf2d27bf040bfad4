/*
 * Removes viewer tag subscriptions from the shared TagList and unsubscribes each one through
 * m_oTagClient. Both methods first take the named CLEAR_LOCK_MUTEX_NAME mutex and then lock
 * TagList, and they release both in finally only when the mutex was obtained. Matching keys are
 * collected first and removed in a second pass, because removing entries while TagList.Keys is
 * being enumerated would invalidate the enumerator.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Kernel.Clients;
using ServiceCommonTypes;
using ServiceCommonTypes.Tags;
using static ServiceCommonTypes.Tags.TagKey;

namespace Kernel.Tag
{
    public partial class ViewerTagManager
    {
        /// <summary>
        /// Clears only the member entries of a tag, meaning keys that extend the formatted name and
        /// contain "[", and leaves the tag's own key in place; any exception is swallowed by the
        /// empty catch.
        /// </summary>
        public static void ClearTagMembersSubscription(String name)
        {
            bool waitForRelease = true;
            Mutex Clear_Mutex = null;

            try
            {

                // If the mutex is newly created, this thread already owns it; otherwise it waits
                // at most one second, and on timeout nothing is cleared.
                Clear_Mutex = new Mutex(true, CLEAR_LOCK_MUTEX_NAME, out waitForRelease);

                if (!waitForRelease)
                {
                    waitForRelease = Clear_Mutex.WaitOne(1000);
                }

                if (waitForRelease)
                {
                    // The TagList lock is taken only after the mutex, so finally can release both
                    // under the same waitForRelease condition.
                    Monitor.Enter(TagList);

                    string formmatedName = FormatTagName(GetFullTagName(name));

                    var ito = TagList.Keys.GetEnumerator();
                    List<TagKey> clearmembers = new List<TagKey>();
                    while (ito.MoveNext())
                    {
                        TagKey it = ito.Current;

                        if (it.Name.Equals(formmatedName))
                        {
                            continue;
                        }

                        // Keys are compared with the upper-cased name, so the formatted name is
                        // assumed to match how keys are stored.
                        if (!it.Name.StartsWith(formmatedName.ToUpper()))
                        {
                            continue;
                        }

                        if (!it.Name.Contains("["))
                        {
                            continue;
                        }

                        // A key whose text before ';' equals the raw name and whose text after it
                        // is "0" is kept, while other ';' keys are cleared.
                        if (it.Name.Contains(";"))
                        {
                            if (it.Name.Split(';')[0].Equals(name))
                            {
                                if (it.Name.Split(';')[1].Equals("0"))
                                {
                                    continue;
                                }
                            }
                        }

                        clearmembers.Add(it);

                    }

                    var iterator = clearmembers.GetEnumerator();
                    while (iterator.MoveNext())
                    {
                        TagKey clear = iterator.Current;
                        m_oTagClient.Unsubscribe(clear.ToString());
                        TagList.Remove(clear);
                    }
                }
            }
            catch
            {

            }
            finally
            {
                if (Clear_Mutex != null && waitForRelease)
                {
                    Clear_Mutex.ReleaseMutex();
                    Monitor.Exit(TagList);
                }
            }
        }

        /// <summary>
        /// Unlike the member variant, this clears the tag's own key too, with every key that starts
        /// with any of the given names, and exceptions propagate after the finally block runs.
        /// </summary>
        public static void ClearTagSubscription(String[] names)
        {
            Mutex Clear_Mutex = null;
            bool waitForRelease = true;
            try
            {
                Clear_Mutex = new Mutex(true, CLEAR_LOCK_MUTEX_NAME, out waitForRelease);

                if (!waitForRelease)
                {
                    waitForRelease = Clear_Mutex.WaitOne(1000);
                }

                if (waitForRelease)
                {
                    Monitor.Enter(TagList);

                    // The names are joined with no separator, so the log shows "A" and "B" as
                    // "AB".
                    Console.WriteLine(">> Clearing Tag Subscription " + string.Join("", names));

                    List<TagKey> clearmembers = new List<TagKey>();
                    String[] tags = names;
                    for (int i = 0; i < tags.Length; i++)
                    {
                        string formmatedName = FormatTagName(GetFullTagName(tags[i]));

                        var ite = TagList.Keys.GetEnumerator();
                        while (ite.MoveNext())
                        {
                            TagKey it = ite.Current;

                            // Prefix matching also catches unrelated tags sharing the prefix: if
                            // the formatted name were "PUMP", a key "PUMP2" would be cleared.
                            if (it.Name.StartsWith(formmatedName.ToUpper()))
                            {
                                clearmembers.Add(it);
                            }
                        }
                    }

                    var iterator = clearmembers.GetEnumerator();
                    while (iterator.MoveNext())
                    {
                        TagKey clear = iterator.Current;
                        m_oTagClient.Unsubscribe(clear.ToString());
                        TagList.Remove(clear);
                    }

                    Console.WriteLine(">> Cleared {0} Tags Subscription ", clearmembers.Count);
                }
            }
            finally
            {
                if (Clear_Mutex != null && waitForRelease)
                {
                    Clear_Mutex.ReleaseMutex();
                    Monitor.Exit(TagList);
                }
            }
        }
    }
}
