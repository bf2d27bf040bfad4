using System;
using System.Collections.Generic;
using System.Linq;
using Kernel.History;

namespace Kernel.AppClient
{
    public abstract partial class HistoryClientHelper
    {
        /// <summary>
        /// One tag's history as the trends read it: at most <paramref name="buckets"/> values (the last of
        /// each equal part of the window) when buckets is 1 or more, else every value.
        /// </summary>
        public static HistoryItem[] getTagHistory(string tagName, DateTime start, DateTime end, long interval, double buckets)
        {
            return ToBuckets(getTagHistory(tagName, start, end, interval), start, end, buckets);
        }

        /// <summary>
        /// Several tags' history as the trends read it: at most <paramref name="buckets"/> values a tag
        /// (the last of each equal part of the window) when buckets is 1 or more, else every value.
        /// </summary>
        public static HistoryItem[] getTagsHistory(List<string> tagsName, DateTime start, DateTime end, long interval, double buckets)
        {
            return ToBuckets(getTagsHistory(tagsName, start, end, interval), start, end, buckets);
        }

        private static HistoryItem[] ToBuckets(HistoryItem[] items, DateTime start, DateTime end, double buckets)
        {
            if (items == null || buckets < 1 || end <= start)
                return items;
            int count = (int)buckets;
            double window = (end - start).Ticks;
            return items
                .GroupBy(item => item.TagName)
                .SelectMany(tag => tag
                    .GroupBy(item => Math.Max(0, Math.Min(count - 1, (int)((item.Timestamp - start).Ticks / window * count))))
                    .Select(bucket => bucket.OrderBy(item => item.Timestamp).Last()))
                .OrderBy(item => item.Timestamp)
                .ToArray();
        }
    }
}
