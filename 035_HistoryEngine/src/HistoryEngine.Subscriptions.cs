/*
 * Connects history documents to tag value-change events, and turns fetched history into
 * "[milliseconds,value]" text pairs. Each subscription method takes a subscribe flag and runs both
 * ways. Subscribing resolves a tag name through GeneralTagEnumerator and TagManager, creates a
 * ValueUpdate event carrying the document as Info, and stores it per document. Unsubscribing looks
 * that stored event up again so the same object is detached. Trigger events (Id 3) live in
 * Subscriptions and frequency events (Id 5) in FrequencySubscriptions, so a document can hold one
 * of each.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Kernel.Tag;
using Kernel.History;
using HistoryEditor;
using HistoryItem = Kernel.History.HistoryItem;
using Kernel;
using Kernel.Engine;
using GrpcService;
using WebAppServerApi;
using ZentaDex.Libs;

namespace HistoryEngine
{
    public partial class HistoryEngine : AbstractEngine
    {
        /// <summary>
        /// Guards, then delegates to RegisterTagsRecursive. The IsOnTagChanged check only blocks
        /// subscribing, so an unsubscribe still runs when the default item has that flag off.
        /// Single-table documents and items without a tag name are skipped in both directions.
        /// </summary>
        void ApplyItemTag(HistoryDocument d, HistoryEditor.HistoryItem i, ITypeString t, bool subscribe)
        {
            if (d == null) return;
            if (subscribe && d.DefaultItem != null && !d.DefaultItem.IsOnTagChanged) return;
            if (d.IsSingleTable) return;
            if (string.IsNullOrEmpty(i.TagName)) return;

            RegisterTagsRecursive(t, subscribe);
        }

        /// <summary>
        /// As in ApplyItemTag, the IsTimeFrequency flag only stops a subscribe, never an
        /// unsubscribe.
        /// </summary>
        void SyncTimeFrequency(HistoryDocument d, HistoryEditor.HistoryItem i, bool subscribe)
        {
            if (d == null) return;
            if (subscribe && d.DefaultItem != null && !d.DefaultItem.IsTimeFrequency) return;
            // Only frequencies given as "@" plus a tag name are bound to a tag; plain values are
            // left alone. An unsubscribe still goes on when the document holds a frequency event
            // (Id 5), since subscribing replaced the "@" name by the tag's value.
            if (!i.TimeFrequency.StartsWith("@") && (subscribe || !FrequencySubscriptions.ContainsKey(d))) return;

            freqTagEvent(d, subscribe);
            // After freqTagEvent runs, the item takes the document default's frequency, which
            // after a subscribe is the tag's current value as text.
            i.TimeFrequency = d.DefaultItem.TimeFrequency;
        }

        /// <summary>
        /// Binds the document's Trigger, with or without a leading "@", to a value-update event on
        /// that tag. Only the first tag the enumerator yields is used to find the manager. If it
        /// yields none, or no manager owns it, nothing is subscribed or removed.
        /// </summary>
        private void SubscribeTriggerEvents(HistoryDocument d, bool subscribe)
        {
            bool noTrigger = d.DefaultItem != null && !d.DefaultItem.IsTrigger;
            if (noTrigger && subscribe) return;
            if (string.IsNullOrEmpty(d.Trigger)) return;

            ITagEvent ev = null;
            string prefix = "";
            prefix += "@";
            string str = d.Trigger;
            if (str.StartsWith(prefix))
                str = str.Substring(1);

            // Disposed on both normal exits below, including the early return when no manager is
            // found.
            GeneralTagEnumerator enu = new GeneralTagEnumerator("@" + str, null);
            TagManager m = null;
            if (enu.MoveNext())
            {
                m = TagManager.GetManagerFromTagName(enu.Current.MainTag);
                if (m == null)
                {
                    enu.Dispose();
                    return;
                }
                ITag tag = m.GetTag(str, false);
                if (subscribe)
                {
                    ev = CreateEvent(Kernel.Engine.EngEventType.Tag, TagEventType.ValueUpdate) as ITagEvent;
                    ev.Id = 3;
                    ev.Tag = tag;
                    ev.Info = d;
                    // Subscriptions holds one trigger event per document (the frequency event is
                    // kept in FrequencySubscriptions); a document already present throws here.
                    Subscriptions.Add(d, ev);
                }
                else
                {
                    // The lookup compares with ==. The stored event is taken out of the dictionary
                    // so the tag is detached from the same object it was given on subscribe.
                    HistoryDocument doc = Subscriptions.Keys.FirstOrDefault(x => x == d);
                    if (doc != null)
                    {
                        ev = Subscriptions[doc];
                        Subscriptions.Remove(doc);
                    }
                }
                tag.Value.Subscribe(ev, subscribe, false);
            }
            enu.Dispose();
        }

        void freqTagEvent(HistoryDocument d, bool subscribe)
        {
            bool noFrequency = d.DefaultItem != null && !d.DefaultItem.IsTimeFrequency;
            if (noFrequency && subscribe) return;
            if (string.IsNullOrEmpty(d.DefaultItem.TimeFrequency)) return;
            // An unsubscribe uses the stored event's own tag rather than resolving the name again.
            // Subscribing replaced DefaultItem.TimeFrequency with the tag's value, so the "@" name
            // can no longer be resolved.
            if (!subscribe && FrequencySubscriptions.ContainsKey(d))
            {
                ITagEvent stored = FrequencySubscriptions[d];
                FrequencySubscriptions.Remove(d);
                ((ITag)stored.Tag).Value.Subscribe(stored, false, false);
                return;
            }

            ITagEvent ev = null;
            string s = d.DefaultItem.TimeFrequency;
            if (s.StartsWith("@"))
                s = s.Substring(1);
            GeneralTagEnumerator e = new GeneralTagEnumerator("@" + s, null);
            TagManager m = null;
            if (e.MoveNext())
            {
                m = TagManager.GetManagerFromTagName(e.Current.MainTag);
                if (m == null)
                {
                    e.Dispose();
                    return;
                }
                ITag tag = m.GetTag(s, false);
                if (subscribe)
                {
                    ev = CreateEvent(Kernel.Engine.EngEventType.Tag, TagEventType.ValueUpdate) as ITagEvent;
                    ev.Id = 5;
                    ev.Tag = tag;
                    ev.Info = d;
                    FrequencySubscriptions.Add(d, ev);
                    // For example, if the bound tag holds 60, TimeFrequency becomes "60" from here
                    // on.
                    d.DefaultItem.TimeFrequency = ((TagProperty)tag.Value).Value.ToString();
                }
                else
                {
                    HistoryDocument doc = FrequencySubscriptions.Keys.FirstOrDefault(x => x == d);
                    if (doc != null)
                    {
                        ev = FrequencySubscriptions[doc];
                        FrequencySubscriptions.Remove(doc);
                    }
                }
                tag.Value.Subscribe(ev, subscribe, false);
            }
            e.Dispose();
        }

        /// <summary>
        /// Renders one history query as "[milliseconds,value]" strings in the order
        /// FetchHistoryItems returns them.
        /// </summary>
        private string[] BuildHistoryJson(string name, DateTime fromTime, DateTime toTime, long stepMilliseconds)
        {
            TimeSpan span = toTime.Subtract(fromTime);
            int duration = Convert.ToInt32(Math.Floor(span.TotalDays));
            HistoryItem[] retv = FetchHistoryItems(name, fromTime, toTime, stepMilliseconds);
            // A null fetch yields an empty array, not null.
            if (retv == null)
                return new string[0];
            string[] values = new string[retv.Length];

            // Kind is Local, but DateTime subtraction ignores Kind, so the offset is taken on the
            // Timestamp's own clock with no time-zone conversion.
            DateTime Jan1st1970 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Local);

            for (int i = 0; i < retv.Length; i++)
            {
                HistoryItem item = retv[i];
                TimeSpan millisecondsSinceEpoch = item.Timestamp - Jan1st1970;
                // For example, a timestamp 1.5 s after the epoch with value "3,25" gives
                // "[1500,3.25]". Replacing commas keeps a decimal comma from splitting the pair in
                // two. Timestamps before the epoch give negative numbers, floored toward more
                // negative.
                long num = (long)Math.Floor(millisecondsSinceEpoch.TotalMilliseconds);
                values[i] = "[" + num + "," + item.Value.Replace(",", ".") + "]";
            }
            return values;
        }

        /// <summary>
        /// Produces the same "[milliseconds,value]" format for several tags, grouped by each item's
        /// TagName. A null fetch yields an empty dictionary.
        /// </summary>
        private Dictionary<string, List<string>> GroupHistoryByTag(List<string> name, DateTime fromTime, DateTime toTime, long stepMilliseconds)
        {
            HistoryItem[] retv = FetchHistoryForTags(name, fromTime, toTime, stepMilliseconds);
            Dictionary<string, List<string>> hiDict = new Dictionary<string, List<string>>();
            if (retv != null)
            {
                DateTime Jan1st1970 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Local);

                for (int i = 0; i < retv.Length; i++)
                {
                    List<string> list;
                    HistoryItem item = retv[i];
                    TimeSpan millisecondsSinceEpoch = item.Timestamp - Jan1st1970;
                    long num = (long)Math.Floor(millisecondsSinceEpoch.TotalMilliseconds);
                    // A list is created the first time a tag name appears, and each list keeps the
                    // fetch order of its items.
                    if (!hiDict.TryGetValue(item.TagName, out list))
                    {
                        list = new List<string>();
                        hiDict.Add(item.TagName, list);
                    }
                    list.Add("[" + num + "," + item.Value.Replace(",", ".") + "]");
                }
            }
            return hiDict;
        }
    }
}
