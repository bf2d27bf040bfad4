using System;
using System.Collections.Generic;
using Kernel.History;

namespace Kernel.AppClient
{
    public abstract partial class HistoryClientHelper
    {
        /// <summary>
        /// One tag's history between start and end at an interval of 1, as the trends read it.
        /// </summary>
        public static HistoryItem[] getTagHistory(string tagName, DateTime start, DateTime end)
        {
            return getTagHistory(tagName, start, end, 1);
        }

        /// <summary>
        /// Several tags' history between start and end at an interval of 1, as the trends read it.
        /// </summary>
        public static HistoryItem[] getTagsHistory(List<string> tagsName, DateTime start, DateTime end)
        {
            return getTagsHistory(tagsName, start, end, 1);
        }
    }
}
