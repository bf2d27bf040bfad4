using System;
using System.Collections.Generic;
using System.Linq;

namespace WPFHelpers.DataVirtualization
{
    /// <summary>
    /// One page of a VirtualizingCollection: the wrappers of its rows, from the page's first index
    /// on, and when it was last asked for.
    /// </summary>
    /// <typeparam name="T">The type of the items.</typeparam>
    public class DataPage<T> where T : class
    {
        /// <summary>
        /// A page of pageLength rows from firstIndex on, not yet loaded.
        /// </summary>
        public DataPage(int firstIndex, int pageLength)
        {
            Items = new List<DataWrapper<T>>(Math.Max(pageLength, 0));
            for (int i = 0; i < pageLength; i++)
                Items.Add(new DataWrapper<T>(firstIndex + i));
            TouchTime = DateTime.Now;
        }

        /// <summary>
        /// A page that keeps the rows it already holds (their wrappers stay bound) and grows or
        /// shrinks to pageLength rows.
        /// </summary>
        public DataPage(int firstIndex, int pageLength, List<DataWrapper<T>> items)
        {
            Items = items ?? new List<DataWrapper<T>>();
            while (Items.Count > pageLength && Items.Count > 0)
                Items.RemoveAt(Items.Count - 1);
            for (int i = Items.Count; i < pageLength; i++)
                Items.Add(new DataWrapper<T>(firstIndex + i));
            TouchTime = DateTime.Now;
        }

        public List<DataWrapper<T>> Items { get; set; }

        public DateTime TouchTime { get; set; }

        /// <summary>True while one of its rows is shown.</summary>
        public bool IsInUse => Items.Any(wrapper => wrapper.IsInUse);

        /// <summary>
        /// Puts the fetched items into the rows, in order; rows past the fetched items stay empty.
        /// </summary>
        public void Populate(IList<T> newItems)
        {
            if (newItems == null)
                return;
            int count = Math.Min(newItems.Count, Items.Count);
            for (int i = 0; i < count; i++)
                Items[i].Data = newItems[i];
        }
    }
}
