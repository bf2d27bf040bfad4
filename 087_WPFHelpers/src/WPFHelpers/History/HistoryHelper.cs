using System;
using System.Collections.Generic;
using Kernel.History;

namespace WPFHelpers.History
{
    /// <summary>
    /// Builds the table by timestamp of the history export scripts (SVHistory.createDicHistByTs):
    /// timestamp, then tag name, then value.
    /// </summary>
    public static class HistoryHelper
    {
        /// <summary>
        /// Adds the samples of one tag to dic. tsOffset is the grouping interval in milliseconds,
        /// as in SVHistory.GetTagsByTimestamp: a sample goes to the row of the start of its interval
        /// (its timestamp rounded down to a multiple of tsOffset), so samples of several tags taken a
        /// few milliseconds apart share one row; 0 or less keeps each timestamp as it is. Within one
        /// row a later sample of the same tag replaces an earlier one. A null list adds nothing.
        /// </summary>
        public static void UpdateDicHistByTs(Dictionary<DateTime, Dictionary<string, string>> dic, string tag, HistoryItem[] items, long tsOffset)
        {
            if (dic == null || items == null)
                return;

            long interval = tsOffset > 0 ? tsOffset * TimeSpan.TicksPerMillisecond : 0;

            foreach (HistoryItem item in items)
            {
                if (item == null)
                    continue;

                DateTime ts = item.Timestamp;
                if (interval > 0)
                    ts = new DateTime(ts.Ticks - ts.Ticks % interval, ts.Kind);

                Dictionary<string, string> row;
                if (!dic.TryGetValue(ts, out row))
                {
                    row = new Dictionary<string, string>();
                    dic.Add(ts, row);
                }
                row[tag] = item.Value;
            }
        }
    }
}
